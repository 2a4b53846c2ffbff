using System.Collections.Generic;
using System.IO;
using QuateVia.files;
using QuateVia.player;
using QuateVia.Protobuf.User;

namespace QuateVia.user
{
	/// <summary>
	/// Holds the signed-in user. The user is local unless the launch configuration names an
	/// account, which is signed in; either way the user's saved data is loaded at start.
	/// </summary>
	public class UserHandler
	{
		private const string USER_FILE = "user";

		private static UserHandler instance;

		private DataStorage storage;

		/// <summary>
		/// Made on first use, and made again for a new data storage (a new start of the game).
		/// </summary>
		public static UserHandler Instance
		{
			get
			{
				if (instance == null || instance.storage != DataStorage.Instance)
				{
					instance = new UserHandler();
				}
				return instance;
			}
		}

		public User CurrentUser { get; private set; }

		private UserHandler()
		{
			storage = DataStorage.Instance;
			LaunchConfig config = LaunchConfig.Instance;
			User user = new User();
			user.isLocal = string.IsNullOrEmpty(config.Account);
			if (!user.isLocal)
			{
				SignInService.SignIn(user, config.Account, config.Password);
			}
			CurrentUser = user;
			PlayerManager.ResetArchivedList();
			// The groups are found through the current user, so the handler is in place before they load.
			instance = this;

			FileInfo file = storage.GetUserGameFile(user.UserID, USER_FILE);
			long currentGroupID = PlayerGroup.DEFAULT_GROUP_ID;
			if (file.Exists)
			{
				using (BinaryReader reader = new BinaryReader(new MemoryStream(FileOperations.ReadBinaryFileBytesAuto(file))))
				{
					user.settings.askForPlayerManagerPassword = reader.ReadBoolean();
					currentGroupID = reader.ReadInt64();
					int count = reader.ReadInt32();
					for (int i = 0; i < count; i++)
					{
						ProtoPlayerGroupRights rights = new ProtoPlayerGroupRights();
						rights.userID = reader.ReadInt64();
						rights.groupID = reader.ReadInt64();
						rights.rightsType = reader.ReadInt32();
						user.playerGroupRights.Add(rights);
					}
				}
			}
			user.CurrentGroup = user.LoadPlayerGroup(currentGroupID);
			if (user.CurrentGroup == null)
			{
				user.ResetCurrentPlayerGroup();
			}
		}

		/// <summary>
		/// Saves the current user's data, including its group rights and current group.
		/// </summary>
		public void SaveToFile()
		{
			User user = CurrentUser;
			using (MemoryStream stream = new MemoryStream())
			{
				using (BinaryWriter writer = new BinaryWriter(stream))
				{
					writer.Write(user.settings.askForPlayerManagerPassword);
					writer.Write(user.CurrentGroup != null ? user.CurrentGroup.groupID : PlayerGroup.DEFAULT_GROUP_ID);
					List<ProtoPlayerGroupRights> rightsList = user.playerGroupRights;
					writer.Write(rightsList.Count);
					foreach (ProtoPlayerGroupRights rights in rightsList)
					{
						writer.Write(rights.userID);
						writer.Write(rights.groupID);
						writer.Write(rights.rightsType);
					}
				}
				FileOperations.WriteBinaryFileAuto(stream.ToArray(), storage.GetUserGameFile(user.UserID, USER_FILE));
			}
		}
	}
}
