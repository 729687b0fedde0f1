/*
 * Carries one sensor reading for a blade, with its current value, four threshold values, type,
 * unit, status and tag. The values are stored as set, and nothing here checks that the reading
 * falls inside the thresholds or that the thresholds are in order.
 */
using System;

namespace Draviria.ServerAPI
{
    public class SensorInfo
    {
        #region Member Variables
        string bladeId;
        /// <summary>
        /// The sensor has two identifiers, the double sensorId and the Int32 sensorNumber, and they
        /// are stored independently with nothing to keep them consistent.
        /// </summary>
        double sensorId;
        /// <summary>
        /// The reading and all thresholds are doubles that default to 0, so an unset threshold
        /// cannot be told apart from a threshold of zero.
        /// </summary>
        double sensorValue;
        /// <summary>
        /// Four limits are kept: a lower and a higher critical limit, and a lower and a higher
        /// non-critical limit.
        /// </summary>
        double sensorLowerCriticalValue;
        double sensorHigherCriticalValue;
        double sensorLowerNonCriticalValue;
        double sensorHigherNonCriticalValue;
        string sensorType;
        /// <summary>
        /// The unit is free text describing sensorValue and the thresholds, and the class applies
        /// no conversion.
        /// </summary>
        string unit;
        /// <summary>
        /// The status is free text, and it is not derived from comparing sensorValue with the
        /// thresholds.
        /// </summary>
        string sensorStatus;
        string sensorTag;
        Int32 sensorNumber;
        #endregion

        #region Public API
        
        public double SensorLowerCriticalValue
        {
            get { return sensorLowerCriticalValue; }
            set { sensorLowerCriticalValue = value; }
        }
        public double SensorHigherCriticalValue
        {
            get { return sensorHigherCriticalValue; }
            set { sensorHigherCriticalValue = value; }
        }
        public double SensorLowerNonCriticalValue
        {
            get { return sensorLowerNonCriticalValue; }
            set { sensorLowerNonCriticalValue = value; }
        }
        public double SensorHigherNonCriticalValue
        {
            get { return sensorHigherNonCriticalValue; }
            set { sensorHigherNonCriticalValue = value; }
        }
        public double SensorValue
        {
            get { return sensorValue; }
            set { sensorValue = value; }
        }
        public Int32 SensorNumber
        {
            get { return sensorNumber; }
            set { sensorNumber = value; }
        }
        public double SensorId
        {
            get { return sensorId; }
            set { sensorId = value; }
        }
        public string BladeId
        {
            get { return bladeId; }
            set { bladeId = value; }
        }
        public string SensorType
        {
            get { return sensorType; }
            set { sensorType = value; }
        }
        public string SensorTag
        {
            get { return sensorTag; }
            set { sensorTag = value; }
        }
        public string Unit
        {
            get { return unit; }
            set { unit = value; }
        }
        public string SensorStatus
        {
            get { return sensorStatus; }
            set { sensorStatus = value; }
        }
        #endregion
        
    }
}
