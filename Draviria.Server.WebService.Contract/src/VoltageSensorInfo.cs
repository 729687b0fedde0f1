/*
 * Reports one voltage sensor for GetVoltageSensorInfo. It has the same members as
 * TemperatureSensorInfo but no shared base type, so code handling both must treat them as separate
 * classes.
 */
using System;
using System.Runtime.Serialization;

namespace Draviria.Server.WebService.Contract
{
    [DataContract]
    public class VoltageSensorInfo
    {
        [DataMember]
        public string BladeIP { get; set; }
        [DataMember]
        public int Index { get; set; }
        [DataMember]
        public string Location { get; set; }
        [DataMember]
        public double Reading { get; set; }
        [DataMember]
        public string Status { get; set; }
        /// <summary>
        /// Thresholds that are never set serialize as 0, which clients cannot tell apart from a
        /// real zero limit.
        /// </summary>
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
        [DataMember]
        public double LowerNoneRecoverableThreshold { get; set; }
        /// <summary>
        /// The unit is free text, so clients must read it rather than assume a fixed unit.
        /// </summary>
        [DataMember]
        public string Unit { get; set; }
        [DataMember]
        public double SensorValue { get; set; }
        [DataMember]
        public string SensorType { get; set; }
        [DataMember]
        public string SensorTag { get; set; }
        [DataMember]
        public double SensorId { get; set; }
    }
}
