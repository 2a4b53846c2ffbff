using System;
using System.IO;
using QuateVia.player;

namespace QuateVia.Analysis
{
	/// <summary>
	/// A player's analysis data. A negative PlayerID belongs to a local player that has not been
	/// registered to the server.
	/// </summary>
	public class AnalysisData
	{
		public long PlayerID { get; set; }

		/// <summary>
		/// Loads the player's analysis data from local storage.
		/// </summary>
		public static AnalysisData LoadFromFile(long playerID)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// The player this data belongs to.
		/// </summary>
		public Player GetPlayer()
		{
			return PlayerHandler.LoadPlayer(PlayerID);
		}

		public byte[] Serialize()
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (BinaryWriter writer = new BinaryWriter(stream))
				{
					writer.Write(PlayerID);
				}
				return stream.ToArray();
			}
		}

		public void Deserialize(byte[] data)
		{
			using (BinaryReader reader = new BinaryReader(new MemoryStream(data)))
			{
				PlayerID = reader.ReadInt64();
			}
		}

		/// <summary>
		/// Writes the serialized data to the player's local storage.
		/// </summary>
		public void SaveToDisk(byte[] data)
		{
			throw new NotImplementedException();
		}
	}
}
