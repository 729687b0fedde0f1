/*
 * Sends JSON requests to the storage management service with HttpWebRequest and turns the replies
 * into typed results. Each helper that logs a request body first masks every "password" value in
 * the JSON through JsonHelper.ObscureMatchingValues, and the original string is what gets sent.
 * SendHTTPRequest reports a non-OK status, a HIJSONFAULT header and transport failures through
 * ExceptionHelper. HttpPost<T>, the void HttpPost and HttpPost2 only log failures and return
 * default(T) or nothing, while HttpGet logs and rethrows. HttpPost<T> and the void HttpPost send
 * through HttpPostStream, which hands back the raw reply stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Draviria.Storage;
using Draviria.Storage.Messages;

namespace Draviria.Common
{
    /// <summary>
    /// This class implements the method for submitting JSON requests over the HTTP connection to storage management service.
    /// </summary>
    public static class Http
    {
        #region  consts
        //timeout 10 minute;
        private const int WebRequestTimeout = 600000;
        #endregion

        /// <summary>
        /// Get the objects structure prepared input Json
        /// </summary>
        public static string PrepareJsonObject<T>(T origObj)
        {
            // Serializes with Json.NET default settings. A null origObj gives the text null.
            return JsonConvert.SerializeObject(origObj);
        }

        /// <summary>
        /// Send the JSON body to the web method and get the response in JSON string format.
        /// This method builds the received JSON response according to the return struct type (T).
        /// </summary>
        /// <param name="body">Serialized JSON string holding the argument of web method if need. Empty string if no body is expected.</param>
        /// <param name="url">the uri of web method</param>
        /// <param name="returnVoid">used when the method does not need to recieve data from server</param>
        /// <param name="isGet">send the request with the GET method instead of POST</param>
        /// <returns>The return struct built by response JSON string</returns>
        public static T SendHTTPRequest<T>(string body, string url, bool returnVoid = false, bool isGet = false)
        {
            // The body is logged with its passwords masked, as in the POST helpers.
            LoggerProxy.Instance.WriteEnter();
            // The masking runs before the try, so a body that is not valid JSON makes JToken.Parse
            // throw straight to the caller, before any request is made and without the
            // ExceptionHelper reporting used below. A null or empty body is logged as it is.
            string obscuredBody = body;
            if (!string.IsNullOrEmpty(body))
            {
                JToken obscureToken = JToken.Parse(body);
                // The JSONPath $..password matches a password property at any depth. Only the
                // parsed copy in obscureToken is changed, so the body string sent below keeps the
                // real values.
                JsonHelper.ObscureMatchingValues(obscureToken, new[] { "$..password" });
                obscuredBody = obscureToken.ToString(Formatting.None);
            }
            LoggerProxy.Instance.WriteParam("body", obscuredBody);
            LoggerProxy.Instance.WriteParam("url", url);
            LoggerProxy.Instance.WriteParam("returnVoid", returnVoid);
            LoggerProxy.Instance.WriteParam("isGet", isGet);
            // Declared outside the try so that the finally block can close any response that was
            // received, including on the returnVoid path, where the stream is never read.
            HttpWebResponse webResponse = null;
            try
            {
                LoggerProxy.Instance.WriteEnter();
                LoggerProxy.Instance.WriteParam("URL", url);
                // WebRequest.Create returns an HttpWebRequest for http and https addresses. For
                // any other scheme the cast fails, and the general catch below reports the
                // failure.
                var req = (HttpWebRequest)WebRequest.Create(new Uri(url));
                // Timeout limits GetResponse and GetRequestStream, and ReadWriteTimeout limits
                // reading and writing the streams. Both are set to the ten-minute constant.
                req.Timeout = WebRequestTimeout;
                req.KeepAlive = true;
                req.ReadWriteTimeout = WebRequestTimeout;

                //method post for URI have content others get
                req.Method = isGet ? "GET" : "POST";
                // The content type is set for GET as well, although no body is written in that
                // case.
                req.ContentType = "application/json";

                //Serialize the request to give it as input to the GET/POST web method
                if (!string.IsNullOrEmpty(body) && !isGet)
                {
                    // The body is written only for a POST with a non-empty body. With isGet true,
                    // any body is left out of the request and appears only in the log.
                    var contentBytes = Encoding.UTF8.GetBytes(body);
                    req.GetRequestStream().Write(contentBytes, 0, contentBytes.Length);
                    req.GetRequestStream().Close();
                    LoggerProxy.Instance.WriteDebug("req.GetRequestStream().Write completed.");
                }

                // An error status makes GetResponse throw a WebException, which the handler below
                // deals with, so the status check that follows only sees success codes other than
                // OK. For example, a 204 reply is reported under ERR_REMOTE_SERVICE_2 as "Response
                // status code: [NoContent]."
                webResponse = (HttpWebResponse)req.GetResponse();
                if (webResponse.StatusCode != HttpStatusCode.OK)
                {
                    LoggerProxy.Instance.WriteExit();
                    string mes = string.Format("Response status code: [{0}].", webResponse.StatusCode);
                    ExceptionHelper<HiException, ILogger>.ThrowNewException(LoggerProxy.Instance, MessageID.ERR_REMOTE_SERVICE_2, mes);
                }

                // A 200 reply still counts as a failure when it carries a HIJSONFAULT header.
                // Every header is also logged at debug level during this loop.
                foreach (string headerName in webResponse.Headers.AllKeys)
                {
                    string headerValue = webResponse.Headers[headerName];

                    LoggerProxy.Instance.WriteDebug("HTTP response header name: [{0}], header value: [{1}].",
                        headerName, headerValue);

                    // ToUpper makes the name comparison ignore case, so a header named hiJsonFault
                    // also matches.
                    if (headerName.ToUpper() == "HIJSONFAULT")
                    {
                        // The header value must be a JSON object. Its ErrorMessage entry becomes
                        // the reported text, and a JSON null there gives the fixed fallback
                        // message. If the key is missing, the dictionary indexer throws
                        // KeyNotFoundException.
                        var dicObject =
                            JsonConvert.DeserializeObject<Dictionary<string, object>>(headerValue);
                        string errorMessage = dicObject["ErrorMessage"] == null
                                                  ? "Error occured in Storage windows service"
                                                  : dicObject["ErrorMessage"].ToString();

                        ExceptionHelper<HiException, ILogger>.ThrowNewException(LoggerProxy.Instance, MessageID.ERR_REMOTE_SERVICE_2, errorMessage);
                    }
                }

                var responseStream = webResponse.GetResponseStream();
                var response = new object();

                if (responseStream != null)
                {
                    // With returnVoid true the body is left unread and execution falls through to
                    // return default(T). The finally block closes the response.
                    if (!returnVoid)
                    {
                        try
                        {
                            // The whole body is read as one JSON value of type T, so T must be a
                            // type that DataContractJsonSerializer can read, such as a data
                            // contract class or a primitive.
                            var jsonSerializer = new DataContractJsonSerializer(typeof(T));

                            response = jsonSerializer.ReadObject(responseStream);
                            responseStream.Close();
                            LoggerProxy.Instance.WriteDebug("DataContractJsonSerializer.ReadObject completed.");
                            LoggerProxy.Instance.WriteExit();
                            return (T)response;
                        }
                        catch (Exception ex)
                        {
                            // A deserialization failure is logged under ERR_REMOTE_SERVICE_1 and
                            // then reported under ERR_REMOTE_SERVICE_2 with the serializer's own
                            // message.
                            LoggerProxy.Instance.WriteExceptionError(ex, MessageID.ERR_REMOTE_SERVICE_1);
                            ExceptionHelper<HiException, ILogger>.ThrowNewException(LoggerProxy.Instance, MessageID.ERR_REMOTE_SERVICE_2, ex.Message);
                            LoggerProxy.Instance.WriteExit();
                            throw ex;
                        }
                    }
                }
                else
                {
                    LoggerProxy.Instance.WriteExit();
                    // Unlike the other failures here, a null response stream is reported under
                    // ERR_REMOTE_SERVICE_1 with no extra text.
                    ExceptionHelper<HiException, ILogger>.ThrowNewException(LoggerProxy.Instance, MessageID.ERR_REMOTE_SERVICE_1);
                }
                LoggerProxy.Instance.WriteExit();
                // This is the returnVoid path, so such callers get default(T), for example null
                // for a class or 0 for int.
                return default(T);
            }
            catch (WebException ex)
            {
                // An error status arrives here with ex.Response set, and the service's fault
                // details are read from the HIJSONFAULT header. The header collection looks names
                // up without regard to case. For example, a 500 reply whose header holds
                // {"ErrorMessage":"Disk full"} is reported as Disk full.
                if ((ex.Response != null) && (ex.Response.Headers != null))
                {
                    string errorString = ex.Response.Headers["HIJSONFAULT"];
                    // The response is closed before the header value is parsed, because only that
                    // header string is needed from here on.
                    ex.Response.Close();

                    if (errorString != null)
                    {
                        var dicObject = JsonConvert.DeserializeObject<Dictionary<string, object>>(errorString);
                        string errorMessage = dicObject["ErrorMessage"] == null
                                                  ? "Error occured in Storage windows service"
                                                  : dicObject["ErrorMessage"].ToString();

                        ExceptionHelper<HiException, ILogger>.ThrowNewException(LoggerProxy.Instance, MessageID.ERR_REMOTE_SERVICE_2, errorMessage);
                    }
                }
                // With no fault header, for example on a timeout, a refused connection or an error
                // reply of another server, only the transport message is reported.
                ExceptionHelper<HiException, ILogger>.ThrowNewException(LoggerProxy.Instance, MessageID.ERR_REMOTE_SERVICE_2, ex.Message);
            }
            catch (Exception exp)
            {
                // Any other exception is reported again under ERR_REMOTE_SERVICE_2 with only its
                // Message. That includes an exception raised by ThrowNewException inside the try
                // for a bad status, a fault header or a failed read.
                ExceptionHelper<HiException, ILogger>.ThrowNewException(LoggerProxy.Instance, MessageID.ERR_REMOTE_SERVICE_2, exp.Message);
            }
            finally
            {
                // Runs on every path and closes whatever response was received. This is the only
                // place the response is closed in this method.
                LoggerProxy.Instance.WriteExit();
                if (webResponse != null)
                {
                    webResponse.Close();
                }
            }
            // Reached only when the catch blocks above finish without an exception leaving them.
            return default(T);
        }

        /// <summary>
        /// Make a HTTP POST request
        /// </summary>
        /// <param name="webMethodUrl">http request url</param>
        /// <param name="inputInJson">request data in JSON format</param>
        /// <returns>response stream</returns>
        public static System.IO.Stream HttpPostStream(String webMethodUrl, string inputInJson)
        {
            LoggerProxy.Instance.WriteEnter();

            LoggerProxy.Instance.WriteParam("webMethodUrl", webMethodUrl);

            HttpWebResponse webResponse = null;

            try
            {
                // Parsing happens inside the try. Input that is not JSON, including null, is
                // therefore only logged as an exception, and the method returns null without
                // sending anything.
                JToken obscureToken = JToken.Parse(inputInJson);
                List<string> obscuraPath = new List<string>();
                obscuraPath.Add("$..password");
                JsonHelper.ObscureMatchingValues(obscureToken, obscuraPath.ToArray());
                LoggerProxy.Instance.WriteParam("inputInJson", obscureToken.ToString(Formatting.None));

                Uri serverUri = new Uri(webMethodUrl);
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(serverUri);

                // 990000000 ms is about 275 hours (990000000 / 3600000 = 275). That is far longer
                // than the ten-minute WebRequestTimeout.
                webRequest.Timeout = 990000000;
                webRequest.ReadWriteTimeout = 990000000;
                webRequest.KeepAlive = true;
                webRequest.Method = "POST";
                webRequest.ContentType = "application/json";
                // The masked body is logged a second time here at debug level, while the unmasked
                // inputInJson is what gets sent.
                LoggerProxy.Instance.WriteDebug("HttpWebRequest body: [{0}].", obscureToken.ToString(Formatting.None));

                if (!string.IsNullOrEmpty(inputInJson))
                {
                    byte[] contentBytes = Encoding.UTF8.GetBytes(inputInJson);
                    webRequest.GetRequestStream().Write(contentBytes, 0, contentBytes.Length);
                    webRequest.GetRequestStream().Close();
                    LoggerProxy.Instance.WriteDebug("req.GetRequestStream().Write completed.");
                }

                try
                {
                    webResponse = (HttpWebResponse)webRequest.GetResponse();
                }
                catch (WebException ex)
                {
                    LoggerProxy.Instance.WriteDebug("Exception type: [{0}], Message: [{1}].", ex.GetType(), ex.Message);

                    // Error replies are passed through as ordinary responses, so a caller receives
                    // the error body as if it were a success body. When no reply arrived at all,
                    // the WebException itself is logged below.
                    if (ex.Response == null)
                    {
                        throw;
                    }
                    webResponse = (HttpWebResponse)ex.Response;
                }

                // The (int) cast logs the numeric status, giving lines such as HTTP/1.1 500
                // Internal Server Error.
                LoggerProxy.Instance.WriteDebug("HTTP/{0} {1} {2}", webResponse.ProtocolVersion, (int)webResponse.StatusCode, webResponse.StatusDescription);

                foreach (string headerName in webResponse.Headers.AllKeys)
                {
                    string headerValue = webResponse.Headers[headerName];

                    LoggerProxy.Instance.WriteDebug("{0}: {1}", headerName, headerValue);
                }
            }
            catch (Exception exp)
            {
                // Failures are logged and not rethrown. If a response was already obtained before
                // the failure, its stream is still returned below. Otherwise the caller sees only
                // a null.
                LoggerProxy.Instance.WriteException(exp);
            }
            finally
            {
                LoggerProxy.Instance.WriteExit();
            }
            // The caller owns the returned stream and must close it. The response is never closed
            // here, so closing that stream is what releases it.
            return webResponse != null ? webResponse.GetResponseStream() : null;
        }


        /// <summary>
        /// HttpPost
        /// </summary>
        /// <typeparam name="T">return value type</typeparam>
        /// <param name="webMethodUrl">request uri</param>
        /// <param name="inputInJson">request json string</param>
        /// <returns>return value</returns>
        public static T HttpPost<T>(String webMethodUrl, string inputInJson)
        {
            LoggerProxy.Instance.WriteEnter();
            LoggerProxy.Instance.WriteParam("webMethodUrl", webMethodUrl);

            object objReturn = null;
            try
            {
                // The body is parsed and logged here and again inside HttpPostStream, so a valid
                // body appears twice in the log. Invalid JSON fails here, and HttpPostStream is
                // never called.
                JToken obscureToken = JToken.Parse(inputInJson);
                List<string> obscuraPath = new List<string>();
                obscuraPath.Add("$..password");
                JsonHelper.ObscureMatchingValues(obscureToken, obscuraPath.ToArray());
                LoggerProxy.Instance.WriteParam("inputInJson", obscureToken.ToString(Formatting.None));

                // A null stream means HttpPostStream got no reply at all.
                System.IO.Stream respStream = HttpPostStream(webMethodUrl, inputInJson);

                if (respStream != null)
                {
                    try
                    {
                        // The types string, int and long are read as plain UTF-8 text, not as
                        // JSON. For string a JSON string reply keeps its quotes. For int, the
                        // reply 42 gives 42, while "42" in quotes or any non-numeric text makes
                        // int.Parse throw, and the method then returns 0.
                        if (typeof(System.String) == typeof(T))
                        {
                            // Disposing the reader also closes respStream, so the text branches
                            // need no separate Close.
                            using (StreamReader r = new StreamReader(respStream, System.Text.Encoding.UTF8))
                            {
                                objReturn = r.ReadToEnd();
                            }
                        }
                        else if (typeof(int) == typeof(T))
                        {
                            using (StreamReader r = new StreamReader(respStream, System.Text.Encoding.UTF8))
                            {
                                objReturn = r.ReadToEnd();
                                objReturn = int.Parse(objReturn.ToString());

                            }
                        }
                        else if (typeof(long) == typeof(T))
                        {
                            using (StreamReader r = new StreamReader(respStream, System.Text.Encoding.UTF8))
                            {
                                objReturn = r.ReadToEnd();
                                objReturn = long.Parse(objReturn.ToString());

                            }
                        }
                        else
                        {
                            // Every other type is read as one JSON value by
                            // DataContractJsonSerializer.
                            var jsonSerializer = new DataContractJsonSerializer(typeof(T));
                            objReturn = jsonSerializer.ReadObject(respStream);
                            respStream.Close();
                        }
                        LoggerProxy.Instance.WriteDebug("DataContractJsonSerializer.ReadObject completed.");
                    }
                    catch (Exception ex)
                    {
                        LoggerProxy.Instance.WriteDebug("Exception from DataContractJsonSerializer.ReadObject. Message: [{0}].", ex.Message);
                        respStream.Close();
                        // Any read failure is caught just below, logged, and turned into a
                        // default(T) return.
                        throw ex;
                    }
                }
                else
                {
                    LoggerProxy.Instance.WriteDebug("HttpWebResponse.GetResponseStream returned null");
                }
            }
            catch (Exception preException)
            {
                // Errors are only logged and never rethrown, so a caller cannot tell a failure
                // from a reply whose value equals default(T).
                LoggerProxy.Instance.WriteException(preException);
            }
            finally
            {
                LoggerProxy.Instance.WriteExit();
            }
            // Any failure, whether during the send or while reading the reply, ends here with
            // objReturn null or not a T, and default(T) is returned.
            return objReturn is T ? (T)objReturn : default(T);
        }

        /// <summary>
        /// HttpPost without return value
        /// </summary>
        /// <param name="webMethodUrl">request uri</param>
        /// <param name="inputInJson">request json string</param>
        public static void HttpPost(String webMethodUrl, string inputInJson)
        {
            LoggerProxy.Instance.WriteEnter();
            LoggerProxy.Instance.WriteParam("webMethodUrl", webMethodUrl);
            try
            {
                // The inputInJson log entry is written only after the request has finished.
                // HttpPostStream does its own parse, so invalid JSON is never sent.
                System.IO.Stream respStream = HttpPostStream(webMethodUrl, inputInJson);
                JToken obscureToken = JToken.Parse(inputInJson);
                List<string> obscuraPath = new List<string>();
                obscuraPath.Add("$..password");
                JsonHelper.ObscureMatchingValues(obscureToken, obscuraPath.ToArray());
                LoggerProxy.Instance.WriteParam("inputInJson", obscureToken.ToString(Formatting.None));

                // The reply is not read. Its stream is closed, and only the presence of a reply is
                // logged.
                if (respStream != null)
                {
                    try
                    {
                        // Closing the stream releases the response that HttpPostStream left open.
                        // The reply body is thrown away.
                        respStream.Close();
                        LoggerProxy.Instance.WriteDebug("DataContractJsonSerializer.ReadObject completed.");
                    }
                    catch (Exception ex)
                    {
                        LoggerProxy.Instance.WriteDebug("Exception from DataContractJsonSerializer.ReadObject. Message: [{0}].", ex.Message);
                        throw ex;
                    }
                }
                else
                {
                    LoggerProxy.Instance.WriteDebug("HttpWebResponse.GetResponseStream returned null");
                }
            }
            catch (Exception preException)
            {
                // Errors are only logged, so a caller of this overload gets no sign of an error
                // reply or a failed send.
                LoggerProxy.Instance.WriteException(preException);
            }
            finally
            {
                LoggerProxy.Instance.WriteExit();
            }
        }

        /// <summary>
        /// Make a HTTP Post request
        /// </summary>
        /// <param name="webMethodUrl">http request url</param>
        /// <param name="inputInJson">request data in JSON format</param>
        /// <returns>the response as a string or as a deserialized object</returns>
        public static T HttpPost2<T>(String webMethodUrl, string inputInJson)
        {
            LoggerProxy.Instance.WriteEnter();

            LoggerProxy.Instance.WriteParam("webMethodUrl", webMethodUrl);

            object objReturn = null;

            try
            {
                // Unlike HttpPost<T>, this method builds and sends the request itself instead of
                // calling HttpPostStream. It uses the same masking, the same 275-hour limits and
                // the same handling of error replies.
                JToken obscureToken = JToken.Parse(inputInJson);
                List<string> obscuraPath = new List<string>();
                obscuraPath.Add("$..password");
                JsonHelper.ObscureMatchingValues(obscureToken, obscuraPath.ToArray());
                LoggerProxy.Instance.WriteParam("inputInJson", obscureToken.ToString(Formatting.None));

                Uri serverUri = new Uri(webMethodUrl);
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(serverUri);

                webRequest.Timeout = 990000000;
                webRequest.ReadWriteTimeout = 990000000;
                webRequest.KeepAlive = true;
                webRequest.Method = "POST";
                webRequest.ContentType = "application/json";
                LoggerProxy.Instance.WriteDebug("HttpWebRequest body: [{0}].", obscureToken.ToString(Formatting.None));

                if (!string.IsNullOrEmpty(inputInJson))
                {
                    byte[] contentBytes = Encoding.UTF8.GetBytes(inputInJson);
                    webRequest.GetRequestStream().Write(contentBytes, 0, contentBytes.Length);
                    webRequest.GetRequestStream().Close();
                    LoggerProxy.Instance.WriteDebug("req.GetRequestStream().Write completed.");
                }

                HttpWebResponse webResponse;

                try
                {
                    webResponse = (HttpWebResponse)webRequest.GetResponse();
                }
                catch (WebException ex)
                {
                    LoggerProxy.Instance.WriteDebug("Exception type: [{0}], Message: [{1}].", ex.GetType(), ex.Message);

                    // When no reply arrived, the rethrown WebException reaches the outer catch, is
                    // logged, and default(T) is returned.
                    if (ex.Response == null)
                    {
                        throw;
                    }
                    // An error reply is treated like a success, so its body is what gets read
                    // below.
                    webResponse = (HttpWebResponse)ex.Response;
                }

                LoggerProxy.Instance.WriteDebug("HTTP/{0} {1} {2}", webResponse.ProtocolVersion, (int)webResponse.StatusCode, webResponse.StatusDescription);

                foreach (string headerName in webResponse.Headers.AllKeys)
                {
                    string headerValue = webResponse.Headers[headerName];

                    LoggerProxy.Instance.WriteDebug("{0}: {1}", headerName, headerValue);
                }

                var responseStream = webResponse.GetResponseStream();

                if (responseStream != null)
                {
                    try
                    {

                        // Only T = string and T = object produce a value. A string T gets the raw
                        // UTF-8 text, and an object T gets whatever DataContractJsonSerializer
                        // builds for typeof(object). For any other T, such as int, the stream is
                        // closed unread and default(T) is returned, even after a 200 reply.
                        if (typeof(System.String) == typeof(T))
                        {
                            using (StreamReader r = new StreamReader(responseStream, System.Text.Encoding.UTF8))
                            {
                                objReturn = r.ReadToEnd();
                            }
                        }
                        else  if (typeof(System.Object) == typeof(T))
                        {
                            var jsonSerializer = new DataContractJsonSerializer(typeof(T));
                            objReturn = jsonSerializer.ReadObject(responseStream);
                        }
                        responseStream.Close();
                            LoggerProxy.Instance.WriteDebug("DataContractJsonSerializer.ReadObject completed.");
                    }
                    catch (Exception ex)
                    {
                        LoggerProxy.Instance.WriteDebug("Exception from DataContractJsonSerializer.ReadObject. Message: [{0}].", ex.Message);
                        responseStream.Close();
                        throw ex;
                    }
                }
                else
                {
                    LoggerProxy.Instance.WriteDebug("HttpWebResponse.GetResponseStream returned null");
                }
            }
            catch (Exception exp)
            {
                // Errors are only logged, and the caller gets default(T).
                LoggerProxy.Instance.WriteException(exp);
            }
            finally
            {
                LoggerProxy.Instance.WriteExit();
            }

            return objReturn is T ? (T)objReturn : default(T);
        }

        /// <summary>
        /// Http Get
        /// </summary>
        public static T HttpGet<T>(String webMethodUrl)
        {
            LoggerProxy.Instance.WriteEnter();

            LoggerProxy.Instance.WriteParam("webMethodUrl", webMethodUrl);

            object objReturn = null;

            try
            {
                // new Uri throws UriFormatException for a malformed address. Like every failure in
                // this method, it is logged and rethrown to the caller.
                Uri serverUri = new Uri(webMethodUrl);
                HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(serverUri);

                webRequest.Timeout = WebRequestTimeout;
                webRequest.ReadWriteTimeout = WebRequestTimeout;
                webRequest.KeepAlive = true;
                webRequest.Method = "GET";
                webRequest.ContentType = "application/json";

                HttpWebResponse webResponse;

                try
                {
                    webRequest.Timeout = WebRequestTimeout;
                    webResponse = (HttpWebResponse)webRequest.GetResponse();
                }
                catch (WebException ex)
                {
                    LoggerProxy.Instance.WriteDebug("Exception type: [{0}], Message: [{1}].", ex.GetType(), ex.Message);

                    // An error reply is deserialized as T like a success reply, so T must tolerate
                    // the service's error body. With no reply at all the WebException is rethrown.
                    if (ex.Response == null)
                    {
                        throw;
                    }
                    webResponse = (HttpWebResponse)ex.Response;
                }

                LoggerProxy.Instance.WriteDebug("HTTP/{0} {1} {2}", webResponse.ProtocolVersion, (int)webResponse.StatusCode, webResponse.StatusDescription);

                foreach (string headerName in webResponse.Headers.AllKeys)
                {
                    string headerValue = webResponse.Headers[headerName];

                    LoggerProxy.Instance.WriteDebug("{0}: {1}", headerName, headerValue);
                }

                var responseStream = webResponse.GetResponseStream();

                if (responseStream != null)
                {
                    try
                    {
                        // The whole body is read as one JSON value of type T. A body that does not
                        // match makes ReadObject throw. The stream is then closed, the error is
                        // logged by both catch blocks, and it is rethrown to the caller.
                        var jsonSerializer = new DataContractJsonSerializer(typeof(T));
                        objReturn = jsonSerializer.ReadObject(responseStream);
                        responseStream.Close();
                        LoggerProxy.Instance.WriteDebug("DataContractJsonSerializer.ReadObject completed.");
                    }
                    catch (Exception ex)
                    {
                        LoggerProxy.Instance.WriteDebug("Exception from DataContractJsonSerializer.ReadObject. Message: [{0}].", ex.Message);
                        responseStream.Close();
                        throw ex;
                    }
                }
                else
                {
                    // With no stream, objReturn stays null, so the cast below gives null for a
                    // reference type T.
                    LoggerProxy.Instance.WriteDebug("HttpWebResponse.GetResponseStream returned null");
                }
            }
            catch (Exception exp)
            {
                // Communications exception...
                LoggerProxy.Instance.WriteDebug("Exception type: [{0}], Message: [{1}].", exp.GetType(), exp.Message);
                LoggerProxy.Instance.WriteException(exp);
                // Unlike the POST helpers, HttpGet passes every failure on to its caller after
                // logging it.
                throw exp;
            }
            finally
            {
                LoggerProxy.Instance.WriteExit();
            }

            return (T)objReturn;
        }
    }
}
