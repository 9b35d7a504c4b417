/*
 * Lists the svn location of the solution folder and its subfolders, and on a button press runs the
 * whole installer pipeline. Either button sets JeCDNet and opens a small modal progress window.
 * The window's Shown handler then does the work on the UI thread: svn update, an interim VytvorSup
 * pass, an msbuild of Sln, the final .sup packages and an upload. Each step runs in its own modal
 * VytvorInstalForm, and a failed svn or msbuild exit closes the progress window and stops the
 * chain.
 */
using Mivezo.Provis.Knihovny;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Mivezo.ProvisInstalNet.VytvorInstalaci
{
    /// <summary>
    /// Tvorba instalačky
    /// </summary>
    class NsiForm : Form
    {
        public NsiForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Solution file path, quoted as the first msbuild argument, so it must be set before
        /// either build button is pressed.
        /// </summary>
        public string Sln { get; set; }

        public string SvnInfo { set { Info.Text = value; } }

        /// <summary>
        /// The process's current directory; the relative folders made with MkdirP after the build
        /// resolve against it too.
        /// </summary>
        public string SolutionDir => Environment.CurrentDirectory;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The svn calls run synchronously during load, so the dialog appears only after every
            // one returns.
            SvnInfo = ZString.FormatTable(GetSvnInfo());
        }
        /// <summary>
        /// Adds one row per subfolder whose name does not begin with a dot, then a last row
        /// labelled "solution" for the directory itself.
        /// </summary>
        private string GetSvnInfo()
        {
            var sb = new StringBuilder();
            string[] ds = Directory.GetDirectories(SolutionDir);
            foreach (var dir in ds)
            {
                string d = Path.GetFileName(dir);
                if (d.StartsWith("."))
                    continue;
                AskInfo(sb, dir);
            }
            AskInfo(sb, SolutionDir, "solution");
            return sb.ToString();
        }
        /// <summary>
        /// Reads svn info output in code page 852 and uses only lines whose text before the colon
        /// is exactly URL. It drops the value's first seven characters and splits the rest at '/'
        /// into at most three parts. The second part, passed through Up1, becomes the row name
        /// unless one was given, and the third part is printed after it.
        /// </summary>
        private void AskInfo(StringBuilder sb, string projDir, string name = null)
        {
            string rad = Misc.POpen("svn", $"info \"{projDir}\"", encoding: Encoding.GetEncoding(852));
            var lns = rad.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var ln in lns)
            {
                ZString.Split2(ln, ':', out string n, out string h);
                if (n == "URL")
                {
                    var url = h.Substring(7);
                    var sa = url.Split(new[] { '/' }, 3);
                    if (name == null)
                        name = ZString.Up1(sa[1]);
                    // The name is left-aligned in 14 characters, so "solution" gets six padding
                    // spaces before the tab.
                    sb.AppendFormat("{0,-14}\t {1}\r\n", name, sa[2]);
                }
            }
        }

        /// <summary>
        /// Set by the pressed button and read in ProgressForm_Shown; true adds CDnet.sup and makes
        /// it the uploaded package.
        /// </summary>
        private bool JeCDNet = false;

        private void BUkazka_Click(object sender, EventArgs e)
        {
            JeCDNet = false;
            VytvorInst();
        }

        private void BInstal_Click(object sender, EventArgs e)
        {
            JeCDNet = true;
            VytvorInst();
        }

        /// <summary>
        /// Work starts from the Shown event, so the waiting label is painted first. ShowDialog
        /// returns only when the handler closes the form, on success or failure.
        /// </summary>
        private void VytvorInst()
        {
            ProgressForm = new Form();
            var l = new Label();
            l.Padding = new Padding(10, 10, 10, 10);
            l.Font = new Font(l.Font.FontFamily, 18f);
            l.AutoSize = true;
            ProgressForm.Controls.Add(l);
            l.Text = "Vytváří se instalačka, prosím čekejte...";
            ProgressForm.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            ProgressForm.AutoSize = true;
            ProgressForm.StartPosition = FormStartPosition.CenterParent;
            ProgressForm.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ProgressForm.ShowInTaskbar = false;
            ProgressForm.Shown += ProgressForm_Shown;
            ProgressForm.ShowDialog();
            ProgressForm.Dispose();
        }
        private void ProgressForm_Shown(object sender, EventArgs e)
        {
            var dirs = Directory.GetDirectories(SolutionDir)
                .Where(d => Path.GetFileName(d) != ".svn" && Path.GetFileName(d) != "balicky").ToArray();
            // The solution folder and every subfolder except .svn and balicky are updated in one
            // svn call. A nonzero exit stops everything before the build and is reported here.
            string arg = "update . " + String.Join(" ", dirs.Select(d => "\"" + d + "\""));
            var psi = new ProcessStartInfo("svn", arg);
            psi.WorkingDirectory = SolutionDir;
            using (Process p = Process.Start(psi))
            {
                p.WaitForExit();
                if (p.ExitCode != 0)
                {
                    ProgressForm.Close();
                    MessageBox.Show($"Chyba {p.ExitCode} při svn {arg}", "NSI");
                    return;
                }
            }

            // Only this pre-build pass gives VytvorSup a true sixth argument; the .sup file
            // depends on JeCDNet.
            string path = Path.Combine(SolutionDir, JeCDNet ? "CDNet.sup" : "Ukazka.sup");
            IAkce akce = new VytvorSup(path, false, null, null, false, true);
            Form f = new VytvorInstalForm(akce, !NoClose.Checked);
            f.Text = "Meziverze " + path;
            f.ShowDialog();
            f.Dispose();

            bool Rebuild = false;

            string msBuild = Path.Combine(Environment.GetEnvironmentVariable("windir"),
                @"Microsoft.NET\Framework\v4.0.30319\msbuild.exe");

            string toolsDir = Environment.GetEnvironmentVariable("PROGRAMFILES(X86)");
            string sdkDir = Path.Combine(toolsDir, @"Microsoft SDKs\Windows\v10.0A\bin\NETFX 4.8.1 Tools");
            // Warnings are silenced, PostBuildEvent is emptied and the SDK tools folder comes from
            // the 32-bit Program Files variable.
            arg = "\"" + Sln + "\" /p:WarningLevel=0 /p:Configuration=Debug /p:TargetFrameworkSDKToolsDirectory=\"" + sdkDir + "\" /p:PostBuildEvent=";
            if (Rebuild)
                arg += " /t:Rebuild";
            // cmd /k keeps the console open, so WaitForExit waits until that window is closed and
            // the exit code checked is cmd's.
            if (NoClose.Checked)
            {
                arg = "/k " + msBuild + " " + arg;
                msBuild = "cmd.exe";
            }
            psi = new ProcessStartInfo(msBuild, arg);
            using (Process p = Process.Start(psi))
            {
                p.WaitForExit();
                if (p.ExitCode != 0)
                {
                    ProgressForm.Close();
                    MessageBox.Show($"Chyba {p.ExitCode} při msbuild", "NSI");
                    return;
                }
            }

            Misc.MkdirP("balicky");
            Misc.MkdirP("Supapl\\bin\\Debug\\Help");
            path = Path.Combine(SolutionDir, "Ukazka.sup");
            akce = new VytvorSup(path, false, null, null, false, false);
            f = new VytvorInstalForm(akce, !NoClose.Checked);
            f.Text = "Vytvoření " + path;
            f.ShowDialog();
            f.Dispose();

            if (JeCDNet)
            {
                path = Path.Combine(SolutionDir, "CDnet.sup");
                akce = new VytvorSup(path, false, null, null, false, false);
                f = new VytvorInstalForm(akce, !NoClose.Checked);
                f.Text = "Vytvoření " + path;
                f.ShowDialog();
                f.Dispose();
            }

            // path still holds the last package created, CDnet.sup when JeCDNet is true and
            // Ukazka.sup otherwise, so only that one is uploaded.
            akce = new VytvorSup(path, true, Program.User, Program.Pass, Mail.Checked, false);
            f = new VytvorInstalForm(akce, !NoClose.Checked);
            f.Text = "Upload " + path;
            f.ShowDialog();
            f.Dispose();

            ProgressForm.Close();
            MessageBox.Show("Instalačka vytvořena", "NSI");
            // This closes the form when it was shown with ShowDialog; the failure returns above
            // leave it open.
            DialogResult = DialogResult.OK;
        }
        private void BStorno_Click(object sender, EventArgs e)
        {
            // BStorno is also the CancelButton with DialogResult.Cancel, so Escape ends the dialog
            // the same way.
            Close();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Mail starts checked and NoClose unchecked; Info uses Consolas so the padded svn rows
        /// line up.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NsiForm));
            this.Info = new System.Windows.Forms.TextBox();
            this.BStorno = new System.Windows.Forms.Button();
            this.BInstal = new System.Windows.Forms.Button();
            this.BUkazka = new System.Windows.Forms.Button();
            this.Mail = new System.Windows.Forms.CheckBox();
            this.NoClose = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            //
            // Info
            //
            this.Info.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.Info.Font = new System.Drawing.Font("Consolas", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.Info.Location = new System.Drawing.Point(33, 20);
            this.Info.Multiline = true;
            this.Info.Name = "Info";
            this.Info.ReadOnly = true;
            this.Info.Size = new System.Drawing.Size(536, 174);
            this.Info.TabIndex = 3;
            //
            // BStorno
            //
            this.BStorno.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.BStorno.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.BStorno.Location = new System.Drawing.Point(491, 239);
            this.BStorno.Name = "BStorno";
            this.BStorno.Size = new System.Drawing.Size(75, 23);
            this.BStorno.TabIndex = 2;
            this.BStorno.Text = "&Storno";
            this.BStorno.UseVisualStyleBackColor = true;
            this.BStorno.Click += new System.EventHandler(this.BStorno_Click);
            //
            // BInstal
            //
            this.BInstal.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.BInstal.Location = new System.Drawing.Point(242, 239);
            this.BInstal.Name = "BInstal";
            this.BInstal.Size = new System.Drawing.Size(228, 23);
            this.BInstal.TabIndex = 1;
            this.BInstal.Text = "Ostrá (CDNET, NET) + VERZE + testovací";
            this.BInstal.UseVisualStyleBackColor = true;
            this.BInstal.Click += new System.EventHandler(this.BInstal_Click);
            //
            // BUkazka
            //
            this.BUkazka.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.BUkazka.Location = new System.Drawing.Point(34, 239);
            this.BUkazka.Name = "BUkazka";
            this.BUkazka.Size = new System.Drawing.Size(202, 23);
            this.BUkazka.TabIndex = 0;
            this.BUkazka.Text = "Testovací (UKAZKA, NETTEST)";
            this.BUkazka.UseVisualStyleBackColor = true;
            this.BUkazka.Click += new System.EventHandler(this.BUkazka_Click);
            //
            // Mail
            //
            this.Mail.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.Mail.AutoSize = true;
            this.Mail.Checked = true;
            this.Mail.CheckState = System.Windows.Forms.CheckState.Checked;
            this.Mail.Location = new System.Drawing.Point(34, 201);
            this.Mail.Name = "Mail";
            this.Mail.Size = new System.Drawing.Size(90, 17);
            this.Mail.TabIndex = 4;
            this.Mail.Text = "Poslat e-maily";
            this.Mail.UseVisualStyleBackColor = true;
            //
            // NoClose
            //
            this.NoClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.NoClose.AutoSize = true;
            this.NoClose.Location = new System.Drawing.Point(146, 200);
            this.NoClose.Name = "NoClose";
            this.NoClose.Size = new System.Drawing.Size(100, 17);
            this.NoClose.TabIndex = 5;
            this.NoClose.Text = "Nezavírat okna";
            this.NoClose.UseVisualStyleBackColor = true;
            //
            // NsiForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.BStorno;
            this.ClientSize = new System.Drawing.Size(603, 280);
            this.Controls.Add(this.NoClose);
            this.Controls.Add(this.Mail);
            this.Controls.Add(this.BUkazka);
            this.Controls.Add(this.BInstal);
            this.Controls.Add(this.BStorno);
            this.Controls.Add(this.Info);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "NsiForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "NsiForm";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        private IContainer components = null;
        /// <summary>
        /// Created anew for each run and disposed once its ShowDialog returns.
        /// </summary>
        private Form ProgressForm;
        private TextBox Info;
        private Button BStorno;
        private Button BInstal;

        private Button BUkazka;

        private CheckBox Mail;
        private CheckBox NoClose;
    }
}
