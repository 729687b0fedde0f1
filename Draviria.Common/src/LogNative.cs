/*
 * Exposes the static LogModule's logging controls and app identity through a disposable instance.
 * Setting verbosity stores the level and a matching trace mask together, and Dispose releases
 * native state through ReleaseNative.
 */
using System;
namespace Draviria.Common
{
	internal partial class LogNative : IDisposable
	{
		public LogNative()
		{
		}

		public void StopLog()
		{
			LogModule.StopLogging();
		}

		public void SetLogVerbosity(LogVerbosityLevel verbosity)
		{
			LogModule.verbosityLevel = (uint)verbosity;
			// Verbose turns on every trace bit; any level other than Verbose, Normal or Minimal
			// gets a zero mask.
			if (verbosity == LogVerbosityLevel.Verbose)
			{
				LogModule.traceMask = uint.MaxValue;
			}
			else if (verbosity == LogVerbosityLevel.Normal)
			{
				LogModule.traceMask = 286290065u;
			}
			else
			{
				LogModule.traceMask = (uint)((verbosity == LogVerbosityLevel.Minimal) ? 286265473 : 0);
			}
		}

		public AppType GetAppType()
		{
			return (AppType)LogModule.appType;
		}

		public unsafe string GetAppGroup()
		{
			// The string constructor copies characters up to the first null from the returned
			// pointer.
			return new string(LogModule.GetAppGroupName());
		}

		public unsafe string GetAppName()
		{
			return new string(LogModule.GetAppNameText());
		}

		public unsafe string GetEventLogAppName()
		{
			return new string(LogModule.GetEventLogName(LogModule.appType));
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Only the public Dispose passes true, so only an explicit Dispose reaches
				// ReleaseNative.
				this.ReleaseNative();
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
