using System;

namespace QuateVia.levels
{
	/// <summary>
	/// The level list of the game, read from the resource at LevelsResourcePath.
	/// </summary>
	public class GameLevels
	{
		private static GameLevels instance;

		public static GameLevels Instance
		{
			get { return instance; }
		}

		public static string LevelsResourcePath { get; set; }

		/// <summary>
		/// Builds the level list anew from LevelsResourcePath.
		/// </summary>
		public static void CreateInstance()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Returns the level with the id "Category:Name", or null.
		/// </summary>
		public GameLevel GetLevel(string id, bool quiet)
		{
			throw new NotImplementedException();
		}
	}
}
