/*
 * Runs a script file line by line, with each line a command word followed by arguments. Some
 * commands only store settings: the target directory, the FTP address, the version directory, the
 * install URL and mail fields. Others act on files: they build packages, copy files, write
 * Instal.xml, upload changed files to FTP, unpack packages or send a mail. DoIt splits each line
 * and hands it to Prikaz, which acts on the command at once. A later command therefore sees
 * whatever settings earlier lines stored. The constructor flags decide whether the run uploads,
 * builds, mails or only writes text files.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using System.Data;
using System.Net.Mail;
using Mivezo.Provis.Mail;
using Mivezo.Provis.Knihovny;
using Mivezo.ProvisInstalNet.Knihovny;
using Mivezo.ProvisInstalNet.VytvorBal;

namespace Mivezo.ProvisInstalNet.VytvorInstalaci
{
	/// <summary>
	/// Carries all settings and cached tables across the lines of one script, so a single instance
	/// is meant for one DoIt run.
	/// </summary>
	public class VytvorSup : IAkce
    {
        /// <summary>
        /// Set by DoIt; every command and the upload progress handler print through it.
        /// </summary>
        private IOutput Output;

        private string SupFileName;
        /// <summary>
        /// Directory of the script file, used to resolve relative paths for ZapisText, RmRf and
        /// VytvorBalicek, and exposed as the BASEDIR variable.
        /// </summary>
        private string BaseDir;
        // DISK
        private string Target;
        /// <summary>
        /// Checked by CmdUpload for the disk-copy step.
        /// </summary>
        private string UploadDisk;
        // FTP
        private string UploadFtp;
        private string User;
        /// <summary>
        /// Credentials used both for downloading the server instal.xml and for every FTP upload.
        /// </summary>
        private string Pass;
        // Lokalni
        private string UploadVerze;
        private string InstalUrl;
        /// <summary>
        /// Package names without extension whose uploaded zip is unpacked into UploadVerze.
        /// </summary>
        private List<string> UploadVerzeBalicky;
        // Mail
        private string MailFrom = "";
        private string MailSubject = "";
        private string MailBody = "";

        /// <summary>
        /// Raised before an async FTP upload and cleared by client_UploadFileCompleted; CmdUpload
        /// polls it to wait for the transfer.
        /// </summary>
        bool Bezi = false;
        /// <summary>
        /// Error from the last async upload, rethrown by CmdUpload once the transfer ends.
        /// </summary>
        Exception ChybaUploadu;
        /// <summary>
        /// Current 1-based line of the script, counted in DoIt and quoted by Error.
        /// </summary>
        int Radek;
        /// <summary>
        /// When true the run is an upload run: Upload commands act and the build commands are
        /// skipped.
        /// </summary>
        private bool Upload;
        private bool Mail;
        /// <summary>
        /// When true only ZapisText is handled and every other command is ignored.
        /// </summary>
        private bool Meziverze;

        private string[] MailTo;

        /// <summary>
        /// The script directory is fixed here from the full path, so relative script paths stay
        /// tied to the script's location and do not depend on the current directory.
        /// </summary>
        public VytvorSup(string supFileName, bool upload, string user, string pass, bool mail, bool meziverze)
        {
            SupFileName = supFileName;
            Upload = upload;
            User = user;
            Pass = pass;
            BaseDir = Path.GetDirectoryName(Path.GetFullPath(SupFileName));
            Mail = mail;
            Meziverze = meziverze;
        }

        /// <summary>
        /// Always throws, which aborts DoIt and the whole script; the message carries the current
        /// line number.
        /// </summary>
        public void Error(string fmt, params object[] args)
        {
            throw new Exception("Chyba na řádku " + Radek + ": " + String.Format(fmt, args));
        }

        /// <summary>
        /// The file is read as Windows-1250. Each line is passed through StripFrom2 with ';', then
        /// trimmed, and blank lines are skipped while still being counted in Radek.
        /// </summary>
        public void DoIt(IOutput output)
        {
            Output = output;
            using (TextReader tr = new StreamReader(SupFileName, Encoding.GetEncoding(1250)))
            {
                string line;
                while ((line = tr.ReadLine()) != null)
                {
                    Radek++;
                    line = line.StripFrom2(';');
                    line = line.Trim();
                    if (line.Length == 0) continue;

                    string prikaz;
                    // The text before the first space is the command and the rest holds its
                    // arguments; a line with no space is a command with no arguments.
                    int i = line.IndexOf(' ');
                    if (i >= 0)
                    {
                        prikaz = line.Substring(0, i);
                        line = line.Substring(i + 1).TrimStart();
                    }
                    else
                    {
                        prikaz = line;
                        line = "";
                    }

                    // rozdeleni na argumenty

                    List<string> args = new List<string>();
                    StringBuilder arg = new StringBuilder();
                    // Tells whether the scan is inside double quotes, where spaces belong to the
                    // argument.
                    bool qm = false;
                    for (int j = 0; j < line.Length; j++)
                    {
                        switch (line[j])
                        {
                            case '"':
                                // A doubled quote gives one literal quote and does not toggle
                                // quoting. For example, `Copy "a b.txt" x""y` yields the args "a
                                // b.txt" and x"y. A bare "" therefore gives a single quote
                                // character, not an empty argument.
                                if (j + 1 < line.Length && line[j + 1] == '"')
                                {
                                    arg.Append('"');
                                    j++;
                                    break;
                                }
                                qm = !qm;
                                break;
                            case ' ':
                                if (qm)
                                {
                                    arg.Append(' ');
                                    break;
                                }
                                // Runs of spaces outside quotes produce no empty arguments.
                                if (arg.Length == 0) break;
                                args.Add(arg.ToString());
                                arg.Clear();
                                break;
                            case ';':
                                // A doubled semicolon gives one literal ';'. A single ';' reaching
                                // this point is dropped.
                                if (j + 1 < line.Length && line[j + 1] == ';')
                                {
                                    arg.Append(';');
                                    j++;
                                    break;
                                }
                                break;

                            default:
                                arg.Append(line[j]);
                                break;
                        }
                    }
                    // Flushes the last argument, since the line need not end with a space.
                    if (arg.Length > 0) args.Add(arg.ToString());

                    Prikaz(prikaz, args);
                }
            }
        }

        /// <summary>
        /// Command names are matched case-insensitively, and unknown commands are ignored without
        /// error. Commands missing their arguments stop the script through Error.
        /// </summary>
        private void Prikaz(string prikaz, List<string> args)
        {
            if (Meziverze)
            {
                switch (prikaz.ToUpper())
                {
                    case "ZAPISTEXT":
                        // Arguments are swapped: the first is the text and the second is the path,
                        // so `ZapisText "hello" verze.txt` writes hello into verze.txt.
                        if (args.Count < 2) Error("Příkaz ZapisText vyžaduje dva argumenty");
                        else
                            CmdZapisText(args[1], args[0]);
                        break;
                }
            }
            else
            {
                // The commands in this switch store settings and run in both upload and build
                // runs. Upload and SendMail act only when their constructor flags are set.
                switch (prikaz.ToUpper())
                {
                    // DISK
                    case "TARGET":
                        if (args.Count < 1)
                        {
                            Error("Příkaz Target vyžaduje argument");
                            break;
                        }
                        CmdTarget(args[0]);
                        break;
                    case "UPLOADDISK":
                        if (args.Count < 1)
                        {
                            Error("Příkaz UploadDisk vyžaduje argument");
                            break;
                        }
                        CmdUploadDisk(args[0]);
                        break;
                    // FTP
                    case "UPLOADFTP":
                        if (args.Count < 1)
                        {
                            Error("Příkaz UploadFtp vyžaduje argument");
                            break;
                        }
                        CmdUploadFtp(args[0]);
                        break;
                    // Lokalni
                    case "UPLOADVERZE":
                        // All arguments are passed because the last one is a directory and the
                        // others are package names.
                        if (args.Count < 1)
                        {
                            Error("Příkaz UploadVerze vyžaduje argumenty");
                            break;
                        }
                        CmdUploadVerze(args.ToArray());
                        break;

                    // všechno
                    case "UPLOAD":
                        if (args.Count < 1)
                        {
                            Error("Příkaz Upload vyžaduje argument");
                            break;
                        }
                        if (!Upload) return;
                        CmdUpload(args[0]);
                        break;

                    case "INSTALURL":
                        if (args.Count < 1)
                        {
                            Error("Příkaz InstalUrl vyžaduje argument");
                            break;
                        }
                        InstalUrl= args[0];
                        break;

                    // Mail
                    case "MAILFROM":
                        if (args.Count < 1)
                        {
                            Error("Příkaz MailFrom vyžaduje argument");
                            break;
                        }
                        MailFrom = args[0];
                        break;
                    case "MAILTO":
                        if (args.Count < 1)
                        {
                            Error("Příkaz MailTo vyžaduje argument");
                            break;
                        }
                        MailTo = args.ToArray();
                        break;
                    case "MAILSUBJECT":
                        if (args.Count < 1)
                        {
                            Error("Příkaz MailSubject vyžaduje argument");
                            break;
                        }
                        MailSubject = args[0];
                        break;
                    case "MAILBODY":
                        if (args.Count < 1)
                        {
                            Error("Příkaz MailBody vyžaduje argument");
                            break;
                        }
                        MailBody = args[0];
                        break;
                    case "SENDMAIL":
                        if (!Mail) return;
                        CmdSendMail();
                        break;
                }

                // In an upload run the build commands below are skipped, so one run either uploads
                // or builds.
                if (Upload) return;
                // neni upload
                switch (prikaz.ToUpper())
                {
                    case "RMRF":
                        if (args.Count < 1)
                        {
                            Error("Příkaz RmRf vyžaduje argument");
                            return;
                        }
                        CmdRmRf(args[0]);
                        break;

                    case "VYTVORBALICEK":
                        if (args.Count < 1)
                        {
                            Error("Příkaz VytvorBalicek vyžaduje argument");
                            return;
                        }
                        CmdVytvorBalicek(args[0]);
                        break;
                    case "COPY":
                        if (args.Count < 2)
                        {
                            Error("Příkaz Copy vyžaduje dva argumenty");
                            return;
                        }
                        CmdCopy(args[0], args[1]);
                        break;

                    case "VYTVORINSTALXML":
                        if (args.Count < 1)
                        {
                            Error("Příkaz VytvorInstalXml vyžaduje argument");
                            return;
                        }
                        CmdVytvorInstalXml(args[0]);
                        break;
                }
            }
        }

        /// <summary>
        /// The path is resolved against the script directory. Path.Combine lets an absolute path
        /// stand unchanged, and an existing file is overwritten.
        /// </summary>
        private void CmdZapisText(string path, string contents)
        {
            string tar = Path.Combine(BaseDir, path);
            File.WriteAllText(tar, contents);
        }

        /// <summary>
        /// Deletes only the files directly inside the directory; subdirectories and their contents
        /// remain. A missing directory makes Directory.GetFiles throw.
        /// </summary>
        private void CmdRmRf(string path)
        {
            path = Path.Combine(BaseDir, path);
            string[] files = Directory.GetFiles(path);
            foreach (string f in files) File.Delete(f);
        }

        /// <summary>
        /// The package definition path is taken relative to the script directory and handed to
        /// VytvorBalicek, which reports to the same output.
        /// </summary>
        private void CmdVytvorBalicek(string pviFileName)
        {
            pviFileName = Path.Combine(BaseDir, pviFileName);
            VytvorBalicek vb = new VytvorBalicek(pviFileName);
            vb.DoIt(Output);
        }

        private void CmdTarget(string target)
        {
            Target = target;
        }

        /// <summary>
        /// Resolver passed to ExpandujPromenne. TARGET and INSTALURL return whatever the earlier
        /// Target or InstalUrl lines stored, so those lines must come first. An unknown name throws
        /// and stops the script.
        /// </summary>
        private string NahrazeniPromennych(string promenna)
        {
            switch (promenna)
            {
                case "BASEDIR": return BaseDir;
                case "TARGET": return Target;
                case "INSTALURL": return InstalUrl;
                case "CRLF": return "\r\n";
                default:
                    throw new Exception(String.Format("Neznámá proměnná '{0}'", promenna));
            }
        }

        /// <summary>
        /// The last part of the source is a file pattern searched in its directory; for example,
        /// `Copy $BASEDIR\bin\*.dll ...` style input copies every matching dll. Relative paths here
        /// go through Path.GetFullPath, so they resolve against the process current directory
        /// rather than the script directory.
        /// </summary>
        private void CmdCopy(string src, string dst)
        {
            src = src.ExpandujPromenne(NahrazeniPromennych);
            string path = Path.GetFullPath(Path.GetDirectoryName(src));
            string wild = Path.GetFileName(src);
            dst = dst.ExpandujPromenne(NahrazeniPromennych);
            dst = Path.GetFullPath(dst);

            string[] files = Directory.GetFiles(path, wild);
            foreach (string file in files)
            {
                string dst2 = dst;
                // An existing destination directory receives each file under its own name.
                // Otherwise the destination is used as the file path, so several matches overwrite
                // the same target in turn.
                if (Directory.Exists(dst2)) dst2 = Path.Combine(dst2, Path.GetFileName(file));
                Output.Print("Copy '{0}' → '{1}'", file, dst2);
                File.Copy(file, dst2, true);
            }
        }

        /// <summary>
        /// The path argument may contain variables such as TARGET and is expanded before
        /// VytvorInstalXml runs.
        /// </summary>
        private void CmdVytvorInstalXml(string instalXml)
        {
            instalXml = instalXml.ExpandujPromenne(NahrazeniPromennych);
            VytvorInstalXml vx = new VytvorInstalXml(instalXml);
            vx.DoIt(Output);
        }

        private void CmdUploadDisk(string path)
        {
            // Always throws, so a script containing UploadDisk stops at that line.
            throw new Exception("Příkaz UploadDisk je nebezpečný, nahraďte samostatnými soubory SUP");
        }

        private void CmdUploadFtp(string url)
        {
            UploadFtp = url;
        }

        /// <summary>
        /// The last argument is the target directory and all earlier ones are package names. For
        /// example, `UploadVerze Klient Server C:\v` stores [Klient, Server] and C:\v. A single
        /// argument leaves the package list empty, so nothing is unpacked.
        /// </summary>
        private void CmdUploadVerze(params string[] args)
        {
            UploadVerzeBalicky = new List<string>();
            for (int j = 0; j < args.Length; j++)
            {
                if (j + 1 < args.Length) UploadVerzeBalicky.Add(args[j]);
                else UploadVerze = args[j];
            }
        }

        /// <summary>
        /// Case-insensitive lookup by file name in the local Instal.xml table; it returns null
        /// before that table is loaded or when there is no match.
        /// </summary>
        private DataRow GetLocalRow(string soubor)
        {
            if (LocalInstalXmlTable != null)
                foreach (DataRow r in LocalInstalXmlTable.Rows)
                {
                    if (((string)r["Soubor"]).ToUpper() != soubor.ToUpper()) continue;
                    return r;
                }
            return null;
        }

        /// <summary>
        /// Looks up the server's main table first and then its extra table, returning the first
        /// case-insensitive match or null.
        /// </summary>
        private DataRow GetRow(string soubor)
        {
            if (InstalXmlTable != null)
                foreach (DataRow r in InstalXmlTable.Rows)
                {
                    if (((string)r["Soubor"]).ToUpper() != soubor.ToUpper()) continue;
                    return r;
                }
            if (ExtraTable != null)
                foreach (DataRow r in ExtraTable.Rows)
                {
                    if (((string)r["Soubor"]).ToUpper() != soubor.ToUpper()) continue;
                    return r;
                }
            return null;
        }

        private DataTable LocalInstalXmlTable;
        private DataTable InstalXmlTable;
        private DataTable ExtraTable;

        /// <summary>
        /// Uploads every file matching the expanded pattern. It skips FTP transfer for files whose
        /// MD5 equals the server's and unpacks listed packages into UploadVerze.
        /// </summary>
        private void CmdUpload(string src)
        {
            // Loaded once per run from Target\Instal.xml, so Target must be set before the first
            // Upload line; a missing file throws.
            if (LocalInstalXmlTable == null)
            {
                LocalInstalXmlTable = VytvorBalicek.VytvorXml();
                string f = Path.Combine(Target, "Instal.xml");
                LocalInstalXmlTable.ReadXml(f);
            }

            // The server listing is fetched only once. If the download fails the tables are
            // already created but empty, so no later retry happens and every file counts as
            // changed.
            if (InstalXmlTable == null)
            {
                InstalXmlTable = VytvorBalicek.VytvorXml();
                ExtraTable = VytvorBalicek.VytvorExtra();
                try
                {
                    using (ZWebClient client = new ZWebClient())
                    {
                        client.Credentials = new NetworkCredential(User, Pass);
                        string ins = UploadFtp;
                        ins = Path.Combine(ins, "instal.xml");
                        // Path.Combine inserts a backslash on Windows, so backslashes are turned
                        // into URL slashes.
                        ins = ins.Replace("\\", "/");
                        Output.Print("GET {0}", ins);
                        Byte[] insXml = client.DownloadData(new Uri(ins));
                        using (MemoryStream ms = new MemoryStream(insXml))
                        {
                            InstalXmlTable.ReadXml(ms);
                        }
                        // The same downloaded bytes are read a second time through a fresh stream,
                        // because the first ReadXml consumed the previous one.
                        using (MemoryStream ms = new MemoryStream(insXml))
                        {
                            ExtraTable.ReadXml(ms);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Output.Print("Nelze stáhnout instal.xml: {0}", ex.Message);
                }
            }
            
            src = src.ExpandujPromenne(NahrazeniPromennych);
            string path = Path.GetDirectoryName(src);
            string wild = Path.GetFileName(src);

            // The directory comes from the expanded pattern without GetFullPath, so a relative
            // pattern resolves against the current directory.
            string[] files = Directory.GetFiles(path, wild);
            foreach (string file in files)
            {
                if (!String.IsNullOrEmpty(UploadDisk))
                {
                    string dst = UploadDisk;
                    if (Directory.Exists(dst)) dst = Path.Combine(dst, Path.GetFileName(file));
                    Output.Print("Disk  '{0}' → '{1}'", file, dst);
                    File.Copy(file, dst, true);
                }
                if (!String.IsNullOrEmpty(UploadFtp))
                {
                    string url = UploadFtp;
                    url = Path.Combine(url, Path.GetFileName(file));
                    url = url.Replace("\\", "/");
                    string md5;
                    // Uses the MD5 already recorded in the local Instal.xml when the file is
                    // listed there, avoiding a hash of the file, and computes it only for unlisted
                    // files.
                    DataRow localRow = GetLocalRow(Path.GetFileName(file));
                    if (localRow != null)
                    {
                        md5 = (string)localRow["Md5Sum"];
                    }
                    else
                    {
                        md5 = Misc.MD5SumFile(file);
                    }
                    bool stejnyMd5 = false;
                    DataRow row = GetRow(Path.GetFileName(file));
                    if (row != null)
                    {
                        string md5Serveru = (string)row["Md5Sum"];
                        // Exact string comparison, so hashes differing only in letter case count
                        // as different and cause an upload.
                        if (md5 == md5Serveru)
                        {
                            Output.Print("FTP   '{0}' stejný MD5", file);
                            stejnyMd5 = true;
                        }
                        else
                            Output.Print("FTP   '{0}' jiny MD5", file);
                    }
                    if (!stejnyMd5)
                    {
                        Output.Print("FTP   '{0}' → '{1}'", file, url);
                        // Each changed file gets its own client and is uploaded with the FTP STOR
                        // method.
                        using (ZWebClient client = new ZWebClient())
                        {
                            client.Credentials = new NetworkCredential(User, Pass);
                            client.UploadProgressChanged += new UploadProgressChangedEventHandler(client_UploadProgressChanged);
                            client.UploadFileCompleted += new UploadFileCompletedEventHandler(client_UploadFileCompleted);
                            this.Bezi = true;
                            client.UploadFileAsync(new Uri(url), "STOR", file);
                            // Waits for the async upload while pumping Windows messages every 200
                            // ms, which lets the progress handler update the UI. The loop ends
                            // only when the completed handler clears Bezi.
                            while (Bezi)
                            {
                                Application.DoEvents();
                                Thread.Sleep(200);
                            }
                            // An upload failure is rethrown here and aborts the remaining files
                            // and the script.
                            if (ChybaUploadu != null) throw ChybaUploadu;
                        }
                    }
                }
                if (!String.IsNullOrEmpty(UploadVerze))
                {                    
                    string jmeno = Path.GetFileNameWithoutExtension(file);
                    // Matching uses the file name without extension, so Klient.zip is unpacked
                    // when Klient was listed in UploadVerze.
                    if (UploadVerzeBalicky.Contains(jmeno))
                    {
                        Output.Print("Unzip '{0}' → '{1}'", file, UploadVerze);
                        using (ZipStorer s = ZipStorer.Open(file, FileAccess.Read))
                        {
                            List<ZipStorer.ZipFileEntry> entries = s.ReadCentralDir();
                            foreach (ZipStorer.ZipFileEntry ze in entries)
                            {
                                string cil = Path.Combine(UploadVerze, ze.FilenameInZip);
                                // Entries named placeholder are skipped, so they are never written
                                // to the version directory.
                                if (Path.GetFileName(cil) == "placeholder") continue;
                                cil = Path.GetFullPath(cil);
                                s.ExtractFile(ze, cil);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called when the async upload finishes; storing the error before clearing Bezi makes it
        /// visible to CmdUpload once its wait loop ends.
        /// </summary>
        void client_UploadFileCompleted(object sender, UploadFileCompletedEventArgs e)
        {
            ChybaUploadu = e.Error;
            Bezi = false;
        }

        /// <summary>
        /// Forwards the percentage and byte counts of the running upload to the output.
        /// </summary>
        void client_UploadProgressChanged(object sender, UploadProgressChangedEventArgs e)
        {
            Output.ProgressPercent = e.ProgressPercentage;
            Output.ProgressBytes(e.BytesSent, e.TotalBytesToSend);
        }

        /// <summary>
        /// Requires a prior MailTo line. MailFrom is used as given, while the subject and body are
        /// variable-expanded, so CRLF can break lines and TARGET or INSTALURL can be inserted.
        /// </summary>
        private void CmdSendMail()
        {
            if (MailTo == null) throw new Exception("Není vyplněný MailTo");
            MailMessage msg = new MailMessage();
            msg.From = new MailAddress(MailFrom);
            // Every MailTo argument becomes a separate recipient.
            foreach (string m in MailTo) msg.To.Add(m);
            msg.Subject = MailSubject.ExpandujPromenne(NahrazeniPromennych);
            msg.Body = MailBody.ExpandujPromenne(NahrazeniPromennych);

            XWSMailClient client = new XWSMailClient();
            client.Send(msg);

            // The sent message is echoed to the output only after Send returns, so a send failure
            // prints nothing here.
            Output.Print("Mail {0} -> {1}", MailFrom, String.Join(" ", MailTo));
            Output.Print("Subj: {0}", msg.Subject);
            Output.Print("{0}", msg.Body);
        }
    }
}
