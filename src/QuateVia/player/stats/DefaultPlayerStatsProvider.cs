using System;
using System.Collections.Generic;
using QuateVia.player.alerts;
using QuateVia.game;
using QuateVia.Protobuf.Logging;
using UnityEngine;

namespace QuateVia.player.stats
{
	/// <summary>
	/// Base of the editions' statistics providers.
	/// </summary>
	public abstract class DefaultPlayerStatsProvider : IPlayerStatsProvider
	{
		/// <summary>
		/// The overview key of the newest log file of the last processing.
		/// </summary>
		private const string PROCESSED_LOG_KEY = "statsNewestLog";

		public bool showCorrectPercentageSorting { get; set; }

		/// <summary>
		/// The version stored in ProgressOverview.PlayerStatsVersion once this provider's stats
		/// have been processed.
		/// </summary>
		protected abstract int CurrentStatsVersion { get; }

		public abstract void OnPlayerDataProcessBegin(Player player);

		public abstract bool OnPlayerDataProcessTrial(Player player, ProtoMiniLogTrial trial, ProtoMiniLog log);

		public abstract void OnPlayerDataProcessEnd(Player player);

		public abstract List<PlayerManagerExpandedElement.BasicStatRow> GetBasicStatRows(Player player);

		public abstract List<PlayerManagerExpandedElement.AlertRow> GetAlertRows(Player player);

		public bool SupportsAlerts()
		{
			return true;
		}

		/// <summary>
		/// Runs the edition's PlayerDataProcessor on the player when forced, when the stored stats
		/// are of another version, or when the player has a log newer than the last run; then
		/// saves the overview and calls back, with false when the processing failed.
		/// </summary>
		public void UpdatePlayerStatsIfRequired(Player player, Action<bool> callback, bool forceUpdate)
		{
			bool success = true;
			try
			{
				if (player.progressOverview == null)
				{
					player.LoadLocalProgressOverview();
				}
				else if (player.Alerts == null)
				{
					player.LoadAlerts();
				}
				string newestLog = player.MiniLogs.GetNewestMiniLogName();
				if (forceUpdate || player.progressOverview.PlayerStatsVersion != CurrentStatsVersion
					|| newestLog != player.progressOverview.GetString(PROCESSED_LOG_KEY, null))
				{
					GameSettings.PlayerDataProcessor.ProcessPlayer(player);
					player.progressOverview.SetString(PROCESSED_LOG_KEY, newestLog);
					player.UpdateProgressOverview();
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				success = false;
			}
			callback(success);
		}

		/// <summary>
		/// The highest level among the player's alerts.
		/// </summary>
		public PlayerAlertLevel GetPlayerAlertLevel(Player player)
		{
			PlayerAlertLevel level = PlayerAlertLevel.NoAlert;
			if (player.Alerts == null)
			{
				return level;
			}
			foreach (KeyValuePair<string, Alert> alert in player.Alerts.GetAlertsAsList())
			{
				if (alert.Value != null && alert.Value.AlertLevel > level)
				{
					level = alert.Value.AlertLevel;
				}
			}
			return level;
		}

		public int GetPlayerAlertsCount(Player player)
		{
			if (player.Alerts == null)
			{
				return 0;
			}
			int count = 0;
			foreach (KeyValuePair<string, Alert> alert in player.Alerts.GetAlertsAsList())
			{
				if (alert.Value != null)
				{
					count++;
				}
			}
			return count;
		}

		public virtual bool SupportsPlayerMainProgress()
		{
			return false;
		}

		public virtual float GetPlayerMainProgress(Player player)
		{
			return 0f;
		}

		public virtual string GetPlayerMainProgressText(Player player)
		{
			return null;
		}
	}
}
