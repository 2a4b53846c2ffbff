using System;
using QuateVia.Protobuf.Logging;

namespace QuateVia.player.alerts
{
	/// <summary>
	/// Alerts when the player's levels take long: the average time of the latest LEVELS levels
	/// with answers, at least MIN_LEVELS of them, from MEDIUM_MINUTES minutes is a medium alert
	/// and from HIGH_MINUTES a high one.
	/// </summary>
	public class LevelTimeAlertProcessor : IPlayerDataListener
	{
		private const string KEY = "levelTime";
		private const int LEVELS = 10;
		private const int MIN_LEVELS = 3;
		private const float MEDIUM_MINUTES = 5f;
		private const float HIGH_MINUTES = 10f;

		private ProtoMiniLog lastLog;
		private int levels;
		private long totalTime;
		private DateTime latest;

		public LevelTimeAlertProcessor()
		{
		}

		public void OnPlayerDataProcessBegin(Player player)
		{
			lastLog = null;
			levels = 0;
			totalTime = 0;
		}

		public bool OnPlayerDataProcessTrial(Player player, ProtoMiniLogTrial trial, ProtoMiniLog log)
		{
			if (log == lastLog)
			{
				return true;
			}
			if (levels == LEVELS)
			{
				return false;
			}
			if (levels == 0)
			{
				latest = new DateTime(log.timestamp, DateTimeKind.Utc);
			}
			lastLog = log;
			levels++;
			totalTime += log.levelTime;
			return true;
		}

		public void OnPlayerDataProcessEnd(Player player)
		{
			float minutes = levels > 0 ? totalTime / 60000f / levels : 0f;
			PlayerAlertLevel level = PlayerAlertLevel.NoAlert;
			if (levels >= MIN_LEVELS)
			{
				level = minutes >= HIGH_MINUTES ? PlayerAlertLevel.HighAlert : minutes >= MEDIUM_MINUTES ? PlayerAlertLevel.MediumAlert : PlayerAlertLevel.NoAlert;
			}
			player.Alerts.SetAlert(KEY, level, minutes.ToString("0.0"), latest);
		}
	}
}
