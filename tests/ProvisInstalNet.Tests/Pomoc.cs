/*
 * Shared test helpers. Vystup collects an action's printed lines in memory, NovyAdresar gives each
 * test its own temporary folder, and Skript writes a script in code page 1250. PviSkript and
 * VytvorBalicek prepare the package S that other test classes build on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Mivezo.ProvisInstalNet;
using Mivezo.ProvisInstalNet.VytvorBal;

namespace ProvisInstalNet.Tests
{
    /// <summary>
    /// Výstup akce do seznamu řádků
    /// </summary>
    class Vystup : IOutput
    {
        public List<string> Radky = new List<string>();
        public string Text => string.Join("\n", Radky);
        /// <summary>
        /// Every line goes through string.Format, so a text with braces and no arguments must have
        /// them doubled.
        /// </summary>
        public void Print(string format, params object[] obj) => Radky.Add(string.Format(format, obj));
        public int ProgressPercent { get; set; }
        /// <summary>
        /// Byte progress is ignored, and ProgressPercent only keeps the last value set.
        /// </summary>
        public void ProgressBytes(long bytesSent, long totalBytesToSend) { }
    }

    static class Pomoc
    {
        public static string NovyAdresar()
        {
            // A new GUID makes the folder unique; the folder is left in place after the test.
            string dir = Path.Combine(Path.GetTempPath(), "pint-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Zapíše skript v kódování 1250, jak ho čtou VytvorBalicek a VytvorSup
        /// </summary>
        public static string Skript(string dir, string name, params string[] radky)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllLines(path, radky, Encoding.GetEncoding(1250));
            return path;
        }

        /// <summary>
        /// Skript balíčku S s daty v dir/bal; vytvoří bal/S100.ZIP
        /// </summary>
        public static string PviSkript(string dir)
        {
            string bal = Path.Combine(dir, "bal");
            Directory.CreateDirectory(Path.Combine(bal, "data"));
            // The copied program is the assembly holding Registrace; VytvorBalicekTests expects
            // version 1.00 and the name S100.ZIP from this script.
            File.Copy(typeof(Registrace).Assembly.Location, Path.Combine(bal, "prog.exe"));
            File.WriteAllText(Path.Combine(bal, "data", "a.txt"), "aaa");
            File.WriteAllText(Path.Combine(bal, "data", "b.txt"), "bbb");
            return Skript(bal, "S.pvi",
                "; balíček stravného",
                "APLIKACE S",
                "VERZEZ prog.exe",
                "OUTPATH *.ZIP",
                "SETOUTPATH $INSTDIR\\Bin",
                "FILE /X BIN/B.TXT data/*.txt",
                "NAZEV \"Stravné NET\"",
                "NAZEV2 \"Oprava `\"",
                "POZICEAPL 1",
                "VERZEAPL 10",
                "ZAVISLOST A 3 5",
                "PLACEHOLDER");
        }

        public static string VytvorBalicek(string dir)
        {
            new VytvorBalicek(PviSkript(dir)).DoIt(new Vystup());
            return Path.Combine(dir, "bal", "S100.ZIP");
        }
    }
}
