using System.IO;
using QuateVia.files;
using QuateVia.player;

namespace QuateVia.Analysis
{
	/// <summary>
	/// A player's analysis data. A negative PlayerID belongs to a local player that has not been
	/// registered to the server.
	/// </summary>
	public class AnalysisData
	{
		private const string ANALYSIS_FILE = "analysis";

		public long PlayerID { get; set; }

		/// <summary>
		/// Loads the player's analysis data from local storage; empty data when none is stored.
		/// </summary>
		public static AnalysisData LoadFromFile(long playerID)
		{
			AnalysisData data = new AnalysisData();
			data.PlayerID = playerID;
			FileInfo file = DataStorage.Instance.GetPlayerGameFile(playerID, ANALYSIS_FILE);
			if (file.Exists)
			{
				data.Deserialize(FileOperations.ReadBinaryFileBytesAuto(file));
			}
			return data;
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
			FileOperations.WriteBinaryFileAuto(data, DataStorage.Instance.GetPlayerGameFile(PlayerID, ANALYSIS_FILE));
		}
	}
}
