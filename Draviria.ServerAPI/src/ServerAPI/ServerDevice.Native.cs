/*
 * Fills a ServerDevice from the device along one path. ReadRecords asks pServerDevice for every
 * record of a kind and copies each into a dictionary from field name to text. The helpers Text,
 * Number, Real, Flag and Enumerated then turn fields into values, falling back to null, 0, false
 * or a given default when a field is missing or unreadable. Commands go through Command, which
 * logs enter and exit around one device call. Every native call runs under lock (this) and hands
 * its status to Check, which throws ServerAgentException with HiStor's reason on any non-zero
 * status.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Draviria.Common;
using Draviria.HiStor;
using Draviria.HiStor.Server;
using Draviria.Storage;
using MSG = Draviria.HiStor.Interop.Message;

namespace Draviria.ServerAPI
{
    /// <summary>
    /// The half of ServerDevice that talks to the device: it reads HiStor's raw records through
    /// pServerDevice into the fields and lists the getters return, and sends the commands.
    /// HiStor's failures surface as ServerAgentException.
    /// </summary>
    unsafe public partial class ServerDevice
    {
        #region Device information

        private void GetServerDeviceInformation()
        {
            // Only the first SYSTEM record is used. With none, the empty dictionary makes every
            // field null, 0, false or its default instead of throwing.
            Dictionary<string, string> system = ReadRecords(MSG.RECORD_KIND.SYSTEM, "GetSystemInfo").FirstOrDefault() ?? new Dictionary<string, string>();
            this.deviceId = Text(system, "deviceId");
            this.biosVersion = Text(system, "biosVersion");
            this.bmcOS = Text(system, "bmcOS");
            this.guestOS = Text(system, "guestOS");
            this.systemName = Text(system, "systemName");
            this.serialNumber = Text(system, "serialNumber");
            this.bmcVersion = Text(system, "bmcVersion");
            // Missing or non-integer text gives 0, so 0 hours also stands for unknown.
            this.powerOnHours = Number(system, "powerOnHours");
            this.intrusionState = Text(system, "intrusionState");
            this.fpLockoutState = Text(system, "fpLockoutState");
            this.isCoolingFanAtFault = Flag(system, "isCoolingFanAtFault");
            this.isDiagButton = Flag(system, "isDiagButton");
            this.isDriveAtFault = Flag(system, "isDriveAtFault");
            this.isFPPowerButton = Flag(system, "isFPPowerButton");
            this.isFPresetButton = Flag(system, "isFPresetButton");
            this.isSleepButton = Flag(system, "isSleepButton");
            this.isPowerOn = Flag(system, "powerOn");
            this.isLidOn = Flag(system, "lidOn");
            // Names match without case. Enum.TryParse also accepts numeric text, so "7" gives the
            // value 7 even if PowerEvent names none.
            this.lastPowerEvent = Enumerated(system, "lastPowerEvent", PowerEvent.NONE);
            this.currentPowerEvent = Enumerated(system, "currentPowerEvent", PowerEvent.NONE);
            this.restorePolicy = Enumerated(system, "restorePolicy", PowerRestorePolicy.UNKNOWN);

            // Again only the first NETWORK record is used.
            Dictionary<string, string> network = ReadRecords(MSG.RECORD_KIND.NETWORK, "GetNetworkInfo").FirstOrDefault() ?? new Dictionary<string, string>();
            this.ipv4Address = Text(network, "ipv4Address");
            this.ipv6Address = Text(network, "ipv6Address");
            this.gatewayAddress = Text(network, "gatewayAddress");
            this.macAddress = Text(network, "macAddress");
            this.networkMode = Text(network, "networkMode");

            // Adds one entry per NIC record, in HiStor's order; a record without a mac field adds
            // null.
            this.nicMACList = ReadRecords(MSG.RECORD_KIND.NIC, "GetNicInfo").Select(nic => Text(nic, "mac")).ToList();
        }

        private void GetMemoryInformation()
        {
            foreach (Dictionary<string, string> module in ReadRecords(MSG.RECORD_KIND.MEMORY, "GetMemoryInfo"))
            {
                // Appends to memories without clearing it, so each call adds the modules again.
                this.memories.Add(new Memory
                {
                    Index = Number(module, "index"),
                    Slot = Number(module, "slot"),
                    IsPresent = Flag(module, "isPresent"),
                    Size = Text(module, "size"),
                    Model = Text(module, "model"),
                    Speed = Text(module, "speed"),
                    Label = Text(module, "label"),
                    ManufacturerId = Text(module, "manufacturerId"),
                    PartNumber = Text(module, "partNumber"),
                    SerialNumber = Text(module, "serialNumber"),
                });
            }
        }

        private void GetCPUList()
        {
            foreach (CPUInfo cpu in ReadCPUs())
            {
                // Same appending as for memories: cpuList is not cleared here.
                this.cpuList.Add(cpu);
            }
        }

        /// <summary>
        /// Each blade carries the CPUs of its blade id.
        /// </summary>
        private void GetBladeInfoList()
        {
            // ReadBlades makes two HiStor calls, CPUs then blades, so the CPUs each blade gets
            // come from the same pass as the blades.
            foreach (BladeInfo blade in ReadBlades())
            {
                this.bladeList.Add(blade);
            }
        }

        private void GetFRUList()
        {
            foreach (Dictionary<string, string> fru in ReadRecords(MSG.RECORD_KIND.FRU, "GetFRUInfo"))
            {
                // The id is read as a real number and the type as an integer code. A missing type
                // gives code 0 before FRUDevTypeToString names it.
                this.fruList.Add(new FruInfo
                {
                    FRUId = Real(fru, "fruId"),
                    FRUDeviceType = FRUDevTypeToString((FRU_DEVICE_TYPE)Number(fru, "type")),
                    BladeId = Text(fru, "bladeId"),
                    Vendor = Text(fru, "vendor"),
                    ProductName = Text(fru, "productName"),
                    ProductType = Text(fru, "productType"),
                    PartNumber = Text(fru, "partNumber"),
                    SerialNumber = Text(fru, "serialNumber"),
                    Version = Text(fru, "version"),
                    AssetTag = Text(fru, "assetTag"),
                });
            }
        }

        private void GetChassisInformation()
        {
            Dictionary<string, string> chassis = ReadRecords(MSG.RECORD_KIND.CHASSIS, "GetChassisInfo").FirstOrDefault() ?? new Dictionary<string, string>();
            this.chassisInfo.ChassisId = Number(chassis, "chassisId");
            this.chassisInfo.ChassisVendor = Text(chassis, "vendor");
            this.chassisInfo.ChassisFirmwareVersion = Text(chassis, "firmwareVersion");
            this.chassisInfo.ChassisProductId = Text(chassis, "productId");
            // Blades are read afresh here rather than taken from bladeList.
            this.chassisInfo.Blades = ReadBlades();
        }

        public IList<SensorInfo> GetTemperatureSensorList()
        {
            // Each of the three sensor lists reads all sensors and then filters, so calling all
            // three makes three HiStor calls.
            return GetSensorList(SENSOR_TYPE.SENSOR_TYPE_TEMP);
        }

        public IList<SensorInfo> GetVoltageSensorList()
        {
            return GetSensorList(SENSOR_TYPE.SENSOR_TYPE_VOLTAGE);
        }

        public IList<SensorInfo> GetFanList()
        {
            return GetSensorList(SENSOR_TYPE.SENSOR_TYPE_FAN);
        }

        public IList<EventLog> GetEventLogList()
        {
            // The list is built on every call, not cached; eventId becomes EventCode, and the date
            // stays as the device's text.
            return ReadRecords(MSG.RECORD_KIND.EVENT, "GetEventLog").Select(entry => new EventLog
            {
                EventCode = Number(entry, "eventId"),
                Type = Text(entry, "type"),
                Source = Text(entry, "source"),
                Severity = Text(entry, "severity"),
                Header = Text(entry, "header"),
                EventMessage = Text(entry, "message"),
                LogDateTime = Text(entry, "dateTime"),
            }).ToList();
        }

        #endregion

        #region Discovery and SNMP

        /// <summary>
        /// The addresses from startIpAddress to endIpAddress at which a BMC answers.
        /// </summary>
        public IList<string> DiscoverServers(string startIpAddress, string endIpAddress)
        {
            LoggerProxy.Instance.WriteEnter();
            LoggerProxy.Instance.WriteParam("startIpAddress", startIpAddress);
            LoggerProxy.Instance.WriteParam("endIpAddress", endIpAddress);
            try
            {
                // The same monitor guards every native call on this object, so calls on one device
                // run one at a time. Check runs inside it, so the last error it reads belongs to
                // this call.
                lock (this)
                {
                    hmbstring** addresses = null;
                    int count = 0;
                    // A released device yields -1 without touching the pointer, and Check then
                    // throws the released message.
                    Check(pServerDevice == null ? -1 : pServerDevice->DiscoverServers(startIpAddress, endIpAddress, &addresses, &count), "DiscoverServers");
                    var found = new List<string>();
                    // The strings are copied into managed memory before the lock is left, so no
                    // other call on this device can run in between.
                    for (int i = 0; i < count; i++)
                    {
                        found.Add(CUtil.Convert(addresses[i]));
                    }
                    return found;
                }
            }
            finally
            {
                // The exit is logged in finally, so it is written even when Check throws.
                LoggerProxy.Instance.WriteExit();
            }
        }

        /// <summary>
        /// The value of one SNMP OID; null where the BMC has none.
        /// </summary>
        public ServerSNMPNode GetSingleSNMPNode(string oid)
        {
            lock (this)
            {
                hmbstring* value = null;
                Check(pServerDevice == null ? -1 : pServerDevice->GetSNMPValue(oid, &value), "GetSNMPValue");
                // A null value with a zero status means the device has no value for the OID, which
                // is not an error.
                if (value == null)
                {
                    return null;
                }
                // The node is tagged with this device's bmcIPAddress.
                return new ServerSNMPNode { BladeIPAddress = this.bmcIPAddress, SNMPOid = oid, SNMPVal = CUtil.Convert(value) };
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// "On" or "Off", as the device answers now.
        /// </summary>
        public string GetPowerStatus()
        {
            // Reads the device again on every call and refreshes the cached isPowerOn; a missing
            // powerOn field reads as Off.
            Dictionary<string, string> system = ReadRecords(MSG.RECORD_KIND.SYSTEM, "GetSystemInfo").FirstOrDefault() ?? new Dictionary<string, string>();
            this.isPowerOn = Flag(system, "powerOn");
            return this.isPowerOn ? "On" : "Off";
        }

        public void PowerOn()
        {
            Command(device => device->PowerOn(), "PowerOn");
            // The cached flag changes only after Command returns, because Check throws on failure
            // and this line is then never reached.
            this.isPowerOn = true;
        }

        public void PowerOff()
        {
            Command(device => device->PowerOff(), "PowerOff");
            this.isPowerOn = false;
        }

        public void PowerRecycle()
        {
            Command(device => device->PowerCycle(), "PowerCycle");
            // A cycle ends with the power on, so the flag is set true as for PowerOn.
            this.isPowerOn = true;
        }

        public void LIDOn()
        {
            Command(device => device->SetIdentifyLED(true), "SetIdentifyLED");
            this.isLidOn = true;
        }

        public void LIDOff()
        {
            Command(device => device->SetIdentifyLED(false), "SetIdentifyLED");
            this.isLidOn = false;
        }

        public void SetBootOption(int bootOption)
        {
            // bootOption is passed through with no range check here.
            Command(device => device->SetBootOption(bootOption), "SetBootOption");
        }

        /// <summary>
        /// Frees the native device; later calls on this object fail.
        /// </summary>
        private void ReleaseUnmanagedObject()
        {
            lock (this)
            {
                // A second release finds null and does nothing. Nulling the pointer is what makes
                // every later call report -1.
                if (this.pServerDevice != null)
                {
                    HiStorServer.ReleaseServerDevice(this.pServerDevice);
                    this.pServerDevice = null;
                }
            }
        }

        #endregion

        #region Raw records

        /// <summary>
        /// Lets Command wrap any single device call with logging, the lock and Check.
        /// </summary>
        private delegate int DeviceCall(IServerDevice* device);

        private void Command(DeviceCall call, string name)
        {
            LoggerProxy.Instance.WriteEnter();
            try
            {
                lock (this)
                {
                    Check(pServerDevice == null ? -1 : call(pServerDevice), name);
                }
            }
            finally
            {
                LoggerProxy.Instance.WriteExit();
            }
        }

        /// <summary>
        /// Throws the failure of a HiStor call, with the reason HiStor gives; -1 stands for a
        /// device already released.
        /// </summary>
        private void Check(int status, string call)
        {
            // Zero is success; any other status throws below.
            if (status == 0)
            {
                return;
            }
            // With the -1 of a released device there is no pointer to ask. In that case, or when
            // HiStor gives no message, the reason becomes the released text with the device's
            // bmcIPAddress.
            IHiStorErrorDetails* error = pServerDevice == null ? null : pServerDevice->GetLastError();
            string reason = error == null || error->message == null ? "The device at " + this.bmcIPAddress + " is released." : CUtil.Convert(error->message);
            // The message id takes two values: the call name and the reason.
            ExceptionHelper<ServerAgentException, ILogger>.ThrowNewException(LoggerProxy.Instance, MessageID.ERR_HISTOR_CALL_2, call, reason);
        }

        /// <summary>
        /// Copies the records of one kind into managed dictionaries, field name to text, while
        /// HiStor's copy is valid.
        /// </summary>
        private List<Dictionary<string, string>> ReadRecords(MSG.RECORD_KIND kind, string call)
        {
            lock (this)
            {
                MSG.HISTOR_RECORD* records = null;
                int count = 0;
                Check(pServerDevice == null ? -1 : pServerDevice->GetRecords(kind, &records, &count), call);
                // count is used as the capacity; zero records give an empty list.
                var list = new List<Dictionary<string, string>>(count);
                for (int i = 0; i < count; i++)
                {
                    // Names match without case, so deviceId and DeviceId are one key. A name
                    // repeated within a record keeps its last value.
                    var fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    for (int f = 0; f < records[i].fieldCount; f++)
                    {
                        MSG.HISTOR_FIELD field = records[i].fields[f];
                        // A null field value stays null, which Text returns as null and Number,
                        // Real and Flag read as 0, 0 and false.
                        fields[CUtil.Convert(field.name)] = field.value == null ? null : CUtil.Convert(field.value);
                    }
                    list.Add(fields);
                }
                return list;
            }
        }

        private List<CPUInfo> ReadCPUs()
        {
            return ReadRecords(MSG.RECORD_KIND.CPU, "GetCPUInfo").Select(cpu => new CPUInfo
            {
                CPUIndex = Number(cpu, "index"),
                Slot = Number(cpu, "slot"),
                BladeId = Text(cpu, "bladeId"),
                CPUVendor = Text(cpu, "vendor"),
                CPUSpeed = Text(cpu, "speed"),
                CPUVersion = Text(cpu, "version"),
            }).ToList();
        }

        private List<BladeInfo> ReadBlades()
        {
            // CPUs are read once and shared by every blade.
            List<CPUInfo> cpus = ReadCPUs();
            // A CPU joins each blade whose bladeId is the same string, case included. A CPU whose
            // id matches no blade is in no list, and CPUs without a bladeId join blades without
            // one, since null equals null.
            return ReadRecords(MSG.RECORD_KIND.BLADE, "GetBladeInfo").Select(blade => new BladeInfo
            {
                BladeId = Text(blade, "bladeId"),
                BladeVendor = Text(blade, "vendor"),
                BladeModelName = Text(blade, "modelName"),
                ProductName = Text(blade, "productName"),
                SerialNumber = Text(blade, "serialNumber"),
                CPUList = cpus.Where(cpu => cpu.BladeId == Text(blade, "bladeId")).ToList(),
            }).ToList();
        }

        /// <summary>
        /// The sensors of one type, named by GetSensorTypeToString.
        /// </summary>
        private IList<SensorInfo> GetSensorList(SENSOR_TYPE type)
        {
            // Types are compared as integer codes, so a sensor with a missing or non-integer type
            // counts as code 0. SensorType names the requested type, which the filter makes equal
            // to the record's.
            return ReadRecords(MSG.RECORD_KIND.SENSOR, "GetSensorInfo")
                .Where(sensor => (SENSOR_TYPE)Number(sensor, "type") == type)
                .Select(sensor => new SensorInfo
                {
                    SensorNumber = Number(sensor, "number"),
                    SensorId = Real(sensor, "id"),
                    SensorType = GetSensorTypeToString(type),
                    SensorTag = Text(sensor, "tag"),
                    BladeId = Text(sensor, "bladeId"),
                    SensorValue = Real(sensor, "value"),
                    Unit = Text(sensor, "unit"),
                    SensorStatus = Text(sensor, "status"),
                    SensorLowerCriticalValue = Real(sensor, "lowerCritical"),
                    SensorHigherCriticalValue = Real(sensor, "upperCritical"),
                    SensorLowerNonCriticalValue = Real(sensor, "lowerNonCritical"),
                    SensorHigherNonCriticalValue = Real(sensor, "upperNonCritical"),
                }).ToList();
        }

        private static string Text(Dictionary<string, string> record, string name)
        {
            string value;
            // Missing fields give null, as do fields stored with a null value.
            return record.TryGetValue(name, out value) ? value : null;
        }

        private static int Number(Dictionary<string, string> record, string name)
        {
            int value;
            // Uses the invariant culture and allows a leading sign and surrounding spaces: " 12"
            // gives 12, while "1.5" and "" give 0.
            return int.TryParse(Text(record, name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        private static double Real(Dictionary<string, string> record, string name)
        {
            double value;
            // Allows a decimal point and an exponent but no group separators: "1.5e2" gives 150,
            // while "1,234" gives 0.
            return double.TryParse(Text(record, name), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        private static bool Flag(Dictionary<string, string> record, string name)
        {
            // Only the text true, in any case, counts; "1" or "yes" is false.
            return string.Equals(Text(record, name), "true", StringComparison.OrdinalIgnoreCase);
        }

        private static T Enumerated<T>(Dictionary<string, string> record, string name, T fallback) where T : struct
        {
            T value;
            // Null or unknown text gives the fallback.
            return Enum.TryParse(Text(record, name), true, out value) ? value : fallback;
        }

        #endregion
    }
}
