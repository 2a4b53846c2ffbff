using System.Collections.Generic;
using UnityEngine;

namespace QuateVia
{
	/// <summary>
	/// The game's texts by key, read once from the Strings resource: "key=text" lines, where "\n"
	/// in a text stands for a new line; lines starting with '#' are comments.
	/// </summary>
	public static class Language
	{
		private static Dictionary<string, string> texts;

		/// <summary>
		/// The text of the key; an unknown key logs a warning and returns the key itself.
		/// </summary>
		public static string Get(string key)
		{
			if (texts == null)
				texts = ReadTexts(Resources.Load<TextAsset>("Strings").text);

			string text;
			if (texts.TryGetValue(key, out text)) return text;
			Debug.LogWarning("No text for the key " + key);
			return key;
		}

		private static Dictionary<string, string> ReadTexts(string file)
		{
			var result = new Dictionary<string, string>();
			foreach (string rawLine in file.Split('\n'))
			{
				string line = rawLine.TrimEnd('\r');
				int separator = line.IndexOf('=');
				if (separator > 0 && !line.StartsWith("#"))
					result[line.Substring(0, separator)] = line.Substring(separator + 1).Replace("\\n", "\n");
			}
			return result;
		}
	}
}
