namespace Draviria.Common
{
	internal partial class LogNative
	{
		/// <summary>
		/// Closes the log file and frees the native name strings.
		/// </summary>
		private void ReleaseNative()
		{
			LogModule.StopLogging();
			LogModule.FreeNames();
		}
	}
}
