// Náhrada knihovny ZipStorer (zip knihovna, kterou NuGet zde nenabízí), postavená nad
// System.IO.Compression.ZipArchive. Obsahuje jen členy, které program volá.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace Mivezo.Provis.Knihovny
{
    public class ZipStorer : IDisposable
    {
        public enum Compression { Store, Deflate }

        public class ZipFileEntry
        {
            public string FilenameInZip;
            internal ZipArchiveEntry Entry;
        }

        private Stream Soubor;
        private ZipArchive Archiv;

        private ZipStorer(Stream soubor, ZipArchiveMode mode)
        {
            Soubor = soubor;
            Archiv = new ZipArchive(soubor, mode);
        }

        /// <summary>
        /// Vytvoří nový archiv; komentář archivu ZipArchive neukládá
        /// </summary>
        public static ZipStorer Create(string path, string comment)
        {
            return new ZipStorer(new FileStream(path, FileMode.Create), ZipArchiveMode.Create);
        }

        public static ZipStorer Open(string path, FileAccess access)
        {
            if (access == FileAccess.Read)
                return new ZipStorer(new FileStream(path, FileMode.Open, FileAccess.Read), ZipArchiveMode.Read);
            return new ZipStorer(new FileStream(path, FileMode.Open, FileAccess.ReadWrite), ZipArchiveMode.Update);
        }

        public void AddFile(Compression method, string pathname, string filenameInZip, string comment)
        {
            using (FileStream fs = File.OpenRead(pathname))
                AddStream(method, filenameInZip, fs, File.GetLastWriteTime(pathname), comment);
        }

        /// <summary>
        /// The comment argument is ignored here, so entries get no comment, whereas ZipStorer
        /// writes it into the entry's central directory record.
        /// </summary>
        public void AddStream(Compression method, string filenameInZip, Stream source, DateTime modTime, string comment)
        {
            ZipArchiveEntry entry = Archiv.CreateEntry(filenameInZip.Replace('\\', '/'),
                method == Compression.Store ? CompressionLevel.NoCompression : CompressionLevel.Optimal);
            entry.LastWriteTime = modTime;
            using (Stream s = entry.Open())
                source.CopyTo(s);
        }

        public List<ZipFileEntry> ReadCentralDir()
        {
            List<ZipFileEntry> list = new List<ZipFileEntry>();
            foreach (ZipArchiveEntry e in Archiv.Entries)
                list.Add(new ZipFileEntry { FilenameInZip = e.FullName, Entry = e });
            return list;
        }

        /// <summary>
        /// Rozbalí položku do souboru, cílový adresář vytvoří
        /// </summary>
        public bool ExtractFile(ZipFileEntry zfe, string filename)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filename)));
            if (zfe.FilenameInZip.EndsWith("/"))
                return true;
            using (Stream s = zfe.Entry.Open())
            using (FileStream fs = new FileStream(filename, FileMode.Create))
                s.CopyTo(fs);
            File.SetLastWriteTime(filename, zfe.Entry.LastWriteTime.DateTime);
            return true;
        }

        public void Close()
        {
            if (Archiv != null)
                Archiv.Dispose();
            if (Soubor != null)
                Soubor.Dispose();
            Archiv = null;
            Soubor = null;
        }

        public void Dispose()
        {
            Close();
        }
    }
}
