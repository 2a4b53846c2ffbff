using System;
using System.Collections.Generic;
using System.IO;
using ProtoBuf;
using QuateVia.files;
using QuateVia.Protobuf.Logging;

namespace QuateVia.player
{
	/// <summary>
	/// A player's minilog files: those not yet sent to the server, in the player's "minilogs"
	/// folder, and those sent or downloaded from it, in "minilogs_synched". A log is named after
	/// the time it was written, in ticks.
	/// </summary>
	public class PlayerMiniLogs
	{
		internal const string UNSYNCHED_DIR = "minilogs";
		internal const string SYNCHED_DIR = "minilogs_synched";

		private Player player;

		public PlayerMiniLogs(Player player)
		{
			this.player = player;
		}

		/// <summary>
		/// Writes a finished level's log among those not yet sent.
		/// </summary>
		public void SaveMiniLog(ProtoMiniLog log)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				Serializer.Serialize(stream, log);
				DirectoryInfo dir = DataStorage.Instance.GetPlayerGameDir(player.playerID, UNSYNCHED_DIR);
				FileOperations.WriteBinaryFileAuto(stream.ToArray(), new FileInfo(Path.Combine(dir.FullName, DateTime.UtcNow.Ticks + ".minilog")));
			}
		}

		/// <summary>
		/// Adds the player's log files not yet sent to the server.
		/// </summary>
		public void GetUnsynchedMiniLogFiles(HashSet<FileInfo> files)
		{
			foreach (FileInfo file in DataStorage.Instance.GetPlayerGameDir(player.playerID, UNSYNCHED_DIR).GetFiles())
			{
				files.Add(file);
			}
		}

		/// <summary>
		/// Registers log files downloaded from the server: the newest of them is the latest
		/// downloaded log.
		/// </summary>
		public void NewLogsLoaded(List<FileInfo> files)
		{
			foreach (FileInfo file in files)
			{
				long ticks;
				if (long.TryParse(Path.GetFileNameWithoutExtension(file.Name), out ticks) && ticks > player.LatestDownloadedMinilog.Ticks)
				{
					player.LatestDownloadedMinilog = new DateTime(ticks, DateTimeKind.Utc);
				}
			}
			PlayerHandler.SavePlayerToDisk(player);
		}
	}
}
