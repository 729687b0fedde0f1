// Stand-in for a BMC (not here): one JSON file per address holds its credentials, facts, records,
// SNMP values and its power, identify-LED and boot-option state. Commands write the state back.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using Draviria.HiStor.Interop.Message;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Draviria.HiStor.Server
{
    internal sealed unsafe class Bmc
    {
        static readonly Dictionary<RECORD_KIND, string> Sections = new Dictionary<RECORD_KIND, string>
        {
            { RECORD_KIND.SYSTEM, "system" }, { RECORD_KIND.NETWORK, "network" }, { RECORD_KIND.NIC, "nics" },
            { RECORD_KIND.MEMORY, "memory" }, { RECORD_KIND.CPU, "cpus" }, { RECORD_KIND.BLADE, "blades" },
            { RECORD_KIND.CHASSIS, "chassis" }, { RECORD_KIND.FRU, "fru" }, { RECORD_KIND.SENSOR, "sensors" },
            { RECORD_KIND.EVENT, "events" }
        };

        readonly string folder;
        readonly string address;
        readonly List<IntPtr> results = new List<IntPtr>();

        public Bmc(string folder, string address)
        {
            this.folder = folder;
            this.address = address;
        }

        public IHiStorErrorDetails* LastError { get; private set; }

        string FilePath
        {
            get { return Path.Combine(folder ?? string.Empty, address + ".json"); }
        }

        public int Connect(string user, string password)
        {
            IPAddress parsed;
            if (folder == null || !IPAddress.TryParse(address, out parsed) || !File.Exists(FilePath))
            {
                return Fail(HiStorServer.E_NO_ANSWER, "No BMC answers at " + address + ".");
            }
            JObject bmc = Load();
            if ((string)bmc["user"] != user || (string)bmc["password"] != password)
            {
                return Fail(HiStorServer.E_ACCESS_DENIED, "The BMC at " + address + " refused the user name or password.");
            }
            return HiStorServer.S_OK;
        }

        public int GetRecords(RECORD_KIND kind, HISTOR_RECORD** records, int* count)
        {
            FreeResults();
            JObject bmc;
            if (!TryLoad(out bmc))
            {
                return Fail(HiStorServer.E_NO_ANSWER, "No BMC answers at " + address + ".");
            }
            JToken section = bmc[Sections[kind]];
            List<JObject> items = section is JArray ? section.OfType<JObject>().ToList()
                : section is JObject ? new List<JObject> { (JObject)section } : new List<JObject>();

            var array = (HISTOR_RECORD*)Allocate(sizeof(HISTOR_RECORD) * Math.Max(1, items.Count));
            for (int i = 0; i < items.Count; i++)
            {
                List<JProperty> properties = items[i].Properties().ToList();
                array[i].fieldCount = properties.Count;
                array[i].fields = (HISTOR_FIELD*)Allocate(sizeof(HISTOR_FIELD) * Math.Max(1, properties.Count));
                for (int f = 0; f < properties.Count; f++)
                {
                    array[i].fields[f].name = Text(properties[f].Name);
                    array[i].fields[f].value = Text(Value(kind, properties[f]));
                }
            }
            *records = array;
            *count = items.Count;
            return HiStorServer.S_OK;
        }

        public int GetSnmpValue(string oid, hmbstring** value)
        {
            FreeResults();
            JObject bmc;
            if (!TryLoad(out bmc))
            {
                return Fail(HiStorServer.E_NO_ANSWER, "No BMC answers at " + address + ".");
            }
            JToken found = bmc["snmp"] == null || oid == null ? null : bmc["snmp"][oid];
            *value = found == null ? null : Text((string)found);
            return HiStorServer.S_OK;
        }

        /// <summary>
        /// The addresses from start to end, both included, that a BMC answers: those with a file.
        /// </summary>
        public int Discover(string start, string end, hmbstring*** addresses, int* count)
        {
            FreeResults();
            uint first, last;
            if (!TryNumber(start, out first) || !TryNumber(end, out last))
            {
                return Fail(HiStorServer.E_INVALID_ARGUMENT, "The range " + start + " to " + end + " is not a range of IPv4 addresses.");
            }
            List<string> found = Directory.GetFiles(folder, "*.json")
                .Select(Path.GetFileNameWithoutExtension)
                .Select(name => { uint n; return TryNumber(name, out n) && n >= first && n <= last ? new { name, n } : null; })
                .Where(x => x != null).OrderBy(x => x.n).Select(x => x.name).ToList();

            var array = (hmbstring**)Allocate(IntPtr.Size * Math.Max(1, found.Count));
            for (int i = 0; i < found.Count; i++)
            {
                array[i] = Text(found[i]);
            }
            *addresses = array;
            *count = found.Count;
            return HiStorServer.S_OK;
        }

        /// <summary>
        /// Changes one value of the system's state and writes the file back; a power change also
        /// records that a command caused it.
        /// </summary>
        public int SetState(string key, JToken value, bool power)
        {
            JObject bmc;
            if (!TryLoad(out bmc))
            {
                return Fail(HiStorServer.E_NO_ANSWER, "No BMC answers at " + address + ".");
            }
            JObject system = bmc["system"] as JObject;
            if (system == null)
            {
                bmc["system"] = system = new JObject();
            }
            system[key] = value;
            if (power)
            {
                system["lastPowerEvent"] = PowerEvent.IPMI_COMMAND.ToString();
            }
            File.WriteAllText(FilePath, bmc.ToString(Formatting.Indented));
            return HiStorServer.S_OK;
        }

        public int Fail(int code, string message)
        {
            FreeError();
            var error = (IHiStorErrorDetails*)Marshal.AllocHGlobal(sizeof(IHiStorErrorDetails));
            error->code = code;
            error->message = Utf8(message);
            LastError = error;
            return code;
        }

        public IHiStorErrorDetails* TakeLastError()
        {
            IHiStorErrorDetails* error = LastError;
            LastError = null;
            return error;
        }

        public void Free()
        {
            FreeResults();
            FreeError();
        }

        /// <summary>
        /// FRU and sensor types are answered as their codes, as a BMC does; other values as text.
        /// </summary>
        static string Value(RECORD_KIND kind, JProperty property)
        {
            string text = property.Value.Type == JTokenType.Boolean ? ((bool)property.Value ? "true" : "false")
                : property.Value.Type == JTokenType.Float ? ((double)property.Value).ToString("R", CultureInfo.InvariantCulture)
                : (string)property.Value;
            if (property.Name == "type" && (kind == RECORD_KIND.FRU || kind == RECORD_KIND.SENSOR))
            {
                Type codes = kind == RECORD_KIND.FRU ? typeof(FRU_DEVICE_TYPE) : typeof(SENSOR_TYPE);
                text = ((int)Enum.Parse(codes, text, true)).ToString(CultureInfo.InvariantCulture);
            }
            return text;
        }

        static bool TryNumber(string text, out uint number)
        {
            IPAddress parsed;
            number = 0;
            if (text == null || !IPAddress.TryParse(text, out parsed) || parsed.AddressFamily != AddressFamily.InterNetwork || text.Count(c => c == '.') != 3)
            {
                return false;
            }
            byte[] bytes = parsed.GetAddressBytes();
            number = (uint)(bytes[0] << 24 | bytes[1] << 16 | bytes[2] << 8 | bytes[3]);
            return true;
        }

        JObject Load()
        {
            return JObject.Parse(File.ReadAllText(FilePath));
        }

        bool TryLoad(out JObject bmc)
        {
            bmc = File.Exists(FilePath) ? Load() : null;
            return bmc != null;
        }

        byte* Allocate(int size)
        {
            IntPtr block = Marshal.AllocHGlobal(size);
            results.Add(block);
            return (byte*)block;
        }

        hmbstring* Text(string value)
        {
            if (value == null)
            {
                return null;
            }
            hmbstring* text = Utf8(value);
            results.Add((IntPtr)text);
            return text;
        }

        static hmbstring* Utf8(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            IntPtr block = Marshal.AllocHGlobal(bytes.Length + 1);
            Marshal.Copy(bytes, 0, block, bytes.Length);
            ((byte*)block)[bytes.Length] = 0;
            return (hmbstring*)block;
        }

        void FreeResults()
        {
            foreach (IntPtr block in results)
            {
                Marshal.FreeHGlobal(block);
            }
            results.Clear();
        }

        void FreeError()
        {
            HiStorServer.FreeError(LastError);
            LastError = null;
        }
    }
}
