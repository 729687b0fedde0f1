/*
 * Exposes server hardware operations as a WCF service: switching the LID display, powering on or
 * off, recycling power, handling a firmware upgrade request by switching the LID display off, and
 * choosing a boot option. Every operation follows the same path. It validates the session id and
 * IP address, logs the IP, resolves a ServerManager from ServerFactory by session id, asks that
 * manager for the ServerDevice at the IP, and then calls the device. Any exception along the way
 * is logged, traced and passed to WebServiceFaultExceptionHandler under a message id chosen per
 * operation. WriteEnter and WriteExit bracket each call, and the constructor sets up the factory
 * that every lookup queries.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;



using System.Diagnostics;

using Draviria.Storage;
using Draviria.Storage.Management;

using Draviria.ServerAPI;

using Draviria.Server.WebService;
using Draviria.Server.WebService.Contract;
using Draviria.Server.WebService.Util;

using Draviria.WebServices.Common;

namespace Draviria.Server.WebService.Impl
{
    /// <summary>
    /// Single instance mode means one object serves every request. The class itself holds no
    /// fields, so calls share only what ServerFactory and LoggerProxy hold. Exception details are
    /// included in faults sent to clients.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, IncludeExceptionDetailInFaults = true)]
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class ServerManagementImpl : IServerManagement
    {
        /// <summary>
        /// Runs when the service instance is built, so the ServerFactory lookups in each operation
        /// have a factory to query.
        /// </summary>
        public ServerManagementImpl()
        {
            // check if the server factory is created and create it
            ServiceHelper.CreateServerFactory();
        }

        /// <summary>
        /// This method turns LED light switch ON/OFF
        /// </summary>
        /// <param name="ipAddress">IP address of the server</param>
        /// <param name="sessionId">Session id to look up the server instance</param>
        /// <param name="isLEDOff">TRUE for OFF, FALSE for ON</param>
        public RestResultInfo SetServerLIDDisplay(string sessionId, string ipAddress, bool isLEDOff)
        {
            // Only its three fields are filled, and only on success; a failure goes through the
            // catch instead.
            RestResultInfo info = new RestResultInfo();
            // Paired with WriteExit in the finally block, so exit is logged even when the catch
            // passes the error on.
            Storage.LoggerProxy.Instance.WriteEnter();
            try
            {
                // Null and empty session ids are both rejected before any lookup, and the
                // exception is caught below like every other failure.
                if (String.IsNullOrEmpty(sessionId))
                {
                    // Construct user message
                    var userMessage = WebServiceFaultExceptionHandler.ConstructErrorMessage(MessageID.ERROR_SESSIONID_EMPTY);
                    // The constructed user message becomes the exception text, which the catch
                    // forwards as the fault detail.
                    throw new ApplicationException(userMessage);
                }
                // The address is validated before it is logged or used for a device lookup.
                if (!InputValidation.IsValidIPAddress(ipAddress))
                {
                    // Construct user message
                    var userMessage = WebServiceFaultExceptionHandler.ConstructErrorMessage(MessageID.INVALID_IP);
                    throw new ApplicationException(userMessage);
                }
                // Log the paramater data
                string pdata = string.Format("DeviceIP={0} ", ipAddress);
                // Only the IP address goes to the parameter log; the session id is not written.
                LoggerProxy.Instance.WriteParam("pdata", pdata);

                // The session id selects the ServerManager; a null result means no manager is
                // known for this session.
                ServerManager servManagerObj = ServerFactory.GetInstanceWithGuid(sessionId);

                if (servManagerObj == null)
                {
                        // The message names the IP but not the session id; like every throw here
                        // it lands in the catch below.
                        throw new HiException("Server Device for ip address " + ipAddress + " and given sessionId not found.");
                }

                // The device is looked up through this session's manager, not globally.
                ServerDevice serverDeviceObj = servManagerObj.GetServerDevice(ipAddress);

                if (serverDeviceObj == null)
                {
                    // Logged here under its own id, and then logged again by the catch under the
                    // LID id.
                    LoggerProxy.Instance.WriteError(MessageID.ERROR_SERVER_NOT_FOUND);
                    // The exception text is the enum name itself, so the client sees
                    // ERROR_SERVER_NOT_FOUND as the message.
                    throw new Exception(
                            MessageID.ERROR_SERVER_NOT_FOUND.ToString());
                }

                // Turns the LID display OFF/ON
                if (isLEDOff)
                    serverDeviceObj.LIDOff();
                else
                    serverDeviceObj.LIDOn();

                // Reached only when the device call returned without throwing.
                info.Message = "LID operation successfully completed";
                info.Result = "OK";
                info.ResultCode = "0";
            }
            catch (Exception e)
            {
                // The id follows the requested direction, not the step that failed. For example,
                // an invalid IP with isLEDOff true is reported as ERROR_SERVER_LID_OFF, carrying
                // the INVALID_IP text as its message.
                MessageID msgId;
                if(isLEDOff)
                    msgId = MessageID.ERROR_SERVER_LID_OFF;
                else
                    msgId = MessageID.ERROR_SERVER_LID_ON;

                LoggerProxy.Instance.WriteExceptionError(e, msgId);
                // Also written to System.Diagnostics trace listeners, separately from LoggerProxy.
                System.Diagnostics.Trace.TraceError(e.Message);

                // The enum's numeric value becomes the fault code and its name the fault name,
                // while the original exception's message and type name are passed along as detail.
                WebServiceFaultExceptionHandler.HandleAndThrowFaultException(
                    WebOperationContext.Current,
                    Convert.ToUInt64(msgId),
                    msgId.ToString(),
                    e.Message,
                    e.GetType().ToString());
            }
            finally
            {
                Storage.LoggerProxy.Instance.WriteExit();
            }
            return info;
        }

        /// <summary>
        /// This method power off or power on the server
        /// </summary>
        /// <param name="ipAddress">IP address of the server</param>
        /// <param name="sessionId">Session id to look up the server instance</param>
        /// <param name="isPowerOff">TRUE for power off, FALSE for power on</param>
        public RestResultInfo SetServerPowerStatus(string sessionId, string ipAddress, bool isPowerOff)
        {
            RestResultInfo info = new RestResultInfo();
            Storage.LoggerProxy.Instance.WriteEnter();
            try
            {
                // Same validation and lookup sequence as SetServerLIDDisplay, but failures here
                // are reported under the power code for the requested direction.
                if (String.IsNullOrEmpty(sessionId))
                {
                    // Construct user message
                    var userMessage = WebServiceFaultExceptionHandler.ConstructErrorMessage(MessageID.ERROR_SESSIONID_EMPTY);
                    throw new ApplicationException(userMessage);
                }
                if (!InputValidation.IsValidIPAddress(ipAddress))
                {
                    // Construct user message
                    var userMessage = WebServiceFaultExceptionHandler.ConstructErrorMessage(MessageID.INVALID_IP);
                    throw new ApplicationException(userMessage);
                }
                // Log the paramater data
                string pdata = string.Format("DeviceIP={0} ", ipAddress);
                LoggerProxy.Instance.WriteParam("pdata", pdata);

                ServerManager servManagerObj = ServerFactory.GetInstanceWithGuid(sessionId);

                if (servManagerObj == null)
                {
                    throw new HiException("Server Device for ip address " + ipAddress + " and given sessionId not found.");
                }

                ServerDevice serverDeviceObj = servManagerObj.GetServerDevice(ipAddress);

                if (serverDeviceObj == null)
                {
                    LoggerProxy.Instance.WriteError(MessageID.ERROR_SERVER_NOT_FOUND);
                    throw new Exception(
                            MessageID.ERROR_SERVER_NOT_FOUND.ToString());
                }

                // The current state is read first, so a request for the state the server is
                // already in is refused instead of sent to the device.
                string pstatus = serverDeviceObj.GetPowerStatus();
                // Any status containing "off" in any case counts as off; for example, "Power Off"
                // becomes "power off" and sets isOff. A null status would throw in ToLower and be
                // reported through the catch.
                bool isOff = pstatus.ToLower().Contains("off");
                // Turns server power OFF/ON
                if (isPowerOff)
                {
                    // For example, a power-off request on a server reporting "Off" throws with
                    // message ERROR_SERVER_ALREADY_POWER_OFF, which the catch reports under the
                    // ERROR_SERVER_POWER_OFF code.
                    if (isOff)
                        throw new Exception(
                            MessageID.ERROR_SERVER_ALREADY_POWER_OFF.ToString());

                    serverDeviceObj.PowerOff();
                }
                else
                {
                    // Any status without "off" counts as on, so a status text not containing "off"
                    // blocks power on.
                    if (!isOff)
                        throw new Exception(
                            MessageID.ERROR_SERVER_ALREADY_POWER_ON.ToString());

                    serverDeviceObj.PowerOn();
                }
                info.Message = "Power operation successfully completed";
                info.Result = "OK";
                info.ResultCode = "0";
            }
             catch (Exception e)
            {
                MessageID msgId;
                // Chosen by the requested direction, so validation and lookup failures are also
                // reported as a power-on or power-off error.
                if(isPowerOff)
                    msgId = MessageID.ERROR_SERVER_POWER_OFF;
                else
                    msgId = MessageID.ERROR_SERVER_POWER_ON;

                LoggerProxy.Instance.WriteExceptionError(e, msgId);
                System.Diagnostics.Trace.TraceError(e.Message);

                WebServiceFaultExceptionHandler.HandleAndThrowFaultException(
                    WebOperationContext.Current,
                    Convert.ToUInt64(msgId),
                    msgId.ToString(),
                    e.Message,
                    e.GetType().ToString());
            }
            finally
            {
                Storage.LoggerProxy.Instance.WriteExit();
            }
            return info;
        }

        /// <summary>
        /// This method recycle server power, power off first and then power on
        /// </summary>
        /// <param name="ipAddress">IP address of the server</param>
        /// <param name="sessionId">Session id to look up the server instance</param>
        public RestResultInfo SetServerPowerRecycle(string sessionId, string ipAddress)
        {
            RestResultInfo info = new RestResultInfo();
            Storage.LoggerProxy.Instance.WriteEnter();
            try
            {
                // Validation and lookup match the other operations; unlike SetServerPowerStatus,
                // no status is read before acting.
                if (String.IsNullOrEmpty(sessionId))
                {
                    // Construct user message
                    var userMessage = WebServiceFaultExceptionHandler.ConstructErrorMessage(MessageID.ERROR_SESSIONID_EMPTY);
                    throw new ApplicationException(userMessage);
                }
                if (!InputValidation.IsValidIPAddress(ipAddress))
                {
                    // Construct user message
                    var userMessage = WebServiceFaultExceptionHandler.ConstructErrorMessage(MessageID.INVALID_IP);
                    throw new ApplicationException(userMessage);
                }
                // Log the paramater data
                string pdata = string.Format("DeviceIP={0} ", ipAddress);
                LoggerProxy.Instance.WriteParam("pdata", pdata);

                ServerManager servManagerObj = ServerFactory.GetInstanceWithGuid(sessionId);

                if (servManagerObj == null)
                {
                    throw new HiException("Server Device for ip address " + ipAddress + " and given sessionId not found.");
                }

                ServerDevice serverDeviceObj = servManagerObj.GetServerDevice(ipAddress);

                if (serverDeviceObj == null)
                {
                    LoggerProxy.Instance.WriteError(MessageID.ERROR_SERVER_NOT_FOUND);
                    throw new Exception(
                            MessageID.ERROR_SERVER_NOT_FOUND.ToString());
                }

                // The device performs the off-then-on cycle in this single call, whatever its
                // current power state.
                serverDeviceObj.PowerRecycle();
                info.Message = "Power recycle successfully completed.";
                info.Result = "OK";
                info.ResultCode = "0";
            }
             catch (Exception e)
            {
                MessageID msgId;
                // One id covers every failure, since this operation has no direction to choose
                // from.
                msgId = MessageID.ERROR_SERVER_POWER_RECYCLE;

                LoggerProxy.Instance.WriteExceptionError(e, msgId);
                System.Diagnostics.Trace.TraceError(e.Message);

                WebServiceFaultExceptionHandler.HandleAndThrowFaultException(
                    WebOperationContext.Current,
                    Convert.ToUInt64(msgId),
                    msgId.ToString(),
                    e.Message,
                    e.GetType().ToString());
            }
            finally
            {
                Storage.LoggerProxy.Instance.WriteExit();
            }
            return info;
        }

        /// <summary>
        /// This method handles a firmware upgrade request; it turns the LID display OFF
        /// </summary>
        /// <param name="ipAddress">IP address of the server</param>
        /// <param name="sessionId">Session id to look up the server instance</param>
        /// <param name="fullFileName">full file name, included local directory</param>
        public RestResultInfo SetServerFirmwareUpgrade(string sessionId, string ipAddress, string fullFileName)
        {
            RestResultInfo info = new RestResultInfo();
            Storage.LoggerProxy.Instance.WriteEnter();
            try
            {
                // Only sessionId and ipAddress are validated here, with the same sequence as the
                // other operations.
                if (String.IsNullOrEmpty(sessionId))
                {
                    // Construct user message
                    var userMessage = WebServiceFaultExceptionHandler.ConstructErrorMessage(MessageID.ERROR_SESSIONID_EMPTY);
                    throw new ApplicationException(userMessage);
                }
                if (!InputValidation.IsValidIPAddress(ipAddress))
                {
                    // Construct user message
                    var userMessage = WebServiceFaultExceptionHandler.ConstructErrorMessage(MessageID.INVALID_IP);
                    throw new ApplicationException(userMessage);
                }
                // Log the paramater data
                string pdata = string.Format("DeviceIP={0} ", ipAddress);
                LoggerProxy.Instance.WriteParam("pdata", pdata);

                ServerManager servManagerObj = ServerFactory.GetInstanceWithGuid(sessionId);

                if (servManagerObj == null)
                {
                    throw new HiException("Server Device for ip address " + ipAddress + " and given sessionId not found.");
                }

                ServerDevice serverDeviceObj = servManagerObj.GetServerDevice(ipAddress);

                if (serverDeviceObj == null)
                {
                    LoggerProxy.Instance.WriteError(MessageID.ERROR_SERVER_NOT_FOUND);
                    throw new Exception(
                            MessageID.ERROR_SERVER_NOT_FOUND.ToString());
                }

                // Turns the LID display OFF
                serverDeviceObj.LIDOff();
                // Success reports the same message text as SetServerLIDDisplay.
                info.Message = "LID operation successfully completed";
                info.Result = "OK";
                info.ResultCode = "0";
            }
             catch (Exception e)
            {
                MessageID msgId;
                // Any failure, including an empty session id or an invalid IP, is reported as a
                // firmware upgrade error.
                msgId = MessageID.ERROR_SERVER_FIRMWARE_UPGRADE;

                LoggerProxy.Instance.WriteExceptionError(e, msgId);
                System.Diagnostics.Trace.TraceError(e.Message);

                WebServiceFaultExceptionHandler.HandleAndThrowFaultException(
                    WebOperationContext.Current,
                    Convert.ToUInt64(msgId),
                    msgId.ToString(),
                    e.Message,
                    e.GetType().ToString());
            }
            finally
            {
                Storage.LoggerProxy.Instance.WriteExit();
            }
            return info;
        }

        /// <summary>
        /// This method sets the boot option for server
        /// </summary>
        /// <param name="ipAddress">IP address of the server</param>
        /// <param name="sessionId">Session id to look up the server instance</param>
        /// <param name="bootOption"> boot option. Valid values are:
        ///   "NORMAL" ,"SVC_PARTITION", "PXE",  "CDROM" , "HDD" , "BIOS_SETUP", "FLOPPY", "HDD_SAFE"
        /// </param>
        public RestResultInfo SetServerBootOption(string sessionId, string ipAddress, string bootOption)
        {
            RestResultInfo info = new RestResultInfo();
            Storage.LoggerProxy.Instance.WriteEnter();
            try
            {
                // Each matching case assigns it and the default throws, so it is definitely
                // assigned before SetBootOption uses it.
                int boot;   // actual boot value
                if (String.IsNullOrEmpty(sessionId))
                {
                    // Construct user message
                    var userMessage = WebServiceFaultExceptionHandler.ConstructErrorMessage(MessageID.ERROR_SESSIONID_EMPTY);
                    throw new ApplicationException(userMessage);
                }
                if (!InputValidation.IsValidIPAddress(ipAddress))
                {
                    // Construct user message
                    var userMessage = WebServiceFaultExceptionHandler.ConstructErrorMessage(MessageID.INVALID_IP);
                    throw new ApplicationException(userMessage);
                }
                // Log the paramater data
                string pdata = string.Format("DeviceIP={0} ", ipAddress);
                LoggerProxy.Instance.WriteParam("pdata", pdata);

                ServerManager servManagerObj = ServerFactory.GetInstanceWithGuid(sessionId);

                if (servManagerObj == null)
                {
                    throw new HiException("Server Device for ip address " + ipAddress + " and given sessionId not found.");
                }

                ServerDevice serverDeviceObj = servManagerObj.GetServerDevice(ipAddress);

                if (serverDeviceObj == null)
                {
                    LoggerProxy.Instance.WriteError(MessageID.ERROR_SERVER_NOT_FOUND);
                    throw new Exception(
                            MessageID.ERROR_SERVER_NOT_FOUND.ToString());
                }
                // The option is checked only after the device lookup, so an unknown session or
                // device is reported before a bad option. Matching is exact and case-sensitive:
                // "CDROM" gives 3, while "cdrom", an empty string or null fall to the default.
                switch (bootOption)
                {
                    // Values run from 0 to 7 in the order of the documented option list.
                    case "NORMAL":
                        boot = 0;
                        break;

                    case "SVC_PARTITION":
                        boot = 1;
                        break;

                    case "PXE":
                        boot = 2;
                        break;

                    case "CDROM":
                        boot = 3;
                        break;

                    case "HDD":
                        boot = 4;
                        break;

                    case "BIOS_SETUP":
                        boot = 5;
                        break;

                    case "FLOPPY":
                        boot = 6;
                        break;

                    case "HDD_SAFE":
                        boot = 7;
                        break;
                    default:
                        // Logged once here and again by the catch, both under
                        // ERROR_BOOTOPTION_INVALID.
                        LoggerProxy.Instance.WriteError(MessageID.ERROR_BOOTOPTION_INVALID);
                        throw new Exception(MessageID.ERROR_BOOTOPTION_INVALID.ToString());
                }
                // Reached only with boot between 0 and 7.
                serverDeviceObj.SetBootOption(boot);
                info.Message = "Set Boot option completed.";
                info.Result = "OK";
                info.ResultCode = "0";
           }
             catch (Exception e)
            {
                MessageID msgId;
                // Every failure in this method, including an invalid boot option, is reported
                // under the ERROR_BOOTOPTION_INVALID code.
                msgId = MessageID.ERROR_BOOTOPTION_INVALID;

                LoggerProxy.Instance.WriteExceptionError(e, msgId);
                System.Diagnostics.Trace.TraceError(e.Message);

                WebServiceFaultExceptionHandler.HandleAndThrowFaultException(
                    WebOperationContext.Current,
                    Convert.ToUInt64(msgId),
                    msgId.ToString(),
                    e.Message,
                    e.GetType().ToString());
            }
            finally
            {
                Storage.LoggerProxy.Instance.WriteExit();
            }
            return info;
        }
    
    }
    }
