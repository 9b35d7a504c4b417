/*
 * Resets the three version strings to empty, then briefly creates a separate application domain
 * with an unrestricted permission set and the current application base, creates an instance of
 * this same class inside it, and unloads that domain.
 */
using System;
using System.Reflection;
using System.Security;
using System.Security.Policy;
using System.Security.Permissions;

namespace Mivezo.ProvisInstalNet.Knihovny {
  public class AppInfo {
    public string VerzeText { get; set; }
    public string SvnBranch { get; set; }
    public string SvnRevision { get; set; }

    public void Load(string fileName) {
      VerzeText = "";
      SvnBranch = "";
      SvnRevision = "";

      AppDomain domain = null;
      try {
        PermissionSet ps = new PermissionSet(PermissionState.Unrestricted);
        AppDomainSetup ads = new AppDomainSetup();
        ads.ApplicationBase = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
        domain = AppDomain.CreateDomain("Trusted Domain", null, ads, ps);
        domain.CreateInstance(Assembly.GetExecutingAssembly().FullName, typeof(AppInfo).FullName);
      } finally {
        // Runs even when instance creation throws; domain stays null only if CreateDomain failed.
        if (domain != null) AppDomain.Unload(domain);
      }
    }
  }
}
