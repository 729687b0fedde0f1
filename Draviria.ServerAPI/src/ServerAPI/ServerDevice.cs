/*
 * Wraps a native IServerDevice pointer in a managed, disposable object that exposes details a
 * server's BMC reports. The constructor stores the pointer and the BMC credentials, then calls
 * GetServerDeviceInformation before it returns. The scalar getters make no device call and return
 * whatever their fields hold. The memory, blade, CPU, FRU and chassis getters query again on every
 * read: each creates or clears its cached object, calls its matching Get method to refill it, logs
 * entry and exit, and logs then rethrows any failure. The sensor and event log getters hand back
 * their Get method's result directly, and Dispose releases the native object through
 * ReleaseUnmanagedObject.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Diagnostics;

using Draviria.Storage;
using Draviria.HiStor.Server;

namespace Draviria.ServerAPI
{
    #region Unmanaged Implementation

    /// <summary>
    ///  IServerDevice unmanaged object
    /// </summary>
    unsafe public partial class ServerDevice : IDisposable
    {
        /****
         * Class specific members.
         * 
         */
        #region member Variables

        /// <summary>
        /// Reference to object created from
        /// </summary>
        IServerDevice * pServerDevice;

        /// <summary>
        /// Chassis Information object.
        /// </summary>
        ChassisInfo chassisInfo;
        #endregion

        #region member Variables

        /// <summary>
        /// BMC address and login used for the device connection. The constructor writes all three
        /// from its arguments, and only the address and login id are passed to the logger there.
        /// </summary>
        string bmcIPAddress;
        string bmcLoginId;
        string bmcLoginPassword;
        /// <summary>
        /// Identity and firmware text for the server. The string getters below read these back
        /// unchanged and never query the device themselves.
        /// </summary>
        string deviceId;
        string biosVersion;
        string bmcOS;
        string guestOS;
        string systemName;
        string serialNumber;
        /// <summary>
        /// Fault, button, power and lid flags. Each getter marks its return as a one-byte boolean
        /// for unmanaged callers.
        /// </summary>
        bool   isCoolingFanAtFault;
        bool   isDiagButton;
        bool   isDriveAtFault;
        bool   isFPPowerButton;
        bool   isFPresetButton;
        bool   isPowerOn;
        bool   isSleepButton;
        bool   isLidOn;
        /// <summary>
        /// Power history and the restore policy, returned as stored by their getters with no
        /// refresh.
        /// </summary>
        PowerEvent lastPowerEvent;
        PowerEvent currentPowerEvent;
        PowerRestorePolicy restorePolicy;
        /// <summary>
        /// Lockout and intrusion states are kept as text, not as enum values, so callers compare
        /// strings.
        /// </summary>
        string fpLockoutState;
        string intrusionState;
        /// <summary>
        /// Count of powered-on hours, handed out by PowerOnHours as the same int with no
        /// conversion.
        /// </summary>
        int powerOnHours;
        /// <summary>
        /// BMC firmware version and network settings, each returned as stored text.
        /// </summary>
        string bmcVersion;
        string gatewayAddress;
        string ipv4Address;
        string ipv6Address;
        string macAddress;
        string networkMode;
        /// <summary>
        /// Collections cached between reads. For the memory, blade, CPU and FRU lists, the getter
        /// reuses the same instance and clears it before refilling. A caller holding an earlier
        /// reference therefore sees its contents replaced on the next read. EventLogList does not
        /// use this clear-and-refill pattern; it returns whatever GetEventLogList gives.
        /// </summary>
        IList<Memory> memories;
        IList<BladeInfo> bladeList;
        IList<CPUInfo> cpuList;
        IList<FruInfo> fruList;
        IList<EventLog> eventList;
        /// <summary>
        /// MAC list handed out by NicMACs as it stands, with no refresh step.
        /// </summary>
        IList<string> nicMACList;
        #endregion
        #region Constructor
        /// <summary>
        /// Constructor to create Server Device
        /// </summary>
        /// <param name="pServerDevice">Pointer to IServerDevice created from CreateServerDevice</param>
        /// <param name="bmcIPAddress">IPMI IP address</param>
        /// <param name="bmcLoginId">Login Id</param>
        /// <param name="bmcLoginPassword">Password</param>
        public ServerDevice(IServerDevice * pServerDevice, string bmcIPAddress, string bmcLoginId, string bmcLoginPassword)
        {
            // Entry, parameters and exit are logged. The finally block makes the exit record
            // appear even when construction throws.
            LoggerProxy.Instance.WriteEnter();

            LoggerProxy.Instance.WriteParam("bmcIPAddress", bmcIPAddress);
            // The password argument is stored but not passed to WriteParam; only the address and
            // login id reach the log.
            LoggerProxy.Instance.WriteParam("bmcLoginId", bmcLoginId);
	        try
	        {
                // The pointer and credentials are stored before GetServerDeviceInformation runs,
                // so they are already in place for it. memories starts as null, so the first
                // MemoryInfo read allocates its list.
                this.pServerDevice = pServerDevice;
                this.bmcIPAddress = bmcIPAddress;
                this.bmcLoginId = bmcLoginId;
                this.bmcLoginPassword = bmcLoginPassword;
                this.memories = null;
                GetServerDeviceInformation();
	        }
            catch (Exception ex)
	        {
                // Any failure from the information fetch propagates to the caller, so no
                // ServerDevice instance is produced when it throws.
                throw ex;
	        }
            finally
	        {
                LoggerProxy.Instance.WriteExit();
	        }            
        }
        /// <summary>
        /// Default constructor
        /// </summary>
        private ServerDevice()
        {
            // Private, so outside code cannot build a device without a native pointer. This
            // constructor leaves the pointer null and the memory list unallocated.
            pServerDevice = null;
            memories = null;
        }
        #endregion
        #region Helpers

        /// <summary>
        /// Maps a FRU device type to the text of its enum member name; for example, FRU_DIMM gives
        /// "FRU_DIMM". Unlike the sensor helper, a value outside the listed cases also yields
        /// "FRU_COMPONENT", so that text cannot tell an unknown type from a real FRU_COMPONENT.
        /// </summary>
        private string FRUDevTypeToString(FRU_DEVICE_TYPE dType)
        {
            // Every branch, the default included, overwrites this value, so the empty string is
            // never returned.
            string retVal = string.Empty;
            switch (dType)
            {
                case FRU_DEVICE_TYPE.FRU_CHASSIS:
                    retVal = "FRU_CHASSIS";
                    break;
                case FRU_DEVICE_TYPE.FRU_BASEBOARD:
                    retVal = "FRU_BASEBOARD";
                    break;
                case FRU_DEVICE_TYPE.FRU_PDB:
                    retVal = "FRU_PDB";
                    break;
                case FRU_DEVICE_TYPE.FRU_BP:
                    retVal = "FRU_BP";
                    break;
                case FRU_DEVICE_TYPE.FRU_PRODUCT:
                    retVal = "FRU_PRODUCT";
                    break;
                case FRU_DEVICE_TYPE.FRU_BASEBOARD_IPMB:
                    retVal = "FRU_BASEBOARD_IPMB";
                    break;
                case FRU_DEVICE_TYPE.FRU_POWER_SUPPLY:
                    retVal = "FRU_POWER_SUPPLY";
                    break;
                case FRU_DEVICE_TYPE.FRU_HOT_SWAP_BP_CTLR:
                    retVal = "FRU_HOT_SWAP_BP_CTLR";
                    break;
                case FRU_DEVICE_TYPE.FRU_DIMM:
                    retVal = "FRU_DIMM";
                    break;
                case FRU_DEVICE_TYPE.FRU_HDD:
                    retVal = "FRU_HDD";
                    break;
                case FRU_DEVICE_TYPE.FRU_ME:
                    retVal = "FRU_ME";
                    break;
                case FRU_DEVICE_TYPE.FRU_SYSINFO:
                    retVal = "FRU_SYSINFO";
                    break;
                case FRU_DEVICE_TYPE.FRU_COMPONENT:
                    retVal = "FRU_COMPONENT";
                    break;
                default:
                    retVal = "FRU_COMPONENT";
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// For each listed sensor type, the returned text is the enum member name spelled exactly;
        /// any other type gives its enum name, or its number when it has none.
        /// </summary>
        private string GetSensorTypeToString(SENSOR_TYPE dType)
        {
            string retVal = string.Empty;
            switch (dType)
            {
                // For every listed case the literal matches what dType.ToString() would give.
                // Changing one literal here changes the text for that sensor type only.
                case SENSOR_TYPE.SENSOR_TYPE_TEMP:
                    retVal = "SENSOR_TYPE_TEMP";
                    break;
                case SENSOR_TYPE.SENSOR_TYPE_VOLTAGE:
                    retVal = "SENSOR_TYPE_VOLTAGE";
                    break;
                case SENSOR_TYPE.SENSOR_TYPE_FAN:
                    retVal = "SENSOR_TYPE_FAN";
                    break;
                case SENSOR_TYPE.SENSOR_TYPE_POWERSUPPLY:
                    retVal = "SENSOR_TYPE_POWERSUPPLY";
                    break;
                case SENSOR_TYPE.SENSOR_TYPE_CURRENT:
                    retVal = "SENSOR_TYPE_CURRENT";
                    break;
                case SENSOR_TYPE.SENSOR_TYPE_BATTERY:
                    retVal = "SENSOR_TYPE_BATTERY";
                    break;
                case SENSOR_TYPE.SENSOR_TYPE_PLATFORM_CHASSIS_INTRUSION:
                    retVal = "SENSOR_TYPE_PLATFORM_CHASSIS_INTRUSION";
                    break;
                case SENSOR_TYPE.SENSOR_TYPE_PLATFORM_SECURITY_VIOLATION:
                    retVal = "SENSOR_TYPE_PLATFORM_SECURITY_VIOLATION";
                    break;
                case SENSOR_TYPE.SENSOR_TYPE_PLATFORM_ALERT:
                    retVal = "SENSOR_TYPE_PLATFORM_ALERT";
                    break;
                case SENSOR_TYPE.SENSOR_TYPE_PROCESSOR:
                    retVal = "SENSOR_TYPE_PROCESSOR";
                    break;
                case SENSOR_TYPE.SENSOR_TYPE_POWERUNIT:
                    retVal = "SENSOR_TYPE_POWERUNIT";
                    break;
                case SENSOR_TYPE.SENSOR_TYPE_COOLING_DEVICE:
                    retVal = "SENSOR_TYPE_COOLING_DEVICE";
                    break;
                case SENSOR_TYPE.SENSOR_TYPE_FRU_SENSOR:
                    retVal = "SENSOR_TYPE_FRU_SENSOR";
                    break;
                case SENSOR_TYPE.SENSOR_TYPE_MEMORY:
                    retVal = "SENSOR_TYPE_MEMORY";
                    break;
                case SENSOR_TYPE.SENSOR_TYPE_DRIVE_SLOT:
                    retVal = "SENSOR_TYPE_DRIVE_SLOT";
                    break;
                case SENSOR_TYPE.SENSOR_TYPE_POST_MEM_RESIZE:
                    retVal = "SENSOR_TYPE_POST_MEM_RESIZE";
                    break;
                case SENSOR_TYPE.SENSOR_TYPE_SYS_FIRMWARE:
                    retVal = "SENSOR_TYPE_SYS_FIRMWARE";
                    break;
                case SENSOR_TYPE.SENSOR_TYPE_SEL_DISABLE:
                    retVal = "SENSOR_TYPE_SEL_DISABLE";
                    break;
                case SENSOR_TYPE.SENSOR_TYPE_WATCHDOG_1:
                    retVal = "SENSOR_TYPE_WATCHDOG_1";
                    break;
                case SENSOR_TYPE.SENSOR_TYPE_WATCHDOG_2:
                    retVal = "SENSOR_TYPE_WATCHDOG_2";
                    break;
                case SENSOR_TYPE.SENSOR_TYPE_SYS_EVENT:
                    retVal = "SENSOR_TYPE_SYS_EVENT";
                    break;
                case SENSOR_TYPE.SENSOR_TYPE_CRITICAL_INTERRUPT:
                    retVal = "SENSOR_TYPE_CRITICAL_INTERRUPT";
                    break;
                case SENSOR_TYPE.SENSOR_TYPE_BUTTON:
                    retVal = "SENSOR_TYPE_BUTTON";
                    break;
                case SENSOR_TYPE.SENSOR_TYPE_BOARD:
                    retVal = "SENSOR_TYPE_BOARD";
                    break;
                case SENSOR_TYPE.SENSOR_TYPE_MICROCONTROLLER:
                    retVal = "SENSOR_TYPE_MICROCONTROLLER";
                    break;
                case SENSOR_TYPE.SENSOR_TYPE_ADDINCARD:
                    retVal = "SENSOR_TYPE_ADDINCARD";
                    break;
                case SENSOR_TYPE.SENSOR_TYPE_CHASSIS:
                    retVal = "SENSOR_TYPE_CHASSIS";
                    break;
                case SENSOR_TYPE.SENSOR_TYPE_CHIPSET:
                    retVal = "SENSOR_TYPE_CHIPSET";
                    break;
                case SENSOR_TYPE.SENSOR_TYPE_OTHER_FRU:
                    retVal = "SENSOR_TYPE_OTHER_FRU";
                    break;
                case SENSOR_TYPE.SENSOR_TYPE_CABLE_INTERCONNECT:
                    retVal = "SENSOR_TYPE_CABLE_INTERCONNECT";
                    break;
                case SENSOR_TYPE.SENSOR_TYPE_TERMINATOR:
                    retVal = "SENSOR_TYPE_TERMINATOR";
                    break;
                case SENSOR_TYPE.SENSOR_TYPE_SYS_BOOT_INITIATED:
                    retVal = "SENSOR_TYPE_SYS_BOOT_INITIATED";
                    break;
                case SENSOR_TYPE.SENSOR_TYPE_BOOT_ERROR:
                    retVal = "SENSOR_TYPE_BOOT_ERROR";
                    break;
                case SENSOR_TYPE.SENSOR_TYPE_OS_BOOT:
                    retVal = "SENSOR_TYPE_OS_BOOT";
                    break;
                case SENSOR_TYPE.SENSOR_TYPE_OS_CRITICAL_STOP:
                    retVal = "SENSOR_TYPE_OS_CRITICAL_STOP";
                    break;
                case SENSOR_TYPE.SENSOR_TYPE_SLOT_CONNECTOR:
                    retVal = "SENSOR_TYPE_SLOT_CONNECTOR";
                    break;
                case SENSOR_TYPE.SENSOR_TYPE_ACPI_POWERSTATE:
                    retVal = "SENSOR_TYPE_ACPI_POWERSTATE";
                    break;
                case SENSOR_TYPE.SENSOR_TYPE_ENTITY_PRESENCE:
                    retVal = "SENSOR_TYPE_ENTITY_PRESENCE";
                    break;
                case SENSOR_TYPE.SENSOR_TYPE_MONITOR_ASIC:
                    retVal = "SENSOR_TYPE_MONITOR_ASIC";
                    break;
                case SENSOR_TYPE.SENSOR_TYPE_LAN:
                    retVal = "SENSOR_TYPE_LAN";
                    break;
                case SENSOR_TYPE.SENSOR_TYPE_MGMT_SUBSYS_HEALTH:
                    retVal = "SENSOR_TYPE_MGMT_SUBSYS_HEALTH";
                    break;
                
                default:
                    retVal = dType.ToString();
                    break;
            }
            return retVal;
        }
        #endregion        

        #region Getters

        /// <summary>
        /// The scalar getters from here through NetworkMode return the stored field without logging
        /// or contacting the device. Repeated reads cost nothing and reflect the field's current
        /// value.
        /// </summary>
        public string DeviceId
        {
            get
            {
                return this.deviceId;
            }
        }

        public string BiosVersion
        {
            get
            {
                return this.biosVersion;
            }
        }

        public string BmcOS
        {
            get
            {
                return this.bmcOS;
            }
        }

        public string GuestOS
        {
            get
            {
                return this.guestOS;
            }
        }

        public string SystemName
        {
            get
            {
                return this.systemName;
            }
        }

        public string SerialNumber
        {
            get
            {
                return this.serialNumber;
            }
        }

        public bool IsCoolingFanAtFault
        {
            // U1 marks the return as a one-byte boolean when the getter is called across the
            // unmanaged boundary. This matches a C++ bool rather than the four-byte Win32 BOOL
            // that bool marshals to by default.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.isCoolingFanAtFault;
            }
        }

        public bool IsDiagButton
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.isDiagButton;
            }
        }

        public bool IsDriveAtFault
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.isDriveAtFault;
            }
        }

        public bool IsFPPowerButton
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.isFPPowerButton;
            }
        }

        public bool IsFPresetButton
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.isFPresetButton;
            }
        }

        public bool IsPowerOn
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.isPowerOn;
            }
        }

        public bool IsSleepButton
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.isSleepButton;
            }
        }

        public bool IsLidOn
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.isLidOn;
            }
        }

        /// <summary>
        /// Returns the stored event value; no device query happens on read.
        /// </summary>
        public PowerEvent LastPowerEvent
        {
            get
            {
                return this.lastPowerEvent;
            }

        }

        public PowerEvent CurrentPowerEvent
        {
            get
            {
                return this.currentPowerEvent;
            }

        }

        public PowerRestorePolicy RestorePolicy
        {
            get
            {
                return this.restorePolicy;
            }

        }

        public string FPLockoutState
        {
            get
            {
                return this.fpLockoutState;
            }

        }

        public string IntrusionState
        {
            get
            {
                return this.intrusionState;
            }

        }

        /// <summary>
        /// Returns the stored hour count unchanged.
        /// </summary>
        public int PowerOnHours
        {
            get
            {
                return this.powerOnHours;
            }

        }

        public string BMCVersion
        {
            get
            {
                return this.bmcVersion;
            }

        }

        public string GatewayAddress
        {
            get
            {
                return this.gatewayAddress;
            }

        }

        public string Ipv4Address
        {
            get
            {
                return this.ipv4Address;
            }

        }

        public string Ipv6Address
        {
            get
            {
                return this.ipv6Address;
            }

        }

        public string MacAddress
        {
            get
            {
                return this.macAddress;
            }

        }

        public string NetworkMode
        {
            get
            {
                return this.networkMode;
            }

        }

        /// <summary>
        /// Every read rebuilds the list: the first read allocates it, later reads clear the same
        /// instance, and GetMemoryInformation then refills it. Two reads in a row return the same
        /// object, and a reference kept from the first read shows the second read's contents.
        /// </summary>
        public IList<Memory> MemoryInfo
        {
            get
            {
                LoggerProxy.Instance.WriteEnter();
                try
                {
                    // This branch is taken only before the first read, because the constructor
                    // leaves memories null.
                    if (this.memories == null)
                    {
                        this.memories = new List<Memory>();
                    }
                    else
                    {
                        this.memories.Clear();
                    }
                    GetMemoryInformation();
                }
                catch (Exception ex)
                {
                    // The failure is logged with ERR_GetMemoryInfo and rethrown, so the caller
                    // still sees it. The list stays as the failed fetch left it, possibly already
                    // cleared.
                    LoggerProxy.Instance.WriteExceptionError(ex, MessageID.ERR_GetMemoryInfo);
                    throw ex;
                }
                finally
                {
                    LoggerProxy.Instance.WriteExit();
                }
                // Reached only when nothing was thrown, after the finally block has already
                // written the exit record.
                return this.memories;
            }
        }

        /// <summary>
        /// Same clear-and-refill pattern as MemoryInfo. The list is filled by GetBladeInfoList, and
        /// a failure is logged under ERR_GET_BLADE_INFO before being rethrown.
        /// </summary>
        public IList<BladeInfo> BladeInfoList
        {
            get
            {
                LoggerProxy.Instance.WriteEnter();
                try
                {
                    if (this.bladeList == null)
                    {
                        this.bladeList = new List<BladeInfo>();
                    }
                    else
                    {
                        this.bladeList.Clear();
                    }
                    GetBladeInfoList();
                }
                catch (Exception ex)
                {
                    LoggerProxy.Instance.WriteExceptionError(ex, MessageID.ERR_GET_BLADE_INFO);
                    throw ex;
                }
                finally
                {
                    LoggerProxy.Instance.WriteExit();
                }
                return this.bladeList;
            }
        }

        /// <summary>
        /// Same clear-and-refill pattern. The list is filled by GetCPUList, and a failure is logged
        /// under ERR_GET_CPU_INFO and rethrown.
        /// </summary>
        public IList<CPUInfo> CPUList
        {
            get
            {
                LoggerProxy.Instance.WriteEnter();
                try
                {
                    if (this.cpuList == null)
                    {
                        this.cpuList = new List<CPUInfo>();
                    }
                    else
                    {
                        this.cpuList.Clear();
                    }
                    GetCPUList();
                }
                catch (Exception ex)
                {
                    LoggerProxy.Instance.WriteExceptionError(ex, MessageID.ERR_GET_CPU_INFO);
                    throw ex;
                }
                finally
                {
                    LoggerProxy.Instance.WriteExit();
                }
                return this.cpuList;
            }
        }

        /// <summary>
        /// Same clear-and-refill pattern. The list is filled by GetFRUList, and a failure is logged
        /// under ERR_GET_FRU_INFO and rethrown.
        /// </summary>
        public IList<FruInfo> FRUList
        {
            get
            {
                LoggerProxy.Instance.WriteEnter();
                try
                {
                    if (this.fruList == null)
                    {
                        this.fruList = new List<FruInfo>();
                    }
                    else
                    {
                        this.fruList.Clear();
                    }
                    GetFRUList();
                }
                catch (Exception ex)
                {
                    LoggerProxy.Instance.WriteExceptionError(ex, MessageID.ERR_GET_FRU_INFO);
                    throw ex;
                }
                finally
                {
                    LoggerProxy.Instance.WriteExit();
                }
                return this.fruList;
            }
        }
        /// <summary>
        /// Get the temperature sensor list.
        /// </summary>
        public IList<SensorInfo> TemperatureSensorList
        {
            get
            {
                // Unlike the cached lists, this hands back GetTemperatureSensorList's result
                // directly, with no logging or cached field here.
                return GetTemperatureSensorList();
            }
        }

        /// <summary>
        /// Get the System Event Log list.
        /// </summary>
        public IList<EventLog> EventLogList
        {
            get
            {
                // Each read calls GetEventLogList again rather than returning the eventList field.
                return GetEventLogList();
            }
        }
        /// <summary>
        /// Get the voltage sensor list.
        /// </summary>
        public IList<SensorInfo> VoltageSensorList
        {
            get
            {
                // Each read calls GetVoltageSensorList and returns its result as is.
                return GetVoltageSensorList();
            }

        }
        /// <summary>
        /// Get the Fan sensor list.
        /// </summary>
        public IList<SensorInfo> FanSensorList
        {
            get
            {
                // Each read calls GetFanList and returns its result as is.
                return GetFanList();
            }

        }

        /// <summary>
        /// The ChassisInfo object is created on the first read and kept, and each read calls
        /// GetChassisInformation to update it. Because there is no Clear step, unlike the list
        /// getters, all callers share one instance that changes in place.
        /// </summary>
        public ChassisInfo ChassisInformation
        {
            get
            {
                LoggerProxy.Instance.WriteEnter();
                try
                {
                    if (this.chassisInfo == null)
                    {
                        this.chassisInfo = new ChassisInfo();
                    }
                    GetChassisInformation();
                }
                catch (Exception ex)
                {
                    // The failure is logged with ERR_GET_CHASSIS_INFO and rethrown. The cached
                    // ChassisInfo is kept even when the update fails.
                    LoggerProxy.Instance.WriteExceptionError(ex, MessageID.ERR_GET_CHASSIS_INFO);
                    throw ex;
                }
                finally
                {
                    LoggerProxy.Instance.WriteExit();
                }
                return this.chassisInfo;
                
            }
        }
        #endregion
        public IList<string> NicMACs
        {
            get
            {
                // Returns the stored list as is, with no refresh step and no logging.
                return this.nicMACList;
            }
        }


        #region IDisposable Members

        /// <summary>
        /// With disposing true, the native object is released through ReleaseUnmanagedObject; with
        /// false, nothing is done. The method is virtual so a subclass can extend the cleanup.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
                this.ReleaseUnmanagedObject();
        }
        /// <summary>
        /// Release Unmanaged Object
        /// </summary>
        public void Dispose()
        {
            // Releases the native object first, then SuppressFinalize tells the runtime that no
            // finalizer call is needed for this instance.
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        #endregion
    }
    #endregion
}
