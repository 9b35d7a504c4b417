/*
 * Builds a distribution zip package by reading a line-based script file, one command per line, and
 * running the commands in order. DoIt splits each line into a command word and arguments (quoted
 * text may contain spaces), and Prikaz dispatches it to handlers that either set fields or add
 * entries to the open archive. The fields carry state between commands: VERZEZ loads version info
 * that OUTPATH's wildcard and ApInfo.xml read, OUTPATH opens the archive that FILE and PLACEHOLDER
 * write into, and SETOUTPATH sets the folder prefix inside it. So VERZEZ must precede a wildcard
 * OUTPATH, and OUTPATH and SETOUTPATH must precede FILE. When the script ends, ApInfo.xml is built
 * from the collected fields and added, the archive is closed, and Instal.Xml is optionally written
 * beside it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Text;
using Mivezo.Provis.Knihovny;

namespace Mivezo.ProvisInstalNet.VytvorBal
{
    /// <summary>
    /// Vytvoří balíček pro distribuci programu
    /// </summary>
    public class VytvorBalicek : IAkce
    {
        /// <summary>
        /// Stays null until an OUTPATH command opens an archive, and DoIt writes ApInfo.xml and
        /// closes it only when it is non-null at the end of the script.
        /// </summary>
        ZipStorer Zip = null;
        IOutput Output;
        string PviFileName; // plný název .pvi  souboru
        string BaseDir;     // adresář s daty aplikace
        string ZipFileName; // plné jméno zip souboru, který se vytvoří
        private string Aplikace; // označení aplikace
        string VerzeZ;      // jméno souboru, podle kterého se zjistí verze aplikace
        /// <summary>
        /// Set only by SETOUTPATH and used as the prefix of every entry name that FILE and
        /// PLACEHOLDER add.
        /// </summary>
        string OutPath;         // kam se zapíší soubory v balíčku
        string Nazev;           // název aplikace do ApInfo.txt
        string Nazev2;          // popis aplikace do ApInfo.txt
        int PoziceApl;          // pozice aplikace v nabídce aplikací
        int VerzeApl;           // Pořadová velikost verze aplikace
        /// <summary>
        /// Set only by VERZEZ and read by that command's progress line, by the OUTPATH wildcard and
        /// by ApInfo.xml.
        /// </summary>
        FileVersionInfo FileVer;   // info o verzi programu
        /// <summary>
        /// Counts every physical line, including blank and comment lines, so the number Error
        /// reports matches the line in the script file.
        /// </summary>
        int Radek = 0;          // číslo příkazu, abych mohl hlásit chyby
        /// <summary>
        /// Only FILE adds to this, using uncompressed source sizes, so the placeholder and
        /// ApInfo.xml entries are not counted.
        /// </summary>
        long VelSkut = 0;       // použitá velikost na disku (součet velikostí všech souborů)
        List<Zavislost> Zavislosti = new List<Zavislost>(); // závislosti apliakce na jejích částech
        /// <summary>
        /// Set by VYTVORINSTALXML but acted on only after the whole script has run and the archive
        /// is closed.
        /// </summary>
        bool VytvorInstalXml = false;

        public VytvorBalicek(string pviFileName)
        {
            PviFileName = pviFileName;
            // Every relative path in the script is resolved against the script's own folder, not
            // against the current directory.
            BaseDir = Path.GetDirectoryName(Path.GetFullPath(PviFileName));
        }

        /// <summary>
        /// Vyhození chyby
        /// </summary>
        /// <param name="fmt">Vzor popisující chybu</param>
        /// <param name="args">Argumenty do formátu</param>
        public void Error(string fmt, params object[] args)
        {
            // Every script error is thrown, so the first bad line stops the whole build. The
            // return statements after Error calls are never reached. An archive begun by OUTPATH
            // is closed first, so its file is not left open.
            if (Zip != null) Zip.Close();
            throw new Exception("Chyba na řádku " + Radek + ": " + String.Format(fmt, args));
        }

        /// <summary>
        /// Provede vytvoření instalačního balíčku
        /// </summary>
        /// <param name="output">Kam se hlásí průběh</param>
        public void DoIt(IOutput output)
        {
            Output = output;

            // Code page 1250 is the Central European Windows encoding, so the script must be saved
            // in it for accented names to be read correctly.
            using (TextReader reader = new StreamReader(PviFileName, Encoding.GetEncoding(1250)))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    Radek++;

                    // odeberu part za znakem ';' (až na konec řádku)
                    line = ZString.StripFrom(line, ';');
                    // A semicolon inside quotes is stripped as well, because stripping runs before
                    // quotes are parsed, so paths in the script cannot contain ';'.
                    line = line.Trim();

                    if (line.Length == 0) continue; // prázdné řádky přeskakuji

                    string cmd;
                    // Only a space ends the command word. For example "File   a.txt" gives cmd
                    // "File", and TrimStart leaves "a.txt".
                    int pos = line.IndexOf(' ');
                    if (pos >= 0)
                    {
                        cmd = line.Substring(0, pos);
                        line = line.Substring(pos + 1).TrimStart();
                    }
                    else
                    {
                        cmd = line;
                        line = "";
                    }

                    /* jméno souboru může být v uvozovkách, musím je najít, protože jméno 
                     * v uvozovkách může obsahovat i mezery. Všechny řetezce v uvovozovkách
                     * dám do seznamu parametrů pro prubeh konkretní funkce.*/
                    List<string> args = new List<string>();
                    // Quote characters only toggle the in-quotes state and are never stored. For
                    // example, /R "My Dir\*.dll" gives the arguments /R and My Dir\*.dll. Text on
                    // either side of quotes joins into one argument, empty quotes add nothing, and
                    // an unclosed quote runs to the end of the line.
                    StringBuilder par = new StringBuilder();
                    bool uvoz = false;
                    for (int i = 0; i < line.Length; i++)
                    {
                        char c = line[i];
                        switch (c)
                        {
                            case '"': uvoz = !uvoz; break; // obrácení stavu 'jsem v uvozovkách'
                            case ' ':
                                if (uvoz)
                                    par.Append(c);
                                else
                                {
                                    // Runs of spaces outside quotes produce no empty arguments.
                                    if (par.Length == 0) // další mezera, nám nevadí
                                        break;
                                    args.Add(par.ToString());
                                    par.Clear();
                                }
                                break;
                            default:
                                par.Append(line[i]);
                                break;
                        }
                    }
                    // Flushes the last argument, which no trailing space ended.
                    if (par.Length > 0) args.Add(par.ToString());
                    Prikaz(cmd, args);
                }

                // ApInfo.xml is added after every FILE entry, so VelSkut already holds the full
                // total. With several OUTPATH commands, only the last archive gets it.
                if (Zip != null)
                {
                    ZapisApInfo();
                    Zip.Close();
                    Output.Print(""); // prazdny radek
                    // This is the compressed size of the zip on disk, unlike VelSkut, which sums
                    // the source files.
                    Output.Print("Zapsán soubor {0}, {1}", ZipFileName, Misc.FormatBytes(new FileInfo(ZipFileName).Length));
                }
            }

            // Runs after the script reader is released and the archive is closed, and places
            // Instal.Xml next to the last OUTPATH file.
            if (VytvorInstalXml)
                CmdVytvorInstalXml();
        }

        /// <summary>
        /// Provede příkaz
        /// </summary>
        /// <param name="prikaz">Příkaz</param>
        /// <param name="args">Jeho argumenty</param>
        private void Prikaz(string prikaz, List<string> args)
        {
            // Command names are case-insensitive. A word that matches no case falls through and
            // the line is skipped without a message.
            switch (prikaz.ToUpper())
            {
                case "OUTPATH":
                    if (args.Count < 1) { Error("Příkaz OutPath vyžaduje argument"); return; }
                    CmdOutPath(args[0]);
                    break;

                case "APLIKACE":
                    if (args.Count < 1) { Error("Příkaz Aplikace vyžaduje argument"); return; }
                    // Must come before VERZEZ for its progress line, and before a wildcard
                    // OUTPATH, which embeds it.
                    Aplikace = args[0];
                    break;

                case "VERZEZ":
                    if (args.Count < 1) { Error("Příkaz VerzeZ vyžaduje argument"); return; }
                    CmdVerzeZ(args[0]);
                    // For example, Aplikace "UCTO" and file version 3.5 print "Vytvoření balíčku
                    // UCTO 3.05".
                    Output.Print("Vytvoření balíčku {0} {1}.{2:D2}", Aplikace, FileVer.FileMajorPart, FileVer.FileMinorPart);
                    break;

                case "SETOUTPATH":
                    if (args.Count < 1) { Error("Příkaz SetOutPath vyžaduje argument"); return; }
                    CmdSetOutPath(args[0]);
                    break;

                case "FILE":
                    if (args.Count < 1) { Error("Příkaz File vyžaduje alespoň jeden argument"); return; }
                    bool recursive = false;
                    List<string> exc = new List<string>();
                    int i;
                    // Leading options are /R and /X followed by a name, and the first other
                    // argument is the file. Anything after it is ignored, and a /X with no
                    // following name is dropped.
                    for (i = 0; i < args.Count; i++)
                    {
                        string a = args[i].ToUpper();
                        if (a == "/R")
                            recursive = true;
                        else if (a == "/X")
                        {
                            if (i + 1 < args.Count)
                            {
                                // Uppercased to match CmdFile's uppercased archive path, so
                                // exclusions ignore case.
                                exc.Add(args[i + 1].ToUpper());
                                i++;
                            }
                        }
                        else
                            break;
                    }
                    // For example, "File /X App\a.dll /R *.dll" gives exc ["APP\A.DLL"], recursive
                    // true, and file "*.dll". Options with no name after them land here.
                    if (i == args.Count) { Error("Příkaz File vyžaduje jméno souboru"); return; }
                    CmdFile(args[i], recursive, exc);
                    break;

                case "NAZEV":
                    if (args.Count < 1) { Error("Příkaz Nazev vyžaduje alespoň jeden argument"); return; }
                    Nazev = args[0];
                    break;

                case "NAZEV2":
                    if (args.Count < 1) { Error("Příkaz Nazev2 vyžaduje alespoň jeden argument"); return; }
                    Nazev2 = args[0];
                    break;

                case "POZICEAPL":
                    if (args.Count < 1) { Error("Příkaz PoziceApl vyžaduje alespoň jeden argument"); return; }
                    // A non-numeric value raises FormatException from int.Parse directly rather
                    // than through Error, so its message carries no line number.
                    PoziceApl = int.Parse(args[0]);
                    break;

                case "VERZEAPL":
                    if (args.Count < 1) { Error("Příkaz VerzeApl vyžaduje alespoň jeden argument"); return; }
                    VerzeApl = int.Parse(args[0]);
                    break;

                case "ZAVISLOST":
                    if (args.Count < 2) { Error("Příkaz Zavisloat vyžaduje alespoň dva argumenty"); return; }
                    Zavislost z = new Zavislost();
                    // The whole argument list is handed over, and the dependency keeps its own
                    // format, which ZapisApInfo later joins.
                    z.Parse(args);
                    Zavislosti.Add(z);
                    break;

                case "VYTVORHELP":
                    if (args.Count < 1) { Error("Příkaz VytvorHelp vyžaduje argument"); return; }
                    // Help is built at once, while the script line is read, so its output exists
                    // before later lines run.
                    CmdVytvorHelp(args[0]);
                    break;

                case "MOVE":
                    if (args.Count < 2) { Error("Příkaz Move vyžaduje dva argumenty"); return; }
                    // The move happens at once, in script order, so later FILE lines see the moved
                    // file at its destination.
                    CmdMove(args[0], args[1]);
                    break;

                case "PLACEHOLDER":
                    // Needs an open archive and OutPath, as FILE does.
                    CmdPlaceholder();
                    break;

                case "VYTVORINSTALXML":
                    VytvorInstalXml = true;
                    break;
            }

        }

        /// <summary>
        /// Zapíše soubor, který obsahuje informace o aplikaci
        /// </summary>
        private void ZapisApInfo()
        {
            Output.Print("Soubor {0}", "ApInfo.xml");
            DataTable dt = VytvorXml();
            DataRow dr = dt.NewRow();
            dr["Aplikace"] = Aplikace;
            dr["Nazev"] = Nazev;
            // The build part becomes a letter: 0 gives "", 1 gives "a", and 2 gives "b". For
            // example, version 3.5.2 yields Verze "3.05" and Oprava "b", and every backtick in
            // Nazev2 becomes "b".
            string opr = FileVer.FileBuildPart != 0 ? ((char)('a' + FileVer.FileBuildPart - 1)).ToString() : "";
            dr["Nazev2"] = Nazev2.Replace("`", opr);
            dr["Verze"] = String.Format("{0}.{1:D2}", FileVer.FileMajorPart, FileVer.FileMinorPart);
            dr["Oprava"] = opr;
            dr["Soubor"] = Path.GetFileName(ZipFileName);
            dr["VelSkut"] = VelSkut;
            // Both columns come from the same VERZEZ file, one as a DateTime and one formatted as
            // day.month.year time.
            dr["Vytvoreno"] = ProvisInstalNet.GetLinkerTime(VerzeZ);
            dr["VytvorenoStr"] = ProvisInstalNet.GetLinkerTime(VerzeZ).ToString("dd.MM.yyyy HH:mm:ss");
            dr["PoziceApl"] = PoziceApl;
            dr["VerzeApl"] = VerzeApl;
            // Dependencies are joined with '|' in script order, and none leaves an empty string.
            StringBuilder zav = new StringBuilder();
            foreach (Zavislost z in Zavislosti)
            {
                if (zav.Length > 0) zav.Append('|');
                zav.Append(z.Format());
            }
            dr["Zavislosti"] = zav.ToString();
            // Velikost, Md5Sum and Zapis are left empty in this row.
            dt.Rows.Add(dr);

            // save it
            string temp = Path.GetTempFileName();
            dt.WriteXml(temp, XmlWriteMode.WriteSchema);
            Zip.AddFile(ZipStorer.Compression.Store, temp, "ApInfo.xml", "Informace o aplikaci");
            File.Delete(temp);
        }

        private void CmdFile(string file, bool recursive, List<string> excludes)
        {
            // Only '*' selects enumeration, so a name with '?' alone takes the single-file branch.
            if (file.IndexOf('*') >= 0)
            {
                // je tam wildcard, zjistím soubory, které by se měly indexovat
                string dir = Path.Combine(BaseDir, file);
                dir = Path.GetDirectoryName(dir);
                dir = Path.GetFullPath(dir);
                string pattern = Path.GetFileName(file);
                IEnumerable<string> ie = Directory.EnumerateFiles(dir, pattern, recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
                foreach (string f in ie)
                {
                    // The path is made relative to the pattern's folder and prefixed by OutPath.
                    // For example, BaseDir C:\src, file "bin\*.dll", /R and OutPath "App" turn
                    // C:\src\bin\x\y.dll into "App\x\y.dll". /X names must therefore include the
                    // OutPath prefix.
                    string loc = f.Substring(dir.Length + 1);
                    loc = Path.Combine(OutPath, loc);
                    if (excludes.Contains(loc.ToUpper()))
                    {
                        Output.Print("Excluded {0}", loc);
                        continue;
                    }
                    Output.Print("Soubor {0}", loc);
                    Zip.AddFile(ZipStorer.Compression.Deflate, f, loc, "");
                    FileInfo fi = new FileInfo(f);
                    VelSkut += fi.Length;
                }
            }
            else
            {
                // jeden konkrétní soubor
                string loc = Path.GetFileName(file);
                loc = Path.Combine(OutPath, loc);
                string f = Path.Combine(BaseDir, file);
                f = Path.GetFullPath(f);
                Zip.AddFile(ZipStorer.Compression.Deflate, f, loc, "");
                Output.Print("Soubor {0}", loc);
                FileInfo fi = new FileInfo(f);
                VelSkut += fi.Length;
            }
        }

        /// <summary>
        /// Zpracuje příkaz VerzeZ
        /// </summary>
        /// <param name="file">Jeho argument</param>
        private void CmdVerzeZ(string file)
        {
            // Stored fully resolved because ZapisApInfo reads the linker time from this same path
            // at the end.
            VerzeZ = Path.Combine(BaseDir, file);
            VerzeZ = Path.GetFullPath(VerzeZ);
            FileVer = FileVersionInfo.GetVersionInfo(VerzeZ);
        }

        /// <summary>
        /// Zpracuje příkaz CmdOutPath
        /// </summary>
        /// <param name="path">Jeho argument</param>
        private void CmdOutPath(string path)
        {
            // For example, Aplikace "UCTO" and version 3.5 turn "dist\*.zip" into
            // "dist\UCTO305.zip", which needs VERZEZ and APLIKACE earlier in the script.
            if (path.IndexOf('*') >= 0)
            {
                // je tam wildcard, nahradím ho označením aplikace a verzí
                string verze = String.Format("{0}{1}{2:D2}", Aplikace, FileVer.FileMajorPart, FileVer.FileMinorPart);
                path = path.Replace("*", verze);
            }
            ZipFileName = Path.Combine(BaseDir, path);
            ZipFileName = Path.GetFullPath(ZipFileName);
            // A second OUTPATH closes the first archive, and later FILE lines go into the new one.
            if (Zip != null) Zip.Close();
            Zip = ZipStorer.Create(ZipFileName, "Balicek Provisu " + Path.GetFileNameWithoutExtension(ZipFileName));
        }

        /// <summary>
        /// Defines the columns of one SeznApl row. ZapisApInfo fills all of them except Velikost,
        /// Md5Sum and Zapis.
        /// </summary>
        public static DataTable VytvorXml()
        {
            DataTable dt = new DataTable("SeznApl");
            dt.Columns.Add("Aplikace", typeof(String));
            dt.Columns.Add("Nazev", typeof(String));
            dt.Columns.Add("Nazev2", typeof(String));
            dt.Columns.Add("Verze", typeof(String));
            dt.Columns.Add("Oprava", typeof(String));
            dt.Columns.Add("Soubor", typeof(String));
            dt.Columns.Add("Velikost", typeof(Int64));
            dt.Columns.Add("VelSkut", typeof(Int64));
            dt.Columns.Add("Vytvoreno", typeof(DateTime));
            dt.Columns.Add("VytvorenoStr", typeof(String));
            dt.Columns.Add("PoziceApl", typeof(int));
            dt.Columns.Add("VerzeApl", typeof(int));
            dt.Columns.Add("Md5Sum", typeof(String));
            dt.Columns.Add("Zavislosti", typeof(String));
            dt.Columns.Add("Zapis", typeof(DateTime));
            return dt;
        }
        /// <summary>
        /// Builds an empty table named Extra with name, size, checksum and write-time columns.
        /// </summary>
        public static DataTable VytvorExtra()
        {
            DataTable dt = new DataTable("Extra");
            dt.Columns.Add("Soubor", typeof(String));
            dt.Columns.Add("Velikost", typeof(Int64));
            dt.Columns.Add("Md5Sum", typeof(String));
            dt.Columns.Add("Zapis", typeof(DateTime));
            return dt;
        }

        /// <summary>
        /// Zpracuje příkaz CmdSetOutPath
        /// </summary>
        /// <param name="path">Jeho argument</param>
        private void CmdSetOutPath(string path)
        {
            // Removes only the first $INSTDIR and then one leading backslash, so "$INSTDIR\Bin"
            // becomes "Bin", and "$INSTDIR" alone becomes "", which puts entries at the archive
            // root.
            int ip = path.IndexOf("$INSTDIR");
            if (ip >= 0)
                path = path.Remove(ip, "$INSTDIR".Length);
            if (path.Length > 0 && path[0] == '\\')
                path = path.Remove(0, 1);
            OutPath = path;
        }

        /// <summary>
        /// Zpracuje příkaz CmdVytvorHelp
        /// </summary>
        /// <param name="path">Jeho argument</param>
        private void CmdVytvorHelp(string path)
        {
            path = Path.Combine(BaseDir, path);
            path = Path.GetFullPath(path);
            // The nested builder reports through the same Output, so its progress lines interleave
            // with the package's own.
            VytvorHelpy.VytvorHelp vh = new VytvorHelpy.VytvorHelp(path);
            vh.DoIt(Output);
        }

        /// <summary>
        /// Zpracuje příkaz Move src dst
        /// </summary>
        /// <param name="src">zdrojový soubor</param>
        /// <param name="dst">cílový soubor</param>
        private void CmdMove(string src, string dst)
        {
            src = Path.Combine(BaseDir, src);
            src = Path.GetFullPath(src);
            dst = Path.Combine(BaseDir, dst);
            dst = Path.GetFullPath(dst);
            // Deleting an existing destination first is needed because File.Move without an
            // overwrite flag throws when the destination exists.
            if (File.Exists(dst)) File.Delete(dst);
            Output.Print("Move '{0}' → '{1}'", src, dst);
            File.Move(src, dst);
        }

        private void CmdPlaceholder()
        {
            // Adds a one-byte entry named "placeholder" under OutPath, stored uncompressed and
            // time-stamped now, which VelSkut does not count.
            string file = Path.Combine(OutPath, "placeholder");
            using (MemoryStream ms = new MemoryStream(new byte[] { (byte)'*' }))
                Zip.AddStream(ZipStorer.Compression.Store, file, ms, DateTime.Now, "");
            Output.Print("Soubor {0}", file);
        }

        /// <summary>
        /// Vytvoří soubor Instal.xml vedle distribučního zip souboru
        /// </summary>
        private void CmdVytvorInstalXml()
        {
            // zapíšu do adresáře, kde je zip soubor pro distribuci
            string XmlFileName = Path.Combine(Path.GetDirectoryName(ZipFileName), "Instal.Xml");

            // The nested builder reports through the same Output as the package build.
            VytvorInstalaci.VytvorInstalXml vx = new VytvorInstalaci.VytvorInstalXml(XmlFileName);
            vx.DoIt(Output);
        }
    }
}
