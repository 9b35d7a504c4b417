/*
 * Shows a licence agreement as a user control: the licence text loaded from resources sits in a
 * read-only scrolling box, with an agreement checkbox and contact labels below it. The constructor
 * builds the controls, then fills in the label and licence text and stores each link label's full
 * text as its link data. The click handlers start a process with that stored text.
 */
namespace Mivezo.ProvisInstalNet
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Mivezo.ProvisInstalNet.Properties;

    public class Licence : UserControl
    {
        private Label label1;
        private LinkLabel Web;
        private LinkLabel Mail;
        private Label label2;
        /// <summary>
        /// Public, so code outside the control can read the agreement checkbox.
        /// </summary>
        public CheckBox Souhlas;
        public TextBox TextLicence;
        private IContainer components = null;

        public Licence()
        {
            // Must run first, since the lines below use the controls it creates.
            InitializeComponent();

            label1.Text = "Ukázková společnost, s.r.o.\r\n" +
                          "Hlavní 1\r\n" +
                          "100 00 Město\r\n" +
                          "tel.: 000000000, 000000001";

            TextLicence.Text = Resources.Licence;

            // The link spans the whole text, so clicking anywhere passes the full text as LinkData
            // to the handler.
            Web.Links.Add(0, Web.Text.Length, Web.Text);
            Mail.Links.Add(0, Mail.Text.Length, Mail.Text);
        }

        private void Web_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The text stored by the constructor becomes the target the new process starts with.
            var ps = new System.Diagnostics.ProcessStartInfo(e.Link.LinkData.ToString());
            System.Diagnostics.Process.Start(ps);
        }

        private void Mail_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            var ps = new System.Diagnostics.ProcessStartInfo(e.Link.LinkData.ToString());
            System.Diagnostics.Process.Start(ps);
        }

        protected override void Dispose(bool disposing)
        {
            // Only on an explicit Dispose; nothing here assigns components, so it stays null.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            label1 = new Label();
            Web = new LinkLabel();
            Mail = new LinkLabel();
            TextLicence = new TextBox();
            label2 = new Label();
            Souhlas = new CheckBox();
            SuspendLayout();

            label1.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Bold, GraphicsUnit.Point, (byte)238);
            label1.Location = new Point(16, 351);
            label1.Margin = new Padding(4, 0, 4, 0);
            label1.Name = "label1";
            label1.Size = new Size(355, 90);
            label1.TabIndex = 0;
            label1.Text = "Ukázková společnost, s.r.o.\r\nHlavní 1\r\n100 00 Město\r\ntel.: 000000000, 000000001";

            Web.AutoSize = true;
            Web.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, (byte)238);
            Web.Location = new Point(16, 441);
            Web.Margin = new Padding(4, 0, 4, 0);
            Web.Name = "Web";
            Web.Size = new Size(135, 16);
            Web.TabIndex = 1;
            Web.TabStop = true;
            Web.Text = "http://www.vendor.example";
            Web.LinkClicked += Web_LinkClicked;

            Mail.AutoSize = true;
            Mail.Font = new Font("Microsoft Sans Serif", 9.75f, FontStyle.Regular, GraphicsUnit.Point, (byte)238);
            Mail.Location = new Point(198, 441);
            Mail.Margin = new Padding(4, 0, 4, 0);
            Mail.Name = "Mail";
            Mail.Size = new Size(155, 16);
            Mail.TabIndex = 2;
            Mail.TabStop = true;
            Mail.Text = "mailto:info@vendor.example";
            Mail.LinkClicked += Mail_LinkClicked;

            TextLicence.Location = new Point(19, 37);
            TextLicence.Margin = new Padding(4);
            TextLicence.Multiline = true;
            TextLicence.Name = "TextLicence";
            TextLicence.ReadOnly = true;
            TextLicence.ScrollBars = ScrollBars.Vertical;
            TextLicence.Size = new Size(352, 283);
            TextLicence.TabIndex = 3;

            label2.AutoSize = true;
            label2.Location = new Point(16, 16);
            label2.Margin = new Padding(4, 0, 4, 0);
            label2.Name = "label2";
            label2.Size = new Size(304, 17);
            label2.TabIndex = 4;
            label2.Text = "Přečtěte si prosím následující licenční ujednání:";

            Souhlas.AutoSize = true;
            Souhlas.Location = new Point(19, 327);
            Souhlas.Name = "Souhlas";
            Souhlas.Size = new Size(181, 21);
            Souhlas.TabIndex = 5;
            Souhlas.Text = "Č&etl(a) jsem a souhlasím";
            Souhlas.UseVisualStyleBackColor = true;

            AutoScaleDimensions = new SizeF(8f, 16f);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(Souhlas);
            Controls.Add(label2);
            Controls.Add(TextLicence);
            Controls.Add(Mail);
            Controls.Add(Web);
            Controls.Add(label1);
            Font = new Font("Microsoft Sans Serif", 10f, FontStyle.Regular, GraphicsUnit.Point, (byte)238);
            Margin = new Padding(4);
            Name = "Licence";
            Size = new Size(388, 469);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
