using System.Collections.Generic;
using QuateVia.adaptation.dimension;
using QuateVia.game;
using QuateVia.levels;
using QuateVia.player;

namespace QuateVia.levelchooser
{
	/// <summary>
	/// Chooser of the dimension editions, which start with a pre-assessment: its unplayed levels
	/// first, then the unplayed required levels of each trigger whose content is reached, then as
	/// DefaultLevelChooser, offering a level of a content kind only while its dimension is on and
	/// no limit of the edition's dimension settings holds it: a limit whose triggers are not all
	/// enabled allows at most its limit of items of its kind in the levels played and this one.
	/// </summary>
	public class GeneralDimensionLevelChooser : DefaultLevelChooser
	{
		public string preAssessmentStreamName;

		protected override void AddLevels(Player player, GameLevels levels, List<string> ids)
		{
			if (preAssessmentStreamName != null)
			{
				AddUnplayed(player, levels, preAssessmentStreamName, ids);
			}
			DimensionSettings dimensions = GameSettings.dimensionSettings;
			if (dimensions != null)
			{
				foreach (DimensionTrigger trigger in dimensions.triggers)
				{
					if (!player.progress.CheckAdaptationTriggers(new[] { trigger.name }) && trigger.IsContentReached(player, levels))
					{
						foreach (string id in trigger.requiredLevels)
						{
							if (player.playedLevels.GetTimesTried(id) == 0)
							{
								ids.Add(id);
							}
						}
					}
				}
			}
			base.AddLevels(player, levels, ids);
		}

		protected override bool IsOffered(Player player, GameLevels levels, GameLevel level)
		{
			if (level.contentType == null)
			{
				return true;
			}
			ContentType type = level.contentType.Value;
			if (!player.progress.IsDimensionOn(type))
			{
				return false;
			}
			if (GameSettings.dimensionSettings == null)
			{
				return true;
			}
			foreach (DimensionLimit limit in GameSettings.dimensionSettings.limits)
			{
				if (limit.type == type && !player.progress.CheckAdaptationTriggers(limit.triggerNames))
				{
					HashSet<string> items = new HashSet<string>(level.items);
					foreach (string id in player.progress.GetSetting(ProgressID.playedLevels, new List<string>()))
					{
						GameLevel played = levels.GetLevel(id, true);
						if (played != null && played.contentType == type)
						{
							items.UnionWith(played.items);
						}
					}
					if (items.Count > limit.limit)
					{
						return false;
					}
				}
			}
			return true;
		}
	}
}
