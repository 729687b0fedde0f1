// Stand-in for the native HiStor library's server part (not here): it opens the BMCs, which are
// plain JSON files, one per address (bmc/<address>.json), and answers their records and commands.
// No network traffic: a connection is a read of the file, a command a write of it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Draviria.HiStor.Interop.Message;

namespace Draviria.HiStor.Server
{
    public enum FRU_DEVICE_TYPE
    {
        FRU_CHASSIS,
        FRU_BASEBOARD,
        FRU_PDB,
        FRU_BP,
        FRU_PRODUCT,
        FRU_BASEBOARD_IPMB,
        FRU_POWER_SUPPLY,
        FRU_HOT_SWAP_BP_CTLR,
        FRU_DIMM,
        FRU_HDD,
        FRU_ME,
        FRU_SYSINFO,
        FRU_COMPONENT
    }

    /// <summary>
    /// IPMI sensor type codes.
    /// </summary>
    public enum SENSOR_TYPE
    {
        SENSOR_TYPE_TEMP = 0x01,
        SENSOR_TYPE_VOLTAGE = 0x02,
        SENSOR_TYPE_CURRENT = 0x03,
        SENSOR_TYPE_FAN = 0x04,
        SENSOR_TYPE_PLATFORM_CHASSIS_INTRUSION = 0x05,
        SENSOR_TYPE_PLATFORM_SECURITY_VIOLATION = 0x06,
        SENSOR_TYPE_PROCESSOR = 0x07,
        SENSOR_TYPE_POWERSUPPLY = 0x08,
        SENSOR_TYPE_POWERUNIT = 0x09,
        SENSOR_TYPE_COOLING_DEVICE = 0x0A,
        SENSOR_TYPE_FRU_SENSOR = 0x0B,
        SENSOR_TYPE_MEMORY = 0x0C,
        SENSOR_TYPE_DRIVE_SLOT = 0x0D,
        SENSOR_TYPE_POST_MEM_RESIZE = 0x0E,
        SENSOR_TYPE_SYS_FIRMWARE = 0x0F,
        SENSOR_TYPE_SEL_DISABLE = 0x10,
        SENSOR_TYPE_WATCHDOG_1 = 0x11,
        SENSOR_TYPE_SYS_EVENT = 0x12,
        SENSOR_TYPE_CRITICAL_INTERRUPT = 0x13,
        SENSOR_TYPE_BUTTON = 0x14,
        SENSOR_TYPE_BOARD = 0x15,
        SENSOR_TYPE_MICROCONTROLLER = 0x16,
        SENSOR_TYPE_ADDINCARD = 0x17,
        SENSOR_TYPE_CHASSIS = 0x18,
        SENSOR_TYPE_CHIPSET = 0x19,
        SENSOR_TYPE_OTHER_FRU = 0x1A,
        SENSOR_TYPE_CABLE_INTERCONNECT = 0x1B,
        SENSOR_TYPE_TERMINATOR = 0x1C,
        SENSOR_TYPE_SYS_BOOT_INITIATED = 0x1D,
        SENSOR_TYPE_BOOT_ERROR = 0x1E,
        SENSOR_TYPE_OS_BOOT = 0x1F,
        SENSOR_TYPE_OS_CRITICAL_STOP = 0x20,
        SENSOR_TYPE_SLOT_CONNECTOR = 0x21,
        SENSOR_TYPE_ACPI_POWERSTATE = 0x22,
        SENSOR_TYPE_WATCHDOG_2 = 0x23,
        SENSOR_TYPE_PLATFORM_ALERT = 0x24,
        SENSOR_TYPE_ENTITY_PRESENCE = 0x25,
        SENSOR_TYPE_MONITOR_ASIC = 0x26,
        SENSOR_TYPE_LAN = 0x27,
        SENSOR_TYPE_MGMT_SUBSYS_HEALTH = 0x28,
        SENSOR_TYPE_BATTERY = 0x29
    }

    /// <summary>
    /// What caused the last change of power.
    /// </summary>
    public enum PowerEvent
    {
        NONE,
        AC_FAILED,
        POWER_OVERLOAD,
        POWER_INTERLOCK,
        POWER_FAULT,
        IPMI_COMMAND
    }

    /// <summary>
    /// What the server does when AC power returns.
    /// </summary>
    public enum PowerRestorePolicy
    {
        ALWAYS_OFF,
        RESTORE_PREVIOUS,
        ALWAYS_ON,
        UNKNOWN
    }

    /// <summary>
    /// A device opened on a BMC. Each call answers 0 on success, else an error code whose details
    /// GetLastError gives; records answered stay valid until the next call on the device.
    /// </summary>
    public unsafe struct IServerDevice
    {
        internal int handle;

        public int GetRecords(RECORD_KIND kind, HISTOR_RECORD** records, int* count)
        {
            return HiStorServer.Call(handle, bmc => bmc.GetRecords(kind, records, count));
        }

        /// <summary>
        /// Sets value to null where the BMC has no value for the OID.
        /// </summary>
        public int GetSNMPValue(string oid, hmbstring** value)
        {
            return HiStorServer.Call(handle, bmc => bmc.GetSnmpValue(oid, value));
        }

        public int DiscoverServers(string startAddress, string endAddress, hmbstring*** addresses, int* count)
        {
            return HiStorServer.Call(handle, bmc => bmc.Discover(startAddress, endAddress, addresses, count));
        }

        public int PowerOn()
        {
            return HiStorServer.Call(handle, bmc => bmc.SetState("powerOn", true, true));
        }

        public int PowerOff()
        {
            return HiStorServer.Call(handle, bmc => bmc.SetState("powerOn", false, true));
        }

        /// <summary>
        /// Power off, then on; the server ends up on.
        /// </summary>
        public int PowerCycle()
        {
            return HiStorServer.Call(handle, bmc => bmc.SetState("powerOn", true, true));
        }

        public int SetIdentifyLED(bool on)
        {
            return HiStorServer.Call(handle, bmc => bmc.SetState("lidOn", on, false));
        }

        public int SetBootOption(int option)
        {
            return HiStorServer.Call(handle, bmc => option < 0 || option > 7
                ? bmc.Fail(HiStorServer.E_INVALID_ARGUMENT, "Boot option " + option + " is not one of 0 to 7.")
                : bmc.SetState("bootOption", option, false));
        }

        public IHiStorErrorDetails* GetLastError()
        {
            return HiStorServer.LastError(handle);
        }
    }

    /// <summary>
    /// The library's entry: started once on a base path, it opens and releases devices.
    /// </summary>
    public static unsafe class HiStorServer
    {
        public const int S_OK = 0;
        public const int E_NO_ANSWER = 1;
        public const int E_ACCESS_DENIED = 2;
        public const int E_INVALID_ARGUMENT = 3;
        public const int E_RELEASED = 4;
        public const int E_DEVICE_ERROR = 5;

        /// <summary>
        /// Names the BMC folder, where it is not the base path's "bmc" folder.
        /// </summary>
        public const string FolderVariable = "HISTOR_BMC_FOLDER";

        static readonly object sync = new object();
        static readonly Dictionary<int, Bmc> devices = new Dictionary<int, Bmc>();
        static int lastHandle;

        public static string Folder { get; private set; }

        public static void Start(string basePath)
        {
            string folder = Environment.GetEnvironmentVariable(FolderVariable);
            Folder = Path.GetFullPath(string.IsNullOrEmpty(folder) ? Path.Combine(basePath, "bmc") : folder);
        }

        /// <summary>
        /// Connects to the BMC at the address with the credentials; null on failure, with error
        /// set to the reason, which the caller frees with FreeError.
        /// </summary>
        public static IServerDevice* CreateServerDevice(string address, string user, string password, IHiStorErrorDetails** error)
        {
            *error = null;
            var bmc = new Bmc(Folder, address);
            int rc = bmc.Connect(user, password);
            if (rc != S_OK)
            {
                *error = bmc.TakeLastError();
                bmc.Free();
                return null;
            }
            var device = (IServerDevice*)Marshal.AllocHGlobal(sizeof(IServerDevice));
            lock (sync)
            {
                device->handle = ++lastHandle;
                devices[device->handle] = bmc;
            }
            return device;
        }

        public static void ReleaseServerDevice(IServerDevice* device)
        {
            Bmc bmc;
            lock (sync)
            {
                if (!devices.TryGetValue(device->handle, out bmc))
                {
                    return;
                }
                devices.Remove(device->handle);
            }
            bmc.Free();
            Marshal.FreeHGlobal((IntPtr)device);
        }

        public static void FreeError(IHiStorErrorDetails* error)
        {
            if (error != null)
            {
                Marshal.FreeHGlobal((IntPtr)error->message);
                Marshal.FreeHGlobal((IntPtr)error);
            }
        }

        internal static int Call(int handle, Func<Bmc, int> call)
        {
            Bmc bmc;
            lock (sync)
            {
                if (!devices.TryGetValue(handle, out bmc))
                {
                    return E_RELEASED;
                }
            }
            lock (bmc)
            {
                return call(bmc);
            }
        }

        internal static IHiStorErrorDetails* LastError(int handle)
        {
            Bmc bmc;
            lock (sync)
            {
                devices.TryGetValue(handle, out bmc);
            }
            return bmc == null ? null : bmc.LastError;
        }
    }
}
