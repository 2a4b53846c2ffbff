using System;
using Quatevia;

namespace QuateVia.game
{
	/// <summary>
	/// Settings for online use of the application.
	/// </summary>
	public class OnlineSettings
	{
		/// <summary>
		/// When set, player can use the application without loading progress from teacher's
		/// progress file. Progress is then saved to a player specific file.
		/// </summary>
		bool _allowLocalMode = true;
		/// <summary>
		/// Reads as true whenever forceLocalModeOnly is set, even if the stored flag was cleared.
		/// Local-only mode therefore always implies local mode is allowed.
		/// </summary>
		public bool AllowLocalMode
		{
			// The stored value is only consulted when local-only mode is off.
			get { return _allowLocalMode || forceLocalModeOnly; }
			internal set { _allowLocalMode = value; }
		}

		/// <summary>
		/// When set, player can not use the application online. This setting
		/// is strictly local mode disregarding any teacher progress data.
		/// 
		/// Some game settings are derived from this e.g. Singleton instances
		/// such as SaveDataHandler will not be created when local only mode
		/// is used.
		/// </summary>
		public bool forceLocalModeOnly { get; set; }
		
		/// <summary>
		/// If set progress is loaded from the teacher player file when the application starts
		/// and saved to teacher file as well as player file when the game ends.
		/// 
		/// Even when this is true the game behaves as in local only mode when local only mode setting
		/// is set to true.
		/// </summary>
		bool _syncAutomatically = true;
		/// <summary>
		/// Local-only mode overrides this. The getter returns false whenever forceLocalModeOnly is
		/// set, whatever was stored.
		/// </summary>
		public bool SyncAutomatically
		{
			get{ return !forceLocalModeOnly && _syncAutomatically; }
			internal set { _syncAutomatically = value; }
		}

		/// <summary>
		/// When set, application cannot be used without license code.
		/// </summary>
		public bool RequireLicenseCode { get; internal set; }

		/// <summary>
		/// When set, a player can use the application even if he/she is
		/// not registered to application's online server.
		/// </summary>
		public bool allowIngameRegistration;

		/// <summary>
		/// When set use PC software auto-updating system
		/// </summary>
		public bool usePCAutoUpdater { get; internal set; }

		/// <summary>
		/// Stays null unless an edition assigns it.
		/// </summary>
		public string updateInfoURL { get; internal set; }

		/// <summary>
		/// When set the online server related text is shown at the third intro screen.
		/// </summary>
		public bool showServerIntroMessage;

		/// <summary>
		/// When set the application communicates with the data server api defined
		/// it's launch config. When false the application still attempts to load
		/// progress file from webserver based on Teacher Code.
		/// </summary>
		public bool useServers{ get { return !forceLocalModeOnly && LaunchConfig.Instance.AuthServerSettings != null && LaunchConfig.Instance.AuthServerSettings.ServerName != null; } }
	}
}
