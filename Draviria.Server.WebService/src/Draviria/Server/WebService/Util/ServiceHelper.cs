/*
 * Copies hardware data from the ServerAPI device model into the web service's contract types. Each
 * method takes ServerAPI objects (a device, memory modules, FRU records, CPUs, event logs,
 * sensors, blades) and builds new contract objects field by field. Most of them also stamp each
 * result with the blade IP given by the caller. The list methods return a new empty list when
 * their input is null or empty, and GetServerInfo returns null for a null device. The CPUInfo and
 * BladeInfo aliases pick the contract types, because ServerAPI has types with the same names.
 */
using Draviria.Server.WebService.Contract;
using Draviria.ServerAPI;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CPUInfo = Draviria.Server.WebService.Contract.CPUInfo;
using BladeInfo = Draviria.Server.WebService.Contract.BladeInfo;

namespace Draviria.Server.WebService.Util
{
    /// <summary>
    /// Holds no state; each call builds its result only from its arguments, apart from
    /// CreateServerFactory, which acts on ServerFactory.
    /// </summary>
    public static class ServiceHelper
    {
        /// <summary>
        /// Builds the summary of one server: scalar fields are copied directly, then memory is
        /// totalled, NIC MACs are normalised and the chassis key is taken from the FRU list.
        /// </summary>
        public static ServerInfo GetServerInfo(ServerDevice sd, string bladeIP, string sessionId)
        {
            ServerInfo servInfo = null;
            if (sd != null)
            {
                // A non-null device must also have non-null ChassisInformation, CPUList,
                // MemoryInfo, NicMACs and FRUList, since all of them are used without checks;
                // CPUInfo receives only the CPU count, not the CPU details.
                servInfo = new ServerInfo
                {
                    SessionId = sessionId,
                    BladeIP = bladeIP,
                    BiosVersion = sd.BiosVersion,
                    BmcOS = sd.BmcOS,
                    BMCVersion = sd.BMCVersion,
                    DeviceId = sd.DeviceId,
                    GuestOS = sd.GuestOS,
                    IntrusionState = sd.IntrusionState,
                    LomIpAddress = sd.Ipv4Address,
                    MacAddress = sd.MacAddress,
                    NetworkMode = sd.NetworkMode,
                    PowerOnHours = sd.PowerOnHours,
                    SystemName = sd.SystemName,
                    SerialNumber = sd.SerialNumber,
                    PowerStatus = sd.GetPowerStatus(),
                    IsPowerOn = sd.IsPowerOn,
                    IsDriveAtFault = sd.IsDriveAtFault,
                    ChassisFirmwareVersion = sd.ChassisInformation.ChassisFirmwareVersion,
                    ChassisVendor = sd.ChassisInformation.ChassisVendor,
                    CPUInfo = sd.CPUList.Count,                    
                    IsCoolingFanAtFault = sd.IsCoolingFanAtFault,
                    IsLidOn = sd.IsLidOn,                    
                };

                // Sums the sizes of present modules in MB after removing the "MB" suffix: "8192MB"
                // and "4096MB" give 12288, and absent modules add nothing. int.Parse throws
                // FormatException on any other format, such as "8GB", though spaces left around
                // the number, as in "8192 MB", still parse.
                int memInfo = 0;
                foreach (Memory mem in sd.MemoryInfo)
                {
                    if (mem.IsPresent)
                    {
                        memInfo += int.Parse(mem.Size.Replace("MB", ""));
                    }
                }
                servInfo.MemoryInfo = memInfo;

                // Null or blank entries are skipped; the rest are trimmed and their inner spaces
                // become colons, so "00 1A 2B 3C 4D 5E" becomes "00:1A:2B:3C:4D:5E", while a
                // double space would give "::".
                servInfo.NicMACs = new List<string>();
                foreach (string macAdd in sd.NicMACs)
                {
                    if (macAdd != null && macAdd.Trim().Length > 0)
                    {
                        servInfo.NicMACs.Add(macAdd.Trim().Replace(' ', ':'));
                    }
                }


                // Only FRU_PDB records are used: the serial number of the last one found becomes
                // ChassisUniqueKey, and with no such record the key is left unset.
                foreach (FruInfo fruInfo in sd.FRUList)
                {
                    switch (fruInfo.FRUDeviceType)
                    {
                        case "FRU_PDB":
                            servInfo.ChassisUniqueKey = fruInfo.SerialNumber;
                            break;
                    }
                }
            }
            // Null when sd was null.
            return servInfo;
        }
        /// <summary>
        /// Makes one entry per module, absent ones included, and keeps Size as the raw string,
        /// unlike the MB total in GetServerInfo.
        /// </summary>
        public static List<MemoryInfo> GetMemoryInfo(IList<Memory> memList, string bladeIP)
        {
            List<MemoryInfo> memoryInfoList = new List<MemoryInfo>();
            if (memList != null && memList.Count() > 0)
            {
                MemoryInfo memoryInfo;
                foreach (Memory memInfo in memList)
                {
                    memoryInfo = new MemoryInfo
                    {
                        BladeId = bladeIP,
                        Index = memInfo.Index,
                        IsPresent = memInfo.IsPresent,
                        Label = memInfo.Label,
                        Model = memInfo.Model,
                        Size = memInfo.Size,
                        Slot = memInfo.Slot,
                        Speed = memInfo.Speed,
                    };
                    memoryInfoList.Add(memoryInfo);
                }
            }
            return memoryInfoList;
        }

        /// <summary>
        /// Sorts FRU records into typed tables by their FRUDeviceType string; unmatched types are
        /// dropped. The tables of the new FRUInfo must already exist after construction, since
        /// entries are added to them directly.
        /// </summary>
        public static FRUInfo GetFRUInfo(IList<FruInfo> fruList, string bladeIP)
        {
            FRUInfo fruInfo = new FRUInfo();
            if (fruList != null && fruList.Count() > 0)
            {
                // DeviceId is the record's 1-based position in the input list, not its position
                // within its table: for [FRU_CHASSIS, an unknown type, FRU_PDB] the chassis gets
                // "1" and the PDB gets "3".
                int counter = 1;
                foreach (FruInfo serFru in fruList)
                {
                    switch (serFru.FRUDeviceType)
                    {
                        case "FRU_CHASSIS":
                            // Chassis entries carry the part number and product type, but no
                            // vendor or serial number.
                            FRUChassis chassisInfo = new FRUChassis 
                            {
                                Type = FRUType.Chassis,                              
                                DeviceId = counter.ToString(),
                                FRUId = serFru.FRUId.ToString(),
                                ProductPartNumber = serFru.PartNumber,
                                ProductType = serFru.ProductType,
                            };
                            fruInfo.ChassisTable.Add(chassisInfo);
                            break;
                        case "FRU_BASEBOARD":
                            FRUBaseboard baseboard = new FRUBaseboard
                            {
                                Type = FRUType.Baseboard,
                                ProductName = serFru.ProductName,
                                FRUId = serFru.FRUId.ToString(),
                                Vendor = serFru.Vendor,
                                DeviceId = counter.ToString(),
                                SerialNumber = serFru.SerialNumber,
                                PartNumber = serFru.PartNumber,
                            };
                            fruInfo.BaseboardTable.Add(baseboard);
                            break;
                        case "FRU_PDB":
                            FRUPDB pdb = new FRUPDB
                            {
                                Type = FRUType.PDB,
                                ProductName = serFru.ProductName,
                                FRUId = serFru.FRUId.ToString(),
                                Vendor = serFru.Vendor,
                                DeviceId = counter.ToString(),
                                SerialNumber = serFru.SerialNumber,
                                PartNumber = serFru.PartNumber,
                            };
                            fruInfo.PDBTable.Add(pdb);
                            break;                        
                        case "FRU_PRODUCT":
                            // Product entries carry the name and vendor, but no serial or part
                            // number.
                            FRUProduct fruProduct = new FRUProduct
                            {
                                Type = FRUType.Product,
                                ProductName = serFru.ProductName,
                                FRUId = serFru.FRUId.ToString(),
                                Vendor = serFru.Vendor,
                                DeviceId = counter.ToString(),
                            };
                            fruInfo.ProductTable.Add(fruProduct);
                            break;
                        // This type and the ones below keep only DeviceId and Type, so their FRUId
                        // and other fields are not copied.
                        case "FRU_BASEBOARD_IPMB":
                            FRUBaseObject baseBoardIpmb = new FRUBaseObject();
                            baseBoardIpmb.DeviceId = counter.ToString();
                            baseBoardIpmb.Type = FRUType.BaseboardIPMB;                         
                            fruInfo.BaseboardIPMBTable.Add(baseBoardIpmb);
                            break;
                        case "FRU_POWER_SUPPLY":
                            FRUBaseObject powerSupply = new FRUBaseObject();
                            powerSupply.DeviceId = counter.ToString();
                            powerSupply.Type = FRUType.POWER_SUPPLY;                           
                            fruInfo.PowerSupplyTable.Add(powerSupply);
                            break;
                        case "FRU_POWER_CAGE":
                            FRUBaseObject powerCage = new FRUBaseObject();
                            powerCage.DeviceId = counter.ToString();
                            powerCage.Type = FRUType.POWER_CAGE;                           
                            fruInfo.PowerCageTable.Add(powerCage);
                            break;
                        case "FRU_DIMM":
                            FRUBaseObject dimm = new FRUBaseObject();
                            dimm.DeviceId = counter.ToString();
                            dimm.Type = FRUType.DIMM;                            
                            fruInfo.DIMMTable.Add(dimm);
                            break;
                        case "FRU_HOT_SWAP_BP_CTLR":
                            FRUBaseObject hotSwap = new FRUBaseObject();
                            hotSwap.DeviceId = counter.ToString();
                            hotSwap.Type = FRUType.HOT_SWAP_BP_CTLR;                            
                            fruInfo.HotSwapTable.Add(hotSwap);
                            break;
                        case "FRU_ME":
                            FRUBaseObject meHardware = new FRUBaseObject();
                            meHardware.DeviceId = counter.ToString();
                            meHardware.Type = FRUType.ME;                            
                            fruInfo.MeTable.Add(meHardware);
                            break;
                        case "FRU_SYSINFO":
                            FRUBaseObject sysInfo = new FRUBaseObject();
                            sysInfo.DeviceId = counter.ToString();
                            sysInfo.Type = FRUType.SYSINFO;                            
                            fruInfo.SysInfoTable.Add(sysInfo);
                            break;
                        case "FRU_COMPONENT":
                            FRUBaseObject component = new FRUBaseObject();
                            component.DeviceId = counter.ToString();
                            component.Type = FRUType.COMPONENT;                            
                            fruInfo.ComponentTable.Add(component);
                            break;
                    }
                    // Runs after the switch for every record, matched or not, which keeps DeviceId
                    // tied to the input position.
                    counter++;
                }
            }
            return fruInfo;
        }
        /// <summary>
        /// BladeId comes from each source CPU record, since the method takes no blade IP;
        /// CPUVersion and CPUSpeed become Version and Speed.
        /// </summary>
        public static List<Draviria.Server.WebService.Contract.CPUInfo> GetCPUInfo(IList<Draviria.ServerAPI.CPUInfo> cpuList)
        {
            List<CPUInfo> cpuInfoList = new List<CPUInfo>();
            if (cpuList != null && cpuList.Count() > 0)
            {
                CPUInfo cpuInfo;
                foreach (Draviria.ServerAPI.CPUInfo cpuInfoServ in cpuList)
                {
                    cpuInfo = new CPUInfo
                    {
                        CPUIndex = cpuInfoServ.CPUIndex,
                        BladeId = cpuInfoServ.BladeId,
                        Version = cpuInfoServ.CPUVersion,
                        CPUVendor = cpuInfoServ.CPUVendor,
                        Speed = cpuInfoServ.CPUSpeed,
                        Slot = cpuInfoServ.Slot
                    };
                    cpuInfoList.Add(cpuInfo);
                }
            }
            return cpuInfoList;
        }

        /// <summary>
        /// Keeps the input order; EventCode is carried over as EventId and every entry gets the
        /// given blade IP.
        /// </summary>
        internal static List<EventLogInfo> GetEventLogInfo(IList<EventLog> servEveList, string bladeIP)
        {
            List<EventLogInfo> eventLogList = new List<EventLogInfo>();
            if (servEveList != null && servEveList.Count() > 0)
            {
                EventLogInfo eventLogInfo;
                foreach (EventLog serveEvent in servEveList)
                {
                    eventLogInfo = new EventLogInfo
                    {
                        BladeIP = bladeIP,
                        Source = serveEvent.Source,
                        EventId = serveEvent.EventCode,
                        LogDateTime = serveEvent.LogDateTime,
                        EventMessage = serveEvent.EventMessage,
                        Header = serveEvent.Header,
                        Severity = serveEvent.Severity,
                        Type = serveEvent.Type
                    };
                    eventLogList.Add(eventLogInfo);
                }
            }
            return eventLogList;
        }

        /// <summary>
        /// Index numbers the sensors from 1 in input order. The non-recoverable thresholds are
        /// filled from the same critical values, so a sensor whose higher critical value is 90 gets
        /// 90 for both UpperCriticalThreshold and UpperNoneRecoverableThreshold. Reading and
        /// SensorValue both hold SensorValue, and Location is the sensor number as text.
        /// </summary>
        public static List<TemperatureSensorInfo> GetTemperatureInfo(IList<SensorInfo> sensList, string bladeIP)
        {
            List<TemperatureSensorInfo> tempSensorList = new List<TemperatureSensorInfo>();
            if (sensList != null && sensList.Count() > 0)
            {
                TemperatureSensorInfo tempSensorInfo;
                int counter = 1;
                foreach (SensorInfo serSensor in sensList)
                {
                    tempSensorInfo = new TemperatureSensorInfo()
                    {
                        BladeIP = bladeIP,
                        Index = counter++,
                        UpperCriticalThreshold = serSensor.SensorHigherCriticalValue,
                        LowerCriticalThreshold = serSensor.SensorLowerCriticalValue,
                        UpperNoneRecoverableThreshold = serSensor.SensorHigherCriticalValue,
                        LowerNoneRecoverableThreshold = serSensor.SensorLowerCriticalValue,
                        UpperNoneCriticalThreshold = serSensor.SensorHigherNonCriticalValue,
                        LowerNoneCriticalThreshold = serSensor.SensorLowerNonCriticalValue,
                        Location = serSensor.SensorNumber.ToString(),
                        Reading = serSensor.SensorValue,
                        Status = serSensor.SensorStatus,
                        SensorId = serSensor.SensorId,
                        SensorTag = serSensor.SensorTag,
                        SensorType = serSensor.SensorType,
                        SensorValue = serSensor.SensorValue,
                        Unit = serSensor.Unit
                    };
                    tempSensorList.Add(tempSensorInfo);
                }
            }
            return tempSensorList;
        }

        /// <summary>
        /// Maps sensors exactly as GetTemperatureInfo does, into VoltageSensorInfo: the same
        /// 1-based index, the same threshold sources and the same fields.
        /// </summary>
        public static List<VoltageSensorInfo> GetVoltageInfo(IList<SensorInfo> sensList, string bladeIP)
        {
            List<VoltageSensorInfo> voltageSensorList = new List<VoltageSensorInfo>();
            if (sensList != null && sensList.Count() > 0)
            {
                VoltageSensorInfo voltSensorInfo;
                int counter = 1;
                foreach (SensorInfo serSensor in sensList)
                {
                    voltSensorInfo = new VoltageSensorInfo()
                    {
                        BladeIP = bladeIP,
                        Index = counter++,
                        UpperCriticalThreshold = serSensor.SensorHigherCriticalValue,
                        LowerCriticalThreshold = serSensor.SensorLowerCriticalValue,
                        UpperNoneRecoverableThreshold = serSensor.SensorHigherCriticalValue,
                        LowerNoneRecoverableThreshold = serSensor.SensorLowerCriticalValue,
                        UpperNoneCriticalThreshold = serSensor.SensorHigherNonCriticalValue,
                        LowerNoneCriticalThreshold = serSensor.SensorLowerNonCriticalValue,
                        Location = serSensor.SensorNumber.ToString(),
                        Reading = serSensor.SensorValue,
                        SensorId = serSensor.SensorId,
                        SensorTag = serSensor.SensorTag,
                        SensorType = serSensor.SensorType,
                        SensorValue = serSensor.SensorValue,
                        Status = serSensor.SensorStatus,
                        Unit = serSensor.Unit
                    };
                    voltageSensorList.Add(voltSensorInfo);
                }
            }
            return voltageSensorList;
        }

        /// <summary>
        /// Uses the same index and threshold mapping as the temperature and voltage methods, but
        /// the reading goes into Speed, and sensor ID, tag, type and unit are not carried over;
        /// ipAddress is stored as BladeIP.
        /// </summary>
        internal static List<FanInfo> GetFanInfo(IList<SensorInfo> servFanList, string ipAddress)
        {
            List<FanInfo> fanList = new List<FanInfo>();
            if (servFanList != null && servFanList.Count() > 0)
            {
                FanInfo fanInfo;
                int counter = 1;
                foreach (SensorInfo serFan in servFanList)
                {
                    fanInfo = new FanInfo()
                    {
                        BladeIP = ipAddress,
                        Index = counter++,
                        UpperCriticalThreshold = serFan.SensorHigherCriticalValue,
                        LowerCriticalThreshold = serFan.SensorLowerCriticalValue,
                        UpperNoneRecoverableThreshold = serFan.SensorHigherCriticalValue,
                        LowerNoneRecoverableThreshold = serFan.SensorLowerCriticalValue,
                        UpperNoneCriticalThreshold = serFan.SensorHigherNonCriticalValue,
                        LowerNoneCriticalThreshold = serFan.SensorLowerNonCriticalValue,
                        Location = serFan.SensorNumber.ToString(),
                        Speed = serFan.SensorValue,
                        Status = serFan.SensorStatus
                    };
                    fanList.Add(fanInfo);
                }
            }
            return fanList;
        }

        /// <summary>
        /// Every entry gets the passed bladeIP as its BladeId, so all blades in one call share the
        /// same id.
        /// </summary>
        public static List<BladeInfo> GetBladeInfo(IList<Draviria.ServerAPI.BladeInfo> bladeList, string bladeIP)
        {
            List<BladeInfo> bladeInfoList = new List<BladeInfo>();
            if (bladeList != null && bladeList.Count() > 0)
            {
                BladeInfo bladeInfo;
                foreach (Draviria.ServerAPI.BladeInfo blade in bladeList)
                {
                    bladeInfo = new BladeInfo
                    {
                        BladeId = bladeIP,
                        BladeVendor = blade.BladeVendor,
                        ProductName = blade.ProductName,
                        BladeModelName = blade.BladeModelName,
                        SerialNumber = blade.SerialNumber
                    };
                    bladeInfoList.Add(bladeInfo);
                }
            }
            return bladeInfoList;
        }

        /// <summary>
        /// Initialises ServerFactory only when it reports itself uninitialised, so later calls do
        /// nothing; it logs at LOG_ALL and uses the directory of this assembly as its base path.
        /// </summary>
        public static void CreateServerFactory()
        {
            if (!ServerFactory.IsInitialized())
            {
                // Takes the folder holding the executing assembly, so a DLL loaded from
                // ...\bin\Service.dll gives ...\bin.
                string basePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                ServerFactory.Initialize(LOGLEVEL.LOG_ALL, basePath);
            }
        }
    }
}
