using System;
using System.Collections.Generic;
using System.ServiceProcess;
using Mivezo.Provis.Knihovny;

namespace Mivezo.ProvisInstalNet.Knihovny {
  public class Sluzba {
    /// <summary>
    /// Přečte seznam Windows služeb začínajících 'Mivezo'.
    /// </summary>
    /// <param name="filtrDatovaOblast">Pokud je uveden, kontroluje se datová oblast, je nutno zadat ve tvaru Provis.App.DatovaOblast</param>
    public static ServiceController[] GetMivezoSluzby(string filtrDatovaOblast) {
      List<ServiceController> sluzby = new List<ServiceController>();

      ServiceController[] vs = ServiceController.GetServices();
      foreach (ServiceController sluzba in vs) {
        // Case-insensitive prefix match: the name is upper-cased before comparing with "MIVEZO".
        if (!sluzba.ServiceName.ToUpper().StartsWith("MIVEZO"))
          continue;
        // A null filter skips the registry lookup and keeps every matching service.
        if (filtrDatovaOblast != null) {
          string doAppJmeno = Registr.CtiLmStr("SYSTEM\\CurrentControlSet\\services\\" + sluzba.ServiceName, "DatovaOblast");
          // A service without a DatovaOblast value is excluded whenever a filter is given;
          // comparison is exact and case-sensitive.
          if (doAppJmeno == null || doAppJmeno != filtrDatovaOblast)
            continue;
        }
        sluzby.Add(sluzba);
      }

      // Sorted by service name so callers get a stable order regardless of enumeration order.
      sluzby.Sort(delegate(ServiceController s1, ServiceController s2) { return String.Compare(s1.ServiceName, s2.ServiceName); });

      return sluzby.ToArray();
    }
  }
}
