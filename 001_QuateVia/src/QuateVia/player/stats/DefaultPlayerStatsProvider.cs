using System;
using System.Collections.Generic;
using QuateVia.player.alerts;
using QuateVia.Protobuf.Logging;

namespace QuateVia.player.stats
{
	/// <summary>
	/// Base of the editions' statistics providers.
	/// </summary>
	public abstract class DefaultPlayerStatsProvider : IPlayerStatsProvider
	{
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

		public void UpdatePlayerStatsIfRequired(Player player, Action<bool> callback, bool forceUpdate)
		{
			throw new NotImplementedException();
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
