namespace Mivezo.ProvisInstalNet
{
    partial class ZpravaForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.Prerusit = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.Pokracovat = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // Prerusit
            // 
            this.Prerusit.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.Prerusit.Location = new System.Drawing.Point(16, 107);
            this.Prerusit.Margin = new System.Windows.Forms.Padding(4);
            this.Prerusit.Name = "Prerusit";
            this.Prerusit.Size = new System.Drawing.Size(100, 28);
            this.Prerusit.TabIndex = 0;
            this.Prerusit.Text = "Přerušit";
            this.Prerusit.UseVisualStyleBackColor = true;
            this.Prerusit.Click += new System.EventHandler(this.Prerusit_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(16, 11);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 17, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(45, 16);
            this.label1.TabIndex = 1;
            this.label1.Text = "label1";
            // 
            // timer1
            // 
            this.timer1.Interval = 300;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // Pokracovat
            // 
            this.Pokracovat.Location = new System.Drawing.Point(136, 107);
            this.Pokracovat.Name = "Pokracovat";
            this.Pokracovat.Size = new System.Drawing.Size(231, 28);
            this.Pokracovat.TabIndex = 2;
            this.Pokracovat.Text = "Přejmenovat a pokračovat";
            this.Pokracovat.UseVisualStyleBackColor = true;
            this.Pokracovat.Visible = false;
            this.Pokracovat.Click += new System.EventHandler(this.Pokracovat_Click);
            // 
            // ZpravaForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(397, 148);
            this.ControlBox = false;
            this.Controls.Add(this.Pokracovat);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.Prerusit);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 12.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ZpravaForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Instalátor";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button Prerusit;
        public System.Windows.Forms.Label label1;
        private System.Windows.Forms.Timer timer1;
        public System.Windows.Forms.Button Pokracovat;
    }
}
