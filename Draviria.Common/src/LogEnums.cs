namespace Draviria.Common
{
	/// <summary>
	/// How much the log writes: Minimal keeps errors, warnings and statistics, Normal adds
	/// information and parameters, Verbose adds debug, enter and exit lines. Verbosed is the
	/// name LoggerBase uses for the verbose state.
	/// </summary>
	public enum LogVerbosityLevel : int
	{
		Minimal = 0,
		Normal = 1,
		Verbose = 2,
		Verbosed = Verbose
	}

	/// <summary>
	/// The kind of application that writes the log.
	/// </summary>
	public enum AppType : int
	{
		ScoAdapter = 0
	}

	/// <summary>
	/// The group of modules that the application belongs to.
	/// </summary>
	public enum ModuleLevel : int
	{
		HCPL = 0
	}
}
