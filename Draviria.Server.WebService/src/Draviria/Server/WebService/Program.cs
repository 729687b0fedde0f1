/*
 * Runs the two web services as a console program. It reads its settings from its own config file,
 * configures logging and the HiStor folder from them, opens one web host per contract under the
 * base address, and blocks until Ctrl+C. When the wait ends, both hosts are disposed, the stop is
 * logged and 0 is returned. An unreadable config gives exit code 1 before anything starts.
 */
using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Threading;

using Draviria.HiStor.Server;
using Draviria.Server.WebService.Contract;
using Draviria.Server.WebService.Impl;
using Draviria.Storage;
using Draviria.Storage.Logging;

namespace Draviria.Server.WebService
{
    /// <summary>
    /// Hosts the two services, as IIS did: reads the settings of this program's config file,
    /// sets up logging, and serves ServerDiscovery.svc and ServerManagement.svc under the base
    /// address until it is stopped.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            AppSettingsSection settings = Config.RefreshAppConfig(Path.GetFileName(Assembly.GetEntryAssembly().Location));
            if (settings == null)
            {
                Console.Error.WriteLine("The config file of this program cannot be read.");
                return 1;
            }

            // Path.Combine keeps an absolute LogDirectory as it is, while a relative one, such as
            // the default logs, lands under the program folder.
            AppConfiguratorEx.Configure(Path.Combine(folder, Setting(settings, "LogDirectory", "logs")),
                Setting(settings, "LogFile", "hiserverws.log"), Setting(settings, "LogLevel", "Normal"), "HiServerWS");
            LoggerProxy.SetLogger(LoggerEx.Instance);

            string bmcFolder = Setting(settings, "BmcFolder", string.Empty);
            if (bmcFolder.Length > 0)
            {
                // Only a non-empty BmcFolder sets the variable, resolved against the program
                // folder; otherwise the variable's current value is left.
                Environment.SetEnvironmentVariable(HiStorServer.FolderVariable, Path.Combine(folder, bmcFolder));
            }

            var baseAddress = new Uri(Setting(settings, "BaseAddress", "http://127.0.0.1:8080/"));
            var stopped = new ManualResetEvent(false);
            // Cancelling the key press keeps the process alive, so Main wakes from WaitOne and the
            // using blocks close both hosts.
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stopped.Set(); };

            // If opening the second host throws, the using statement still disposes the first.
            using (WebServiceHost discovery = Open(typeof(ServerDiscoveryImpl), typeof(IServerDiscovery), new Uri(baseAddress, "ServerDiscovery.svc")))
            using (WebServiceHost management = Open(typeof(ServerManagementImpl), typeof(IServerManagement), new Uri(baseAddress, "ServerManagement.svc")))
            {
                Console.WriteLine("Serving {0} and {1}", discovery.BaseAddresses[0], management.BaseAddresses[0]);
                stopped.WaitOne();
            }
            LoggerEx.Instance.WriteDebug("Stopped.");
            return 0;
        }

        private static string Setting(AppSettingsSection settings, string key, string fallback)
        {
            KeyValueConfigurationElement setting = settings.Settings[key];
            // A missing key or a null value gives the fallback, but an empty value stays empty
            // rather than falling back; values are trimmed.
            return setting == null || setting.Value == null ? fallback : setting.Value.Trim();
        }

        private static WebServiceHost Open(Type service, Type contract, Uri address)
        {
            var host = new WebServiceHost(service, address);
            // The empty relative address puts the endpoint at the host's own address.
            host.AddServiceEndpoint(contract, new WebHttpBinding(), string.Empty).Behaviors.Add(new JsonWebHttpBehavior());
            host.Open();
            return host;
        }
    }
}
