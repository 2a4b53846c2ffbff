using System.Collections.Generic;
using QuateVia.levels;
using QuateVia.player;

namespace QuateVia.levelchooser
{
	/// <summary>
	/// Chooser with one practice stream and one stream of story rewards: a story not yet played
	/// is offered first for every PRACTICE_LEVELS_PER_STORY practice levels passed, then the
	/// practice levels not passed, all of them again once every one is passed.
	/// </summary>
	public class EkapeliMaahanmuuttajaLevelChooser : LevelChooser
	{
		public const int PRACTICE_LEVELS_PER_STORY = 3;

		public readonly string practiceStream;
		public readonly string rewardStream;

		public EkapeliMaahanmuuttajaLevelChooser(string practiceStream, string rewardStream)
		{
			this.practiceStream = practiceStream;
			this.rewardStream = rewardStream;
		}

		protected override void AddLevels(Player player, GameLevels levels, List<string> ids)
		{
			int passed = levels.GetStream(practiceStream).FindAll(player.playedLevels.IsPassed).Count;
			int stories = levels.GetStream(rewardStream).FindAll(id => player.playedLevels.GetTimesTried(id) > 0).Count;
			List<string> unplayed = new List<string>();
			AddUnplayed(player, levels, rewardStream, unplayed);
			if (passed / PRACTICE_LEVELS_PER_STORY > stories && unplayed.Count > 0)
			{
				ids.Add(unplayed[0]);
			}
			AddStream(player, levels, practiceStream, true, ids);
		}
	}
}
