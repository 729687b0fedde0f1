using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Draviria.Common
{
	/// <summary>
	/// State of the log shared by Log and LogNative: the verbosity and its trace mask, the
	/// application's names, and the open log file.
	/// </summary>
	internal static unsafe class LogModule
	{
		// Trace bits of each kind of line; the masks in LogNative.SetLogVerbosity select them.
		internal const uint TRACE_ERROR = 0x1;
		internal const uint TRACE_WARN = 0x80;
		internal const uint TRACE_STAT = 0x1000;
		internal const uint TRACE_INFO = 0x10;
		internal const uint TRACE_PARAM = 0x2000;
		internal const uint TRACE_DEBUG = 0x100;
		internal const uint TRACE_ENTER_EXIT = 0x200;

		internal static uint verbosityLevel;
		internal static uint traceMask;
		internal static int appType;
		internal static string appGroup = string.Empty;
		internal static string appName = string.Empty;
		internal static string logFilePath;
		internal static bool appendToFile = true;
		internal static bool autoFlush = true;

		static readonly object writeLock = new object();
		static StreamWriter writer;
		static IntPtr appGroupText, appNameText, eventLogText;

		internal static void StartLogging()
		{
			lock (writeLock)
			{
				if (writer != null || string.IsNullOrEmpty(logFilePath))
				{
					return;
				}
				writer = new StreamWriter(logFilePath, appendToFile, new UTF8Encoding(false));
				writer.AutoFlush = autoFlush;
			}
		}

		internal static void StopLogging()
		{
			lock (writeLock)
			{
				if (writer != null)
				{
					// At exit the finalizers run in no fixed order; the file's stream closes itself.
					if (!Environment.HasShutdownStarted)
					{
						writer.Dispose();
					}
					writer = null;
				}
			}
		}

		internal static bool IsTraced(uint bit)
		{
			return (traceMask & bit) != 0;
		}

		internal static void WriteLine(string line)
		{
			lock (writeLock)
			{
				if (writer != null)
				{
					writer.WriteLine(line);
				}
			}
		}

		internal static char* GetAppGroupName()
		{
			return Native(ref appGroupText, appGroup);
		}

		internal static char* GetAppNameText()
		{
			return Native(ref appNameText, appName);
		}

		internal static char* GetEventLogName(int type)
		{
			return Native(ref eventLogText, ((AppType)type).ToString());
		}

		/// <summary>
		/// Frees the native copies of the names handed out above.
		/// </summary>
		internal static void FreeNames()
		{
			foreach (IntPtr p in new[] { appGroupText, appNameText, eventLogText })
			{
				if (p != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(p);
				}
			}
			appGroupText = appNameText = eventLogText = IntPtr.Zero;
		}

		static char* Native(ref IntPtr slot, string text)
		{
			if (slot != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(slot);
			}
			slot = Marshal.StringToHGlobalUni(text ?? string.Empty);
			return (char*)slot;
		}
	}
}
