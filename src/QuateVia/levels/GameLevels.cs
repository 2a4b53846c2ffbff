using System;
using System.Collections.Generic;
using System.IO;
using QuateVia.adaptation.dimension;
using QuateVia.player;
using UnityEngine;

namespace QuateVia.levels
{
	/// <summary>
	/// The level list of the game, read from the resource at LevelsResourcePath: blocks separated
	/// by blank lines, '#' starting a comment line. A block "level Category:Name" is followed by
	/// "key=value" lines: module, sound (the sound folder), instructions, type (a ContentType),
	/// items (separated by spaces) and content (one entry a line, repeated); "\n" in a value is a new
	/// line. A block "stream NAME" is followed by the IDs of its levels in order, one a line.
	/// </summary>
	public class GameLevels
	{
		/// <summary>
		/// The levels file of a player whose progress names none.
		/// </summary>
		public const string DEFAULT_LEVELS_FILE = "levels/levels.txt";

		private static GameLevels instance;

		private readonly Dictionary<string, GameLevel> levels = new Dictionary<string, GameLevel>();
		private readonly Dictionary<string, List<string>> streams = new Dictionary<string, List<string>>();

		/// <summary>
		/// The list read from LevelsResourcePath, read on first use.
		/// </summary>
		public static GameLevels Instance
		{
			get
			{
				if (instance == null)
				{
					CreateInstance();
				}
				return instance;
			}
		}

		public static string LevelsResourcePath { get; set; } = DEFAULT_LEVELS_FILE;

		/// <summary>
		/// The name of the file's first stream, the main one.
		/// </summary>
		public string FirstStreamName { get; private set; }

		public int Count
		{
			get { return levels.Count; }
		}

		/// <summary>
		/// Builds the level list anew from LevelsResourcePath.
		/// </summary>
		public static void CreateInstance()
		{
			GameLevels list = new GameLevels();
			// Resources are named without their extension.
			string path = LevelsResourcePath;
			TextAsset file = Resources.Load<TextAsset>(Path.Combine(Path.GetDirectoryName(path), Path.GetFileNameWithoutExtension(path)));
			if (file == null)
			{
				Debug.LogError("No levels file " + path);
			}
			else
			{
				list.Read(file.text);
			}
			instance = list;
		}

		/// <summary>
		/// The level list of the player's levels file, which the list is switched to when another
		/// one is loaded.
		/// </summary>
		public static GameLevels ForPlayer(Player player)
		{
			if (player.progress == null)
			{
				player.LoadLocalPlayerProgress();
			}
			string path = player.progress.GetSetting(ProgressID.LevelsFile, DEFAULT_LEVELS_FILE);
			if (instance == null || path != LevelsResourcePath)
			{
				LevelsResourcePath = path;
				CreateInstance();
			}
			return instance;
		}

		private void Read(string text)
		{
			GameLevel level = null;
			List<string> stream = null;
			foreach (string rawLine in text.Split('\n'))
			{
				string line = rawLine.Trim();
				if (line.Length == 0)
				{
					level = null;
					stream = null;
				}
				else if (line.StartsWith("#"))
				{
					continue;
				}
				else if (line.StartsWith("level "))
				{
					level = new GameLevel(null);
					level.levelID = line.Substring(6).Trim();
					levels[level.levelID] = level;
				}
				else if (line.StartsWith("stream "))
				{
					string name = line.Substring(7).Trim();
					stream = new List<string>();
					streams[name] = stream;
					FirstStreamName = FirstStreamName ?? name;
				}
				else if (stream != null)
				{
					stream.Add(line);
				}
				else if (level != null)
				{
					int separator = line.IndexOf('=');
					string key = separator > 0 ? line.Substring(0, separator).Trim() : line;
					string value = line.Substring(separator + 1).Trim().Replace("\\n", "\n");
					switch (key)
					{
						case "module":
							level.moduleName = value;
							break;
						case "sound":
							level.settings.trialSettings.soundFolder = value;
							break;
						case "instructions":
							level.settings.instructionSettings.instructionsText = value;
							break;
						case "type":
							level.contentType = (ContentType)Enum.Parse(typeof(ContentType), value);
							break;
						case "items":
							level.items.AddRange(value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
							break;
						case "content":
							level.AddContentRawData(value);
							break;
						default:
							Debug.LogWarning("Unknown level line " + line + " in " + level.levelID);
							break;
					}
				}
			}
		}

		/// <summary>
		/// Returns the level with the id "Category:Name", or null; a missing level is logged unless
		/// quiet is set.
		/// </summary>
		public GameLevel GetLevel(string id, bool quiet)
		{
			GameLevel level;
			if (id != null && levels.TryGetValue(id, out level))
			{
				return level;
			}
			if (!quiet)
			{
				Debug.LogWarning("No level " + id + " in " + LevelsResourcePath);
			}
			return null;
		}

		/// <summary>
		/// The IDs of the stream's levels in order; empty, with a warning, for an unknown stream.
		/// </summary>
		public List<string> GetStream(string name)
		{
			List<string> stream;
			if (name != null && streams.TryGetValue(name, out stream))
			{
				return stream;
			}
			Debug.LogWarning("No level stream " + name + " in " + LevelsResourcePath);
			return new List<string>();
		}

		/// <summary>
		/// The items of all the levels whose content is of the type.
		/// </summary>
		public HashSet<string> GetItems(ContentType type)
		{
			HashSet<string> items = new HashSet<string>();
			foreach (GameLevel level in levels.Values)
			{
				if (level.contentType == type)
				{
					items.UnionWith(level.items);
				}
			}
			return items;
		}
	}
}
