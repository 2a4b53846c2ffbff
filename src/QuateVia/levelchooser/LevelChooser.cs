using System.Collections.Generic;
using System.Linq;
using QuateVia.levels;
using QuateVia.player;

namespace QuateVia.levelchooser
{
	/// <summary>
	/// Picks the levels the level selector offers next, from the level streams of an edition.
	/// </summary>
	public abstract class LevelChooser
	{
		/// <summary>
		/// Up to count levels of the player's level list to offer next, the first to be played
		/// first: the queued levels the player has not played, then the chooser's own choice.
		/// </summary>
		public List<GameLevel> GetNextLevels(Player player, int count)
		{
			GameLevels levels = GameLevels.ForPlayer(player);
			List<string> ids = new List<string>();
			foreach (string id in player.progress.GetSetting(ProgressID.levelQueue, new List<string>()))
			{
				if (player.playedLevels.GetTimesTried(id) == 0)
				{
					ids.Add(id);
				}
			}
			AddLevels(player, levels, ids);
			List<GameLevel> next = new List<GameLevel>();
			foreach (string id in ids)
			{
				GameLevel level = levels.GetLevel(id, false);
				if (level != null && !next.Contains(level) && next.Count < count)
				{
					next.Add(level);
				}
			}
			return next;
		}

		/// <summary>
		/// Adds the IDs of the levels to offer, best first.
		/// </summary>
		protected abstract void AddLevels(Player player, GameLevels levels, List<string> ids);

		/// <summary>
		/// Adds the stream's levels the player has not played.
		/// </summary>
		protected static void AddUnplayed(Player player, GameLevels levels, string stream, List<string> ids)
		{
			foreach (string id in levels.GetStream(stream))
			{
				if (player.playedLevels.GetTimesTried(id) == 0)
				{
					ids.Add(id);
				}
			}
		}

		/// <summary>
		/// Adds the stream's levels the player has not passed, in order, that the chooser offers.
		/// When all those offered are passed, with loop set or while the chooser holds back levels
		/// not passed, it adds the offered ones again, the least played first.
		/// </summary>
		protected void AddStream(Player player, GameLevels levels, string stream, bool loop, List<string> ids)
		{
			List<string> all = levels.GetStream(stream);
			List<string> offered = all.FindAll(id => levels.GetLevel(id, false) != null && IsOffered(player, levels, levels.GetLevel(id, false)));
			List<string> next = offered.FindAll(id => !player.playedLevels.IsPassed(id));
			if (next.Count == 0 && (loop || all.Exists(id => !player.playedLevels.IsPassed(id))))
			{
				next = offered.OrderBy(player.playedLevels.GetTimesTried).ToList();
			}
			ids.AddRange(next);
		}

		/// <summary>
		/// Whether the chooser offers the level of a stream to the player now.
		/// </summary>
		protected virtual bool IsOffered(Player player, GameLevels levels, GameLevel level)
		{
			return true;
		}
	}
}
