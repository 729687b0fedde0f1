/*
 * Writes entries to a named Windows event log under a given source, and registers the source for
 * that log when constructing if it does not exist yet.
 */
namespace Draviria.Storage
{
	using System.Diagnostics;
	using System.Management.Automation;

	public class HiEventLog
	{
		string log = string.Empty;
		string source = string.Empty;

		HiEventLog( ) { }

		public HiEventLog( string log, string source )
		{
			this.log = log;
			this.source = source;

			if( !EventLog.SourceExists( this.source ) )
			{
				// Registering an event source needs administrative rights, so this can throw when
				// the process is not elevated.
				EventLog.CreateEventSource( this.source, this.log );
			}
		}

		public void WriteEntry( string message, EventLogEntryType type, int eventId )
		{
			EventLog.WriteEntry( source, message, type, eventId );
		}
	}
}
