/*
 * Holds a snapshot of one managed server for AddServer, GetServerInfo and GetAllServers: its
 * addresses, identity, firmware versions, power state and fault flags.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Draviria.Server.WebService.Contract
{
    [DataContract]
    public class ServerInfo
    {
        [DataMember]
        public string ChassisUniqueKey { get; set; }
        [DataMember]
        public string SessionId { get; set; }
        [DataMember]
        public string BladeIP { get; set; }
        [DataMember]
        public string DeviceId { get; set; }
        [DataMember]
        public int PowerOnHours { get; set; }
        [DataMember]
        public string LomIpAddress { get; set; }
        [DataMember]
        public string SystemName { get; set; }
        [DataMember]
        public string SerialNumber { get; set; }
        [DataMember]
        public string MacAddress { get; set; }
        [DataMember]
        public string IntrusionState { get; set; }
        [DataMember]
        public string NetworkMode { get; set; }
        [DataMember]
        public string BMCVersion { get; set; }
        [DataMember]
        public string BiosVersion { get; set; }
        [DataMember]
        public string BmcOS { get; set; }
        [DataMember]
        public string GuestOS { get; set; }
        /// <summary>
        /// The PowerStatus text and the IsPowerOn flag are separate members, and nothing here keeps
        /// them in agreement.
        /// </summary>
        [DataMember]
        public string PowerStatus { get; set; }
        [DataMember]
        public bool IsPowerOn { get; set; }
        [DataMember]
        public bool IsDriveAtFault { get; set; }
        [DataMember]
        public string ChassisFirmwareVersion { get; set; }
        [DataMember]
        public string Model { get; set; }
        [DataMember]
        public string ChassisVendor { get; set; }
        /// <summary>
        /// These two are integers, not lists of the CPUInfo and MemoryInfo types of the same names;
        /// the per-item detail comes from GetCPUInfo and GetMemoryInfo.
        /// </summary>
        [DataMember]
        public int CPUInfo { get; set; }
        [DataMember]
        public int MemoryInfo { get; set; }
        [DataMember]
        public bool IsCoolingFanAtFault { get; set; }
        [DataMember]
        public bool IsLidOn { get; set; }
        /// <summary>
        /// Nothing creates this list, so it serializes as null unless the producer assigns one.
        /// </summary>
        [DataMember]
        public List<string> NicMACs { get; set; }
    }
}
