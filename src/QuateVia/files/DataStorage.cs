using System.IO;

namespace QuateVia.files
{
	/// <summary>
	/// Locates the game's data files: per user under "users/ID" and per player under "players/ID"
	/// in the data folder the launch configuration names. Created by GameSettings.LoadSettings.
	/// </summary>
	public class DataStorage
	{
		private static DataStorage instance;

		private LaunchConfig config;

		public static DataStorage Instance { get { return instance; } }

		private DataStorage(LaunchConfig config)
		{
			this.config = config;
		}

		public static void CreateInstance(LaunchConfig config)
		{
			instance = new DataStorage(config);
		}

		/// <summary>
		/// The directory of the given name in the player's game data, made if missing.
		/// </summary>
		public DirectoryInfo GetPlayerGameDir(long playerID, string dirName)
		{
			DirectoryInfo dir = new DirectoryInfo(Path.Combine(config.DataFolder, "players", playerID.ToString(), dirName));
			dir.Create();
			return dir;
		}

		/// <summary>
		/// The file of the given name in the player's game data.
		/// </summary>
		public FileInfo GetPlayerGameFile(long playerID, string fileName)
		{
			return new FileInfo(Path.Combine(config.DataFolder, "players", playerID.ToString(), fileName));
		}

		/// <summary>
		/// The file of the given name in the user's game data.
		/// </summary>
		public FileInfo GetUserGameFile(long userID, string fileName)
		{
			return new FileInfo(Path.Combine(config.DataFolder, "users", userID.ToString(), fileName));
		}
	}
}
