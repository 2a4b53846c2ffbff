using System.Collections.Generic;
using System.IO;
using QuateVia.files;
using QuateVia.user;

namespace QuateVia.player
{
	/// <summary>
	/// A named group of players, held as their player IDs. Group -1 is a user's default group and
	/// group -2 the archived group. Players with a negative ID are local and not yet registered
	/// to the server.
	/// </summary>
	public class PlayerGroup
	{
		public const long DEFAULT_GROUP_ID = -1;
		public const long ARCHIVED_GROUP_ID = -2;

		public long groupID;
		public string groupName;
		public List<long> playerIDs = new List<long>();
		public bool isShared;

		public PlayerGroup(long groupID, string groupName)
		{
			this.groupID = groupID;
			this.groupName = groupName;
		}

		public int count
		{
			get { return playerIDs.Count; }
		}

		public bool isDefault
		{
			get { return groupID == DEFAULT_GROUP_ID; }
		}

		public bool isArchived
		{
			get { return groupID == ARCHIVED_GROUP_ID; }
		}

		public bool isDefaultOrArchived
		{
			get { return isDefault || isArchived; }
		}

		/// <summary>
		/// The group's players in order; a player that cannot be loaded is given as null.
		/// </summary>
		public IEnumerable<Player> iterablePlayers
		{
			get
			{
				foreach (long playerID in playerIDs)
				{
					yield return GetPlayer(playerID);
				}
			}
		}

		/// <summary>
		/// Loads the group from local storage, or returns null when it is not there.
		/// </summary>
		public static PlayerGroup LoadPlayerGroup(long groupID)
		{
			FileInfo file = GetFile(groupID);
			if (!file.Exists)
			{
				return null;
			}
			using (BinaryReader reader = new BinaryReader(new MemoryStream(FileOperations.ReadBinaryFileBytesAuto(file))))
			{
				PlayerGroup group = new PlayerGroup(groupID, reader.ReadString());
				group.isShared = reader.ReadBoolean();
				int count = reader.ReadInt32();
				for (int i = 0; i < count; i++)
				{
					group.playerIDs.Add(reader.ReadInt64());
				}
				return group;
			}
		}

		public void SaveToFile()
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (BinaryWriter writer = new BinaryWriter(stream))
				{
					writer.Write(groupName ?? "");
					writer.Write(isShared);
					writer.Write(playerIDs.Count);
					foreach (long playerID in playerIDs)
					{
						writer.Write(playerID);
					}
				}
				FileOperations.WriteBinaryFileAuto(stream.ToArray(), GetFile(groupID));
			}
		}

		/// <summary>
		/// Groups are kept with the current user's data.
		/// </summary>
		private static FileInfo GetFile(long groupID)
		{
			return DataStorage.Instance.GetUserGameFile(UserHandler.Instance.CurrentUser.UserID, "group_" + groupID);
		}

		/// <summary>
		/// Loads the player, or returns null when it cannot be loaded.
		/// </summary>
		public Player GetPlayer(long playerID)
		{
			return PlayerHandler.LoadPlayer(playerID);
		}

		public bool ContainsPlayerID(long playerID)
		{
			return playerIDs.Contains(playerID);
		}

		public void AddPlayer(Player player)
		{
			if (!playerIDs.Contains(player.playerID))
			{
				playerIDs.Add(player.playerID);
			}
		}

		public void RemovePlayer(long playerID)
		{
			playerIDs.Remove(playerID);
		}

		/// <summary>
		/// Adds to the dictionary this group's local players, which the server does not know.
		/// </summary>
		public void GetUnregisteredPlayers(ref Dictionary<long, Player> players)
		{
			foreach (long playerID in playerIDs)
			{
				if (playerID < 0 && !players.ContainsKey(playerID))
				{
					Player player = PlayerHandler.LoadPlayer(playerID);
					if (player != null)
					{
						players[playerID] = player;
					}
				}
			}
		}

		/// <summary>
		/// Replaces the group's players with those in the dictionary.
		/// </summary>
		public void SetPlayers(Dictionary<long, Player> players)
		{
			playerIDs = new List<long>(players.Keys);
		}
	}
}
