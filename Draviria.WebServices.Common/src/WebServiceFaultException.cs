using System.Runtime.Serialization;

namespace Draviria.WebServices.Common
{
    /// <summary>
    /// This class is used to encompass error messages that need to be serialized when they are returned as faults.
    /// </summary>
    [DataContract]
    public class WebServiceFaultException
    {
        public WebServiceFaultException(string errorMessage)
        {
            // ErrorCode 0 marks a message that was not explicitly coded; MessageID and
            // OriginalExceptionType start empty rather than null so they serialize as "" rather
            // than null.
            this.ErrorCode = 0;
            this.ErrorMessage = errorMessage;
            this.MessageID = string.Empty;
            this.OriginalExceptionType = string.Empty;
        }

        public WebServiceFaultException(ulong errorCode,string  errorMessage)
        {
            this.ErrorCode = errorCode;
            this.ErrorMessage = errorMessage;
            this.MessageID = string.Empty;
            this.OriginalExceptionType = string.Empty;
        }

        /// <summary>
        /// The messageID comes before errorMessage here, so two string arguments in the wrong order
        /// compile but swap the fields.
        /// </summary>
        public WebServiceFaultException(ulong  errorCode, string messageID, string errorMessage)
        {
            this.ErrorCode = errorCode;
            this.ErrorMessage = errorMessage;
            this.MessageID = messageID;
            this.OriginalExceptionType = string.Empty;
        }

        public WebServiceFaultException(ulong errorCode, string messageID, string errorMessage, string originalExceptionType)
        {
            this.ErrorCode = errorCode;
            this.ErrorMessage = errorMessage;
            this.MessageID = messageID;
            this.OriginalExceptionType = originalExceptionType;
        }

        /// <summary>
        /// Do not allow this object to be created without a message or error or type specified
        /// </summary>
        private WebServiceFaultException()
        {
        }

        /// <summary>
        /// Each DataMember is part of the JSON that clients receive and that
        /// ConvertToWebServiceFaultException reads back, so renaming one changes the wire format.
        /// </summary>
        [DataMember]
        public ulong ErrorCode { get; set; }

        [DataMember]
        public string ErrorMessage { get; set;  }

        // For backward compatibility
        [DataMember]
        public string detailMessage { get { return ErrorMessage; }  set { ErrorMessage = value; } }


        /// <summary>
        /// Filled by the handler from the logger's lookup of the error code, not by the caller.
        /// </summary>
        [DataMember]
        public string MessageID { get; set; }

        [DataMember]
        public string OriginalExceptionType { get; set; }
    }
}
