/*
 * Checks the configured logger. LoggerProxy calls must reach the shared test log with their
 * message id, class and method, and each verbosity level of Log must keep or drop info and debug
 * lines. The second test points Log at a file of its own and then restores the shared setup.
 */
using System;
using System.IO;
using Draviria.Common;
using Draviria.Storage;
using Draviria.Storage.Messages;
using Xunit;

namespace Draviria.Tests
{
    public class LoggingTests
    {
        [Fact]
        public void ConfiguredLoggerWritesIdsAndResourceTexts()
        {
            // The log is read before and after the writes, and only the added tail is searched, so
            // older lines cannot satisfy the checks.
            string text0 = TestLog.Text();
            string returned = LoggerProxy.Instance.WriteError(MessageID.ERR_REMOTE_SERVICE_2, "boom");
            LoggerProxy.Instance.WriteInfo(MessageID.ERR_INVALID_JSON_OBJECT);
            LoggerProxy.Instance.WriteParam("answer", 42);
            LoggerProxy.Instance.WriteDebug("debug value [{0}]", "seen");

            string text = TestLog.Text().Substring(text0.Length);
            Assert.Equal("The remote service reported an error: boom", returned);
            Assert.Contains("E2401806 Draviria.Tests LoggingTests.ConfiguredLoggerWritesIdsAndResourceTexts The remote service reported an error: boom", text);
            Assert.Contains("I2401804", text);
            Assert.Contains("The JSON object is not valid.", text);
            Assert.Contains("answer: [42].", text);
            Assert.Contains("debug value [seen]", text);
        }
    
        [Theory]
        [InlineData(LogVerbosityLevel.Minimal, false, false)]
        [InlineData(LogVerbosityLevel.Normal, true, false)]
        [InlineData(LogVerbosityLevel.Verbose, true, true)]
        public void VerbosityFiltersTheLines(LogVerbosityLevel level, bool infoKept, bool debugKept)
        {
            string file = level + ".log";
            try
            {
                // Each level writes to a file named after it, such as Normal.log, so the three
                // cases do not read each other's lines.
                Log.Init(AppType.ScoAdapter, ModuleLevel.HCPL, level, true, false, "", "Filter", false, false, TestLog.Directory, true, file, false, true);
                Log.StartLog();
                Log.ErrorCM("C", "M", "E-1", "an error {0}", 1);
                Log.InfoCM("C", "M", "I-1", "an info");
                Log.Debug3CM("C", "M", "a debug");
                Log.StopLog();
                string text = File.ReadAllText(Path.Combine(TestLog.Directory, file));
                Assert.Contains("an error 1", text);
                Assert.Equal(infoKept, text.Contains("an info"));
                Assert.Equal(debugKept, text.Contains("a debug"));
            }
            finally
            {
                // Restores the shared configuration with TestLog.FileName, even when an assertion
                // failed, so later tests keep logging where TestLog reads.
                Log.Init(AppType.ScoAdapter, ModuleLevel.HCPL, LogVerbosityLevel.Verbose, true, false, "", "Draviria.Tests", false, false, TestLog.Directory, true, TestLog.FileName, true, true);
                Log.StartLog();
            }
        }
    }
}
