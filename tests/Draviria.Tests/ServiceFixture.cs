/*
 * Starts the web service under mono as a child process for tests that call it over HTTP, and stops
 * it on Dispose. The constructor picks a free loopback port, writes the service's config beside
 * the test assembly, starts the process and waits for its first output line. Call then sends
 * requests and wraps the status, fault header and body in a Reply.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace Draviria.Tests
{
    /// <summary>
    /// The real service, started as its users start it (mono on the program) with its own config:
    /// a free port on 127.0.0.1, a log folder and a copy of the sample BMCs.
    /// </summary>
    public sealed class ServiceFixture : IDisposable
    {
        private readonly Process process;
        public readonly string BaseUrl;
        /// <summary>
        /// Field initializers run before the constructor body, so the BMC copy exists by the time
        /// the config is written.
        /// </summary>
        public readonly string BasePath = Bmcs.NewBasePath();
        public readonly string LogFile;

        public ServiceFixture()
        {
            BaseUrl = "http://127.0.0.1:" + FreePort() + "/";
            LogFile = Path.Combine(BasePath, "logs", "service.log");

            string folder = Path.GetDirectoryName(new Uri(typeof(ServiceFixture).Assembly.CodeBase).LocalPath);
            // The config file is overwritten each time a fixture starts, so the service reads this
            // fixture's port, log folder and BMC copy.
            File.WriteAllText(Path.Combine(folder, "Draviria.Server.WebService.exe.config"),
                "<?xml version=\"1.0\"?><configuration><appSettings>" +
                "<add key=\"BaseAddress\" value=\"" + BaseUrl + "\"/>" +
                "<add key=\"LogDirectory\" value=\"" + Path.Combine(BasePath, "logs") + "\"/>" +
                "<add key=\"LogFile\" value=\"service.log\"/><add key=\"LogLevel\" value=\"Normal\"/>" +
                "<add key=\"BmcFolder\" value=\"" + Path.Combine(BasePath, "bmc") + "\"/>" +
                "</appSettings></configuration>");

            process = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(folder, "Draviria.Server.WebService.exe") + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            // Blocks until the service prints its first line. End of output, or a line not
            // starting with Serving, means the start failed, and stderr is added to the message.
            string line = process.StandardOutput.ReadLine();
            if (line == null || !line.StartsWith("Serving"))
            {
                throw new InvalidOperationException("The service did not start: " + line + process.StandardError.ReadToEnd());
            }
        }

        /// <summary>
        /// A port of this machine where nothing listens.
        /// </summary>
        public static int FreePort()
        {
            // Port 0 lets the system choose an unused port, and the listener is stopped right away
            // so the service can bind the same number.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public string Url(string path)
        {
            return BaseUrl + path;
        }

        /// <summary>
        /// Calls the service: a GET without a body, else a POST of the body as JSON.
        /// </summary>
        public Reply Call(string path, object body = null)
        {
            var request = (HttpWebRequest)WebRequest.Create(Url(path));
            request.Timeout = 30000;
            if (body != null)
            {
                request.Method = "POST";
                request.ContentType = "application/json";
                byte[] bytes = Encoding.UTF8.GetBytes(JObject.FromObject(body).ToString());
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e) when (e.Response != null)
            {
                response = (HttpWebResponse)e.Response;
            }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                // The HIJSONFAULT header, when present, holds a JSON fault that Reply parses.
                return new Reply((int)response.StatusCode, response.Headers["HIJSONFAULT"], reader.ReadToEnd());
            }
        }

        public void Dispose()
        {
            if (!process.HasExited)
            {
                process.Kill();
            }
            // Waits at most ten seconds for the killed or already exited process.
            process.WaitForExit(10000);
        }
    }

    public sealed class Reply
    {
        public Reply(int status, string fault, string body)
        {
            Status = status;
            Fault = fault == null ? null : JObject.Parse(fault);
            Body = body;
        }

        public int Status { get; private set; }
        public JObject Fault { get; private set; }
        public string Body { get; private set; }

        public JToken Json
        {
            // The body is parsed anew on each read, and a body that is not JSON throws here.
            get { return JToken.Parse(Body); }
        }
    }
}
