using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Mivezo.Provis.Knihovny
{
    public class Registr
    {
        /// <summary>
        /// Přečte STR value tzn string z LocalMachine
        /// </summary>
        /// <param name="key">klíč</param>
        /// <param name="name">jemeno value</param>
        public static string CtiLmStr(string key, string name)
        {
            // Returns null when the key is missing; a value of a non-string type throws an
            // InvalidCastException.
            RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(key);
            if (rk == null) return null;
            object pv = rk.GetValue(name);
            rk.Close();
            return (string)pv;
        }

        /// <summary>
        /// Přečte STR value tzn string z LocalMachine
        /// </summary>
        /// <example>
        /// string Path = CtiLmStr(KeyPath, "InstallRoot", "");
        /// </example>
        /// <param name="key">klíč</param>
        /// <param name="name">jemeno value</param>
        /// <param name="def">defaultní string</param>
        public static string CtiLmStr(string key, string name, string def)
        {
            string s = CtiLmStr(key, name);
            // The default replaces both a missing key and a missing value.
            if (s == null) return def; else return s;
        }

        /// <summary>
        /// Přečte MULTI_SZ value tzn string[] z LocalMachine
        /// </summary>
        /// <example>
        /// string[] Latest = CtiLmMultiStr(KeyP, "LatestProvis");
        /// </example>
        /// <param name="key">klíč</param>
        /// <param name="name">jemeno value</param>
        public static string[] CtiLmMultiStr(string key, string name)
        {
            RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(key);
            if (rk == null) return null;
            object pv = rk.GetValue(name);
            rk.Close();
            return (string[])pv;
        }


        /// <summary>
        /// Přečte DWORD value tzn int? z LocalMachine
        /// </summary>
        /// <example>
        /// int? AutodenimExt = CtiLmInt(KeyP, "AutodenimExt");
        /// </example>
        /// <param name="key">klíč</param>
        /// <param name="name">jemeno value</param>
        public static Nullable<int> CtiLmInt(string key, string name)
        {
            RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(key);
            if (rk == null) return null;
            object pv = rk.GetValue(name);
            rk.Close();
            // A missing value yields null; a value not stored as DWORD throws on the cast.
            return (int?)pv;
        }


        /// <summary>
        /// Zapíše STR value tzn string (pod Administratorem)
        /// </summary>
        /// <param name="key">klíč</param>
        /// <param name="name">jemeno value</param>
        /// <param name="value">hodnota</param>
        public static void ZapisLmStr(string key, string name, string value)
        {
            // CreateSubKey opens the key or creates it; writing under LocalMachine requires
            // administrator rights.
            RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(key);
            rk.SetValue(name, value, RegistryValueKind.String);
            rk.Close();
        }


        /// <summary>
        /// Zapíše MULTI_SZ value tzn string[] (pod Administratorem)
        /// </summary>
        /// <example>
        /// Registr.ZapisLmMultiStr(KeyP, "LatestProvis", Latest);
        /// </example>
        /// <param name="key">klíč</param>
        /// <param name="name">jemeno value</param>
        /// <param name="value">hodnoty</param>
        public static void ZapisLmMultiStr(string key, string name, string[] value)
        {
            RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(key);
            rk.SetValue(name, value, RegistryValueKind.MultiString);
            rk.Close();
        }
    }

    /// <summary>
    /// Implementuje spodní půlku pro časově náročné věci (1.zobrazí, 2.prdelaj, 3.doporuč)
    /// </summary>
    public class ZBottomHalf
    {
        public delegate void BottomHalfFunc1(); 

        /// <summary>
        /// Runs the function once, shortly after the current message has been handled, so the
        /// window can show first.
        /// </summary>
        BottomHalfFunc1 Func1;
        Timer Timer;

        public ZBottomHalf(BottomHalfFunc1 func)
        {
            Func1 = func;
            Timer = new Timer();
            Timer.Interval = 10;
            Timer.Tick += new System.EventHandler(Timer_Tick);
            Timer.Enabled = true;
        }

        /// <summary>
        /// Guards against a second tick arriving before the timer is stopped, so the function runs
        /// at most once.
        /// </summary>
        private void Timer_Tick(object sender, System.EventArgs e)
        {
            if (!Timer.Enabled) return;
            Timer.Enabled = false;
            // The timer is disposed before the call, so an exception from the function cannot make
            // it fire again.
            Timer.Dispose();
            if (Func1 != null) Func1();
        }


    }
}
