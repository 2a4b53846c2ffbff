using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ProtoBuf;
using QuateVia.adaptation;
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
		/// Writes a finished level's log among those not yet sent, and records the level's play and
		/// the knowledge of its answers in the player's progress.
		/// </summary>
		public void SaveMiniLog(ProtoMiniLog log)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				Serializer.Serialize(stream, log);
				DirectoryInfo dir = DataStorage.Instance.GetPlayerGameDir(player.playerID, UNSYNCHED_DIR);
				FileOperations.WriteBinaryFileAuto(stream.ToArray(), new FileInfo(Path.Combine(dir.FullName, DateTime.UtcNow.Ticks + ".minilog")));
			}
			if (player.progress == null)
			{
				player.LoadLocalPlayerProgress();
			}
			player.playedLevels.AddLevelLog(log);
			PlayerKnowledge.AddLevelLog(player, log);
		}

		/// <summary>
		/// The player's log files, sent or not, newest first.
		/// </summary>
		private List<FileInfo> GetMiniLogFiles()
		{
			List<FileInfo> files = new List<FileInfo>(DataStorage.Instance.GetPlayerGameDir(player.playerID, UNSYNCHED_DIR).GetFiles("*.minilog"));
			files.AddRange(DataStorage.Instance.GetPlayerGameDir(player.playerID, SYNCHED_DIR).GetFiles("*.minilog"));
			files.Sort((a, b) => string.CompareOrdinal(b.Name.PadLeft(30), a.Name.PadLeft(30)));
			return files;
		}

		/// <summary>
		/// Reads all the player's logs, sent or not, the latest ended first.
		/// </summary>
		public List<ProtoMiniLog> ReadMiniLogs()
		{
			List<ProtoMiniLog> logs = new List<ProtoMiniLog>();
			foreach (FileInfo file in GetMiniLogFiles())
			{
				using (MemoryStream stream = new MemoryStream(FileOperations.ReadBinaryFileBytesAuto(file)))
				{
					logs.Add(Serializer.Deserialize<ProtoMiniLog>(stream));
				}
			}
			return logs.OrderByDescending(log => log.timestamp).ToList();
		}

		/// <summary>
		/// The name of the player's newest log file, or null when there is none.
		/// </summary>
		public string GetNewestMiniLogName()
		{
			List<FileInfo> files = GetMiniLogFiles();
			return files.Count > 0 ? files[0].Name : null;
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
