/*
 * Drives the MainFrame wizard as a user would, clicking Next and pumping messages between steps.
 * One test walks from the selection page through the licence to the configuration page using an
 * Instal.xml written next to the program. Another points url.ini at a closed port and answers
 * every retry question No, and a third checks that the help text names every switch. Files written
 * next to the program are deleted in finally blocks.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Mivezo.Provis.Knihovny;
using Mivezo.ProvisInstalNet;
using Mivezo.ProvisInstalNet.VytvorBal;
using Xunit;

namespace ProvisInstalNet.Tests
{
    public class PruvodceTests
    {
        static void Dalsi(Form f)
        {
            ((Button)f.Controls.Find("Next", false).Single()).PerformClick();
            // Messages are pumped so the page change is finished before the test reads Visible.
            Application.DoEvents();
        }

        [Fact]
        public void KonfiguraceVypiseBalickyAOdmitneNeplatneCislo()
        {
            // Instal.xml vedle programu: aplikace S verze 10 na pozici 1 a verze 11 na téže pozici
            DataTable t = VytvorBalicek.VytvorXml();
            // Both rows share position 1 and differ in versions 10 and 11; with application number
            // SA1-ZZZZ only the 5.10a row is listed below.
            t.Rows.Add("S", "Stravné", "", "5.10", "a", "S510.ZIP", 10L, 1000L, new DateTime(2024, 3, 5), "", 1, 10, "md5", "", DateTime.Now);
            t.Rows.Add("S", "Stravné", "", "5.11", "", "S511.ZIP", 10L, 1000L, new DateTime(2024, 3, 6), "", 1, 11, "md5", "", DateTime.Now);
            string xml = Misc.AddArgv0Path(Cfg.InstalXml);
            t.WriteXml(xml);
            // Program.Dir points at an empty temporary folder during the test and is reset to null
            // afterwards.
            Program.Dir = Pomoc.NovyAdresar();
            try
            {
                using (MainFrame mf = new MainFrame(false))
                {
                    mf.Show();
                    Assert.True(mf.vyber1.Visible);
                    Dalsi(mf);
                    Assert.True(mf.licence1.Visible);
                    Assert.False(string.IsNullOrEmpty(mf.licence1.TextLicence.Text));
                    Assert.Equal("mailto:info@vendor.example", ((LinkLabel)mf.licence1.Controls.Find("Mail", false).Single()).Links[0].LinkData);
                    mf.licence1.Souhlas.Checked = true;
                    Dalsi(mf);
                    Konfigurace k = mf.konfigurace1;
                    Assert.True(k.Visible);
                    Assert.Equal("", k.KInstalaci.Text);

                    k.SerCislo.Text = "123";
                    k.AplCislo.Text = "SA1-ZZZZ";
                    // The list fills as soon as both numbers are typed, before Next is pressed.
                    Assert.Equal("Stravné: 5.10a (5.3.2024)\r\n", k.KInstalaci.Text);

                    Dalsi(mf);
                    // Next still rejects the number with an error on AplCislo and stays on the
                    // configuration page, though the list above was filled.
                    Assert.Equal("Chybně zadané aplikační číslo", k.Error.GetError(k.AplCislo));
                    Assert.True(k.Visible);
                }
            }
            finally
            {
                Program.Dir = null;
                File.Delete(xml);
            }
        }

        [Fact]
        public void OdmitnutiOpakovaniStazeniNechaPruvodceNaVyberu()
        {
            // url.ini vedle programu ukazuje na port, kde nikdo neposlouchá
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            // Binding port 0 takes a free port from the system; stopping the listener right away
            // leaves nobody listening there.
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            string ini = Misc.AddArgv0Path("url.ini");
            File.WriteAllText(ini, "[Instal]\r\nUrl=http://127.0.0.1:" + port + "/NETCZ/\r\n");
            // Obě otázky na opakování pokusu zodpoví Ne
            Timer t = new Timer { Interval = 100 };
            // A Windows Forms timer ticks on the UI thread, also inside a modal dialog's message
            // loop, so every open modal form is closed with No.
            t.Tick += (s, e) => { foreach (Form f in Application.OpenForms.OfType<Form>().Where(f => f.Modal).ToList()) f.DialogResult = DialogResult.No; };
            t.Start();
            try
            {
                using (MainFrame mf = new MainFrame(true))
                {
                    mf.Show();
                    Dalsi(mf);
                    Assert.True(mf.vyber1.Visible);
                    Assert.False(mf.licence1.Visible);
                }
            }
            finally
            {
                t.Dispose();
                File.Delete(ini);
            }
        }

        [Fact]
        public void NapovedaUvadiVsechnyPrepinace()
        {
            using (HelpForm f = new HelpForm())
            {
                string text = f.Controls.OfType<TextBox>().Single().Text;
                // "/I " and "/RUN " carry a space so that "/INSTANCE=" or "/RUN=" alone cannot
                // satisfy them.
                foreach (string p in new[] { ".pvi", ".sup", "Instal.xml", "/Z", "/UPLOAD", "/USER=", "/PASS=", "/MAIL", "/MEZIVERZE", "/NSI=",
                    "/I ", "/BAT", "/DIR=", "/AC=", "/SC=", "/PRO=", "/ZPL=", "/ZST=", "/ZVS=", "/SQL=", "/SMS=", "/SEN=", "/RUN ", "/RUN=",
                    "/KIO=", "/VOL=", "/INSTANCE=", "/PID=", "/LOGFILE=", "/H", "/?" })
                    Assert.Contains(p, text);
            }
        }
    }
}
