using System;
using QuateVia.Protobuf.Logging;

namespace QuateVia.player.alerts
{
	/// <summary>
	/// Alerts when few of the player's latest answers were right: of the latest SAMPLES answers,
	/// at least MIN_SAMPLES counted, under 60 % right is a high alert and under 75 % a medium one.
	/// </summary>
	public class OverallPercentageAlertProcessor : IPlayerDataListener
	{
		private const string KEY = "overallPercentage";
		private const int SAMPLES = 200;
		private const int MIN_SAMPLES = 50;
		private const float HIGH_BELOW = 0.6f;
		private const float MEDIUM_BELOW = 0.75f;

		private int answers;
		private int correct;
		private DateTime latest;

		public OverallPercentageAlertProcessor()
		{
		}

		public void OnPlayerDataProcessBegin(Player player)
		{
			answers = 0;
			correct = 0;
		}

		public bool OnPlayerDataProcessTrial(Player player, ProtoMiniLogTrial trial, ProtoMiniLog log)
		{
			if (answers == 0)
			{
				latest = new DateTime(log.timestamp, DateTimeKind.Utc);
			}
			answers++;
			correct += trial.answerWasCorrect ? 1 : 0;
			return answers < SAMPLES;
		}

		public void OnPlayerDataProcessEnd(Player player)
		{
			float share = answers > 0 ? (float)correct / answers : 1f;
			PlayerAlertLevel level = PlayerAlertLevel.NoAlert;
			if (answers >= MIN_SAMPLES)
			{
				level = share < HIGH_BELOW ? PlayerAlertLevel.HighAlert : share < MEDIUM_BELOW ? PlayerAlertLevel.MediumAlert : PlayerAlertLevel.NoAlert;
			}
			player.Alerts.SetAlert(KEY, level, string.Format("{0:P0}", share), latest);
		}
	}
}
