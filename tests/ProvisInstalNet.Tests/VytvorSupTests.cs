/*
 * xUnit tests that write .sup scripts into a fresh directory with the Pomoc helpers, run them
 * through VytvorSup.DoIt, and check the files, output text and exceptions that result. Sup builds
 * the shared release script, which most tests reuse. The two upload tests first run that script in
 * full so that out holds S100.ZIP before their own upload script runs.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Mivezo.ProvisInstalNet.VytvorInstalaci;
using Xunit;

namespace ProvisInstalNet.Tests
{
    public class VytvorSupTests
    {
        /// <summary>
        /// Prepares the package input and a stale out/stary.txt file, so a test can tell whether
        /// the RmRf step ran. Returns the path of the script that Pomoc.Skript writes.
        /// </summary>
        static string Sup(string dir)
        {
            Pomoc.PviSkript(dir);
            Directory.CreateDirectory(Path.Combine(dir, "out"));
            File.WriteAllText(Path.Combine(dir, "out", "stary.txt"), "x");
            return Pomoc.Skript(dir, "Ukazka.sup",
                "; skript vydání",
                "RmRf out",
                "VytvorBalicek bal/S.pvi ; balíček",
                "Copy \"$(BASEDIR)/bal/*.ZIP\" \"$(BASEDIR)/out\"",
                "VytvorInstalXml \"$(BASEDIR)/out/Instal.xml\"",
                "ZapisText \"a;;b\" meziverze.txt");
        }

        [Fact]
        public void SupVytvoriBalicekAKatalog()
        {
            string dir = Pomoc.NovyAdresar();
            Vystup v = new Vystup();
            // The last constructor argument is false here, so every step runs;
            // MeziverzeProvedeJenZapisText passes true instead.
            new VytvorSup(Sup(dir), false, null, null, false, false).DoIt(v);

            Assert.False(File.Exists(Path.Combine(dir, "out", "stary.txt")));
            Assert.True(File.Exists(Path.Combine(dir, "out", "S100.ZIP")));
            Assert.Contains("S100.ZIP", File.ReadAllText(Path.Combine(dir, "out", "Instal.xml")));
            // In a full run the test expects ZapisText to leave no meziverze.txt.
            Assert.False(File.Exists(Path.Combine(dir, "meziverze.txt")));
        }

        [Fact]
        public void MeziverzeProvedeJenZapisText()
        {
            string dir = Pomoc.NovyAdresar();
            new VytvorSup(Sup(dir), false, null, null, false, true).DoIt(new Vystup());

            // The script line holds "a;;b", and the test expects the doubled semicolon to be
            // written as a single one.
            Assert.Equal("a;b", File.ReadAllText(Path.Combine(dir, "meziverze.txt")));
            Assert.True(File.Exists(Path.Combine(dir, "out", "stary.txt")));
            // The stale file survives and no package appears, which shows that RmRf and
            // VytvorBalicek were skipped.
            Assert.False(File.Exists(Path.Combine(dir, "bal", "S100.ZIP")));
        }

        [Fact]
        public void NeznamaPromennaJeChyba()
        {
            string dir = Pomoc.NovyAdresar();
            string sup = Pomoc.Skript(dir, "X.sup", "Copy \"$(NEZNAMA)/a\" b");
            // An unknown $(...) name must raise a plain Exception with exactly this message.
            Exception ex = Assert.Throws<Exception>(() => new VytvorSup(sup, false, null, null, false, false).DoIt(new Vystup()));
            Assert.Equal("Neznámá proměnná 'NEZNAMA'", ex.Message);
        }

        [Fact]
        public void UploadVerzeRozbaliBalicekBezFtp()
        {
            string dir = Pomoc.NovyAdresar();
            new VytvorSup(Sup(dir), false, null, null, false, false).DoIt(new Vystup());
            string verze = Path.Combine(dir, "verze");
            string sup = Pomoc.Skript(dir, "Upload.sup",
                "Target \"" + Path.Combine(dir, "out") + "\"",
                "UploadVerze S100 \"" + verze + "\"",
                "Upload \"$(TARGET)/*.ZIP\"");

            Vystup v = new Vystup();
            // The script has no UploadFtp line; the test expects a message that instal.xml cannot
            // be downloaded, while UploadVerze still unpacks S100 into verze/Bin without the
            // placeholder file.
            new VytvorSup(sup, true, "u", "p", false, false).DoIt(v);

            Assert.Contains("Nelze stáhnout instal.xml", v.Text);
            Assert.Equal("aaa", File.ReadAllText(Path.Combine(verze, "Bin", "a.txt")));
            Assert.False(File.Exists(Path.Combine(verze, "Bin", "placeholder")));
        }

        [Fact]
        public void NeuspesnyFtpUploadJeChyba()
        {
            string dir = Pomoc.NovyAdresar();
            new VytvorSup(Sup(dir), false, null, null, false, false).DoIt(new Vystup());
            // Na portu neposlouchá žádný FTP server
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            // Port 0 lets the OS pick a free port, and stopping the listener at once leaves
            // nothing accepting connections there.
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            string sup = Pomoc.Skript(dir, "Upload.sup",
                "UploadFtp ftp://127.0.0.1:" + port + "/upload/",
                "Target \"" + Path.Combine(dir, "out") + "\"",
                "Upload \"$(TARGET)/*.ZIP\"");

            // ThrowsAny also accepts types derived from WebException.
            Assert.ThrowsAny<WebException>(() => new VytvorSup(sup, true, "u", "p", false, false).DoIt(new Vystup()));
        }
    }
}
