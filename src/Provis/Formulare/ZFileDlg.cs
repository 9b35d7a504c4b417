/*
 * Builds preconfigured save, open and folder dialogs without showing them, so the caller still
 * calls ShowDialog and reads the result. Save and Open read dirOrFile the same way: an existing
 * directory becomes the starting folder, and any other non-empty value is split into a folder and
 * a proposed file name.
 */
using System;
using System.Windows.Forms;

namespace Mivezo.Provis.Formulare
{
	/// <summary>
	/// Statické metody pro práci s dialogy
	/// </summary>
	public class ZFileDlg
	{
		/// <summary>
		/// Vrací SaveFileDialog
		/// </summary>
		public static SaveFileDialog Save(string filter, string dirOrFile)
		{
			SaveFileDialog dlg = new SaveFileDialog();
			dlg.Filter = filter;

			// A null or empty path leaves the dialog's default folder and name.
			if(!String.IsNullOrEmpty(dirOrFile))
			{
				if(System.IO.Directory.Exists(dirOrFile))
				{
					dlg.InitialDirectory = dirOrFile;
				}
				else
				{
					// Example: "C:\data\out.csv" is not an existing directory, so the folder
					// becomes "C:\data" and the name "out.csv".
					dlg.InitialDirectory = System.IO.Path.GetDirectoryName(dirOrFile);
					dlg.FileName	= System.IO.Path.GetFileName(dirOrFile);
				}
			}
			// The process's current directory is put back after the dialog closes, so relative
			// paths elsewhere keep working.
			dlg.RestoreDirectory = true;
			// Choosing an existing file gives no confirmation, so the caller decides what to do
			// with it.
			dlg.OverwritePrompt = false;
			return dlg;
		}

		/// <summary>
		/// Vrací OpenFileDialog
		/// </summary>
		public static OpenFileDialog Open(string filter, string dirOrFile)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = filter;

			if(!String.IsNullOrEmpty(dirOrFile))
			{
				if(System.IO.Directory.Exists(dirOrFile))
				{
					dlg.InitialDirectory = dirOrFile;
				}
				else
				{
					dlg.InitialDirectory = System.IO.Path.GetDirectoryName(dirOrFile);
					dlg.FileName	= System.IO.Path.GetFileName(dirOrFile);
				}
			}
			dlg.RestoreDirectory = true;
			return dlg;
		}

        public static FolderBrowserDialog Directory()
        {
            return new FolderBrowserDialog();
        }
	}	//--- konec třídy

}
