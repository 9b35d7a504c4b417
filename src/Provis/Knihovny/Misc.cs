/*
 * Static helpers for the running assembly's location, the real Windows version from the registry,
 * file, process and disk-space checks, size formatting, hashing, clearing folders, running a child
 * process and rebooting. Most methods stand alone. GetArgv0Path and AddArgv0Path build on
 * GetArgv0, and OsVersionName builds on FixedOSVersion. Both folder cleaners delegate to the
 * recursive Smaz. DoExitWindows must enable the shutdown privilege on its own process token before
 * ExitWindowsEx can reboot.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using Microsoft.Win32;

namespace Mivezo.Provis.Knihovny
{
    /// <summary>
    /// Různé pomocné funkce (soubory, procesy, systém)
    /// </summary>
    public static class Misc
    {
        /// <summary>
        /// Plná cesta ke spuštěnému programu
        /// </summary>
        public static string GetArgv0()
        {
            // Location belongs to the assembly that contains Misc, so it names the started program
            // only when this class is compiled into the executable; inside a library DLL it
            // returns that DLL's path.
            return Assembly.GetExecutingAssembly().Location;
        }

        /// <summary>
        /// Adresář spuštěného programu
        /// </summary>
        public static string GetArgv0Path()
        {
            return Path.GetDirectoryName(GetArgv0());
        }

        /// <summary>
        /// Soubor v adresáři spuštěného programu
        /// </summary>
        public static string AddArgv0Path(string file)
        {
            // Path.Combine returns file unchanged when it is already rooted, so an absolute path
            // ignores the program directory.
            return Path.Combine(GetArgv0Path(), file);
        }

        /// <summary>
        /// Checks the current process token, so under UAC an unelevated process reports false even
        /// for an administrator account.
        /// </summary>
        public static bool IsAdministrator()
        {
            return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// Registry key path read through Registr by FixedOSVersion and OsVersionName.
        /// </summary>
        const string CurrentVersionKey = "SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion";

        /// <summary>
        /// Skutečná verze Windows; Environment.OSVersion hlásí od Windows 10 verzi 6.2
        /// </summary>
        public static OperatingSystem FixedOSVersion()
        {
            int? major = Registr.CtiLmInt(CurrentVersionKey, "CurrentMajorVersionNumber");
            int? minor = Registr.CtiLmInt(CurrentVersionKey, "CurrentMinorVersionNumber");
            string build = Registr.CtiLmStr(CurrentVersionKey, "CurrentBuildNumber");
            int b;
            // A null major or minor, or a build text that is not an integer, falls back to
            // Environment.OSVersion; for example 7, 1 and "500" give version 7.1.500 on Win32NT.
            if (major == null || minor == null || !int.TryParse(build, out b))
                return Environment.OSVersion;
            return new OperatingSystem(PlatformID.Win32NT, new Version(major.Value, minor.Value, b));
        }

        /// <summary>
        /// Název a verze Windows pro hlášení
        /// </summary>
        public static string OsVersionName()
        {
            string name = Registr.CtiLmStr(CurrentVersionKey, "ProductName");
            if (name == null)
                return Environment.OSVersion.VersionString;
            // For example, name "X" with version 7.1.500 gives "X (7.1.500)"; a missing name skips
            // FixedOSVersion and returns the raw OSVersion string.
            return string.Format("{0} ({1})", name, FixedOSVersion().Version);
        }

        /// <summary>
        /// Soubor existuje a nelze ho otevřít výhradně pro čtení i zápis
        /// </summary>
        public static bool FileIsBusy(string path)
        {
            if (!File.Exists(path))
                return false;
            try
            {
                // Opening with FileShare.None fails while any other handle is open; every
                // exception counts as busy, so access denied or a bad path also returns true.
                using (new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                    return false;
            }
            catch
            {
                return true;
            }
        }

        public static bool ProcessExists(int pid)
        {
            try
            {
                // GetProcessById throws when no process has this id, and HasExited can throw for a
                // process this account may not query; any exception returns false.
                using (Process p = Process.GetProcessById(pid))
                    return !p.HasExited;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Volné místo na disku existujícího adresáře (bajty)
        /// </summary>
        public static long VolneMisto(string dir)
        {
            if (!Directory.Exists(dir))
                throw new DirectoryNotFoundException(dir);
            // GetFullPath makes a relative folder absolute so GetPathRoot yields its drive root;
            // AvailableFreeSpace is what the current user may use, which quotas can make smaller
            // than the drive's free space.
            return new DriveInfo(Path.GetPathRoot(Path.GetFullPath(dir))).AvailableFreeSpace;
        }

        public static string FormatBytes(long bytes)
        {
            // Thresholds are powers of 1024, and negative values fall into the bytes case; 1536
            // gives 1.5 kB and 5368709120 gives 5.00 GB, with the current culture's decimal
            // separator.
            if (bytes < 1024)
                return string.Format("{0} B", bytes);
            if (bytes < 1024 * 1024)
                return string.Format("{0:0.0} kB", bytes / 1024.0);
            if (bytes < 1024 * 1024 * 1024)
                return string.Format("{0:0.0} MB", bytes / (1024.0 * 1024));
            return string.Format("{0:0.00} GB", bytes / (1024.0 * 1024 * 1024));
        }

        /// <summary>
        /// Vytvoří adresář i s nadřazenými, existující nevadí
        /// </summary>
        public static void MkdirP(string dir)
        {
            Directory.CreateDirectory(dir);
        }

        /// <summary>
        /// MD5 souboru jako hexa řetězec
        /// </summary>
        public static string MD5SumFile(string path)
        {
            using (MD5 md5 = MD5.Create())
            using (FileStream fs = File.OpenRead(path))
            {
                StringBuilder sb = new StringBuilder();
                // Lower-case hex with two digits per byte, so the result is 32 characters.
                foreach (byte b in md5.ComputeHash(fs))
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }

        /// <summary>
        /// Smaže soubory adresáře, s podadresáři i je, se smazatAdresar i adresář samotný
        /// </summary>
        public static void SmazAdresar(string dir, bool podadresare, bool ignorovatChyby, bool smazatAdresar)
        {
            Smaz(dir, podadresare, ignorovatChyby, smazatAdresar, null);
        }

        /// <summary>
        /// Vyprázdní adresář boxu před rozbalením nové verze, podadresář protokol (s otevřeným logem) zůstává
        /// </summary>
        public static void SmazAdresarBox(string dir, bool podadresare, bool ignorovatChyby)
        {
            // The kept name is compared case-insensitively only among the direct subfolders of
            // dir; deeper levels are emptied and removed whole.
            Smaz(dir, podadresare, ignorovatChyby, false, "protokol");
        }

        /// <summary>
        /// Recursion passes true and null, so every subfolder below dir is removed entirely. With
        /// ignorovatChyby, a file that cannot be deleted is skipped, and the later Directory.Delete
        /// of the still non-empty folder throws into the outer catch.
        /// </summary>
        private static void Smaz(string dir, bool podadresare, bool ignorovatChyby, bool smazatAdresar, string ponechat)
        {
            if (!Directory.Exists(dir))
                return;
            try
            {
                foreach (string f in Directory.GetFiles(dir))
                {
                    try
                    {
                        // Attributes are reset first because File.Delete fails on a read-only
                        // file.
                        File.SetAttributes(f, FileAttributes.Normal);
                        File.Delete(f);
                    }
                    catch
                    {
                        if (!ignorovatChyby) throw;
                    }
                }
                if (podadresare)
                    foreach (string d in Directory.GetDirectories(dir))
                        if (ponechat == null || !Path.GetFileName(d).Equals(ponechat, StringComparison.OrdinalIgnoreCase))
                            Smaz(d, true, ignorovatChyby, true, null);
                // Directory.Delete is non-recursive, so with podadresare false and subfolders
                // present it throws.
                if (smazatAdresar)
                    Directory.Delete(dir);
            }
            catch
            {
                if (!ignorovatChyby) throw;
            }
        }

        /// <summary>
        /// Spustí program bez okna, předá mu input na standardní vstup a vrátí jeho standardní výstup
        /// </summary>
        public static string POpen(string exe, string args, string dir = null, string input = null, Encoding encoding = null)
        {
            ProcessStartInfo psi = new ProcessStartInfo(exe, args);
            // Redirection needs the process started directly rather than through the shell;
            // standard error is not redirected.
            psi.UseShellExecute = false;
            psi.CreateNoWindow = true;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardInput = input != null;
            if (encoding != null)
                psi.StandardOutputEncoding = encoding;
            if (dir != null)
                psi.WorkingDirectory = dir;
            using (Process p = Process.Start(psi))
            {
                if (input != null)
                {
                    p.StandardInput.Write(input);
                    // Closing standard input signals end of input; a child reading until that
                    // point would otherwise wait forever.
                    p.StandardInput.Close();
                }
                // Reading all output before WaitForExit keeps the child from blocking on a full
                // output pipe while this thread waits.
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }

        /// <summary>
        /// Native calls used only by DoExitWindows to enable the shutdown privilege and request the
        /// reboot.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        static extern bool OpenProcessToken(IntPtr process, uint access, out IntPtr token);
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern bool LookupPrivilegeValue(string system, string name, out LUID luid);
        [DllImport("advapi32.dll", SetLastError = true)]
        static extern bool AdjustTokenPrivileges(IntPtr token, bool disableAll, byte[] newState, int length, IntPtr previous, IntPtr returnLength);
        [DllImport("user32.dll", SetLastError = true)]
        static extern bool ExitWindowsEx(ExitWindows flags, ShutdownReason reason);

        /// <summary>
        /// Restartuje Windows; vrací 0 při úspěchu, jinak kód chyby
        /// </summary>
        public static int DoExitWindows()
        {
            // Steps run in a fixed order: open the token, look up the privilege LUID, enable it,
            // then request the reboot. Each failure returns Marshal.GetLastWin32Error, which
            // SetLastError = true makes meaningful.
            try
            {
                IntPtr token;
                // TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY
                if (!OpenProcessToken(Process.GetCurrentProcess().Handle, 0x20 | 0x08, out token))
                    return Marshal.GetLastWin32Error();
                TOKEN_PRIVILEGES tp = new TOKEN_PRIVILEGES();
                tp.PrivilegeCount = 1;
                if (!LookupPrivilegeValue(null, "SeShutdownPrivilege", out tp.Privileges.Luid))
                    return Marshal.GetLastWin32Error();
                tp.Privileges.Attributes = 2; // SE_PRIVILEGE_ENABLED
                // Nativní TOKEN_PRIVILEGES: DWORD počet, 8 bajtů LUID (celé v LowPart), DWORD atributy
                byte[] state = new byte[16];
                BitConverter.GetBytes(tp.PrivilegeCount).CopyTo(state, 0);
                BitConverter.GetBytes(tp.Privileges.Luid.LowPart).CopyTo(state, 4);
                BitConverter.GetBytes((int)tp.Privileges.Attributes).CopyTo(state, 12);
                if (!AdjustTokenPrivileges(token, false, state, 0, IntPtr.Zero, IntPtr.Zero))
                    return Marshal.GetLastWin32Error();
                // The reason flags mark the reboot as planned and caused by an application
                // installation.
                if (!ExitWindowsEx(ExitWindows.Reboot, ShutdownReason.MajorApplication | ShutdownReason.MinorInstallation | ShutdownReason.FlagPlanned))
                    return Marshal.GetLastWin32Error();
                // Zero means the reboot was requested; ExitWindowsEx returns before the system
                // actually restarts.
                return 0;
            }
            catch (Exception)
            {
                // API neexistuje (jiný systém než Windows)
                return -1;
            }
        }
    }
}
