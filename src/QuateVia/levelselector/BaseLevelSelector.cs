using System.Collections.Generic;
using QuateVia.game;
using QuateVia.levels;
using QuateVia.player;

namespace QuateVia.levelselector
{
	/// <summary>
	/// Base of the modules in which the player picks the next level.
	/// </summary>
	public abstract class BaseLevelSelector : GameModule
	{
		/// <summary>
		/// How many levels the selector offers at a time.
		/// </summary>
		public int nextLevelCount = 3;

		/// <summary>
		/// The levels offered to the current player, the one to play next first.
		/// </summary>
		public List<GameLevel> nextPlayLevels = new List<GameLevel>();

		/// <summary>
		/// Rebuilds the levels offered next, for example after the reading level changed: asks the
		/// edition's level chooser again for the current player. Without a player or a chooser
		/// none are offered.
		/// </summary>
		public virtual void RecreateNextPlayLevels()
		{
			Player player = PlayerHandler.CurrentPlayer;
			nextPlayLevels = player != null && GameSettings.levelSelection.levelChooser != null
				? GameSettings.levelSelection.levelChooser.GetNextLevels(player, nextLevelCount)
				: new List<GameLevel>();
		}
	}
}
