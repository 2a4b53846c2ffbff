using System;
using System.Collections.Generic;
using QuateVia.Protobuf.Logging;

namespace QuateVia.player.alerts
{
	/// <summary>
	/// Alerts on the letters the player often gets wrong, the upper case forms under
	/// "letterMistakes" and the lower case ones under "letterMistakesLower": a letter form whose
	/// latest SAMPLES answers, at least MIN_SAMPLES of them, are wrong in MISTAKE_RATIO or more
	/// is a mistake letter; one or two make a medium alert, HIGH_LETTERS or more a high one.
	/// </summary>
	public class LetterMistakeAlertProcessor : IPlayerDataListener
	{
		private const int SAMPLES = 20;
		private const int MIN_SAMPLES = 5;
		private const float MISTAKE_RATIO = 0.3f;
		private const int HIGH_LETTERS = 3;

		private string[] letters;

		/// <summary>
		/// Per letter form: answers and wrong answers.
		/// </summary>
		private Dictionary<string, int[]> counts;
		private DateTime latest;

		public LetterMistakeAlertProcessor(string[] letters)
		{
			this.letters = letters;
		}

		public void OnPlayerDataProcessBegin(Player player)
		{
			counts = new Dictionary<string, int[]>();
			foreach (string letter in letters)
			{
				counts[letter.ToUpperInvariant()] = new int[2];
				counts[letter.ToLowerInvariant()] = new int[2];
			}
			latest = DateTime.MinValue;
		}

		public bool OnPlayerDataProcessTrial(Player player, ProtoMiniLogTrial trial, ProtoMiniLog log)
		{
			int[] count;
			if (trial.target != null && counts.TryGetValue(trial.target, out count) && count[0] < SAMPLES)
			{
				if (latest == DateTime.MinValue)
				{
					latest = new DateTime(log.timestamp, DateTimeKind.Utc);
				}
				count[0]++;
				count[1] += trial.answerWasCorrect ? 0 : 1;
			}
			return true;
		}

		public void OnPlayerDataProcessEnd(Player player)
		{
			SetAlert(player, "letterMistakes", true);
			SetAlert(player, "letterMistakesLower", false);
		}

		private void SetAlert(Player player, string key, bool upper)
		{
			List<string> mistakes = new List<string>();
			foreach (string letter in letters)
			{
				string form = upper ? letter.ToUpperInvariant() : letter.ToLowerInvariant();
				int[] count = counts[form];
				if (count[0] >= MIN_SAMPLES && (float)count[1] / count[0] >= MISTAKE_RATIO)
				{
					mistakes.Add(form);
				}
			}
			player.Alerts.RemoveAlert(key);
			if (mistakes.Count > 0)
			{
				LetterMistakesAlert alert = new LetterMistakesAlert();
				alert.AlertLevel = mistakes.Count >= HIGH_LETTERS ? PlayerAlertLevel.HighAlert : PlayerAlertLevel.MediumAlert;
				alert.AdditionalInfo = string.Join(" ", mistakes);
				alert.Timestamp = latest;
				player.Alerts.SetAlert(key, alert);
			}
		}
	}
}
