/*
 * Describes one memory slot of a blade for GetMemoryInfo, keyed by BladeId like CPUInfo.
 */
using System;
using System.Runtime.Serialization;

namespace Draviria.Server.WebService.Contract
{
    [DataContract]
    public class MemoryInfo
    {
        [DataMember]
        public string BladeId { get; set; }
        [DataMember]
        public int Index { get; set; }
        [DataMember]
        public int Slot { get; set; }
        [DataMember]
        public string Model { get; set; }
        [DataMember]
        public string Speed { get; set; }
        [DataMember]
        public string Size { get; set; }
        [DataMember]
        public string Label { get; set; }
        /// <summary>
        /// An unset flag serializes as false, meaning not present; Speed and Size stay unparsed
        /// text.
        /// </summary>
        [DataMember]
        public bool IsPresent { get; set; }
    }
}
