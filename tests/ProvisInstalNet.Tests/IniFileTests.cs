/*
 * Checks IniFile.Nacti: section and key names match regardless of case and surrounding spaces,
 * values come back trimmed, and a missing key yields the given default.
 */
using System.IO;
using Mivezo.Provis.Knihovny;
using Xunit;

namespace ProvisInstalNet.Tests
{
    public class IniFileTests
    {
        [Fact]
        public void NactiCteUrlAVychoziHodnotu()
        {
            string ini = Path.Combine(Pomoc.NovyAdresar(), "url.ini");
            File.WriteAllText(ini, "[Jine]\r\nUrl=http://jine/\r\n [instal] \r\n url = http://127.0.0.1:8000/CZ/ \r\n");
            IniFile f = new IniFile(ini);
            Assert.Equal("http://127.0.0.1:8000/CZ/", f.Nacti("Instal", "Url", null));
            Assert.Equal("vychozi", f.Nacti("Instal", "Chybi", "vychozi"));
        }
    }
}
