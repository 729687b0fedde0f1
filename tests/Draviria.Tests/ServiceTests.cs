/*
 * Exercises the server discovery and management service end to end. ServiceTests send JSON over
 * HTTP to the running service held by ServiceFixture and check the replies, the faults and the BMC
 * state files the service writes under the fixture's base path. InProcessTests call
 * ServerDiscoveryImpl and InputValidation directly, with no HTTP between. xUnit shares one
 * ServiceFixture across all ServiceTests, but each test gets its own session id. Servers a test
 * adds therefore stay in that test's session.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Draviria.Common;
using Draviria.Server.WebService.Contract;
using Draviria.Server.WebService.Impl;
using Draviria.ServerAPI;
using Draviria.Storage;
using Draviria.WebServices.Common;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Draviria.Tests
{
    /// <summary>
    /// The service's jobs, called over HTTP with JSON against the started service.
    /// </summary>
    public class ServiceTests : IClassFixture<ServiceFixture>
    {
        /// <summary>
        /// The two endpoint prefixes end in a slash because operation names are appended to them
        /// directly.
        /// </summary>
        const string Discovery = "ServerDiscovery.svc/ServerDiscovery/";
        const string Management = "ServerManagement.svc/ServerManagement/";
        readonly ServiceFixture service;
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets a fresh session id. This
        /// keeps one test's servers out of another test's GetAllServers list.
        /// </summary>
        readonly string session = Guid.NewGuid().ToString();

        public ServiceTests(ServiceFixture service)
        {
            this.service = service;
        }

        /// <summary>
        /// The anonymous object's property names become the JSON keys, so they must match the
        /// service's parameter names. The shorthand `password` produces the key "password".
        /// </summary>
        Reply AddServer(string address, string user, string password, string client = "console")
        {
            return service.Call(Discovery + "AddServer", new { sessionId = session, ipAddress = address, userName = user, password, clientId = client });
        }

        /// <summary>
        /// GET operations take the session and address as query parameters, not as a JSON body.
        /// </summary>
        Reply Get(string operation, string address)
        {
            return service.Call(Discovery + operation + "?sessionId=" + session + "&ipAddress=" + address);
        }

        Reply Manage(string operation, object body)
        {
            return service.Call(Management + operation, body);
        }

        /// <summary>
        /// A fault arrives as HTTP 500 with a parsed Fault object, and its ErrorMessage must match
        /// exactly.
        /// </summary>
        static void AssertFault(Reply reply, string message)
        {
            Assert.Equal(500, reply.Status);
            Assert.NotNull(reply.Fault);
            Assert.Equal(message, (string)reply.Fault["ErrorMessage"]);
        }

        [Fact]
        public void SessionsAddListAndRemoveServers()
        {
            // The client id embeds the session, so GetSessionId looks up a client that only this
            // test registers.
            string client = "client-" + session;
            Reply added = AddServer("192.0.2.11", "admin", "Adm1n-pass", client);
            Assert.Equal(200, added.Status);
            JToken info = added.Json;
            Assert.Equal(session, (string)info["SessionId"]);
            Assert.Equal("S210-X12RS", (string)info["Model"]);
            Assert.Equal(12288, (int)info["MemoryInfo"]);
            Assert.Equal("QTF3A0123001", (string)info["SerialNumber"]);
            Assert.Equal("CHASSIS-KEY-0007", (string)info["ChassisUniqueKey"]);
            Assert.Equal(new[] { "00:1A:2B:3C:5E:01", "00:1A:2B:3C:5E:02" }, info["NicMACs"].Select(m => (string)m));
            // The second server is still added and listed below, even though its reply carries no
            // Model.
            Assert.Null((string)AddServer("192.0.2.12", "operator", "0perat0r", client).Json["Model"]);

            Assert.Equal(session, (string)service.Call(Discovery + "GetSessionId?clientId=" + client).Json);
            // An unknown client id answers an empty string rather than a fault.
            Assert.Equal("", (string)service.Call(Discovery + "GetSessionId?clientId=nobody").Json);
            Reply all = service.Call(Discovery + "GetAllServers?sessionId=" + session);
            // The addresses are sorted so the check does not depend on the order GetAllServers
            // returns.
            Assert.Equal(new[] { "192.0.2.11", "192.0.2.12" }, all.Json.Select(s => (string)s["BladeIP"]).OrderBy(a => a));

            Assert.Equal(200, service.Call(Discovery + "RemoveServer", new { sessionId = session, ipAddress = "192.0.2.11" }).Status);
            Assert.Equal(new[] { "192.0.2.12" }, service.Call(Discovery + "GetAllServers?sessionId=" + session).Json.Select(s => (string)s["BladeIP"]));

            // Adding a server under a new session with the same client id rebinds that client.
            // GetSessionId then returns the newer session.
            string newer = Guid.NewGuid().ToString();
            Assert.Equal(200, service.Call(Discovery + "AddServer", new { sessionId = newer, ipAddress = "192.0.2.11", userName = "admin", password = "Adm1n-pass", clientId = client }).Status);
            Assert.Equal(newer, (string)service.Call(Discovery + "GetSessionId?clientId=" + client).Json);
        }

        [Fact]
        public void DiscoveryInventoryHealthAndEventLog()
        {
            AddServer("192.0.2.11", "admin", "Adm1n-pass");
            // The key statrIpAddress is kept exactly as written because it is the name the service
            // binds. The scan returns only the addresses in the range that answer, which here is
            // one.
            Reply found = service.Call(Discovery + "DiscoverServers", new { sessionId = session, statrIpAddress = "192.0.2.12", endIpAddress = "192.0.2.254" });
            Assert.Equal(new[] { "192.0.2.12" }, found.Json.Select(a => (string)a));

            Assert.Equal("rack1-node1", (string)Get("GetServerInfo", "192.0.2.11").Json["SystemName"]);
            Assert.Equal(new[] { "DIMM_A1", "DIMM_A2", "DIMM_B1" }, Get("GetMemoryInfo", "192.0.2.11").Json.Select(m => (string)m["Label"]));
            Assert.Equal(new[] { "Xeon E5-2670", "Xeon E5-2670" }, Get("GetCPUInfo", "192.0.2.11").Json.Select(c => (string)c["Version"]));
            Assert.Equal("S210-X12RS", (string)Get("GetBladeInfo", "192.0.2.11").Json[0]["BladeModelName"]);

            JToken fru = Get("GetFRUInfo", "192.0.2.11").Json;
            Assert.Equal("CHASSIS-KEY-0007", (string)fru["PDBTable"][0]["SerialNumber"]);
            Assert.Equal("5", (string)fru["PowerSupplyTable"][0]["DeviceId"]);
            // The FRU type is compared as an integer because the JSON carries the enum's numeric
            // value.
            Assert.Equal((int)FRUType.DIMM, (int)fru["DIMMTable"].Single()["Type"]);

            JToken temperatures = Get("GetTemperatureSensorInfo", "192.0.2.11").Json;
            Assert.Equal(new[] { 46.0, 31.5 }, temperatures.Select(t => (double)t["Reading"]));
            Assert.Equal("SENSOR_TYPE_TEMP", (string)temperatures[0]["SensorType"]);
            Assert.Equal(90.0, (double)temperatures[0]["UpperCriticalThreshold"]);
            Assert.Equal(12.06, (double)Get("GetVoltageSensorInfo", "192.0.2.11").Json[0]["Reading"]);
            Assert.Equal(5400.0, (double)Get("GetFanInfo", "192.0.2.11").Json[0]["Speed"]);
            Assert.Equal(new[] { 1, 2 }, Get("GetEventLogInfo", "192.0.2.11").Json.Select(e => (int)e["EventId"]));
        }

        [Fact]
        public void ControlCommandsReachTheBmc()
        {
            AddServer("192.0.2.11", "admin", "Adm1n-pass");
            var target = new { sessionId = session, ipAddress = "192.0.2.11" };
            // The BMC's state file is read again on every call, so each check sees what the
            // preceding command wrote.
            Func<JObject> bmc = () => JObject.Parse(File.ReadAllText(Path.Combine(service.BasePath, "bmc", "192.0.2.11.json")));

            Reply off = Manage("SetServerPowerStatus", new { target.sessionId, target.ipAddress, isPowerOff = true });
            Assert.Equal("Power operation successfully completed", (string)off.Json["Message"]);
            Assert.False((bool)bmc()["system"]["powerOn"]);
            // A second power-off on a server that is already off is rejected with a fault instead
            // of succeeding again.
            AssertFault(Manage("SetServerPowerStatus", new { target.sessionId, target.ipAddress, isPowerOff = true }), "ERROR_SERVER_ALREADY_POWER_OFF");
            Assert.Equal(200, Manage("SetServerPowerStatus", new { target.sessionId, target.ipAddress, isPowerOff = false }).Status);
            Assert.True((bool)bmc()["system"]["powerOn"]);

            Assert.Equal("Power recycle successfully completed.", (string)Manage("SetServerPowerRecycle", target).Json["Message"]);
            Assert.Equal(200, Manage("SetServerLIDDisplay", new { target.sessionId, target.ipAddress, isLEDOff = false }).Status);
            Assert.True((bool)bmc()["system"]["lidOn"]);
            // After the firmware upgrade the LID flag reads false, even though the LED was
            // switched on just before.
            Assert.Equal(200, Manage("SetServerFirmwareUpgrade", new { target.sessionId, target.ipAddress, fullFileName = "/tmp/fw.bin" }).Status);
            Assert.False((bool)bmc()["system"]["lidOn"]);

            Assert.Equal("Set Boot option completed.", (string)Manage("SetServerBootOption", new { target.sessionId, target.ipAddress, bootOption = "BIOS_SETUP" }).Json["Message"]);
            // The named boot option is stored as a number in the BMC file. An unknown or
            // differently cased name such as "pxe" is rejected.
            Assert.Equal(5, (int)bmc()["system"]["bootOption"]);
            AssertFault(Manage("SetServerBootOption", new { target.sessionId, target.ipAddress, bootOption = "pxe" }), "ERROR_BOOTOPTION_INVALID");
        }

        [Fact]
        public void FailuresAnswerJsonFaultsAndServingGoesOn()
        {
            // Invalid input is reported before any server lookup, so these faults need no added
            // server.
            AssertFault(service.Call(Discovery + "GetMemoryInfo?sessionId=&ipAddress=192.0.2.11"), "The session id is empty or not valid.");
            AssertFault(Get("GetCPUInfo", "300.1.2.3"), "The IP address or host name is not valid.");
            // The connection fault wraps the BMC's own refusal text.
            AssertFault(AddServer("192.0.2.12", "operator", "wrong"), "Could not connect to the BMC at 192.0.2.12: The BMC at 192.0.2.12 refused the user name or password.");
            AssertFault(Manage("SetServerPowerRecycle", new { sessionId = "", ipAddress = "192.0.2.11" }), "The session id is empty or not valid.");

            AddServer("192.0.2.11", "admin", "Adm1n-pass");
            Reply unknown = Get("GetServerInfo", "192.0.2.12");
            AssertFault(unknown, "ERROR_SERVER_NOT_FOUND");
            // Besides the message, the fault carries a MessageID, and the same ErrorMessage also
            // appears in the reply body.
            Assert.Equal("E240A003", (string)unknown.Fault["MessageID"]);
            Assert.Equal((string)unknown.Fault["ErrorMessage"], (string)unknown.Json["ErrorMessage"]);

            // The faults above do not stop the service: it still answers, and they were logged at
            // ERROR level.
            Assert.Equal(200, Get("GetServerInfo", "192.0.2.11").Status);
            Assert.Contains("ERROR", File.ReadAllText(service.LogFile));
        }

        [Fact]
        public void HttpClientReadsRepliesAndTurnsFaultsIntoHiExceptions()
        {
            // This snapshot lets the check at the end look only at log text written during this
            // test.
            string before = TestLog.Text();
            string body = new JObject { ["sessionId"] = session, ["ipAddress"] = "192.0.2.11", ["userName"] = "admin", ["password"] = "Adm1n-pass", ["clientId"] = "http" }.ToString(Newtonsoft.Json.Formatting.None);
            ServerInfo added = Http.HttpPost<ServerInfo>(service.Url(Discovery + "AddServer"), body);
            Assert.Equal("rack1-node1", added.SystemName);
            Assert.Equal("rack1-node1", Http.SendHTTPRequest<ServerInfo>(body, service.Url(Discovery + "AddServer")).SystemName);
            // A reply that is not a number, and no reply at all, give the default value.
            Assert.Equal(0, Http.HttpPost<int>(service.Url(Discovery + "AddServer"), body));
            string unreachable = "http://127.0.0.1:" + ServiceFixture.FreePort() + "/";
            Assert.Equal(0, Http.HttpPost<int>(unreachable + "AddServer", body));
            // Unlike HttpPost, HttpGet lets the connection failure escape as a WebException.
            Assert.Throws<WebException>(() => Http.HttpGet<List<MemoryInfo>>(unreachable + "GetMemoryInfo"));
            // An error reply without the service's fault header is a failure too.
            Assert.Throws<HiException>(() => Http.SendHTTPRequest<RestResultInfo>(body, service.Url("nothing/here")));

            List<MemoryInfo> memory = Http.HttpGet<List<MemoryInfo>>(service.Url(Discovery + "GetMemoryInfo?sessionId=" + session + "&ipAddress=192.0.2.11"));
            Assert.Equal(3, memory.Count);
            // The body is sent as a raw JSON string, without building a JObject first.
            RestResultInfo led = Http.SendHTTPRequest<RestResultInfo>("{\"sessionId\":\"" + session + "\",\"ipAddress\":\"192.0.2.11\",\"isLEDOff\":true}", service.Url(Management + "SetServerLIDDisplay"));
            Assert.Equal("OK", led.Result);

            // Each of the three calls in a row must free its connection (two per host).
            Func<bool, string> ledBody = off => "{\"sessionId\":\"" + session + "\",\"ipAddress\":\"192.0.2.11\",\"isLEDOff\":" + (off ? "true" : "false") + "}";
            Func<bool> lidOn = () => (bool)JObject.Parse(File.ReadAllText(Path.Combine(service.BasePath, "bmc", "192.0.2.11.json")))["system"]["lidOn"];
            // The calls run on a task so that a call stuck on a connection shows up as a timeout
            // instead of hanging the test run. Each batch of three uses a different client method.
            // The final states trace as follows: the void HttpPost batch ends with isLEDOff false,
            // so the LID is on; the last batch ends with isLEDOff true, so the LID is off.
            var posts = Task.Run(() =>
            {
                foreach (bool off in new[] { false, true, false }) Http.HttpPost(service.Url(Management + "SetServerLIDDisplay"), ledBody(off));
                bool afterVoid = lidOn();
                foreach (bool off in new[] { true, false, true }) Http.HttpPost2<RestResultInfo>(service.Url(Management + "SetServerLIDDisplay"), ledBody(off));
                foreach (bool off in new[] { true, false, true }) Http.SendHTTPRequest<RestResultInfo>(ledBody(off), service.Url(Management + "SetServerLIDDisplay"), true);
                // HttpGet<int> against a reply that is an object throws SerializationException.
                // Repeating it three times checks that connections are freed on failure too.
                for (int i = 0; i < 3; i++) Assert.Throws<System.Runtime.Serialization.SerializationException>(() => Http.HttpGet<int>(service.Url(Discovery + "GetServerInfo?sessionId=" + session + "&ipAddress=192.0.2.11")));
                return afterVoid;
            });
            // If the task has not finished within thirty seconds, one of the calls in a row did
            // not return.
            Assert.True(posts.Wait(TimeSpan.FromSeconds(30)), "A call in a row did not return.");
            Assert.True(posts.Result);
            Assert.False(lidOn());

            // A fault from the service surfaces as a HiException whose message prefixes the
            // service's ErrorMessage.
            var fault = Assert.Throws<HiException>(() => Http.SendHTTPRequest<ServerInfo>("", service.Url(Discovery + "GetServerInfo?sessionId=&ipAddress=192.0.2.11"), false, true));
            Assert.Equal("The remote service reported an error: The session id is empty or not valid.", fault.Message);

            // Only the log lines written since the snapshot are checked: the password must appear
            // masked and never in clear.
            string log = TestLog.Text().Substring(before.Length);
            Assert.Contains("\"password\":\"********\"", log);
            Assert.DoesNotContain("Adm1n-pass", log);
        }
    }

    /// <summary>
    /// These tests build their own ServerFactory with a new BMC base path instead of using
    /// ServiceFixture.
    /// </summary>
    public class InProcessTests
    {
        [Fact]
        public void JsonStringVariantsSerializeTheReplies()
        {
            // Logging and the base path are set up before ServerDiscoveryImpl is created, and the
            // server is added before any query.
            ServerFactory.Initialize(LOGLEVEL.LOG_ALL, Bmcs.NewBasePath());
            var discovery = new ServerDiscoveryImpl();
            string session = Guid.NewGuid().ToString();
            discovery.AddServer(session, "192.0.2.11", "admin", "Adm1n-pass", "in-process");

            // The Json variants return serialized strings, so each one is parsed here before its
            // content is checked.
            Assert.Equal("rack1-node1", (string)JObject.Parse(discovery.GetServerJsonObject(session, "192.0.2.11"))["SystemName"]);
            Assert.Equal(3, JArray.Parse(discovery.GetMemoryJsonObject(session, "192.0.2.11")).Count);
            Assert.Equal(2, JArray.Parse(discovery.GetCPUJsonObject(session, "192.0.2.11")).Count);
            Assert.Equal("PSU1 lost AC input", (string)JArray.Parse(discovery.GetEventLogJsonObject(session, "192.0.2.11"))[1]["EventMessage"]);
        }

        [Fact]
        public void InputValidationRules()
        {
            // Host names are accepted as well as IPv4 addresses. An octet over 255, only three
            // octets, a label that starts with a hyphen, or an empty string is rejected.
            Assert.True(InputValidation.IsValidIPAddress("192.0.2.11"));
            Assert.True(InputValidation.IsValidIPAddress("bmc-1.example.test"));
            Assert.False(InputValidation.IsValidIPAddress("300.1.2.3"));
            Assert.False(InputValidation.IsValidIPAddress("192.0.2"));
            Assert.False(InputValidation.IsValidIPAddress("-bad-.host"));
            Assert.False(InputValidation.IsValidIPAddress(""));

            // A user id may contain a backslash, a dot and an at sign, but not a space, and it may
            // not be empty.
            Assert.True(InputValidation.IsValidUserID(@"DOMAIN\admin.user@site"));
            Assert.False(InputValidation.IsValidUserID("two words"));
            Assert.False(InputValidation.IsValidUserID(""));
            // A password may contain spaces and symbols. A line break is rejected, and so is a
            // length of 129 characters.
            Assert.True(InputValidation.IsValidPassword("p@ss word!"));
            Assert.False(InputValidation.IsValidPassword("line\nbreak"));
            Assert.False(InputValidation.IsValidPassword(new string('x', 129)));
            Assert.True(InputValidation.IsValidGUID(Guid.NewGuid().ToString()));
            Assert.False(InputValidation.IsValidGUID("not-a-guid"));
        }
    }
}
