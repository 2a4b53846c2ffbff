namespace QuateVia.game
{
	/// <summary>
	/// How the score of a level is shown during play.
	/// </summary>
	public enum ScoreMeterType
	{
		NONE,
		RADIAL,
		RADIAL_BOTH
	}
}
