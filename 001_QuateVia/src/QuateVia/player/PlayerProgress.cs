using System;
using System.Collections.Generic;
using QuateVia.adaptation;
using QuateVia.adaptation.dimension;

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

		public void SetSetting<T>(ProgressID id, T value, DataChangeImportance importance = DataChangeImportance.Normal)
		{
			settings[id] = value;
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
			throw new NotImplementedException();
		}

		public void SetDimensionOn(ContentType contentType, bool on)
		{
			throw new NotImplementedException();
		}

		public byte[] Serialize()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Replaces the progress with that of the serialized data.
		/// </summary>
		public void Deserialize(byte[] data)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Writes the serialized progress to the player's local storage.
		/// </summary>
		public void SaveToDisk(byte[] data)
		{
			throw new NotImplementedException();
		}
	}
}
