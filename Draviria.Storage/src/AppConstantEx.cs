using System;
using System.Management.Automation;

namespace Draviria.Storage
{
	/// <summary>
	/// Fixed identifiers shared across the add-on; ApplicationID matches the value LoggerEx
	/// assigns.
	/// </summary>
	public class AppConstantEx
	{
		// The name of the application folder to be used in application path - 
		// C:\Program Files\Draviria\
		public const string Version = "01.0.0";
		public const string ApplicationFolderName = "HiIPSCO2012";
		public const string LogFileName = "hiscoip.log";
		public const string ApplicationID = "24";
		public const string SubKey = @"SOFTWARE\DRAVIRIA\Draviria Storage Adapter for Microsoft System Center Orchestrator\";
		public const int WinRMPort = 5985;
		/// <summary>
		/// Leading backslash lets this be appended straight onto a directory path.
		/// </summary>
		public const string ConvergedConfigFile = "\\Converged.Config.xml";

	}
}
