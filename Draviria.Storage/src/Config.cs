/*
 * Holds the process-wide logger in a settable singleton. Until a non-null Config is assigned to
 * Instance, the getter delegate points at NoInstanceSoThrow, so every read throws the
 * configuration-not-set-up error. Assigning an instance swaps the delegate to one that returns it.
 * RefreshAppConfig loads the appSettings section of a named executable's config file that sits
 * beside this assembly.
 */
using System;

namespace Draviria.Storage
{
	using System;
	using System.Configuration;
	using System.IO;
	using System.Reflection;

	public class Config
	{
		static Config m_Config = null;
		delegate Config GetInstance( );
		static GetInstance m_fnInstanceGetter = new GetInstance(NoInstanceSoThrow);

		ILogger m_Logger;
		public static Config Instance
		{
			get { return m_fnInstanceGetter( ); }
			// A null assignment is ignored, so once set, Instance can be replaced but never
			// cleared.
			set { if( null != value ) { m_Config = value; m_fnInstanceGetter = DoGetInstance; } }
		}

		public Config( ILogger logger )
		{
			if( null == logger )
			{
				throw new ArgumentNullException( "logger" );
			}
			// The logger must also implement IInitialize, because the cast on the next line throws
			// InvalidCastException if it does not.
			m_Logger = logger;
			((IInitialize)m_Logger).Start( );
		}

		public ILogger Logger
		{
			get { return m_Logger; }
		}

		static Config DoGetInstance( )
		{
			return m_Config;
		}

		static Config NoInstanceSoThrow( )
		{
			throw HiExceptionHelper.MakeException( Messages.MessageID.ERR_CONFIGURATION_IS_NOT_SETUP);
		}




		public static AppSettingsSection RefreshAppConfig( string exeName )
		{
			AppSettingsSection section = null;

			try
			{
				// CodeBase is a file URI. Converting it to LocalPath and taking the directory
				// gives the folder that holds this assembly.
				string execPath = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly( ).GetName( ).CodeBase).LocalPath);
				string path = Path.Combine( execPath, exeName );
				Configuration config = ConfigurationManager.OpenExeConfiguration( path );
				section = config.GetSection( "appSettings" ) as AppSettingsSection;
			}
			catch( Exception )
			{
			}

			// Returns null if any step above threw, or if the section is not an
			// AppSettingsSection.
			return section;
		}


		
	}
}
