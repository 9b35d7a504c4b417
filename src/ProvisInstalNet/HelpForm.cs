/*
 * A modal-style dialog that shows the fixed usage lines in a read-only, monospaced text box and
 * closes on OK, Enter or Esc.
 */
using System;
using System.Windows.Forms;

namespace Mivezo.ProvisInstalNet {
  /// <summary>
  /// Lists the command line arguments read by Program.Main (/H, /?).
  /// </summary>
  public class HelpForm : Form {
    private TextBox Napoveda;
    private Button OK;
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Usage text, one array element per display line; empty strings give blank separator lines.
    /// </summary>
    private static readonly string[] Radky = {
      "Použití:  ProvisInstalNet [soubor] [přepínače]",
      "",
      "Soubor (jen jako první argument):",
      "  X.pvi              vytvoří balíček podle X.pvi",
      "  X.sup              spustí skript vydání X.sup (Supapl.sup není podporován)",
      "  DIR\\Instal.xml     vytvoří katalog instalace Instal.xml z balíčků v DIR",
      "",
      "Přepínače pro vydání:",
      "  /Z                 po dokončení zavře okno (.pvi, .sup, Instal.xml)",
      "  /UPLOAD            .sup: provede nahrání (Upload), balíčky nevytváří",
      "  /USER=jméno        uživatel pro nahrání",
      "  /PASS=heslo        heslo pro nahrání",
      "  /MAIL              .sup: odešle e-maily (SendMail)",
      "  /MEZIVERZE         .sup: provede jen příkazy ZapisText",
      "  /NSI=řešení.sln    okno pro vytvoření instalačky (svn update, msbuild, .sup)",
      "",
      "Přepínače instalátoru (0 = ne, 1 = ano, jiné hodnoty se ignorují):",
      "  /I                 instalace z internetu (stáhne Instal.xml a balíčky)",
      "  /BAT               projde průvodce automaticky",
      "  /DIR=adresář       adresář ProMIVEZO (neukládá se do registru)",
      "  /AC=číslo          aplikační číslo",
      "  /SC=číslo          sériové číslo",
      "  /PRO=0|1           ProMIVEZO a aplikace",
      "  /ZPL=0|1           zástupce na plochu",
      "  /ZST=0|1           zástupce do menu Start",
      "  /ZVS=0|1           zástupce pro všechny uživatele",
      "  /SQL=0|1           SQL server",
      "  /SMS=0|1           Management studio",
      "  /SEN=0|1           expertní nastavení SQL serveru",
      "  /RUN, /RUN=0|1     po instalaci spustit ProMIVEZO (/RUN je /RUN=1)",
      "  /KIO=0|1|2         objednávání on-line (1 = ano, 0 a 2 = ne)",
      "  /VOL=0|1|2         výdej online (1 = ano, 0 a 2 = ne)",
      "  /INSTANCE=název    instance SQL serveru",
      "  /PID=číslo         před instalací počká na ukončení procesu s tímto PID",
      "  /LOGFILE=soubor    soubor protokolu",
      "",
      "Ostatní:",
      "  /H, /?             zobrazí tuto nápovědu",
    };

    public HelpForm() {
      InitializeComponent();
      // A multiline TextBox breaks lines only on CRLF, so the lines are joined with "\r\n".
      Napoveda.Text = string.Join("\r\n", Radky);
    }

    private void OK_Click(object sender, EventArgs e) {
      // OK also carries DialogResult.OK, which closes a modal dialog by itself; Close here also
      // covers the form when it is shown modelessly.
      Close();
    }

    protected override void Dispose(bool disposing) {
      if (disposing && components != null) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// OK serves as both AcceptButton and CancelButton, so Enter and Esc close the dialog; a
    /// fixed-width font with word wrap off keeps the switch columns aligned and scrollable.
    /// </summary>
    private void InitializeComponent() {
      Napoveda = new TextBox();
      OK = new Button();
      SuspendLayout();
      //
      // Napoveda
      //
      Napoveda.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      Napoveda.Font = new System.Drawing.Font("Consolas", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
      Napoveda.Location = new System.Drawing.Point(12, 12);
      Napoveda.Multiline = true;
      Napoveda.Name = "Napoveda";
      Napoveda.ReadOnly = true;
      Napoveda.ScrollBars = ScrollBars.Both;
      Napoveda.Size = new System.Drawing.Size(636, 520);
      Napoveda.TabIndex = 1;
      Napoveda.WordWrap = false;
      //
      // OK
      //
      OK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      OK.DialogResult = DialogResult.OK;
      OK.Location = new System.Drawing.Point(558, 542);
      OK.Name = "OK";
      OK.Size = new System.Drawing.Size(90, 28);
      OK.TabIndex = 0;
      OK.Text = "OK";
      OK.UseVisualStyleBackColor = true;
      OK.Click += new EventHandler(OK_Click);
      //
      // HelpForm
      //
      AcceptButton = OK;
      AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
      AutoScaleMode = AutoScaleMode.Font;
      CancelButton = OK;
      ClientSize = new System.Drawing.Size(660, 580);
      Controls.Add(OK);
      Controls.Add(Napoveda);
      Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
      Name = "HelpForm";
      StartPosition = FormStartPosition.CenterScreen;
      Text = "Nápověda – ProvisInstalNet";
      ResumeLayout(false);
      PerformLayout();
    }

  }
}
