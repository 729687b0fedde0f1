/*
 * Carries the outcome of each management call; it starts with Message "OK" and ResultCode "0", and
 * these defaults exist only on objects built in code.
 */
using System;
using System.Runtime.Serialization;

namespace Draviria.Server.WebService.Contract
{
    [DataContract]
    public class RestResultInfo
    {
        private string _message = "OK";
        private string _resultCode = "0";

        [DataMember]
        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                // Null or empty values are ignored, so assigning "" after "OK" still leaves "OK".
                if (!String.IsNullOrEmpty(value))
                {
                    _message = value;
                }
            }
        }

        [DataMember]
        public string Result { get; set; }
        [DataMember]
        public string ResultCode
        {
            get
            {
                return _resultCode;

            }
            set
            {
                // Unlike Message, this setter accepts any value, including null.
                _resultCode = value;
            }

        }


    }
}
