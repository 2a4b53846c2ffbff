using System;

namespace QuateVia.connection
{
	/// <summary>
	/// Connection to the sign-in server. The game server reports each reply it gets here, which
	/// counts as a successful authentication.
	/// </summary>
	public class AuthServer : ZalnenorServerConnection
	{
		private static AuthServer instance;

		private DateTime lastAuthSuccessTime;

		public static AuthServer Instance { get { return instance; } }

		/// <summary>
		/// True only while an instance exists and is busy.
		/// </summary>
		public static bool InstanceProcessing { get { return instance != null && instance.IsProcessing; } }

		/// <summary>
		/// Updates the time of the latest successful authentication.
		/// </summary>
		public void AuthSuccess()
		{
			lastAuthSuccessTime = DateTime.UtcNow;
		}

		/// <summary>
		/// Replaces the shared instance as GameServer.CreateNewInstance does.
		/// </summary>
		public static void CreateNewInstance(LaunchConfig config)
		{
			if (instance != null)
				instance.ShutDownAndWaitToFinish();
			instance = new AuthServer();
			instance.config = config;
			instance.serverSettings = config.AuthServerSettings;
			SetupConnection(instance);
		}

		public override void ShutDown()
		{
			instance = null;
		}
	}
}
