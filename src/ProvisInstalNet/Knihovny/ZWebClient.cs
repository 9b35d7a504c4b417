using System;
using System.IO;
using System.Net;
using System.Globalization;

namespace Mivezo.ProvisInstalNet.Knihovny {
  /// <summary>
  /// WebClient rozšířen na některé prvky FTP
  /// </summary>
  public class ZWebClient : WebClient {
    public ZWebClient() : base() {
    }

    /// <summary>
    /// Every FTP request made through this client uses active mode; other schemes are returned
    /// unchanged.
    /// </summary>
    protected override WebRequest GetWebRequest(Uri address) {
      WebRequest request = base.GetWebRequest(address);
      if (request is FtpWebRequest)
        ((FtpWebRequest)request).UsePassive = false;
      return request;
    }

    /// <summary>
    /// Vrátí velikost souboru, pokud soubor neexistuje, vrátí -1
    /// </summary>
    public long GetFileSize(Uri address) {
      // Reuses the overridden request factory, so SIZE also runs in active mode.
      WebRequest request = GetWebRequest(address);
      request.Method = "SIZE";
      try {
        using (FtpWebResponse response = (FtpWebResponse)request.GetResponse()) {
          long fileSize = response.ContentLength;
          response.Close();
          return fileSize;
        }
      } catch {
        return -1;
      }
    }

    /// <summary>
    /// Vrátí datum souboru, pokud soubor neexistuje, vyhodí WebException, 
    /// typ exception: new FtpWebResponse(null, "550", "550 The system cannot find the file specified."))
    /// </summary>
    public DateTime GetFileDateTime(Uri address) {
      WebRequest request = GetWebRequest(address);
      request.Method = "MDTM";
      using (FtpWebResponse response = (FtpWebResponse)request.GetResponse()) {
        using (TextReader reader = new StringReader(response.StatusDescription)) {
          // The reply starts with a three-digit code and a space, e.g. "213 20240105143000", so
          // the first four characters are dropped.
          string line = reader.ReadLine().Substring(4);
          DateTime dt = DateTime.ParseExact(line, "yyyyMMddHHmmss", CultureInfo.InvariantCulture.DateTimeFormat);
          // The timestamp is treated as UTC and converted to local time.
          return DateTime.SpecifyKind(dt, DateTimeKind.Utc).ToLocalTime();
        }
      }
    }
  }
}
