/*
 * Writes one formatted line per log entry through LogModule, and keeps an entry only when its
 * trace bit passes LogModule.IsTraced under the verbosity set in Init. Init calls the native stop
 * first, then fills LogModule's shared static fields and builds the file path, so the next
 * StartLog sees the new settings. Every public level method funnels into Write with its own trace
 * bit and a fixed kind tag.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Draviria.Common
{
	/// <summary>
	/// The log: Init names the file and the verbosity, StartLog opens the file and StopLog closes
	/// it; each write is kept or dropped by the trace mask of the verbosity.
	/// </summary>
	public static class Log
	{
		static readonly LogNative native = new LogNative();
		static readonly int processId = Process.GetCurrentProcess().Id;

		public static void Init(AppType appType, ModuleLevel moduleLevel, LogVerbosityLevel verbosity,
			bool enableFileLog, bool enableEventLog, string registryKey, string appName,
			bool useRegistrySettings, bool appendProcessId, string logDirectory, bool createDirectory,
			string logFileName, bool appendToFile, bool autoFlush)
		{
			// The stop is called before any field changes, so a reconfiguration goes through the
			// same stop as StopLog.
			native.StopLog();
			LogModule.appType = (int)appType;
			LogModule.appGroup = moduleLevel.ToString();
			LogModule.appName = appName ?? string.Empty;
			LogModule.appendToFile = appendToFile;
			LogModule.autoFlush = autoFlush;
			native.SetLogVerbosity(verbosity);

			// The path is reset on every Init: without file logging, or with a null or empty file
			// name, it stays null.
			LogModule.logFilePath = null;
			if (enableFileLog && !string.IsNullOrEmpty(logFileName))
			{
				if (appendProcessId)
				{
					// The process id goes before the extension, so app.log in process 1234 becomes
					// app_1234.log.
					logFileName = Path.GetFileNameWithoutExtension(logFileName) + "_" + Process.GetCurrentProcess().Id + Path.GetExtension(logFileName);
				}
				// An empty directory means the current working directory, which need not be the
				// program's folder.
				string directory = string.IsNullOrEmpty(logDirectory) ? Directory.GetCurrentDirectory() : logDirectory;
				if (createDirectory)
				{
					Directory.CreateDirectory(directory);
				}
				LogModule.logFilePath = Path.Combine(directory, logFileName);
			}
		}

		public static void StartLog()
		{
			LogModule.StartLogging();
		}

		public static void StopLog()
		{
			native.StopLog();
		}

		public static void ErrorCM(string className, string methodName, string messageId, string message, params object[] args)
		{
			Write(LogModule.TRACE_ERROR, "ERROR", className, methodName, messageId, message, args);
		}

		/// <summary>
		/// messageId is turned into text with the current culture. Because args is null, braces in
		/// message are written as they stand, as they are for ParamCM, EnterCM and ExitCM.
		/// </summary>
		public static void ErrorCM(string className, string methodName, int messageId, string message)
		{
			Write(LogModule.TRACE_ERROR, "ERROR", className, methodName, messageId.ToString(), message, null);
		}

		public static void WarnCM(string className, string methodName, string messageId, string message, params object[] args)
		{
			Write(LogModule.TRACE_WARN, "WARN", className, methodName, messageId, message, args);
		}

		public static void InfoCM(string className, string methodName, string messageId, string message, params object[] args)
		{
			Write(LogModule.TRACE_INFO, "INFO", className, methodName, messageId, message, args);
		}

		public static void StatCM(string className, string methodName, string messageId, string message, params object[] args)
		{
			Write(LogModule.TRACE_STAT, "STAT", className, methodName, messageId, message, args);
		}

		public static void ParamCM(string className, string methodName, string messageId, string message)
		{
			Write(LogModule.TRACE_PARAM, "PARAM", className, methodName, messageId, message, null);
		}

		public static void Debug3CM(string className, string methodName, string message, params object[] args)
		{
			Write(LogModule.TRACE_DEBUG, "DEBUG", className, methodName, "--------", message, args);
		}

		public static void EnterCM(string className, string methodName)
		{
			Write(LogModule.TRACE_ENTER_EXIT, "ENTER", className, methodName, "--------", string.Empty, null);
		}

		public static void ExitCM(string className, string methodName)
		{
			Write(LogModule.TRACE_ENTER_EXIT, "EXIT", className, methodName, "--------", string.Empty, null);
		}

		static void Write(uint traceBit, string kind, string className, string methodName, string messageId, string message, object[] args)
		{
			// The trace check comes before any formatting, so a dropped entry costs no string
			// work.
			if (!LogModule.IsTraced(traceBit))
			{
				return;
			}
			// A null message is written as empty text.
			string text = message ?? string.Empty;
			if (args != null && args.Length > 0)
			{
				try
				{
					// Formatting happens only when there are arguments: "{0} of {1}" with 3 and 5
					// gives "3 of 5".
					text = string.Format(text, args);
				}
				catch (FormatException)
				{
					// Text that is no format string, such as a JSON body, is written as it stands.
				}
			}
			// One line per entry: line breaks inside the text are flattened.
			text = text.Replace("\r", " ").Replace("\n", " ");
			// The line holds local time with milliseconds, then process and managed thread id,
			// then the kind left-aligned in five columns (so INFO, WARN, STAT and EXIT get a
			// trailing space). After that come the message id (eight dashes for debug, enter and
			// exit), the app name, class.method and the text.
			LogModule.WriteLine(string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}:{2}] {3,-5} {4} {5} {6}.{7} {8}",
				DateTime.Now, processId, Thread.CurrentThread.ManagedThreadId, kind, messageId,
				LogModule.appName, className, methodName, text));
		}
	}
}
