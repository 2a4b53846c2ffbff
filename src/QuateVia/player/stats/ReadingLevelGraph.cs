using System;
using System.Collections.Generic;
using QuateVia.Protobuf.Logging;

namespace QuateVia.player.stats
{
	/// <summary>
	/// Records a player's reading level and reading speed over time, from the answers on targets
	/// of three or more letters as EkapeliAlkuPlayerStatsProvider counts them: a point for each
	/// day with at least MIN_DAY_ANSWERS of them, the reading level being the share of right
	/// answers and the speed the letters per minute of the right ones; z is the answers counted.
	/// </summary>
	public class ReadingLevelGraph : IPlayerDataListener
	{
		private const string READING_KEY = "readingLevelGraph";
		private const string SPEED_KEY = "readingSpeedGraph";
		private const int MIN_DAY_ANSWERS = 10;

		/// <summary>
		/// Per day: answers, right answers, their letters and their seconds.
		/// </summary>
		private SortedDictionary<DateTime, float[]> days;

		public ReadingLevelGraph()
		{
		}

		public static GraphData GetReadingGraphDataFromPlayer(Player player)
		{
			return player.progressOverview == null ? null : player.progressOverview.GetGraph(READING_KEY);
		}

		public static GraphData GetSpeedGraphDataFromPlayer(Player player)
		{
			return player.progressOverview == null ? null : player.progressOverview.GetGraph(SPEED_KEY);
		}

		public void OnPlayerDataProcessBegin(Player player)
		{
			days = new SortedDictionary<DateTime, float[]>();
		}

		public bool OnPlayerDataProcessTrial(Player player, ProtoMiniLogTrial trial, ProtoMiniLog log)
		{
			if (trial.target != null && trial.target.Length >= 3)
			{
				DateTime day = new DateTime(log.timestamp, DateTimeKind.Utc).Date;
				float[] sums;
				if (!days.TryGetValue(day, out sums))
				{
					days[day] = sums = new float[4];
				}
				sums[0]++;
				if (trial.answerWasCorrect)
				{
					sums[1]++;
					sums[2] += trial.target.Length;
					sums[3] += trial.trialSelectableTime;
				}
			}
			return true;
		}

		public void OnPlayerDataProcessEnd(Player player)
		{
			GraphData reading = new GraphData { yMax = 1f };
			GraphData speed = new GraphData();
			foreach (KeyValuePair<DateTime, float[]> day in days)
			{
				float[] sums = day.Value;
				if (sums[0] < MIN_DAY_ANSWERS)
				{
					continue;
				}
				reading.graphPoints.Add(new GraphData.GraphPoint { date = day.Key, y = sums[1] / sums[0], z = sums[0] });
				reading.feedDate(day.Key);
				if (sums[3] > 0f)
				{
					float perMinute = sums[2] / sums[3] * 60f;
					speed.graphPoints.Add(new GraphData.GraphPoint { date = day.Key, y = perMinute, z = sums[1] });
					speed.yMax = Math.Max(speed.yMax, perMinute);
					speed.feedDate(day.Key);
				}
			}
			player.progressOverview.SetGraph(READING_KEY, reading);
			player.progressOverview.SetGraph(SPEED_KEY, speed);
		}
	}
}
