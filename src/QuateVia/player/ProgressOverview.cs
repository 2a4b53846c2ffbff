using System;
using System.Collections.Generic;
using System.IO;
using QuateVia.files;
using QuateVia.player.stats;

namespace QuateVia.player
{
	/// <summary>
	/// A summary of a player's progress, shown on the player cards: totals, named values that the
	/// statistics keep up to date, and named strings. Times are in milliseconds.
	/// </summary>
	public class ProgressOverview
	{
		public DateTime lastPlayedTimeStamp;

		/// <summary>
		/// The fraction, from 0 to 1, of trials answered correctly.
		/// </summary>
		public float totalCorrectPercentage;

		public long totalPlayTime;
		public long totalLevelTime;

		/// <summary>
		/// The version of the statistics that computed the values; 0 or less means never.
		/// </summary>
		public int PlayerStatsVersion { get; set; }

		private Dictionary<string, int> varyingInts = new Dictionary<string, int>();
		private Dictionary<string, float> varyingFloats = new Dictionary<string, float>();
		private Dictionary<string, string> strings = new Dictionary<string, string>();

		public void SetVaryingInt(string key, int value)
		{
			varyingInts[key] = value;
		}

		public int GetVaryingInt(string key, int defaultValue)
		{
			int value;
			if (varyingInts.TryGetValue(key, out value))
			{
				return value;
			}
			return defaultValue;
		}

		public void SetVaryingFloat(string key, float value)
		{
			varyingFloats[key] = value;
		}

		public float GetVaryingFloat(string key, float defaultValue)
		{
			float value;
			if (varyingFloats.TryGetValue(key, out value))
			{
				return value;
			}
			return defaultValue;
		}

		/// <summary>
		/// Stores the string; null removes it.
		/// </summary>
		public void SetString(string key, string value)
		{
			if (value == null)
			{
				strings.Remove(key);
			}
			else
			{
				strings[key] = value;
			}
		}

		public string GetString(string key, string defaultValue)
		{
			string value;
			if (strings.TryGetValue(key, out value))
			{
				return value;
			}
			return defaultValue;
		}

		/// <summary>
		/// Stores the graph under the key, serialized, as a string.
		/// </summary>
		public void SetGraph(string key, GraphData graph)
		{
			SetString(key, Convert.ToBase64String(graph.Serialize()));
		}

		/// <summary>
		/// The graph stored under the key, or null.
		/// </summary>
		public GraphData GetGraph(string key)
		{
			string stored = GetString(key, null);
			return stored == null ? null : GraphData.Deserialize(Convert.FromBase64String(stored));
		}

		public byte[] Serialize()
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (BinaryWriter writer = new BinaryWriter(stream))
				{
					writer.Write(lastPlayedTimeStamp.ToBinary());
					writer.Write(totalCorrectPercentage);
					writer.Write(totalPlayTime);
					writer.Write(totalLevelTime);
					writer.Write(PlayerStatsVersion);

					writer.Write(varyingInts.Count);
					foreach (KeyValuePair<string, int> pair in varyingInts)
					{
						writer.Write(pair.Key);
						writer.Write(pair.Value);
					}

					writer.Write(varyingFloats.Count);
					foreach (KeyValuePair<string, float> pair in varyingFloats)
					{
						writer.Write(pair.Key);
						writer.Write(pair.Value);
					}

					writer.Write(strings.Count);
					foreach (KeyValuePair<string, string> pair in strings)
					{
						writer.Write(pair.Key);
						writer.Write(pair.Value);
					}
				}
				return stream.ToArray();
			}
		}

		/// <summary>
		/// Replaces the contents with those of the serialized data.
		/// </summary>
		public void Deserialize(byte[] data)
		{
			using (BinaryReader reader = new BinaryReader(new MemoryStream(data)))
			{
				lastPlayedTimeStamp = DateTime.FromBinary(reader.ReadInt64());
				totalCorrectPercentage = reader.ReadSingle();
				totalPlayTime = reader.ReadInt64();
				totalLevelTime = reader.ReadInt64();
				PlayerStatsVersion = reader.ReadInt32();

				varyingInts.Clear();
				int count = reader.ReadInt32();
				for (int i = 0; i < count; i++)
				{
					string key = reader.ReadString();
					varyingInts[key] = reader.ReadInt32();
				}

				varyingFloats.Clear();
				count = reader.ReadInt32();
				for (int i = 0; i < count; i++)
				{
					string key = reader.ReadString();
					varyingFloats[key] = reader.ReadSingle();
				}

				strings.Clear();
				count = reader.ReadInt32();
				for (int i = 0; i < count; i++)
				{
					string key = reader.ReadString();
					strings[key] = reader.ReadString();
				}
			}
		}

		/// <summary>
		/// Writes the overview to the player's local storage.
		/// </summary>
		public void SaveToDisk(long playerID)
		{
			FileOperations.WriteBinaryFileAuto(Serialize(), DataStorage.Instance.GetPlayerGameFile(playerID, Player.OVERVIEW_FILE));
		}
	}
}
