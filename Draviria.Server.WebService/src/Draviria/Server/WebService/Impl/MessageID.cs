/*
 * Defines the unsigned message codes that identify the web service's results and errors: DEFAULT
 * is zero and every other code sits in the 0xA000 block, with groups for login and address checks,
 * missing hardware data, session and boot option checks, and blade, lid, power and firmware
 * operations.
 */
namespace Draviria.Server.WebService.Impl
{
    public enum MessageID : uint
    {
        DEFAULT = 0x0000,
        INVALID_USER_ID_PASSWORD = 0xA000,
        USER_ID_PASSWORD_REQUIRED = 0xA001,
        INVALID_IP = 0xA002,

        ERROR_SERVER_NOT_FOUND = 0xA003,
        ERROR_MEMORY_NOT_FOUND = 0xA004,
        ERROR_CPU_NOT_FOUND = 0xA005,
        ERROR_EVENTLOG_NOT_FOUND = 0xA006,
        ERROR_GET_SESSION_ID = 0xA007,
        ERROR_GET_ALL_SERVERS = 0xA008,
        ERROR_TEMP_SENSOR_NOT_FOUND = 0xA009,
        ERROR_VOLT_SENSOR_NOT_FOUND = 0xA00A,
        /// <summary>
        /// Numbered after the last code in use, so that it differs from ERROR_VOLT_SENSOR_NOT_FOUND.
        /// </summary>
        ERROR_FAN_NOT_FOUND = 0xA018,
        ERROR_SESSIONID_EMPTY = 0xA00B,
        ERROR_SESSIONID_INVALID = 0xA00C,
        ERROR_BOOTOPTION_INVALID = 0xA00D,

        ERROR_BLADE_NOT_FOUND = 0xA00E,
        /// <summary>
        /// 0xA00F is not assigned; the lid and power codes start at 0xA010.
        /// </summary>
        ERROR_SERVER_LID_ON = 0xA010,
        ERROR_SERVER_LID_OFF = 0xA011,
        ERROR_SERVER_POWER_ON = 0xA012,
        ERROR_SERVER_POWER_OFF = 0xA013,
        ERROR_SERVER_POWER_RECYCLE = 0xA014,
        ERROR_SERVER_FIRMWARE_UPGRADE = 0xA015,
        ERROR_SERVER_ALREADY_POWER_ON = 0xA016,
        ERROR_SERVER_ALREADY_POWER_OFF = 0xA017,
        /// <summary>
        /// 0xA019 is the highest code, so a new code needs a value not already taken, because two
        /// names sharing a value compare equal and cannot be told apart.
        /// </summary>
        ERROR_FRU_NOT_FOUND = 0xA019
    };
}
