using System;
using System.Collections.Generic;
using System.IO;

namespace QuateVia.player
{
	/// <summary>
	/// A player's minilog files: those not yet sent to the server, and those downloaded from it.
	/// </summary>
	public class PlayerMiniLogs
	{
		private Player player;

		public PlayerMiniLogs(Player player)
		{
			this.player = player;
		}

		/// <summary>
		/// Adds the player's log files not yet sent to the server.
		/// </summary>
		public void GetUnsynchedMiniLogFiles(HashSet<FileInfo> files)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Registers log files downloaded from the server.
		/// </summary>
		public void NewLogsLoaded(List<FileInfo> files)
		{
			throw new NotImplementedException();
		}
	}
}
