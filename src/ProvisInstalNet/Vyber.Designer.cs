namespace Mivezo.ProvisInstalNet
{
    partial class Vyber
    {
        /// <summary> 
        /// Vyžaduje se proměnná návrháře.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Uvolněte všechny používané prostředky.
        /// </summary>
        /// <param name="disposing">true, když by se měl spravovaný prostředek odstranit; jinak false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Kód vygenerovaný pomocí Návrháře komponent

        /// <summary> 
        /// Metoda vyžadovaná pro podporu Návrháře - neupravovat
        /// obsah této metody v editoru kódu.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.label1 = new System.Windows.Forms.Label();
            this.Provis = new System.Windows.Forms.CheckBox();
            this.SqlServer = new System.Windows.Forms.CheckBox();
            this.ZastupcePlocha = new System.Windows.Forms.CheckBox();
            this.ZastupceMenuStart = new System.Windows.Forms.CheckBox();
            this.ProVsechnyUzivatele = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.SqlServerGroup = new System.Windows.Forms.GroupBox();
            this.Instance = new System.Windows.Forms.ComboBox();
            this.ExpertniNastaveni = new System.Windows.Forms.CheckBox();
            this.ManagStudio = new System.Windows.Forms.CheckBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.ObjednavaciBox = new System.Windows.Forms.CheckBox();
            this.KiosekGroup = new System.Windows.Forms.GroupBox();
            this.VydejOnline = new System.Windows.Forms.CheckBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox1.SuspendLayout();
            this.SqlServerGroup.SuspendLayout();
            this.KiosekGroup.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(27, 7);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(219, 17);
            this.label1.TabIndex = 0;
            this.label1.Text = "Zvolte prosím součásti k instalaci:";
            // 
            // Provis
            // 
            this.Provis.AutoSize = true;
            this.Provis.Checked = true;
            this.Provis.CheckState = System.Windows.Forms.CheckState.Checked;
            this.Provis.Location = new System.Drawing.Point(16, 27);
            this.Provis.Name = "Provis";
            this.Provis.Size = new System.Drawing.Size(138, 21);
            this.Provis.TabIndex = 1;
            this.Provis.Text = "ProMIVEZO a aplikace";
            this.toolTip1.SetToolTip(this.Provis, "Nainstaluje program ProMIVEZO a umožní výběr aplikací");
            this.Provis.UseVisualStyleBackColor = true;
            this.Provis.CheckedChanged += new System.EventHandler(this.Provis_CheckedChanged);
            // 
            // SqlServer
            // 
            this.SqlServer.AutoSize = true;
            this.SqlServer.Checked = true;
            this.SqlServer.CheckState = System.Windows.Forms.CheckState.Checked;
            this.SqlServer.Location = new System.Drawing.Point(16, 21);
            this.SqlServer.Name = "SqlServer";
            this.SqlServer.Size = new System.Drawing.Size(99, 21);
            this.SqlServer.TabIndex = 0;
            this.SqlServer.Text = "SQL server";
            this.toolTip1.SetToolTip(this.SqlServer, "Nainstaluje se SQL server");
            this.SqlServer.UseVisualStyleBackColor = true;
            // 
            // ZastupcePlocha
            // 
            this.ZastupcePlocha.AutoSize = true;
            this.ZastupcePlocha.Checked = true;
            this.ZastupcePlocha.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ZastupcePlocha.Location = new System.Drawing.Point(16, 54);
            this.ZastupcePlocha.Name = "ZastupcePlocha";
            this.ZastupcePlocha.Size = new System.Drawing.Size(152, 21);
            this.ZastupcePlocha.TabIndex = 3;
            this.ZastupcePlocha.Text = "Zástupce na plochu";
            this.toolTip1.SetToolTip(this.ZastupcePlocha, "Přídá na pracovní plochu zástupce pro spuštění programu");
            this.ZastupcePlocha.UseVisualStyleBackColor = true;
            // 
            // ZastupceMenuStart
            // 
            this.ZastupceMenuStart.AutoSize = true;
            this.ZastupceMenuStart.Checked = true;
            this.ZastupceMenuStart.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ZastupceMenuStart.Location = new System.Drawing.Point(16, 81);
            this.ZastupceMenuStart.Name = "ZastupceMenuStart";
            this.ZastupceMenuStart.Size = new System.Drawing.Size(179, 21);
            this.ZastupceMenuStart.TabIndex = 4;
            this.ZastupceMenuStart.Text = "Zástupce do menu Start";
            this.toolTip1.SetToolTip(this.ZastupceMenuStart, "Přídá do menu Start zástupce pro spuštění programu");
            this.ZastupceMenuStart.UseVisualStyleBackColor = true;
            // 
            // ProVsechnyUzivatele
            // 
            this.ProVsechnyUzivatele.AutoSize = true;
            this.ProVsechnyUzivatele.Checked = true;
            this.ProVsechnyUzivatele.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ProVsechnyUzivatele.Location = new System.Drawing.Point(16, 108);
            this.ProVsechnyUzivatele.Name = "ProVsechnyUzivatele";
            this.ProVsechnyUzivatele.Size = new System.Drawing.Size(165, 21);
            this.ProVsechnyUzivatele.TabIndex = 5;
            this.ProVsechnyUzivatele.Text = "Pro všechny uživatele";
            this.toolTip1.SetToolTip(this.ProVsechnyUzivatele, "Zástupce instaluje pro všechny uživatele, při nezatržené volbě jen pro aktuálního" +
        " uživatele.");
            this.ProVsechnyUzivatele.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.Provis);
            this.groupBox1.Controls.Add(this.ProVsechnyUzivatele);
            this.groupBox1.Controls.Add(this.ZastupcePlocha);
            this.groupBox1.Controls.Add(this.ZastupceMenuStart);
            this.groupBox1.Location = new System.Drawing.Point(30, 27);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(317, 149);
            this.groupBox1.TabIndex = 6;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "ProMIVEZO";
            // 
            // SqlServerGroup
            // 
            this.SqlServerGroup.Controls.Add(this.Instance);
            this.SqlServerGroup.Controls.Add(this.ExpertniNastaveni);
            this.SqlServerGroup.Controls.Add(this.ManagStudio);
            this.SqlServerGroup.Controls.Add(this.SqlServer);
            this.SqlServerGroup.Location = new System.Drawing.Point(30, 185);
            this.SqlServerGroup.Name = "SqlServerGroup";
            this.SqlServerGroup.Size = new System.Drawing.Size(317, 101);
            this.SqlServerGroup.TabIndex = 0;
            this.SqlServerGroup.TabStop = false;
            this.SqlServerGroup.Text = "SQL server";
            // 
            // Instance
            // 
            this.Instance.Location = new System.Drawing.Point(121, 19);
            this.Instance.Name = "Instance";
            this.Instance.Size = new System.Drawing.Size(190, 24);
            this.Instance.TabIndex = 1;
            this.Instance.Text = "SQLEXPRESSVIS";
            // 
            // ExpertniNastaveni
            // 
            this.ExpertniNastaveni.AutoSize = true;
            this.ExpertniNastaveni.Location = new System.Drawing.Point(16, 75);
            this.ExpertniNastaveni.Name = "ExpertniNastaveni";
            this.ExpertniNastaveni.Size = new System.Drawing.Size(227, 21);
            this.ExpertniNastaveni.TabIndex = 3;
            this.ExpertniNastaveni.Text = "Expertní nastavení SQL serveru";
            this.toolTip1.SetToolTip(this.ExpertniNastaveni, "Spustí instalaci s možností zásahu uživatelem. Takto lze nastavit například Mixed " +
        "Mode.");
            this.ExpertniNastaveni.UseVisualStyleBackColor = true;
            // 
            // ManagStudio
            // 
            this.ManagStudio.AutoSize = true;
            this.ManagStudio.Location = new System.Drawing.Point(16, 48);
            this.ManagStudio.Name = "ManagStudio";
            this.ManagStudio.Size = new System.Drawing.Size(151, 21);
            this.ManagStudio.TabIndex = 2;
            this.ManagStudio.Text = "Management studio";
            this.toolTip1.SetToolTip(this.ManagStudio, "Nainstaluje se Management Studio (program pro správu SQL serveru)");
            this.ManagStudio.UseVisualStyleBackColor = true;
            // 
            // ObjednavaciBox
            // 
            this.ObjednavaciBox.AutoSize = true;
            this.ObjednavaciBox.Location = new System.Drawing.Point(17, 22);
            this.ObjednavaciBox.Name = "ObjednavaciBox";
            this.ObjednavaciBox.Size = new System.Drawing.Size(154, 21);
            this.ObjednavaciBox.TabIndex = 8;
            this.ObjednavaciBox.Text = "Objednávání on-line";
            this.toolTip1.SetToolTip(this.ObjednavaciBox, "Podle verze Stravného se instaluje buď kiosek se čtečkou karet (do verze S5.05), " +
        "nebo objednací aplikace WIN (od verze S5.06)");
            this.ObjednavaciBox.UseVisualStyleBackColor = true;
            // 
            // KiosekGroup
            // 
            this.KiosekGroup.Controls.Add(this.ObjednavaciBox);
            this.KiosekGroup.Location = new System.Drawing.Point(30, 295);
            this.KiosekGroup.Name = "KiosekGroup";
            this.KiosekGroup.Size = new System.Drawing.Size(317, 48);
            this.KiosekGroup.TabIndex = 10;
            this.KiosekGroup.TabStop = false;
            this.KiosekGroup.Text = "Aplikace pro objednávání on-line";
            // 
            // VydejOnline
            // 
            this.VydejOnline.AutoSize = true;
            this.VydejOnline.Location = new System.Drawing.Point(16, 22);
            this.VydejOnline.Name = "VydejOnline";
            this.VydejOnline.Size = new System.Drawing.Size(104, 21);
            this.VydejOnline.TabIndex = 11;
            this.VydejOnline.Text = "Výdej online";
            this.VydejOnline.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.VydejOnline);
            this.groupBox2.Location = new System.Drawing.Point(30, 352);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(317, 52);
            this.groupBox2.TabIndex = 12;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Aplikace pro výdej online";
            // 
            // Vyber
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.KiosekGroup);
            this.Controls.Add(this.SqlServerGroup);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label1);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "Vyber";
            this.Size = new System.Drawing.Size(388, 500);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.SqlServerGroup.ResumeLayout(false);
            this.SqlServerGroup.PerformLayout();
            this.KiosekGroup.ResumeLayout(false);
            this.KiosekGroup.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        public System.Windows.Forms.CheckBox Provis;
        public System.Windows.Forms.CheckBox SqlServer;
        public System.Windows.Forms.CheckBox ZastupcePlocha;
        public System.Windows.Forms.CheckBox ZastupceMenuStart;
        public System.Windows.Forms.CheckBox ProVsechnyUzivatele;
        private System.Windows.Forms.GroupBox groupBox1;
        public System.Windows.Forms.CheckBox ExpertniNastaveni;
        public System.Windows.Forms.CheckBox ManagStudio;
        public System.Windows.Forms.GroupBox SqlServerGroup;
        public System.Windows.Forms.ToolTip toolTip1;
        public System.Windows.Forms.CheckBox ObjednavaciBox;
        private System.Windows.Forms.GroupBox KiosekGroup;
        public System.Windows.Forms.CheckBox VydejOnline;
        private System.Windows.Forms.GroupBox groupBox2;
        public System.Windows.Forms.ComboBox Instance;
    }
}
