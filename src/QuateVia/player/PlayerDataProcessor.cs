using System;
using System.Collections.Generic;
using QuateVia.Protobuf.Logging;

namespace QuateVia.player
{
	/// <summary>
	/// Feeds a player's data to its listeners, which update statistics, alerts and adaptation.
	/// </summary>
	public class PlayerDataProcessor
	{
		private List<KeyValuePair<IPlayerDataListener, bool>> listeners = new List<KeyValuePair<IPlayerDataListener, bool>>();

		public PlayerDataProcessor()
		{
		}

		/// <summary>
		/// Adds a listener. With ignorePlayerDataIfEmpty set, the listener is not run for a player
		/// without data.
		/// </summary>
		public void AddListener(IPlayerDataListener listener, bool ignorePlayerDataIfEmpty = false)
		{
			listeners.Add(new KeyValuePair<IPlayerDataListener, bool>(listener, ignorePlayerDataIfEmpty));
		}

		/// <summary>
		/// Processes the player's minilogs: fills the overview's totals (last played, level time,
		/// share of right answers), then gives each listener Begin, the trials of the logs newest
		/// first until the listener returns false, and End. The overview and alerts are loaded
		/// first if they are not.
		/// </summary>
		public void ProcessPlayer(Player player)
		{
			if (player.progressOverview == null)
			{
				player.LoadLocalProgressOverview();
			}
			else if (player.Alerts == null)
			{
				player.LoadAlerts();
			}
			List<ProtoMiniLog> logs = player.MiniLogs.ReadMiniLogs();
			ProgressOverview overview = player.progressOverview;
			int trials = 0, correct = 0;
			overview.totalLevelTime = 0;
			foreach (ProtoMiniLog log in logs)
			{
				overview.totalLevelTime += log.levelTime;
				foreach (ProtoMiniLogTrial trial in log.trials)
				{
					trials++;
					correct += trial.answerWasCorrect ? 1 : 0;
				}
			}
			overview.totalCorrectPercentage = trials > 0 ? (float)correct / trials : 0f;
			if (logs.Count > 0)
			{
				overview.lastPlayedTimeStamp = new DateTime(logs[0].timestamp, DateTimeKind.Utc);
			}

			List<IPlayerDataListener> active = new List<IPlayerDataListener>();
			foreach (KeyValuePair<IPlayerDataListener, bool> listener in listeners)
			{
				if (logs.Count > 0 || !listener.Value)
				{
					active.Add(listener.Key);
				}
			}
			foreach (IPlayerDataListener listener in active)
			{
				listener.OnPlayerDataProcessBegin(player);
			}
			List<IPlayerDataListener> listening = new List<IPlayerDataListener>(active);
			foreach (ProtoMiniLog log in logs)
			{
				for (int i = log.trials.Count - 1; i >= 0 && listening.Count > 0; i--)
				{
					listening.RemoveAll(listener => !listener.OnPlayerDataProcessTrial(player, log.trials[i], log));
				}
			}
			foreach (IPlayerDataListener listener in active)
			{
				listener.OnPlayerDataProcessEnd(player);
			}
		}
	}
}
