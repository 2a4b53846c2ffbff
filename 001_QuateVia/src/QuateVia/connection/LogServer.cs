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

		public override void ShutDown()
		{
			instance = null;
		}
	}
}
