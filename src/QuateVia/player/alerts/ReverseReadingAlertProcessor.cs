using System;
using QuateVia.Protobuf.Logging;

namespace QuateVia.player.alerts
{
	/// <summary>
	/// Alerts when the player reads backwards, choosing the target's reverse (e.g. "ak" for "ka"):
	/// of the latest SAMPLES answers on targets whose reverse differs from them, at least
	/// MIN_SAMPLES counted, reversed ones from 5 % make a medium alert and from 10 % a high one.
	/// </summary>
	public class ReverseReadingAlertProcessor : IPlayerDataListener
	{
		private const string KEY = "reverseReading";
		private const int SAMPLES = 200;
		private const int MIN_SAMPLES = 20;
		private const float MEDIUM_RATIO = 0.05f;
		private const float HIGH_RATIO = 0.1f;

		private int answers;
		private int reversed;
		private DateTime latest;

		public ReverseReadingAlertProcessor()
		{
		}

		public void OnPlayerDataProcessBegin(Player player)
		{
			answers = 0;
			reversed = 0;
		}

		public bool OnPlayerDataProcessTrial(Player player, ProtoMiniLogTrial trial, ProtoMiniLog log)
		{
			if (trial.target == null)
			{
				return true;
			}
			char[] letters = trial.target.ToCharArray();
			Array.Reverse(letters);
			string reverse = new string(letters);
			if (reverse != trial.target)
			{
				if (answers == 0)
				{
					latest = new DateTime(log.timestamp, DateTimeKind.Utc);
				}
				answers++;
				reversed += !trial.answerWasCorrect && trial.answer == reverse ? 1 : 0;
			}
			return answers < SAMPLES;
		}

		public void OnPlayerDataProcessEnd(Player player)
		{
			float ratio = answers > 0 ? (float)reversed / answers : 0f;
			PlayerAlertLevel level = PlayerAlertLevel.NoAlert;
			if (answers >= MIN_SAMPLES)
			{
				level = ratio >= HIGH_RATIO ? PlayerAlertLevel.HighAlert : ratio >= MEDIUM_RATIO ? PlayerAlertLevel.MediumAlert : PlayerAlertLevel.NoAlert;
			}
			player.Alerts.SetAlert(KEY, level, reversed.ToString(), latest);
		}
	}
}
