/*
 * Error IDs run in sequence from 6144. HiResourceManager looks up text by ToString(), so the
 * member name, not the number, must match the resource key.
 */
namespace Draviria.Storage.Messages
{
  public enum MessageID : uint
  {
    DEFAULT = 0,
    ERR_SYSTEM_EXCEPTION_OCCURED_1 = 6144,

    ERR_CONFIGURATION_IS_NOT_SETUP = 6145,
    /// <summary>
    /// HiResourceManager passes two arguments with _2 and three with _3.
    /// </summary>
    ERR_MESSAGE_NOT_FOUND_2 = 6146,
    ERR_MESSAGE_NOT_FOUND_3 = 6147,
    ERR_INVALID_JSON_OBJECT = 6148,
    ERR_REMOTE_SERVICE_1 = 6149,
    ERR_REMOTE_SERVICE_2 = 6150,
    ERR_NmslibError = 6151,
    ERR_CastToJSON = 6152,
  }
}
