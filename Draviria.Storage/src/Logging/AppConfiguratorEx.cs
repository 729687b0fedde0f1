/*
 * Sets up logging once per process. Configure turns a level name into a LogVerbosityLevel, packs
 * the settings into a dictionary, initializes a LoggerEx with it, and installs that logger as
 * Config.Instance. A check, a lock and a second check mean concurrent first calls configure only
 * once. Any later call returns at once, whatever its arguments. LoggerEx reads the dictionary back
 * and starts the shared Log with those values.
 */
using System;
using System.Collections.Generic;
using Draviria.Common;
using Draviria.Storage;

namespace Draviria.Storage.Logging
{
	public static class AppConfiguratorEx
	{
		private static object m_ConfigLock = new object( );
		private static bool m_bConfigured = false;
		private static string appDataDirectory = string.Empty;
		private static string scoDataDirectory = string.Empty;
		private static string logDirectory = string.Empty;
		private static string logFilePath = string.Empty;

		/// <summary>
		/// Public and writable, starting at the WinRM port constant. It is not read anywhere in
		/// this class.
		/// </summary>
		public static int winrmPort = AppConstantEx.WinRMPort;

		public static void Configure(string strLogDir, string strLogFile, string strLogLevel, string strModuleName)
		{
			// An unrecognized non-empty name such as "debug" leaves this value unchanged, and it
			// is stored in the settings as is.
			LogVerbosityLevel logLevel = (LogVerbosityLevel)(-2);
			if(m_bConfigured)
			{
				return;
			}
			lock(m_ConfigLock)
			{
				if(m_bConfigured)
				{
					return;
				}
				// Names are matched without regard to case, so "verbose" gives Verbose. Null or
				// empty gives Normal.
				if(string.IsNullOrEmpty(strLogLevel))
				{
					logLevel = LogVerbosityLevel.Normal;
				}
				else if(strLogLevel.ToUpper( ) == "MINIMAL")
				{
					logLevel = LogVerbosityLevel.Minimal;
				}
				else if(strLogLevel.ToUpper( ) == "NORMAL")
				{
					logLevel = LogVerbosityLevel.Normal;
				}
				else if(strLogLevel.ToUpper( ) == "VERBOSE")
				{
					logLevel = LogVerbosityLevel.Verbose;
				}
				

				// These key names must match the ones that LoggerEx.InitializeLog reads.
				Dictionary<string, object> settings = new Dictionary<string, object>( );
				settings.Add("logDirectory", strLogDir);
				settings.Add("logFilePath", strLogFile);
				settings.Add("debugLevel", logLevel);
				settings.Add("moduleName", strModuleName);


				LoggerEx logger = new LoggerEx( );
				logger.Initialize(settings);

				// The Config constructor also starts the logger, so the logger is usable once this
				// assignment returns.
				Config.Instance = new Config(logger);
				// Set inside the lock and only after Config.Instance is installed, so the unlocked
				// check above sees true only once the logger is ready.
				m_bConfigured = true;

				// These diagnostics run only on the configuring call. They record the level text
				// as given, not the value it was mapped to.
				logger.WriteDebug("ProcessExecutable: [{0}].", System.Diagnostics.Process.GetCurrentProcess( ).ProcessName);
				logger.WriteDebug("CurrentDirectory: [{0}].", System.IO.Directory.GetCurrentDirectory( ));
				logger.WriteDebug("logDirectory: [{0}].", strLogDir);
				logger.WriteDebug("logFilePath: [{0}].", strLogFile);
				logger.WriteDebug("debugLevel: [{0}].", strLogLevel);
				logger.WriteDebug("CurrentDirectory: [{0}].", System.IO.Directory.GetCurrentDirectory( ));

			}

		}



		/// <summary>
		/// The logger that Configure builds. It pulls its values from the settings dictionary
		/// rather than from constructor parameters.
		/// </summary>
		class LoggerEx: LoggerBase
		{
			const string sScoRegSubKey = @"SOFTWARE\DRAVIRIA\Draviria Storage Integration Pack for Microsoft Orchestrator 2012";
			const string sScoRegKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\DRAVIRIA\Draviria Storage Integration Pack for Microsoft Orchestrator 2012";
			/// <summary>
			/// Missing settings keys or logger init failures are rethrown, so Configure does not mark
			/// itself configured and a later call tries again.
			/// </summary>
			protected override void InitializeLog(System.Collections.Generic.IDictionary<string, object> settings)
			{
				ApplicationID = AppConstantEx.ApplicationID;

				try
				{
					// The indexer throws KeyNotFoundException for a missing key, and ToString
					// throws on a null value such as a null log directory.
					string logDir = settings["logDirectory"].ToString( );
					string logPath = settings["logFilePath"].ToString( );
					string moduleName = settings["moduleName"].ToString( );
					// Unboxing needs the stored object to be a LogVerbosityLevel, which Configure
					// provides.
					Draviria.Common.LogVerbosityLevel logLevel = (Draviria.Common.LogVerbosityLevel)settings["debugLevel"];
					Log.Init(AppType.ScoAdapter, ModuleLevel.HCPL, logLevel, true, false, sScoRegKey, moduleName, false, false, logDir,true,logPath,true,true);

					if(!System.IO.Directory.Exists(logDir))
					{
						// CreateDirectory also creates any missing parent folders.
						System.IO.Directory.CreateDirectory(logDir);
					}
				}
				catch(Exception)
				{
					// A bare throw keeps the original stack trace.
					throw;
				}
			}


		}


	}
}
