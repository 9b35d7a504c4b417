/*
 * Shows a modal wait message that closes itself once a watched condition is met. After the form is
 * shown, a timer ticks every 300 ms and sets DialogResult to OK as soon as FileName is no longer
 * busy, the process with Pid no longer exists, or ServiceName is no longer running. The checks are
 * independent, so if several are set, the first one met closes the form. The user can end the wait
 * with Cancel (Prerusit) or Abort (Pokracovat).
 */
using System;
using System.Windows.Forms;
using System.ServiceProcess;
using Mivezo.Provis.Knihovny;

namespace Mivezo.ProvisInstalNet
{
    public partial class ZpravaForm : Form
    {
        /// <summary>
        /// Nastavit kontrolu názvu souboru
        /// </summary>
        public string FileName { get; set; }
        /// <summary>
        /// Nastavit kontrlou spuštěného procesu
        /// </summary>
        public int? Pid { get; set; }
        /// <summary>
        /// Nastavit kontrolu spustne služby
        /// </summary>
        public string ServiceName { get; set; }

        /// <summary>
        /// Konstruktor formuláře
        /// </summary>
        public ZpravaForm()
        {
            InitializeComponent();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // The timer is started only here, so no checks run before the dialog appears.
            timer1.Start();
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            if (FileName != null) if (!Misc.FileIsBusy(FileName)) DialogResult = DialogResult.OK;
            if (Pid != null) if (!Misc.ProcessExists((int)Pid)) DialogResult = DialogResult.OK;
            // A new controller is created and disposed on every tick so that a fresh Status is
            // read each time.
            if (ServiceName != null)
                using (ServiceController sc = new ServiceController(ServiceName))
                    if (sc.Status != ServiceControllerStatus.Running) DialogResult = DialogResult.OK;
        }

        private void Prerusit_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void Pokracovat_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Abort;
        }
    }
}
