using System.Runtime.Serialization;

namespace Draviria.WebServices.Common
{
    /// <summary>
    /// DataContract that stores method result information.
    /// </summary>
    [DataContract]
    public class ResultInfo
    {
        /// <summary>
        /// Success or failure of the method.
        /// </summary>
        [DataMember]
        public string Result { get; set; }

        /// <summary>
        /// Return code of the method.
        /// </summary>
        [DataMember]
        public int ReturnCode { get; set; }
        
        /// <summary>
        /// Success or failure messages of the method.
        /// </summary>
        [DataMember]
        public string Message { get; set; }
    }
}
