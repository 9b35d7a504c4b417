using System;
using System.ServiceProcess;
using System.Windows.Forms;

namespace Mivezo.Provis.Knihovny {
  /// <summary>
  /// Flags which specify an instruction to shutdown the system.
  /// </summary>
  [Flags]
  public enum ExitWindows : uint {
    // ONE of the following five:
    LogOff = 0x00,
    /// <summary>
    /// Exactly one of these five values is chosen; LogOff is zero, so it is the value when none is
    /// set.
    /// </summary>
    ShutDown = 0x01,
    Reboot = 0x02,
    PowerOff = 0x08,
    RestartApps = 0x40,
    // plus AT MOST ONE of the following two:
    Force = 0x04,
    ForceIfHung = 0x10,
  }

  /// <summary>
  /// Bitmask values which specify the circumstance under which this shutdown
  /// is taking place (and which makes certain further bitmask arguments legal).
  /// </summary>
  [Flags]
  public enum ShutdownReason : uint {
    /// <summary>
    /// Major reasons occupy the upper sixteen bits and minor reasons the lower ones, so one of each
    /// is OR-ed together, e.g. MajorSoftware | MinorUpgrade gives 0x00030003.
    /// </summary>
    MajorApplication = 0x00040000,
    MajorHardware = 0x00010000,
    MajorLegacyApi = 0x00070000,
    MajorOperatingSystem = 0x00020000,
    /// <summary>
    /// Zero value, so it is what remains when no major reason bit is set.
    /// </summary>
    MajorOther = 0x00000000,
    MajorPower = 0x00060000,
    MajorSoftware = 0x00030000,
    MajorSystem = 0x00050000,

    MinorBlueScreen = 0x0000000F,
    MinorCordUnplugged = 0x0000000b,
    MinorDisk = 0x00000007,
    MinorEnvironment = 0x0000000c,
    MinorHardwareDriver = 0x0000000d,
    MinorHotfix = 0x00000011,
    MinorHung = 0x00000005,
    MinorInstallation = 0x00000002,
    MinorMaintenance = 0x00000001,
    MinorMMC = 0x00000019,
    MinorNetworkConnectivity = 0x00000014,
    MinorNetworkCard = 0x00000009,
    MinorOther = 0x00000000,
    MinorOtherDriver = 0x0000000e,
    MinorPowerSupply = 0x0000000a,
    MinorProcessor = 0x00000008,
    MinorReconfig = 0x00000004,
    MinorSecurity = 0x00000013,
    MinorSecurityFix = 0x00000012,
    MinorSecurityFixUninstall = 0x00000018,
    MinorServicePack = 0x00000010,
    MinorServicePackUninstall = 0x00000016,
    MinorTermSrv = 0x00000020,
    MinorUnstable = 0x00000006,
    MinorUpgrade = 0x00000003,
    MinorWMI = 0x00000015,

    /// <summary>
    /// The flag bits sit above both reason fields and can be added to any combination.
    /// </summary>
    FlagUserDefined = 0x40000000,
    FlagPlanned = 0x80000000
  };

  public struct LUID {
    public Int64 LowPart;
    public Int64 HighPart;
  }

  public struct LUID_AND_ATTRIBUTES {
    public LUID Luid;
    public Int64 Attributes;
  }

  /// <summary>
  /// Holds a single privilege entry inline; PrivilegeCount describes how many entries follow.
  /// </summary>
  public struct TOKEN_PRIVILEGES {
    public Int32 PrivilegeCount;
    public LUID_AND_ATTRIBUTES Privileges;
  }
}
