/*
 * Carries one blade's identity as plain strings for GetBladeInfo. Nothing here validates these
 * values or gives them defaults.
 */
using System.Runtime.Serialization;

namespace Draviria.Server.WebService.Contract
{
    [DataContract]
    public class BladeInfo
    {
        [DataMember]
        public string BladeVendor { get; set; }
        [DataMember]
        public string BladeModelName { get; set; }
        [DataMember]
        public string ProductName { get; set; }
        [DataMember]
        public string SerialNumber { get; set; }
        [DataMember]
        public string BladeId { get; set; }
    }
}
