/*
 * Defines the logging calls that LoggerProxy forwards. Most calls come in pairs: one form takes an
 * explicit CallInfo, and the other leaves it out so the implementer must work out the caller
 * itself. The string-returning methods hand back text from the logger; GetErrorMessageID and
 * GetInfoMessageID turn a numeric message ID into its string form.
 */
using System;

namespace Draviria.Storage
{
  public interface ILogger
  {
    /// <summary>
    /// T is any message key type, such as the MessageID enum; inputParams go with the message.
    /// </summary>
    string WriteInfo<T>(T messageID, params Object[] inputParams);
    string WriteInfo<T>(CallInfo info, T messageID, params Object[] inputParams);
    string WriteWarning<T>(T messageID, params Object[] inputParams);
    string WriteWarning<T>(CallInfo info, T messageID, params Object[] inputParams);
    string WriteStat<T>(T messageID, params Object[] inputParams);
    string WriteStat<T>(CallInfo info, T messageID, params Object[] inputParams);
    void WriteParam(string name, Object value); 
    void WriteParam(CallInfo info, string name, Object value);
    string WriteError<T>(T messageID, params Object[] inputParams);
    string WriteError<T>(CallInfo info, T messageID, params Object[] inputParams);
    string WriteException(Exception ex);
    string WriteExceptionError<T>(Exception ex, T messageID);
    string WriteExceptionError<T>(CallInfo info, Exception ex, T messageID);
    string WriteExceptionError<T>(Exception ex, T messageID, params Object[] inputParams);
    string WriteExceptionError<T>(CallInfo info, Exception ex, T messageID, params Object[] inputParams);
    /// <summary>
    /// Unlike the generic methods, this one takes an already-formatted message and a string ID.
    /// </summary>
    void WriteHandledError(string messageID, string message, CallInfo callInfo, params Object[] inputParams);
    void WriteDebug(string message, params Object[] inputParams);
    void WriteDebug(CallInfo info, string message, params Object[] inputParams);
    void WriteEnter();
    void WriteEnter(CallInfo info);
    void WriteExit();
    void WriteExit(CallInfo info);
    /// <summary>
    /// A non-generic error call that has no params, for text that is already prepared.
    /// </summary>
    void WriteError(CallInfo info, string messageID, string message); 
    string GetErrorMessageID(UInt64 messageID);
    string GetInfoMessageID(UInt64 messageID);
  }
}
