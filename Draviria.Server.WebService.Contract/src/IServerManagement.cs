/*
 * Declares the control web API. It changes the LED display, power state, power cycle, firmware and
 * boot option of one server, picked by ipAddress within a session. Every operation is a POST with
 * a wrapped JSON body whose properties carry the parameter names. Each returns a RestResultInfo
 * rather than a bare value, so clients read the outcome from its Message, Result and ResultCode.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace Draviria.Server.WebService.Contract
{
    [ServiceContract]
    public interface IServerManagement
    {
        /// <summary>
        /// The body is {sessionId, ipAddress, isLEDOff}, with the flag as JSON true or false.
        /// </summary>
        [WebInvoke(UriTemplate = "ServerManagement/SetServerLIDDisplay",
                     Method = "POST",
                     ResponseFormat = WebMessageFormat.Json,
                     RequestFormat = WebMessageFormat.Json,
                     BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        RestResultInfo SetServerLIDDisplay(string sessionId, string ipAddress, bool isLEDOff);

        /// <summary>
        /// As above, a single boolean in the body selects the requested power state, and the reply
        /// is the same result object.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "ServerManagement/SetServerPowerStatus",
                     Method = "POST",
                     ResponseFormat = WebMessageFormat.Json,
                     RequestFormat = WebMessageFormat.Json,
                     BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        RestResultInfo SetServerPowerStatus(string sessionId, string ipAddress, bool isPowerOff);

        /// <summary>
        /// Needs no value beyond the session and the address.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "ServerManagement/SetServerPowerRecycle",
                     Method = "POST",
                     ResponseFormat = WebMessageFormat.Json,
                     RequestFormat = WebMessageFormat.Json,
                     BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        RestResultInfo SetServerPowerRecycle(string sessionId, string ipAddress);

        /// <summary>
        /// Only the file name string travels in the body; the contract carries no file contents.
        /// </summary>
        [WebInvoke(UriTemplate = "ServerManagement/SetServerFirmwareUpgrade",
                     Method = "POST",
                     ResponseFormat = WebMessageFormat.Json,
                     RequestFormat = WebMessageFormat.Json,
                     BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        RestResultInfo SetServerFirmwareUpgrade(string sessionId, string ipAddress, string fullFileName);

        /// <summary>
        /// The boot option is free text, and the contract defines no set of allowed values.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "ServerManagement/SetServerBootOption",
                     Method = "POST",
                     ResponseFormat = WebMessageFormat.Json,
                     RequestFormat = WebMessageFormat.Json,
                     BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        RestResultInfo SetServerBootOption(string sessionId, string ipAddress, string bootOption);
    }
}
