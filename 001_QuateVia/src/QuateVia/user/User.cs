using System;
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
			throw new NotImplementedException();
		}

		/// <summary>
		/// Loads the user's archived group.
		/// </summary>
		public PlayerGroup LoadArchivedGroup()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Loads the group, or returns null when the user has no rights to it.
		/// </summary>
		public PlayerGroup LoadPlayerGroup(long groupID)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// All the user's groups, the default and archived groups included.
		/// </summary>
		public List<PlayerGroup> GetAllPlayerGroups()
		{
			throw new NotImplementedException();
		}

		public void ResetCurrentPlayerGroup()
		{
			throw new NotImplementedException();
		}

		public Player GetPlayer(long playerID)
		{
			throw new NotImplementedException();
		}
	}
}
