using System;
using System.Linq;
using System.Text;
using System.ServiceModel.Web;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Net;
using System.ServiceModel;

using Draviria.Storage;
using Draviria.Storage.Messages;

namespace Draviria.WebServices.Common
{
    /// <summary>
    /// This class is used to provide the ability for web services to 
    /// respond to ALL unhandled exceptions not just WCF faults, it also provides
    /// the ability for REST based services to send back a fault in JSON.
    /// </summary>
    public sealed class WebServiceFaultExceptionHandler
    {
        /// <summary>
        /// Content type of a message which has the fault.
        /// </summary>
        private const string CONTENTTYPE = "application/json";

        /// <summary>
        /// HTTP header key of a message which has a fault.
        /// </summary>
        private const string FAULTKEY = "HIJSONFAULT";

        private static System.Resources.ResourceManager resManager;

        /// <summary>
        /// This method allows a normal exception to be thrown in either a WCF or RESTful web service methods
        /// code.  The code in this method will ignore the exceptions type  and convert it into a 
        /// FaultException of a WebServiceFaultException(contains details of an exception), serialize it and causes it to be thrown.  By default the fault 
        /// sent back is a JSON api fault.
        /// </summary>
        /// <param name="ctx">Operation context of the WCF or RESTful web service method.</param>
        /// <param name="messageID">String representing the unique message ID of this fault.</param>
        /// <param name="message">Long form of the error message.</param>
        public static void HandleAndThrowFaultException(WebOperationContext ctx, string messageID, string message)
        {
            // Passes error code 0 and discards messageID; the four-argument overload derives the
            // message ID from the code, so the ID given here never reaches the fault.
            HandleAndThrowFaultException(ctx, 0, messageID, message, String.Empty);
        }

        public static String ConstructErrorMessage(Object msgId)
        {
            String returnMessage= String.Empty;
            // the message is loaded from the resources; when the message does not exist, 
            // a generic error message is returned
            
            try
            {
                if (resManager == null)
                {
                    // Resources are looked up in the assembly that defines the type of msgId, so
                    // the first caller decides which assembly every later call uses.
                    Assembly assm = msgId.GetType().Assembly;
                    foreach (String resname in assm.GetManifestResourceNames())
                    {
                        // Strips the ".resources" suffix to get the base name the ResourceManager
                        // expects, e.g. "A.B.Strings.resources" becomes "A.B.Strings".
                        String baseName = resname.Substring(0, resname.Length - ".resources".Length);
                        // With several resource files only the last one enumerated is kept.
                        resManager = new System.Resources.ResourceManager(baseName, assm);
                    }
                }

                // GetString returns null for a missing key; an unknown msgId then gets the generic
                // message, which is found in the resources of the assembly that defines it.
                returnMessage = resManager.GetString(msgId.ToString()) ?? HiResourceManager.GetString(MessageID.ERR_NmslibError);
            }
            catch
            {
                // Falls back to the generic message when something threw, such as a resource
                // catalog that is missing or not one.
                msgId = MessageID.ERR_NmslibError;
                returnMessage = HiResourceManager.GetString(msgId);
            }
            return returnMessage;
        }

        /// <summary>
        /// This method allows a normal exception to be thrown in either a WCF or RESTful web service methods
        /// code.  The code in this method will ignore the exceptions type  and convert it into a 
        /// FaultException of a WebServiceFaultException(contains details of an exception), serialize it and causes it to be thrown.  By default the fault 
        /// sent back is the WCF and REST versions.  
        /// </summary>
        /// <param name="ctx">Operation context of the WCF or RESTful web service method.</param>
        /// <param name="errorCode">Integer error code of this exception.  Use 0 for any message that was not explicitly coded.</param>
        /// <param name="message">Long form of the error message.</param>
        /// THIS METHOD IS DEPRECATED - PLEASE NOTE USE IN NEW OR REVISED CODE.
        public static void HandleAndThrowFaultException(WebOperationContext ctx, ulong errorCode, string message)
        {
            // The empty string fills the ignored messageID slot of the five-argument overload.
            HandleAndThrowFaultException(ctx, errorCode, String.Empty, message, String.Empty);
        }
        public static void HandleAndThrowFaultException(WebOperationContext ctx, ulong errorCode, string obsolete, string message, string originalExceptionType)
        {
            // The third argument is dropped; only the error code decides the message ID.
            HandleAndThrowFaultException(ctx, errorCode, message, originalExceptionType);
        }

        public static void HandleAndThrowFaultException(WebOperationContext ctx, ulong errorCode, string message, string originalExceptionType)
        {
            LoggerProxy.Instance.WriteEnter();
            LoggerProxy.Instance.WriteParam("ctx", ctx);
            LoggerProxy.Instance.WriteParam("message", message);
            LoggerProxy.Instance.WriteParam("originalExceptionType", originalExceptionType);

            if (ctx == null)
            {
                // Checked before any response headers are touched, so a bad argument leaves the
                // outgoing response unchanged.
                throw new ArgumentNullException("ctx");
            }
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }
            if (originalExceptionType == null)
            {
                throw new ArgumentNullException("originalExceptionType");
            }

            WebServiceFaultException webServiceFaultException = null;
            string faultMessage = String.Empty;
            
            try
            {
                // The message ID is looked up from the numeric code, and it also picks which
                // friendly rewording formatErrorStr applies.
                string messageID = LoggerProxy.Instance.GetErrorMessageID(errorCode);

                webServiceFaultException = new WebServiceFaultException(errorCode, messageID, formatErrorStr(message, messageID), originalExceptionType);

                //Convert to a JSON message
                faultMessage = WebServiceFaultExceptionHandler.ConvertToJSON<WebServiceFaultException>(webServiceFaultException);

                //Marshall the contact type to return instead of returning an XML or JSON
                //stream, we need to package it with a message of application\json and add 
                //it to the return headers.
                ctx.OutgoingResponse.ContentType = CONTENTTYPE;
                // The status code plus the JSON header are what the client reads; the thrown
                // exception only unwinds the service method.
                ctx.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;

                // The whole JSON fault travels in a custom header, so it must remain valid as a
                // header value; Add also appends rather than replaces if the header is already
                // present.
                ctx.OutgoingResponse.Headers.Add(FAULTKEY, faultMessage);
                // The status description is also set to the JSON, unlike the overload taking an
                // Exception.
                ctx.OutgoingResponse.StatusDescription = faultMessage;

                //Return this as the Fault and allow this to come back.  The CommunicationObjectFaultedException that
                //the client would receive is just a wrapper around what would eventually be sent out in the above 
                //header info.
                //To stop the exception, it doesnt matter what is thrown as long as PI.NET2 reads the Status code and 
                //the Header value of the Outgoing response.
                throw new FaultException<WebServiceFaultException>(webServiceFaultException, message);
            }
            catch (FaultException<WebServiceFaultException> fe)
            {
                // Rethrowing with "throw fe" resets the stack trace to this line.
                throw fe;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // Runs on every path, so the logger's enter and exit calls stay paired even though
                // this method always throws.
                LoggerProxy.Instance.WriteExit();
            }
        }

        /// <summary>
        /// This method handles all regular exceptions and returns them as a fault exception.  It
        /// transforms the exception into a JSON fault anyway.
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="ex"></param>
        /// <param name="errorCode"></param>
        public static void HandleAndThrowFaultException(WebOperationContext ctx, Exception ex, ulong errorCode, string messageID)
        {
            //Right away return an null if we cant even use any of the properties.
            if (ctx == null)
            {
                // Only ctx and ex are checked; a null messageID makes formatErrorStr throw on the
                // switch.
                throw new ArgumentNullException("ctx");
            }
            if (ex == null)
            {
                throw new ArgumentNullException("ex");
            }

            WebServiceFaultException webServiceFaultException = null;
            string faultMessage = String.Empty;
            try
            {
                //Construct a contract fault out of the received error code, message and original
                //exception.
                webServiceFaultException = new WebServiceFaultException(errorCode, messageID, formatErrorStr(ex.Message, messageID), ex.GetType().ToString());

                //Convert to a JSON message
                faultMessage = WebServiceFaultExceptionHandler.ConvertToJSON<WebServiceFaultException>(webServiceFaultException);

                //Marshall the contact type to return instead of returning an XML or JSON
                //stream, we need to package it with a message of application\json and add 
                //it to the return headers.
                ctx.OutgoingResponse.ContentType = CONTENTTYPE;
                // Sets the same 500 status and header as the other overload, but leaves
                // StatusDescription unchanged.
                ctx.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;

                ctx.OutgoingResponse.Headers.Add(FAULTKEY, faultMessage);

                //Return this as the Fault and allow this to come back.  The CommunicationObjectFaultedException that
                //the client would receive is just a wrapper around what would eventually be sent out in the above 
                //header info.
                //To stop the exception, it doesnt matter what is thrown as long as PI.NET2 reads the Status code and 
                //the Header value of the Outgoing response.
                throw new FaultException<WebServiceFaultException>(webServiceFaultException, ex.Message);
            }
            catch (FaultException<WebServiceFaultException> fe)
            {
                throw fe;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Provides a utility methods that allows us to convert an object into a JSON stream.
        /// </summary>
        /// <typeparam name="T">The type of object to convert into a JSON stream.</typeparam>
        /// <param name="obj">The type of object to convert to JSON.</param>
        /// <returns>string form of JSON from the received object.</returns>
        private static string ConvertToJSON<T>(T obj)
        {
            MemoryStream ms = null;
            DataContractJsonSerializer dcjs = null;
            StreamReader sr = null;
            string jsonstring = string.Empty;

            try
            {
                // Serializes by the static type T, so only DataMember properties of T are written;
                // the backward-compatible detailMessage is emitted alongside ErrorMessage with the
                // same text.
                dcjs = new DataContractJsonSerializer(typeof(T));
                ms = new MemoryStream();

                dcjs.WriteObject(ms, obj);
                // The position must be rewound to 0 after writing, or the reader would start at
                // the end and return an empty string.
                ms.Position = 0;
                sr = new StreamReader(ms);
                jsonstring = sr.ReadToEnd();
            }
            catch (Exception e)
            {
                throw e;
            }

            return jsonstring;
        }

        /// <summary>
        /// This method deserializes a JSON message received on the web service and
        /// returns a WebServiceFaultException object.
        /// </summary>
        /// <param name="jsonString">JSON serialized stream of WebServiceFaultException</param>
        /// <returns>A deserialized instance of the WebServiceFaultException object.g</returns>
        public static WebServiceFaultException ConvertToWebServiceFaultException(string jsonString)
        {
            LoggerProxy.Instance.WriteEnter();
            LoggerProxy.Instance.WriteParam("jsonString", jsonString);

            MemoryStream ms = null;
            DataContractJsonSerializer dcjs = null;
            StreamWriter sw = null;
            object obj = null;

            try
            {
                dcjs = new DataContractJsonSerializer(typeof(WebServiceFaultException));
                ms = new MemoryStream();
                sw = new StreamWriter(ms);

                //Write the string to the memory stream
                sw.Write(jsonString);
                // Flush pushes the buffered text into the stream; without it ReadObject sees no
                // data.
                sw.Flush();
                ms.Position = 0;

                //Need to convert it back into the object to marshall in the properties
                obj = dcjs.ReadObject(ms);

                // ReadObject for this type yields either this type or null (e.g. for JSON "null"),
                // so this guard mainly catches the null case.
                if(obj is WebServiceFaultException == false)
                {
                    string msg = LoggerProxy.Instance.WriteError(MessageID.ERR_CastToJSON);
                    throw new HiException(msg, (ulong)MessageID.ERR_CastToJSON);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                LoggerProxy.Instance.WriteExit();
            }
            // Never null here, because the null case threw above.
            return obj as WebServiceFaultException;
        }

        /// <summary>
        /// orgMsg must be non-null because Contains is called on it; messageID may be null, which
        /// simply matches no case.
        /// </summary>
        private static String formatErrorStr(String orgMsg, String messageID)
        {
            String retMsg = orgMsg;

            // generic error
            if (orgMsg.Contains("The object being operated upon")) 
            {
                // The generic rewording is applied first, so a case below can replace it;
                // ERR_DeleteLu, for instance, replaces it with its own text.
                retMsg = "One or more parameters is not valid, please check your input and try again!";
            }

            switch (messageID)
            {
                case "ERR_Presentlu":
                    if (orgMsg.Contains("The API call failed"))
                    {
                        retMsg = "Failed to present the Logical Unit";
                    }
                    break;

                case "ERR_UnPresentlu":
                    if (orgMsg.Contains("The API call failed"))
                    {
                        retMsg = "Failed to unpresent the Logical Unit, please make sure that the all I/O from host are stopped";
                    }
                    break;

                case "ERR_GetStorageDevice":
                    // This case replaces the message no matter what the original text was.
                    retMsg = "Device Manager instance () does not exist. The storage connection has been closed";
                    break;

                case "ERR_CreateHG":
                    if (orgMsg.Contains("The API call failed"))
                    {
                        retMsg = "The Hostgroup already exists on the array";
                    }
                    break;

                case "ERR_CreateVVol":
                    if (orgMsg.Contains("pVOL"))
                    {
                        retMsg = "pVOL is not in any Hostgroup";
                    }
                    break;
                    
                case "ERR_DeleteHg":
                    if (orgMsg.Contains("The API call failed"))
                    {
                        retMsg = "Delete Host group failed because the Hostgroup is not empty";
                    }
                    break;
                // Both device types share the same rewording.
                case "ERR_AddSNM2StorageDevice":
                case "ERR_AddRAIDStorageDevice":
                    if (orgMsg.Contains("The API call failed"))
                    {
                        retMsg = "Can not attach to HORC manager, please verify that the HORC is running";
                    }
                    else if (orgMsg.Contains("The API was not able to connect to the storage array"))
                    {
                        retMsg = "The webservice was not able to connect to the specified storage array, please verify the array's IP address";
                    }
                    break;

                case "ERR_DeleteLu":
                    if (orgMsg.Contains("Reason is not clear"))
                    {      
                        retMsg = "Failed to delete the Logical Unit: ";
                    }
                    else if (orgMsg.Contains("The object being operated upon"))
                    {
                        retMsg = ": LU does not exist";
                    }
                    else 
                    {
                        // Any ERR_DeleteLu text not matched above is reported as a
                        // presented-to-host failure, even an empty message.
                        retMsg = "Failed to delete the Logical Unit because it is presented to at least one host";
                    }
                    break;
                case "ERR_Createlu":
                    if (orgMsg.Contains("The API call failed"))
                    {
                        retMsg = "Failed to create the Logical Unit because Control command I/O error, or rejected.";
                    }
                    else if (orgMsg.Contains("permission denied to perform operation"))
                    {
                        retMsg = "Failed to create the LU because the Command device is not authorized to perform this operation.";
                    }
                    break;
                case "ERR_AddWWNToHg":
                    if (orgMsg.Contains("The API call failed"))
                    {
                        retMsg = "Failed to add the WWN because Control command I/O error, or rejected.";
                    }
                    break;
                case "ERR_RemoveWWNToHg":
                    if (orgMsg.Contains("The API call failed"))
                    {
                        retMsg = "Failed to remove the WWN because Control command I/O error, or rejected.";
                    }
                    break;
            }
            return retMsg;
        }
    }
}
