/*
 * Builds a local Subversion repository with svnadmin and svn, checks out the Reseni trunk and,
 * inside it, working copies of Stravne and Agenda. NsiForm is then opened with the solution folder
 * as current directory, and the test checks the three lines of its Info control: one per project
 * and a last line for the solution.
 */
using System;
using System.IO;
using System.Linq;
using Mivezo.Provis.Knihovny;
using Mivezo.ProvisInstalNet.VytvorInstalaci;
using Xunit;

namespace ProvisInstalNet.Tests
{
    public class NsiFormTests
    {
        [Fact]
        public void TabulkaVypiseProjektyAReseni()
        {
            // Repozitář s projekty Stravne, Agenda a řešením Reseni; projekty vybrané ve složce řešení
            string dir = Pomoc.NovyAdresar();
            string url = "file://" + dir + "/repo/";
            string reseni = Path.Combine(dir, "Reseni");
            // Each trunk folder is imported empty; svn import copies the tree under the repository
            // URL, giving the .../Name/trunk URLs checked out below.
            foreach (string p in new[] { "Stravne", "Agenda", "Reseni" })
                Directory.CreateDirectory(Path.Combine(dir, "import", p, "trunk"));
            Misc.POpen("svnadmin", $"create \"{dir}/repo\"");
            Misc.POpen("svn", $"import -m import \"{dir}/import\" \"{url}\"");
            Misc.POpen("svn", $"checkout \"{url}Reseni/trunk\" \"{reseni}\"");
            foreach (string p in new[] { "Stravne", "Agenda" })
                Misc.POpen("svn", $"checkout \"{url}{p}/trunk\" \"{Path.Combine(reseni, p)}\"");

            string cwd = Environment.CurrentDirectory;
            // The form is created after this switch; the finally block restores the previous
            // folder so later tests are unaffected.
            Environment.CurrentDirectory = reseni;
            try
            {
                using (NsiForm f = new NsiForm())
                {
                    f.Show();
                    // Jméno a větev jsou druhá a třetí část URL za "file://": "Tmp  pint-…/repo/Agenda/trunk"
                    string[] radky = f.Controls.Find("Info", false).Single().Text
                        .Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                    Assert.Equal(3, radky.Length);
                    Assert.Contains(radky, r => r.EndsWith("/repo/Agenda/trunk"));
                    Assert.Contains(radky, r => r.EndsWith("/repo/Stravne/trunk"));
                    Assert.StartsWith("solution ", radky[2]);
                    Assert.EndsWith("/repo/Reseni/trunk", radky[2]);
                }
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
            }
        }
    }
}
