using System;
using QuateVia.Protobuf.Logging;

namespace QuateVia.player.alerts
{
	/// <summary>
	/// Alerts when the player has not played for a while: from MEDIUM_DAYS days since the last
	/// played level a medium alert, from HIGH_DAYS days a high one. Reads the overview's last
	/// played time, so it needs no trials.
	/// </summary>
	public class LastPlayedAlertProcessor : IPlayerDataListener
	{
		private const string KEY = "lastPlayed";
		private const int MEDIUM_DAYS = 7;
		private const int HIGH_DAYS = 14;

		public LastPlayedAlertProcessor()
		{
		}

		public void OnPlayerDataProcessBegin(Player player)
		{
		}

		public bool OnPlayerDataProcessTrial(Player player, ProtoMiniLogTrial trial, ProtoMiniLog log)
		{
			return false;
		}

		public void OnPlayerDataProcessEnd(Player player)
		{
			DateTime last = player.progressOverview.lastPlayedTimeStamp;
			int days = (int)(DateTime.UtcNow - last).TotalDays;
			PlayerAlertLevel level = days >= HIGH_DAYS ? PlayerAlertLevel.HighAlert : days >= MEDIUM_DAYS ? PlayerAlertLevel.MediumAlert : PlayerAlertLevel.NoAlert;
			player.Alerts.SetAlert(KEY, level, days.ToString(), last);
		}
	}
}
