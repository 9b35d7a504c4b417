using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Security.Cryptography;

namespace Mivezo.ProvisInstalNet.VytvorHelpy
{
    /// <summary>
    /// Struktura pro uchování pořadí .htm souborů v úloze na tvorbu nápovědy CHM.
    /// </summary>
    public class HtmlFile
    {
        /// <summary>
        /// Jméno htm souboru.
        /// </summary>
        public string FileName;
        /// <summary>
        /// Relativní jméno htm souboru.
        /// </summary>
        public string Relativni;
        /// <summary>
        /// Název htm souboru.
        /// </summary>
        public string Title;
        /// <summary>
        /// Konstruktor struktury.
        /// </summary>
        /// <param name="fileName">Jméno htm souboru.</param>
        /// <param name="len">Délka relativního názvu.</param>
        public HtmlFile(string fileName, int len)
        {
            FileName = fileName;
            // len is the folder length plus one for the separator. For example, "C:\h\a\b.htm"
            // with folder "C:\h" yields "a\b.htm".
            Relativni = FileName.Substring(len);
            // The file name is used as the title when no <TITLE> element is found.
            Title = System.IO.Path.GetFileNameWithoutExtension(FileName);
            string s = System.IO.File.ReadAllText(fileName);
            string up = s.ToUpper();
            // Tags are searched in an upper-case copy so that any letter case matches.
            int k1 = up.IndexOf("<TITLE>");
            int k2 = up.IndexOf("</TITLE>");
            if (k1 > 0 && k2 > k1)
            {
                // The value 7 is the length of "<TITLE>", so only the text between the tags is
                // taken.
                Title = s.Substring(k1 + 7, k2 - k1 - 7);
            }
        }
    }
    /// <summary>
    /// Vytvoří kompletní nápovědu ve formátu chm.
    /// </summary>
    public class VytvorHelp : IAkce
    {
        private string Adresar;
        private string ProjectName;
        /// <summary>
        /// Obsahuje postupně všechny nalezené htm soubory. 
        /// </summary>
        private List<HtmlFile> HtmlSoubory;
        private IOutput Output;
        private string Hhcexe;

        /// <summary>
        /// Konstruktor vyžadující z vnějšku jediný parametr.
        /// </summary>
        /// <param name="adresar">Kompletní cesta do adresáře pro tvorbu instalace.</param>
        public VytvorHelp(string adresar)
        {
            Adresar = adresar;
            HtmlSoubory = new List<HtmlFile>();
        }

        /// <summary>
        /// Zajišťuje vlastní tvorbu CHM.
        /// </summary>
        /// <param name="output">Objekt pro ukládání protokolu.</param>
        public void DoIt(IOutput output)
        {
            Output = output;
            // The x86 install location is tried first, then the plain Program Files folder. If
            // neither exists, the build stops with an exception.
            Hhcexe = @"C:\Program Files (x86)\HTML Help Workshop\hhc.exe";
            if (!File.Exists(Hhcexe))
                Hhcexe = @"C:\Program Files\HTML Help Workshop\hhc.exe";
            if (!File.Exists(Hhcexe))
                throw new Exception("Nebyl nalezen Html Help Workshop (hhc.exe)");

            // The help project is named after the last folder segment. The CHM file is written one
            // level above the folder (see VytvorHhp).
            ProjectName = Path.GetFileName(Adresar);
            // Clearing the list keeps a repeated DoIt from listing every page twice.
            HtmlSoubory.Clear();
            ZpracujAdresar(Adresar);
            VytvorHhp();
            VytvorHhc();
            Kompiluj();
        }

        /// <summary>
        /// Prochází vnitřek zadaného adresáře a všechny htm soubory ukládá v pevném pořadí
        /// do struktury HtmlSoubory.
        /// </summary>
        /// <param name="cesta">Relativní nebo plná cesta k prohledávanému objektu.</param>
        private void ZpracujAdresar(string cesta)
        {
            // Získat soubory a zpracovat je
            string[] files = Directory.GetFiles(cesta);
            // Files are taken before subfolders, recursing depth first. This order becomes the
            // order of both the [FILES] list and the table of contents.
            for (int i = 0; i < files.Length; i++)
            {
                string soubor = files[i];
                if (File.Exists(soubor))
                {
                    ZpracujSoubor(soubor);
                }
            }

            // Získat podadresáře a zpracovat je
            string[] dirs = Directory.GetDirectories(cesta);
            foreach (string dir in dirs)
            {
                if (Directory.Exists(dir))
                {
                    ZpracujAdresar(dir);
                }
            }
        }

        private void ZpracujSoubor(string soubor)
        {
            string ext = Path.GetExtension(soubor).ToUpper();
            if (ext != ".HTM" && ext != ".HTML") return;
            string name = Path.GetFileNameWithoutExtension(soubor).ToUpper();
            // _SKEL pages are never included in the help.
            if (name == "_SKEL") return;
            HtmlFile hf = new HtmlFile(soubor, Adresar.Length + 1);
            HtmlSoubory.Add(hf);
            Output.Print("{0}", hf.Relativni);
        }

        /// <summary>
        /// Vytvoří soubor projektu pro HTML Help Workshop.
        /// </summary>
        public void VytvorHhp()
        {
            Output.Print("HHP: ");
            string path = Path.Combine(Adresar, "Project.hhp");
            Output.Print("{0}", path);
            // Code page 1250 is used so that the Czech text in the project reaches the Help
            // Workshop in that encoding.
            using (TextWriter w = new StreamWriter(path, false, Encoding.GetEncoding(1250)))
            {
                w.Write(string.Format (
"[OPTIONS]\r\n" +
"Auto Index=Yes\r\n" +
"Compatibility=1.1 or later\r\n" +
"Compiled file={0}\r\n" +
"Contents file={1}\r\n" +
"Default topic={2}\r\n" +
"Display compile progress=No\r\n" +
"Error log file=_log.log\r\n" +
"Full-text search=Yes\r\n" +
"Language=0x405 Čeština\r\n" +
"Title=Nápověda k programu ProMIVEZO\r\n" +
"\r\n" +
"[FILES]\r\n",
                       "..\\" + ProjectName + ".chm",
                       "Contents.hhc",
                       "Index.htm"
                       , "Index.hhk"
                       ));

                foreach (HtmlFile hf in HtmlSoubory)
                {
                    // Full paths are written, so the project does not depend on the working
                    // directory of hhc.exe.
                    w.WriteLine(hf.FileName);
                }

                w.Write("\r\n[INFOTYPES]\r\n\r\n");
            }
            Output.Print("   hotovo\r\n");
        }

        //Vytvoří obsah CHM
        //Metoda vytvoří soubor s obsahem CHM Contents.hhc v adresáři nápovědy.
        public void VytvorHhc()
        {
            Output.Print("HHC: ");
            string path = Path.Combine(Adresar, "Contents.hhc");
            Output.Print(path);
            using (TextWriter w = new StreamWriter(path, false, Encoding.GetEncoding(1250)))
            {
                w.Write(
"<!DOCTYPE HTML PUBLIC \"-//IETF//DTD HTML//EN\">\r\n" +
"<HTML>\r\n" +
"<HEAD>\r\n" +
"<meta name=\"GENERATOR\" content=\"ProHelp (C) Sample Works\">\r\n" +
"</HEAD><BODY>\r\n" +
"<OBJECT type=\"text/site properties\">\r\n" +
"    <param name=\"ImageType\" value=\"Folder\">\r\n" +
"</OBJECT>\r\n" +
"<UL>\r\n");
                foreach (HtmlFile hf in HtmlSoubory)
                {
                    // Each page is added as a flat entry at one level, with its title as the name
                    // and its relative path as the target.
                    w.WriteLine(string.Format (
"    <LI><OBJECT type=\"text/sitemap\">\r\n" +
"    <param name=\"Name\" value=\"{0}\">\r\n" +
"    <param name=\"Local\" value=\"{1}\">\r\n" +
"    </OBJECT>\r\n", hf.Title, hf.Relativni));
                }
                w.Write(
"</UL>\r\n" +
"</BODY></HTML>\r\n");
            }
            Output.Print("   hotovo");
        }

        /// <summary>
        /// Volá konvertor HTML do CHM (hhc.exe).
        /// </summary>
        public void Kompiluj()
        {
            string path = Path.Combine(Adresar, "Project.hhp");
            // Configure the process using the StartInfo properties.
            ProcessStartInfo psi = new ProcessStartInfo(Hhcexe, path);
            psi.UseShellExecute = false;
            psi.CreateNoWindow = true;
            // Output is redirected so that the compiler log goes into the protocol instead of a
            // console window.
            psi.RedirectStandardOutput = true;
            using (Process p = new Process())
            {
                p.StartInfo = psi;
                p.Start();
                // Standard output is read to the end before WaitForExit. Otherwise a full output
                // buffer could block the child process while this process waits for it forever.
                string s = p.StandardOutput.ReadToEnd();
                Output.Print(s);
                p.WaitForExit();
                // The code treats exit code 1 as success.
                Output.Print(string.Format(
                    "\r\nNávratový kód kompilace = {0} {1}\r\n", p.ExitCode,
                    p.ExitCode == 1 ? " (v pořádku)": ""));
                // Only exit code 0 is treated as a failed compilation.
                if (p.ExitCode == 0)
                    throw new Exception("Kompilace skončila s chybou");
            }
        }
    }
}
