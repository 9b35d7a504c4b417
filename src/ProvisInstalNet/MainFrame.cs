/*
 * Drives a Windows Forms install wizard. It shows only the pages picked on the selection page,
 * downloads or reads Instal.xml, and checks the serial and application numbers. It then installs
 * the ZIP packages those numbers allow, plus optional shortcuts, a root certificate, SQL Server
 * 2019 and Management Studio. Navigation rests on the Pages list and the Page index. BeforeNext
 * validates the page being left and rebuilds the list, and AfterNext starts the work of the page
 * just entered. The whole install runs on the UI thread inside AfterNext, and DoEvents keeps the
 * window painted meanwhile. DobehlProvis and DobehlSql carry the outcome into the Next and Prev
 * buttons and the final message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.IO;
using Microsoft.Win32;
using Mivezo.Provis.Knihovny;
using System.Diagnostics;
using System.ServiceProcess;
using Mivezo.ProvisInstalNet.Knihovny;
using System.Data;
using System.Data.SqlClient;
using Mivezo.ProvisInstalNet.VytvorBal;
using System.Security.Cryptography.X509Certificates;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace Mivezo.ProvisInstalNet
{
    /// <summary>
    /// Single wizard form holding every page control, the state shared between the pages, and all
    /// install steps. The steps run synchronously and pump messages through DoEvents.
    /// </summary>
    public class MainFrame : Form
    {
        /// <summary>
        /// Registry key read by the JeInstalovan* checks (AdresarBox, AdresarVydejOnline,
        /// AdresarObjednaciBox) and written by InstalaceSlozenek (Slozenky).
        /// </summary>
        static public string RegKey = "Software\\MIVEZO\\ProvisInstalNet";

        /// <summary>
        /// Every page control except prubeh1, in a fixed order; used to hide all pages but vyber1
        /// when the page sequence is reset.
        /// </summary>
        private UserControl[] AllPages;
        /// <summary>
        /// Pages actually walked through, rebuilt from the vyber1 checkboxes in BeforeNext. Page is
        /// an index into this list, not into AllPages.
        /// </summary>
        private List<UserControl> Pages;

        /// <summary>
        /// Set in the constructor before InitializeComponent, so it refers to the most recently
        /// constructed form.
        /// </summary>
        public static MainFrame MF;

        /// <summary>
        /// URL ke Instal.xml, používá se jen pro diagnostiku
        /// </summary>
        public string InstalXmlUrl;

        /// <summary>
        /// Tabulka obsahující položky z Instal.xml k Provisu
        /// </summary>
        public DataTable InstalXmlTable;

        /// <summary>
        /// Tabulka obsahující položky z Instal.xml k Extra (pro ostatní aplikace)
        /// </summary>
        public DataTable ExtraTable;

        /// <summary>
        /// Zda se používá instalace z internetu, nebo z CD/disku...
        /// </summary>
        public bool ZNetu;

        /// <summary>
        /// Cache for BaseUrl; null until the first successful read of url.ini.
        /// </summary>
        private string _baseUrl;

        /// <summary>
        /// Url ke stažení, zakončena lomítkem
        /// </summary>
        public string BaseUrl
        {
            // Reads url.ini next to the executable once, then serves the cached value. Callers
            // append file names directly (BaseUrl + Cfg.InstalXml), so the stored Url must end
            // with '/'. A missing or blank key throws on every access, because nothing is cached
            // in that case.
            get
            {
                if (_baseUrl != null)
                    return _baseUrl;
                var ini = new IniFile(Misc.AddArgv0Path("url.ini"));
                _baseUrl = ini.Nacti("Instal", "Url", null);
                if (string.IsNullOrWhiteSpace(_baseUrl))
                    throw new Exception("V souboru url.ini není v sekci Instal definován klíč Url.");
                return _baseUrl;
            }
        }
        /// <summary>
        /// Registrace a zjištěné údaje
        /// </summary>
        public Registrace Reg;

        /// <summary>
        /// Umístění odkazu na kiosek
        /// </summary>
        public string OpenKioskLocation;

        /// <summary>
        /// Directory of the reader installation, taken from its UninstallString by
        /// JeInstalovanaCtecka; null when not found.
        /// </summary>
        private string CteckaKiosekLocation;

        /// <summary>
        /// Index into Pages of the visible page; Prekresli, AktualizujNext and AktualizujPrev all
        /// read Pages[Page].
        /// </summary>
        private int Page = 0;

        /// <summary>
        /// Together with DobehlSql, gates the final Next ("Hotovo"), disables Prev on the progress
        /// page and chooses the success or failure text. AfterNext sets both true first, and each
        /// install step clears its flag while it runs.
        /// </summary>
        public bool DobehlProvis = false;
        /// <summary>
        /// Cleared by InstalaceSqlServeru2019 and set again only when the instance reaches version
        /// 15.0.4261.1. InstalaceManagStudia18 clears it and restores the previous value on
        /// success.
        /// </summary>
        public bool DobehlSql = false;
        /// <summary>
        /// When true, AfterNext creates the ordering-box desktop shortcut even if the
        /// ObjednavaciBox checkbox is off.
        /// </summary>
        public bool VynutitZastupceObjednaciBox = false;

        /// <summary>
        /// Probíhá obsluha událostí v okně?
        /// Pokud ano, nelze případně zavřít
        /// </summary>
        public bool DoingEvents = false;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.PictureBox pictureBox1;
        public Licence licence1;
        private System.Windows.Forms.Button Prev;
        private System.Windows.Forms.Button Next;
        private System.Windows.Forms.Button Storno;
        public Konfigurace konfigurace1;
        public Prubeh prubeh1;
        public Vyber vyber1;
        private KonfiguraceVydejOnline konfiguraceVydejOnline1;
        private KonfiguraceObjednaciBox konfiguraceObjednaciBox1;

        #region Ctor & Load

        /// <summary>
        /// Ctor
        /// </summary>
        public MainFrame()
        {
            // Assigned before InitializeComponent so that page controls created there can already
            // reach the form through MF.
            MF = this;

            InitializeComponent();

            // prubeh1 is not in this array; it enters the sequence only through Pages in
            // BeforeNext.
            AllPages = new UserControl[] { vyber1, licence1, konfigurace1, konfiguraceObjednaciBox1, konfiguraceVydejOnline1 };

            // Jen Vyber je viditelný
            foreach (var page in AllPages) {
                if (page != vyber1)
                    page.Visible = false;
            }

            // The list starts with only vyber1. With Count == 1, Prekresli labels the button
            // "Další >" rather than "Hotovo".
            Pages = new List<UserControl>();
            Pages.Add(vyber1);

            Prekresli();

            licence1.Souhlas.CheckedChanged += new EventHandler(Souhlas_CheckedChanged);

            // Only when no Sql option came from the command line: preselect installing SQL Server
            // when no 2019-or-newer client tools are registered.
            if (!Program.Sql.HasValue) {
                vyber1.SqlServer.Checked = !this.JeInstalovanSqlServerAlespon2019();
            }

            // Called after the SqlServer default is set, so vyber1's own handlers see the final
            // initial state.
            vyber1.Udalosti();
            Reg = new Registrace();
        }

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="zNetu">Instalace z internetu (jinak z CD)</param>
        public MainFrame(bool zNetu): this()
        {
            // The flag must be set before BaseUrl-driven downloads in StazeniInstalXml; it decides
            // between downloading and using local files.
            ZNetu = zNetu;
            if (zNetu) {
                try {
                    // BaseUrl ends with '/', so the last split element is empty and path.Length -
                    // 2 is the final folder name. SafeSubstring(loc, 3) drops its first three
                    // characters: a folder "abcXY" gives "XY", and a folder of three or fewer
                    // characters gives "" and falls back to "CZ". Any exception, including a
                    // missing url.ini, falls to the plain suffix.
                    string[] path = BaseUrl.Split(new char[] { '/' });
                    string loc = path[path.Length - 2];
                    loc = ZString.SafeSubstring(loc, 3);
                    if (loc.Length == 0)
                        loc = "CZ";
                    this.Text += string.Format(" (z internetu{0})", loc);
                } catch {
                    this.Text += " (z internetu)";
                }
            }
            else {
                this.Text += " (z disku/CD)";
            }
        }

        /// <summary>
        /// Při spuštění
        /// </summary>
        /// <param name="e"></param>
        protected override void OnShown(EventArgs e)
        {
            // Focus is set here rather than in the constructor because controls can only take
            // focus once the form is shown.
            base.OnShown(e);
            FocusPage(Pages[Page]);
            // The form is created TopMost in InitializeComponent so it first appears in front; the
            // flag is dropped once shown so message boxes and other windows can overlap it.
            TopMost = false;
            // Packs major and minor into one decimal: 6.1 gives 6.1m and 10.0 gives 10.0m. The
            // checks below compare against 6.1m.
            decimal version = Environment.OSVersion.Version.Major + 0.1m * Environment.OSVersion.Version.Minor;
            Log.Print("Verze OS {0} - {1}", version.ToString(CultureInfo.InvariantCulture), Environment.OSVersion.ToString());
            // Anything below 6.1 is refused and the process ends with exit code 1.
            if (version < 6.1m) {
                Error(null, "Tento operační systém není podporovaný ({0}).", version.ToString(CultureInfo.InvariantCulture));
                Environment.Exit(1);
            }
            // For exactly 6.1 the first number in the service-pack text must be at least 1. An
            // empty text or one without digits leaves servicePack at 0 and the process exits.
            if (version == 6.1m) {
                int servicePack = 0;
                Match m = Regex.Match(Environment.OSVersion.ServicePack, "[0-9]+");
                if (m.Success)
                    int.TryParse(m.Value, out servicePack);
                if (servicePack < 1) {
                    Error(null, "U Windows 7 je vyžadován Service Pack 1.");
                    Environment.Exit(1);
                }
            }
            // In batch mode the wizard is driven automatically by handing Batch to ZBottomHalf,
            // starting from the first page.
            if (Program.Bat)
                new ZBottomHalf(Batch);
        }
        #endregion

        /// <summary>
        /// Zobrazí aktuální stránku a aktualizuje tlačítka
        /// </summary>
        public void Prekresli()
        {
            // Only the current page is shown. Pages dropped from the list keep the visibility they
            // had, which is why BeforeNext hides every AllPages entry before rebuilding.
            for (int i = 0; i < Pages.Count; i++) {
                Pages[i].Visible = i == Page;
            }
            // The last page of a multi-page sequence shows "Hotovo"; a single-page list still
            // shows "Další >" because the sequence is only built on the first Next.
            if (Page < Pages.Count - 1 || Pages.Count == 1)
                Next.Text = "&Další >";
            else
                Next.Text = "&Hotovo";
            AktualizujNext();
            AktualizujPrev();
        }

        public void AktualizujPrev()
        {
            // Going back is disabled on the selection page and on the progress page, and after a
            // fully successful install; otherwise the "< &Zpět" label is shown.
            if (Pages[Page] == vyber1 || Pages[Page] == prubeh1) {
                Prev.Text = "&Zpět";
                Prev.Enabled = false;
            }
            else if (DobehlProvis && DobehlSql) {
                Prev.Text = "&Zpět";
                Prev.Enabled = false;
            }
            else {
                Prev.Text = "< &Zpět";
                Prev.Enabled = true;
            }
        }

        public void AktualizujNext()
        {
            // Each configuration page enables Next only when its KInstalaci text is non-empty. On
            // konfigurace1 Next is also allowed when only online issue or the ordering box is
            // selected, since the Provis directory is optional then.
            UserControl page = Pages[Page];
            if (page == vyber1) {
                Next.Enabled = vyber1.Provis.Checked || vyber1.SqlServer.Checked || vyber1.ManagStudio.Checked
                    || vyber1.ObjednavaciBox.Checked || vyber1.VydejOnline.Checked;
            }
            else if (page == licence1) {
                Next.Enabled = licence1.Souhlas.Checked;
            }
            else if (page == konfigurace1) {
                Next.Enabled = konfigurace1.KInstalaci.Text.Length > 0 || vyber1.VydejOnline.Checked || vyber1.ObjednavaciBox.Checked;
            }
            else if (page == konfiguraceVydejOnline1) {
                Next.Enabled = konfiguraceVydejOnline1.KInstalaci.Text.Length > 0;
            }
            else if (page == konfiguraceObjednaciBox1) {
                Next.Enabled = konfiguraceObjednaciBox1.KInstalaci.Text.Length > 0;
            }
            // A separate if, not else-if: on the progress page Next stays disabled until both
            // flags are true.
            if (page == prubeh1) {
                Next.Enabled = DobehlProvis && DobehlSql;
            }
        }

        /// <summary>
        /// Only the licence and main configuration pages take explicit focus; the licence text is
        /// deselected so a keypress cannot replace it.
        /// </summary>
        private void FocusPage(UserControl pg)
        {
            if (pg == licence1) {
                licence1.TextLicence.Focus();
                licence1.TextLicence.DeselectAll();
            }
            else if (pg == konfigurace1) {
                konfigurace1.Adresar.Focus();
            }
        }

        /// <summary>
        /// Akce před přechodem na další stránku
        /// </summary>
        /// <param name="pg">Aktuální stránka</param>
        /// <returns>false, pokud se nemá pokračovat</returns>
        private bool BeforeNext(UserControl pg)
        {
            // Leaving the selection page: choices are saved, then Pages is rebuilt from scratch.
            // For example, only SQL Server checked gives [vyber1, prubeh1]; Provis checked gives
            // [vyber1, licence1, konfigurace1, prubeh1]. Instal.xml is fetched here because later
            // pages read InstalXmlTable.
            if (pg == vyber1) {
                vyber1.UlozReg();
                foreach (var page in AllPages) {
                    if (page != vyber1)
                        page.Visible = false;
                }
                Pages.Clear();
                Pages.Add(vyber1);
                if (vyber1.Provis.Checked || vyber1.ObjednavaciBox.Checked || vyber1.VydejOnline.Checked)
                    Pages.Add(licence1);
                if (vyber1.Provis.Checked || vyber1.VydejOnline.Checked || vyber1.ObjednavaciBox.Checked)
                    Pages.Add(konfigurace1);
                Pages.Add(prubeh1);
                // A refused download retry keeps the wizard on the selection page; Pages is
                // already rebuilt but not yet redrawn.
                if (!StazeniInstalXml())
                    return false;
                Prekresli();
                // Holding Ctrl while pressing Next pre-ticks the licence agreement.
                if ((Control.ModifierKeys & Keys.Control) != 0) {
                    licence1.Souhlas.Checked = true;
                }
            }
            if (pg == konfigurace1) {
                // The numbers are copied into Reg before validation, because
                // Reg.KontrolaAplikacniho and later KodOmezeni calls read them from Reg. The
                // serial number is checked first, then the application number; each failure marks
                // its field and keeps the page.
                Reg.Aplikacni = konfigurace1.AplCislo.Text;
                Reg.SerCislo = konfigurace1.SerCislo.Text;
                if (!konfigurace1.KontrolaSerioveho()) {
                    konfigurace1.Error.SetError(konfigurace1.SerCislo, "Chybně zadané sériové číslo");
                    konfigurace1.SerCislo.Focus();
                    return false;
                }
                if (!Reg.KontrolaAplikacniho()) {
                    konfigurace1.Error.SetError(konfigurace1.AplCislo, "Chybně zadané aplikační číslo");
                    konfigurace1.AplCislo.Focus();
                    return false;
                }
                konfigurace1.Error.Clear();
                // When the caller's PID was passed and that process still runs, installation waits
                // in ZpravaForm; any result other than OK stays on the page.
                if (Program.Pid.HasValue && Misc.ProcessExists(Program.Pid.Value)) {
                    if (WaitPid(Program.Pid.Value) != DialogResult.OK)
                        return false;
                }
                // Provis only: stop services run from the target directory, let the user abort
                // over busy binaries, and clear process flag files. A failure to free
                // ProvisNet.exe only reports an error and continues.
                if (vyber1.Provis.Checked) {
                    UkonceniLokalnichSluzeb();
                    if (KontrolaBusy())
                        return false;
                    SmazaniProcesyFlg();
                    string exe = Path.Combine(konfigurace1.Adresar.Text, "ProvisNet.exe");
                    exe = Path.GetFullPath(exe);
                    if (Misc.FileIsBusy(exe)) {
                        try {
                            UvolniSoubor(exe);
                        } catch (Exception ex) {
                            Error(ex, "Nelze uvolnit soubor {0}.\r\nUkončete programy, které ho používají a opakujte instalaci.", exe);
                        }
                    }
                    // A config.fpw in the chosen directory marks an older installation kind; the
                    // user must choose another directory.
                    if (File.Exists(Path.Combine(konfigurace1.Adresar.Text, "config.fpw"))) {
                        Error(null, "V tomto adresáři je již nainstalován program staré generace (VFP).\r\nProsím, vyberte jiný adresář");
                        return false;
                    }
                }
                // Both optional pages are removed and reinserted after konfigurace1, so returning
                // here and changing choices never duplicates them. With both selected, the box
                // page is inserted first and the online page is then inserted directly after
                // konfigurace1, giving [..., konfigurace1, konfiguraceVydejOnline1,
                // konfiguraceObjednaciBox1, prubeh1].
                RemovePage(konfiguraceObjednaciBox1);
                if (vyber1.ObjednavaciBox.Checked)
                    AppendPage(konfiguraceObjednaciBox1, konfigurace1);
                RemovePage(konfiguraceVydejOnline1);
                // The online issue page is added only when the application number contains an item
                // starting with "S" (JeStravneVAC).
                if (vyber1.VydejOnline.Checked && JeStravneVAC())
                    AppendPage(konfiguraceVydejOnline1, konfigurace1);
            }
            else if (pg == prubeh1) {
                // Pressing "Hotovo" on the progress page optionally starts ProvisNet.exe with its
                // directory as working directory, then closes. Returning false keeps Next_Click
                // from advancing or calling AfterNext again.
                if (prubeh1.Spustit.Checked) {
                    string exe = Path.Combine(konfigurace1.Adresar.Text, "ProvisNet.exe");
                    Log.Print("Start: \"{0}\"", exe);
                    var psi = new ProcessStartInfo(exe);
                    psi.WorkingDirectory = konfigurace1.Adresar.Text;
                    Process.Start(psi);
                }
                Close();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Akce po přechodu na novou stránku
        /// </summary>
        /// <param name="pg">Nová stránka</param>
        private void AfterNext(UserControl pg)
        {
            // Next is disabled while the page loads its data, then recomputed from the page's
            // KInstalaci text.
            if (pg == konfigurace1) {
                Next.Enabled = false;
                Log.Print("Instalace do {0}", konfigurace1.Adresar.Text);
                ZacatekKonfigurace();
                AktualizujNext();
            }
            if (pg == konfiguraceVydejOnline1) {
                Next.Enabled = false;
                Log.Print("Instalace Výdeje online do {0}", konfiguraceVydejOnline1.AdresarVydejOnline.Text);
                ZacatekKonfiguraceVydejeOnline();
                AktualizujNext();
            }
            if (pg == konfiguraceObjednaciBox1) {
                Next.Enabled = false;
                Log.Print("Instalace Objednacího boxu do {0}", konfiguraceObjednaciBox1.AdresarObjednaciBox.Text);
                ZacatekKonfiguraceObjednacihoBoxu();
                AktualizujNext();
            }
            if (pg == prubeh1) {
                // An explicit Run value from the command line wins. Otherwise "launch after
                // install" follows the Provis choice and is hidden when Provis is not being
                // installed.
                if (Program.Run.HasValue) {
                    prubeh1.Spustit.Checked = Program.Run.Value;
                }
                else {
                    prubeh1.Spustit.Checked = vyber1.Provis.Checked;
                    if (!prubeh1.Spustit.Checked)
                        prubeh1.Spustit.Visible = false;
                }
                // Both flags start true so that steps which are not selected count as done. Each
                // step that runs clears its own flag and sets it again only on success.
                DobehlProvis = true;
                DobehlSql = true;
                // With Provis and SQL Server both selected on a system that cannot take SQL 2019,
                // the user must confirm. Any answer but Yes stops the whole sequence here, before
                // any package is installed.
                if (vyber1.Provis.Checked && vyber1.SqlServer.Checked && !LzeNainstalovatSqlServer2019()) {
                    string msg = string.Format("Nekompatilní operační systém {0} pro instalaci SQL serveru 2019.", Misc.OsVersionName());
                    if (LzeNainstalovatSqlServer2017())
                        msg += "\r\nVáš operační systém podporuje pouze SQL server 2017.";
                    msg += "\r\nHrozí, že instace SQL serveru selže a Provis nebude mít k dispozici podporovaný SQL server.";
                    if (YesNO(null, msg) != DialogResult.Yes)
                        return;
                }
                if (vyber1.Provis.Checked || vyber1.VydejOnline.Checked || vyber1.ObjednavaciBox.Checked) {
                    // A package failure skips shortcuts, SQL and certificate steps; DobehlProvis
                    // stays false, so Prev is re-enabled and Next stays disabled.
                    if (!InstalaceBalicku()) {
                        prubeh1.label1.Text = "Došlo k chybě při instalaci balíčků";
                        prubeh1.Spustit.Checked = false;
                        AktualizujPrev();
                        AktualizujNext();
                        return;
                    }
                    if (vyber1.Provis.Checked) {
                        SmazaniSluzbyFlg();
                        if (vyber1.ZastupcePlocha.Checked)
                            InstalaceZastupcePlocha(vyber1.ProVsechnyUzivatele.Checked);
                        if (vyber1.ZastupceMenuStart.Checked)
                            InstalaceZastupceMenuStart(vyber1.ProVsechnyUzivatele.Checked);
                    }
                    // The online issue and ordering-box shortcuts are always created for the
                    // current user only (false), unlike the Provis shortcuts.
                    if (vyber1.VydejOnline.Checked)
                        InstalaceZastupceVydejOnlinePlocha(false);
                    if (vyber1.ObjednavaciBox.Checked || VynutitZastupceObjednaciBox)
                        InstalaceZastupceObjednaciBoxPlocha(false);
                }
                // TestAplOmez is called with 'T' and 'Q', and its results are cast to bool and
                // string. The string is parsed with invariant culture: "5.10" gives 5.1 and
                // installs, "5.05" is skipped, and 0 also installs. A false 'T' result skips
                // silently.
                if (vyber1.Provis.Checked && JeStravneVAC()) {
                    var tst = new SqlAplTst();
                    string chyba;
                    bool povoleno = (bool)tst.TestAplOmez(Reg, 'T', out chyba);
                    string verzeText = (string)tst.TestAplOmez(Reg, 'Q', out chyba);
                    double verze;
                    if (double.TryParse(verzeText, NumberStyles.Any, CultureInfo.InvariantCulture, out verze)) {
                        if (povoleno && (verze >= 5.07 || verze == 0d)) {
                            InstalaceRT9();
                            InstalaceSlozenek();
                        }
                    }
                    else {
                        Log.Print("Nelze zjistit verzi Stravného z '{0}', přeskakuji složenky", verzeText);
                    }
                }
                // When no package step has chosen a log file (SQL or Management Studio only),
                // logging goes to instal.log in the temp directory. A failure is reported and the
                // install continues.
                if (Log.FileName == null) {
                    string logFile = Path.Combine(Path.GetTempPath(), "instal.log");
                    try {
                        Log.SetFileName(logFile);
                    } catch (Exception ex) {
                        Error(ex, "Nelze uložit {0}", logFile);
                    }
                }
                if (vyber1.SqlServer.Checked)
                    InstalaceSqlServeru2019();
                if (vyber1.ManagStudio.Checked)
                    InstalaceManagStudia18();
                // The CA certificate is needed only by the online issue and ordering-box
                // applications. InstalaceMivezoCa rethrows when a retry is refused, so that
                // exception leaves AfterNext.
                if (vyber1.ObjednavaciBox.Checked || vyber1.VydejOnline.Checked)
                    InstalaceMivezoCa();
                if (DobehlProvis && DobehlSql)
                    prubeh1.label1.Text = "Instalace úspěšně dokončena";
                else
                    prubeh1.label1.Text = "Při instalaci došlo k chybě";
                // The bar is forced full whatever the last step left, so the final page never
                // shows partial progress.
                prubeh1.progressBar1.Value = prubeh1.progressBar1.Maximum;
                AktualizujPrev();
                AktualizujNext();
            }
        }

        private void Next_Click(object sender, EventArgs e)
        {
            // BeforeNext can veto the move, for example on invalid numbers or a refused download.
            if (!BeforeNext(Pages[Page]))
                return;
            // On the last page there is no advance, but BeforeNext has already closed the form in
            // that case.
            if (Page < Pages.Count - 1) {
                Page++;
                Prekresli();
                FocusPage(Pages[Page]);
            }
            AfterNext(Pages[Page]);
            // In batch mode every page chains to the next. Reaching the licence page with Ctrl
            // held also starts automatic stepping from there.
            if (Program.Bat || (Pages[Page] == licence1 && (Control.ModifierKeys & Keys.Control) != 0)) {
                new ZBottomHalf(Batch);
            }
        }

        /// <summary>
        /// Automatické procházení průvodcem
        /// </summary>
        private void Batch()
        {
            // The agreement must be ticked before the click, or Next would be disabled and
            // PerformClick would do nothing.
            if (Pages[Page] == licence1) {
                licence1.Souhlas.Checked = true;
            }
            Next.PerformClick();
        }

        private bool BeforePrev(UserControl pg)
        {
            // Returns true in every case; its effect is an extra step back added to the one in
            // Prev_Click. With [vyber1, licence1, konfigurace1, prubeh1] and Provis unchecked,
            // Back from konfigurace1 (index 2) lands on index 0, vyber1. From prubeh1 with
            // ObjednavaciBox unchecked it also moves one extra page.
            if (pg == konfigurace1 && !vyber1.Provis.Checked)
                Page--;
            if (pg == prubeh1 && !vyber1.ObjednavaciBox.Checked)
                Page--;
            return true;
        }

        private void Prev_Click(object sender, EventArgs e)
        {
            if (!BeforePrev(Pages[Page]))
                return;
            // The guard keeps Page at 0 when already on the first page.
            if (Page > 0)
                Page--;
            Prekresli();
            FocusPage(Pages[Page]);
            // Returning to the main configuration page clears both flags, so the progress page
            // must run the install again before "Hotovo" is allowed.
            if (Pages[Page] == konfigurace1) {
                DobehlProvis = false;
                DobehlSql = false;
            }
        }

        private void Storno_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void Souhlas_CheckedChanged(object sender, EventArgs e)
        {
            AktualizujNext();
        }

        #region Zprávy

        /// <summary>
        /// Every dialog result is written to the log together with its text, so a batch or support
        /// log shows what the user answered. A non-null exception adds its message and type name.
        /// </summary>
        public static DialogResult YesNo(Exception ex, string format, params object[] args)
        {
            string text = string.Format(format, args);
            if (ex != null)
                text += "\r\n\r\nPodrobnosti o chybě: " + ex.Message + " (" + ex.GetType().Name + ")";
            DialogResult res = MessageBox.Show(text, "Instalátor ProVISu", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            Log.Print("YesNo: {0} = {1}", text, res);
            return res;
        }

        /// <summary>
        /// Dotaz s výchozí odpovědí Ne
        /// </summary>
        public static DialogResult YesNO(Exception ex, string format, params object[] args)
        {
            string text = string.Format(format, args);
            if (ex != null)
                text += "\r\n\r\nPodrobnosti o chybě: " + ex.Message + " (" + ex.GetType().Name + ")";
            DialogResult res = MessageBox.Show(text, "Instalátor ProVISu", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
            Log.Print("YesNO: {0} = {1}", text, res);
            return res;
        }

        /// <summary>
        /// Logs before showing, so the text is recorded even if the dialog is never dismissed.
        /// </summary>
        public static DialogResult Info(string format, params object[] args)
        {
            string text = string.Format(format, args);
            Log.Print("INFO: {0}", text);
            return MessageBox.Show(text, "Instalátor ProVISu", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// Logged with an ERROR prefix before the dialog. Callers pass messages as the format, so a
        /// literal '{' in ex.Message (see GetApRow's catch) would make string.Format throw.
        /// </summary>
        public static DialogResult Error(Exception ex, string format, params object[] args)
        {
            string text = string.Format(format, args);
            if (ex != null)
                text += "\r\n\r\nPodrobnosti o chybě: " + ex.Message + " (" + ex.GetType().Name + ")";
            Log.Print("ERROR: {0}", text);
            return MessageBox.Show(text, "Instalátor ProVISu", MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        #endregion

        /// <summary>
        /// KeyPreview is set in InitializeComponent, so these keys reach the form whichever page
        /// control has focus.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            switch (e.KeyCode) {
                case Keys.Escape:
                    e.Handled = true;
                    Close();
                    return;
                case Keys.F1:
                    // Ctrl+F1 shows version, executable, arguments, working directory,
                    // source-control branch and revision, log path and administrator state in one
                    // info box, which is also logged.
                    if (e.Control) {
                        var sb = new StringBuilder();
                        var info = new ProvisInstalNet();
                        ZString.AppendFormatNl(sb, "Verze: {0}", info.VerzeText);
                        ZString.AppendFormatNl(sb, "Exe:   {0}", Misc.GetArgv0());
                        ZString.AppendFormatNl(sb, "Param: {0}", Program.Args);
                        ZString.AppendFormatNl(sb, "Adr.:  {0}", Directory.GetCurrentDirectory());
                        ZString.AppendFormatNl(sb, "SVN:   {0} {1}", info.SvnBranch, info.SvnRevision);
                        ZString.AppendFormatNl(sb, "Log:   {0}", Log.FileName);
                        ZString.AppendFormatNl(sb, "Admin: {0}", Misc.IsAdministrator());
                        Info("{0}", sb.ToString());
                    }
                    break;
                case Keys.F2:
                    // Ctrl+F2 opens the current log file with its associated program; nothing
                    // happens before a log file is set.
                    if (e.Control && Log.FileName != null)
                        Process.Start(Log.FileName);
                    break;
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Stáhne (je-li třeba) a načte Instal.xml
        /// </summary>
        /// <returns>false, pokud uživatel další pokus o stažení odmítl</returns>
        private bool StazeniInstalXml()
        {
            // Empty tables with the expected columns are created first, so later lookups work even
            // if reading the file fails.
            string fileName = Misc.AddArgv0Path(Cfg.InstalXml);
            InstalXmlTable = VytvorBalicek.VytvorXml();
            ExtraTable = VytvorBalicek.VytvorExtra();
            // Installing from the internet always re-downloads Instal.xml (force = true); a local
            // install downloads only when the file is missing.
            if (ZNetu || !File.Exists(fileName)) {
                InstalXmlUrl = BaseUrl + Cfg.InstalXml;
                for (;;) {
                    // During the download the progress page is shown temporarily so Stahni's label
                    // and bar are visible. finally restores the previous page on success, on retry
                    // and on giving up.
                    int oldPage = Page;
                    try {
                        int i = 0;
                        for (; i < Pages.Count; i++) {
                            if (Pages[i] == prubeh1)
                                break;
                        }
                        Page = i;
                        Prekresli();
                        Stahni(Cfg.InstalXml, true);
                        break;
                    } catch (Exception ex) {
                        DialogResult res = YesNo(ex, "Nelze stáhnout soubor {0} z internetu.\r\nPřejete si zopakovat pokus?", InstalXmlUrl);
                        if (res != DialogResult.Yes)
                            return false;
                    } finally {
                        Page = oldPage;
                        Prekresli();
                    }
                }
            }
            // A read error is only reported and the method still returns true, leaving the tables
            // empty and the wizard continuing.
            try {
                InstalXmlTable.ReadXml(fileName);
                ExtraTable.ReadXml(fileName);
            } catch (Exception ex) {
                Error(ex, "Nepodařilo se načíst obsah souboru {0}", Cfg.InstalXml);
            }
            return true;
        }

        private void ZacatekKonfigurace()
        {
            // Without Provis, the directory is asked only to read existing serial and application
            // numbers, so the label says it is optional.
            if (!vyber1.Provis.Checked)
                konfigurace1.label1.Text = "Volitelný adresář ProVISu (pro načtení SČ/AČ):";
            // Calls the leave handler with null arguments to load data for the directory already
            // in the box, then refreshes space and the KInstalaci list on which AktualizujNext
            // depends.
            konfigurace1.Adresar_Leave(null, null);
            konfigurace1.AktualizujPotrebneMisto();
            konfigurace1.AktualizujKInstalaci();
        }

        private void ZacatekKonfiguraceVydejeOnline()
        {
            konfiguraceVydejOnline1.AdresarVydejOnline_Leave(null, null);
            konfiguraceVydejOnline1.AktualizujPotrebneMisto();
            konfiguraceVydejOnline1.AktualizujKInstalaci();
        }

        private void ZacatekKonfiguraceObjednacihoBoxu()
        {
            konfiguraceObjednaciBox1.AdresarObjednaciBox_Leave(null, null);
            konfiguraceObjednaciBox1.AktualizujPotrebneMisto();
            konfiguraceObjednaciBox1.AktualizujKInstalaci();
        }

        /// <summary>
        /// Popis aplikace pro zprávy
        /// </summary>
        private string AppPopis(string ap, int verze)
        {
            // Two passes: first an exact application and version match gives "Nazev Verze". Then
            // any row for the application gives "Nazev (verze)". Otherwise the result is
            // "(neznámá, kód Xn)"; for example ap "Q" and verze 3 with no rows gives "(neznámá,
            // kód Q3)".
            foreach (DataRow row in InstalXmlTable.Rows) {
                if ((string)row["Aplikace"] == ap && verze == (int)row["VerzeApl"])
                    return string.Format("{0} {1}", row["Nazev"], row["Verze"]);
            }
            foreach (DataRow row in InstalXmlTable.Rows) {
                if ((string)row["Aplikace"] == ap)
                    return string.Format("{0} ({1})", row["Nazev"], verze);
            }
            return string.Format("(neznámá, kód {0}{1})", ap, verze);
        }

        /// <summary>
        /// Řádek Instal.xml k aplikaci podle aplikačního čísla
        /// </summary>
        private DataRow GetApRow(string id)
        {
            // A row matches when its Aplikace equals id and the code Reg.KodOmezeni computes from
            // id's first character and the row's PoziceApl equals VerzeApl. The first such row
            // wins; none throws, with the message used directly as a format string by the caller.
            foreach (DataRow row in InstalXmlTable.Rows) {
                string aplikace = (string)row["Aplikace"];
                if (aplikace == id) {
                    int kod = Reg.KodOmezeni(id[0], (int)row["PoziceApl"]);
                    if (kod == (int)row["VerzeApl"])
                        return row;
                }
            }
            throw new Exception("Nenalezena aplikace " + id);
        }

        private void SmazaniSluzbyFlg()
        {
            // When the services folder is missing, local services are stopped before it is
            // created. Each *.flg there is deleted, and a failed delete is reported but does not
            // stop the loop.
            string dir = Path.Combine(konfigurace1.Adresar.Text, "Data\\Sluzby\\");
            if (!Directory.Exists(dir)) {
                UkonceniLokalnichSluzeb();
                Directory.CreateDirectory(dir);
            }
            foreach (string f in Directory.GetFiles(dir, "*.flg")) {
                Log.Print("Mažu {0}", f);
                try {
                    File.Delete(f);
                } catch (Exception ex) {
                    Error(ex, "Nelze smazat {0}", f);
                }
            }
        }

        private void SmazaniProcesyFlg()
        {
            // Same as SmazaniSluzbyFlg for the process folder, without stopping services.
            string dir = Path.Combine(konfigurace1.Adresar.Text, "Data\\Procesy\\");
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);
            foreach (string f in Directory.GetFiles(dir, "*.flg")) {
                Log.Print("Mažu {0}", f);
                try {
                    File.Delete(f);
                } catch (Exception ex) {
                    Error(ex, "Nelze smazat {0}", f);
                }
            }
        }

        /// <summary>
        /// Kontrola používaných souborů v cílovém adresáři
        /// </summary>
        /// <returns>true, pokud si uživatel nepřeje pokračovat</returns>
        private bool KontrolaBusy()
        {
            // Counts busy *.exe and *.dll files directly in the target directory, not subfolders.
            // Returns true only when something is busy and the user declines. A missing directory
            // or no busy file means continue.
            if (!Directory.Exists(konfigurace1.Adresar.Text))
                return false;
            int busy = 0;
            foreach (string f in Directory.EnumerateFiles(konfigurace1.Adresar.Text, "*.exe")) {
                if (Misc.FileIsBusy(f)) {
                    Log.Print("Soubor '{0}' je busy", f);
                    busy++;
                }
            }
            foreach (string f in Directory.EnumerateFiles(konfigurace1.Adresar.Text, "*.dll")) {
                if (Misc.FileIsBusy(f)) {
                    busy++;
                    Log.Print("Soubor '{0}' je busy", f);
                }
            }
            if (busy == 0)
                return false;
            DialogResult res = YesNo(null, "Některé soubory v {0} jsou používané. \r\nStisknete-li ano, budou soubory přepsány, služby restartovány a desktopové programy ukončeny.\r\n\r\nChcete pokračovat?", konfigurace1.Adresar.Text);
            return res != DialogResult.Yes;
        }

        /// <summary>
        /// Zastaví běžící služby spuštěné z cílového adresáře
        /// </summary>
        private void UkonceniLokalnichSluzeb()
        {
            // Only running services listed by Sluzba.GetMivezoSluzby are considered. A service is
            // stopped when its registry ImagePath points at this directory's ProvisNet.exe.
            string exe = Path.Combine(konfigurace1.Adresar.Text, "ProvisNet.exe");
            int count = 0;
            foreach (ServiceController sc in Sluzba.GetMivezoSluzby(null)) {
                if (sc.Status != ServiceControllerStatus.Running)
                    continue;
                string path = Registr.CtiLmStr("SYSTEM\\CurrentControlSet\\services\\" + sc.ServiceName, "ImagePath");
                // Paths shorter than two characters or not starting with a quote are skipped. For
                // "D:\App\ProvisNet.exe" /run, the text between the quotes, D:\App\ProvisNet.exe,
                // is compared.
                if (path == null || path.Length < 2)
                    continue;
                if (path[0] != '"')
                    continue;
                int end = path.IndexOf('"', 1);
                if (end > 0)
                    path = path.Substring(1, end - 1);
                else
                    path = ZString.StripFrom(path, new char[] { ' ' });
                // Case-insensitive comparison via ToUpper on both sides.
                if (path.ToUpper() != exe.ToUpper())
                    continue;

                Log.Print("Ukončuji službu: sc stop {0}", sc.ServiceName);
                // The stop goes through sc.exe. Without administrator rights the runas verb asks
                // for elevation, and sc itself gets at most 10 seconds.
                var psi = new ProcessStartInfo("sc", string.Format("stop \"{0}\"", sc.ServiceName));
                if (!Misc.IsAdministrator())
                    psi.Verb = "runas";
                using (Process p = Process.Start(psi)) {
                    p.WaitForExit(10000);
                }
                string text = string.Format("Čekám na ukončení služby {0}", sc.ServiceName);
                Log.Print("Čekám na službu {0}...", sc.ServiceName);
                // ZpravaForm is given the service name and blocks until its dialog closes; the
                // result is only logged.
                ZpravaForm frm = new ZpravaForm();
                frm.ServiceName = sc.ServiceName;
                frm.label1.Text = text;
                var res = frm.ShowDialog();
                Log.Print("Konec čekání, dr={0}", res);
                count++;
            }
            // After stopping at least one service, a fixed 5 seconds is added before files are
            // touched.
            if (count > 0)
                System.Threading.Thread.Sleep(5000);
        }

        private void SmazaniKose()
        {
            // Cleans the folder where UvolniSoubor moves busy files. NelzeSpustit.flg is kept, and
            // files that still cannot be deleted are only logged and remain for a later run.
            string dir = Path.Combine(konfigurace1.Adresar.Text, "Kos");
            if (!Directory.Exists(dir))
                return;
            foreach (string f in Directory.GetFiles(dir, "*.*")) {
                string name = Path.GetFileName(f).ToUpper();
                if (name == "NELZESPUSTIT.FLG")
                    continue;
                try {
                    File.Delete(f);
                    Log.Print("Smazán koš {0}", f);
                } catch {
                    Log.Print("Nelze smazat koš {0}", f);
                }
            }
        }

        /// <summary>
        /// Balíčky k instalaci podle aplikačního čísla
        /// </summary>
        public Balicek[] InstalovaneBalicky(string ac)
        {
            // Each '-' separated item contributes a package whose Id is its first character,
            // installed into the Provis directory, but only when Provis is checked. An item
            // starting with "S" additionally enables "SV" and "SB", which are added only if their
            // checkboxes are on, into their own directories. For items "P1" and "S2" with
            // everything checked the result is P, S, SV and SB.
            var list = new List<Balicek>();
            string[] items = ac.Split('-');
            bool vydej = false;
            bool box = false;
            foreach (string item in items) {
                string id = ZString.SafeSubstring(item, 0, 1);
                if (id == "S") {
                    vydej = true;
                    box = true;
                }
                if (vyber1.Provis.Checked)
                    list.Add(new Balicek { Id = id, Adresar = konfigurace1.Adresar.Text });
            }
            if (!vyber1.VydejOnline.Checked)
                vydej = false;
            if (!vyber1.ObjednavaciBox.Checked)
                box = false;
            if (vydej)
                list.Add(new Balicek { Id = "SV", Adresar = konfiguraceVydejOnline1.AdresarVydejOnline.Text });
            if (box)
                list.Add(new Balicek { Id = "SB", Adresar = konfiguraceObjednaciBox1.AdresarObjednaciBox.Text });

            // VelSkut comes from the first Instal.xml row whose computed code matches VerzeApl;
            // without a match it keeps its default.
            foreach (Balicek bal in list) {
                foreach (DataRow row in InstalXmlTable.Rows) {
                    if ((string)row["Aplikace"] != bal.Id)
                        continue;
                    int kod = Reg.KodOmezeni(bal.Id[0], (int)row["PoziceApl"]);
                    if (kod == (int)row["VerzeApl"]) {
                        bal.VelSkut = (long)row["VelSkut"];
                        break;
                    }
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Stažení a rozbalení balíčků
        /// </summary>
        private bool InstalaceBalicku()
        {
            DobehlProvis = false;
            // The part after the last '-' is dropped before splitting into packages: "A1-B2-C3"
            // becomes "A1-B2". A value with no '-' makes LastIndexOf return -1 and Substring
            // throw.
            string ap = Reg.Aplikacni.Substring(0, Reg.Aplikacni.LastIndexOf('-'));
            Balicek[] balicky = InstalovaneBalicky(ap);

            // The log goes into the first selected target in the order Provis, ordering box,
            // online issue, else the temp folder. The directory is created first, and an existing
            // log file is kept.
            if (vyber1.Provis.Checked) {
                Misc.MkdirP(Path.Combine(konfigurace1.Adresar.Text, "data", "protokol"));
                if (Log.FileName == null)
                    Log.SetFileName(Path.Combine(konfigurace1.Adresar.Text, "data", "protokol", "instal.log"));
            }
            else if (vyber1.ObjednavaciBox.Checked) {
                Misc.MkdirP(Path.Combine(konfiguraceObjednaciBox1.AdresarObjednaciBox.Text, "protokol"));
                if (Log.FileName == null)
                    Log.SetFileName(Path.Combine(konfiguraceObjednaciBox1.AdresarObjednaciBox.Text, "protokol", "instal.log"));
            }
            else if (vyber1.VydejOnline.Checked) {
                Misc.MkdirP(Path.Combine(konfiguraceVydejOnline1.AdresarVydejOnline.Text, "protokol"));
                if (Log.FileName == null)
                    Log.SetFileName(Path.Combine(konfiguraceVydejOnline1.AdresarVydejOnline.Text, "protokol", "instal.log"));
            }
            else {
                Misc.MkdirP(Path.Combine(Path.GetTempPath(), "ProvisInstallNet"));
                if (Log.FileName == null)
                    Log.SetFileName(Path.Combine(Path.GetTempPath(), "ProvisInstallNet", "instal.log"));
            }

            Log.Print("Nainstalováno:\r\n{0}", konfigurace1.Nainstalovano.Text);
            Log.Print("K instalaci:\r\n{0}", konfigurace1.KInstalaci.Text);

            // Povolené verze aplikací
            var verze = new Dictionary<string, int>();
            foreach (Balicek bal in balicky) {
                foreach (DataRow row in InstalXmlTable.Rows) {
                    if ((string)row["Aplikace"] != bal.Id)
                        continue;
                    int kod = Reg.KodOmezeni(bal.Id[0], (int)row["PoziceApl"]);
                    if (kod == (int)row["VerzeApl"]) {
                        verze.Add(bal.Id, kod);
                        break;
                    }
                }
            }

            // Kontrola závislostí
            foreach (Balicek bal in balicky) {
                foreach (DataRow row in InstalXmlTable.Rows) {
                    if ((string)row["Aplikace"] != bal.Id)
                        continue;
                    if (row["Zavislosti"] == null || row["Zavislosti"] == DBNull.Value)
                        break;
                    string zavislosti = (string)row["Zavislosti"];
                    string nazev = (string)row["Nazev"];
                    if (zavislosti == "")
                        break;
                    foreach (string z in zavislosti.Split('|')) {
                        var zav = new Zavislost();
                        zav.Parse(z.Split(' '));
                        int v;
                        if (!verze.TryGetValue(zav.Aplikace, out v) || !zav.Splnena(v)) {
                            Error(null, "Aplikace {0} vyžaduje aplikaci {1}, která není povolena v aplikačním čísle", nazev, AppPopis(zav.Aplikace, zav.Od));
                            return false;
                        }
                    }
                    break;
                }
            }

            // Stažení
            foreach (Balicek bal in balicky) {
                string soubor = null;
                long velikost = -1;
                string md5 = "";
                try {
                    DataRow row = GetApRow(bal.Id);
                    soubor = (string)row["Soubor"];
                    velikost = (long)row["Velikost"];
                    md5 = (string)row["Md5Sum"];
                } catch (Exception ex) {
                    Error(ex, ex.Message);
                    return false;
                }
                prubeh1.label1.Text = "Hledám " + bal.Id;
                if (soubor == null) {
                    Error(null, "Aplikace {0} nebyla nalezena na instalačním médiu.\r\nInstalaci nelze provést.", bal.Id);
                    return false;
                }
                string cesta = Misc.AddArgv0Path(soubor);
                // Online installs download unless a local copy has the expected MD5. A local
                // install never downloads, so a copy with the wrong checksum is still used.
                bool stahnout = ZNetu;
                if (File.Exists(cesta)) {
                    prubeh1.label1.Text = "Kontroluji " + soubor;
                    Log.Print("Kontroluji {0}", cesta);
                    DoEvents();
                    string sum = Misc.MD5SumFile(cesta);
                    Log.Print("{0}", sum == md5 ? "stejný MD5" : "různý MD5");
                    if (sum == md5)
                        stahnout = false;
                }
                if (stahnout) {
                    string url = BaseUrl + soubor;
                    prubeh1.label1.Text = "Stahuji " + soubor;
                    Log.Print("Stahuji {0} -> \"{1}\"", url, cesta);
                    prubeh1.progressBar1.Minimum = 0;
                    // Velikost must fit in an int for the progress maximum; SaveResponse advances
                    // the bar while writing.
                    prubeh1.progressBar1.Maximum = (int)velikost;
                    prubeh1.progressBar1.Value = 0;
                    DoEvents();
                    for (;;) {
                        try {
                            var http = new ZHttpSimple();
                            http.Get(url);
                            http.SaveResponse(prubeh1, cesta);
                            var fi = new FileInfo(cesta);
                            Log.Print("Staženo {0}  ({1} bytů)", Misc.FormatBytes(fi.Length), fi.Length);
                            break;
                        } catch (Exception ex) {
                            if (YesNo(ex, "Nelze stáhnout soubor {0} z internetu.\r\nPřejete si zopakovat pokus?", soubor) != DialogResult.Yes)
                                return false;
                        }
                    }
                }
            }

            // NelzeSpustit.flg is written before any file changes and removed only after every
            // package is extracted, so an interrupted install leaves the marker in place. Every
            // top-level DLL is also deleted first, and busy ones are moved away by UvolniSoubor.
            string flag = Path.Combine(konfigurace1.Adresar.Text, "NelzeSpustit.flg");
            if (vyber1.Provis.Checked) {
                File.WriteAllText(flag, "Program není nelze spustit, není korektně nainstalován.");
                foreach (string dll in Directory.EnumerateFiles(konfigurace1.Adresar.Text, "*.dll", SearchOption.TopDirectoryOnly)) {
                    if (Misc.FileIsBusy(dll)) {
                        try {
                            UvolniSoubor(dll);
                        } catch (Exception ex) {
                            Error(ex, "Nelze uvolnit soubor {0}.\r\nUkončete programy, které ho používají a opakujte instalaci.", dll);
                            return false;
                        }
                    }
                    if (File.Exists(dll))
                        File.Delete(dll);
                }
            }

            // Rozbalení
            foreach (Balicek bal in balicky) {
                DataRow row = GetApRow(bal.Id);
                string soubor = (string)row["Soubor"];
                string cesta = Misc.AddArgv0Path(soubor);
                prubeh1.label1.Text = "Instaluji " + soubor;
                DoEvents();
                Log.Print("Instaluji {0}{1}{2} z {3} do {4}", row["Aplikace"], row["Verze"], row["Oprava"], cesta, bal.Adresar);
                if (bal.SmazatBox)
                    Misc.SmazAdresarBox(bal.Adresar, true, true);
                for (;;) {
                    try {
                        using (ZipStorer zip = ZipStorer.Open(cesta, FileAccess.Read)) {
                            List<ZipStorer.ZipFileEntry> entries = zip.ReadCentralDir();
                            prubeh1.progressBar1.Minimum = 0;
                            prubeh1.progressBar1.Maximum = entries.Count();
                            prubeh1.progressBar1.Value = 0;
                            DoEvents();
                            foreach (ZipStorer.ZipFileEntry entry in entries) {
                                string cil = Path.Combine(bal.Adresar, entry.FilenameInZip);
                                // APINFO.XML is not extracted; an entry whose name contains
                                // PLACEHOLDER only creates its directory. Both still advance the
                                // bar so it reaches entries.Count.
                                if (entry.FilenameInZip.ToUpper() == "APINFO.XML") {
                                    prubeh1.progressBar1.Value++;
                                }
                                else if (entry.FilenameInZip.ToUpper().Contains("PLACEHOLDER")) {
                                    Directory.CreateDirectory(Path.GetDirectoryName(cil));
                                    prubeh1.progressBar1.Value++;
                                }
                                else {
                                    cil = Path.GetFullPath(cil);
                                    // Existující web.config se nepřepisuje
                                    if (Path.GetFileName(entry.FilenameInZip).ToUpper() == "WEB.CONFIG" && File.Exists(cil))
                                        cil += ".vzor";
                                    // A busy target is moved aside first. If that fails the error
                                    // is shown and extraction is still attempted, which then
                                    // throws into the retry prompt.
                                    if (Misc.FileIsBusy(cil)) {
                                        try {
                                            UvolniSoubor(cil);
                                        } catch (Exception ex) {
                                            Error(ex, "Nelze uvolnit soubor {0}.\r\nUkončete programy, které ho používají a opakujte instalaci.", cil);
                                        }
                                    }
                                    zip.ExtractFile(entry, cil);
                                    prubeh1.progressBar1.Value++;
                                    DoEvents();
                                }
                            }
                        }
                        break;
                    } catch (Exception ex) {
                        if (YesNo(ex, "Nelze rozbalit soubor {0}.\r\nPřejete si zopakovat pokus?", cesta) != DialogResult.Yes)
                            return false;
                    }
                }
                Log.Print("Dokončeno {0}", row["Aplikace"]);
            }

            if (vyber1.Provis.Checked) {
                try {
                    // instal.flg holds seven lines: "1", application number, empty, serial number,
                    // empty, installer path, empty. A write failure is reported without failing
                    // the install.
                    string flg = Path.Combine(konfigurace1.Adresar.Text, "instal.flg");
                    using (TextWriter tw = new StreamWriter(flg)) {
                        tw.WriteLine("1");
                        tw.WriteLine(konfigurace1.AplCislo.Text);
                        tw.WriteLine("");
                        tw.WriteLine(konfigurace1.SerCislo.Text);
                        tw.WriteLine("");
                        tw.WriteLine(Misc.GetArgv0Path());
                        tw.WriteLine("");
                    }
                } catch (Exception ex) {
                    Error(ex, "Nepodařilo se zapsat soubor Instal.flg.");
                }
                try {
                    // Creating an event log source normally needs administrator rights, so a
                    // failure is reported and the install goes on.
                    if (!EventLog.SourceExists("Provis"))
                        EventLog.CreateEventSource("Provis", "Application");
                } catch (Exception ex) {
                    Error(ex, "Nepodařilo se vytvořit zdroj Provis v Protokolu událostí Windows.");
                }
                File.Delete(flag);
            }
            // Runs after extraction, so files moved to the bin by this run and released since are
            // removed.
            SmazaniKose();
            prubeh1.progressBar1.Value = prubeh1.progressBar1.Maximum;
            prubeh1.label1.Text = "Hotovo";
            DobehlProvis = true;
            return true;
        }

        /// <summary>
        /// Je verze MSI alespoň 4.5?
        /// </summary>
        private bool MsiCompare(FileVersionInfo fvi)
        {
            // True for 4.5 and above: 5.0 gives true, 4.5 gives true, 4.0 gives false, and 3.x
            // gives false.
            if (fvi.FileMajorPart >= 5)
                return true;
            if (fvi.FileMajorPart < 4)
                return false;
            return fvi.FileMinorPart >= 5;
        }

        /// <summary>
        /// Reads the file version of MSI.dll in the system folder; any error is shown and treated
        /// as "not 4.5".
        /// </summary>
        private bool JeMSI45()
        {
            try {
                string path = Environment.GetFolderPath(Environment.SpecialFolder.System);
                path = Path.Combine(path, "MSI.dll");
                FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(path);
                bool result = MsiCompare(fvi);
                Log.Print("JeMSI = {0}", result);
                return result;
            } catch (Exception ex) {
                Error(ex, "Chyba při detekci verze MSI");
                return false;
            }
        }

        /// <summary>
        /// An existing shortcut is deleted first so the new target and icon replace it. A failure
        /// asks to retry; No gives up without failing the install.
        /// </summary>
        private void InstalaceZastupcePlocha(bool proVsechny)
        {
            Log.Print("Instalace zástupců na plochu");
            for (;;) {
                string dir = Environment.GetFolderPath(proVsechny ? Environment.SpecialFolder.CommonDesktopDirectory : Environment.SpecialFolder.DesktopDirectory);
                string lnk = Path.Combine(dir, "ProMIVEZO .NET.lnk");
                try {
                    if (File.Exists(lnk))
                        File.Delete(lnk);
                    var shell = new IWshRuntimeLibrary.WshShell();
                    IWshRuntimeLibrary.WshShortcut shortcut = shell.CreateShortcut(lnk);
                    shortcut.Arguments = "";
                    shortcut.Description = "Zástupce na plochu pro ProMIVEZO .NET";
                    shortcut.IconLocation = Path.Combine(konfigurace1.Adresar.Text, "Mivezo.ico");
                    shortcut.TargetPath = Path.Combine(konfigurace1.Adresar.Text, "ProvisNet.exe");
                    shortcut.WorkingDirectory = konfigurace1.Adresar.Text;
                    shortcut.Save();
                    return;
                } catch (Exception ex) {
                    if (YesNo(ex, "Nelze vytvořit zástupce {0}.\r\nPřejete si zopakovat pokus?", dir) != DialogResult.Yes)
                        return;
                }
            }
        }

        /// <summary>
        /// The shortcut goes into a subfolder of the Start menu that is created when missing; an
        /// existing shortcut is overwritten by Save.
        /// </summary>
        private void InstalaceZastupceMenuStart(bool proVsechny)
        {
            Log.Print("Instalace zástupců do menu Start");
            for (;;) {
                string dir = Environment.GetFolderPath(proVsechny ? Environment.SpecialFolder.CommonStartMenu : Environment.SpecialFolder.StartMenu);
                dir = Path.Combine(dir, "MIVEZO");
                string lnk = Path.Combine(dir, "ProMIVEZO .NET.lnk");
                try {
                    Misc.MkdirP(dir);
                    var shell = new IWshRuntimeLibrary.WshShell();
                    IWshRuntimeLibrary.WshShortcut shortcut = shell.CreateShortcut(lnk);
                    shortcut.Description = "Zástupce do menu pro ProMIVEZO .NET";
                    shortcut.IconLocation = Path.Combine(konfigurace1.Adresar.Text, "Mivezo.ico");
                    shortcut.TargetPath = Path.Combine(konfigurace1.Adresar.Text, "ProvisNet.exe");
                    shortcut.WorkingDirectory = konfigurace1.Adresar.Text;
                    shortcut.Save();
                    return;
                } catch (Exception ex) {
                    if (YesNo(ex, "Nelze vytvořit zástupce {0}.\r\nPřejete si zopakovat pokus?", dir) != DialogResult.Yes)
                        return;
                }
            }
        }

        /// <summary>
        /// Existuje soubor a odpovídá velikostí a MD5 údajům v Instal.xml (Extra)?
        /// </summary>
        private bool ValidniSoubor(string fileName)
        {
            // The first Instal.xml Extra row whose Soubor matches the file name, ignoring case,
            // decides: the size must match, then the MD5, also ignoring case. A missing file, no
            // row or any exception gives false.
            if (!File.Exists(fileName)) {
                Log.Print("{0} neexistuje", fileName);
                return false;
            }
            string name = Path.GetFileName(fileName);
            try {
                foreach (DataRow row in ExtraTable.Rows) {
                    string soubor = (string)row["Soubor"];
                    if (soubor.ToUpper() != name.ToUpper())
                        continue;
                    var fi = new FileInfo(fileName);
                    long velikost = (long)row["Velikost"];
                    if (fi.Length != velikost) {
                        Log.Print("{0} existuje, má délku {1}, má mít {2}", fileName, fi.Length, velikost);
                        return false;
                    }
                    string md5 = (string)row["Md5Sum"];
                    string sum = Misc.MD5SumFile(fileName);
                    if (sum.ToUpper() != md5.ToUpper()) {
                        Log.Print("{0} existuje, má MD5 {1}, má mít {2}", fileName, sum.ToUpper(), md5.ToUpper());
                        return false;
                    }
                    return true;
                }
                Log.Print("{0} neexistuje v Instal.xml", fileName);
                return false;
            } catch (Exception ex) {
                Log.Print("{0} chyba: {1}", fileName, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Stáhne soubor z BaseUrl vedle instalátoru
        /// </summary>
        /// <param name="fileName">Jméno souboru</param>
        /// <param name="force">Stáhnout i v případě, že platný soubor existuje</param>
        private void Stahni(string fileName, bool force)
        {
            // Without force, a file that ValidniSoubor accepts is reused. The progress maximum
            // comes from the response length, so a response over int.MaxValue bytes cannot be
            // shown.
            string cesta = Misc.AddArgv0Path(fileName);
            if (!force && ValidniSoubor(cesta)) {
                Log.Print("Soubor {0} existuje, sedí velikost a MD5", cesta);
                return;
            }
            string url = BaseUrl + fileName;
            prubeh1.label1.Text = "Stahuji " + fileName;
            Log.Print("Stahuji {0} -> \"{1}\"", url, cesta);
            prubeh1.progressBar1.Minimum = 0;
            prubeh1.progressBar1.Value = 0;
            DoEvents();
            for (;;) {
                try {
                    var http = new ZHttpSimple();
                    http.Get(url);
                    prubeh1.progressBar1.Maximum = (int)http.ResponseLength;
                    http.SaveResponse(prubeh1, cesta);
                    var fi = new FileInfo(cesta);
                    Log.Print("Staženo {0}  ({1} bytů)", Misc.FormatBytes(fi.Length), fi.Length);
                    return;
                } catch (Exception ex) {
                    if (YesNo(ex, "Nelze stáhnout soubor {0} z internetu.\r\nPřejete si zopakovat pokus?", fileName) != DialogResult.Yes)
                        throw new BreakException("Přerušeno uživatelem");
                }
            }
        }

        /// <summary>
        /// DoEvents a aktualizuje v nezvyklých chvílích
        /// </summary>
        public void DoEvents()
        {
            // The flag tells MainFrame_FormClosing that a close request arrived while a long step
            // was pumping messages.
            DoingEvents = true;
            Application.DoEvents();
            DoingEvents = false;
        }

        private void MainFrame_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing during DoEvents asks first. Yes throws BreakException out of
            // Application.DoEvents, unwinding the running step; No cancels the close. Outside
            // DoEvents the form closes normally.
            if (DoingEvents) {
                if (YesNo(null, "Opravdu si přejete přerušit akci?") == DialogResult.Yes) {
                    throw new BreakException("Akce byla přerušena uživatelem");
                }
                else
                    e.Cancel = true;
            }
        }

        /// <summary>
        /// The ZpravaForm gets the file name and blocks until its dialog ends. The result and
        /// whether the file is still busy are logged.
        /// </summary>
        private DialogResult WaitBusy(string f)
        {
            string msg = "Pozor, soubor je používaný jiným programem či službou.\r\nČekám na uvolnění souboru:\r\n\r\n{0}";
            string text = string.Format(msg, f);
            Log.Print("Soubor '{0}' se používá, čekám", f);
            ZpravaForm frm = new ZpravaForm();
            frm.FileName = f;
            frm.label1.Text = text;
            var res = frm.ShowDialog();
            Log.Print("Konec čekání, dr={0}, busy={1}", res, Misc.FileIsBusy(f));
            return res;
        }

        private DialogResult WaitPid(int pid)
        {
            string msg = "Čekám na ukončení volajícího programu.\r\n(PID {0})";
            string text = string.Format(msg, pid);
            Log.Print("Čekám na PID {0}...", pid);
            ZpravaForm frm = new ZpravaForm();
            frm.Pid = pid;
            frm.label1.Text = text;
            var res = frm.ShowDialog();
            Log.Print("Konec čekání, dr={0}", res);
            return res;
        }

        /// <summary>
        /// Sets the active page
        /// </summary>
        /// <param name="page">The page</param>
        public void SetPage(UserControl page)
        {
            // An unknown page leaves Page unchanged and nothing is redrawn.
            for (int i = 0; i < Pages.Count; i++) {
                if (Pages[i] == page) {
                    Page = i;
                    Prekresli();
                    FocusPage(Pages[Page]);
                    return;
                }
            }
        }

        /// <summary>
        /// Kontroluje, zda se daná stránka nachází v posloupnosti Pages,
        /// pokud ano, požadovaná stránka je z ní odstraněna
        /// </summary>
        /// <param name="page"></param>
        public void RemovePage(UserControl page)
        {
            // Iterates backwards so RemoveAt does not skip the element after a removed one; every
            // occurrence is removed.
            for (int i = Pages.Count - 1; i >= 0; i--) {
                if (Pages[i] == page)
                    Pages.RemoveAt(i);
            }
        }

        /// <summary>
        /// Kontrola, zda se daná stránka nachází v posloupnosti Pages,
        /// pokud ano, požadavaná stránka je vložena ihned za ní
        /// </summary>
        /// <param name="page"></param>
        /// <param name="after"></param>
        public void AppendPage(UserControl page, UserControl after)
        {
            // Inserts page directly after each occurrence of after; when after is not in Pages
            // nothing changes.
            for (int i = 0; i < Pages.Count; i++) {
                if (Pages[i] == after) {
                    Pages.Insert(i + 1, page);
                }
            }
        }

        private void InstalaceMivezoCa()
        {
            Log.Print("Instalace MivezoCa");
            for (;;) {
                try {
                    // The PEM file is downloaded only when missing or not matching Instal.xml
                    // Extra. It is then loaded and added to the LocalMachine Root store, which is
                    // closed in finally even if Add throws.
                    Stahni(Cfg.MivezoCaPem, false);
                    prubeh1.label1.Text = "Instaluji certifikát autority Fabrikam";
                    DoEvents();
                    string fileName = Misc.AddArgv0Path(Cfg.MivezoCaPem);
                    prubeh1.label2.Text = "Spouští se instalace certifikátu, prosím počkejte";
                    DoEvents();
                    X509Certificate2 cert = new X509Certificate2(fileName);
                    cert.FriendlyName = "Fabrikam CA";
                    X509Store store = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
                    try {
                        store.Open(OpenFlags.ReadWrite);
                        store.Add(cert);
                    }
                    finally {
                        store.Close();
                    }
                    return;
                }
                catch(Exception ex) {
                    DialogResult res = MainFrame.YesNo(ex, "Chyba při instalaci certifikátu.\r\nPřejete si zopakovat pokus?");
                    // Declining the retry rethrows to the caller, unlike most other steps, which
                    // simply return.
                    if (res != DialogResult.Yes)
                        throw ex;
                }
                finally {
                    prubeh1.label2.Text = "";
                    DoEvents();
                }
            }
        }

        /// <summary>
        /// Jeli tato instance čtečky nainstalována, pak v CteckaKiosekLocation je umístění instalace čtečky
        /// </summary>
        /// <returns></returns>
        public bool JeInstalovanaCtecka()
        {
            // The 32-bit-view key is tried before the native one; the first non-empty
            // UninstallString gives the install directory after quotes are stripped. Registry
            // errors are ignored.
            string[] items = new string[] {
                "SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\CteckaKiosek", // 64bit W764
                "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\CteckaKiosek" // 32bit W7_32 a W7F_32
            };

            foreach (string item in items) {
                try {
                    string s = Registr.CtiLmStr(item, "UninstallString");
                    if (!string.IsNullOrEmpty(s)) {
                        s = ZString.StripQuotationMarks(s);
                        CteckaKiosekLocation = Path.GetDirectoryName(s);
                        Log.Print("CtecaKiosek je nainstalována do '{0}'", CteckaKiosekLocation);
                        return true;
                    }
                    CteckaKiosekLocation = null;
                } catch { }
            }

            Log.Print("CtecaKiosek není nainstalována");
            return false;
        }

        /// <summary>
        /// Ukončí čtečku kiosek, pokud bežela
        /// </summary>
        public void UkonceniCteckaKiosek()
        {
            // Every process with the reader's name is killed, then after one second the list is
            // read again. A survivor only triggers a message, and the method returns normally.
            Process[] active = Process.GetProcessesByName("CteckaKiosekMIVEZO");
            if (active.Length != 0) {
                foreach (var p in active) {
                    p.Kill();
                }
                // Vyčkání na uvolnět souborů
                System.Threading.Thread.Sleep(1000);
                active = Process.GetProcessesByName("CteckaKiosekMIVEZO");
                if (active.Length != 0) {
                    Error(null, "Před uložením konfigurace musíte ukončit program Čtečka Kiosek Fabrikam.\r\nStiskněte OK pro pokračování.");
                }
            }
        }

        /// <summary>
        /// Je stravné ve volbě aplikací
        /// </summary>
        /// <returns></returns>
        public bool JeStravneVAC()
        {
            // Uses the same trimmed prefix as InstalaceBalicku and checks whether any item starts
            // with "S": "S1-A2-X" gives "S1-A2" and true. It needs a '-' in Reg.Aplikacni, like
            // InstalaceBalicku.
            string ap = Reg.Aplikacni.Substring(0, Reg.Aplikacni.LastIndexOf('-'));
            string[] items = ap.Split('-');

            foreach (string item in items) {
                if (item.StartsWith("S"))
                    return true;
            }

            return false;
        }

        #region Vnitřnosti

        /// <summary>
        /// Je instalován Objednací box?
        /// </summary>
        /// <returns></returns>
        internal bool JeInstalovanBox()
        {
            // Installed means the registry value is non-empty and the directory exists.
            bool b = false;
            string s = Registr.CtiLmStr(RegKey, "AdresarBox");
            if(!string.IsNullOrEmpty(s) && Directory.Exists(s))
                b = true;
            if (b)
                Log.Print("Box je instalován do '{0}'", s);
            else
                Log.Print("Box není instalován");
            return b;
        }

        /// <summary>
        /// Je instalován Výdej online?
        /// </summary>
        internal bool JeInstalovanVydejOnline()
        {
            // Also requires VYD-WIN.exe in that directory. File.Exists(null) returns false, so a
            // missing value gives false.
            bool b = false;
            string s = Registr.CtiLmStr(RegKey, "AdresarVydejOnline");
            if (s != null && Directory.Exists(s))
                b = true;
            string exe = s != null ? Path.Combine(s, "VYD-WIN.exe") : null;
            if (!File.Exists(exe))
                b = false;
            if (b)
                Log.Print("Výdej online je instalován do '{0}'", s);
            else
                Log.Print("Výdej online není instalován");
            return b;
        }
        #endregion

        private void InstalaceZastupceVydejOnlinePlocha(bool proVsechny)
        {
            Log.Print("Instalace zástupců Výdej-Win na plochu");
            for (;;) {
                string dir = Environment.GetFolderPath(proVsechny ? Environment.SpecialFolder.CommonDesktopDirectory : Environment.SpecialFolder.DesktopDirectory);
                string lnk = Path.Combine(dir, "Výdej-Win.lnk");
                try {
                    if (File.Exists(lnk))
                        File.Delete(lnk);
                    var shell = new IWshRuntimeLibrary.WshShell();
                    IWshRuntimeLibrary.WshShortcut shortcut = shell.CreateShortcut(lnk);
                    shortcut.Arguments = "";
                    shortcut.Description = "Zástupce na plochu pro Výdej-Win";
                    shortcut.IconLocation = Path.Combine(konfiguraceVydejOnline1.AdresarVydejOnline.Text, "VYD-WIN.exe");
                    shortcut.TargetPath = Path.Combine(konfiguraceVydejOnline1.AdresarVydejOnline.Text, "VYD-WIN.exe");
                    shortcut.WorkingDirectory = konfiguraceVydejOnline1.AdresarVydejOnline.Text;
                    shortcut.Save();
                    return;
                } catch (Exception ex) {
                    if (YesNo(ex, "Nelze vytvořit zástupce '{0}'.\r\nPřejete si zopakovat pokus?", lnk) != DialogResult.Yes)
                        return;
                }
            }
        }

        /// <summary>
        /// Přesune používaný soubor do koše, případně čeká na jeho uvolnění
        /// </summary>
        private void UvolniSoubor(string f)
        {
            // The busy file is moved into the Kos folder under the target directory instead of
            // being overwritten. Its name is the path relative to the target directory, with '\'
            // turned into '_'.
            if (!Misc.FileIsBusy(f))
                return;
            try {
                string rel = ZString.SafeSubstring(f, konfigurace1.Adresar.Text.Length);
                while (rel.StartsWith("\\"))
                    rel = ZString.SafeSubstring(rel, 1);
                string kos = Path.Combine(konfigurace1.Adresar.Text, "Kos");
                Misc.MkdirP(kos);
                File.WriteAllText(Path.Combine(kos, "NelzeSpustit.flg"), "Program nelze spustit z Koše");
                // The name is YYYYMMDD_i_rel, where i counts up from 0 to the first free name:
                // bin\x.dll becomes YYYYMMDD_0_bin_x.dll, then _1_ on a clash. Any error in this
                // block is swallowed and the busy check below decides.
                for (int i = 0; ; i++) {
                    DateTime now = DateTime.Now;
                    string cil = Path.Combine(kos, string.Format("{0}{1:D2}{2:D2}_{3}_{4}", now.Year, now.Month, now.Day, i, rel.Replace('\\', '_')));
                    if (File.Exists(cil))
                        continue;
                    Log.Print("Uvolňuji soubor: {0} -> {1}", f, cil);
                    File.Move(f, cil);
                    break;
                }
            } catch { }
            if (!Misc.FileIsBusy(f))
                return;
            // If the file is still busy, the user waits in ZpravaForm. Cancel throws, which
            // callers report as "cannot free file".
            if (WaitBusy(f) == DialogResult.Cancel)
                throw new Exception("Instalace byla přerušena uživatelem.\r\nDokud instalaci úspěšně nedokončíte, nebude možné program používat.");
        }

        /// <summary>
        /// Je instalován Objednací box (Objednávání-Win)?
        /// </summary>
        public bool JeInstalovanObjednaciBox()
        {
            // Installed means the registry directory exists and contains OBJ-WIN.exe.
            bool b = false;
            string s = Registr.CtiLmStr(RegKey, "AdresarObjednaciBox");
            if (s != null && Directory.Exists(s))
                b = true;
            string exe = s != null ? Path.Combine(s, "OBJ-WIN.exe") : null;
            if (!File.Exists(exe))
                b = false;
            if (b)
                Log.Print("Objednací box je instalován do '{0}'", s);
            else
                Log.Print("Objednací box není instalován");
            return b;
        }

        /// <summary>
        /// Same shape as the online issue shortcut: existing link deleted, target and icon both
        /// OBJ-WIN.exe, and the user may retry or skip.
        /// </summary>
        private void InstalaceZastupceObjednaciBoxPlocha(bool proVsechny)
        {
            Log.Print("Instalace zástupců Objednávání-Win na plochu");
            for (;;) {
                string dir = Environment.GetFolderPath(proVsechny ? Environment.SpecialFolder.CommonDesktopDirectory : Environment.SpecialFolder.DesktopDirectory);
                string lnk = Path.Combine(dir, "Objednávání-Win.lnk");
                try {
                    if (File.Exists(lnk))
                        File.Delete(lnk);
                    var shell = new IWshRuntimeLibrary.WshShell();
                    IWshRuntimeLibrary.WshShortcut shortcut = shell.CreateShortcut(lnk);
                    shortcut.Arguments = "";
                    shortcut.Description = "Zástupce na plochu pro Objednávání-Win";
                    shortcut.IconLocation = Path.Combine(konfiguraceObjednaciBox1.AdresarObjednaciBox.Text, "OBJ-WIN.exe");
                    shortcut.TargetPath = Path.Combine(konfiguraceObjednaciBox1.AdresarObjednaciBox.Text, "OBJ-WIN.exe");
                    shortcut.WorkingDirectory = konfiguraceObjednaciBox1.AdresarObjednaciBox.Text;
                    shortcut.Save();
                    return;
                } catch (Exception ex) {
                    if (YesNo(ex, "Nelze vytvořit zástupce '{0}'.\r\nPřejete si zopakovat pokus?", lnk) != DialogResult.Yes)
                        return;
                }
            }
        }

        /// <summary>
        /// Verze lokální instance SQL serveru, nebo null
        /// </summary>
        public Version VerzeInstance(string instance)
        {
            // Connects to the named local instance's master database with Windows authentication
            // and 5-second timeouts. It reads @@version and returns the first four-part dotted
            // number on the first line. Any failure, including a missing instance, gives null.
            try {
                var csb = new SqlConnectionStringBuilder();
                csb.DataSource = "(local)\\" + instance;
                csb.InitialCatalog = "master";
                csb.IntegratedSecurity = true;
                csb.ConnectTimeout = 5;
                // Pools are cleared so the probe after an install or upgrade opens a fresh
                // connection rather than reusing one to the old server.
                SqlConnection.ClearAllPools();
                using (var conn = new SqlConnection(csb.ConnectionString)) {
                    conn.Open();
                    using (var cmd = new SqlCommand("select @@version", conn)) {
                        cmd.CommandTimeout = 5;
                        string text = (string)cmd.ExecuteScalar();
                        string prvni = ZString.StripFrom(text, "\n");
                        Log.Print("Nalezena instance {0}: {1}", instance, prvni);
                        Match m = Regex.Match(prvni, "\\d+\\.\\d+\\.\\d+\\.\\d+");
                        if (m.Success) {
                            Version ver = Version.Parse(m.Groups[0].Value);
                            Log.Print("*** Verze={0}", ver);
                            return ver;
                        }
                        Log.Print("*** Verze=null");
                        return null;
                    }
                }
            } catch (Exception ex) {
                Log.Print("Chyba při ExistujeInstance({0}) : {1}", instance, ex.Message);
                return null;
            }
        }

        public bool JeInstalovanRT9()
        {
            // Installed when the SharedDlls reference count for the runtime DLL path is non-zero
            // in either registry view; read errors are ignored.
            string dll = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86), "Microsoft Shared\\VFP\\vfp9t.dll");
            string[] keys = new string[] {
                "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\SharedDlls",
                "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\SharedDlls"
            };
            foreach (string key in keys) {
                try {
                    int? count = Registr.CtiLmInt(key, dll);
                    if (count.HasValue && count.Value != 0) {
                        Log.Print("RT VFP9 je nainstalován");
                        return true;
                    }
                } catch { }
            }
            Log.Print("RT VFP9 není nainstalován");
            return false;
        }

        private void InstalaceRT9()
        {
            // Skipped when already installed. The setup runs with no arguments, with the UI pumped
            // every 300 ms, and then success is checked through the registry after one second
            // rather than through the exit code.
            if (JeInstalovanRT9())
                return;
            Log.Print("Instalace VFP RT9");
            Stahni(Cfg.SetupRT, false);
            for (;;) {
                try {
                    prubeh1.label1.Text = "Instaluji RT VFP9";
                    DoEvents();
                    Log.Print("Instalace RT VFP9");
                    string exe = Misc.AddArgv0Path(Cfg.SetupRT);
                    prubeh1.label2.Text = "Spouští se instalace RT VFP9, prosím počkejte";
                    DoEvents();
                    string args = "";
                    Log.Print("Start: \"{0}\" {1}", exe, args);
                    Process p = Process.Start(exe, args);
                    while (!p.WaitForExit(300))
                        DoEvents();
                    Log.Print("ExitCode: 0x{0:X}", p.ExitCode);
                    System.Threading.Thread.Sleep(1000);
                    if (!JeInstalovanRT9())
                        throw new Exception("Nepodařilo se nainstalovat RT VFP9.");
                    return;
                }
                catch (Exception ex) {
                    // Declining the retry rethrows to AfterNext.
                    if (YesNo(ex, "Chyba při instalaci RT VFP9.\r\nPřejete si zopakovat pokus?") != DialogResult.Yes)
                        throw ex;
                }
                finally {
                    prubeh1.label2.Text = "";
                    DoEvents();
                }
            }
        }

        private void InstalaceSlozenek()
        {
            // The target directory is stored in the registry first, and a write failure is
            // ignored. Extraction follows the package rules except for the web.config rule.
            // Declining a retry returns quietly.
            Stahni(Cfg.Slozenky, false);
            string cesta = Misc.AddArgv0Path(Cfg.Slozenky);
            string dir = Path.Combine(konfigurace1.Adresar.Text, "Slozenky");
            try {
                Registr.ZapisLmStr(RegKey, "Slozenky", dir);
            } catch { }
            for (;;) {
                prubeh1.label1.Text = "Instaluji složenky";
                DoEvents();
                Log.Print("Instalace složenek");
                try {
                    using (ZipStorer zip = ZipStorer.Open(cesta, FileAccess.Read)) {
                        List<ZipStorer.ZipFileEntry> entries = zip.ReadCentralDir();
                        prubeh1.progressBar1.Minimum = 0;
                        prubeh1.progressBar1.Maximum = entries.Count();
                        prubeh1.progressBar1.Value = 0;
                        DoEvents();
                        foreach (ZipStorer.ZipFileEntry entry in entries) {
                            string cil = Path.Combine(dir, entry.FilenameInZip);
                            if (entry.FilenameInZip.ToUpper() == "APINFO.XML") {
                                prubeh1.progressBar1.Value++;
                            }
                            else if (entry.FilenameInZip.ToUpper().Contains("PLACEHOLDER")) {
                                Directory.CreateDirectory(Path.GetDirectoryName(cil));
                                prubeh1.progressBar1.Value++;
                            }
                            else {
                                cil = Path.GetFullPath(cil);
                                if (Misc.FileIsBusy(cil)) {
                                    try {
                                        UvolniSoubor(cil);
                                    } catch (Exception ex) {
                                        Error(ex, "Nelze uvolnit soubor {0}.\r\nUkončete programy, které ho používají a opakujte instalaci.", cil);
                                    }
                                }
                                zip.ExtractFile(entry, cil);
                                prubeh1.progressBar1.Value++;
                                DoEvents();
                            }
                        }
                    }
                    break;
                } catch (Exception ex) {
                    if (YesNo(ex, "Nelze rozbalit soubor {0}.\r\nPřejete si zopakovat pokus?", cesta) != DialogResult.Yes)
                        return;
                }
            }
            Log.Print("Dokončeno Slozenky.zip");
        }

        public bool LzeNainstalovatSqlServer2017()
        {
            // 64-bit only. Client systems need 8.1 or newer, and 8.0 is refused; older clients and
            // all servers fall through to "6.3 or newer". For example, client 6.1 gives false,
            // client 10.0 gives true, and server 6.3 gives true.
            if (!Environment.Is64BitOperatingSystem)
                return false;
            string typ = Registr.CtiLmStr("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion", "InstallationType");
            bool client = typ.ToLower() == "client";
            OperatingSystem os = Misc.FixedOSVersion();
            if (client) {
                if (os.Version.Major > 8 || (os.Version.Major == 8 && os.Version.Minor >= 1))
                    return true;
                if (os.Version.Major == 8 && os.Version.Minor == 0)
                    return false;
            }
            return os.Version.Major > 6 || (os.Version.Major == 6 && os.Version.Minor >= 3);
        }

        public bool LzeNainstalovatSqlServer2019()
        {
            // 64-bit systems with major version 10 or higher.
            if (!Environment.Is64BitOperatingSystem)
                return false;
            OperatingSystem os = Misc.FixedOSVersion();
            return os.Version.Major >= 10;
        }

        public bool JeInstalovanSqlServerAlespon2019()
        {
            // Looks for SQLPath under each ClientSetup key in turn; the first hit returns true.
            // nazvy only names the hit in the log, parallel to verze by index.
            string[] verze = new string[] { "150", "160", "170", "180" };
            string[] nazvy = new string[] { "2019", "2022", "17.0", "18.0" };
            for (int i = 0; i < verze.Length; i++) {
                string key = string.Format("Software\\Microsoft\\Microsoft SQL Server\\{0}\\Tools\\ClientSetup", verze[i]);
                if (Registr.CtiLmStr(key, "SQLPath") != null) {
                    Log.Print("Je nainstalován SQL {0}", nazvy[i]);
                    return true;
                }
            }
            Log.Print("Není nainstalován SQL server");
            return false;
        }

        private void InstalaceSqlServeru2019()
        {
            // On an unsupported OS only an error is shown; DobehlSql is not cleared on this path.
            if (!LzeNainstalovatSqlServer2019()) {
                string msg = string.Format("Nekompatilní operační systém {0} pro instalaci SQL serveru 2019.", Misc.OsVersionName());
                if (LzeNainstalovatSqlServer2017())
                    msg += "\r\nVáš operační systém podporuje pouze SQL server 2017.";
                Error(null, msg);
                return;
            }
            // When the sector check fails, the user may accept a registry override before setup
            // runs; declining continues anyway.
            if (JeChybnaVelikostSektoru()) {
                if (YesNo(null, "Pozor, velikost sektorů na disku patrně způsobí problém při instalaci SQL serveru.\r\nPřejete si problém vyřešit zápisem do registrů?") == DialogResult.Yes) {
                    string[] hodnota = new string[] { "* 4095" };
                    Registr.ZapisLmMultiStr("SYSTEM\\CurrentControlSet\\Services\\stornvme\\Parameters\\Device", "ForcedPhysicalSectorSizeInBytes", hodnota);
                    Log.Print("Zapsána Hodnota {0}={1}", "ForcedPhysicalSectorSizeInBytes", hodnota[0]);
                }
            }

            string instance = vyber1.Instance.Text;
            // Quotes inside the instance name are removed before it is wrapped in quotes for the
            // command line.
            string instanceArg = "\"" + instance.Replace("\"", "") + "\"";
            Log.Print("***\r\n\r\n");
            Log.Print("Instalace SQL serveru 2019, instance={0}", instance);
            string exe = "?";
            string args = "";
            string tempDir = "";
            int exitCode;
            DobehlSql = false;
            prubeh1.progressBar1.Value = 0;
            prubeh1.label1.Text = "Instaluji Microsoft SQL server 2019";
            DoEvents();
            // The default is a fresh install of the engine with the given instance name, service
            // account and collation. The upgrade branch below replaces it.
            string akce = " /ACTION=INSTALL /FEATURES=SQL /INSTANCENAME=" + instanceArg + "  /SQLSVCACCOUNT=\"NT AUTHORITY\\NETWORK SERVICE\" /SQLCOLLATION=Czech_CI_AS";
            // An existing instance older than major 15 is offered an upgrade; batch mode assumes
            // Yes and No ends the step. Versions below 12 cannot be upgraded here. ver is probed
            // again, still old, so the block below runs the upgrade.
            Version ver = VerzeInstance(instance);
            if (ver != null && ver.Major < 15) {
                Log.Print("*** ver != null && ver.Build < 15");
                DialogResult res = DialogResult.Yes;
                if (!Program.Bat)
                    res = YesNo(null, "Byla nalezena instance {0} verze {1}.\r\nPřejete si ji aktualizovat na SQL 2019?", instance, ver);
                if (res != DialogResult.No) {
                    if (ver.Major < 12) {
                        Error(null, "Upgrade je podporovaný až od SQL 2014, nainstalujte prosím upgrade ručně.");
                        return;
                    }
                    prubeh1.label1.Text = "Aktualizuji na Microsoft SQL server 2019";
                    DoEvents();
                    akce = " /ACTION=UPGRADE /INSTANCENAME=" + instanceArg;
                    ver = VerzeInstance(instance);
                }
                else
                    return;
            }

            // A missing or older instance runs the full setup: the package is downloaded if needed
            // and unpacked quietly into a fresh temp folder, whose old contents are deleted first.
            if (ver == null || ver.Major < 15) {
                Log.Print("*** ver == null || ver.Major < 15");
                tempDir = Path.Combine(Path.GetTempPath(), "MSSQL2019MIVEZO");
                if (Directory.Exists(tempDir)) {
                    Log.Print("Adresář existuje, mažu '{0}'", tempDir);
                    Misc.SmazAdresar(tempDir, true, true, false);
                    Log.Print("Adresář smazán bez chyby '{0}'", tempDir);
                }
                args = "/q /x:\"" + tempDir + "\"";
                Stahni(Cfg.SqlServer2019, false);
                exe = Misc.AddArgv0Path(Cfg.SqlServer2019);
                Log.Print("Start: \"{0}\" {1}", exe, args);
                Process extract = Process.Start(exe, args);
                extract.WaitForExit();
                exitCode = extract.ExitCode;
                Log.Print("ExitCode: {0}", exitCode);

                args = "";
                // When user name and machine name are equal, setup is forced into expert
                // (non-quiet) mode. A fresh install also gets SQL authentication. Declining throws
                // BreakException out of AfterNext.
                if (Environment.UserName.ToUpper() == Environment.MachineName.ToUpper()) {
                    if (YesNo(null, "Počítač se jmenuje stejně jako aktuální uživatel. Nebude možné nainstalovat SQL server ve výchozím nastavení.\r\nZvolíte-li Ano, instalace se spustí v expertním režimu.\r\nPotom v sekci 'Database Engine Configuration' v seznamu 'Specify SQL Server administrators' odstraňte uživatele\r\na přidejte jiného (např. Administrator).\r\nZadejte uživateli 'sa' netriviální heslo a stiskněte Next.\r\nUživatele SA později použijte pro vytvoření dalšího pracovního účtu, ke kterému se bude ProMIVEZO přihlašovat heslem (autentizace SQL serveru).\r\n\r\nPřejete si pokračovat v instalaci podle výše uvedeného postupu?") != DialogResult.Yes) {
                        throw new BreakException("Přerušeno uživatelem");
                    }
                    if (!akce.Contains("/ACTION=UPGRADE"))
                        args += " /SECURITYMODE=SQL";
                    vyber1.ExpertniNastaveni.Checked = true;
                }
                // Quiet progress and licence acceptance are added only outside expert mode.
                if (!vyber1.ExpertniNastaveni.Checked)
                    args += " /QS /IACCEPTSQLSERVERLICENSETERMS";
                args += akce;

                for (;;) {
                    try {
                        exe = Path.Combine(tempDir, "setup.exe");
                        prubeh1.label1.Text = "Instaluji SQL server 2019";
                        prubeh1.label2.Text = "Spouští se instalace, prosím počkejte";
                        DoEvents();
                        Log.Print("Start: \"{0}\" {1}", exe, args);
                        var psi = new ProcessStartInfo(exe, args);
                        psi.UseShellExecute = false;
                        psi.CreateNoWindow = true;
                        Process p = Process.Start(psi);
                        prubeh1.label2.Text = "";
                        while (!p.WaitForExit(300))
                            DoEvents();
                        exitCode = p.ExitCode;
                        Log.Print("ExitCode: 0x{0:X}", exitCode);
                        // The three listed negative codes offer a restart and stop the step. The
                        // fourth means an instance with that name already exists. 3010 offers a
                        // restart and continues, and 0 continues. Positive codes below 16000 show
                        // their Win32 message; anything else is shown in hex.
                        switch (exitCode) {
                            case -2068054016:
                            case -2068052709:
                            case -2067919934:
                                ver = VerzeInstance(instance);
                                DotazRestart("Windows vyžadují restart (po minulé instalaci).");
                                return;
                            case -2054422508:
                                Error(null, "Již existuje instance SQL serveru se stejným jménem.");
                                return;
                            case 3010:
                                ver = VerzeInstance(instance);
                                DotazRestart("Restarujte prosím počítač, aby se projevila instalace oprav.");
                                break;
                            case 0:
                                break;
                            default:
                                if (exitCode > 0 && exitCode < 16000)
                                    Error(null, new Win32Exception(exitCode).Message);
                                else
                                    Error(null, "Chyba při instalaci SQL serveru 2019 0x{0:X}", exitCode);
                                return;
                        }
                        ver = VerzeInstance(instance);
                        break;
                    }
                    catch (Exception ex) {
                        if (YesNo(ex, "Chyba při instalaci SQL serveru 2019.\r\nPřejete si zopakovat pokus?") != DialogResult.Yes)
                            return;
                    }
                    finally {
                        prubeh1.label2.Text = "";
                        DoEvents();
                    }
                }
            }

            // An instance on major 15 below build 4261 gets the cumulative update. That includes
            // one just installed, because ver is probed after setup.
            if (ver != null && ver.Major == 15 && ver.Build < 4261) {
                Log.Print("*** ver != null && ver.Major == 15 && ver.Build < 4261");
                for (;;) {
                    try {
                        Stahni(Cfg.SqlServer2019CU, false);
                        exe = Misc.AddArgv0Path(Cfg.SqlServer2019CU);
                        args = "/action=Patch /InstanceName=" + instanceArg;
                        if (!vyber1.ExpertniNastaveni.Checked)
                            args += " /qs /IAcceptSQLServerLicenseTerms";
                        prubeh1.label1.Text = "Aktualizuji SQL server 2019";
                        prubeh1.label2.Text = "Spouští se aktualizace, prosím počkejte";
                        DoEvents();
                        Log.Print("Start: \"{0}\" {1}", exe, args);
                        var psi = new ProcessStartInfo(exe, args);
                        psi.UseShellExecute = false;
                        psi.CreateNoWindow = true;
                        Process p = Process.Start(psi);
                        prubeh1.label2.Text = "";
                        while (!p.WaitForExit(300))
                            DoEvents();
                        exitCode = p.ExitCode;
                        Log.Print("ExitCode: 0x{0:X}", exitCode);
                        switch (exitCode) {
                            case -2068054016:
                            case -2068052709:
                            case -2067919934:
                                ver = VerzeInstance(instance);
                                DotazRestart("Windows vyžadují restart (po minulé instalaci).");
                                return;
                            case 3010:
                                DotazRestart("Restarujte prosím počítač, aby se projevila instalace oprav.");
                                break;
                            case 0:
                                break;
                            default:
                                if (exitCode > 0 && exitCode < 16000)
                                    Error(null, new Win32Exception(exitCode).Message);
                                else
                                    Error(null, "Chyba při aktualizaci SQL serveru 2019 0x{0:X}", exitCode);
                                return;
                        }
                        ver = VerzeInstance(instance);
                        break;
                    }
                    catch (Exception ex) {
                        if (YesNo(ex, "Chyba při aktualizaci SQL serveru 2019.\r\nPřejete si zopakovat pokus?") != DialogResult.Yes)
                            return;
                    }
                    finally {
                        prubeh1.label2.Text = "";
                        DoEvents();
                    }
                }
            }

            // Success only at 15.0.4261.1 or higher: 15.0.4261.1 passes and 15.0.4198.2 does not.
            // A null ver, for example after a refused retry, leaves DobehlSql false.
            Version minimum = new Version(15, 0, 4261, 1);
            if (ver != null && ver.CompareTo(minimum) >= 0)
                DobehlSql = true;
            Log.Print("***\r\n\r\n");
        }

        private void InstalaceManagStudia18()
        {
            Log.Print("Instalace Management Studia");
            string exe = "?";
            // The SQL result is kept aside because this step reuses DobehlSql. The saved value is
            // restored only when the loop ends normally, so early returns leave it false.
            bool dobehlSql = DobehlSql;
            DobehlSql = false;
            prubeh1.progressBar1.Value = 0;
            prubeh1.label1.Text = "Instaluji Management Studio 18";
            DoEvents();
            string args = "";
            // Arguments are "/quiet /install" normally and " /install" in expert mode.
            if (!vyber1.ExpertniNastaveni.Checked)
                args += "/quiet";
            args += " /install";
            Stahni(Cfg.ManagStudio18, false);
            exe = Misc.AddArgv0Path(Cfg.ManagStudio18);
            for (;;) {
                try {
                    prubeh1.label1.Text = "Instaluji Management Studio 18";
                    prubeh1.label2.Text = "Spouští se instalace, prosím počkejte";
                    DoEvents();
                    Log.Print("Start: \"{0}\" {1}", exe, args);
                    var psi = new ProcessStartInfo(exe, args);
                    psi.UseShellExecute = false;
                    psi.CreateNoWindow = true;
                    Process p = Process.Start(psi);
                    prubeh1.label2.Text = "";
                    while (!p.WaitForExit(300))
                        DoEvents();
                    int exitCode = p.ExitCode;
                    Log.Print("ExitCode: 0x{0:X}", exitCode);
                    // Exit codes are handled as in the SQL setup, except that there is no
                    // same-name instance case.
                    switch (exitCode) {
                        case -2068054016:
                        case -2068052709:
                        case -2067919934:
                            DotazRestart("Windows vyžadují restart (po minulé instalaci).");
                            return;
                        case 3010:
                            DotazRestart("Restarujte prosím počítač, aby se projevila instalace oprav.");
                            break;
                        case 0:
                            break;
                        default:
                            if (exitCode > 0 && exitCode < 16000)
                                Error(null, new Win32Exception(exitCode).Message);
                            else
                                Error(null, "Chyba při aktualizaci Management Studia 18 0x{0:X}", exitCode);
                            return;
                    }
                    break;
                }
                catch (Exception ex) {
                    if (YesNo(ex, "Chyba při instalaci Management Studia 18.\r\nPřejete si zopakovat pokus?") != DialogResult.Yes)
                        return;
                }
                finally {
                    prubeh1.label2.Text = "";
                    DoEvents();
                }
            }
            prubeh1.label1.Text = "";
            DoEvents();
            DobehlSql = dobehlSql;
        }

        /// <summary>
        /// Nabídne restart počítače
        /// </summary>
        private void DotazRestart(string msg)
        {
            // No is the default. Yes requests a restart, reports a non-zero result, and then ends
            // the process with code 0 either way.
            string text = msg + "\r\nRestartujte prosím počítač a opakujte tuto instalaci.\r\nPřejete si restartovat počítač nyní?";
            if (YesNO(null, "{0}", text) == DialogResult.Yes) {
                int res = Misc.DoExitWindows();
                if (res != 0)
                    Error(null, "Chyba při pokusu o reset počítače.\r\nRestartujte prosím ručně.");
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Má systémový disk velikost fyzického sektoru, se kterou SQL server neumí pracovat?
        /// </summary>
        private bool JeChybnaVelikostSektoru()
        {
            // When the override value is already present the check is skipped and returns false.
            string[] hodnota = Registr.CtiLmMultiStr("SYSTEM\\CurrentControlSet\\Services\\stornvme\\Parameters\\Device", "ForcedPhysicalSectorSizeInBytes");
            if (hodnota != null && hodnota.Length == 1 && hodnota[0] == "* 4095")
                return false;
            // The drive of Program Files, such as "C:\", becomes "C:" for fsutil. The output is
            // decoded with code page 852.
            string disk = Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles));
            disk = ZString.StripFrom(disk, "\\");
            string vystup = Misc.POpen("fsutil", "fsinfo sectorinfo " + disk, null, null, Encoding.GetEncoding(852));
            string[] radky = vystup.Split(new string[] { "\r\n" }, StringSplitOptions.None);
            int atomicity = 0;
            int performance = 0;
            // Each of the two values comes from the line starting with its name. A missing line
            // leaves it at 0. Either value above 4096 (for example 8192) counts as a problem.
            foreach (string radek in radky) {
                Match m = Regex.Match(radek, "^PhysicalBytesPerSectorForAtomicity\\s*:\\s*([0-9]+)");
                if (m.Success)
                    int.TryParse(m.Groups[1].Value, out atomicity);
                m = Regex.Match(radek, "^PhysicalBytesPerSectorForPerformance\\s*:\\s*([0-9]+)");
                if (m.Success)
                    int.TryParse(m.Groups[1].Value, out performance);
            }
            return atomicity > 4096 || performance > 4096;
        }

        protected override void Dispose(bool disposing)
        {
            // components is created only by designer code when needed and may stay null.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Creates the buttons, logo and all page controls. The pages share one location and are
        /// stacked, so only visibility decides which one shows. The form starts TopMost with
        /// KeyPreview on, which OnShown and OnKeyDown rely on.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainFrame));
            this.Prev = new System.Windows.Forms.Button();
            this.Next = new System.Windows.Forms.Button();
            this.Storno = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.konfiguraceObjednaciBox1 = new KonfiguraceObjednaciBox();
            this.konfiguraceVydejOnline1 = new KonfiguraceVydejOnline();
            this.vyber1 = new Vyber();
            this.prubeh1 = new Prubeh();
            this.konfigurace1 = new Konfigurace();
            this.licence1 = new Licence();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // Prev
            // 
            this.Prev.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.Prev.Location = new System.Drawing.Point(566, 518);
            this.Prev.Name = "Prev";
            this.Prev.Size = new System.Drawing.Size(75, 23);
            this.Prev.TabIndex = 2;
            this.Prev.Text = "< &Předchozí";
            this.Prev.UseVisualStyleBackColor = true;
            this.Prev.Click += new System.EventHandler(this.Prev_Click);
            // 
            // Next
            // 
            this.Next.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.Next.Location = new System.Drawing.Point(647, 518);
            this.Next.Name = "Next";
            this.Next.Size = new System.Drawing.Size(75, 23);
            this.Next.TabIndex = 3;
            this.Next.Text = "&Další >";
            this.Next.UseVisualStyleBackColor = true;
            this.Next.Click += new System.EventHandler(this.Next_Click);
            // 
            // Storno
            // 
            this.Storno.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.Storno.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Storno.Location = new System.Drawing.Point(334, 518);
            this.Storno.Name = "Storno";
            this.Storno.Size = new System.Drawing.Size(75, 23);
            this.Storno.TabIndex = 4;
            this.Storno.Text = "&Storno";
            this.Storno.UseVisualStyleBackColor = true;
            this.Storno.Click += new System.EventHandler(this.Storno_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::Mivezo.ProvisInstalNet.Properties.Resources.Logo;
            this.pictureBox1.Location = new System.Drawing.Point(12, 12);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(316, 498);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // konfiguraceObjednaciBox1
            // 
            this.konfiguraceObjednaciBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.konfiguraceObjednaciBox1.Location = new System.Drawing.Point(335, 13);
            this.konfiguraceObjednaciBox1.Margin = new System.Windows.Forms.Padding(4);
            this.konfiguraceObjednaciBox1.Name = "konfiguraceObjednaciBox1";
            this.konfiguraceObjednaciBox1.Size = new System.Drawing.Size(388, 469);
            this.konfiguraceObjednaciBox1.TabIndex = 11;
            // 
            // konfiguraceVydejOnline1
            // 
            this.konfiguraceVydejOnline1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.konfiguraceVydejOnline1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.konfiguraceVydejOnline1.Location = new System.Drawing.Point(335, 13);
            this.konfiguraceVydejOnline1.Margin = new System.Windows.Forms.Padding(4);
            this.konfiguraceVydejOnline1.Name = "konfiguraceVydejOnline1";
            this.konfiguraceVydejOnline1.Size = new System.Drawing.Size(388, 500);
            this.konfiguraceVydejOnline1.TabIndex = 10;
            // 
            // vyber1
            // 
            this.vyber1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.vyber1.Location = new System.Drawing.Point(335, 13);
            this.vyber1.Margin = new System.Windows.Forms.Padding(4);
            this.vyber1.Name = "vyber1";
            this.vyber1.Size = new System.Drawing.Size(388, 500);
            this.vyber1.TabIndex = 8;
            // 
            // prubeh1
            // 
            this.prubeh1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.prubeh1.Location = new System.Drawing.Point(335, 13);
            this.prubeh1.Margin = new System.Windows.Forms.Padding(4);
            this.prubeh1.Name = "prubeh1";
            this.prubeh1.Size = new System.Drawing.Size(387, 468);
            this.prubeh1.TabIndex = 6;
            // 
            // konfigurace1
            // 
            this.konfigurace1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.konfigurace1.Location = new System.Drawing.Point(335, 13);
            this.konfigurace1.Margin = new System.Windows.Forms.Padding(4);
            this.konfigurace1.Name = "konfigurace1";
            this.konfigurace1.Size = new System.Drawing.Size(387, 468);
            this.konfigurace1.TabIndex = 5;
            // 
            // licence1
            // 
            this.licence1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.licence1.Location = new System.Drawing.Point(334, 12);
            this.licence1.Margin = new System.Windows.Forms.Padding(4);
            this.licence1.Name = "licence1";
            this.licence1.Size = new System.Drawing.Size(388, 469);
            this.licence1.TabIndex = 1;
            // 
            // MainFrame
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(734, 553);
            this.Controls.Add(this.konfiguraceObjednaciBox1);
            this.Controls.Add(this.konfiguraceVydejOnline1);
            this.Controls.Add(this.vyber1);
            this.Controls.Add(this.prubeh1);
            this.Controls.Add(this.konfigurace1);
            this.Controls.Add(this.Storno);
            this.Controls.Add(this.Next);
            this.Controls.Add(this.Prev);
            this.Controls.Add(this.licence1);
            this.Controls.Add(this.pictureBox1);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 12.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(238)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "MainFrame";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Instalátor ProMIVEZO .NET";
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainFrame_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
