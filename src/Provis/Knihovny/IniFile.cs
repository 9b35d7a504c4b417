/*
 * Stores and reads string, integer and boolean settings by section and key in one INI file,
 * through the Windows private-profile functions. FileName holds the path and every call uses it.
 * Writes turn numbers and booleans into text. Reads hand the caller's default to the API, so it
 * comes back when the key is missing or when the call throws.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using Mivezo.Provis.Knihovny;

namespace Mivezo.Provis.Knihovny
{
    public class IniFile
    {
        /// <summary>
        /// Path used by every read and write; changing it redirects all later calls.
        /// </summary>
        public string FileName;

        [DllImport("kernel32.dll")]
        private static extern long WritePrivateProfileString(string section,
            string key, string val, string fileName);
        [DllImport("kernel32.dll")]
        private static extern long WritePrivateProfileInt(string section,
            string key, int val, string fileName);
        [DllImport("kernel32.dll")]
        private static extern int GetPrivateProfileString(string section,
                 string key, string def, StringBuilder retVal,
            int size, string fileName);
        [DllImport("kernel32.dll")]
        private static extern int GetPrivateProfileInt(string section,
            string key, int def, string fileName);

        public IniFile()
        {
            // The data directory is created before FileName points inside it, so later writes have
            // a folder to land in.
            string datadir = Misc.AddArgv0Path("data");

            // Vytvoření adresáře data, pokud neexistuje.
            Misc.MkdirP(datadir);

            FileName = Misc.AddArgv0Path(@"data\konfig.ini");
        }

        public IniFile(string fileName)
        {
            FileName = fileName;
        }

        public void Uloz(String section, String key, String value)
        {
            WritePrivateProfileString(section, key, value, FileName);
        }

        public void Uloz(String section, String key, int value)
        {
            WritePrivateProfileString(section, key, string.Format("{0}", value), FileName);
        }

        public void Uloz(String section, String key, bool value)
        {
            // Booleans are stored as 1 or 0 so the bool overload of Nacti can read them back as
            // integers.
            WritePrivateProfileString(section, key, string.Format("{0}", (value ? 1 : 0)), FileName);
        }

        public String Nacti(String section, String key, String defValue)
        {
            try
            {
                // Room for 255 characters including the terminating null, so longer values come
                // back cut short.
                StringBuilder temp = new StringBuilder(255);
                GetPrivateProfileString(section, key, defValue, temp, 255, FileName);
                return temp.ToString();
            }
            catch
            {
                return defValue;
            }
        }

        public int Nacti(String section, String key, int defValue)
        {
            try
            {
                // The API returns defValue itself when the key is absent; the catch only covers
                // the call failing.
                return GetPrivateProfileInt(section, key, defValue, FileName);
            }
            catch
            {
                return defValue;
            }
        }

        public bool Nacti(String section, String key, bool defValue)
        {
            try
            {
                // Any nonzero stored number reads as true, for example 2; a missing key turns
                // defValue into 1 or 0 and back.
                return GetPrivateProfileInt(section, key, defValue ? 1 : 0, FileName) != 0;
            }
            catch
            {
                return defValue;
            }
        }
    }
}
