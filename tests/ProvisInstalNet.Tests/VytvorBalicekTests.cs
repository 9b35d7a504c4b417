/*
 * Builds the package from Pomoc's script the way the program does for "X.pvi /Z", then checks the
 * zip's entries and the ApInfo.xml row inside. The second test checks that a command missing its
 * argument fails with the script line number.
 */
using System;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using Mivezo.ProvisInstalNet;
using Mivezo.ProvisInstalNet.VytvorBal;
using Mivezo.ProvisInstalNet.VytvorInstalaci;
using Xunit;

namespace ProvisInstalNet.Tests
{
    public class VytvorBalicekTests
    {
        [Fact]
        public void PviVytvoriZipSApInfo()
        {
            string dir = Pomoc.NovyAdresar();
            string pvi = Pomoc.PviSkript(dir);

            // Jako Program pro "X.pvi /Z": okno spustí akci a po jejím konci se zavře
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.ThrowException);
            Application.Run(new VytvorInstalForm(new VytvorBalicek(pvi), true));

            string zip = Path.Combine(dir, "bal", "S100.ZIP");
            using (ZipArchive z = ZipFile.OpenRead(zip))
            {
                // Entries are sorted ordinally so the check does not depend on archive order;
                // data/b.txt has no entry though the FILE pattern matches it.
                Assert.Equal(new[] { "ApInfo.xml", "Bin/a.txt", "Bin/placeholder" }, z.Entries.Select(e => e.FullName).OrderBy(n => n, StringComparer.Ordinal));
                using (StreamReader r = new StreamReader(z.GetEntry("Bin/placeholder").Open()))
                    Assert.Equal("*", r.ReadToEnd());
                DataTable t = VytvorBalicek.VytvorXml();
                t.ReadXml(z.GetEntry("ApInfo.xml").Open());
                DataRow row = t.Rows[0];
                Assert.Equal("S", row["Aplikace"]);
                Assert.Equal("Stravné NET", row["Nazev"]);
                Assert.Equal("Oprava ", row["Nazev2"]);
                Assert.Equal("1.00", row["Verze"]);
                Assert.Equal("S100.ZIP", row["Soubor"]);
                Assert.Equal(3L, row["VelSkut"]);
                Assert.Equal(1, row["PoziceApl"]);
                Assert.Equal(10, row["VerzeApl"]);
                Assert.Equal("A 3 5", row["Zavislosti"]);
            }
        }

        [Fact]
        public void PrikazBezArgumentuHlasiRadek()
        {
            string dir = Pomoc.NovyAdresar();
            string pvi = Pomoc.Skript(dir, "X.pvi", "APLIKACE S", "", "NAZEV ; bez názvu");
            Exception ex = Assert.Throws<Exception>(() => new VytvorBalicek(pvi).DoIt(new Vystup()));
            Assert.Equal("Chyba na řádku 3: Příkaz Nazev vyžaduje alespoň jeden argument", ex.Message);
        }
    }
}
