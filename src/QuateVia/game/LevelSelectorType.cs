namespace QuateVia.game
{
	/// <summary>
	/// The kind of scene in which the player picks the next level.
	/// </summary>
	public enum LevelSelectorType
	{
		MAP,
		DESK,
		STARS,
		LIST
	}
}
