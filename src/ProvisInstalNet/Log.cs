/*
 * Collects timestamped log lines, first in an in-memory buffer and, once a file name has been
 * accepted, by appending each line to that file in code page 1250. The static constructor fills
 * the buffer with a header about the program, machine and user. SetFileName then tries to flush
 * that buffer to the file and switches Print to file output only if the flush succeeds. Appends go
 * through PridejNaKonecSouboru, which retries when another process holds the file.
 * TryPridejNaKonecSouboru wraps it, returning failures instead of throwing and showing an error
 * box only for the first failure since the last SetFileName.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Mivezo.Provis.Knihovny;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Security.AccessControl;

namespace Mivezo.ProvisInstalNet
{
    public class Log
    {
        // Zapíšu řádku do souboru nebo do paměti.
        // Datum a čas předřadím před hlášku
        internal static String FileName = null;
        static StringBuilder Sb;
        /// <summary>
        /// Set after the first write failure so the error box appears only once; SetFileName clears
        /// it again.
        /// </summary>
        public static bool NelzeSoubor = false;
        static Log()
        {
            // Sb is created before the Print calls below, which go to the buffer because FileName
            // is still null at this point.
            Sb = new StringBuilder();
            var pi = new ProvisInstalNet();
            Sb.Append("----------------------------------------------------------------------------\r\n");
            Print("Verze:    {0}", pi.VerzeText);
            Print("Exe:      {0}", Misc.GetArgv0());
            Print("Param:    {0}", Program.Args);
            Print("Stanice:  {0}",   Environment.MachineName);
            Print("Uživatel: {0}",   Environment.UserName);
            Print("Je admin: {0}",   Misc.IsAdministrator());
            Print("Doména:   {0}",   Environment.UserDomainName);
            Print("Adr.:     {0}",   Directory.GetCurrentDirectory());
            Print("SVN:      {0} {1}", pi.SvnBranch, pi.SvnRevision);
            Print("Windows:  {0}",   Misc.OsVersionName());
        }

        public static void Print(string format, params object[] args)
        {
            string msg = "";
            // Prefix is day.month.year hours:minutes:seconds followed by a colon and a space.
            msg += DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss: ");
            msg += String.Format(format, args);
            msg += "\r\n";

            if (FileName == null)
            {
                if (Sb == null)
                    Sb = new StringBuilder();
                Sb.AppendFormat("{0}", msg);
            }
            else
            {
                // Write failures are not thrown here; TryPridejNaKonecSouboru reports them and
                // returns the exception.
                TryPridejNaKonecSouboru(FileName, Encoding.GetEncoding(1250), "{0}", msg);
            }
        }
        // Nastaví jméno souboru
        public static void SetFileName(string fileName)
        {
            NelzeSoubor = false;
            // Cleared first so that any Print issued while the flush fails, such as the error
            // report, goes to the buffer instead of back into the file being tried.
            FileName = null;
            // If the buffered text cannot be written, FileName stays null and logging continues in
            // memory.
            if (TryPridejNaKonecSouboru(fileName, Encoding.GetEncoding(1250), "{0}", Sb.ToString()) != null)
                return;
            FileName = fileName;
            // The buffer is emptied only after its content has reached the file.
            Sb.Clear();
        }

        // Přidá na konec souboru dodaný text
        // Pokud jiný proces soubor otevřel k zápisu a nezavřel (exclusive),
        // pokusíme se otevřít několikrát, s rostoucí prodlevou
        public static void PridejNaKonecSouboru(string soubor, Encoding encoding, string format, params object[] args)
        {
            var msg = String.Format(format, args);

            const int pokusu = 4;
            // Loop runs with pokus = 1, 2, 3, so there are at most three attempts.
            for (int pokus = 1; pokus < pokusu; pokus++)
            {
                try
                {
                    // FileShare.Write lets other processes append to the same file at the same
                    // time; the Seek is needed because OpenOrCreate starts at position 0.
                    using (var f = new FileStream(soubor,
                        FileMode.OpenOrCreate, FileSystemRights.AppendData, FileShare.Write, msg.Length + 256, FileOptions.None))
                    {
                        f.Seek(0, SeekOrigin.End);
                        using (var writer = new BinaryWriter(f))
                        {
                            var enc = encoding.GetBytes(msg);
                            writer.Write(enc);
                            writer.Flush();
                        }
                        return;
                    }
                }
                catch (IOException x)
                {
                    // On the third attempt pokus + 1 equals pokusu, so the exception propagates
                    // without waiting.
                    if (pokus + 1 == pokusu) throw;

                    // code 32 - lock violation
                    int code = Marshal.GetHRForException(x);
                    // Keeps the low 16 bits of the HRESULT, which hold the Win32 error code.
                    if ((code & ((1 << 16) - 1)) == 32)
                    {
                        // Waits 200 ms after the first failed attempt and 400 ms after the second.
                        Thread.Sleep(100 * (1<<pokus));
                        continue;
                    }

                    throw;
                }
            }
        }

        // Zapíše na konec souboru (bezpečně) a v případě chyby nevyvolá výjimku,
        // jen ji vrátí
        public static Exception TryPridejNaKonecSouboru(string soubor, Encoding encoding, string format, params object[] args)
        {
            try
            {
                PridejNaKonecSouboru(soubor, encoding, format, args);
                return null;
            }
            catch (Exception x)
            {
                // Poprvé vyhodí chybovou hlášku, potom už ne
                if (!NelzeSoubor)
                {
                    // Set before Print because, when Print itself writes to the failing file, the
                    // nested failure then skips this block and shows no second box.
                    NelzeSoubor = true;
                    var msg = String.Format("Chyba při ukládání do souboru\r\n{0}", soubor);
                    if (x != null)
                    {
                        msg += "\r\n\r\nPodrobnosti o chybě: " + x.Message + " (" + x.GetType().Name + ")";
                    }
                    Print("CHYBA {0}", msg);

                    MessageBox.Show(msg,
                        "Instalátor ProVISu",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                // Callers test the result for null to know whether the text was written.
                return x;
            }
        }
    }
}
