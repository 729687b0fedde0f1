/*
 * Declares the discovery web API, served over WCF's HTTP binding with JSON responses. Adding,
 * removing and scanning for servers use POST with a wrapped JSON body, while reads use GET with
 * their values in the query string. Every operation except GetSessionId takes a sessionId, and
 * most also take the server's ipAddress to pick what they return. Parameter names are part of the
 * wire format, because both body properties and query placeholders bind to them by name.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;


namespace Draviria.Server.WebService.Contract
{
    [ServiceContract]
    public interface IServerDiscovery
    {
        /// <summary>
        /// WrappedRequest makes the body one JSON object whose properties are named after the
        /// parameters, i.e. {sessionId, ipAddress, userName, password, clientId}. The returned
        /// ServerInfo is written unwrapped.
        /// </summary>
        [WebInvoke(UriTemplate = "ServerDiscovery/AddServer",
                      Method = "POST",
                      ResponseFormat=WebMessageFormat.Json,
                      RequestFormat=WebMessageFormat.Json,
                      BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        ServerInfo AddServer(string sessionId, string ipAddress, string userName, string password, string clientId);

        /// <summary>
        /// Returns nothing, so the HTTP reply carries no JSON value.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "ServerDiscovery/RemoveServer",
              Method = "POST",
              ResponseFormat = WebMessageFormat.Json,
              RequestFormat = WebMessageFormat.Json,
              BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void RemoveServer(string sessionId, string ipAddress);

        /// <summary>
        /// The body property for the range start must be named statrIpAddress, exactly like the
        /// parameter; the result is a plain JSON array of strings.
        /// </summary>
        [WebInvoke(UriTemplate = "ServerDiscovery/DiscoverServers",
              Method = "POST",
              ResponseFormat = WebMessageFormat.Json,
              RequestFormat = WebMessageFormat.Json,
              BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [OperationContract]
        List<string> DiscoverServers(string sessionId, string statrIpAddress, string endIpAddress);

        /// <summary>
        /// Query placeholders bind to the parameters by name, e.g.
        /// ServerDiscovery/GetServerInfo?sessionId=s&amp;ipAddress=a. Every GET below follows this
        /// same pattern.
        /// </summary>
        [WebGet(ResponseFormat = WebMessageFormat.Json,
                      UriTemplate = "ServerDiscovery/GetServerInfo?sessionId={sessionId}&ipAddress={ipAddress}")]
        [OperationContract]
        ServerInfo GetServerInfo(string sessionId, string ipAddress);

        [WebGet(ResponseFormat = WebMessageFormat.Json,
             UriTemplate = "ServerDiscovery/GetMemoryInfo?sessionId={sessionId}&ipAddress={ipAddress}")]
        [OperationContract]
        List<MemoryInfo> GetMemoryInfo(string sessionId, string ipAddress);

        [WebGet(ResponseFormat = WebMessageFormat.Json,
               UriTemplate = "ServerDiscovery/GetCPUInfo?sessionId={sessionId}&ipAddress={ipAddress}")]
        [OperationContract]
        List<CPUInfo> GetCPUInfo(string sessionId, string ipAddress);

        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json,
              UriTemplate = "ServerDiscovery/GetEventLogInfo?sessionId={sessionId}&ipAddress={ipAddress}")]
        List<EventLogInfo> GetEventLogInfo(string sessionId, string ipAddress);

        [WebGet(ResponseFormat = WebMessageFormat.Json,
               UriTemplate = "ServerDiscovery/GetFanInfo?sessionId={sessionId}&ipAddress={ipAddress}")]
        [OperationContract]
        List<FanInfo> GetFanInfo(string sessionId, string ipAddress);

        [WebGet(ResponseFormat = WebMessageFormat.Json,
             UriTemplate = "ServerDiscovery/GetFRUInfo?sessionId={sessionId}&ipAddress={ipAddress}")]
        [OperationContract]
        FRUInfo GetFRUInfo(string sessionId, string ipAddress);

        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json,
                UriTemplate = "ServerDiscovery/GetTemperatureSensorInfo?sessionId={sessionId}&ipAddress={ipAddress}")]
        List<TemperatureSensorInfo> GetTemperatureSensorInfo(string sessionId, string ipAddress);

        [WebGet(ResponseFormat = WebMessageFormat.Json,
             UriTemplate = "ServerDiscovery/GetVoltageSensorInfo?sessionId={sessionId}&ipAddress={ipAddress}")]
        [OperationContract]
        List<VoltageSensorInfo> GetVoltageSensorInfo(string sessionId, string ipAddress);

        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json,
              UriTemplate = "ServerDiscovery/GetBladeInfo?sessionId={sessionId}&ipAddress={ipAddress}")]
        List<BladeInfo> GetBladeInfo(string sessionId, string ipAddress);

        /// <summary>
        /// This is the only operation without a sessionId. It takes a clientId, which AddServer
        /// also receives, and returns a bare JSON string.
        /// </summary>
        [WebGet(ResponseFormat = WebMessageFormat.Json,
              UriTemplate = "ServerDiscovery/GetSessionId?clientId={clientId}")]
        [OperationContract]
        string GetSessionId(string clientId);

        /// <summary>
        /// Takes only the session and returns a list of ServerInfo, instead of one server looked up
        /// by address.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json,
              UriTemplate = "ServerDiscovery/GetAllServers?sessionId={sessionId}")]
        List<ServerInfo> GetAllServers(string sessionId);

    }
}
