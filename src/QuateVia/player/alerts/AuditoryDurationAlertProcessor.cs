using System;
using System.Text;
using QuateVia.Protobuf.Logging;

namespace QuateVia.player.alerts
{
	/// <summary>
	/// Alerts when the player mixes up short and long sounds (e.g. "tuli" and "tuuli"): it counts
	/// the answers on targets with a long sound (a doubled letter) and the wrong answers that
	/// differ from their target only in sound lengths; of the latest SAMPLES, at least
	/// MIN_SAMPLES counted, such mix-ups from 20 % make a medium alert and from 35 % a high one.
	/// </summary>
	public class AuditoryDurationAlertProcessor : IPlayerDataListener
	{
		private const string KEY = "auditoryDuration";
		private const int SAMPLES = 100;
		private const int MIN_SAMPLES = 20;
		private const float MEDIUM_RATIO = 0.2f;
		private const float HIGH_RATIO = 0.35f;

		private int answers;
		private int mixUps;
		private DateTime latest;

		public AuditoryDurationAlertProcessor()
		{
		}

		/// <summary>
		/// The text with each run of one letter shortened to one.
		/// </summary>
		private static string Shorten(string text)
		{
			StringBuilder result = new StringBuilder();
			foreach (char c in text)
			{
				if (result.Length == 0 || result[result.Length - 1] != c)
				{
					result.Append(c);
				}
			}
			return result.ToString();
		}

		public void OnPlayerDataProcessBegin(Player player)
		{
			answers = 0;
			mixUps = 0;
		}

		public bool OnPlayerDataProcessTrial(Player player, ProtoMiniLogTrial trial, ProtoMiniLog log)
		{
			if (trial.target == null)
			{
				return true;
			}
			string shortTarget = Shorten(trial.target);
			bool mixUp = !trial.answerWasCorrect && trial.answer != null && trial.answer != trial.target && Shorten(trial.answer) == shortTarget;
			if (mixUp || shortTarget != trial.target)
			{
				if (answers == 0)
				{
					latest = new DateTime(log.timestamp, DateTimeKind.Utc);
				}
				answers++;
				mixUps += mixUp ? 1 : 0;
			}
			return answers < SAMPLES;
		}

		public void OnPlayerDataProcessEnd(Player player)
		{
			float ratio = answers > 0 ? (float)mixUps / answers : 0f;
			PlayerAlertLevel level = PlayerAlertLevel.NoAlert;
			if (answers >= MIN_SAMPLES)
			{
				level = ratio >= HIGH_RATIO ? PlayerAlertLevel.HighAlert : ratio >= MEDIUM_RATIO ? PlayerAlertLevel.MediumAlert : PlayerAlertLevel.NoAlert;
			}
			player.Alerts.SetAlert(KEY, level, string.Format("{0:P0}", ratio), latest);
		}
	}
}
