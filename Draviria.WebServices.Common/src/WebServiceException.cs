/*
 * Carries web service error details as an exception: a numeric code, a message, a message ID and
 * the type name of the exception behind a fault. The values come either through the HiException
 * base constructors or are copied from a WebServiceFaultException, and only code in this assembly
 * can change them.
 */
using Draviria.Storage;
using System;

namespace Draviria.WebServices.Common
{
    public class WebServiceException : HiException
    {
        #region Private fields
        /// <summary>
        /// All four fields keep their defaults (0 or null) unless the fault-exception constructor
        /// or an internal setter assigns them.
        /// </summary>
        private ulong errorCode;
        private string errorMessage;
        private string messageID;
        private string originalExceptionType;
        #endregion

        #region Constructors
        public WebServiceException() {}
		/// <summary>
		/// The code goes to the inherited Code property, not ErrorCode, so ErrorCode stays 0.
		/// </summary>
		public WebServiceException(ulong code) : base() { this.Code = code; }
        public WebServiceException(string message) : base(message) {}
        public WebServiceException(string message, Exception innerException) : base(message, innerException) {}
        public WebServiceException(string message, HiException innerException) : base(message, innerException) {}
		public WebServiceException(string message, ulong code) : base(message, code) {}
		public WebServiceException(string message, ulong code, Exception innerException) : base(message, code, innerException) {}
        /// <summary>
        /// Only the parameterless base constructor runs, so the fault's ErrorMessage never becomes
        /// the base message; a null faultException throws NullReferenceException.
        /// </summary>
        public WebServiceException(WebServiceFaultException faultException)
        {
            this.ErrorCode = faultException.ErrorCode;
            this.ErrorMessage = faultException.ErrorMessage;
            this.MessageID = faultException.MessageID;
            this.OriginalExceptionType = faultException.OriginalExceptionType;
        }

        #endregion

        #region Properties
        public ulong ErrorCode 
        {
            get { return this.errorCode; }
            internal set { this.errorCode = value; }
        }
        public string ErrorMessage 
        {
            get { return this.errorMessage; }
            internal set { this.errorMessage = value; }
        }
        public string MessageID 
        {
            get { return this.messageID; }
            internal set { this.messageID = value; }
        }
        public string OriginalExceptionType 
        {
            get { return this.originalExceptionType; }
            internal set { this.originalExceptionType = value; }
        }
        #endregion
    }
}
