using System.Collections.Generic;
using QuateVia.player;
using QuateVia.Protobuf.User;

namespace QuateVia.user
{
	/// <summary>
	/// A user of the game: a teacher or parent signed in to the server, or a local user. A local
	/// user has no groups and is never asked for a password. Group -1 is the user's default group
	/// and group -2 the archived group.
	/// </summary>
	public class User
	{
		/// <summary>
		/// A token from the server with the player IDs it allows.
		/// </summary>
		public class PlayerToken
		{
			public readonly string token;
			public readonly long[] allowedPlayerIDs;

			public PlayerToken(string token, long[] allowedPlayerIDs)
			{
				this.token = token;
				this.allowedPlayerIDs = allowedPlayerIDs;
			}
		}

		public string AuthToken { get; set; }
		public long UserID { get; set; }
		public string UserName { get; set; }

		/// <summary>
		/// The password the user signed in with; PasswordChecker compares the typed one with it.
		/// </summary>
		public string Password { get; set; }

		public bool isLocal;

		public UserSettings settings = new UserSettings();

		public List<ProtoPlayerGroupRights> playerGroupRights = new List<ProtoPlayerGroupRights>();

		public PlayerGroup CurrentGroup { get; set; }

		public PlayerToken playerToken;

		/// <summary>
		/// Loads the user's default group; it always exists.
		/// </summary>
		public PlayerGroup LoadDefaultGroup()
		{
			return PlayerGroup.LoadPlayerGroup(PlayerGroup.DEFAULT_GROUP_ID) ?? new PlayerGroup(PlayerGroup.DEFAULT_GROUP_ID, Language.Get("playerGroups_defaultGroupName"));
		}

		/// <summary>
		/// Loads the user's archived group.
		/// </summary>
		public PlayerGroup LoadArchivedGroup()
		{
			return PlayerGroup.LoadPlayerGroup(PlayerGroup.ARCHIVED_GROUP_ID) ?? new PlayerGroup(PlayerGroup.ARCHIVED_GROUP_ID, Language.Get("playerGroups_archivedGroupName"));
		}

		/// <summary>
		/// Loads the group, or returns null when the user has no rights to it. The default and
		/// archived groups are always the user's.
		/// </summary>
		public PlayerGroup LoadPlayerGroup(long groupID)
		{
			if (groupID == PlayerGroup.DEFAULT_GROUP_ID)
			{
				return LoadDefaultGroup();
			}
			if (groupID == PlayerGroup.ARCHIVED_GROUP_ID)
			{
				return LoadArchivedGroup();
			}
			if (!playerGroupRights.Exists(rights => rights.groupID == groupID))
			{
				return null;
			}
			return PlayerGroup.LoadPlayerGroup(groupID);
		}

		/// <summary>
		/// All the user's groups, the default and archived groups included; a group the user has
		/// rights to but that is not stored is left out.
		/// </summary>
		public List<PlayerGroup> GetAllPlayerGroups()
		{
			List<PlayerGroup> groups = new List<PlayerGroup> { LoadDefaultGroup(), LoadArchivedGroup() };
			foreach (ProtoPlayerGroupRights rights in playerGroupRights)
			{
				if (!groups.Exists(group => group.groupID == rights.groupID))
				{
					PlayerGroup group = PlayerGroup.LoadPlayerGroup(rights.groupID);
					if (group != null)
					{
						groups.Add(group);
					}
				}
			}
			return groups;
		}

		/// <summary>
		/// Reads the current group anew, as its file may have changed; the default group when there
		/// is none or the user has no rights to it.
		/// </summary>
		public void ResetCurrentPlayerGroup()
		{
			CurrentGroup = (CurrentGroup != null ? LoadPlayerGroup(CurrentGroup.groupID) : null) ?? LoadDefaultGroup();
		}

		public Player GetPlayer(long playerID)
		{
			return PlayerHandler.LoadPlayer(playerID);
		}
	}
}
