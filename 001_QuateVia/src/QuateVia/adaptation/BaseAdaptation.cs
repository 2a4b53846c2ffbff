using QuateVia.levels;

namespace QuateVia.adaptation
{
	/// <summary>
	/// Chooses the trials of a level from the level's settings.
	/// </summary>
	public class BaseAdaptation
	{
		public LevelSettings levelSettings;
	}
}
