/*
 * Starts the installer GUI. It registers two global exception handlers, parses the command line
 * into the public static fields of Program, then chooses one window from the first argument or the
 * parsed options and runs it. Each argument is copied into Args and tested against both the plain
 * switches and the key=value options. Any exception that escapes, including one thrown during
 * parsing, ends in Catch, which shows it and exits with code 1. A normal close of the chosen form
 * exits with code 0.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Mivezo.ProvisInstalNet.VytvorInstalaci;
using System.IO;
using Mivezo.ProvisInstalNet.Knihovny;
using Mivezo.ProvisInstalNet.VytvorBal;
using Mivezo.Provis.Knihovny;

namespace Mivezo.ProvisInstalNet
{
    static class Program
    {
        public static bool Help = false;
        public static bool Zavrit = false;
        public static bool ZNetu = false;

        public static string Dir = null;
        public static string DirBox = null;
        public static string DirVydejOnline = null;
        public static string DirObjednaciBox = null;
        public static string AplCislo = null;
        public static string SerCislo = null;
        public static string User;
        public static string Pass;
        /// <summary>
        /// Tri-state options set from key=value arguments. null means the option was absent, or its
        /// value was something other than 0 or 1 (see BoolQ).
        /// </summary>
        public static bool? Pro;
        public static bool? Zpl;
        public static bool? Zst;
        public static bool? Zvs;
        public static bool? Sql;
        public static bool? Sms;
        public static bool? Sen;
        public static bool? Run;
        public static bool Bat;
        public static bool Upload;
        public static bool Meziverze;
        public static bool Mail;
        /// <summary>
        /// Rebuilt copy of the whole command line: arguments are joined by single spaces, and any
        /// argument containing a space is wrapped in double quotes. For example, /DIR=C:\My Data
        /// becomes "/DIR=C:\My Data".
        /// </summary>
        public static StringBuilder Args = new StringBuilder();
        public static string Nsi;
        /// <summary>
        /// Datový adresář instance pro založení Data_*
        /// </summary>
        public static string Instance;
        /// <summary>
        /// Stays null unless the option value was 0, 1 or 2, which CheckStateQ maps to a
        /// CheckState.
        /// </summary>
        public static CheckState? Kio;
        public static CheckState? Vol;
        public static int? Pid;
        [STAThread]
        static void Main(string[] args)
        {
            // These handlers are registered before parsing, so errors from parsing (for example a
            // non-numeric /PID) reach Catch just as errors from the forms do.
            Application.ThreadException += Application_ThreadException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Each argument is tested against every option, with no else-if between them. /RUN
            // alone sets Run to true, while /RUN=0 or /RUN=1 is handled by the key branch through
            // BoolQ.
            foreach (string arg in args)
            {
                if (Args.Length > 0)
                    Args.Append(' ');
                // Quoting keeps an argument that contains spaces as one unit when Args is read
                // back as a command line.
                if (arg.Contains(' '))
                    Args.AppendFormat( "\"{0}\"", arg);
                else
                    Args.Append(arg);


                // Switches are compared after ToUpper, so /h and /H both work, but the switch must
                // be the whole argument.
                if (arg.ToUpper() == "/H")
                    Help = true;
                if (arg.ToUpper() == "/?")
                    Help = true;
                if (arg.ToUpper() == "/Z")
                    Zavrit = true;
                if (arg.ToUpper() == "/I")
                    ZNetu = true;
                if (arg.ToUpper() == "/BAT")
                    Bat = true;
                if (arg.ToUpper() == "/UPLOAD")
                    Upload = true;
                if (arg.ToUpper() == "/MEZIVERZE")
                    Meziverze = true;
                if (arg.ToUpper() == "/MAIL")
                    Mail = true;
                if (arg.ToUpper() == "/RUN")
                    Run = true;
                string key, val;
                ZString.Split2(arg, '=', out key, out val);
                // When Split2 yields no key, all key=value options below are skipped for this
                // argument.
                if (key == null)
                    continue;

                if (key.ToUpper() == "/DIR")
                    Dir = val;
                if (key.ToUpper() == "/AC")
                    AplCislo = val;
                if (key.ToUpper() == "/SC")
                    SerCislo = val;

                if (key.ToUpper() == "/PRO")
                    Pro = BoolQ(val);
                if (key.ToUpper() == "/ZPL")
                    Zpl = BoolQ(val);
                if (key.ToUpper() == "/ZST")
                    Zst = BoolQ(val);
                if (key.ToUpper() == "/ZVS")
                    Zvs = BoolQ(val);
                if (key.ToUpper() == "/SQL")
                    Sql = BoolQ(val);
                if (key.ToUpper() == "/SMS")
                    Sms = BoolQ(val);
                if (key.ToUpper() == "/SEN")
                    Sen = BoolQ(val);
                if (key.ToUpper() == "/RUN")
                    Run = BoolQ(val);
                if (key.ToUpper() == "/KIO")
                    Kio = CheckStateQ(val);
                if (key.ToUpper() == "/VOL")
                    Vol = CheckStateQ(val);
                if (key.ToUpper() == "/USER")
                    User = val;
                if (key.ToUpper() == "/PASS")
                    Pass = val;
                // int.Parse throws on a missing or non-numeric value. The exception ends in Catch,
                // and the program exits with code 1 before any window opens.
                if (key.ToUpper() == "/PID")
                    Pid = int.Parse(val);

                if (key.ToUpper() == "/NSI")
                    Nsi = val;
                if (key.ToUpper() == "/LOGFILE")
                    Log.SetFileName(val);
                // An empty value leaves Instance unchanged instead of clearing it.
                if (key.ToUpper() == "/INSTANCE")
                    if (!string.IsNullOrEmpty(val))
                        Instance = val;
            }


            // Help wins over everything else. Otherwise the upper-cased first argument decides,
            // and the tests run in order, so supapl.sup is rejected before the general .SUP branch
            // can take it. .PVI and INSTAL.XML only need to occur somewhere in the argument, but
            // .SUP must end it.
            if (Help)
            {
                Application.Run(new HelpForm());
            }
            else if (args.Length > 0 && args[0].ToUpper().Contains(".PVI"))
            {
                IAkce akce = new VytvorBalicek(args[0]);
                Form form = new VytvorInstalForm(akce, Zavrit);
                form.Text = "Vytvoření balíčku";
                Application.Run(form);
            }
            else if (args.Length > 0 && args[0].ToUpper().Contains("SUPAPL.SUP"))
            {
                // This is thrown from Main, so it is reported through
                // CurrentDomain_UnhandledException and Catch, with the full error header and stack
                // trace.
                throw new Exception("Supapl.sup není podporován, nahraďte Ukazka.sup nebo CDNet.sup");
            }
            else if (args.Length > 0 && args[0].ToUpper().EndsWith(".SUP"))
            {
                VytvorSup akce = new VytvorSup(args[0], Upload, User, Pass, Mail, Meziverze);
                Form form = new VytvorInstalForm(akce, Zavrit);
                form.Text = "Vytvoření " + Path.GetFileName(args[0]);
                Application.Run(form);
            }
            else if (args.Length > 0 && args[0].ToUpper().Contains("INSTAL.XML"))
            {
                IAkce akce = new VytvorInstalXml(Path.GetFullPath(args[0]));
                Form form = new VytvorInstalForm(akce, Zavrit);
                form.Text = "Vytvoření Instal.xml";
                Application.Run(form);
            }
            else if (Nsi != null)
            {
                NsiForm frm = new NsiForm();
                frm.Sln = Nsi;
                Application.Run(frm);
            }
            else
            {
                Application.Run(new MainFrame(ZNetu));
            }

            // Runs after the chosen form closes. Exit code 0 marks a normal end, as opposed to
            // code 1 from Catch.
            Environment.Exit(0);
        }

        /// <summary>
        /// Maps "0" to false and "1" to true. Any other text, including null or "true", returns
        /// null, which also overwrites an earlier value given for the same option.
        /// </summary>
        static bool? BoolQ(string value)
        {
            if (value == "0")
                return false;
            if (value == "1")
                return true;
            return null;
        }

        /// <summary>
        /// Same mapping as BoolQ, with "2" added for Indeterminate.
        /// </summary>
        static CheckState? CheckStateQ(string value)
        {
            if (value == "0")
                return CheckState.Unchecked;
            if (value == "1")
                return CheckState.Checked;
            if (value == "2")
                return CheckState.Indeterminate;
            return null;
        }

        static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            Catch(e.Exception);
        }

        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject need not be an Exception. In that case Catch receives null and
            // reports only the header line.
            Catch(e.ExceptionObject as Exception);
        }

        /// <summary>
        /// A BreakException is shown by its message alone. Any other exception is shown after a
        /// header, with the message and stack trace of each exception in its InnerException chain,
        /// outermost first, and a marker line between them. Logging is wrapped in try so a logging
        /// failure cannot stop the message box. The process then exits with code 1 in every case.
        /// </summary>
        private static void Catch(Exception ex)
        {
            StringBuilder sb = new StringBuilder();
            if(ex is BreakException)
            {
                sb.Append(ex.Message);
            }
            else
            {
                sb.AppendFormat("Chyba při běhu programu.\r\n");
                for (Exception inner = ex; inner != null; inner = inner.InnerException)
                {
                    sb.AppendFormat("{0}\r\n\r\n{1}\r\n", inner.Message, inner.StackTrace);
                    if (inner.InnerException != null)
                        sb.AppendFormat("\r\n-------- Vnitřní výjimka --------\r\n");
                }
            }
            try
            {
                Log.Print("CATCH: {0}", sb.ToString());
            }
            catch { }
            MessageBox.Show(sb.ToString(), "Instalátor ProVISu", MessageBoxButtons.OK, MessageBoxIcon.Error);
            Environment.Exit(1);
        }
    }
}
