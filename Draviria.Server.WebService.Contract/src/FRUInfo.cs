/*
 * Groups a server's FRU records for GetFRUInfo into thirteen lists, matching the thirteen FRUType
 * values by name. Four lists hold subclasses of FRUBaseObject that add identifiers and vendor
 * strings. The other nine hold the base type, which has only Type and DeviceId. No member ties a
 * list to its FRUType, so the producer must set Type on each record.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Draviria.Server.WebService.Contract
{
    [DataContract]
    public class FRUInfo
    {
        /// <summary>
        /// Gives every table an empty list, so a server-built object serializes each one as []
        /// rather than null. The deserializer does not run this constructor, so a table missing
        /// from received JSON stays null.
        /// </summary>
        public FRUInfo()
        {
            ChassisTable = new List<FRUChassis>();
            BaseboardTable = new List<FRUBaseboard>();
            PDBTable = new List<FRUPDB>();

            // The tables from here on hold plain FRUBaseObject records, so only Type and DeviceId
            // are written for each entry.
            BPTable = new List<FRUBaseObject>();
            ProductTable = new List<FRUProduct>();
            BaseboardIPMBTable = new List<FRUBaseObject>();
            PowerSupplyTable = new List<FRUBaseObject>();
            PowerCageTable = new List<FRUBaseObject>();
            DIMMTable = new List<FRUBaseObject>();
            HotSwapTable = new List<FRUBaseObject>();
            MeTable = new List<FRUBaseObject>();
            SysInfoTable = new List<FRUBaseObject>();
            ComponentTable = new List<FRUBaseObject>();
        }

        [DataMember]
        public List<FRUChassis> ChassisTable { set; get; }
        [DataMember]
        public List<FRUBaseboard> BaseboardTable { set; get; }
        [DataMember]
        public List<FRUPDB> PDBTable { set; get; }
        [DataMember]
        public List<FRUBaseObject> BPTable { set; get; }
        [DataMember]
        public List<FRUProduct> ProductTable { set; get; }
        [DataMember]
        public List<FRUBaseObject> BaseboardIPMBTable { set; get; }
        [DataMember]
        public List<FRUBaseObject> PowerSupplyTable { set; get; }
        [DataMember]
        public List<FRUBaseObject> PowerCageTable { set; get; }
        [DataMember]
        public List<FRUBaseObject> DIMMTable { set; get; }
        [DataMember]
        public List<FRUBaseObject> HotSwapTable { set; get; }
        [DataMember]
        public List<FRUBaseObject> MeTable { set; get; }
        [DataMember]
        public List<FRUBaseObject> SysInfoTable { set; get; }
        [DataMember]
        public List<FRUBaseObject> ComponentTable { set; get; }
    }

    /// <summary>
    /// Shared part of every record. Subclasses do not set Type, so a new FRUProduct reads as
    /// Chassis, the zero value, until the producer assigns it.
    /// </summary>
    [DataContract]
    public class FRUBaseObject
    {
        [DataMember]
        public FRUType Type { set; get; }
        [DataMember]
        public string DeviceId { set; get; }
    }

    /// <summary>
    /// With no explicit values, members number from zero in declaration order, and the JSON
    /// serializer writes those numbers: Chassis is 0, POWER_SUPPLY is 6 and COMPONENT is 12.
    /// Reordering or inserting members changes what clients receive.
    /// </summary>
    [DataContract]
    public enum FRUType
    {
        [EnumMember]
        Chassis, 
        [EnumMember]
        Baseboard, 
        [EnumMember]
        BaseboardIPMB, 
        [EnumMember]
        Product, 
        [EnumMember]
        PDB, 
        [EnumMember]
        BP,
        [EnumMember]
        POWER_SUPPLY,
        [EnumMember]
        POWER_CAGE,
        [EnumMember]
        DIMM,
        [EnumMember]
        HOT_SWAP_BP_CTLR,
        [EnumMember]
        ME,
        [EnumMember]
        SYSINFO,
        [EnumMember]
        COMPONENT 
    }

    /// <summary>
    /// FRUId is declared separately here and in the three classes below rather than on the base, so
    /// code holding a FRUBaseObject cannot read it.
    /// </summary>
    [DataContract]
    public class FRUProduct : FRUBaseObject
    {
        [DataMember]
        public string ProductName { set; get; }
        [DataMember]
        public string Vendor { set; get; }
        [DataMember]
        public string FRUId { set; get; }
    }

    [DataContract]
    public class FRUChassis : FRUBaseObject
    {
        [DataMember]
        public string FRUId { set; get; }
        [DataMember]
        public string ProductPartNumber { set; get; }
        [DataMember]
        public string ProductType { set; get; }
    }

    [DataContract]
    public class FRUBaseboard : FRUBaseObject
    {
        [DataMember]
        public string FRUId { set; get; }
        [DataMember]
        public string ProductName { set; get; }
        [DataMember]
        public string PartNumber { set; get; }
        [DataMember]
        public string SerialNumber { set; get; }
        [DataMember]
        public string Vendor { set; get; }    
    }

    /// <summary>
    /// Has exactly the members of FRUBaseboard but is a distinct type, filling PDBTable instead.
    /// </summary>
    [DataContract]
    public class FRUPDB : FRUBaseObject
    {
        [DataMember]
        public string FRUId { set; get; }
        [DataMember]
        public string ProductName { set; get; }
        [DataMember]
        public string PartNumber { set; get; }
        [DataMember]
        public string SerialNumber { set; get; }
        [DataMember]
        public string Vendor { set; get; }
    }
}
