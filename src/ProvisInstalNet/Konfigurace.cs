/*
 * Wizard page that collects the install folder and two numbers, then derives a space estimate, a
 * low-space warning and the list of versions to install. The constructor takes the folder from
 * Program.Dir, the saved registry value or a fixed default, and attaches the number handlers last.
 * Leaving the folder field, or picking a folder with Browse, saves the folder and measures free
 * space. It also reads the installed version and, when both numbers are empty, fills them from
 * instal.flg. Any number change goes through Skupiny, which copies both numbers into
 * MainFrame.MF.Reg, then updates space and the list and refreshes Next.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using Mivezo.Provis.Knihovny;
using Mivezo.Provis.Formulare;
using Mivezo.ProvisInstalNet.Knihovny;

namespace Mivezo.ProvisInstalNet {
  /// <summary>
  /// Wizard page for the ProVIS folder and the application and serial numbers. It remembers the
  /// folder, shows free and needed space, and lists installed and available versions.
  /// </summary>
  public class Konfigurace : UserControl {
    /// <summary>
    /// Estimated bytes needed, set by AktualizujPotrebneMisto; it keeps its last value while the
    /// numbers are incomplete.
    /// </summary>
    public long Potreba;
    /// <summary>
    /// Free bytes on VolnoDir, which is Adresar.Text or its drive root; Volno stays 0 when neither
    /// can be measured, which makes the space warning appear.
    /// </summary>
    public long Volno = 0;
    public string VolnoDir = "";
    public Label label1;
    public TextBox Adresar;
    private Button Browse;
    private Label label2;
    public ZTextBox AplCislo;
    private Label label3;
    public ZTextBox SerCislo;
    private Label label4;
    private TextBox VolneMisto;
    private Label label6;
    private TextBox PotrebneMisto;
    private Label label7;
    private Label label8;
    internal TextBox KInstalaci;
    internal TextBox Nainstalovano;
    public ErrorProvider Error;
    private System.ComponentModel.IContainer components = null;

    public Konfigurace() {
      InitializeComponent();

      // A folder from the command line takes precedence and, per Adresar_Leave, is not written to
      // the registry.
      if (string.IsNullOrEmpty(Program.Dir)) {
        string s = Registr.CtiLmStr(MainFrame.RegKey, "Adresar");
        Adresar.Text = string.IsNullOrEmpty(s) ? @"C:\Mivezo\ProvisNet" : s;
      } else {
        Adresar.Text = Program.Dir;
      }
      if (!string.IsNullOrEmpty(Program.AplCislo)) AplCislo.Text = Program.AplCislo;
      if (!string.IsNullOrEmpty(Program.SerCislo)) SerCislo.Text = Program.SerCislo;

      // Attached only now, so the values above do not run the handler while MainFrame.MF is
      // still being constructed.
      AplCislo.TextChanged += new EventHandler(Cislo_TextChanged);
      SerCislo.TextChanged += new EventHandler(Cislo_TextChanged);
    }


    public void Adresar_Leave(object sender, EventArgs e) {
      if (string.IsNullOrEmpty(Program.Dir)) {
        try {
          // Registry write errors are ignored so leaving the field does not fail.
          Registr.ZapisLmStr(MainFrame.RegKey, "Adresar", Adresar.Text);
        } catch {
        }
      }

      // The folder may not exist yet, so on failure free space is measured on its drive root.
      try {
        Volno = Misc.VolneMisto(Adresar.Text);
        VolnoDir = Adresar.Text;
        VolneMisto.Text = Misc.FormatBytes(Volno);
      } catch {
        try {
          // A relative path such as "abc" has an empty root, so this also throws and leaves Volno
          // at 0.
          Volno = Misc.VolneMisto(Path.GetPathRoot(Adresar.Text));
          VolnoDir = Path.GetPathRoot(Adresar.Text);
          VolneMisto.Text = Misc.FormatBytes(Volno);
        } catch {
          VolneMisto.Text = "";
          Volno = 0;
        }
      }

      Nainstalovano.Text = "";
      if (Directory.Exists(Adresar.Text)) {
        try {
          List<string> L = new List<string>();
          // Only the folder itself is searched; m, the shown file name, appears only in the error
          // line.
          foreach (string f in Directory.EnumerateFiles(Adresar.Text, "ProvisNet.exe", SearchOption.TopDirectoryOnly)) {
            string m = ZString.Up1(Path.GetFileNameWithoutExtension(f));
            try {
              System.Diagnostics.FileVersionInfo Ver = System.Diagnostics.FileVersionInfo.GetVersionInfo(f);
              string Nfo = string.Format("{0}: {1}.{2:D2}", Ver.ProductName, Ver.FileMajorPart, Ver.FileMinorPart);
              // The build part becomes a letter suffix: file version 3.5.2 shows as "3.05b".
              if (Ver.FileBuildPart > 0) Nfo += (char)('a' + Ver.FileBuildPart - 1);
              Nfo += string.Format(" ({0:d.M.yyyy})", ProvisInstalNet.GetLinkerTime(f, null));
              L.Add(Nfo);
            } catch (Exception ex) {
              L.Add(string.Format("{0}: Nelze zjistit: {1}", m, ex.Message));
            }
          }
          L.Sort();
          foreach (string f in L) Nainstalovano.AppendText(f + "\r\n");
        } catch (Exception) {
          // Any failure clears the partial list as well.
          Nainstalovano.Text = "";
        }

        // instal.flg from an earlier installation: line 2 is the application number, line 4 the
        // serial number.
        if (AplCislo.Text.Length == 0 && SerCislo.Text.Length == 0) {
          // Runs only while both numbers are empty, so typed or command-line numbers are not
          // overwritten. Setting Text here raises Cislo_TextChanged and recomputes the estimates.
          // Files with fewer than four lines are ignored.
          try {
            string flg = Path.Combine(Adresar.Text, "instal.flg");
            if (File.Exists(flg)) {
              string[] radky = File.ReadAllLines(flg);
              if (radky.Length >= 4) {
                AplCislo.Text = radky[1].Trim();
                SerCislo.Text = radky[3].Trim();
              }
            }
          } catch {
          }
        }
      }
    }


    private void Browse_Click(object sender, EventArgs e) {
      FolderBrowserDialog Dlg = ZFileDlg.Directory();
      Dlg.SelectedPath = Adresar.Text;
      // Cancel leaves the folder and all derived values unchanged.
      if (Dlg.ShowDialog() != DialogResult.OK) return;

      Adresar.Text = Dlg.SelectedPath;
      // Setting Text in code does not raise Leave.
      Adresar_Leave(null, null);
    }

    private void Konfigurace_Enter(object sender, EventArgs e) {
      // Refreshes the Next button each time the page receives focus.
      MainFrame.MF.AktualizujNext();
    }

    private void Cislo_TextChanged(object sender, EventArgs e) {
      // Runs on every keystroke in either number field.
      AktualizujPotrebneMisto();
      AktualizujKInstalaci();
      MainFrame.MF.AktualizujNext();
    }

    /// <summary>
    /// Copies the numbers into MainFrame.MF.Reg and returns the application number without its
    /// check group, or null while it holds no complete group yet.
    /// </summary>
    private string Skupiny() {
      MainFrame.MF.Reg.Aplikacni = AplCislo.Text;
      MainFrame.MF.Reg.SerCislo = SerCislo.Text;
      // For example, "AB-CD-X" gives i = 5 and returns "AB-CD". No dash (i = -1) or a leading dash
      // (i = 0) returns null, and "AB--X" yields "AB-", whose empty group also returns null.
      int i = AplCislo.Text.LastIndexOf('-');
      if (i <= 0) return null;
      string ac = AplCislo.Text.Substring(0, i);
      // Registrace.KodOmezeni reads the first character of every group, so an empty one throws.
      if (Array.Exists(ac.Split('-'), s => s.Length == 0)) return null;
      return ac;
    }

    public void AktualizujPotrebneMisto() {
      // Also sets Reg, which InstalovaneBalicky reads; this runs before AktualizujKInstalaci.
      string ac = Skupiny();
      // Without a usable number or folder, the warning and text are cleared but Potreba keeps its
      // previous value.
      if (ac == null || string.IsNullOrEmpty(Adresar.Text)) {
        Error.SetError(Adresar, null);
        PotrebneMisto.Text = "";
        return;
      }

      Potreba = 0;
      foreach (Balicek b in MainFrame.MF.InstalovaneBalicky(ac)) {
        Potreba += b.VelSkut;
      }
      // About 11% plus 10,000,000 bytes; multiplying before dividing keeps integer precision.
      Potreba = Potreba * 10 / 9;
      // For example, 90,000,000 bytes of packages become 100,000,000 above and 110,000,000 here,
      // shown as 104.9 MB.
      Potreba = Potreba + 10000000;

      PotrebneMisto.Text = Misc.FormatBytes(Potreba);
      Log.Print(@"Potřebné místo={0}, volno={1}  ""{2}""", Misc.FormatBytes(Potreba), Misc.FormatBytes(Volno), VolnoDir);

      // Only a warning icon on the folder field; nothing here blocks the wizard.
      if (Volno < Potreba) {
        Error.SetError(Adresar, "Varování: Na disku zřejmě není dostatek místa pro instalaci a běh programu");
      } else {
        Error.SetError(Adresar, null);
      }
    }

    /// <summary>
    /// For each one-letter package, lists every InstalXmlTable row of that application whose
    /// VerzeApl equals what Reg.KodOmezeni returns for the letter and the row's PoziceApl. The
    /// sorted lines replace the box text.
    /// </summary>
    public void AktualizujKInstalaci() {
      string ac = Skupiny();
      if (ac == null) {
        KInstalaci.Text = "";
        return;
      }

      List<string> L = new List<string>();
      foreach (Balicek b in MainFrame.MF.InstalovaneBalicky(ac)) {
        // Only the one-letter ProVIS packages; SV and SB have their own pages.
        if (b.Id == null || b.Id.Length != 1) continue;
        foreach (System.Data.DataRow r in MainFrame.MF.InstalXmlTable.Rows) {
          if ((string)r["Aplikace"] != b.Id) continue;
          if (MainFrame.MF.Reg.KodOmezeni(b.Id[0], (int)r["PoziceApl"]) != (int)r["VerzeApl"]) continue;
          string Nfo = string.Format("{0}: {1}{2}", (string)r["Nazev"], r["Verze"], r["Oprava"]);
          // A Vytvoreno value that is not a DateTime, such as DBNull, just drops the date.
          if (r["Vytvoreno"] is DateTime) Nfo += string.Format(" ({0:d.M.yyyy})", r["Vytvoreno"]);
          L.Add(Nfo);
        }
      }

      L.Sort();
      KInstalaci.Text = "";
      foreach (string f in L) KInstalaci.AppendText(f + "\r\n");
    }

    /// <summary>
    /// Registrace formats the serial number with D6, so it must be 1 to 6 digits.
    /// </summary>
    public bool KontrolaSerioveho() {
      // Only ASCII digits pass: "000123" is valid, while "" and "1234567" are not. MaxLength
      // limits only typing, so text set in code, such as from instal.flg, is checked here.
      string s = SerCislo.Text;
      if (s.Length < 1 || s.Length > 6) return false;
      foreach (char c in s) {
        if (c < '0' || c > '9') return false;
      }
      return true;
    }

    protected override void Dispose(bool disposing) {
      if (disposing && components != null) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Adresar.Leave and the page's Enter are wired here; the number TextChanged handlers are added
    /// later by the constructor.
    /// </summary>
    private void InitializeComponent() {
      components = new System.ComponentModel.Container();
      label1 = new Label();
      Adresar = new TextBox();
      Browse = new Button();
      label2 = new Label();
      AplCislo = new ZTextBox();
      label3 = new Label();
      SerCislo = new ZTextBox();
      label4 = new Label();
      VolneMisto = new TextBox();
      Error = new ErrorProvider(components);
      PotrebneMisto = new TextBox();
      label6 = new Label();
      label7 = new Label();
      label8 = new Label();
      KInstalaci = new TextBox();
      Nainstalovano = new TextBox();
      ((System.ComponentModel.ISupportInitialize)Error).BeginInit();
      SuspendLayout();
      //
      // label1
      //
      label1.AutoSize = true;
      label1.Location = new System.Drawing.Point(16, 16);
      label1.Margin = new Padding(4, 0, 4, 0);
      label1.Name = "label1";
      label1.Size = new System.Drawing.Size(276, 17);
      label1.TabIndex = 0;
      label1.Text = "Zadejte adresář pro instalaci ProMIVEZO:";
      //
      // Adresar
      //
      Adresar.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
      Adresar.AutoCompleteSource = AutoCompleteSource.FileSystemDirectories;
      Adresar.Location = new System.Drawing.Point(19, 36);
      Adresar.Name = "Adresar";
      Adresar.Size = new System.Drawing.Size(299, 23);
      Adresar.TabIndex = 1;
      Adresar.Leave += new EventHandler(Adresar_Leave);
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
      // label2
      //
      label2.AutoSize = true;
      label2.Location = new System.Drawing.Point(16, 76);
      label2.Name = "label2";
      label2.Size = new System.Drawing.Size(111, 17);
      label2.TabIndex = 3;
      label2.Text = "Aplikační číslo:";
      //
      // AplCislo
      //
      AplCislo.CharacterCasing = CharacterCasing.Upper;
      AplCislo.Location = new System.Drawing.Point(19, 96);
      AplCislo.Name = "AplCislo";
      AplCislo.PovoleneZnaky = "0123456789ABCDEFGHIJKLMNPRSTUVWXYZ-";
      AplCislo.Size = new System.Drawing.Size(299, 23);
      AplCislo.TabIndex = 4;
      //
      // label3
      //
      label3.AutoSize = true;
      label3.Location = new System.Drawing.Point(16, 130);
      label3.Name = "label3";
      label3.Size = new System.Drawing.Size(101, 17);
      label3.TabIndex = 5;
      label3.Text = "Sériové číslo:";
      //
      // SerCislo
      //
      SerCislo.Location = new System.Drawing.Point(19, 150);
      SerCislo.MaxLength = 6;
      SerCislo.Name = "SerCislo";
      SerCislo.PovoleneZnaky = "0123456789";
      SerCislo.Size = new System.Drawing.Size(100, 23);
      SerCislo.TabIndex = 6;
      //
      // label4
      //
      label4.AutoSize = true;
      label4.Location = new System.Drawing.Point(193, 408);
      label4.Name = "label4";
      label4.Size = new System.Drawing.Size(85, 17);
      label4.TabIndex = 13;
      label4.Text = "Volné místo:";
      //
      // VolneMisto
      //
      VolneMisto.Enabled = false;
      VolneMisto.Location = new System.Drawing.Point(195, 428);
      VolneMisto.Name = "VolneMisto";
      VolneMisto.ReadOnly = true;
      VolneMisto.Size = new System.Drawing.Size(100, 23);
      VolneMisto.TabIndex = 14;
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
      PotrebneMisto.TabIndex = 12;
      //
      // label6
      //
      label6.AutoSize = true;
      label6.Location = new System.Drawing.Point(16, 408);
      label6.Name = "label6";
      label6.Size = new System.Drawing.Size(107, 17);
      label6.TabIndex = 11;
      label6.Text = "Potřebné místo:";
      //
      // label7
      //
      label7.AutoSize = true;
      label7.Location = new System.Drawing.Point(16, 273);
      label7.Name = "label7";
      label7.Size = new System.Drawing.Size(76, 17);
      label7.TabIndex = 7;
      label7.Text = "K instalaci:";
      //
      // label8
      //
      label8.AutoSize = true;
      label8.Location = new System.Drawing.Point(193, 273);
      label8.Name = "label8";
      label8.Size = new System.Drawing.Size(102, 17);
      label8.TabIndex = 9;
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
      KInstalaci.TabIndex = 8;
      //
      // Nainstalovano
      //
      Nainstalovano.Enabled = false;
      Nainstalovano.Location = new System.Drawing.Point(196, 293);
      Nainstalovano.Multiline = true;
      Nainstalovano.Name = "Nainstalovano";
      Nainstalovano.ReadOnly = true;
      Nainstalovano.Size = new System.Drawing.Size(172, 112);
      Nainstalovano.TabIndex = 10;
      //
      // Konfigurace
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
      Controls.Add(SerCislo);
      Controls.Add(label3);
      Controls.Add(AplCislo);
      Controls.Add(label2);
      Controls.Add(Browse);
      Controls.Add(Adresar);
      Controls.Add(label1);
      Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
      Margin = new Padding(4);
      Name = "Konfigurace";
      Size = new System.Drawing.Size(388, 469);
      Enter += new EventHandler(Konfigurace_Enter);
      ((System.ComponentModel.ISupportInitialize)Error).EndInit();
      ResumeLayout(false);
      PerformLayout();
    }

  }
}
