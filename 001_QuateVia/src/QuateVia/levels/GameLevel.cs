using System.Collections.Generic;

namespace QuateVia.levels
{
	/// <summary>
	/// A level: the module that plays it, its settings and its raw content entries, which are
	/// parsed into trials.
	/// </summary>
	public class GameLevel
	{
		public string moduleName;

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
