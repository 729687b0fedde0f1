/*
 * Checks library helpers against the shared test setup. It covers message texts and codes taken
 * from the resources, round trips of encrypted secrets, a self-signed certificate that ends up in
 * the LocalMachine My store and in a file, an event log entry, per-exe config reading, and web
 * service faults. Several tests touch machine-wide state: the certificate store, an event log
 * folder chosen by environment variable, and files beside the test assembly, so their results
 * depend on the host. TestLog.Directory is the common place for files the tests make.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Web;
using Draviria.Server.WebService.Contract;
using Draviria.Storage;
using Draviria.Storage.Messages;
using Draviria.Storage.SslCertificate;
using Draviria.WebServices.Common;
using Xunit;

namespace Draviria.Tests
{
    public class LibraryTests
    {
        /// <summary>
        /// An enum value with no resource text, used to reach the not-found paths of the message
        /// lookup and of ConstructErrorMessage.
        /// </summary>
        enum UnknownMessage { NO_TEXT_ANYWHERE = 7 }

        [Fact]
        public void MessagesComeFromTheResourcesAndMissingOnesRaiseNotFound()
        {
            Assert.Equal("The JSON object is not valid.", HiResourceManager.GetString(MessageID.ERR_INVALID_JSON_OBJECT));

            // The extra argument "down" fills the message's placeholder, as the asserted text
            // shows.
            HiException made = HiExceptionHelper.MakeException(MessageID.ERR_REMOTE_SERVICE_2, "down");
            Assert.Equal(6150UL, made.Code);
            Assert.Equal("The remote service reported an error: down", made.Message);

            var thrown = Assert.Throws<HiException>(() => ExceptionHelper<HiException, ILogger>.ThrowNewException(LoggerProxy.Instance, MessageID.ERR_CastToJSON));
            Assert.Equal((ulong)MessageID.ERR_CastToJSON, thrown.Code);
            Assert.Equal("The JSON text is not a web service fault.", thrown.Message);

            // The lookup throws rather than returning null, and its message names the enum member
            // and the assembly that was searched, here the tests' own.
            var missing = Assert.Throws<HiException>(() => HiResourceManager.GetString(UnknownMessage.NO_TEXT_ANYWHERE));
            Assert.Equal((ulong)MessageID.ERR_MESSAGE_NOT_FOUND_2, missing.Code);
            Assert.StartsWith("No text for message NO_TEXT_ANYWHERE in the resources of assembly Draviria.Tests", missing.Message);
        }

        [Fact]
        public void SecretsRoundTrip()
        {
            string sealedText = Security.EncryptData("s3cret pass");
            Assert.NotEqual("s3cret pass", sealedText);
            Assert.Equal("s3cret pass", Security.DecryptData(sealedText));

            Assert.Equal("abc", Security.ConvertSecureStringToString(Security.ConvertStringToSecureString("abc")));
            // An empty string gives null, not an empty SecureString.
            Assert.Null(Security.ConvertStringToSecureString(""));

            string cipher = HiWebServiceUtil.EncryptPassword("Passw0rd!");
            // Two encryptions of the same password differ, so the cipher text carries something
            // random, yet each one still decrypts back.
            Assert.NotEqual(cipher, HiWebServiceUtil.EncryptPassword("Passw0rd!"));
            Assert.Equal("Passw0rd!", HiWebServiceUtil.DecryptPassword(cipher));
            // The refusal's text is not a message of the resources: it gets the generic message.
            var refused = Assert.Throws<ArgumentNullException>(() => HiWebServiceUtil.EncryptPassword(""));
            Assert.Equal("An error occurred in the server management service.", refused.ParamName);
        }

        [Fact]
        public void SelfSignedCertificateLandsInTheStoreAndTheFile()
        {
            string file = Path.Combine(TestLog.Directory, "named.cer");
            SelfSignedSslCertificate named = SelfSignedSslCertificate.Create("bmc-console.test", file);
            Assert.Equal("CN=bmc-console.test", named.Subject);
            Assert.Equal("named.cer", named.Name);
            Assert.Equal(new FileInfo(file).Length, named.Length);
            // The file is loaded back as a certificate, so the written bytes must form a loadable
            // certificate whose thumbprint agrees with the one reported.
            Assert.Equal(named.ThumbPrint, new X509Certificate2(file).Thumbprint);

            var store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadOnly);
            try
            {
                Assert.Contains(store.Certificates.Cast<X509Certificate2>(), c => c.Thumbprint == named.ThumbPrint);
            }
            finally
            {
                store.Close();
            }

            string hostFile = Path.Combine(TestLog.Directory, "host.cer");
            // Without a DNS name the subject comes from the machine's host name.
            SelfSignedSslCertificate host = SelfSignedSslCertificate.Create(hostFile);
            Assert.Equal("CN=" + System.Net.Dns.GetHostName(), host.Subject);
            Assert.True(File.Exists(hostFile));
        }

        [Fact]
        public void EventLogEntryIsWritten()
        {
            // Mono keeps a local event log in files under this folder.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(TestLog.Directory, "eventlog"));
            // A random suffix makes each run's event source new, so the entry found below can only
            // come from this run.
            string source = "DraviriaTests" + Guid.NewGuid().ToString("N").Substring(0, 8);
            new HiEventLog("Application", source).WriteEntry("entry from the tests", EventLogEntryType.Warning, 4711);

            var log = new EventLog("Application");
            Assert.Contains(log.Entries.Cast<EventLogEntry>(), e => e.Source == source && e.Message == "entry from the tests" && e.InstanceId == 4711);
        }

        [Fact]
        public void RefreshAppConfigReadsTheExeSettings()
        {
            // The config is put beside the library's assembly, where RefreshAppConfig is expected
            // to find probe.exe.config.
            string dir = Path.GetDirectoryName(new Uri(typeof(Config).Assembly.CodeBase).LocalPath);
            File.WriteAllText(Path.Combine(dir, "probe.exe"), "");
            File.WriteAllText(Path.Combine(dir, "probe.exe.config"),
                "<?xml version=\"1.0\"?><configuration><appSettings><add key=\"LogLevel\" value=\"Minimal\"/></appSettings></configuration>");

            var section = Config.RefreshAppConfig("probe.exe");
            Assert.NotNull(section);
            Assert.Equal("Minimal", section.Settings["LogLevel"].Value);
        }

        [Fact]
        public void FaultJsonConvertsBackAndNullIsRefused()
        {
            // The JSON carries the four fields of a fault, and three of them are checked.
            WebServiceFaultException fault = WebServiceFaultExceptionHandler.ConvertToWebServiceFaultException(
                "{\"ErrorCode\":40963,\"ErrorMessage\":\"Server not found\",\"MessageID\":\"E240A003\",\"OriginalExceptionType\":\"System.Exception\"}");
            Assert.Equal(40963UL, fault.ErrorCode);
            Assert.Equal("Server not found", fault.ErrorMessage);
            Assert.Equal("E240A003", fault.MessageID);

            // The JSON literal null gives no object, and the conversion refuses it with the
            // ERR_CastToJSON code.
            var refused = Assert.Throws<HiException>(() => WebServiceFaultExceptionHandler.ConvertToWebServiceFaultException("null"));
            Assert.Equal((ulong)MessageID.ERR_CastToJSON, refused.Code);

            // With no resource text the generic message comes back instead of an exception.
            Assert.Equal("An error occurred in the server management service.", WebServiceFaultExceptionHandler.ConstructErrorMessage(UnknownMessage.NO_TEXT_ANYWHERE));

            // A client channel's scope gives the operation context that a service call has.
            var channels = new WebChannelFactory<IServerDiscovery>(new WebHttpBinding(), new Uri("http://localhost/"));
            using (new OperationContextScope((IContextChannel)channels.CreateChannel()))
            {
                var fromException = Assert.Throws<FaultException<WebServiceFaultException>>(() => WebServiceFaultExceptionHandler.HandleAndThrowFaultException(
                    WebOperationContext.Current, new InvalidOperationException("The BMC did not answer."), 6144, "E2401800"));
                Assert.Equal("The BMC did not answer.", fromException.Detail.ErrorMessage);
                // Besides throwing, the handler sets the outgoing status to 500 on the current web
                // operation context.
                Assert.Equal(System.Net.HttpStatusCode.InternalServerError, WebOperationContext.Current.OutgoingResponse.StatusCode);
            }
        }
    }
}
