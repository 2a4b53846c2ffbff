namespace QuateVia.connection
{
	/// <summary>
	/// Connection to the log server.
	/// </summary>
	public class LogServer : ZalnenorServerConnection
	{
		private static LogServer instance;

		/// <summary>
		/// True only while an instance exists and is busy.
		/// </summary>
		public static bool InstanceProcessing { get { return instance != null && instance.IsProcessing; } }

		/// <summary>
		/// Replaces the shared instance as GameServer.CreateNewInstance does; the logs go to the game server.
		/// </summary>
		public static void CreateNewInstance(LaunchConfig config)
		{
			if (instance != null)
				instance.ShutDownAndWaitToFinish();
			instance = new LogServer();
			instance.config = config;
			instance.serverSettings = config.GameServerSettings;
			SetupConnection(instance);
		}

		public override void ShutDown()
		{
			instance = null;
		}
	}
}
