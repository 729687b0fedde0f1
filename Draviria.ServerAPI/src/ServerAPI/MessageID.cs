namespace Draviria.ServerAPI
{
    /// <summary>
    /// Messages of the server API. Member names are the keys of their texts in
    /// Resources/ServerAPI.resx; a trailing _N gives the number of arguments the text takes.
    /// </summary>
    public enum MessageID : uint
    {
        ERR_DeleteServerObject = 0x2001,
        ERR_SERVER_NOT_FOUND = 0x2002,
        ERR_GetServerDevice = 0x2003,
        ERR_AddServerDevice = 0x2004,
        ERR_GetMemoryInfo = 0x2005,
        ERR_GET_BLADE_INFO = 0x2006,
        ERR_GET_CPU_INFO = 0x2007,
        ERR_GET_CHASSIS_INFO = 0x2008,
        ERR_CONNECT_SERVER_2 = 0x2009,
        ERR_HISTOR_CALL_2 = 0x200A,
        ERR_INVALID_SESSION_1 = 0x200B,
        ERR_GET_FRU_INFO = 0x200C,
    }
}
