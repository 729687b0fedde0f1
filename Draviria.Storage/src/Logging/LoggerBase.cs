/*
 * Wraps the static Log facade so that callers log by numeric message ID, with the text taken from
 * HiResourceManager. Each Write method comes in two forms: the short one finds the caller's class
 * and method through CallStack.GetCallingMethodInfo and passes them to the overload taking a
 * CallInfo. That overload builds the ID as a level letter, the application ID, a '0' and the
 * number in hex, then writes to Log and returns the formatted text. Initialize, Start and Stop
 * share one lock and use double-checked flags. Subclasses supply the setup through InitializeLog,
 * and the finalizer calls Stop.
 */
using System;
using System.Collections.Generic;
using Draviria.Common;
using Draviria.Storage.Messages;
using System.Text;
using System.Linq;

namespace Draviria.Storage.Logging
{
    public abstract class LoggerBase : ILogger, IInitialize
    {
        /// <summary>
        /// Inserted into every generated ID; until a subclass sets ApplicationID it is null, which
        /// String.Format renders as nothing, giving IDs such as "I0001A".
        /// </summary>
        private string m_AppId;
        private bool m_bStarted;
        private bool m_bInitialized;
        /// <summary>
        /// Used as the ID of parameter entries, which have no message number of their own.
        /// </summary>
        private static string m_defaultMessageID = "--------";

        protected abstract void InitializeLog(IDictionary<string, object> settings);

        /// <summary>
        /// Starts at Verbosed, so WriteDebug output is written until LogLevel is changed.
        /// </summary>
        private LogVerbosityLevel m_logLevel = LogVerbosityLevel.Verbosed;
        public LogVerbosityLevel LogLevel
        {
            get { return m_logLevel; }
            set { m_logLevel = value; }
        }
            
        /// <summary>
        /// Write-only; the value shows up only in IDs built after it is set.
        /// </summary>
        protected string ApplicationID
        {
            set { m_AppId = value; }
        }

        // lock object
        private Object initLock = new Object();
        
        public LoggerBase()
        {
        }       
        
        /// <summary>
        /// Calls Stop so that a started log gets Log.StopLog even if the owner never stopped it;
        /// this runs on the finalizer thread and takes initLock.
        /// </summary>
        ~LoggerBase() // finalizer
        {
            this.Stop();
        }

        /// <summary>
        /// NoInlining keeps this wrapper as a real stack frame, so the caller lookup sees the same
        /// frame depth each time.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string WriteInfo<T>(T messageID, params object[] inputParams)
        {
            CallInfo info = CallStack.GetCallingMethodInfo();
            return WriteInfo(info, messageID, inputParams);
        }

        public string WriteInfo<T>(CallInfo info, T messageID, params object[] inputParams)
        {
            // With application ID "AB" and a messageID whose value is 26, this gives "IAB0001A".
            // X4 pads to at least four hex digits, and larger values get more. Convert.ChangeType
            // throws for values that do not fit UInt64, such as negatives.
            string id = String.Format("I{0}0{1:X4}", m_AppId, Convert.ChangeType(messageID, typeof(UInt64)));
            string msg = HiResourceManager.GetString(messageID);
            Log.InfoCM(info.ClassName, info.MethodName, id, msg, inputParams);
            // Log receives the raw template plus the parameters, while the caller gets the text
            // already formatted here.
            return String.Format(msg, inputParams);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string WriteWarning<T>(T messageID, params object[] inputParams)         
        {
            CallInfo info = CallStack.GetCallingMethodInfo();
            return WriteWarning(info, messageID, inputParams);
        }

        public string WriteWarning<T>(CallInfo info, T messageID, params object[] inputParams)
        {
            // Same ID scheme as WriteInfo, with the letter 'W'.
            string id = String.Format("W{0}0{1:X4}", m_AppId, Convert.ChangeType(messageID, typeof(UInt64)));
            string msg = HiResourceManager.GetString(messageID);
            Log.WarnCM(info.ClassName, info.MethodName, id, msg, inputParams);
            return String.Format(msg, inputParams);
        }

        /// <summary>
        /// Builds the error ID from a plain number without logging; WriteException uses it for the
        /// code of a HiException.
        /// </summary>
        public string GetErrorMessageID(UInt64 messageID)
        {
            string id = String.Format("E{0}0{1:X4}", m_AppId, Convert.ChangeType(messageID, typeof(UInt64)));

            return id;
        }

        public string GetInfoMessageID(UInt64 messageID)
        {
            string id = String.Format("I{0}0{1:X4}", m_AppId, Convert.ChangeType(messageID, typeof(UInt64)));
            return id;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string WriteError<T>(T messageID, params object[] inputParams)
        {
            CallInfo info = CallStack.GetCallingMethodInfo();
            return WriteError(info, messageID, inputParams);
        }

        public string WriteError<T>(CallInfo info, T messageID, params object[] inputParams)
        {                          
            // Same ID scheme, with the letter 'E'.
            string id = String.Format("E{0}0{1:X4}", m_AppId, Convert.ChangeType(messageID, typeof(UInt64)));
            string msg = HiResourceManager.GetString(messageID);
            string retMsg = msg;
            // Only when inputParams is null is the template returned and logged unchanged; with
            // params syntax that needs an explicit null from the caller.
            if (inputParams != null)
            {
                // Only a literal "{0}" counts as a placeholder, so a template using just "{1}"
                // goes down the append path instead.
                if (msg.Contains("{0}"))
                {
                    retMsg = String.Format(msg, inputParams);
                }
                else
                {
                    // append the inputparams , just because some messages dont contain {0}
                    string message = string.Empty;
                    // For template "Disk full" and params ("C:", 5) the result is "Disk full C: 5
                    // ", with a trailing space after each value.
                    for (int c = 0; c < inputParams.Count(); c++)
                    {
                        message += inputParams[c] + " ";
                    }
                    retMsg = msg + message;
                }
            }

            // Unlike WriteInfo, the already formatted text is what goes to Log, together with the
            // parameters.
            Log.ErrorCM(info.ClassName, info.MethodName, id, retMsg, inputParams);
            return retMsg;
        }

        /// <summary>
        /// Takes the ID and text as given, with no resource lookup and no ID building.
        /// </summary>
        public void WriteError(CallInfo info, string messageID, string message)
        {
            Log.ErrorCM(info.ClassName, info.MethodName, messageID, message);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string WriteExceptionError<T>(Exception ex, T messageID)
        {
            CallInfo info = CallStack.GetCallingMethodInfo();
            return WriteExceptionError(info, ex, messageID);
        }
        
        public string WriteExceptionError<T>(CallInfo info, Exception ex, T messageID)
        {                          
            string id = String.Format("E{0}0{1:X4}", m_AppId, Convert.ChangeType(messageID, typeof(UInt64)));
            string msg = HiResourceManager.GetString(messageID);
            // The exception text follows the resource text after one space; no parameters are
            // applied to the template.
            msg = String.Format("{0} {1}", msg, ex.Message);
            Log.ErrorCM(info.ClassName, info.MethodName, id, msg);
            return msg;
        }

        /// <summary>
        /// Returns an empty string for a null exception and for a HiException; for any other
        /// exception it returns the resource text of ERR_SYSTEM_EXCEPTION_OCCURED_1, while the log
        /// gets the exception text.
        /// </summary>
        public string WriteException(Exception ex)
        {
            if (null == ex)
            {
                return string.Empty;
            }
            string message = string.Empty ;
            string hiExMessage =string.Empty ;

            // This is an exact type match, so a class derived from HiException takes the general
            // branch below.
            if (ex.GetType() == typeof(HiException))
            {
                HiException storEx = ex as HiException;
                CallInfo info = CallStack.GetCallingMethodInfo();
                string id = GetErrorMessageID(storEx.Code);
                Log.ErrorCM(info.ClassName, info.MethodName, id,storEx.Message);

            }
            else
            {
                message = ex.Message;
                // The inner message is appended directly, with no separator, and only one level
                // deep.
                if ((null != ex.InnerException) && (string.IsNullOrEmpty(ex.InnerException.Message) == false))
                {
                    message = message + ex.InnerException.Message;
                }

                CallInfo info = CallStack.GetCallingMethodInfo();
                hiExMessage = HiResourceManager.GetString(MessageID.ERR_SYSTEM_EXCEPTION_OCCURED_1);
                // The message ID is passed as its integer value, not as a formatted "E…" string.
                Log.ErrorCM(info.ClassName, info.MethodName, (int)MessageID.ERR_SYSTEM_EXCEPTION_OCCURED_1, message);
            }
            return hiExMessage;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string WriteExceptionError<T>(Exception ex, T messageID, params object[] inputParams)
        {                          
            CallInfo info = CallStack.GetCallingMethodInfo();
            return WriteExceptionError(info, ex, messageID, inputParams);
        }

        public string WriteExceptionError<T>(CallInfo info, Exception ex, T messageID, params object[] inputParams)
        {                          
            string id = String.Format("E{0}0{1:X4}", m_AppId, Convert.ChangeType(messageID, typeof(UInt64)));
            string msg = HiResourceManager.GetString(messageID);
            
            // If the template is missing or empty, nothing is logged and the empty or null value
            // is returned.
            if (!String.IsNullOrEmpty(msg))
            {
                // The template is formatted first, then the exception text is appended after a
                // space.
                msg = String.Format(msg, inputParams);
                msg = String.Format("{0} {1}", msg, ex.Message);
                Log.ErrorCM(info.ClassName, info.MethodName, id, msg , inputParams);
            }
            return msg;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string WriteStat<T>(T messageID, params object[] inputParams)
        {                          
            CallInfo info = CallStack.GetCallingMethodInfo();
            return WriteStat(info, messageID, inputParams);
        }

        public string WriteStat<T>(CallInfo info, T messageID, params object[] inputParams)
        {
            // Same ID scheme, with the letter 'S'.
            string id = String.Format("S{0}0{1:X4}", m_AppId, Convert.ChangeType(messageID, typeof(UInt64)));
            string msg = HiResourceManager.GetString(messageID);
            Log.StatCM(info.ClassName, info.MethodName, id, msg, inputParams);
            return String.Format(msg, inputParams);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void WriteParam(string name, object value)
        {
            CallInfo info = CallStack.GetCallingMethodInfo();
            WriteParam(info, name, value);
        }

        public void WriteParam(CallInfo info, string name, object value)
        {
            // The log does not support % in its content... so replace with _ in param and value
            string val = value as string;
            if(!string.IsNullOrEmpty(val) && val.Contains("%"))
            {
                // Splitting on '%' and joining the pieces with '_' turns "a%b%c" into "a_b_c" and
                // "50%" into "50_".
                string[] lines = val.Split('%');
                if(lines.Length >1)
                {
                    StringBuilder sbVal=new StringBuilder();
                    for (int i = 0; i < lines.Length - 1; i++)
                    {
                        sbVal.Append(lines[i]+"_" );
                    }
                    sbVal.Append(lines[lines.Length - 1]);
                    value= sbVal.ToString();
                }
            }

            // The same '%' rewrite is then applied to the parameter name, reusing val.
            val=name;
            if (!string.IsNullOrEmpty(val) && val.Contains("%"))
            {
                string[] lines = val.Split('%');
                if (lines.Length > 1)
                {
                    StringBuilder sbName = new StringBuilder();
                    for (int i = 0; i < lines.Length - 1; i++)
                    {
                        sbName.Append(lines[i] + "_");
                    }
                    sbName.Append(lines[lines.Length - 1]);
                    name = sbName.ToString();
                }
            }
            // For name "rate" and value "50%" this yields "rate: [50_].".
            string message = String.Format("{0}: [{1}].", name, value);

            Log.ParamCM(info.ClassName, info.MethodName, m_defaultMessageID, message);
        }

        /// <summary>
        /// The caller supplies both the ready ID string and the CallInfo; no resource lookup takes
        /// place.
        /// </summary>
        public void WriteHandledError(string messageID, string message, CallInfo info, params object[] inputParams)
        {
            Log.ErrorCM(info.ClassName, info.MethodName, messageID, message, inputParams);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void WriteDebug(string message, params object[] inputParams)
        {
            //debug should be written only in verbosed state
            if (m_logLevel != LogVerbosityLevel.Verbosed)
            {
                return;
            }

            CallInfo info = CallStack.GetCallingMethodInfo();
            WriteDebug(info, message, inputParams);
        }

        public void WriteDebug(CallInfo info, string message, params object[] inputParams)
        {
            //debug should be written only in verbosed state
            if (m_logLevel != LogVerbosityLevel.Verbosed)
            {
                return;
            }
            
            

            // the Log message written should be single line.. So replace % with underscore
            try
            {
                // The parameters are copied into a new array, so the caller's array is left
                // untouched. A null inputParams throws here, and the empty catch below swallows
                // that, so nothing is logged.
                object[] replacedInputparams = new object[inputParams.Length];
                int i = 0;
                foreach (object o in inputParams)
                {
                    replacedInputparams[i] = o;
                    string val = o as string;
                    if (!string.IsNullOrEmpty(val) && val.Contains("%"))
                    {
                        string[] lines = val.Split('%');
                        if (lines.Length > 1)
                        {
                            StringBuilder sbVal = new StringBuilder();
                            for (int c = 0; c < lines.Length - 1; c++)
                            {
                                sbVal.Append(lines[c] + "_");
                            }
                            sbVal.Append(lines[lines.Length - 1]);
                            replacedInputparams[i] = sbVal.ToString();
                        }

                    }
                    i++;
                }
                // Any exception from Log.Debug3CM is swallowed as well, so WriteDebug never throws
                // to its caller.
                Log.Debug3CM(info.ClassName, info.MethodName, message, replacedInputparams);
            }
            catch (Exception)
            {
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void WriteEnter()
        {
            CallInfo info = CallStack.GetCallingMethodInfo();
            WriteEnter(info);
        }

        public void WriteEnter(CallInfo info)
        {
            Log.EnterCM(info.ClassName, info.MethodName);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void WriteExit()
        {
            CallInfo info = CallStack.GetCallingMethodInfo();
            WriteExit(info);
        }


        public void WriteExit(CallInfo info)
        {
            Log.ExitCM(info.ClassName, info.MethodName);
        }


        /// <summary>
        /// InitializeLog runs at most once per instance. If it throws, the flag stays false and a
        /// later call tries again.
        /// </summary>
        public void Initialize(IDictionary<string, object> settings)
        {
            if (!m_bInitialized)
            {
                // lock initializationupdate
                lock (initLock)
                {
                    // keep double checking after the initLock 
                    if (!m_bInitialized)
                    {
                        this.InitializeLog(settings);
                        m_bInitialized = true;
                    }
                }
            }
        }

        /// <summary>
        /// Start does not check whether Initialize has run. A Start after Stop calls Log.StartLog
        /// again.
        /// </summary>
        public void Start()
        {
            if (!m_bStarted)
            {
                // lock initializationupdate
                lock (initLock)
                {
                    // keep double checking after the initLock 
                    if (!m_bStarted)
                    {
                        Log.StartLog();
                        m_bStarted = true;
                    }
                }
            }
        }
        
        /// <summary>
        /// Calling Stop on a logger that is not started does nothing; it shares initLock with
        /// Start, so the two cannot interleave.
        /// </summary>
        public void Stop()
        {
            if (m_bStarted)
            {
                // lock initializationupdate
                lock (initLock)
                {
                    // keep double checking after the initLock 
                    if (m_bStarted)
                    {
                        Log.StopLog();
                        m_bStarted = false;
                    }
                }
            }
        }
    }    
}
