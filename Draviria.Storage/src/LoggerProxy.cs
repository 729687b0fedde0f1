/*
 * A process-wide logging front that does nothing until SetLogger supplies a real ILogger. The
 * static constructor creates the shared instance that Instance returns, together with the lock
 * object. Each instance method reads the same static injectedLogger, so every LoggerProxy,
 * including ones built with the public constructor, sends its calls to one target. The short
 * overloads capture the caller through CallStack.GetCallingMethodInfo and then hand off to the
 * CallInfo overload. With no logger set, string methods return string.Empty and void methods do
 * nothing.
 */
using System;
using Draviria.Storage;
using System.Runtime.CompilerServices;

namespace Draviria.Storage
{
  public class LoggerProxy : ILogger
  {
    /// <summary>
    /// The real target; it is static, so setting it affects every caller in the process.
    /// </summary>
    private static ILogger injectedLogger = null;
    private static ILogger loggerProxy = null;

    private static Object _lockObject = null;

    public LoggerProxy()
    {
    }

    /// <summary>
    /// Runs once before first use, so Instance and _lockObject are never null when a member reads
    /// them.
    /// </summary>
    static LoggerProxy()
    {
      _lockObject = new Object();
      loggerProxy = new LoggerProxy();
    }

    public static ILogger Instance
    {
      get { return loggerProxy; }
    }

    /// <summary>
    /// SetLogger takes no lock; passing null turns logging back off.
    /// </summary>
    public static void SetLogger(ILogger logger)
    {
      injectedLogger = logger;
    }

    public static ILogger GetLogger()
    {
      return injectedLogger;
    }

    /// <summary>
    /// NoInlining keeps this method as its own frame on the call stack while GetCallingMethodInfo
    /// runs, so the frame count it works from stays fixed.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public string WriteInfo<T>(T messageID, params Object[] inputParams)
    {
      CallInfo info = CallStack.GetCallingMethodInfo();
      return WriteInfo<T>(info, messageID, inputParams);
    }

    public string WriteInfo<T>(CallInfo info, T messageID, params Object[] inputParams)
    {
      // Without a logger the result is string.Empty, not null, so callers can use it directly.
      if (injectedLogger == null)
      {
        return string.Empty;
      }
      else
      {
        return injectedLogger.WriteInfo<T>(info, messageID, inputParams);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string WriteWarning<T>(T messageID, params Object[] inputParams)
    {
      CallInfo info = CallStack.GetCallingMethodInfo();
      return WriteWarning<T>(info, messageID, inputParams);
    }

    public string WriteWarning<T>(CallInfo info, T messageID, params Object[] inputParams)
    {
      if (injectedLogger == null)
      {
        return string.Empty;
      }
      else
      {
        return injectedLogger.WriteWarning<T>(info, messageID, inputParams);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string WriteStat<T>(T messageID, params Object[] inputParams)
    {
      CallInfo info = CallStack.GetCallingMethodInfo();
      return WriteStat<T>(info, messageID, inputParams);
    }

    public string WriteStat<T>(CallInfo info, T messageID, params Object[] inputParams)
    {
      if (injectedLogger == null)
      {
        return string.Empty;
      }
      else
      {
        return injectedLogger.WriteStat<T>(info, messageID, inputParams);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void WriteParam(string name, Object value)
    {
      // Only WriteParam, WriteDebug, WriteEnter and WriteExit capture the caller under
      // _lockObject; the string-returning methods take no lock.
      lock(_lockObject)
      {
        CallInfo info = CallStack.GetCallingMethodInfo();
        WriteParam(info, name, value);
      }
    }

    public void WriteParam(CallInfo info, string name, Object value)
    {
      if (injectedLogger != null)
      {
        injectedLogger.WriteParam(info, name, value);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string WriteError<T>(T messageID, params Object[] inputParams)
    {
      CallInfo info = CallStack.GetCallingMethodInfo();
      return WriteError<T>(info, messageID, inputParams);
    }

    public string WriteError<T>(CallInfo info, T messageID, params Object[] inputParams)
    {
      if (injectedLogger == null)
      {
        return string.Empty;
      }
      else
      {
        return injectedLogger.WriteError<T>(info, messageID, inputParams);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string WriteExceptionError<T>(Exception ex, T messageID)
    {
      CallInfo info = CallStack.GetCallingMethodInfo();
      return WriteExceptionError<T>(info, ex, messageID);
    }

    public string WriteExceptionError<T>(CallInfo info, Exception ex, T messageID)
    {
      if (injectedLogger == null)
      {
        return string.Empty;
      }
      else
      {
        return injectedLogger.WriteExceptionError<T>(info, ex, messageID);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string WriteExceptionError<T>(Exception ex, T messageID, params Object[] inputParams)
    {
      CallInfo info = CallStack.GetCallingMethodInfo();
      return WriteExceptionError<T>(info, ex, messageID, inputParams);
    }

    /// <summary>
    /// No CallInfo is captured here; the exception goes to the logger as it is.
    /// </summary>
    public string WriteException(Exception ex)
    {
      if (injectedLogger == null)
      {
        return string.Empty;
      }
      return injectedLogger.WriteException(ex);
    }

    public string WriteExceptionError<T>(CallInfo info, Exception ex, T messageID, params Object[] inputParams)
    {
      if (injectedLogger == null)
      {
        return string.Empty;
      }
      else
      {
        return injectedLogger.WriteExceptionError<T>(info, ex, messageID, inputParams);
      }
    }

    /// <summary>
    /// The caller must supply callInfo; this method does not capture one.
    /// </summary>
    public void WriteHandledError(string messageID, string message, CallInfo callInfo, params Object[] inputParams)
    {
      if (injectedLogger != null)
      {
        injectedLogger.WriteHandledError(messageID, message, callInfo, inputParams);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void WriteDebug(string message, params Object[] inputParams)
    {
      lock (_lockObject)
      {
        CallInfo info = CallStack.GetCallingMethodInfo();
        WriteDebug(info, message, inputParams);
      }
    }

    public void WriteDebug(CallInfo info, string message, params Object[] inputParams)
    {
      if (injectedLogger != null)
      {
        injectedLogger.WriteDebug(info, message, inputParams);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void WriteEnter()
    {
      // Enter and exit calls share one lock with WriteParam and WriteDebug, so one thread's
      // capture and forward finish before another thread's begin.
      lock (_lockObject)
      {
        CallInfo info = CallStack.GetCallingMethodInfo();
        WriteEnter(info);
      }
    }

    public void WriteEnter(CallInfo info)
    {
      if (injectedLogger != null)
      {
        injectedLogger.WriteEnter(info);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void WriteExit()
    {
      lock (_lockObject)
      {
        CallInfo info = CallStack.GetCallingMethodInfo();
        WriteExit(info);
      }
    }

    public void WriteExit(CallInfo info)
    {
      if (injectedLogger != null)
      {
        injectedLogger.WriteExit(info);
      }
    }

    public void WriteError(CallInfo info, string messageID, string message)
    {
      if (injectedLogger != null)
      {
        injectedLogger.WriteError(info, messageID, message);
      }
    }

    /// <summary>
    /// With no logger, the numeric ID maps to string.Empty.
    /// </summary>
    public string GetErrorMessageID(UInt64 messageID)
    {
      if (injectedLogger == null)
      {
        return string.Empty;
      }
      else
      {
        return injectedLogger.GetErrorMessageID(messageID);
      }
    }

    public string GetInfoMessageID(UInt64 messageID)
    {
      if (injectedLogger == null)
      {
        return string.Empty;
      }
      else
      {
        return injectedLogger.GetInfoMessageID(messageID);
      }
    }
  }
}
