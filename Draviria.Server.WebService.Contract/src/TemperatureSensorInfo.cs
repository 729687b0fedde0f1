/*
 * Reports one temperature sensor for GetTemperatureSensorInfo. It carries location, status, a
 * reading, six thresholds in upper and lower pairs for three levels, and unit and sensor identity
 * fields.
 */
using System;
using System.Runtime.Serialization;

namespace Draviria.Server.WebService.Contract
{
    [DataContract]
    public class TemperatureSensorInfo
    {
        /// <summary>
        /// This constructor does nothing. The deserializer skips constructors anyway, so any setup
        /// added here would not run on the receiving side.
        /// </summary>
        public TemperatureSensorInfo()
        {
        }

        [DataMember]
        public string BladeIP { get; set; }
        [DataMember]
        public int Index { get; set; }
        [DataMember]
        public string Location { get; set; }
        /// <summary>
        /// Reading and SensorValue are independent doubles; nothing here derives one from the
        /// other.
        /// </summary>
        [DataMember]
        public double Reading { get; set; }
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
        [DataMember]
        public double LowerNoneRecoverableThreshold { get; set; }
        [DataMember]
        public string Unit { get; set; }
        [DataMember]
        public double SensorValue { get; set; }
        [DataMember]
        public string SensorType { get; set; }
        [DataMember]
        public string SensorTag { get; set; }
        /// <summary>
        /// The sensor id is a double here, not an integer.
        /// </summary>
        [DataMember]
        public double SensorId { get; set; }
    }
}
