using System;
using System.Diagnostics;

namespace Mivezo.ProvisInstalNet
{
    /// <summary>
    /// Přehled změn programu ProvisInstalNet
    /// </summary>
    public class ProvisInstalNet : Base
    {
        /// <summary>
        /// Verze
        /// </summary>
        public System.Version Verze
        {
            get
            {                
                return System.Reflection.Assembly.GetAssembly(GetType()).GetName().Version;
            }
        }

        /// <summary>
        /// Verze souboru
        /// </summary>
        public FileVersionInfo VerzeSouboru
        {
            get 
            {
                return FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetAssembly(GetType()).Location);
            }
        }

        /// <summary>
        /// Verze jako string
        /// </summary>
        public string VerzeStr => $"{VerzeSouboru.FileMajorPart}.{VerzeSouboru.FileMinorPart:D2}";


        /// <summary>
        /// Verze text pro předání
        /// </summary>
        public string VerzeText
        {
            get
            {
                // The date comes from the executing assembly's file, while the version comes from
                // the assembly that defines this type. The two can differ when a derived type
                // lives elsewhere.
                DateTime dt = GetLinkerTime(System.Reflection.Assembly.GetExecutingAssembly().Location);
                return $"ProvisInstalNet {VerzeStr} ({DT2S(dt)})";
            }
        }

        /// <summary>
        /// Použivaná verze
        /// </summary>
        public override string SvnBranch { get => "trunk"; }

        /// <summary>
        /// Použititá verze
        /// </summary>
        public override string SvnRevision { get => "45986:48069"; } 

        /// <summary>
        /// Vrací čas kompilace
        /// </summary>
        /// <param name="target">specifikace časová zona. Když je null, vrací se čas v místním čase</param>
        /// <returns></returns>
        public static DateTime GetLinkerTime(string fileName, TimeZoneInfo target = null)
        {
            try
            {
                byte[] buffer = new byte[2048];

                using (var stream = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                    stream.Read(buffer, 0, buffer.Length);

                // Offset 60 of the DOS header holds the position of the PE signature. The 4-byte
                // time stamp sits 8 bytes past it, after the signature and the machine and
                // section-count fields. This only works while that position plus 12 stays within
                // the 2048 bytes read.
                var offset = BitConverter.ToInt32(buffer, 60);
                // The header stores seconds since 1970 as a signed 32-bit value. A value of
                // 0x60000000 gives 1610612736 seconds, which falls early in 2021.
                var secondsSince1970 = BitConverter.ToInt32(buffer, offset + 8);
                var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

                var linkTimeUtc = epoch.AddSeconds(secondsSince1970);

                // A null target means the result is in local time.
                var tz = target ?? TimeZoneInfo.Local;
                return TimeZoneInfo.ConvertTimeFromUtc(linkTimeUtc, tz);
            }
            catch 
            {
                // Any failure returns this fixed date instead of throwing, so the display label
                // always gets built. Failures include a missing file, an offset outside the
                // buffer, or an unconvertible time.
                return new DateTime(2000, 1, 1);
            }
        }


        /// <summary>
        /// Vrací formátované datum
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static string DT2S(DateTime dt)
        {
            // The fixed pattern gives day-first output such as "05.03.2024 14:07:09". The date
            // separator follows the current culture.
            return dt.ToString("dd.MM.yyyy HH:mm:ss");
        }
    }

    /// <summary>
    /// Abstraktní třída pro <see cref="ProvisInstalNet"/>
    /// </summary>
    public abstract class Base
    {
        /// <summary>
        /// Použivaná větev
        /// </summary>
        public abstract string SvnBranch { get; }

        /// <summary>
        /// Použitá revize
        /// </summary>
        public abstract string SvnRevision { get; }
    }

    /// <summary>
    /// Konfigurace programu
    /// </summary>
    public class Cfg
    {
        /// <summary>
        /// Cesta instalačního xml souboru
        /// </summary>
        public static string InstalXml { get => "Instal.xml"; }
        /// <summary>
        /// Cesta k SQLEXPR2019_x64_ENU.exe
        /// </summary>
        public static string SqlServer2019 { get => "SQLEXPR2019_x64_ENU.exe"; }

        /// <summary>
        /// Cesta k SQLEXPR2019 CU
        /// </summary>
        public static string SqlServer2019CU { get => "SQLServer2019-KB5023049-x64.exe"; }
        /// <summary>
        /// Cesta k SSMS18-Setup-ENU.exe
        /// </summary>
        public static string ManagStudio18 { get => "SSMS18-Setup-ENU.exe"; }

        /// <summary>
        /// Cesta k mivezoCA.pem
        /// </summary>
        public static string MivezoCaPem { get => "mivezoCA.pem"; }

        /// <summary>
        /// Cesta k setupRT9.exe
        /// </summary>
        public static string SetupRT { get => "setupRT9.exe"; }
        /// <summary>
        /// Cesta k "aplikaci pro slozenky"
        /// </summary>
        public static string Slozenky { get => "Slozenky.zip"; }
    }
}
