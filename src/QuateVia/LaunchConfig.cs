using UnityEngine;

namespace QuateVia
{
	/// <summary>
	/// The language of the game's texts; also sent to the server as the language of e-mails.
	/// </summary>
	public enum Locale
	{
		fi,
		en
	}

	/// <summary>
	/// Where one server is reached.
	/// </summary>
	public class ServerSettings
	{
		public string ServerName { get; set; }
		public string ServerURL { get; set; }

		public ServerSettings(string serverName, string serverURL)
		{
			ServerName = serverName;
			ServerURL = serverURL;
		}
	}

	/// <summary>
	/// What the game is started with: the edition, the servers, the locale and the data folder.
	/// Without server settings the game runs without servers.
	/// </summary>
	public class LaunchConfig
	{
		public static LaunchConfig Instance { get; set; }

		public GameID gameID { get; private set; }

		public ServerSettings GameServerSettings { get; set; }

		public ServerSettings AuthServerSettings { get; set; }

		public Locale Locale { get; set; }

		/// <summary>
		/// The folder under which the game keeps its data; DataStorage is built from it. It starts
		/// as the application's persistent data folder.
		/// </summary>
		public string DataFolder { get; set; }

		/// <summary>
		/// The account the game signs in with; empty for none.
		/// </summary>
		public string Account { get; set; }

		/// <summary>
		/// The password the account signs in with.
		/// </summary>
		public string Password { get; set; }

		public LaunchConfig(GameID gameID)
		{
			this.gameID = gameID;
			DataFolder = Application.persistentDataPath;
		}
	}
}
