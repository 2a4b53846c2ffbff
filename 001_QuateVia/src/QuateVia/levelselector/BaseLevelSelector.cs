namespace QuateVia.levelselector
{
	/// <summary>
	/// Base of the modules in which the player picks the next level.
	/// </summary>
	public abstract class BaseLevelSelector : GameModule
	{
		/// <summary>
		/// Rebuilds the levels offered next, for example after the reading level changed.
		/// </summary>
		public abstract void RecreateNextPlayLevels();
	}
}
