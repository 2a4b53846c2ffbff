using System.Collections.Generic;
using QuateVia.levels;
using QuateVia.Protobuf.Logging;

namespace QuateVia.player
{
	/// <summary>
	/// The levels a player has played, with their results, kept in the player's progress: every
	/// play in order, and the levels passed.
	/// </summary>
	public class PlayedLevels
	{
		/// <summary>
		/// A level is passed when at least this share of its answers were right.
		/// </summary>
		public const float PASS_RATIO = 0.5f;

		private PlayerProgress progress;

		public PlayedLevels(PlayerProgress progress)
		{
			this.progress = progress;
		}

		private List<string> Get(ProgressID id)
		{
			return progress.GetSetting(id, new List<string>());
		}

		/// <summary>
		/// Records a finished level from its log: one more play, and a pass when at least
		/// PASS_RATIO of its answers were right (a level without answers passes). A stand-alone
		/// level, without an ID, is not recorded.
		/// </summary>
		public void AddLevelLog(ProtoMiniLog log)
		{
			if (log.levelID == null)
			{
				return;
			}
			int correct = 0;
			foreach (ProtoMiniLogTrial trial in log.trials)
			{
				if (trial.answerWasCorrect)
				{
					correct++;
				}
			}
			progress.AddRangeToList(ProgressID.playedLevels, new[] { log.levelID });
			if (correct >= PASS_RATIO * log.trials.Count && !IsPassed(log.levelID))
			{
				progress.AddRangeToList(ProgressID.passedLevels, new[] { log.levelID });
			}
		}

		public int GetTimesTried(string levelID)
		{
			int times = 0;
			foreach (string id in Get(ProgressID.playedLevels))
			{
				if (id == levelID)
				{
					times++;
				}
			}
			return times;
		}

		public bool IsPassed(string levelID)
		{
			return Get(ProgressID.passedLevels).Contains(levelID);
		}

		public int GetTimesTriedAllLevels()
		{
			return Get(ProgressID.playedLevels).Count;
		}

		/// <summary>
		/// The fraction, from 0 to 1, of the given levels the player has passed.
		/// </summary>
		public float GetPassedPercentage(GameLevels levels)
		{
			if (levels == null || levels.Count == 0)
			{
				return 0f;
			}
			int passed = 0;
			foreach (string id in Get(ProgressID.passedLevels))
			{
				if (levels.GetLevel(id, true) != null)
				{
					passed++;
				}
			}
			return (float)passed / levels.Count;
		}
	}
}
