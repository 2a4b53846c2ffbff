using System.IO;
using QuateVia.files;
using QuateVia.player;

namespace QuateVia.avatar
{
	/// <summary>
	/// The look of a player's avatar.
	/// </summary>
	public class PlayerAvatarSettings
	{
		public long PlayerID { get; set; }

		private Gender gender;

		public PlayerAvatarSettings(long playerID, Gender gender)
		{
			PlayerID = playerID;
			this.gender = gender;
		}

		public byte[] Serialize()
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (BinaryWriter writer = new BinaryWriter(stream))
				{
					writer.Write(PlayerID);
					writer.Write((byte)gender);
				}
				return stream.ToArray();
			}
		}

		/// <summary>
		/// Replaces the settings with those of the serialized data.
		/// </summary>
		public void Deserialize(byte[] data)
		{
			using (BinaryReader reader = new BinaryReader(new MemoryStream(data)))
			{
				PlayerID = reader.ReadInt64();
				gender = (Gender)reader.ReadByte();
			}
		}

		/// <summary>
		/// Writes the serialized settings to the player's local storage.
		/// </summary>
		public void SaveToDisk(byte[] data)
		{
			FileOperations.WriteBinaryFileAuto(data, DataStorage.Instance.GetPlayerGameFile(PlayerID, "avatar"));
		}
	}
}
