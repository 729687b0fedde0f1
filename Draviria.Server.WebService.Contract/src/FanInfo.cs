/*
 * Reports one fan for GetFanInfo: its location, a speed reading as a double, status text, and six
 * threshold limits, an upper and a lower one for each of three levels.
 */
using System;
using System.Runtime.Serialization;

namespace Draviria.Server.WebService.Contract
{
    [DataContract]
    public class FanInfo
    {
        [DataMember]
        public int Index { get; set; }
        [DataMember]
        public string BladeIP { get; set; }
        [DataMember]
        public string Location { get; set; }
        [DataMember]
        public double Speed { get; set; }
        [DataMember]
        public string Status { get; set; }
        [DataMember]
        public double UpperCriticalThreshold { get; set; }
        [DataMember]
        public double LowerCriticalThreshold { get; set; }
        [DataMember]
        public double UpperNoneCriticalThreshold { get; set; }
        [DataMember]
        public double LowerNoneCriticalThreshold { get; set; }
        [DataMember]
        public double UpperNoneRecoverableThreshold { get; set; }
        /// <summary>
        /// Thresholds that are never set serialize as 0, which clients cannot tell apart from a
        /// real zero limit.
        /// </summary>
        [DataMember]
        public double LowerNoneRecoverableThreshold { get; set; }
    }
}
