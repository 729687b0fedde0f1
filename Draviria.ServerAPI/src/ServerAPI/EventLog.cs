/*
 * Represents one event log entry, holding its type, source, severity, header, message, timestamp
 * and numeric code. The values are stored exactly as set, and none of them are parsed or checked.
 */
using System;

namespace Draviria.ServerAPI
{
    public class EventLog
    {
        #region private members
        private String eventMessage;
        private String header;
        private String severity;
        private String source;
        private String type;
        /// <summary>
        /// The timestamp is a String rather than a DateTime, so its format is whatever the producer
        /// supplied, and ordering entries by it would compare text rather than times.
        /// </summary>
        private String logDateTime;
        /// <summary>
        /// An unset code reads as 0.
        /// </summary>
        private Int32 eventId;
        #endregion

        #region Public Methods
        public String Type
        {
            get { return type; }
            set { type = value; }
        }

        public String Source
        {
            get { return source; }
            set { source = value; }
        }

        public String Severity
        {
            get { return severity; }
            set { severity = value; }
        }

        public String Header
        {
            get { return header; }
            set { header = value; }
        }

        public String EventMessage
        {
            get { return eventMessage; }
            set { eventMessage = value; }
        }

        public String LogDateTime
        {
            get { return logDateTime; }
            set { logDateTime = value; }
        }

        /// <summary>
        /// EventCode is the public name for the eventId field.
        /// </summary>
        public Int32 EventCode
        {
            get { return eventId; }
            set { eventId = value; }
        }
        #endregion
    }
}
