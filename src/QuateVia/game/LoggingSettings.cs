using QuateVia;
using QuateVia.adaptation.dimension;

namespace QuateVia.game
{
	/// <summary>
	/// Different logging settings for an application.
	/// </summary>
	public class LoggingSettings
	{

		/// <summary>
		/// A flag indicating, if sending logs to a server should be used.
		/// </summary>
		public bool sendLogs { get; internal set; }

		/// <summary>
		/// A flag indicating, if after each level, a log sending attempt should be initiated (if sendLogs == true).
		/// Otherwise logs are sent when an application is closed.
		/// </summary>
		public bool sendLogsAfterEachLevel { get; internal set; }

		/// <summary>
		/// A flag indicating, if miniLogs should be used.
		/// </summary>
		public bool miniLogs = true;

		/// <summary>
		/// A flag indicating, if fullLogs should be used.
		/// </summary>
		public bool fullLogs = false;
	}
}
