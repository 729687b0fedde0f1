/*
 * Storage management enums. default(DriveType) is Unknown, and Pooltype and MgtMode default to
 * their first members.
 */
using System.ComponentModel;

namespace Draviria.Storage.Management
{
  public enum DriveType
  {
    Unknown,
    FC,
    SATA,
    SAS,
    SSD,
    BD,
    SASSED,
    NLSAS,
    SASSFF,
    SSDSFF,
    HYBRID
  };

  public enum Pooltype
  {
    HDP,
    HDT
  }

  public enum MgtMode
  {
    Manual,
    Auto
  }

  /// <summary>
  /// The Description text differs from the member name, for example VMEXT versus "VMware
  /// Extension".
  /// </summary>
  public enum HOSTMODE
  {
    [Description("Standard")]
    STANDARD,
    [Description("VMware")]
    VMWARE,
    [Description("HP")]
    HP,
    [Description("OpenVMS")]
    OPENVMS,
    [Description("Tru64")]
    TRU64,
    [Description("Solaris")]
    SOLARIS,
    [Description("NetWare")]
    NETWARE,
    [Description("Windows")]
    WINDOWS,
    [Description("AIX")]
    AIX,
    [Description("VMware Extension")]
    VMEXT,
    [Description("Windows Extension")]
    WINEXT,
    [Description("UVM")]
    UVM,
    [Description("WolfPack")]
    WPACK,
    [Description("TresPass")]
    TRESPASS
  };

  /// <summary>
  /// Each level is its own bit, from 0x1 to 0x80; UNKNOWN is zero. RAID10's Description is
  /// "RAID1+0", not its name.
  /// </summary>
  public enum RAID_LEVEL
  {
    [Description("UNKNOWN")]
    UNKNOWN = 0x0,
    [Description("RAID0")]
    RAID0 = 0x1,
    [Description("RAID1")]
    RAID1 = 0x2,
    [Description("RAID3")]
    RAID3 = 0x4,
    [Description("RAID5")]
    RAID5 = 0x8,
    [Description("RAID6")]
    RAID6 = 0x10,
    [Description("RAID1+0")]
    RAID10 = 0x20,
    [Description("RAIDB")]
    RAIDB = 0x40,
    [Description("NA")]
    NA = 0x80,
  }
}
