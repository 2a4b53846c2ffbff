using System.Collections.Generic;
using QuateVia.levels;
using QuateVia.player;

namespace QuateVia.adaptation.dimension
{
	/// <summary>
	/// A named condition on the player's progress in one kind of content: it becomes enabled when
	/// the content reaches the ratio (or, with ratio -1, the count) and the required levels have
	/// been played. Limits and the player's progress refer to it by name.
	/// </summary>
	public class DimensionTrigger
	{
		public readonly string name;
		public readonly ContentType type;
		public readonly float ratio;
		public readonly int count;
		public readonly string[] requiredLevels;

		private DefaultDelegate triggerEnabledListeners;

		public DimensionTrigger(string name, ContentType type, float ratio, int count = -1, params string[] requiredLevels)
		{
			this.name = name;
			this.type = type;
			this.ratio = ratio;
			this.count = count;
			this.requiredLevels = requiredLevels;
		}

		/// <summary>
		/// Adds a listener called when the trigger becomes enabled.
		/// </summary>
		public void AddTriggerEnabledListener(DefaultDelegate listener)
		{
			triggerEnabledListeners += listener;
		}

		/// <summary>
		/// True when the player knows the ratio (or, with ratio -1, the count) of the items of the
		/// level list's content of the trigger's type.
		/// </summary>
		public bool IsContentReached(Player player, GameLevels levels)
		{
			HashSet<string> items = levels.GetItems(type);
			int known = 0;
			foreach (string item in items)
			{
				known += PlayerKnowledge.IsItemKnown(player, item) ? 1 : 0;
			}
			if (ratio >= 0f)
			{
				return items.Count > 0 && known >= ratio * items.Count;
			}
			return count >= 0 && known >= count;
		}

		/// <summary>
		/// Enables the trigger for the player when it is not yet, its content is reached and its
		/// required levels have been played: records it in the progress and runs its listeners.
		/// Returns true when it was enabled now.
		/// </summary>
		public bool Check(Player player, GameLevels levels)
		{
			if (player.progress.CheckAdaptationTriggers(new[] { name }) || !IsContentReached(player, levels))
			{
				return false;
			}
			foreach (string level in requiredLevels)
			{
				if (player.playedLevels.GetTimesTried(level) == 0)
				{
					return false;
				}
			}
			player.progress.EnableAdaptationTrigger(name);
			if (triggerEnabledListeners != null)
			{
				triggerEnabledListeners();
			}
			return true;
		}
	}
}
