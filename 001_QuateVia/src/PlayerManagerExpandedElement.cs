using System;
using System.Collections.Generic;
using QuateVia.player.alerts;
using QuateVia.player.stats;
using UnityEngine;

/// <summary>
/// The expanded player card with the player's statistics, graphs and alerts.
/// </summary>
public class PlayerManagerExpandedElement : PlayerManagerElement
{
	/// <summary>
	/// A label and value row of the statistics list; a row without value is a heading.
	/// </summary>
	public class BasicStatRow
	{
		public string label;
		public string value;
		public string tooltip;

		public BasicStatRow(string label, string value, string tooltip)
		{
			this.label = label;
			this.value = value;
			this.tooltip = tooltip;
		}
	}

	/// <summary>
	/// A statistics row drawn as a graph with the named prefab.
	/// </summary>
	public class GraphRow : BasicStatRow
	{
		public string prefabName;
		public GraphData graphData;

		public GraphRow(string prefabName, GraphData graphData) : base(null, null, null)
		{
			this.prefabName = prefabName;
			this.graphData = graphData;
		}
	}

	public class AlertRow
	{
		public string text;
		public PlayerAlertLevel alertLevel;
		public DateTime timestamp;
		public string tooltip;

		public AlertRow(string text, PlayerAlertLevel alertLevel, DateTime timestamp, string tooltip)
		{
			this.text = text;
			this.alertLevel = alertLevel;
			this.timestamp = timestamp;
			this.tooltip = tooltip;
		}
	}

	/// <summary>
	/// An alert row drawn with the named prefab from a custom alert.
	/// </summary>
	public class CustomAlertRow : AlertRow
	{
		public LetterMistakesAlert alert;
		public string prefabName;

		public CustomAlertRow(LetterMistakesAlert alert, string prefabName, string tooltip) : base(null, alert.AlertLevel, alert.Timestamp, tooltip)
		{
			this.alert = alert;
			this.prefabName = prefabName;
		}
	}

	/// <summary>
	/// The placeholder card of the card scene.
	/// </summary>
	public PlayerManagerElement dummyPlayerCard;

	public event Action OnExpandedCardClosed;

	/// <summary>
	/// Fills the expanded card from the given card. The manager may be null.
	/// </summary>
	public void SetupExpandedCard(PlayerManager manager, PlayerManagerElement card)
	{
		throw new NotImplementedException();
	}

	public void AnimateIn(Vector3 fromPosition)
	{
		throw new NotImplementedException();
	}

	public void CloseExpandedCard()
	{
		throw new NotImplementedException();
	}
}
