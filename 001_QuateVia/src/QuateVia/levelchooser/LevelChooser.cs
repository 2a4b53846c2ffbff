namespace QuateVia.levelchooser
{
	/// <summary>
	/// Picks the levels the level selector offers next, from the level streams of an edition.
	/// </summary>
	public abstract class LevelChooser
	{
	}
}
