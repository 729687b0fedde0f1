using System;
using System.IO;
using System.Linq;
using Draviria.ServerAPI;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Draviria.Tests
{
    /// <summary>
    /// The server API as the service joins it: ServerFactory, ServerManager and ServerDevice over
    /// HiStor's stand-in, on a fresh copy of the sample BMC files.
    /// </summary>
    public class ServerApiTests
    {
        const string Model = ".1.3.6.1.4.1.7244.1.2.1.3.6.1.12.1";
        readonly string basePath;
        readonly string sessionId = Guid.NewGuid().ToString();

        /// <summary>
        /// xUnit builds a new instance for each test, so every test initializes ServerFactory with
        /// a fresh copy of the BMC files and a session id of its own.
        /// </summary>
        public ServerApiTests()
        {
            basePath = Bmcs.NewBasePath();
            ServerFactory.Initialize(LOGLEVEL.LOG_ALL, basePath);
        }

        JObject BmcFile(string address)
        {
            // Reads the BMC's state as stored on disk, to see what a command really changed.
            return JObject.Parse(File.ReadAllText(Path.Combine(basePath, "bmc", address + ".json")));
        }

        [Fact]
        public void SessionsHoldTheirDevices()
        {
            ServerDevice first = ServerFactory.CreateServerDeviceEx(sessionId, "192.0.2.11", "admin", "Adm1n-pass");
            ServerFactory.CreateServerDeviceEx(sessionId, "192.0.2.12", "operator", "0perat0r");
            ServerManager manager = ServerFactory.GetInstanceWithGuid(sessionId);

            // The device names come from the sample files, and they are sorted because the
            // manager's order is not part of the check.
            Assert.Equal(new[] { "rack1-node1", "rack1-node2" }, manager.GetServerDevices().Select(d => d.SystemName).OrderBy(n => n));
            Assert.Same(first, manager.GetServerDevice("192.0.2.11"));
            // Creating a device again for an address already in the session gives back the same
            // object.
            Assert.Same(first, ServerFactory.CreateServerDeviceEx(sessionId, "192.0.2.11", "admin", "Adm1n-pass"));

            manager.RemoveServerDevice("192.0.2.11");
            Assert.Null(manager.GetServerDevice("192.0.2.11"));
            Assert.Single(manager.GetServerDevices());
            // A removed device still exists as an object, but its calls now fail through the
            // HiStor layer.
            var released = Assert.Throws<ServerAgentException>(() => first.GetPowerStatus());
            Assert.Equal("The HiStor call GetSystemInfo failed: The device at 192.0.2.11 is released.", released.Message);

            Assert.Null(ServerFactory.GetInstanceWithGuid(Guid.NewGuid().ToString()));
            // An unknown GUID and a string that is not a GUID both give null rather than throwing.
            Assert.Null(ServerFactory.GetInstanceWithGuid("not-a-session"));
        }

        [Theory]
        [InlineData("192.0.2.12", "operator", "wrong", "Could not connect to the BMC at 192.0.2.12: The BMC at 192.0.2.12 refused the user name or password.")]
        [InlineData("192.0.2.99", "admin", "Adm1n-pass", "Could not connect to the BMC at 192.0.2.99: No BMC answers at 192.0.2.99.")]
        public void ConnectionsThatFailAddNothing(string address, string user, string password, string message)
        {
            var failed = Assert.Throws<ServerAgentException>(() => ServerFactory.CreateServerDeviceEx(sessionId, address, user, password));
            Assert.Equal((ulong)MessageID.ERR_CONNECT_SERVER_2, failed.Code);
            Assert.Equal(message, failed.Message);
            // The session is kept even when the connection fails, yet it holds no device for that
            // address.
            Assert.Null(ServerFactory.GetInstanceWithGuid(sessionId).GetServerDevice(address));
        }

        [Fact]
        public void SessionIdMustBeAGuid()
        {
            // An empty session id is refused with its own code, not the connection code.
            var failed = Assert.Throws<ServerAgentException>(() => ServerFactory.CreateServerDeviceEx("", "192.0.2.11", "admin", "Adm1n-pass"));
            Assert.Equal((ulong)MessageID.ERR_INVALID_SESSION_1, failed.Code);
        }

        [Fact]
        public void DeviceAnswersItsInventoryAndHealth()
        {
            ServerDevice device = ServerFactory.CreateServerDeviceEx(sessionId, "192.0.2.11", "admin", "Adm1n-pass");

            Assert.Equal("S2S_3A14", device.BiosVersion);
            Assert.Equal("QTF3A0123001", device.SerialNumber);
            Assert.Equal("192.0.2.11", device.Ipv4Address);
            Assert.Equal(1842, device.PowerOnHours);
            Assert.Equal("On", device.GetPowerStatus());
            // The third NIC has no MAC and shows as a single space, not as an empty string.
            Assert.Equal(new[] { "00 1A 2B 3C 5E 01", "00 1A 2B 3C 5E 02", " " }, device.NicMACs);

            // The third memory slot is listed though empty, with size 0MB and IsPresent false.
            Assert.Equal(new[] { "8192MB", "4096MB", "0MB" }, device.MemoryInfo.Select(m => m.Size));
            Assert.Equal(new[] { true, true, false }, device.MemoryInfo.Select(m => m.IsPresent));
            Assert.Equal(2, device.CPUList.Count);
            BladeInfo blade = device.BladeInfoList.Single();
            Assert.Equal("S210-X12RS", blade.BladeModelName);
            Assert.Equal(2, blade.CPUList.Count);
            Assert.Equal("1.04", device.ChassisInformation.ChassisFirmwareVersion);
            Assert.Equal(7, device.ChassisInformation.ChassisId);
            Assert.Single(device.ChassisInformation.Blades);

            Assert.Equal(new[] { "FRU_CHASSIS", "FRU_BASEBOARD", "FRU_PDB", "FRU_PRODUCT", "FRU_POWER_SUPPLY", "FRU_DIMM" }, device.FRUList.Select(f => f.FRUDeviceType));
            Assert.Equal("CHASSIS-KEY-0007", device.FRUList.Single(f => f.FRUDeviceType == "FRU_PDB").SerialNumber);

            Assert.Equal(new[] { "CPU0 Temp", "System Temp" }, device.TemperatureSensorList.Select(s => s.SensorTag));
            Assert.All(device.TemperatureSensorList, s => Assert.Equal("SENSOR_TYPE_TEMP", s.SensorType));
            SensorInfo volt = device.VoltageSensorList.Single();
            Assert.Equal(12.06, volt.SensorValue);
            Assert.Equal(13.2, volt.SensorHigherCriticalValue);
            Assert.Equal("SENSOR_TYPE_VOLTAGE", volt.SensorType);
            Assert.Equal(5400.0, device.FanSensorList.Single().SensorValue);

            Assert.Equal(new[] { 1, 2 }, device.EventLogList.Select(e => e.EventCode));
            Assert.Equal("PSU1 lost AC input", device.EventLogList[1].EventMessage);

            Assert.Equal("S210-X12RS", device.GetSingleSNMPNode(Model).SNMPVal);
            // An object id the BMC does not have gives null.
            Assert.Null(device.GetSingleSNMPNode(".1.3.6.1.2.1.1.5.0"));
        }

        [Fact]
        public void CommandsChangeTheBmcState()
        {
            ServerDevice device = ServerFactory.CreateServerDeviceEx(sessionId, "192.0.2.12", "operator", "0perat0r");
            Assert.Equal("Off", device.GetPowerStatus());

            device.PowerOn();
            // Power and LID changes are checked both in the stored file and through the device's
            // own reading.
            Assert.True((bool)BmcFile("192.0.2.12")["system"]["powerOn"]);
            Assert.Equal("On", device.GetPowerStatus());
            device.PowerOff();
            Assert.False((bool)BmcFile("192.0.2.12")["system"]["powerOn"]);
            // A power cycle ends with the system on and records IPMI_COMMAND as the source of the
            // power event.
            device.PowerRecycle();
            Assert.Equal("On", device.GetPowerStatus());
            Assert.Equal("IPMI_COMMAND", (string)BmcFile("192.0.2.12")["system"]["lastPowerEvent"]);

            device.LIDOff();
            Assert.False((bool)BmcFile("192.0.2.12")["system"]["lidOn"]);
            Assert.False(device.IsLidOn);
            device.LIDOn();
            Assert.True((bool)BmcFile("192.0.2.12")["system"]["lidOn"]);

            device.SetBootOption(5);
            Assert.Equal(5, (int)BmcFile("192.0.2.12")["system"]["bootOption"]);
            // Boot options must lie from 0 to 7, so 9 is refused with the HiStor error text.
            var refused = Assert.Throws<ServerAgentException>(() => device.SetBootOption(9));
            Assert.Equal("The HiStor call SetBootOption failed: Boot option 9 is not one of 0 to 7.", refused.Message);

            // Deleting the BMC's file makes later commands on the existing device fail with the
            // HiStor call code.
            File.Delete(Path.Combine(basePath, "bmc", "192.0.2.12.json"));
            var gone = Assert.Throws<ServerAgentException>(() => device.PowerOn());
            Assert.Equal((ulong)MessageID.ERR_HISTOR_CALL_2, gone.Code);
        }

        [Fact]
        public void DiscoveryAnswersTheBmcsInTheRange()
        {
            ServerFactory.CreateServerDeviceEx(sessionId, "192.0.2.11", "admin", "Adm1n-pass");
            ServerManager manager = ServerFactory.GetInstanceWithGuid(sessionId);

            Assert.Equal(new[] { "192.0.2.11", "192.0.2.12" }, manager.DiscoverServers("192.0.2.1", "192.0.2.254"));
            Assert.Equal(new[] { "192.0.2.12" }, manager.DiscoverServers("192.0.2.12", "192.0.2.20"));
            Assert.Empty(manager.DiscoverServers("198.51.100.1", "198.51.100.9"));
            // An end that is not an address throws instead of giving an empty list.
            Assert.Throws<ServerAgentException>(() => manager.DiscoverServers("192.0.2.1", "not-an-address"));
        }
    }

    public static class Bmcs
    {
        /// <summary>
        /// A new base path whose bmc folder holds a copy of the sample BMC files.
        /// </summary>
        public static string NewBasePath()
        {
            // A GUID-named folder under the temp path, so parallel or repeated runs do not share
            // BMC state.
            string basePath = Path.Combine(Path.GetTempPath(), "draviria-bmc-" + Guid.NewGuid().ToString("N"));
            string folder = Directory.CreateDirectory(Path.Combine(basePath, "bmc")).FullName;
            // The samples come from the bmc folder beside the test assembly, and only its .json
            // files are copied.
            string samples = Path.Combine(Path.GetDirectoryName(new Uri(typeof(Bmcs).Assembly.CodeBase).LocalPath), "bmc");
            foreach (string file in Directory.GetFiles(samples, "*.json"))
            {
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            }
            return basePath;
        }
    }
}
