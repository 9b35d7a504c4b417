/*
 * Lets the user choose the directory to install into, then shows its free space, the version
 * already installed there, the versions on offer, and a warning when space looks short. The path
 * comes from Program.DirObjednaciBox, else the registry, else a fixed default. Leaving the path
 * box, or picking a folder with the browse button, saves the path, measures Volno and rescans for
 * OBJ-WIN.exe. AktualizujPotrebneMisto compares its estimate with Volno, so the leave handler
 * should run first.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using Mivezo.Provis.Knihovny;
using Mivezo.Provis.Formulare;

namespace Mivezo.ProvisInstalNet {
  public class KonfiguraceObjednaciBox : UserControl {
    /// <summary>
    /// Estimated bytes needed, set by AktualizujPotrebneMisto; it keeps its last value while the
    /// path is empty.
    /// </summary>
    public long Potreba;
    private Label label1;
    private Button Browse;
    private Label label4;
    private TextBox VolneMisto;
    public TextBox AdresarObjednaciBox;
    public ErrorProvider Error;
    private Label label6;
    private TextBox PotrebneMisto;
    private Label label8;
    private Label label7;
    internal TextBox Nainstalovano;
    internal TextBox KInstalaci;
    private Timer timer1;
    /// <summary>
    /// Free bytes measured by the leave handler; 0 when measuring failed, which always triggers the
    /// space warning because Potreba is at least 10000000.
    /// </summary>
    public long Volno = 0;
    /// <summary>
    /// Path that was actually measured, either the typed directory or its drive root; used only in
    /// the log line.
    /// </summary>
    public string VolnoDir = "";
    private System.ComponentModel.IContainer components = null;

    public KonfiguraceObjednaciBox() {
      InitializeComponent();

      if (string.IsNullOrEmpty(Program.DirObjednaciBox)) {
        string s = Registr.CtiLmStr(MainFrame.RegKey, "AdresarObjednaciBox");
        AdresarObjednaciBox.Text = string.IsNullOrEmpty(s) ? @"C:\Mivezo\ObjednaciBox" : s;
      } else {
        AdresarObjednaciBox.Text = Program.DirObjednaciBox;
      }
    }


    public void AdresarObjednaciBox_Leave(object sender, EventArgs e) {
      // The registry is written only when Program supplied no directory (null), and write errors
      // are ignored.
      if (Program.DirObjednaciBox == null) {
        try {
          Registr.ZapisLmStr(MainFrame.RegKey, "AdresarObjednaciBox", AdresarObjednaciBox.Text);
        } catch {
        }
      }

      // Free space is asked for the typed path first; if that throws, for example for a directory
      // not yet created, its drive root is tried instead.
      try {
        Volno = Misc.VolneMisto(AdresarObjednaciBox.Text);
        VolnoDir = AdresarObjednaciBox.Text;
        VolneMisto.Text = Misc.FormatBytes(Volno);
      } catch {
        try {
          Volno = Misc.VolneMisto(Path.GetPathRoot(AdresarObjednaciBox.Text));
          VolnoDir = Path.GetPathRoot(AdresarObjednaciBox.Text);
          VolneMisto.Text = Misc.FormatBytes(Volno);
        } catch {
          VolneMisto.Text = "";
          Volno = 0;
        }
      }

      // Aktualizuji nainstalovane Objednaci boxy
      Nainstalovano.Text = "";
      if (Directory.Exists(AdresarObjednaciBox.Text)) {
        try {
          List<string> L = new List<string>();
          // Searches only the directory itself for the executable, not its subfolders.
          foreach (string f in Directory.EnumerateFiles(AdresarObjednaciBox.Text, "OBJ-WIN.exe", SearchOption.TopDirectoryOnly)) {
            string m = ZString.Up1(Path.GetFileNameWithoutExtension(f));
            try {
              System.Diagnostics.FileVersionInfo Ver = System.Diagnostics.FileVersionInfo.GetVersionInfo(f);
              string Nfo = string.Format("{0}: {1}.{2:D2}", Ver.ProductName, Ver.FileMajorPart, Ver.FileMinorPart);
              // The build part becomes a letter, so version 5.3 build 2 shows as "5.03b" and build
              // 0 adds nothing.
              if (Ver.FileBuildPart > 0) Nfo += (char)('a' + Ver.FileBuildPart - 1);
              Nfo += string.Format(" ({0:d.M.yyyy})", ProvisInstalNet.GetLinkerTime(f, null));

              L.Add(Nfo);
            } catch (Exception ex) {
              // A file whose version or link time can't be read is still listed, together with the
              // error text.
              L.Add(string.Format("{0}: Nelze zjistit: {1}", m, ex.Message));
            }
          }
          L.Sort();
          Nainstalovano.Text = "";
          foreach (string f in L) Nainstalovano.AppendText(f + "\r\n");
        } catch (Exception) {
          Nainstalovano.Text = "";
        }
      }
    }


    private void Browse_Click(object sender, EventArgs e) {
      FolderBrowserDialog Dlg = ZFileDlg.Directory();
      Dlg.SelectedPath = AdresarObjednaciBox.Text;
      if (Dlg.ShowDialog() != DialogResult.OK) return;

      AdresarObjednaciBox.Text = Dlg.SelectedPath;
      // Runs the leave handler directly so the chosen folder is saved and measured as if the user
      // had tabbed out.
      AdresarObjednaciBox_Leave(null, null);
    }

    private void KonfiguraceObjednaciBox_Enter(object sender, EventArgs e) {
      MainFrame.MF.AktualizujNext();
    }

    public void AktualizujPotrebneMisto() {
      if (string.IsNullOrEmpty(AdresarObjednaciBox.Text)) {
        // An empty path only clears the warning; Potreba and the displayed size keep their
        // previous values.
        Error.SetError(AdresarObjednaciBox, null);
      } else {
        Potreba = 0;
        // The application code is Reg.Aplikacni up to its last '-', e.g. "ABC-12" gives "ABC";
        // without a '-' Substring throws.
        string ac = MainFrame.MF.Reg.Aplikacni.Substring(0, MainFrame.MF.Reg.Aplikacni.LastIndexOf('-'));
        foreach (Balicek b in MainFrame.MF.InstalovaneBalicky(ac)) {
          Potreba += b.VelSkut;
        }

        // Adds about 11% and a fixed 10000000 bytes: packages of 90000000 give 100000000, then
        // 110000000.
        Potreba = Potreba * 10 / 9;
        Potreba = Potreba + 10000000;

        PotrebneMisto.Text = Misc.FormatBytes(Potreba);
        Log.Print(@"Potřebné místo={0}, volno={1}  ""{2}""", Misc.FormatBytes(Potreba), Misc.FormatBytes(Volno), VolnoDir);

        // Only a warning icon and focus; nothing here blocks continuing.
        if (Volno < Potreba) {
          Error.SetError(AdresarObjednaciBox, "Varování: Na disku zřejmě není dostatek místa pro instalaci a běh programu");
          AdresarObjednaciBox.Focus();
        } else {
          Error.SetError(AdresarObjednaciBox, null);
        }
      }
    }

    public void AktualizujKInstalaci() {
      List<string> L = new List<string>();
      foreach (System.Data.DataRow r in MainFrame.MF.InstalXmlTable.Rows) {
        string apl = (string)r["Aplikace"];
        // Lists only "SB" rows whose VerzeApl matches the code Reg.KodOmezeni returns for that
        // row's PoziceApl.
        if (apl != "SB") continue;
        int fverze = MainFrame.MF.Reg.KodOmezeni('S', (int)r["PoziceApl"]);
        if (fverze != (int)r["VerzeApl"]) continue;
        // Verze and Oprava are joined with no separator.
        string Nfo = string.Format("{0}: {1}{2}", (string)r["Nazev"], r["Verze"], r["Oprava"]);
        // The date is appended only when the cell holds a DateTime, so empty cells are skipped.
        if (r["Vytvoreno"] is DateTime) Nfo += string.Format(" ({0:d.M.yyyy})", r["Vytvoreno"]);
        L.Add(Nfo);
      }

      L.Sort();
      KInstalaci.Text = "";
      foreach (string f in L) KInstalaci.AppendText(f + "\r\n");
    }

    protected override void Dispose(bool disposing) {
      if (disposing && components != null) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Designer layout; it also wires the path box Leave, the browse Click and the control Enter
    /// handlers.
    /// </summary>
    private void InitializeComponent() {
      components = new System.ComponentModel.Container();
      label1 = new Label();
      AdresarObjednaciBox = new TextBox();
      Browse = new Button();
      label4 = new Label();
      VolneMisto = new TextBox();
      Error = new ErrorProvider(components);
      PotrebneMisto = new TextBox();
      label6 = new Label();
      label7 = new Label();
      label8 = new Label();
      KInstalaci = new TextBox();
      Nainstalovano = new TextBox();
      timer1 = new Timer(components);
      ((System.ComponentModel.ISupportInitialize)Error).BeginInit();
      SuspendLayout();
      //
      // label1
      //
      label1.AutoSize = true;
      label1.Location = new System.Drawing.Point(16, 16);
      label1.Margin = new Padding(4, 0, 4, 0);
      label1.Name = "label1";
      label1.Size = new System.Drawing.Size(229, 17);
      label1.TabIndex = 0;
      label1.Text = "Zadejte adresář pro objednaci box:";
      //
      // AdresarObjednaciBox
      //
      AdresarObjednaciBox.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
      AdresarObjednaciBox.AutoCompleteSource = AutoCompleteSource.FileSystemDirectories;
      AdresarObjednaciBox.Location = new System.Drawing.Point(19, 36);
      AdresarObjednaciBox.Name = "AdresarObjednaciBox";
      AdresarObjednaciBox.Size = new System.Drawing.Size(299, 23);
      AdresarObjednaciBox.TabIndex = 1;
      AdresarObjednaciBox.Leave += new EventHandler(AdresarObjednaciBox_Leave);
      //
      // Browse
      //
      Browse.Location = new System.Drawing.Point(337, 36);
      Browse.Name = "Browse";
      Browse.Size = new System.Drawing.Size(32, 23);
      Browse.TabIndex = 2;
      Browse.Text = "...";
      Browse.UseVisualStyleBackColor = true;
      Browse.Click += new EventHandler(Browse_Click);
      //
      // label4
      //
      label4.AutoSize = true;
      label4.Location = new System.Drawing.Point(193, 408);
      label4.Name = "label4";
      label4.Size = new System.Drawing.Size(85, 17);
      label4.TabIndex = 14;
      label4.Text = "Volné místo:";
      //
      // VolneMisto
      //
      VolneMisto.Enabled = false;
      VolneMisto.Location = new System.Drawing.Point(195, 428);
      VolneMisto.Name = "VolneMisto";
      VolneMisto.ReadOnly = true;
      VolneMisto.Size = new System.Drawing.Size(100, 23);
      VolneMisto.TabIndex = 15;
      //
      // Error
      //
      Error.ContainerControl = this;
      //
      // PotrebneMisto
      //
      PotrebneMisto.Enabled = false;
      PotrebneMisto.Location = new System.Drawing.Point(19, 428);
      PotrebneMisto.Name = "PotrebneMisto";
      PotrebneMisto.ReadOnly = true;
      PotrebneMisto.Size = new System.Drawing.Size(100, 23);
      PotrebneMisto.TabIndex = 13;
      //
      // label6
      //
      label6.AutoSize = true;
      label6.Location = new System.Drawing.Point(16, 408);
      label6.Name = "label6";
      label6.Size = new System.Drawing.Size(107, 17);
      label6.TabIndex = 12;
      label6.Text = "Potřebné místo:";
      //
      // label7
      //
      label7.AutoSize = true;
      label7.Location = new System.Drawing.Point(16, 273);
      label7.Name = "label7";
      label7.Size = new System.Drawing.Size(76, 17);
      label7.TabIndex = 8;
      label7.Text = "K instalaci:";
      //
      // label8
      //
      label8.AutoSize = true;
      label8.Location = new System.Drawing.Point(193, 273);
      label8.Name = "label8";
      label8.Size = new System.Drawing.Size(102, 17);
      label8.TabIndex = 10;
      label8.Text = "Nainstalováno:";
      //
      // KInstalaci
      //
      KInstalaci.Enabled = false;
      KInstalaci.Location = new System.Drawing.Point(19, 293);
      KInstalaci.Multiline = true;
      KInstalaci.Name = "KInstalaci";
      KInstalaci.ReadOnly = true;
      KInstalaci.Size = new System.Drawing.Size(173, 112);
      KInstalaci.TabIndex = 9;
      //
      // Nainstalovano
      //
      Nainstalovano.Enabled = false;
      Nainstalovano.Location = new System.Drawing.Point(196, 293);
      Nainstalovano.Multiline = true;
      Nainstalovano.Name = "Nainstalovano";
      Nainstalovano.ReadOnly = true;
      Nainstalovano.Size = new System.Drawing.Size(172, 112);
      Nainstalovano.TabIndex = 11;
      //
      // timer1
      //
      timer1.Interval = 400;
      //
      // KonfiguraceObjednaciBox
      //
      AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
      AutoScaleMode = AutoScaleMode.Font;
      Controls.Add(Nainstalovano);
      Controls.Add(KInstalaci);
      Controls.Add(label8);
      Controls.Add(label7);
      Controls.Add(label6);
      Controls.Add(PotrebneMisto);
      Controls.Add(VolneMisto);
      Controls.Add(label4);
      Controls.Add(Browse);
      Controls.Add(AdresarObjednaciBox);
      Controls.Add(label1);
      Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
      Margin = new Padding(4);
      Name = "KonfiguraceObjednaciBox";
      Size = new System.Drawing.Size(388, 469);
      Enter += new EventHandler(KonfiguraceObjednaciBox_Enter);
      ((System.ComponentModel.ISupportInitialize)Error).EndInit();
      ResumeLayout(false);
      PerformLayout();
    }

  }
}
