/*
 * Describes one processor of a blade for GetCPUInfo. It is keyed by the same BladeId string as
 * BladeInfo and MemoryInfo, and Speed and Version stay unparsed text.
 */
using System;
using System.Runtime.Serialization;

namespace Draviria.Server.WebService.Contract
{
    [DataContract]
    public class CPUInfo
    {
        [DataMember]
        public string BladeId { get; set; }
        [DataMember]
        public int CPUIndex { get; set; }
        [DataMember]
        public int Slot { get; set; }
        [DataMember]
        public string CPUVendor { get; set; }
        [DataMember]
        public string Speed { get; set; }
        [DataMember]
        public string Version { get; set; }

    }
}
