/*
 * Exposes a WCF service that keeps per-session collections of server devices and reads hardware
 * details from them. Each query validates its session id and IP address, resolves the session's
 * ServerManager through ServerFactory.GetInstanceWithGuid, picks the ServerDevice by IP, and
 * converts the raw device data into contract objects with ServiceHelper. AddServer must run first
 * for a given session and IP, because the other device queries only look up devices the session's
 * manager already holds. The JSON variants reuse the typed operations and serialize their results.
 * Every failure is logged and passed to WebServiceFaultExceptionHandler with an operation-specific
 * MessageID.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using System.IO;
using System.Diagnostics;

using Draviria.Server.WebService.Contract;

using System.Runtime.Serialization.Json;

using Draviria.ServerAPI;
using Draviria.Storage;
using Draviria.Storage.Management;
using System.ServiceModel;
using System.ServiceModel.Activation;
using Draviria.Server.WebService.Util;
using Draviria.WebServices.Common;
using System.ServiceModel.Web;
using System.Web;
using CPUInfo = Draviria.Server.WebService.Contract.CPUInfo;
using BladeInfo = Draviria.Server.WebService.Contract.BladeInfo;
namespace Draviria.Server.WebService.Impl
{
    /// <summary>
    /// Allowed compatibility mode lets the host run with or without ASP.NET, so HttpContext.Current
    /// can be null during a call. Single instance mode means one object serves every call from
    /// every client, so the instance fields are state shared between concurrent requests.
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, IncludeExceptionDetailInFaults = true)]
    public class ServerDiscoveryImpl : IServerDiscovery
    {
        /// <summary>
        /// Maps a client id to the session id that AddServer last registered for it, and
        /// GetSessionId reads it. All concurrent callers of the singleton share this dictionary, so
        /// its thread-safe indexer and TryGetValue keep reads and writes consistent. A later
        /// AddServer for the same client id overwrites the earlier session id.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> _sessionIds = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// SNMP object identifier whose single node AddServer and GetServerInfo read to fill
        /// ServerInfo.Model. When the device returns no node for it, Model keeps whatever
        /// ServiceHelper set.
        /// </summary>
        const string QUANTA_SVR_OID = ".1.3.6.1.4.1.7244.1.2.1.3.6.1.12.1";
        /// <summary>
        /// Holds the HttpContext that was current when the singleton was constructed. Per-call code
        /// below reads HttpContext.Current instead, because the shared instance outlives the
        /// request that created it.
        /// </summary>
        private readonly HttpContext context;


        /// <summary>
        /// Runs once for the singleton instance. It records the current HTTP context and calls
        /// ServiceHelper.CreateServerFactory, so that setup happens before the first operation is
        /// dispatched to the instance.
        /// </summary>
        public ServerDiscoveryImpl()
        {
            this.context = HttpContext.Current;
            ServiceHelper.CreateServerFactory();
        }

        #region IServerDiscovery Members

        /// <summary>
        /// Add the server to the session using the IP address.
        /// </summary>
        /// <param name="sessionId"> session id should be exist in the ServerFactory.</param>
        /// <param name="ipAddress">device ip address</param>
        /// <returns></returns>
        public ServerInfo AddServer(string sessionId,string ipAddress,string userName,string password,string clientId)
        {
            // Registers a device with the session and returns its ServerInfo. The steps run in
            // this order: argument checks, client-to-session mapping, credential storage, device
            // creation through ServerFactory.CreateServerDeviceEx, conversion with
            // ServiceHelper.GetServerInfo, then the SNMP model lookup. The mapping and credentials
            // are stored before the device is created, so they stay in place even when creation
            // fails. WriteEnter pairs with WriteExit in the finally block, which runs on success
            // and on failure.
            LoggerProxy.Instance.WriteEnter();
            // Stays null unless conversion succeeds. If the catch block completes without
            // throwing, this is the value the method returns.
            ServerInfo serverInfo = null;
            try
            {
                // At least one identifier is required. An empty session id is accepted as long as
                // a client id is given, and the reverse also holds. For example, an empty
                // sessionId with clientId set passes here but skips the mapping step below.
                if (string.IsNullOrEmpty(sessionId) && string.IsNullOrEmpty(clientId))
                {
                    throw new ApplicationException("Session Id and Client Id - both are empty");
                }

                // The address is checked before any state is touched, so an invalid address leaves
                // the session map and the HTTP session unchanged.
                if (!InputValidation.IsValidIPAddress(ipAddress))
                {
                    throw new ApplicationException("Invalid IP or hostname");
                }

                // The user name, the client id and the password must all pass. The client id is
                // checked with the same rule as the user name. The message does not say which of
                // the three failed.
                if (!(InputValidation.IsValidUserID(userName) && InputValidation.IsValidUserID(clientId) && InputValidation.IsValidPassword(password)))
                {
                    throw new ApplicationException("Invalid UserId or Password");
                }

                // The mapping is recorded only when both ids are present; if either is empty there
                // is nothing to map from or to.
                if (!string.IsNullOrEmpty(sessionId) && !string.IsNullOrEmpty(clientId))
                {
                    // Indexer assignment inserts or replaces. A repeated client id therefore ends
                    // up pointing at the latest session id, which GetSessionId then returns.
                    _sessionIds[clientId] = sessionId;
                }
                // The logged trace carries only the address and the user name. The password goes
                // to the session store and the device factory but not into the trace.
                string trace = string.Format("DeviceIP={0}, UserName={1} ", ipAddress,userName);
                Dictionary<string, string> credentialDict = new Dictionary<string, string>();
                credentialDict["UserName"] = userName;
                credentialDict["Password"] = password;
                // HttpContext.Current is null when the service runs without ASP.NET compatibility,
                // which the Allowed mode permits. In that case the credentials are not kept in the
                // HTTP session, and the call goes on.
                if (HttpContext.Current != null)
                {
                    // The credentials are keyed by the device IP. Adding the same IP again within
                    // one HTTP session replaces the stored user name and password for it.
                    HttpContext.Current.Session[ipAddress] = credentialDict;
                }
                LoggerProxy.Instance.WriteParam("trace", trace);
                
                // The session id may be empty at this point when only a client id was supplied. It
                // is passed to the factory as given, together with the validated credentials.
                ServerDevice s = ServerFactory.CreateServerDeviceEx(sessionId, ipAddress,userName,password);

                // A null device is logged and turned into an exception whose message is the
                // MessageID name. The catch block forwards that name to the client as the fault
                // detail.
                if (s == null)
                {
                    LoggerProxy.Instance.WriteError(MessageID.ERROR_SERVER_NOT_FOUND);
                    throw new Exception(MessageID.ERROR_SERVER_NOT_FOUND.ToString());
                }
                // Converts the device into the contract object. A null result is treated the same
                // way as a missing device, with the same log entry and exception.
                serverInfo = ServiceHelper.GetServerInfo(s,ipAddress,sessionId);
                if (serverInfo == null)
                {
                    var error = MessageID.ERROR_SERVER_NOT_FOUND.ToString();
                    LoggerProxy.Instance.WriteError(MessageID.ERROR_SERVER_NOT_FOUND);
                    throw new Exception(error);
                }

                // Assigning the session id after conversion makes sure the returned object carries
                // the id the caller passed, whatever ServiceHelper assigned.
                serverInfo.SessionId = sessionId;

                // GET THE MODEL INFORMATION FROM THE SNMP
                ServerSNMPNode modelNode = s.GetSingleSNMPNode(QUANTA_SVR_OID);
                // The model is optional. A missing SNMP node leaves the result without a model
                // value instead of failing the call.
                if (modelNode != null)
                {
                    serverInfo.Model = modelNode.SNMPVal;
                }
            }
            catch (Exception ex)
            {
                // Every exception from the try block, whatever its origin, is logged under
                // ERROR_SERVER_NOT_FOUND, traced, and handed to the fault handler. The handler
                // receives the numeric code, the code name, the original message and the exception
                // type name.
                LoggerProxy.Instance.WriteExceptionError(ex, MessageID.ERROR_SERVER_NOT_FOUND);
                Trace.TraceError(ex.Message);
                // Convert.ToUInt64 turns the enum member into its underlying number, while
                // ToString gives its name, so the client receives both forms of the same code.
                WebServiceFaultExceptionHandler.HandleAndThrowFaultException(WebOperationContext.Current,
                                     Convert.ToUInt64(MessageID.ERROR_SERVER_NOT_FOUND),
                                     MessageID.ERROR_SERVER_NOT_FOUND.ToString(),
                                     ex.Message, ex.GetType().ToString());
            }
            finally
            {
                // Runs after the catch block as well, so every WriteEnter is matched by exactly
                // one WriteExit, even when the fault handler throws.
                LoggerProxy.Instance.WriteExit();
            }
            // On success this is the converted ServerInfo, with SessionId set and Model filled
            // when the SNMP node was present.
            return serverInfo;
        }

        /// <summary>
        /// Removes the server from the session.
        /// </summary>
        /// <param name="sessionId"> session id should be exist in the ServerFactory.</param>
        /// <param name="ipAddress">device ip address</param>
        public void RemoveServer(string sessionId, string ipAddress)
        {
            // Drops one device, chosen by IP, from the session's ServerManager. Nothing is
            // returned, so success is simply the absence of a fault.
            LoggerProxy.Instance.WriteEnter();
            try
            {
                // From this operation on, session id and IP checks build their message through
                // ConstructErrorMessage with a MessageID. AddServer throws literal text instead.
                if (string.IsNullOrEmpty(sessionId)) 
                {
                    var error = WebServiceFaultExceptionHandler.ConstructErrorMessage(MessageID.ERROR_SESSIONID_EMPTY);
                    throw new ApplicationException(error);
                }

                // The address is validated before the manager lookup, so an invalid address never
                // reaches RemoveServerDevice.
                if (!InputValidation.IsValidIPAddress(ipAddress))
                {
                    var error = WebServiceFaultExceptionHandler.ConstructErrorMessage(MessageID.INVALID_IP);
                    throw new ApplicationException(error);
                }

                // GET THE INSTANCE BASE ON GUID
                ServerManager sv = ServerFactory.GetInstanceWithGuid(sessionId);

                // GetInstanceWithGuid yields null for a session id that has no manager. That case
                // is raised as HiException naming both the IP and the session, and it reaches the
                // client through the same fault path as every other error.
                if (sv == null)
                {
                    throw new HiException("Server Device for ip address " + ipAddress + " and sessionId " + sessionId + " not found.");
                }

                //Remove the server from the session base on IP.
                sv.RemoveServerDevice(ipAddress);
            }
            catch (Exception ex)
            {
                // Removal failures are reported under ERROR_SERVER_NOT_FOUND, including a rejected
                // session id or IP address.
                LoggerProxy.Instance.WriteExceptionError(ex, MessageID.ERROR_SERVER_NOT_FOUND);
                Trace.TraceError(ex.Message);
                WebServiceFaultExceptionHandler.HandleAndThrowFaultException(WebOperationContext.Current,
                                     Convert.ToUInt64(MessageID.ERROR_SERVER_NOT_FOUND),
                                     MessageID.ERROR_SERVER_NOT_FOUND.ToString(),
                                     ex.Message, ex.GetType().ToString());
            }
            finally
            {
                // Runs whether the removal succeeded or faulted, closing the WriteEnter made at
                // the start.
                LoggerProxy.Instance.WriteExit();
            }
           
        }

        /// <summary>
        /// Discovers the servers on the network
        /// </summary>
        /// <param name="sessionId"> session id should be exist in the ServerFactory.</param>
        /// <param name="statrIpAddress">start IP address</param>
        /// <param name="endIpAddress">end IP address</param>
        /// <returns></returns>
        public List<string> DiscoverServers(string sessionId, string statrIpAddress, string endIpAddress)
        {
            // Scans the address range between the two given addresses with the session's
            // ServerManager and returns the addresses it reports, as strings.
            LoggerProxy.Instance.WriteEnter();
            // The result list is created up front, so callers get an empty list rather than null
            // when the manager reports nothing.
            var param = new List<string>();
           
            try
            {
                if (string.IsNullOrEmpty(sessionId))
                {
                    var error = WebServiceFaultExceptionHandler.ConstructErrorMessage(MessageID.ERROR_SESSIONID_EMPTY);
                    throw new ApplicationException(error);
                }

                // Both ends of the range must pass the same IP check. The order of start and end
                // is not compared here; the pair goes to the manager as given.
                if (!InputValidation.IsValidIPAddress(statrIpAddress) ||
                    !InputValidation.IsValidIPAddress(endIpAddress))
                {
                    var error = WebServiceFaultExceptionHandler.ConstructErrorMessage(MessageID.INVALID_IP);
                    throw new ApplicationException(error);
                }

                // GET THE SERVER MANAGER FOR CURRENT USER
                ServerManager sv = ServerFactory.GetInstanceWithGuid(sessionId);

                // Discovery needs an existing manager for the session; this operation does not
                // create one.
                if (sv == null)
                {
                    throw new HiException("Server Manager for sessionId " + sessionId + " not found.");
                }
 
                // DISCOVER THE RANGE OF THE N/W
                IList<string> lstServ = sv.DiscoverServers(statrIpAddress, endIpAddress);

                // ITERATE THROUGH SERVERS AND ADD THEM TO LIST.
                foreach (string server in lstServ)
                {
                    // Copies the returned IList entry by entry into the contract's List<string>,
                    // keeping the order of the manager's result. An empty result gives an empty
                    // list.
                    param.Add(server);
                }
            }
            catch (Exception ex)
            {
                // Scan errors share the ERROR_SERVER_NOT_FOUND code with the argument checks, so
                // the code alone does not tell a bad range from a failed scan.
                LoggerProxy.Instance.WriteExceptionError(ex, MessageID.ERROR_SERVER_NOT_FOUND);
                Trace.TraceError(ex.Message);
                WebServiceFaultExceptionHandler.HandleAndThrowFaultException(WebOperationContext.Current,
                                     Convert.ToUInt64(MessageID.ERROR_SERVER_NOT_FOUND),
                                     MessageID.ERROR_SERVER_NOT_FOUND.ToString(),
                                     ex.Message, ex.GetType().ToString());
            }
            finally
            {
                LoggerProxy.Instance.WriteExit();
            }
            // Entries are appended only after DiscoverServers returns, so the list holds either
            // all reported addresses or none.
            return param;   
        }

        /// <summary>
        ///  Get the Server Information, that is used to display on the GUI.
        /// </summary>
        /// <param name="sessionId"> session id should be exist in the ServerFactory.</param>
        /// <param name="ipAddress"></param>
        /// <returns></returns>
        public ServerInfo GetServerInfo(string sessionId, string ipAddress)
        {
            // Reads the ServerInfo of a device already added to the session. It follows the same
            // lookup chain as the other queries: session id to ServerManager, IP to ServerDevice,
            // then conversion and the optional SNMP model. Unlike AddServer, it does not reassign
            // SessionId after conversion, and it touches neither the client map nor the HTTP
            // session.
            ServerInfo serverInfo = null;
            LoggerProxy.Instance.WriteEnter();
            try
            {
                if (string.IsNullOrEmpty(sessionId)) 
                {
                    var error = WebServiceFaultExceptionHandler.ConstructErrorMessage(MessageID.ERROR_SESSIONID_EMPTY);
                    throw new ApplicationException(error);
                }

                // A session id that passes the emptiness test but names no session is caught
                // later, by the null manager check.
                if (!InputValidation.IsValidIPAddress(ipAddress))
                {
                    var error = WebServiceFaultExceptionHandler.ConstructErrorMessage(MessageID.INVALID_IP);
                    throw new ApplicationException(error);
                }

                // The read operations trace only the device address, since no user name is
                // involved.
                string trace = string.Format("DeviceIP={0} ", ipAddress);

                LoggerProxy.Instance.WriteParam("trace", trace);
                // GET THE SERVER MANAGER FOR CURRENT USER
                ServerManager sv = ServerFactory.GetInstanceWithGuid(sessionId);

                // A session id without a manager is reported with the requested IP in the message,
                // even though the device lookup has not run yet.
                if (sv == null)
                {
                    throw new HiException("Server Device for ip address " + ipAddress + " and sessionId " + sessionId + " not found.");
                }

                //Get the ServerDevice based on IP
                ServerDevice s = sv.GetServerDevice(ipAddress);

                // A null device for this IP is logged and raised with the MessageID name as its
                // message. This is the usual result when AddServer has not registered the address
                // under this session.
                if (s == null)
                {
                    LoggerProxy.Instance.WriteError(MessageID.ERROR_SERVER_NOT_FOUND);
                    throw new Exception(MessageID.ERROR_SERVER_NOT_FOUND.ToString());
                }

                //Create the serverInfo from ServerDevice.
                serverInfo = ServiceHelper.GetServerInfo(s,ipAddress,sessionId);
                // Conversion is done with the IP and session id from the request rather than
                // values read back from the device.
                if (serverInfo == null)
                {
                    var error = MessageID.ERROR_SERVER_NOT_FOUND.ToString();
                    LoggerProxy.Instance.WriteError(MessageID.ERROR_SERVER_NOT_FOUND);
                    throw new Exception(error);
                }

                // GET THE MODEL INFORMATION FROM THE SNMP
                ServerSNMPNode modelNode = s.GetSingleSNMPNode(QUANTA_SVR_OID);
                // The model is filled the same way as in AddServer, so both operations report
                // Model consistently for the same device.
                if (modelNode != null)
                {
                    serverInfo.Model = modelNode.SNMPVal;
                }
            }
            catch (Exception ex)
            {
                LoggerProxy.Instance.WriteExceptionError(ex, MessageID.ERROR_SERVER_NOT_FOUND);
                Trace.TraceError(ex.Message);
                WebServiceFaultExceptionHandler.HandleAndThrowFaultException(WebOperationContext.Current,
                                     Convert.ToUInt64(MessageID.ERROR_SERVER_NOT_FOUND),
                                     MessageID.ERROR_SERVER_NOT_FOUND.ToString(),
                                     ex.Message, ex.GetType().ToString());
            }
            finally
            {
                LoggerProxy.Instance.WriteExit();
            }
            return serverInfo;  
        }

        /// <summary>
        /// Get the Server Information as JSON object, that is used to display on the GUI.
        /// </summary>
        /// <param name="sessionId"> session id should be exist in the ServerFactory.</param>
        /// <param name="ipAddress"></param>
        /// <returns></returns>
        public string GetServerJsonObject(string sessionId, string ipAddress)
        {
            // Returns the data of GetServerInfo as a JSON string. The value starts as the empty
            // string, which is what remains if serialization never runs.
            string param = string.Empty;
            ServerInfo serverInfo = null;
            LoggerProxy.Instance.WriteEnter();

            try
            {
                // The arguments are checked here and again inside GetServerInfo. The outer check
                // makes a bad argument fault under this method's own logging.
                if (string.IsNullOrEmpty(sessionId)) 
                {
                    var error = WebServiceFaultExceptionHandler.ConstructErrorMessage(MessageID.ERROR_SESSIONID_EMPTY);
                    throw new ApplicationException(error);
                }

                if (!InputValidation.IsValidIPAddress(ipAddress))
                {
                    var error = WebServiceFaultExceptionHandler.ConstructErrorMessage(MessageID.INVALID_IP);
                    throw new ApplicationException(error);
                }

                // Any exception escaping this call has already been logged once by GetServerInfo.
                // This method's catch block logs it a second time and hands it on with this
                // method's code.
                serverInfo = GetServerInfo(sessionId, ipAddress);

                // SERIALIZE THE SERVERINFO OBJECT TO JSON.
                var serializer = new DataContractJsonSerializer(serverInfo.GetType());

                // The serializer writes into an in-memory buffer. ToArray returns every written
                // byte regardless of the stream position, so no rewind is needed before reading.
                var stream = new MemoryStream();
                serializer.WriteObject(stream, serverInfo);

                // DataContractJsonSerializer writes UTF-8 by default, so decoding the bytes as
                // UTF-8 gives the JSON text returned to the caller.
                param = Encoding.UTF8.GetString(stream.ToArray());
            }
            catch (Exception ex)
            {
                LoggerProxy.Instance.WriteExceptionError(ex, MessageID.ERROR_SERVER_NOT_FOUND);
                Trace.TraceError(ex.Message);
                WebServiceFaultExceptionHandler.HandleAndThrowFaultException(WebOperationContext.Current,
                                     Convert.ToUInt64(MessageID.ERROR_SERVER_NOT_FOUND),
                                     MessageID.ERROR_SERVER_NOT_FOUND.ToString(),
                                     ex.Message, ex.GetType().ToString());
            }
            finally
            {
                LoggerProxy.Instance.WriteExit();
            }
            return param;  
        }

        /// <summary>
        /// Get the Memory Information from the server.
        /// </summary>
        /// <param name="sessionId"> session id should be exist in the ServerFactory. </param>
        /// <param name="ipAddress">Device IP address</param>
        /// <returns></returns>
        public List<MemoryInfo> GetMemoryInfo(string sessionId, string ipAddress)
        {
            // Returns the memory modules of one device, converted by ServiceHelper.GetMemoryInfo
            // from the device's MemoryInfo property together with the IP address. The result stays
            // null until that conversion completes.
            List<MemoryInfo> param = null;
            LoggerProxy.Instance.WriteEnter();
            try
            {
                if (string.IsNullOrEmpty(sessionId)) 
                {
                    var error = WebServiceFaultExceptionHandler.ConstructErrorMessage(MessageID.ERROR_SESSIONID_EMPTY);
                    throw new ApplicationException(error);
                }

                if (!InputValidation.IsValidIPAddress(ipAddress))
                {
                    var error = WebServiceFaultExceptionHandler.ConstructErrorMessage(MessageID.INVALID_IP);
                    throw new ApplicationException(error);
                }

                // The trace is written before the lookups, so it records the requested address
                // even when the session or device is then not found.
                string trace = string.Format("DeviceIP={0} ", ipAddress);

                LoggerProxy.Instance.WriteParam("trace", trace);
                // GET THE SERVER MANAGER FOR CURRENT USER
                ServerManager sv = ServerFactory.GetInstanceWithGuid(sessionId);

                // Session lookup is repeated on every call. The service keeps no device references
                // of its own, so each query sees the manager's current set of devices.
                if (sv == null)
                {
                    throw new HiException("Server Device for ip address " + ipAddress + " and sessionId " + sessionId + " not found.");
                }

                //Get the ServerDevice based on IP
                ServerDevice s = sv.GetServerDevice(ipAddress);

                // The missing-device case is logged under ERROR_SERVER_NOT_FOUND here, but the
                // catch block below reports it to the client as ERROR_MEMORY_NOT_FOUND.
                if (s == null)
                {
                    LoggerProxy.Instance.WriteError(MessageID.ERROR_SERVER_NOT_FOUND);
                    throw new Exception(MessageID.ERROR_SERVER_NOT_FOUND.ToString());
                }

                //Get the memories
                var mem = s.MemoryInfo;
                //Create the list of memory from IList<Memory> of ServerDevice.
                param = ServiceHelper.GetMemoryInfo(mem, ipAddress);
            }
            catch (Exception ex)
            {
                // Every failure of this operation, including a bad session id, a bad IP or an
                // unknown device, uses ERROR_MEMORY_NOT_FOUND.
                LoggerProxy.Instance.WriteExceptionError(ex, MessageID.ERROR_MEMORY_NOT_FOUND);
                Trace.TraceError(ex.Message);
                WebServiceFaultExceptionHandler.HandleAndThrowFaultException(WebOperationContext.Current,
                                     Convert.ToUInt64(MessageID.ERROR_MEMORY_NOT_FOUND),
                                     MessageID.ERROR_MEMORY_NOT_FOUND.ToString(),
                                     ex.Message, ex.GetType().ToString());
            }
            finally
            {
                LoggerProxy.Instance.WriteExit();
            }
            return param;
        }

        /// <summary>
        /// Get CPU Information from the server
        /// </summary>
        /// <param name="sessionId"> session id should be exist in the ServerFactory.</param>
        /// <param name="ipAddress"> Device IP address </param>
        /// <returns></returns>
        public List<CPUInfo> GetCPUInfo(string sessionId, string ipAddress)
        {
            // Uses the same lookup chain as GetMemoryInfo, ending in the device's CPUList.
            // ServiceHelper.GetCPUInfo receives only the list, without the IP address that the
            // other converters take.
            List<CPUInfo> param = null;
            LoggerProxy.Instance.WriteEnter();
            try
            {
                if (string.IsNullOrEmpty(sessionId)) 
                {
                    var error = WebServiceFaultExceptionHandler.ConstructErrorMessage(MessageID.ERROR_SESSIONID_EMPTY);
                    throw new ApplicationException(error);
                }

                if (!InputValidation.IsValidIPAddress(ipAddress))
                {
                    var error = WebServiceFaultExceptionHandler.ConstructErrorMessage(MessageID.INVALID_IP);
                    throw new ApplicationException(error);
                }

                string trace = string.Format("DeviceIP={0} ", ipAddress);

                LoggerProxy.Instance.WriteParam("trace", trace);
                // GET THE SERVER MANAGER FOR CURRENT USER
                ServerManager sv = ServerFactory.GetInstanceWithGuid(sessionId);

                if (sv == null)
                {
                    throw new HiException("Server Device for ip address " + ipAddress + " and sessionId " + sessionId + " not found.");
                }

                //Get the ServerDevice based on IP
                ServerDevice s = sv.GetServerDevice(ipAddress);

                // A missing device is logged with the server code but surfaces to the client under
                // the CPU code from the catch block.
                if (s == null)
                {
                    LoggerProxy.Instance.WriteError( MessageID.ERROR_SERVER_NOT_FOUND);
                    throw new Exception(MessageID.ERROR_SERVER_NOT_FOUND.ToString());
                }

                // GET CPU INFORMATION FROM SERVER DEVICE.
                var cpu = s.CPUList;
                param = ServiceHelper.GetCPUInfo(cpu);
            }
            catch (Exception ex)
            {
                // Reported under ERROR_CPU_NOT_FOUND, whatever step failed.
                LoggerProxy.Instance.WriteExceptionError(ex, MessageID.ERROR_CPU_NOT_FOUND);
                Trace.TraceError(ex.Message);
                WebServiceFaultExceptionHandler.HandleAndThrowFaultException(WebOperationContext.Current,
                                     Convert.ToUInt64(MessageID.ERROR_CPU_NOT_FOUND),
                                     MessageID.ERROR_CPU_NOT_FOUND.ToString(),
                                     ex.Message, ex.GetType().ToString());
            }
            finally
            {
                LoggerProxy.Instance.WriteExit();
            }
            return param;  
        }

        /// <summary>
        /// Gets the Event Log Information from the server
        /// </summary>
        /// <param name="sessionId"> session id should be exist in the ServerFactory.</param>
        /// <param name="ipAddress">Device IP address.</param>
        /// <returns></returns>
        public List<EventLogInfo> GetEventLogInfo(string sessionId, string ipAddress)
        {
            // Memory and CPU data come from device properties, but the event log is obtained by
            // calling GetEventLogList on the device. The result is then converted together with
            // the IP address.
            List<EventLogInfo> param = null;
            LoggerProxy.Instance.WriteEnter();
            try
            {
                if (string.IsNullOrEmpty(sessionId)) 
                {
                    var error = WebServiceFaultExceptionHandler.ConstructErrorMessage(MessageID.ERROR_SESSIONID_EMPTY);
                    throw new ApplicationException(error);
                }

                if (!InputValidation.IsValidIPAddress(ipAddress))
                {
                    var error = WebServiceFaultExceptionHandler.ConstructErrorMessage(MessageID.INVALID_IP);
                    throw new ApplicationException(error);
                }

                string trace = string.Format("DeviceIP={0} ", ipAddress);

                LoggerProxy.Instance.WriteParam("trace", trace);
                // GET THE SERVER MANAGER FOR CURRENT USER
                ServerManager sv = ServerFactory.GetInstanceWithGuid(sessionId);

                if (sv == null)
                {
                    throw new HiException("Server Device for ip address " + ipAddress + " and sessionId " + sessionId + " not found.");
                }

                //Get the ServerDevice based on IP
                ServerDevice s = sv.GetServerDevice(ipAddress);

                // The device must already be in the session; no connection is opened here for an
                // address that was not added.
                if (s == null)
                {
                    LoggerProxy.Instance.WriteError(MessageID.ERROR_SERVER_NOT_FOUND);
                    throw new Exception(MessageID.ERROR_SERVER_NOT_FOUND.ToString());
                }

                // GET EVENTLOG INFORMATION FROM SERVER DEVICE.
                var lEventLog = s.GetEventLogList();
                param = ServiceHelper.GetEventLogInfo(lEventLog, ipAddress);
            }
            catch (Exception ex)
            {
                // Every failure, from argument checks to conversion, is reported under
                // ERROR_EVENTLOG_NOT_FOUND.
                LoggerProxy.Instance.WriteExceptionError(ex, MessageID.ERROR_EVENTLOG_NOT_FOUND);
                Trace.TraceError(ex.Message);
                WebServiceFaultExceptionHandler.HandleAndThrowFaultException(WebOperationContext.Current,
                                     Convert.ToUInt64(MessageID.ERROR_EVENTLOG_NOT_FOUND),
                                     MessageID.ERROR_EVENTLOG_NOT_FOUND.ToString(),
                                     ex.Message, ex.GetType().ToString());
            }
            finally
            {
                LoggerProxy.Instance.WriteExit();
            }
            return param;  
        }

        /// <summary>
        /// Get the Blade Information from the server.
        /// </summary>
        /// <param name="sessionId"> session id should be exist in the ServerFactory.</param>
        /// <param name="ipAddress">Device IP address.</param>
        /// <returns></returns>
        public List<BladeInfo> GetBladeInfo(string sessionId, string ipAddress)
        {
            // Uses the same chain, ending in the device's BladeInfoList. BladeInfo here is the
            // contract type selected by the using alias at the top, not a type of the same name
            // from the other imported namespaces.
            List<BladeInfo> param = null;
            LoggerProxy.Instance.WriteEnter();
            try
            {
                if (string.IsNullOrEmpty(sessionId)) 
                {
                    var error = WebServiceFaultExceptionHandler.ConstructErrorMessage(MessageID.ERROR_SESSIONID_EMPTY);
                    throw new ApplicationException(error);
                }

                if (!InputValidation.IsValidIPAddress(ipAddress))
                {
                    var error = WebServiceFaultExceptionHandler.ConstructErrorMessage(MessageID.INVALID_IP);
                    throw new ApplicationException(error);
                }

                string trace = string.Format("DeviceIP={0} ", ipAddress);

                LoggerProxy.Instance.WriteParam("trace", trace);
                // GET THE SERVER MANAGER FOR CURRENT USER
                ServerManager sv = ServerFactory.GetInstanceWithGuid(sessionId);

                if (sv == null)
                {
                    throw new HiException("Server Device for ip address " + ipAddress + " and sessionId " + sessionId + " not found.");
                }

                //Get the ServerDevice based on IP
                ServerDevice s = sv.GetServerDevice(ipAddress);

                if (s == null)
                {
                    LoggerProxy.Instance.WriteError(MessageID.ERROR_SERVER_NOT_FOUND);
                    throw new Exception(MessageID.ERROR_SERVER_NOT_FOUND.ToString());
                }

                // GET BLADE INFORMATION FROM SERVER DEVICE.
                var lBladeInfo = s.BladeInfoList;
                // The IP address is passed along so the converted entries can be tied to the
                // device they came from.
                param = ServiceHelper.GetBladeInfo(lBladeInfo, ipAddress);
            }
            catch (Exception ex)
            {
                // Reported under ERROR_BLADE_NOT_FOUND, whatever step failed.
                LoggerProxy.Instance.WriteExceptionError(ex, MessageID.ERROR_BLADE_NOT_FOUND);
                Trace.TraceError(ex.Message);
                WebServiceFaultExceptionHandler.HandleAndThrowFaultException(WebOperationContext.Current,
                                     Convert.ToUInt64(MessageID.ERROR_BLADE_NOT_FOUND),
                                     MessageID.ERROR_BLADE_NOT_FOUND.ToString(),
                                     ex.Message, ex.GetType().ToString());
            }
            finally
            {
                LoggerProxy.Instance.WriteExit();
            }
            return param;  

        }

        /// <summary>
        /// Gets the memory json object.
        /// </summary>
        /// <param name="sessionId"> session id should be exist in the ServerFactory.</param>
        /// <param name="ipAddress">Device IP address.</param>
        /// <returns></returns>
        public string GetMemoryJsonObject(string sessionId, string ipAddress)
        {
            // Serializes the list from GetMemoryInfo to JSON. An empty list gives "[]", and the
            // empty string remains only if the call faults before serialization.
            string param = string.Empty;
            LoggerProxy.Instance.WriteEnter();
            
            try
            {
                if (string.IsNullOrEmpty(sessionId)) 
                {
                    var error = WebServiceFaultExceptionHandler.ConstructErrorMessage(MessageID.ERROR_SESSIONID_EMPTY);
                    throw new ApplicationException(error);
                }

                if (!InputValidation.IsValidIPAddress(ipAddress))
                {
                    var error = WebServiceFaultExceptionHandler.ConstructErrorMessage(MessageID.INVALID_IP);
                    throw new ApplicationException(error);
                }

                // The serializer is built for List<MemoryInfo>, so the output is a JSON array with
                // one object per entry of the converted list.
                List<MemoryInfo> memInfoList = GetMemoryInfo(sessionId, ipAddress);
                // SERIALIZE THE MEMORYINFO LIST OBJECT TO JSON.
                var serializer = new DataContractJsonSerializer(memInfoList.GetType());

                var stream = new MemoryStream();
                serializer.WriteObject(stream, memInfoList);

                // UTF-8 decoding of the buffer gives the JSON text, as in GetServerJsonObject.
                param = Encoding.UTF8.GetString(stream.ToArray());
            }
            catch (Exception ex)
            {
                LoggerProxy.Instance.WriteExceptionError(ex, MessageID.ERROR_MEMORY_NOT_FOUND);
                Trace.TraceError(ex.Message);
                WebServiceFaultExceptionHandler.HandleAndThrowFaultException(WebOperationContext.Current,
                                     Convert.ToUInt64(MessageID.ERROR_MEMORY_NOT_FOUND),
                                     MessageID.ERROR_MEMORY_NOT_FOUND.ToString(),
                                     ex.Message, ex.GetType().ToString());
            }
            finally
            {
                LoggerProxy.Instance.WriteExit();
            }
            return param;  
        }


        /// <summary>
        /// Gets the CPU json object.
        /// </summary>
        /// <param name="sessionId"> session id should be exist in the ServerFactory.</param>
        /// <param name="ipAddress"> Device IP address.</param>
        /// <returns></returns>
        public string GetCPUJsonObject(string sessionId, string ipAddress)
        {
            // Serializes the list from GetCPUInfo. Argument faults are raised here under the CPU
            // code before the inner call repeats the same checks.
            string param = string.Empty;
            LoggerProxy.Instance.WriteEnter();
            try
            {
                if (string.IsNullOrEmpty(sessionId)) 
                {
                    var error = WebServiceFaultExceptionHandler.ConstructErrorMessage(MessageID.ERROR_SESSIONID_EMPTY);
                    throw new ApplicationException(error);
                }

                if (!InputValidation.IsValidIPAddress(ipAddress))
                {
                    var error = WebServiceFaultExceptionHandler.ConstructErrorMessage(MessageID.INVALID_IP);
                    throw new ApplicationException(error);
                }

                // Any exception from the inner call reaches the catch block below and is logged
                // again under ERROR_CPU_NOT_FOUND.
                List<CPUInfo> cpuInfo = GetCPUInfo(sessionId, ipAddress);
                // SERIALIZE THE CPUInfo LIST OBJECT TO JSON.
                var serializer = new DataContractJsonSerializer(cpuInfo.GetType());

                var stream = new MemoryStream();
                serializer.WriteObject(stream, cpuInfo);

                // The returned string is the JSON array of CPU entries, for example "[]" when the
                // device reports none.
                param = Encoding.UTF8.GetString(stream.ToArray());
            }
            catch (Exception ex)
            {
                LoggerProxy.Instance.WriteExceptionError(ex, MessageID.ERROR_CPU_NOT_FOUND);
                Trace.TraceError(ex.Message);
                WebServiceFaultExceptionHandler.HandleAndThrowFaultException(WebOperationContext.Current,
                                     Convert.ToUInt64(MessageID.ERROR_CPU_NOT_FOUND),
                                     MessageID.ERROR_CPU_NOT_FOUND.ToString(),
                                     ex.Message, ex.GetType().ToString());
            }
            finally
            {
                LoggerProxy.Instance.WriteExit();
            }
            return param;  
        }

        /// <summary>
        /// Gets the Eventlog json object.
        /// </summary>
        /// <param name="sessionId">session id should be exist in the ServerFactory</param>
        /// <param name="ipAddress">Device IP address.</param>
        /// <returns></returns>
        public string GetEventLogJsonObject(string sessionId, string ipAddress)
        {
            // Serializes the list from GetEventLogInfo to a JSON array string, following the same
            // pattern as the memory and CPU variants.
            string param = string.Empty;
            LoggerProxy.Instance.WriteEnter();
            try
            {
                if (string.IsNullOrEmpty(sessionId)) 
                {
                    var error = WebServiceFaultExceptionHandler.ConstructErrorMessage(MessageID.ERROR_SESSIONID_EMPTY);
                    throw new ApplicationException(error);
                }

                if (!InputValidation.IsValidIPAddress(ipAddress))
                {
                    var error = WebServiceFaultExceptionHandler.ConstructErrorMessage(MessageID.INVALID_IP);
                    throw new ApplicationException(error);
                }

                // The event log is read from the device through the inner call, so each JSON
                // request performs a fresh lookup.
                List<EventLogInfo> eventLogInfo = GetEventLogInfo(sessionId, ipAddress);
                // SERIALIZE THE EVENTLOG LIST OBJECT TO JSON.
                var serializer = new DataContractJsonSerializer(eventLogInfo.GetType());

                var stream = new MemoryStream();
                serializer.WriteObject(stream, eventLogInfo);

                // Decoding the UTF-8 buffer gives the returned JSON. Failures leave the initial
                // empty string as the value.
                param = Encoding.UTF8.GetString(stream.ToArray());
            }
            catch (Exception ex)
            {
                LoggerProxy.Instance.WriteExceptionError(ex, MessageID.ERROR_EVENTLOG_NOT_FOUND);
                Trace.TraceError(ex.Message);
                WebServiceFaultExceptionHandler.HandleAndThrowFaultException(WebOperationContext.Current,
                                     Convert.ToUInt64(MessageID.ERROR_EVENTLOG_NOT_FOUND),
                                     MessageID.ERROR_EVENTLOG_NOT_FOUND.ToString(),
                                     ex.Message, ex.GetType().ToString());
            }
            finally
            {
                LoggerProxy.Instance.WriteExit();
            }
            return param;  
        }

        /// <summary>
        /// Get the Fan Information from the server
        /// </summary>
        /// <param name="sessionId"> session id should be exist in the ServerFactory. </param>
        /// <param name="ipAddress">Device IP address</param>
        /// <returns></returns>
        public List<FanInfo> GetFanInfo(string sessionId, string ipAddress)
        {
            // Fan readings come from the device's GetFanList call and are converted, together with
            // the IP address, by ServiceHelper.GetFanInfo.
            List<FanInfo> param = null;
            LoggerProxy.Instance.WriteEnter();
            try
            {
                if (string.IsNullOrEmpty(sessionId)) 
                {
                    var error = WebServiceFaultExceptionHandler.ConstructErrorMessage(MessageID.ERROR_SESSIONID_EMPTY);
                    throw new ApplicationException(error);
                }

                if (!InputValidation.IsValidIPAddress(ipAddress))
                {
                    var error = WebServiceFaultExceptionHandler.ConstructErrorMessage(MessageID.INVALID_IP);
                    throw new ApplicationException(error);
                }

                string trace = string.Format("DeviceIP={0} ", ipAddress);

                LoggerProxy.Instance.WriteParam("trace", trace);
                // GET THE SERVER MANAGER FOR CURRENT USER
                ServerManager sv = ServerFactory.GetInstanceWithGuid(sessionId);

                if (sv == null)
                {
                    throw new HiException("Server Device for ip address " + ipAddress + " and sessionId " + sessionId + " not found.");
                }

                //Get the ServerDevice based on IP
                ServerDevice s = sv.GetServerDevice(ipAddress);

                // An unknown device is logged with the server code and reported under the fan code
                // by the catch block.
                if (s == null)
                {
                    LoggerProxy.Instance.WriteError(MessageID.ERROR_SERVER_NOT_FOUND);
                    throw new Exception(MessageID.ERROR_SERVER_NOT_FOUND.ToString());
                }

                //Get the fanInfo
                var fan = s.GetFanList();
                //Create the list of fan from IList<SensorInfo> of ServerDevice.
                param = ServiceHelper.GetFanInfo(fan, ipAddress);
            }
            catch (Exception ex)
            {
                // Reported under ERROR_FAN_NOT_FOUND, whatever step failed.
                LoggerProxy.Instance.WriteExceptionError(ex, MessageID.ERROR_FAN_NOT_FOUND);
                Trace.TraceError(ex.Message);
                WebServiceFaultExceptionHandler.HandleAndThrowFaultException(WebOperationContext.Current,
                                     Convert.ToUInt64(MessageID.ERROR_FAN_NOT_FOUND),
                                     MessageID.ERROR_FAN_NOT_FOUND.ToString(),
                                     ex.Message, ex.GetType().ToString());
            }
            finally
            {
                LoggerProxy.Instance.WriteExit();
            }
            return param;
        }

        /// <summary>
        /// Get the FRU Information from the server.
        /// </summary>
        /// <param name="sessionId">session id should be exist in the ServerFactory</param>
        /// <param name="ipAddress">Device IP address</param>
        /// <returns></returns>
        public FRUInfo GetFRUInfo(string sessionId, string ipAddress)
        {
            // Unlike the list queries, this returns a single FRUInfo built from the whole FRUList.
            // It stays null until ServiceHelper.GetFRUInfo returns.
            FRUInfo param = null;
            LoggerProxy.Instance.WriteEnter();
            try
            {
                if (string.IsNullOrEmpty(sessionId)) 
                {
                    var error = WebServiceFaultExceptionHandler.ConstructErrorMessage(MessageID.ERROR_SESSIONID_EMPTY);
                    throw new ApplicationException(error);
                }

                if (!InputValidation.IsValidIPAddress(ipAddress))
                {
                    var error = WebServiceFaultExceptionHandler.ConstructErrorMessage(MessageID.INVALID_IP);
                    throw new ApplicationException(error);
                }

                string trace = string.Format("DeviceIP={0} ", ipAddress);

                LoggerProxy.Instance.WriteParam("trace", trace);
                // GET THE SERVER MANAGER FOR CURRENT USER
                ServerManager sv = ServerFactory.GetInstanceWithGuid(sessionId);

                if (sv == null)
                {
                    throw new HiException("Server Device for ip address " + ipAddress + " and sessionId " + sessionId + " not found.");
                }

                //Get the ServerDevice based on IP
                ServerDevice s = sv.GetServerDevice(ipAddress);

                if (s == null)
                {
                    LoggerProxy.Instance.WriteError(MessageID.ERROR_SERVER_NOT_FOUND);
                    throw new Exception(MessageID.ERROR_SERVER_NOT_FOUND.ToString());
                }

                //Get the FRU list
                var fru = s.FRUList;
                //Create the FRU information from IList<FruInfo> of ServerDevice.
                param = ServiceHelper.GetFRUInfo(fru, ipAddress);
            }
            catch (Exception ex)
            {
                // Reported under ERROR_FRU_NOT_FOUND, whatever step failed.
                LoggerProxy.Instance.WriteExceptionError(ex, MessageID.ERROR_FRU_NOT_FOUND);
                Trace.TraceError(ex.Message);
                WebServiceFaultExceptionHandler.HandleAndThrowFaultException(WebOperationContext.Current,
                                     Convert.ToUInt64(MessageID.ERROR_FRU_NOT_FOUND),
                                     MessageID.ERROR_FRU_NOT_FOUND.ToString(),
                                     ex.Message, ex.GetType().ToString());
            }
            finally
            {
                LoggerProxy.Instance.WriteExit();
            }
            return param;
        }

        /// <summary>
        /// Get the TemperatureSensor Information from the server.
        /// </summary>
        /// <param name="sessionId"> session id should be exist in the ServerFactory.</param>
        /// <param name="ipAddress">Device IP address</param>
        /// <returns></returns>
        public List<TemperatureSensorInfo> GetTemperatureSensorInfo(string sessionId, string ipAddress)
        {
            // Temperature readings come from GetTemperatureSensorList on the device and are
            // converted with the IP address.
            List<TemperatureSensorInfo> param = null;
            LoggerProxy.Instance.WriteEnter();
            try
            {
                // Only this operation also requires the session id to pass IsValidGUID. A
                // non-empty id in the wrong format is rejected here, before any lookup, with the
                // same ERROR_SESSIONID_EMPTY message as an empty one.
                if (string.IsNullOrEmpty(sessionId) || !InputValidation.IsValidGUID(sessionId)) 
                {
                    var error = WebServiceFaultExceptionHandler.ConstructErrorMessage(MessageID.ERROR_SESSIONID_EMPTY);
                    throw new ApplicationException(error);
                }

                if (!InputValidation.IsValidIPAddress(ipAddress))
                {
                    var error = WebServiceFaultExceptionHandler.ConstructErrorMessage(MessageID.INVALID_IP);
                    throw new ApplicationException(error);
                }

                string trace = string.Format("DeviceIP={0} ", ipAddress);

                LoggerProxy.Instance.WriteParam("trace", trace);
                // GET THE SERVER MANAGER FOR CURRENT USER
                ServerManager sv = ServerFactory.GetInstanceWithGuid(sessionId);

                if (sv == null)
                {
                    throw new HiException("Server Device for ip address " + ipAddress + " and sessionId " + sessionId + " not found.");
                }

                //Get the ServerDevice based on IP
                ServerDevice s = sv.GetServerDevice(ipAddress);

                if (s == null)
                {
                    LoggerProxy.Instance.WriteError(MessageID.ERROR_SERVER_NOT_FOUND);
                    throw new Exception(MessageID.ERROR_SERVER_NOT_FOUND.ToString());
                }

                //Get the temperature sensor
                var temp = s.GetTemperatureSensorList();
                //Create the list of temp from IList<SensorInfo> of ServerDevice.
                param = ServiceHelper.GetTemperatureInfo(temp, ipAddress);
            }
            catch (Exception ex)
            {
                // Reported under ERROR_TEMP_SENSOR_NOT_FOUND, including the session id format
                // check above.
                LoggerProxy.Instance.WriteExceptionError(ex, MessageID.ERROR_TEMP_SENSOR_NOT_FOUND);
                Trace.TraceError(ex.Message);
                WebServiceFaultExceptionHandler.HandleAndThrowFaultException(WebOperationContext.Current,
                                     Convert.ToUInt64(MessageID.ERROR_TEMP_SENSOR_NOT_FOUND),
                                     MessageID.ERROR_TEMP_SENSOR_NOT_FOUND.ToString(),
                                     ex.Message, ex.GetType().ToString());
            }
            finally
            {
                LoggerProxy.Instance.WriteExit();
            }
            return param;
        }

        /// <summary>
        /// Get the Voltage Sensor Information from the server
        /// </summary>
        /// <param name="sessionId">session id should be exist in the ServerFactory</param>
        /// <param name="ipAddress">Device IP address</param>
        /// <returns></returns>
        public List<VoltageSensorInfo> GetVoltageSensorInfo(string sessionId, string ipAddress)
        {
            // Voltage readings come from GetVoltageSensorList on the device and are converted with
            // the IP address. Unlike the temperature query, the session id format is not checked
            // here.
            List<VoltageSensorInfo> param = null;
            LoggerProxy.Instance.WriteEnter();
            try
            {
                if (string.IsNullOrEmpty(sessionId)) 
                {
                    var error = WebServiceFaultExceptionHandler.ConstructErrorMessage(MessageID.ERROR_SESSIONID_EMPTY);
                    throw new ApplicationException(error);
                }

                if (!InputValidation.IsValidIPAddress(ipAddress))
                {
                    var error = WebServiceFaultExceptionHandler.ConstructErrorMessage(MessageID.INVALID_IP);
                    throw new ApplicationException(error);
                }

                string trace = string.Format("DeviceIP={0} ", ipAddress);

                LoggerProxy.Instance.WriteParam("trace", trace);
                // GET THE SERVER MANAGER FOR CURRENT USER
                ServerManager sv = ServerFactory.GetInstanceWithGuid(sessionId);

                if (sv == null)
                {
                    throw new HiException("Server Device for ip address " + ipAddress + " and sessionId " + sessionId + " not found.");
                }

                //Get the ServerDevice based on IP
                ServerDevice s = sv.GetServerDevice(ipAddress);

                if (s == null)
                {
                    LoggerProxy.Instance.WriteError(MessageID.ERROR_SERVER_NOT_FOUND);
                    throw new Exception(MessageID.ERROR_SERVER_NOT_FOUND.ToString());
                }

                //Get the voltage sensor
                var volt = s.GetVoltageSensorList();
                //Create the list of voltage from IList<SensorInfo> of ServerDevice.
                param = ServiceHelper.GetVoltageInfo(volt, ipAddress);
            }
            catch (Exception ex)
            {
                // Reported under ERROR_VOLT_SENSOR_NOT_FOUND, whatever step failed.
                LoggerProxy.Instance.WriteExceptionError(ex, MessageID.ERROR_VOLT_SENSOR_NOT_FOUND);
                Trace.TraceError(ex.Message);
                WebServiceFaultExceptionHandler.HandleAndThrowFaultException(WebOperationContext.Current,
                                     Convert.ToUInt64(MessageID.ERROR_VOLT_SENSOR_NOT_FOUND),
                                     MessageID.ERROR_VOLT_SENSOR_NOT_FOUND.ToString(),
                                     ex.Message, ex.GetType().ToString());
            }
            finally
            {
                LoggerProxy.Instance.WriteExit();
            }
            return param;
        }

        /// <summary>
        /// Returns the session id that AddServer last stored for the client id, or the empty string
        /// when the client id is null, empty or unknown. For example, after AddServer with session
        /// "s1" and client "c1", GetSessionId("c1") gives "s1"; a later AddServer with "s2" for
        /// "c1" makes it return "s2". It neither logs nor faults.
        /// </summary>
        public string GetSessionId(string clientId)
        {
            string sessionId;
            // The emptiness check comes first because ConcurrentDictionary throws on a null key.
            // It also keeps an empty client id from matching anything.
            if (!string.IsNullOrEmpty(clientId) && _sessionIds.TryGetValue(clientId, out sessionId))
            {
                return sessionId;
            }
            return string.Empty;
        }

        /// <summary>
        /// This API returns information about all Servers added to the Session.
        /// </summary>
        /// <param name="sessionId">SessionId for which all Servers need to be retrived.</param>
        /// <returns></returns>
        public List<ServerInfo> GetAllServers(string sessionId)
        {
            // Converts every device held by the session's manager into ServerInfo, passing each
            // device's own Ipv4Address. The list starts empty, so a session with no devices
            // returns an empty list.
            var param = new List<ServerInfo>();
            LoggerProxy.Instance.WriteEnter();
            try
            {
                if (string.IsNullOrEmpty(sessionId)) 
                {
                    var error = WebServiceFaultExceptionHandler.ConstructErrorMessage(MessageID.ERROR_SESSIONID_EMPTY);
                    throw new ApplicationException(error);
                }
                // GET THE SERVER MANAGER FOR CURRENT USER
                ServerManager sv = ServerFactory.GetInstanceWithGuid(sessionId);

                if (sv == null)
                {
                    throw new HiException("Server Device for sessionId " + sessionId + " not found.");
                }

                //Get all server devices of the session.
                IList<ServerDevice> s = sv.GetServerDevices();

                // A null device list is treated as an error, distinct from an empty list, which
                // simply yields no entries.
                if (s == null)
                {
                    var error = WebServiceFaultExceptionHandler.ConstructErrorMessage(MessageID.ERROR_GET_ALL_SERVERS);
                    throw new ApplicationException(error);
                }

                // No SNMP model lookup is made here, so Model carries only what
                // ServiceHelper.GetServerInfo sets. SessionId is also not reassigned, as it is in
                // AddServer.
                foreach (ServerDevice device in s)
                {
                    var serverInfo = ServiceHelper.GetServerInfo(device, device.Ipv4Address, sessionId);
                    // A null conversion for any device stops the loop by throwing. Devices after
                    // it are not converted, while those already added remain in the list.
                    if (serverInfo == null)
                    {
                        var error = MessageID.ERROR_SERVER_NOT_FOUND.ToString();
                        LoggerProxy.Instance.WriteError(MessageID.ERROR_SERVER_NOT_FOUND);
                        throw new Exception(error);
                    }
                    param.Add(serverInfo); 
                }
            }
            catch (Exception ex)
            {
                // Every failure is reported under ERROR_SERVER_NOT_FOUND, including a null device
                // list that was raised with ERROR_GET_ALL_SERVERS text.
                LoggerProxy.Instance.WriteExceptionError(ex, MessageID.ERROR_SERVER_NOT_FOUND);
                Trace.TraceError(ex.Message);
                WebServiceFaultExceptionHandler.HandleAndThrowFaultException(WebOperationContext.Current,
                                     Convert.ToUInt64(MessageID.ERROR_SERVER_NOT_FOUND),
                                     MessageID.ERROR_SERVER_NOT_FOUND.ToString(),
                                     ex.Message, ex.GetType().ToString());
            }
            finally
            {
                LoggerProxy.Instance.WriteExit();
            }
            // On success this holds one entry per device, in the order the manager returned them.
            return param;
        }
        #endregion
    }
}
