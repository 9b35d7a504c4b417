/*
 * Sets up the installer's component-selection panel and keeps its checkboxes consistent with one
 * another. The constructor seeds the shortcut choices from values stored in the registry, then
 * lets any non-null override in Program replace them, and fills the instance list from the SQL
 * Server instance names in the registry. Udalosti must be called afterwards to wire the checkboxes
 * to CheckedChanged, which recomputes which options are enabled or visible and notifies
 * MainFrame.MF. UlozReg writes the shortcut choices back under the same registry names that the
 * constructor reads.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Mivezo.Provis.Knihovny;

namespace Mivezo.ProvisInstalNet
{
    public partial class Vyber : UserControl
    {
        #region Konstruktor
        public Vyber()
        {
            InitializeComponent();
            // In the designer, stop here so no registry or Program values are read.
            if (this.DesignMode) return;
            // Only a stored "0" clears a box; any other stored string leaves it checked.
            ZastupcePlocha.Checked = Registr.CtiLmStr(MainFrame.RegKey, "ZastupcePlocha") != "0";
            ZastupceMenuStart.Checked = Registr.CtiLmStr(MainFrame.RegKey, "ZastupceMenuStart") != "0";
            ProVsechnyUzivatele.Checked = Registr.CtiLmStr(MainFrame.RegKey, "ProVsechnyUzivatele") != "0";
            // A Program value, when it has one, wins over both the designer default and the
            // registry value read above.
            if (Program.Pro.HasValue) this.Provis.Checked = (bool)Program.Pro;
            if (Program.Zpl.HasValue) ZastupcePlocha.Checked = (bool)Program.Zpl;
            if (Program.Zst.HasValue) ZastupceMenuStart.Checked = (bool)Program.Zst;
            if (Program.Zvs.HasValue) ProVsechnyUzivatele.Checked = (bool)Program.Zvs;
            if (Program.Sql.HasValue) SqlServer.Checked = (bool)Program.Sql;
            if (Program.Sms.HasValue) ManagStudio.Checked = (bool)Program.Sms;
            if (Program.Sen.HasValue) ExpertniNastaveni.Checked = (bool)Program.Sen;
            if (Program.Kio.HasValue)
            {
                // Indeterminate is not shown as such; it is mapped to an unchecked box, while
                // Checked or Unchecked is copied as it is.
                if (Program.Kio.Value == CheckState.Indeterminate) ObjednavaciBox.Checked = false;
                else ObjednavaciBox.CheckState = (CheckState)Program.Kio;
            }
            if (Program.Vol.HasValue)
            {
                if (Program.Vol.Value == CheckState.Indeterminate) VydejOnline.Checked = false;
                else VydejOnline.CheckState = (CheckState)Program.Vol;
            }
            // The value names under this key are taken as instance names. If the key is absent,
            // the list stays empty and Program.Instance is ignored, so the designer's default text
            // remains.
            using (RegistryKey sqlKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL"))
                if (sqlKey != null)
                {
                    // Names are added in alphabetical order.
                    sqlKey.GetValueNames().OrderBy(a => a).ToList().ForEach(a => Instance.Items.Add(a));
                    if (Program.Instance != null) Instance.Text = Program.Instance;
                }
        }
        #endregion

        #region Metody

        /// <summary>
        /// Nastaví události
        /// </summary>
        public void Udalosti()
        {
            if (!ZastupcePlocha.Checked && !ZastupceMenuStart.Checked) ProVsechnyUzivatele.Enabled = false;
            if (!SqlServer.Checked && !ManagStudio.Checked) ExpertniNastaveni.Enabled = false;
            // These subscriptions add handlers rather than replace them, so each call to Udalosti
            // subscribes CheckedChanged again.
            Provis.CheckedChanged += new System.EventHandler(this.CheckedChanged);
            ZastupcePlocha.CheckedChanged += new System.EventHandler(this.CheckedChanged);
            ZastupceMenuStart.CheckedChanged += new System.EventHandler(this.CheckedChanged);
            SqlServer.CheckedChanged += new System.EventHandler(this.CheckedChanged);
            ManagStudio.CheckedChanged += new System.EventHandler(this.CheckedChanged);
            ObjednavaciBox.CheckedChanged += new System.EventHandler(this.CheckedChanged);
            VydejOnline.CheckedChanged += new System.EventHandler(this.CheckedChanged);
            ExpertniNastaveni.CheckedChanged += new System.EventHandler(this.CheckedChanged);
            // Runs the handler once so the enabled and visible states match the current checkbox
            // values before the user changes anything.
            CheckedChanged(null, null);
        }

        private void CheckedChanged(object sender, EventArgs e)
        {
            ZastupcePlocha.Enabled = Provis.Checked;
            ZastupceMenuStart.Enabled = Provis.Checked;
            // The all-users option matters only if at least one shortcut will be created.
            ProVsechnyUzivatele.Enabled = Provis.Checked && (ZastupceMenuStart.Checked || ZastupcePlocha.Checked);
            ExpertniNastaveni.Enabled = SqlServer.Checked || ManagStudio.Checked;
            // Example: with one listed instance and SQL server checked but expert settings off, 1
            // > 1 is false, so the list is hidden; with two instances it is shown.
            Instance.Visible = (SqlServer.Checked && Instance.Items.Count > 1) || ExpertniNastaveni.Checked;
            MainFrame.MF.AktualizujNext();
        }

        /// <summary>
        /// Uložit volby do registru
        /// </summary>
        public void UlozReg()
        {
            try
            {
                // Writes only when Program supplies no value for this option and the box is
                // enabled, using "1" or "0", the format the constructor reads.
                if (Program.Zpl == null && ZastupcePlocha.Enabled) Registr.ZapisLmStr(MainFrame.RegKey, "ZastupcePlocha", ZastupcePlocha.Checked ? "1" : "0");
                if (Program.Zst == null && ZastupceMenuStart.Enabled) Registr.ZapisLmStr(MainFrame.RegKey, "ZastupceMenuStart", ZastupceMenuStart.Checked ? "1" : "0");
                if (Program.Zvs == null && ProVsechnyUzivatele.Enabled) Registr.ZapisLmStr(MainFrame.RegKey, "ProVsechnyUzivatele", ProVsechnyUzivatele.Checked ? "1" : "0");
            }
            catch {; }
        }
        #endregion

        private void Provis_CheckedChanged(object sender, EventArgs e)
        {
            // Clearing ProMIVEZO also clears the SQL server option, but only while Visible is
            // true.
            if (Visible && !Provis.Checked) SqlServer.Checked = false;
        }
    }
}
