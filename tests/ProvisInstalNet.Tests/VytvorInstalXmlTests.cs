/*
 * Builds package S with Pomoc, runs VytvorInstalXml on its folder and reads the result back
 * through the table layouts from VytvorXml and VytvorExtra. The tests check the package row, the
 * extra files SETUP.EXE and CA.PEM with their sizes and MD5 sums, and the stylesheet written
 * beside the catalogue. They also check a file name with no folder part, and that a stored MD5 is
 * reused while a file's write time is unchanged.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Mivezo.Provis.Knihovny;
using Mivezo.ProvisInstalNet.VytvorBal;
using Mivezo.ProvisInstalNet.VytvorInstalaci;
using Xunit;

namespace ProvisInstalNet.Tests
{
    public class VytvorInstalXmlTests
    {
        /// <summary>
        /// ReadXml fills the given table's columns, so the same file can be read as the package
        /// table or as the extra-file table.
        /// </summary>
        static DataTable Nacti(DataTable t, string xml)
        {
            t.ReadXml(xml);
            return t;
        }

        [Fact]
        public void KatalogObsahujeBalickyAExtraSoubory()
        {
            string dir = Pomoc.NovyAdresar();
            string zip = Pomoc.VytvorBalicek(dir);
            string bal = Path.GetDirectoryName(zip);
            File.WriteAllText(Path.Combine(bal, "SETUP.EXE"), "setup");
            File.WriteAllText(Path.Combine(bal, "CA.PEM"), "pem");
            string xml = Path.Combine(bal, "Instal.xml");

            new VytvorInstalXml(xml).DoIt(new Vystup());

            DataRow apl = Nacti(VytvorBalicek.VytvorXml(), xml).Rows.Cast<DataRow>().Single();
            Assert.Equal("S100.ZIP", apl["Soubor"]);
            // Here Nazev2 is "Oprava" without the trailing space that ApInfo.xml keeps inside the
            // zip.
            Assert.Equal("Oprava", apl["Nazev2"]);
            Assert.Equal(new FileInfo(zip).Length, apl["Velikost"]);
            Assert.Equal(Misc.MD5SumFile(zip), apl["Md5Sum"]);
            DataTable extra = Nacti(VytvorBalicek.VytvorExtra(), xml);
            // SETUP.EXE comes before CA.PEM, and CA.PEM's size is 3, the bytes of "pem".
            Assert.Equal(new[] { "SETUP.EXE", "CA.PEM" }, extra.Rows.Cast<DataRow>().Select(r => (string)r["Soubor"]));
            Assert.Equal(3L, extra.Rows[1]["Velikost"]);
            Assert.Equal(Misc.MD5SumFile(Path.Combine(bal, "CA.PEM")), extra.Rows[1]["Md5Sum"]);
            Assert.Contains("SeznApl", File.ReadAllText(Path.ChangeExtension(xml, ".css")));
            Assert.Contains("href=\"instal.css\"", File.ReadAllText(xml));
        }

        [Fact]
        public void KatalogBezSlozkyVAktualnimAdresari()
        {
            string bal = Path.GetDirectoryName(Pomoc.VytvorBalicek(Pomoc.NovyAdresar()));
            string cwd = Environment.CurrentDirectory;
            Environment.CurrentDirectory = bal;
            try
            {
                // A bare file name with no folder writes the catalogue into the current folder.
                new VytvorInstalXml("Instal.xml").DoIt(new Vystup());
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
            }
            Assert.Equal("S100.ZIP", Nacti(VytvorBalicek.VytvorXml(), Path.Combine(bal, "Instal.xml")).Rows[0]["Soubor"]);
        }

        [Fact]
        public void NezmenenySouborSeZnovuNepocita()
        {
            string dir = Pomoc.NovyAdresar();
            string zip = Pomoc.VytvorBalicek(dir);
            string bal = Path.GetDirectoryName(zip);
            string exe = Path.Combine(bal, "SETUP.EXE");
            File.WriteAllText(exe, "setup");
            string xml = Path.Combine(bal, "Instal.xml");
            new VytvorInstalXml(xml).DoIt(new Vystup());

            // Uložené MD5 se převezme, dokud se nezmění čas zápisu souboru
            File.WriteAllText(xml, File.ReadAllText(xml).Replace(Misc.MD5SumFile(zip), "ulozeno").Replace(Misc.MD5SumFile(exe), "ulozeno"));
            File.SetLastWriteTime(exe, DateTime.Now.AddMinutes(1));
            new VytvorInstalXml(xml).DoIt(new Vystup());

            Assert.Equal("ulozeno", Nacti(VytvorBalicek.VytvorXml(), xml).Rows[0]["Md5Sum"]);
            Assert.Equal(Misc.MD5SumFile(exe), Nacti(VytvorBalicek.VytvorExtra(), xml).Rows[0]["Md5Sum"]);
        }
    }
}
