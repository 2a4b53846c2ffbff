using System;
using System.Collections.Generic;
using Prime31.GoKitLite;
using QuateVia.game;
using QuateVia.player.alerts;
using QuateVia.player.stats;
using QuateVia.ui.menus;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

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

	[Header("Expanded card")]
	public TMP_Text createdTimeText;
	public TMP_Text playTimeText;
	/// <summary>
	/// The statistics and alert rows are made under this.
	/// </summary>
	public RectTransform statRows;
	/// <summary>
	/// Row models with "label", "value" and "tooltip" texts; an alert row also has a "levelIcon".
	/// Graph and custom alert rows use the prefab their row names.
	/// </summary>
	public GameObject statRowModel;
	public GameObject alertRowModel;
	[SerializeField]
	private GameObject settingsButton;

	private Vector3 homePosition;
	private bool homePositionSet;
	private int moveTweenID;

	/// <summary>
	/// Fills the expanded card from the given card's player, with the statistics and alert rows
	/// of the edition's stats provider. The manager may be null.
	/// </summary>
	public void SetupExpandedCard(PlayerManager manager, PlayerManagerElement card)
	{
		Init(card.playerRef, null);
		this.manager = manager;

		createdTimeText.text = createdTimeStr;
		playTimeText.text = GetPlayTimeString(playTimeValue);
		settingsButton.SetActive(PlayerSettingsMenu.HaveSettingsForPlayer(playerRef));

		for (int i = statRows.childCount - 1; i >= 0; i--)
		{
			DestroyImmediate(statRows.GetChild(i).gameObject);
		}

		IPlayerStatsProvider stats = GameSettings.PlayerStatsProvider;
		if (stats == null)
		{
			return;
		}

		List<BasicStatRow> rows = stats.GetBasicStatRows(playerRef);
		if (rows != null)
		{
			foreach (BasicStatRow row in rows)
			{
				GraphRow graph = row as GraphRow;
				if (graph != null)
				{
					AddRow(Resources.Load<GameObject>(graph.prefabName), graph.graphData.yName, null, null);
				}
				else
				{
					AddRow(statRowModel, row.label, row.value, row.tooltip);
				}
			}
		}

		List<AlertRow> alerts = stats.GetAlertRows(playerRef);
		if (alerts != null)
		{
			foreach (AlertRow alert in alerts)
			{
				CustomAlertRow custom = alert as CustomAlertRow;
				// A custom (letter mistakes) row shows the letters.
				GameObject row = custom != null
					? AddRow(Resources.Load<GameObject>(custom.prefabName), custom.alert.AdditionalInfo, null, alert.tooltip)
					: AddRow(alertRowModel, alert.text, null, alert.tooltip);
				// Only medium and high alerts have an icon colour; lower ones show no icon.
				Transform icon = row.transform.Find("levelIcon");
				if (icon != null)
				{
					icon.gameObject.SetActive(alert.alertLevel >= PlayerAlertLevel.MediumAlert);
					if (alert.alertLevel >= PlayerAlertLevel.MediumAlert)
					{
						icon.GetComponent<Image>().color = alert.alertLevel == PlayerAlertLevel.HighAlert ? alertIcons.highAlert.color : alertIcons.mediumAlert.color;
					}
				}
			}
		}
	}

	/// <summary>
	/// Makes a row from the model under the rows; its texts that are not given are hidden.
	/// </summary>
	private GameObject AddRow(GameObject model, string label, string value, string tooltip)
	{
		GameObject row = Instantiate(model);
		row.SetActive(true);
		row.transform.SetParent(statRows, false);
		SetRowText(row, "label", label);
		SetRowText(row, "value", value);
		SetRowText(row, "tooltip", tooltip);
		return row;
	}

	private static void SetRowText(GameObject row, string name, string text)
	{
		Transform child = row.transform.Find(name);
		if (child != null)
		{
			child.gameObject.SetActive(!string.IsNullOrEmpty(text));
			child.GetComponent<TMP_Text>().text = text;
		}
	}

	/// <summary>
	/// Moves the card from the given position to its place and dims the player manager behind it.
	/// </summary>
	public void AnimateIn(Vector3 fromPosition)
	{
		if (!homePositionSet)
		{
			homePosition = transform.position;
			homePositionSet = true;
		}

		if (manager != null)
		{
			manager.DimBackground();
		}

		GoKitLite.instance.stopTween(moveTweenID);
		transform.position = fromPosition;
		moveTweenID = GoKitLite.instance.positionTo(transform, 0.3f, homePosition).setEaseFunction(GoKitLiteEasing.Cubic.EaseOut).getId();
	}

	/// <summary>
	/// Closes the card: the player manager's screen behind it is restored and the card hidden,
	/// then OnExpandedCardClosed is raised.
	/// </summary>
	public void CloseExpandedCard()
	{
		GoKitLite.instance.stopTween(moveTweenID);
		if (homePositionSet)
		{
			transform.position = homePosition;
		}

		if (manager != null)
		{
			manager.RestoreBackground();
			manager.ExpandCard(null);
		}

		if (OnExpandedCardClosed != null)
		{
			OnExpandedCardClosed();
		}
	}

	/// <summary>
	/// Opens the settings of the card's player; a change of the content language is shown on the
	/// cards of the player manager.
	/// </summary>
	public void OpenPlayerSettings()
	{
		MenuManager.Instance.SwitchMenu("PlayerSettingsMenu", delegate(GameObject menu)
		{
			PlayerSettingsMenu settings = menu.GetComponent<PlayerSettingsMenu>();
			settings.CurrentPlayer = playerRef;
			settings.ManagerRef = manager;
		});
	}
}
