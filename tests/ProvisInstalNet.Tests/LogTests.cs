/*
 * Two PridejNaKonecSouboru calls on a new file in code page 1250 must leave both formatted texts
 * one after the other, so later calls append rather than overwrite.
 */
using System.IO;
using System.Text;
using Mivezo.ProvisInstalNet;
using Xunit;

namespace ProvisInstalNet.Tests
{
    public class LogTests
    {
        [Fact]
        public void PridejNaKonecSouboruPripojiTextyZaSebe()
        {
            string soubor = Path.Combine(Pomoc.NovyAdresar(), "instal.log");
            Log.PridejNaKonecSouboru(soubor, Encoding.GetEncoding(1250), "{0}\r\n", "první řádek");
            Log.PridejNaKonecSouboru(soubor, Encoding.GetEncoding(1250), "{0}\r\n", "druhý");
            Assert.Equal("první řádek\r\ndruhý\r\n", File.ReadAllText(soubor, Encoding.GetEncoding(1250)));
        }
    }
}
