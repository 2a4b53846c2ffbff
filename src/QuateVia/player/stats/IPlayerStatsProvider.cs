using System;
using System.Collections.Generic;
using QuateVia.player.alerts;

namespace QuateVia.player.stats
{
	/// <summary>
	/// The statistics and alerts an edition shows in the player manager.
	/// </summary>
	public interface IPlayerStatsProvider : IPlayerDataListener
	{
		/// <summary>
		/// Whether the player manager shows the "correct %" sort button.
		/// </summary>
		bool showCorrectPercentageSorting { get; set; }

		/// <summary>
		/// Whether the player manager shows the alert level sort button.
		/// </summary>
		bool SupportsAlerts();

		/// <summary>
		/// Processes the player's data again when forced or when the stored stats are out of date,
		/// then calls the callback once with the result, possibly later.
		/// </summary>
		void UpdatePlayerStatsIfRequired(Player player, Action<bool> callback, bool forceUpdate);

		PlayerAlertLevel GetPlayerAlertLevel(Player player);

		int GetPlayerAlertsCount(Player player);

		bool SupportsPlayerMainProgress();

		/// <summary>
		/// The player's main progress as a fraction from 0 to 1.
		/// </summary>
		float GetPlayerMainProgress(Player player);

		string GetPlayerMainProgressText(Player player);

		List<PlayerManagerExpandedElement.BasicStatRow> GetBasicStatRows(Player player);

		List<PlayerManagerExpandedElement.AlertRow> GetAlertRows(Player player);
	}
}
