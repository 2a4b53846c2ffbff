// The player manager's scenes: PlayerManager (the module on its canvas with the card list, the
// tabs, the action panels, the sort controls and the group list) and PlayerManagerExpandedCard
// (the expanded card, loaded additively). Each holds the objects PlayerManager,
// PlayerManagerSort and PlayerManagerExpandedElement look up or bind. Written for this project.
using QuateVia.player.alerts;
using QuateVia.playerselector;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace QuateVia.Host
{
	public static partial class Scenes
	{
		static void RegisterPlayerManagerScenes()
		{
			EngineHost.RegisterScene(SceneName.PlayerManager.ToString(), PlayerManagerScene);
			EngineHost.RegisterScene(PlayerManager.EXPANDED_CARD_SCENE, ExpandedCardScene);
		}

		/// <summary>
		/// The player manager: the camera whose colour follows the tab, and the canvas with the
		/// module. The sorting panel starts active, since the module finds its sort controls at
		/// start; the action panels, the cards and the dialogs follow the tab and the mode.
		/// </summary>
		static void PlayerManagerScene()
		{
			Camera camera = new GameObject("MainCamera").AddComponent<Camera>();
			Transform canvas = UI<Canvas>("Canvas", null).transform;
			canvas.GetComponent<Canvas>().worldCamera = Game.GetGUICamera();
			PlayerManager manager = canvas.gameObject.AddComponent<PlayerManager>();
			Bind(manager, "mainCanvasGroup", canvas.gameObject.AddComponent<CanvasGroup>());
			manager.mainCamera = camera;
			manager.playersBackColor = new Color(0.2f, 0.4f, 0.6f);
			manager.archivedPlayersBackColor = new Color(0.4f, 0.4f, 0.4f);
			manager.groupsBackColor = new Color(0.2f, 0.5f, 0.3f);
			manager.playerCardPrefab = (GameObject)Resources.Load("PlayerCard");
			manager.groupCardPrefab = (GameObject)Resources.Load("GroupCard");

			manager.playersTabObjects = new[] { Tab("PlayersTab", canvas, () => manager.SwitchToPlayersTab(true), "playersTabHighlight") };
			manager.groupsTabObjects = new[] { Tab("GroupsTab", canvas, manager.SwitchToGroupsTab, "groupsTabHighlight") };
			manager.archiveTabObjects = new[] { Tab("ArchiveTab", canvas, manager.SwitchToArchiveTab, "archiveTabHighlight") };

			Transform actions = UI("actionPanel", canvas).transform;
			Button("sortingButton", actions, manager.ToggleSortingPanel);
			Button("selectAllButton", actions, manager.SelectAllPlayers);
			Button("exitSelectionButton", actions, manager.ExitSelectionMode);
			Button("archiveButton", actions, manager.ArchiveSelectedPlayers);
			Button("groupSelectorButton", actions, manager.OpenPlayerGroupAssignmentDialog);
			Button("sharePlayersButton", actions, manager.OpenPlayerSharingDialog);
			manager.archiveViewActionButtons = UI("archiveViewActionButtons", UI("archiveViewActionPanel", canvas).transform).transform;
			Button("unarchiveButton", manager.archiveViewActionButtons, manager.ArchiveSelectedPlayers);
			Transform groupActions = UI("groupActionPanel", canvas).transform;
			Button("newPlayerGroupButton", groupActions, manager.CreateNewPlayerGroup);
			Button("removePlayerGroupButton", groupActions, manager.ConfirmDeleteGroups);
			Button("sharePlayerGroupButton", groupActions, manager.OpenGroupSharingDialog);

			Transform sorting = UI("sortingPanel", canvas).transform;
			manager.firstSort = Sort(sorting, PlayerManagerSort.SortField.PlayerName, 1, "Name");
			Sort(sorting, PlayerManagerSort.SortField.PlayTime, -1, "Play time");
			Sort(sorting, PlayerManagerSort.SortField.CreationDate, -1, "Created");
			Sort(sorting, PlayerManagerSort.SortField.LastPlayedDate, -1, "Last played");
			Bind(manager, "correctPercentageSortButton", Sort(sorting, PlayerManagerSort.SortField.TotalCorrectPercentage, -1, "Correct %").gameObject);
			Bind(manager, "alertLevelSortButton", Sort(sorting, PlayerManagerSort.SortField.AlertLevel, -1, "Alerts").gameObject);

			manager.scrollRect = UI<ScrollRect>("PlayersScroll", canvas);
			manager.PlayersList = UI("PlayersList", manager.scrollRect.transform).GetComponent<RectTransform>();

			// The group list fills itself in OnEnable, so it is enabled once its fields are set.
			GameObject groupsObject = UI("PlayerGroupList", canvas);
			groupsObject.SetActive(false);
			manager.playerGroupList = Fill(groupsObject.AddComponent<PlayerGroupList>());
			TMP_Dropdown dropdown = manager.playerGroupList.groupsDropdown;
			dropdown.captionText = UI<TextMeshProUGUI>("caption", dropdown.transform);
			dropdown.onValueChanged.AddListener(manager.playerGroupList.GroupChanged);
			UnityEvent<long> changed = new PlayerGroupChangedEvent();
			changed.AddListener(manager.OnPlayerGroupChanged);
			Bind(manager.playerGroupList, "onPlayerGroupChanged", changed);
			groupsObject.SetActive(true);

			Button("ExitButton", canvas, () => Open("PlayerManagerExitMenu"));
			Fill(manager);
		}

		/// <summary>A tab button with its highlight.</summary>
		static GameObject Tab(string name, Transform parent, UnityAction onClick, string highlight)
		{
			GameObject tab = Button(name, parent, onClick).gameObject;
			UI(highlight, tab.transform);
			return tab;
		}

		static PlayerManagerSort Sort(Transform parent, PlayerManagerSort.SortField field, int direction, string text)
		{
			Button button = Button(field.ToString(), parent);
			PlayerManagerSort sort = button.gameObject.AddComponent<PlayerManagerSort>();
			sort.sortField = field;
			sort.defaultSortDirection = direction;
			sort.buttonText = UI<TextMeshProUGUI>("buttonText", button.transform);
			sort.buttonText.text = text;
			button.onClick.AddListener(sort.OnClick);
			return sort;
		}

		/// <summary>
		/// The expanded card's canvas (the card screen) with the card, the placeholder card
		/// (inactive), and the card's close and settings buttons, its extra texts, the rows and
		/// the row models.
		/// </summary>
		static void ExpandedCardScene()
		{
			Transform canvas = UI<Canvas>("ExpandedCardCanvas", null).transform;
			PlayerManagerExpandedElement card = CardLook(UI<PlayerManagerExpandedElement>("ExpandedCard", canvas));
			ProgressBar(card);
			GameObject dummy = Object.Instantiate((GameObject)Resources.Load("PlayerCard"));
			dummy.name = "DummyPlayerCard";
			dummy.transform.SetParent(canvas, false);
			dummy.SetActive(false);
			card.dummyPlayerCard = dummy.GetComponent<PlayerManagerElement>();

			card.statRowModel = RowModel("statRowModel", card.transform, "label", "value", "tooltip");
			card.alertRowModel = RowModel("alertRowModel", card.transform, "label", "tooltip");
			UI<Image>("levelIcon", card.alertRowModel.transform);
			Button("CloseButton", card.transform, card.CloseExpandedCard);
			Button("settingsButton", card.transform, card.OpenPlayerSettings);
			Fill(card, "selectionToggle", "statsButton", "dynamicFieldArea", "dynamicFieldName", "dynamicFieldValue");
		}

		/// <summary>The colours of a card by its alert level: the Image on the card and the alert
		/// icons.</summary>
		internal static T CardLook<T>(T card) where T : PlayerManagerElement
		{
			card.gameObject.AddComponent<Image>();
			Bind(card, "normalBGColor", new Color(0.95f, 0.95f, 0.95f));
			Bind(card, "mediumAlertBGColor", new Color(1f, 0.95f, 0.7f));
			Bind(card, "highAlertBGColor", new Color(1f, 0.8f, 0.8f));
			Bind(card, "alertIcons", Resources.Load<AlertIconsCollection>("AlertIcons"));
			return card;
		}

		internal static void ProgressBar(PlayerManagerElement card) =>
			UI<TextMeshProUGUI>("progressText", UI<Slider>("progressBar", card.transform).transform);

		/// <summary>An inactive row model (or a row prefab) with the named texts.</summary>
		internal static GameObject RowModel(string name, Transform parent, params string[] texts)
		{
			GameObject row = UI(name, parent);
			foreach (string text in texts) UI<TextMeshProUGUI>(text, row.transform);
			row.SetActive(false);
			return row;
		}
	}
}
