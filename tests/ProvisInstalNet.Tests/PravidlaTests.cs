/*
 * Checks single rules in isolation. Registrace.KontrolaAplikacniho rejects malformed application
 * numbers, and SqlAplTst.TestAplOmez reads restrictions from a number. Zavislost parses, formats
 * and checks version bounds, ZFileDlg.Open leaves an empty path as it is, and AppInfo.Load on its
 * own assembly leaves VerzeText empty.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Mivezo.Provis.Formulare;
using Mivezo.ProvisInstalNet;
using Mivezo.ProvisInstalNet.Knihovny;
using Xunit;

namespace ProvisInstalNet.Tests
{
    public class PravidlaTests
    {
        [Theory]
        [InlineData(null)]
        [InlineData("SO1-ABCD")]
        [InlineData("-SA1-ABCD")]
        [InlineData("SA1-ABCD-")]
        [InlineData("SA1--ABCD")]
        [InlineData("SA1")]
        [InlineData("SA1-ABC")]
        [InlineData("1SA-ABCD")]
        [InlineData("SA1-0000")]
        public void RegistraceOdmitneChybneAplikacniCislo(string cislo)
        {
            // Only Aplikacni changes between cases; null and each malformed string must all give
            // false.
            Registrace reg = new Registrace { Aplikacni = cislo, SerCislo = "123" };
            Assert.False(reg.KontrolaAplikacniho());
        }

        [Theory]
        [InlineData('Q', "5.10")]
        [InlineData('P', 300)]
        [InlineData('S', false)]
        [InlineData('N', 300)]
        [InlineData('Z', true)]
        [InlineData('H', true)]
        [InlineData('A', false)]
        [InlineData('D', false)]
        [InlineData('J', null)]
        public void SqlAplTstCteBitySkupinyS(char omezeni, object ocekavano)
        {
            // Skupina S: pozice 1 'A' = 10, pozice 2 '1' = 00001, pozice 3 'K' = 10100, pozice 4 '7' = 00111
            Registrace reg = new Registrace { Aplikacni = "SA1K7-ZZZZ", SerCislo = "123" };
            string text;
            // Assert.Equal on object compares boxed values, so the result must match in both value
            // and type: 300 as int, not long. The out text is not checked.
            Assert.Equal(ocekavano, new SqlAplTst().TestAplOmez(reg, omezeni, out text));
        }

        [Fact]
        public void ZavislostParsujeFormatujeAKontrolujeMeze()
        {
            Zavislost z = new Zavislost();
            z.Parse(new List<string> { "a", "3", "5" });
            // The letter is upper-cased on output and both bounds are inclusive: 3 and 5 pass, 2
            // and 6 fail.
            Assert.Equal("A 3 5", z.Format());
            Assert.False(z.Splnena(2));
            Assert.True(z.Splnena(3));
            Assert.True(z.Splnena(5));
            Assert.False(z.Splnena(6));

            // Parsing again replaces the earlier values; with only a lower bound there is no upper
            // limit, so 1000 passes.
            z.Parse(new[] { "B", "4" });
            Assert.Equal("B 4", z.Format());
            Assert.True(z.Splnena(1000));
        }

        [Fact]
        public void OpenFileDialogSPrazdnouCestouZustaneVychozi()
        {
            using (OpenFileDialog dlg = ZFileDlg.Open("Skripty|*.pvi", ""))
                Assert.Equal("", dlg.FileName);
        }

        [Fact]
        public void AppInfoLoadVytvoriInstanciVDomene()
        {
            AppInfo ai = new AppInfo();
            ai.Load(typeof(AppInfo).Assembly.Location);
            Assert.Equal("", ai.VerzeText);
        }
    }
}
