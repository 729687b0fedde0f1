/*
 * Holds one event log entry for GetEventLogInfo, tied to its server by the BladeIP string.
 */
using System;
using System.Runtime.Serialization;

namespace Draviria.Server.WebService.Contract
{
    [DataContract]
    public class EventLogInfo
    {
        [DataMember]
        public string BladeIP { get; set; }
        [DataMember]
        public string Header { get; set; }
        [DataMember]
        public string Severity { get; set; }
        [DataMember]
        public string Source { get; set; }
        [DataMember]
        public int EventId { get; set; }
        [DataMember]
        public string EventMessage { get; set; }
        /// <summary>
        /// The timestamp travels as a string, so clients get whatever format the producer wrote;
        /// nothing here parses, validates or orders it.
        /// </summary>
        [DataMember]
        public string LogDateTime { get; set; }
        [DataMember]
        public string Type { get; set; }
    }
}
