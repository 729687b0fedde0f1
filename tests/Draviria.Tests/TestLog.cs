using System;
using System.IO;
using Draviria.Storage;
using Draviria.Storage.Logging;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Draviria.Tests
{
    /// <summary>
    /// Logging is configured once a process, as the service does it: every test logs to this file.
    /// </summary>
    public static class TestLog
    {
        public static readonly string Directory = Path.Combine(Path.GetTempPath(), "draviria-tests-" + Guid.NewGuid().ToString("N"));
        public const string FileName = "tests.log";

        static TestLog()
        {
            AppConfiguratorEx.Configure(Directory, FileName, "Verbose", "Draviria.Tests");
            LoggerProxy.SetLogger(LoggerEx.Instance);
        }

        public static string Path_ { get { return Path.Combine(Directory, FileName); } }

        /// <summary>
        /// The log's text so far; the file stays open for writing, so it is read shared.
        /// </summary>
        public static string Text()
        {
            using (var stream = new FileStream(Path_, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
