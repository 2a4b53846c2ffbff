using System;
using System.Collections.Generic;
using System.IO;
using QuateVia.avatar;
using QuateVia.files;
using UnityEngine;

namespace QuateVia.player
{
	/// <summary>
	/// Loads and saves players, and holds the player who is playing. A loaded player is kept, so
	/// every caller works on the same object, until the data storage changes.
	/// </summary>
	public static class PlayerHandler
	{
		private const string PLAYER_FILE = "player";
		private const string AVATAR_FILE = "avatar";

		private static readonly Dictionary<long, Player> loadedPlayers = new Dictionary<long, Player>();
		private static DataStorage loadedFrom;

		private static Player currentPlayer;
		private static float chosenAt;

		/// <summary>
		/// The player who is playing, or null; the player selector chooses the player. The real
		/// time until another player is chosen, or none, is added to the player's play time.
		/// </summary>
		public static Player CurrentPlayer
		{
			get { return currentPlayer; }
			internal set
			{
				// A player of an earlier data storage (an earlier start of the game) is not saved.
				if (currentPlayer != null && loadedFrom == DataStorage.Instance)
				{
					if (currentPlayer.progressOverview == null)
					{
						currentPlayer.LoadLocalProgressOverview(false);
					}
					currentPlayer.progressOverview.totalPlayTime += (long)((Time.realtimeSinceStartup - chosenAt) * 1000f);
					currentPlayer.progressOverview.SaveToDisk(currentPlayer.playerID);
				}
				currentPlayer = value;
				chosenAt = Time.realtimeSinceStartup;
			}
		}

		/// <summary>
		/// Loads the player from local storage, or returns null when it is not there.
		/// </summary>
		public static Player LoadPlayer(long playerID)
		{
			lock (loadedPlayers)
			{
				if (loadedFrom != DataStorage.Instance)
				{
					loadedPlayers.Clear();
					loadedFrom = DataStorage.Instance;
					currentPlayer = null;
				}
				Player player;
				if (loadedPlayers.TryGetValue(playerID, out player))
				{
					return player;
				}
				FileInfo file = DataStorage.Instance.GetPlayerGameFile(playerID, PLAYER_FILE);
				if (!file.Exists)
				{
					return null;
				}
				player = new Player(playerID);
				using (BinaryReader reader = new BinaryReader(new MemoryStream(FileOperations.ReadBinaryFileBytesAuto(file))))
				{
					player.localPlayerID = reader.ReadInt64();
					player.playerName = ReadString(reader);
					player.gender = (Gender)reader.ReadByte();
					player.excludedFromAnalysis = reader.ReadBoolean();
					player.createdTimeStamp = ReadTime(reader);
					player.passCode = ReadString(reader);
					player.isShared = reader.ReadBoolean();
					player.readOnly = reader.ReadBoolean();
					player.ResearchCode = ReadString(reader);
					player.ImmigrantContentLanguage = ReadString(reader);
					player.CurrentKnownServerDataTimeStamp = ReadTime(reader);
					player.LoadedServerDataTimeStamp = ReadTime(reader);
					player.ProfileLoadedFromServerTimeStamp = ReadTime(reader);
					player.LatestMinilogOnServer = ReadTime(reader);
					player.LatestDownloadedMinilog = ReadTime(reader);
					player.LocalZalnenorPoints = reader.ReadInt64();
					player.ServerZalnenorPoints = reader.ReadInt64();
				}
				FileInfo avatarFile = DataStorage.Instance.GetPlayerGameFile(playerID, AVATAR_FILE);
				player.avatarSettings = new PlayerAvatarSettings(playerID, player.gender);
				if (avatarFile.Exists)
				{
					player.avatarSettings.Deserialize(FileOperations.ReadBinaryFileBytesAuto(avatarFile));
				}
				loadedPlayers[playerID] = player;
				return player;
			}
		}

		/// <summary>
		/// Writes the player's own data and avatar settings; the progress, overview and analysis
		/// data are saved by their own objects.
		/// </summary>
		public static void SavePlayerToDisk(Player player)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (BinaryWriter writer = new BinaryWriter(stream))
				{
					writer.Write(player.localPlayerID);
					WriteString(writer, player.playerName);
					writer.Write((byte)player.gender);
					writer.Write(player.excludedFromAnalysis);
					writer.Write(player.createdTimeStamp.ToBinary());
					WriteString(writer, player.passCode);
					writer.Write(player.isShared);
					writer.Write(player.readOnly);
					WriteString(writer, player.ResearchCode);
					WriteString(writer, player.ImmigrantContentLanguage);
					writer.Write(player.CurrentKnownServerDataTimeStamp.ToBinary());
					writer.Write(player.LoadedServerDataTimeStamp.ToBinary());
					writer.Write(player.ProfileLoadedFromServerTimeStamp.ToBinary());
					writer.Write(player.LatestMinilogOnServer.ToBinary());
					writer.Write(player.LatestDownloadedMinilog.ToBinary());
					writer.Write(player.LocalZalnenorPoints);
					writer.Write(player.ServerZalnenorPoints);
				}
				FileOperations.WriteBinaryFileAuto(stream.ToArray(), DataStorage.Instance.GetPlayerGameFile(player.playerID, PLAYER_FILE));
			}
			if (player.avatarSettings != null)
			{
				player.avatarSettings.SaveToDisk(player.avatarSettings.Serialize());
			}
			lock (loadedPlayers)
			{
				if (loadedFrom == DataStorage.Instance)
				{
					loadedPlayers[player.playerID] = player;
				}
			}
		}

		private static void WriteString(BinaryWriter writer, string value)
		{
			writer.Write(value != null);
			if (value != null)
			{
				writer.Write(value);
			}
		}

		private static string ReadString(BinaryReader reader)
		{
			return reader.ReadBoolean() ? reader.ReadString() : null;
		}

		private static DateTime ReadTime(BinaryReader reader)
		{
			return DateTime.FromBinary(reader.ReadInt64());
		}
	}
}
