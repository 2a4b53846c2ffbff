using System;

namespace QuateVia.player
{
	/// <summary>
	/// Loads and saves players, and holds the player who is playing.
	/// </summary>
	public static class PlayerHandler
	{
		/// <summary>
		/// The player who is playing, or null.
		/// </summary>
		public static Player CurrentPlayer { get; private set; }

		/// <summary>
		/// Loads the player from local storage, or returns null when it is not there.
		/// </summary>
		public static Player LoadPlayer(long playerID)
		{
			throw new NotImplementedException();
		}

		public static void SavePlayerToDisk(Player player)
		{
			throw new NotImplementedException();
		}
	}
}
