using System;
using System.Collections.Generic;

namespace QuateVia.adaptation
{
	/// <summary>
	/// Adaptation parameters of a level, keyed by an adaptation's parameter enum.
	/// </summary>
	public class AdaptationSettings
	{
		public Dictionary<Enum, object> adaptationParams = new Dictionary<Enum, object>();

		/// <summary>
		/// Returns the level's value for the key, or the default when the level sets none.
		/// </summary>
		public T GetAdaptationParam<T>(Enum key, T defaultValue)
		{
			object value;
			if (adaptationParams.TryGetValue(key, out value))
			{
				return (T)value;
			}
			return defaultValue;
		}
	}
}
