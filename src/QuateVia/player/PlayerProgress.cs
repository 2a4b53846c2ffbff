using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using QuateVia.adaptation;
using QuateVia.adaptation.dimension;
using QuateVia.files;

namespace QuateVia.player
{
	/// <summary>
	/// A player's game progress: settings stored under a ProgressID, and the adaptation state.
	/// </summary>
	public class PlayerProgress
	{
		private Dictionary<ProgressID, object> settings = new Dictionary<ProgressID, object>();

		public long PlayerID { get; set; }

		/// <summary>
		/// The stored value, or defaultValue when none of that type is stored.
		/// </summary>
		public T GetSetting<T>(ProgressID id, T defaultValue)
		{
			object value;
			if (settings.TryGetValue(id, out value) && value is T)
			{
				return (T)value;
			}
			return defaultValue;
		}

		/// <summary>
		/// Stores the value; the change is saved with the next batch of PlayerDataSaver.
		/// </summary>
		public void SetSetting<T>(ProgressID id, T value, DataChangeImportance importance = DataChangeImportance.Normal)
		{
			settings[id] = value;
			PlayerDataSaver.Instance.ProgressChanged(this);
		}

		/// <summary>
		/// Appends the values to the list stored under the ID, creating the list if needed.
		/// </summary>
		public void AddRangeToList(ProgressID id, string[] values)
		{
			List<string> list = GetSetting<List<string>>(id, null);
			if (list == null)
			{
				list = new List<string>();
				settings[id] = list;
			}
			list.AddRange(values);
			PlayerDataSaver.Instance.ProgressChanged(this);
		}

		/// <summary>
		/// The player's letter case setting; Automatic when none is set.
		/// </summary>
		public ItemCase GetLetterCase()
		{
			return GetSetting(ProgressID.letterCase, ItemCase.Automatic);
		}

		/// <summary>
		/// The player's reading level setting; Automatic when none is set.
		/// </summary>
		public ReadingLevelSetting GetReadingLevelSetting()
		{
			return GetSetting(ProgressID.readingLevelSetting, ReadingLevelSetting.Automatic);
		}

		/// <summary>
		/// True when all the named adaptation triggers are active.
		/// </summary>
		public bool CheckAdaptationTriggers(string[] triggerNames)
		{
			List<string> enabled = GetSetting<List<string>>(ProgressID.adaptationTriggers, null);
			foreach (string name in triggerNames)
			{
				if (enabled == null || !enabled.Contains(name))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Records the adaptation trigger as active.
		/// </summary>
		public void EnableAdaptationTrigger(string triggerName)
		{
			AddRangeToList(ProgressID.adaptationTriggers, new[] { triggerName });
		}

		/// <summary>
		/// Turns the content kind on or off as an adaptation dimension; all are on at first.
		/// </summary>
		public void SetDimensionOn(ContentType contentType, bool on)
		{
			List<ContentType> off = GetSetting(ProgressID.dimensionsOff, new List<ContentType>());
			off.Remove(contentType);
			if (!on)
			{
				off.Add(contentType);
			}
			SetSetting(ProgressID.dimensionsOff, off);
		}

		public bool IsDimensionOn(ContentType contentType)
		{
			List<ContentType> off = GetSetting<List<ContentType>>(ProgressID.dimensionsOff, null);
			return off == null || !off.Contains(contentType);
		}

		/// <summary>
		/// The player ID and each setting with the type of its value: a string, number, bool or
		/// enum as text, a collection or dictionary as its count and items.
		/// </summary>
		public byte[] Serialize()
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (BinaryWriter writer = new BinaryWriter(stream))
				{
					writer.Write(PlayerID);
					lock (settings)
					{
						writer.Write(settings.Count);
						foreach (KeyValuePair<ProgressID, object> pair in settings)
						{
							writer.Write(pair.Key.ToString());
							WriteValue(writer, pair.Value);
						}
					}
				}
				return stream.ToArray();
			}
		}

		private static void WriteValue(BinaryWriter writer, object value)
		{
			Type type = value.GetType();
			writer.Write(type.AssemblyQualifiedName);
			if (value is string || type.IsPrimitive || type.IsEnum)
			{
				writer.Write(Convert.ToString(type.IsEnum ? Convert.ToInt64(value) : value, CultureInfo.InvariantCulture));
			}
			else if (value is IDictionary)
			{
				writer.Write(((IDictionary)value).Count);
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					WriteValue(writer, entry.Key);
					WriteValue(writer, entry.Value);
				}
			}
			else
			{
				List<object> items = new List<object>();
				foreach (object item in (IEnumerable)value)
				{
					items.Add(item);
				}
				writer.Write(items.Count);
				foreach (object item in items)
				{
					WriteValue(writer, item);
				}
			}
		}

		private static object ReadValue(BinaryReader reader)
		{
			Type type = Type.GetType(reader.ReadString());
			if (type == typeof(string) || type.IsPrimitive || type.IsEnum)
			{
				string text = reader.ReadString();
				return type.IsEnum ? Enum.ToObject(type, long.Parse(text)) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
			}
			object value = Activator.CreateInstance(type);
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				if (value is IDictionary)
				{
					object key = ReadValue(reader);
					((IDictionary)value).Add(key, ReadValue(reader));
				}
				else
				{
					type.GetMethod("Add").Invoke(value, new[] { ReadValue(reader) });
				}
			}
			return value;
		}

		/// <summary>
		/// Replaces the progress with that of the serialized data.
		/// </summary>
		public void Deserialize(byte[] data)
		{
			using (BinaryReader reader = new BinaryReader(new MemoryStream(data)))
			{
				PlayerID = reader.ReadInt64();
				lock (settings)
				{
					settings.Clear();
					int count = reader.ReadInt32();
					for (int i = 0; i < count; i++)
					{
						ProgressID id = (ProgressID)Enum.Parse(typeof(ProgressID), reader.ReadString());
						settings[id] = ReadValue(reader);
					}
				}
			}
		}

		/// <summary>
		/// Writes the serialized progress to the player's local storage.
		/// </summary>
		public void SaveToDisk(byte[] data)
		{
			FileOperations.WriteBinaryFileAuto(data, DataStorage.Instance.GetPlayerGameFile(PlayerID, Player.PROGRESS_FILE));
		}
	}
}
