using System.Collections.Generic;
using QuateVia.adaptation.dimension;

namespace QuateVia.levels
{
	/// <summary>
	/// A level: the module that plays it, its settings and its raw content entries, which are
	/// parsed into trials.
	/// </summary>
	public class GameLevel
	{
		public string moduleName;

		/// <summary>
		/// The level's "Category:Name" in the level list; null for a stand-alone level.
		/// </summary>
		public string levelID;

		/// <summary>
		/// The kind of the level's content items, for the adaptation dimensions; null when none.
		/// </summary>
		public ContentType? contentType;

		/// <summary>
		/// The items (letters, syllables or words) the level's trials ask for.
		/// </summary>
		public List<string> items = new List<string>();

		public LevelSettings settings = new LevelSettings();

		public List<string> contentRawData = new List<string>();

		public GameLevel(string moduleName)
		{
			this.moduleName = moduleName;
		}

		public void AddContentRawData(string data)
		{
			contentRawData.Add(data);
		}
	}
}
