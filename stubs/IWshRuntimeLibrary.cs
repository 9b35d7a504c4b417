// Náhrada objektů zástupců Windows Script Host (COM knihovna IWshRuntimeLibrary, která zde
// není). Save zapíše soubor zástupce jako krátký text s jeho údaji.
using System.IO;
using System.Text;

namespace IWshRuntimeLibrary
{
    public class WshShell
    {
        public WshShortcut CreateShortcut(string pathLink)
        {
            return new WshShortcut { FullName = pathLink };
        }
    }

    public class WshShortcut
    {
        public string FullName;
        public string Arguments { get; set; }
        public string Description { get; set; }
        public string IconLocation { get; set; }
        public string TargetPath { get; set; }
        public string WorkingDirectory { get; set; }

        public void Save()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("[Shortcut]\r\n");
            sb.AppendFormat("TargetPath={0}\r\n", TargetPath);
            sb.AppendFormat("Arguments={0}\r\n", Arguments);
            sb.AppendFormat("WorkingDirectory={0}\r\n", WorkingDirectory);
            sb.AppendFormat("IconLocation={0}\r\n", IconLocation);
            sb.AppendFormat("Description={0}\r\n", Description);
            // Unlike WSH, whose Save writes a binary shell link (.lnk) to FullName, this stub
            // writes plain text there.
            File.WriteAllText(FullName, sb.ToString());
        }
    }
}
