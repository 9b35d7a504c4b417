/*
 * Builds an XML inventory of the distribution folder that holds the target XML file. Each ZIP
 * package gets a row taken from its embedded APINFO.XML, and each EXE, PEM and SLOZENKY.ZIP gets a
 * row in a second table; both tables store size, MD5 and write time. Rows from the previous XML
 * are reused for files whose write time is unchanged, so checksums are recomputed only for new or
 * modified files. The result is written with a title row and a stylesheet instruction, and a CSS
 * file from resources is placed beside it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.IO;
using Mivezo.Provis.Knihovny;
using Mivezo.ProvisInstalNet.VytvorBal;
using Mivezo.ProvisInstalNet.Properties;
using System.Xml;

namespace Mivezo.ProvisInstalNet.VytvorInstalaci
{
    /// <summary>
    /// Vytvoří XML soubor obsahující informace o distribuci programu ProMIVEZO 
    /// (o složkách a souborech seřazených v různých balíčcích).
    /// </summary>
    public class VytvorInstalXml : IAkce
    {
        private IOutput Output;
        private string InstalXml;

        /// <summary>
        /// Konstruktor s jedním parametrem nutným pro další běh.
        /// </summary>
        /// <param name="instalXml">Relativní cesta k tvořenému XML souboru.</param>
        public VytvorInstalXml(string instalXml)
        {
            InstalXml = instalXml;
        }
        /// <summary>
        /// Metoda provádí vlastní práci při tvoření XML souboru.
        /// </summary>
        /// <param name="output">Objekt pro ukládání protokolu.</param>
        public void DoIt(IOutput output)
        {
            // The previous XML is loaded before it is overwritten at the end, so it can serve as a
            // cache. If it does not exist, both tables stay empty and every file is hashed.
            DataTable puvodniExtra = VytvorBalicek.VytvorExtra();
            DataTable puvodniBalicky = VytvorBalicek.VytvorXml();
            if (File.Exists(InstalXml))
            {
                puvodniExtra.ReadXml(InstalXml);
                puvodniBalicky.ReadXml(InstalXml);
            }

            Output = output;
            // Only the top level of the XML file's own directory is scanned, both for packages and
            // for extra files.
            string adresar = Path.GetDirectoryName(Path.GetFullPath(InstalXml));
            adresar = Path.GetFullPath(adresar);
            // Projít všechny ZIP soubory.
            string[] zips = System.IO.Directory.GetFiles(adresar, "*.ZIP",
                    System.IO.SearchOption.TopDirectoryOnly);

            DataTable balicky = VytvorBalicek.VytvorXml();
            foreach (string zipFile in zips)
            {
                // SLOZENKY.ZIP is excluded here because it is listed with the extra files further
                // down.
                if (System.IO.Path.GetFileName(zipFile).ToUpper() == "SLOZENKY.ZIP") continue;
                Output.Print("Balíček {0}", zipFile);
                FileInfo fi = new FileInfo(zipFile);
                if (puvodniBalicky != null)
                {
                    DataRow br = (from r in puvodniBalicky.Rows.Cast<DataRow>()
                                  where r.Field<string>("Soubor").ToUpper() ==
                                        System.IO.Path.GetFileName(zipFile).ToUpper()
                                  select r).FirstOrDefault();
                    // The cached row is reused only when its Zapis column holds a DateTime exactly
                    // equal to the file's current LastWriteTime. A file rewritten with identical
                    // content still has a new time and is hashed again.
                    if (br != null && br["Zapis"] is DateTime && (DateTime)br["Zapis"] == fi.LastWriteTime)
                    {

                        DataRow rr = balicky.NewRow();
                        // Copying every column preserves the cached size, checksum and package
                        // metadata without reopening the ZIP.
                        foreach (DataColumn col in balicky.Columns)
                        {
                            rr[col.ColumnName] = br[col.ColumnName];
                        }
                        balicky.Rows.Add(rr);
                        continue;
                    }
                }
                // The checksum covers the whole ZIP file, not just the extracted metadata.
                string md5 = Misc.MD5SumFile(zipFile);
                using (ZipStorer zip = ZipStorer.Open(zipFile, FileAccess.Read))
                {
                    List<ZipStorer.ZipFileEntry> dir = zip.ReadCentralDir();
                    foreach (ZipStorer.ZipFileEntry entry in dir)
                    {
                        // The name must match exactly apart from case, so an APINFO.XML stored
                        // inside a subfolder of the archive has a longer name and is not picked
                        // up.
                        if (entry.FilenameInZip.ToUpper() != "APINFO.XML") continue;
                        // The entry is extracted to a temporary file because DataTable.ReadXml is
                        // given a path here; the file is deleted once it has been read.
                        string tempFileName = System.IO.Path.GetTempFileName();
                        zip.ExtractFile(entry, tempFileName);
                        DataTable tab = new DataTable("SeznApl");
                        tab.ReadXml(tempFileName);
                        foreach (DataRow row in tab.Rows)
                        {
                            DataRow rr = balicky.NewRow();
                            foreach (DataColumn c in balicky.Columns)
                            {
                                // Columns missing from APINFO.XML are skipped and keep the row's
                                // default value.
                                if (tab.Columns[c.ColumnName] == null)
                                    continue;
                                rr[c.ColumnName] = row[c.ColumnName];
                                if (c.ColumnName == "Nazev2")
                                {
                                    // For Nazev2, the text is cut with '(' by ZString.StripFrom
                                    // and trailing whitespace is trimmed.
                                    rr["Nazev2"] = ZString.StripFrom((string)row["Nazev2"], new char[] { '(' }).TrimEnd();
                                }
                            }
                            rr["Velikost"] =  fi.Length;
                            rr["Md5Sum"] = md5;
                            rr["Zapis"] = fi.LastWriteTime;
                            balicky.Rows.Add(rr);
                            // Only the first row of APINFO.XML is used. A ZIP with no APINFO.XML
                            // entry, or with an empty one, gets no row in the output.
                            break;
                        }
                        File.Delete(tempFileName);
                        // Any later APINFO.XML entries in the same archive are ignored.
                        break;
                    }
                }
            }

            //Zpracujeme ostatní soubory (typicky instalační soubory a složenky)
            List<string> souborList = new List<string>();
            // Extra files are processed in this order: all EXE files, then PEM files, then
            // SLOZENKY.ZIP.
            souborList.AddRange(Directory.GetFiles(adresar, "*.EXE", SearchOption.TopDirectoryOnly));
            souborList.AddRange(Directory.GetFiles(adresar, "*.PEM", SearchOption.TopDirectoryOnly));
            souborList.AddRange(Directory.GetFiles(adresar, "SLOZENKY.ZIP", SearchOption.TopDirectoryOnly));

            DataTable extra = VytvorBalicek.VytvorExtra();
            foreach (string exSoubor in souborList)
            {
                Output.Print("Extra soubor {0}", exSoubor);
                FileInfo fi = new FileInfo(exSoubor);
                // The new row is created before the cache check, so both the reuse path and the
                // hashing path fill the same row.
                DataRow rr = extra.NewRow();
                if (puvodniExtra != null)
                {
                    DataRow r = (from rw in puvodniExtra.Rows.Cast<DataRow>()
                                 where rw.Field<string>("Soubor").ToUpper() ==
                                     System.IO.Path.GetFileName(exSoubor).ToUpper()
                                 select rw).FirstOrDefault();
                    if (r != null && r["Zapis"] is DateTime && (DateTime)r["Zapis"] == fi.LastWriteTime)
                    {

                        rr["Soubor"] = System.IO.Path.GetFileName(exSoubor);
                        rr["Velikost"] = r["Velikost"];
                        rr["Md5Sum"] = r["Md5Sum"];
                        rr["Zapis"] = r["Zapis"];
                        extra.Rows.Add(rr);
                        continue;
                    }
                }
                string md5 = Misc.MD5SumFile(exSoubor);
                rr["Soubor"] = System.IO.Path.GetFileName(exSoubor);
                rr["Velikost"] = fi.Length;
                rr["Md5Sum"] = md5;
                rr["Zapis"] = fi.LastWriteTime;
                extra.Rows.Add(rr);
            }

            Output.Print("");
            Output.Print("");

            XmlWriterSettings ss = new XmlWriterSettings();
            ss.Indent = true;

            DataTable tabTitle = new DataTable("Title");
            DataSet ds = new DataSet("DocumentElement");
            ds.Tables.Add(tabTitle);
            tabTitle.Columns.Add("Title");
            tabTitle.Rows.Add(tabTitle.NewRow());
            // The title carries the current local date in day.month.year form, so it changes on
            // every run even when no file changed.
            tabTitle.Rows[0]["Title"] = string.Format("Obsah instalace programu ProMIVEZO.Net ze dne {0:dd.MM.yyyy}", DateTime.Now);

            ds.Tables.Add(balicky);
            ds.Tables.Add(extra);
            // Writing replaces the file that was read at the start as the cache.
            using (XmlWriter writer = XmlWriter.Create(InstalXml, ss))
            {
                writer.WriteProcessingInstruction("xml-stylesheet", "type=\"text/css\" href=\"instal.css\"");
                // IgnoreSchema writes data only, so the next run can read it back only into tables
                // whose names and columns match what VytvorBalicek creates.
                ds.WriteXml(writer, XmlWriteMode.IgnoreSchema);
            }
            Output.Print("Zapsán soubor {0}", InstalXml);
            // The CSS file takes the XML's path and base name with a .css extension.
            string cssFile = System.IO.Path.ChangeExtension(InstalXml, ".css");
            System.IO.File.WriteAllText(cssFile, Resources.instal);
            Output.Print("Zapsán soubor {0}", cssFile);
        }
    }
}
