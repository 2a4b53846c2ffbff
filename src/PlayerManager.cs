/*
 * Drives a Unity screen that lists the current user's active players, archived players or player
 * groups as cards instantiated under one list transform, and lets the user select, sort, archive,
 * assign, share or delete them. Tab switches all pass through ShowTabContents, which rebuilds the
 * cards, recolours the camera background and reapplies the sort saved per user in PlayerPrefs.
 * Archive state lives in a static list of player IDs read from the user's archived group, with a
 * fallback to an older one-ID-per-line file, and written back to that group and, for non-local
 * users, to the server. Tapping a card may refresh stats before showing an expanded card taken
 * from a scene loaded additively in Awake. Archiving, group deletion and group sharing all reuse
 * the elementsBeingProcessed buffer.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;
using System.IO.IsolatedStorage;
using System.Collections.Generic;
using QuateVia;
using QuateVia.connection;
using game = QuateVia.game;
using QuateVia.files;
using QuateVia.player;
using QuateVia.playerselector;
using QuateVia.user;
using Prime31.GoKitLite;
using QuateVia.ui.menus;
using TMPro;
using UnityEngine.SceneManagement;

/// <summary>
/// Screen module derived from GameModule; its ExitModule override returns true unconditionally.
/// </summary>
public class PlayerManager : GameModule
{
	/// <summary>
	/// Selection mode makes the archive, unarchive, group selector and share buttons interactable
	/// through UpdateButtonsState, and Normal mode disables them.
	/// </summary>
	public enum PlayerManagerMode
	{
		Normal,
		Selection
	}

	/// <summary>
	/// Each tab has its own highlight object, and the CurrentTab setter turns on exactly the
	/// matching one.
	/// </summary>
	public enum PlayerManagerTab
	{
		PlayersTab,
		GroupsTab,
		ArchiveTab
	}

	/// <summary>
	/// In ListPlayers, ALL counts as showing archived players, but only ACTIVE and ARCHIVED filter
	/// cards against the archived ID list.
	/// </summary>
	private enum PlayerType
	{
		ALL,
		ACTIVE,
		ARCHIVED
	}

	/// <summary>
	/// Loaded additively by LoadExpandedCardScene; its first root object with a Canvas becomes
	/// expandedCardScreen.
	/// </summary>
	public const string EXPANDED_CARD_SCENE = "PlayerManagerExpandedCard";

	[Header("Player Manager")]
	public GameObject playerCardPrefab;
	public GameObject groupCardPrefab;

	public RectTransform PlayersList;

	public PlayerGroupList playerGroupList;

	// Optional sorting buttons
	[Header("Optional Sorting Buttons")]
	[SerializeField] private GameObject correctPercentageSortButton;
	[SerializeField] private GameObject alertLevelSortButton;

	// Sidebar tabs

	[Header("Sidebar Tabs")]
	public GameObject[] playersTabObjects;
	public GameObject playersTabHighlight;
	public GameObject[] groupsTabObjects;
	public GameObject groupsTabHighlight;
	public GameObject[] archiveTabObjects;
	public GameObject archiveTabHighlight;
	public GameObject newPlayerGroupButton;
	public GameObject removePlayerGroupButton;
	public GameObject sharePlayerGroupButton;

	/// <summary>
	/// Static, so it outlives this component and can be read by IsArchived without an instance. It
	/// is null until ReadArchivedPlayers runs and again after ResetArchivedList, and the add paths
	/// skip IDs that are already present.
	/// </summary>
	private static List<long> archivedPlayerIDs;

	/// <summary>
	/// The cards currently listed, in creation order rather than display order. Each tab change
	/// clears and refills it, and every selection count and bulk action reads it.
	/// </summary>
	private List<PlayerManagerElement> playerElements = new List<PlayerManagerElement>();
	/// <summary>
	/// Set by ListPlayers and read by ArchiveSelectedPlayers to decide between archiving and
	/// unarchiving.
	/// </summary>
	private bool showingArchivedPlayers;
	/// <summary>
	/// Every PlayerManagerSort found in the scene during Start. ChooseSortingField and
	/// SaveSortingOrder search it.
	/// </summary>
	private PlayerManagerSort[] sortFields;

	/// <summary>
	/// Fallback sorter used when no saved or active sorter matches.
	/// </summary>
	public PlayerManagerSort firstSort;

	/// <summary>
	/// Every assignment, even of the same value, hides the sorting panel and refreshes button
	/// interactability.
	/// </summary>
	public PlayerManagerMode CurrentMode
	{
		get { return currentMode; }
		set
		{
			currentMode = value;
			sortingPanel.SetActive(false);
			UpdateButtonsState();
		}
	}
	public PlayerManagerTab CurrentTab
	{
		get { return currentTab; }
		set
		{
			currentTab = value;
			playersTabHighlight.SetActive(value == PlayerManagerTab.PlayersTab);
			groupsTabHighlight.SetActive(value == PlayerManagerTab.GroupsTab);
			archiveTabHighlight.SetActive(value == PlayerManagerTab.ArchiveTab);
		}
	}

	public ScrollRect scrollRect;

	[Header("Upper Panels")]
	public GameObject sortingPanel;
	public GameObject actionPanel;
	public GameObject archiveViewActionPanel;
	public Transform archiveViewActionButtons;
	public GameObject groupActionPanel;
	public GameObject sortingButton;
	public GameObject selectAllButton;
	public GameObject archiveButton;
	public GameObject unarchiveButton;
	public GameObject sharePlayersButton;
	public GameObject groupSelectorButton;

	[Header("Background")]
	public Camera mainCamera;
	public Color playersBackColor;
	public Color archivedPlayersBackColor;
	public Color groupsBackColor;
	/// <summary>
	/// Canvas alpha target when dimmed, and also the lower bound that the dim and restore tweens
	/// clamp the alpha to before starting.
	/// </summary>
	[SerializeField] private float mainCanvasFade = 0.7f;

	/// <summary>
	/// Shared buffer for the bulk operation in progress: archiving, unarchiving, group deletion and
	/// group sharing. GetSelectedElements refills it in place.
	/// </summary>
	private List<PlayerManagerElement> elementsBeingProcessed = new List<PlayerManagerElement>();
	public static bool PasswordVerifiedPriorEntering;

	[SerializeField] private CanvasGroup mainCanvasGroup;

	[SerializeField]
    [Space(14)]
    private GameObject progressIndicator;

    /// <summary>
    /// Both stay null until LoadExpandedCardScene finds them, and ExpandCard ignores requests until
    /// then.
    /// </summary>
    private GameObject expandedCardScreen;
    private PlayerManagerExpandedElement expandedCard;
    /// <summary>
    /// True from the start of ArchivePlayers or UnArchivePlayers until ArchiveAnimationRoutine
    /// finishes, so a second archive request in that window is dropped.
    /// </summary>
    private bool currentlyArchiving;
    /// <summary>
    /// Completion and failure counts for the server callbacks of PerformDeleteGroups.
    /// </summary>
    private int elementsProcessed;
    private int elementsProcessedWithErrors;
    /// <summary>
    /// Zero means no dim or restore tween is running, because each tween's completion handler
    /// resets it.
    /// </summary>
    private int backgroundDimTweenID = 0;

    /// <summary>
    /// Starts as Selection, but Start assigns Normal through the property so that the button states
    /// are applied.
    /// </summary>
    private PlayerManagerMode currentMode = PlayerManagerMode.Selection;

    private PlayerManagerTab currentTab;

    /// <summary>
    /// Combined with the user ID by GetUserSettingsKey; for a user ID of 42 the key becomes
    /// "playerManagerSorting_42".
    /// </summary>
    private const string SETTING_KEY_SORTING_ORDER = "playerManagerSorting";
    private const string SETTING_KEY_SORTING_DIR = "playerManagerSortingDir";
	/// <summary>
	/// Read only by ReadArchivedPlayersOld when migrating old save data.
	/// </summary>
	private const string archivedPlayersFileName = "ArchivedPlayers";

    /// <summary>
    /// Waits for the additive load, takes the first root object that has a Canvas, finds the
    /// expanded element beneath it including inactive children, and hides both. If either lookup
    /// fails it logs and stops, leaving the fields null so ExpandCard keeps ignoring taps.
    /// </summary>
    private IEnumerator LoadExpandedCardScene()
    {
		yield return SceneManager.LoadSceneAsync(EXPANDED_CARD_SCENE, LoadSceneMode.Additive);

		Scene cardScene = SceneManager.GetSceneByName(EXPANDED_CARD_SCENE);

		foreach (GameObject obj in cardScene.GetRootGameObjects())
		{
			Canvas canvas = obj.GetComponent<Canvas>();
			if (canvas != null)
			{
				// Points the loaded scene's canvas at this game's GUI camera.
				canvas.worldCamera = Game.GetGUICamera();
				expandedCardScreen = obj;
				break;
			}
		}

		if (expandedCardScreen == null)
        {
			Debug.LogError("Didn't find our expanded card canvas!");
			yield break;
        }

		expandedCard = expandedCardScreen.GetComponentInChildren<PlayerManagerExpandedElement>(true);
		if (expandedCard == null)
        {
			Debug.LogError("Didn't find the expanded card instance!");
			yield break;
        }

		expandedCardScreen.SetActive(false);
		expandedCard.gameObject.SetActive(false);

		// A dummyPlayerCard still present in the loaded scene is destroyed and its reference
		// cleared.
		if (expandedCard.dummyPlayerCard != null)
        {
			print("destroying dummy card..");
			Destroy(expandedCard.dummyPlayerCard.gameObject);
			expandedCard.dummyPlayerCard = null;
        }
	}

	/// <summary>
	/// Starts the scene load as early as possible; taps that arrive before it finishes are ignored
	/// by ExpandCard.
	/// </summary>
	private void Awake()
	{
		StartCoroutine(LoadExpandedCardScene());
	}

	/// <summary>
	/// The order matters here. sortFields must be filled before SwitchToPlayersTab reaches
	/// ChooseSortingField, and ReadArchivedPlayers must run before ListPlayers calls
	/// archivedPlayerIDs.Contains.
	/// </summary>
	void Start()
	{
		correctPercentageSortButton.SetActive(game.GameSettings.PlayerStatsProvider != null && game.GameSettings.PlayerStatsProvider.showCorrectPercentageSorting);
		alertLevelSortButton.SetActive(game.GameSettings.PlayerStatsProvider != null && game.GameSettings.PlayerStatsProvider.SupportsAlerts());

		sortFields = FindObjectsOfType<PlayerManagerSort>();

		CurrentMode = PlayerManagerMode.Normal;

		ReadArchivedPlayers();

		progressIndicator.SetActive(false);

		// Hides the expanded card if the scene has already loaded; otherwise ExpandCard only logs
		// and returns.
		ExpandCard(null);

		// Passing false skips SaveSortingOrder, so the sort stored on an earlier visit is not
		// overwritten before ChooseSortingField reads it.
		SwitchToPlayersTab(false);

		if (UserHandler.Instance.CurrentUser.isLocal)
        {
            // Local user doesn't get access to groups functionality
            SetGroupButtonsVisibility(false);

            foreach (GameObject groupTab in groupsTabObjects)
            {
                groupTab.SetActive(false);
            }
        }

		// Create our UI buttons
		GameObject button = Instantiate(selectAllButton);
		// Copies of the select-all and sorting buttons go into the archive action bar. Because
		// each is moved to sibling index 0 in turn, the sorting copy ends up first and the
		// select-all copy second. Passing false keeps each copy's local layout values.
		button.transform.SetParent(archiveViewActionButtons, false);
		button.transform.SetSiblingIndex(0);

		button = Instantiate(sortingButton);
		button.transform.SetParent(archiveViewActionButtons, false);
		button.transform.SetSiblingIndex(0);
	}

	/// <summary>
	/// Saves the sort, removes the Escape handler that ExpandCard may have added, and stops a
	/// running dim tween, but only while GoKitLite still has an instance.
	/// </summary>
	void OnDestroy()
	{
		SaveSortingOrder();
		GInput.OnEscapePressedEvent -= OnEscPressed;

		if (backgroundDimTweenID > 0 && GoKitLite.HasInstance)
		{
			GoKitLite.instance.stopTween(backgroundDimTweenID);
			backgroundDimTweenID = 0;
		}
	}

	/// <summary>
	/// The archive, unarchive and group selector buttons must be assigned; the three share and
	/// remove buttons are optional and null-checked.
	/// </summary>
	void UpdateButtonsState()
	{
		bool selection = (CurrentMode == PlayerManagerMode.Selection);

		archiveButton.GetComponent<Button>().interactable = selection;
		unarchiveButton.GetComponent<Button>().interactable = selection;
		groupSelectorButton.GetComponent<Button>().interactable = selection;
		
		if (sharePlayersButton != null)
		{
			sharePlayersButton.GetComponent<Button>().interactable = selection;
		}

		if (removePlayerGroupButton != null)
		{
			removePlayerGroupButton.GetComponent<Button>().interactable = selection;
		}
		
		if (sharePlayerGroupButton != null)
		{
			sharePlayerGroupButton.GetComponent<Button>().interactable = selection;
		}
	}

	/// <summary>
	/// Every button here is optional and is skipped when unassigned.
	/// </summary>
	void SetGroupButtonsVisibility(bool active)
	{
		if (groupSelectorButton != null)
		{
			groupSelectorButton.SetActive(active);
		}

		if (newPlayerGroupButton != null)
		{
			newPlayerGroupButton.SetActive(active);
		}

		if (removePlayerGroupButton != null)
		{
			removePlayerGroupButton.SetActive(active);
		}
		
		if (sharePlayerGroupButton != null)
		{
			sharePlayerGroupButton.SetActive(active);
		}

		if (sharePlayersButton != null)
		{
			sharePlayersButton.SetActive(active);
		}
	}

	/// <summary>
	/// Saves the current sort only for user-initiated switches; Start passes false.
	/// </summary>
	public void SwitchToPlayersTab(bool userInitiated)
	{
		if (userInitiated)
		{
			SaveSortingOrder();
		}

		actionPanel.SetActive(true);
		groupActionPanel.SetActive(false);

		ShowTabContents(PlayerManagerTab.PlayersTab);
	}

	/// <summary>
	/// Also hides archiveViewActionPanel explicitly, because ListGroups never touches that panel
	/// while ListPlayers does.
	/// </summary>
	public void SwitchToGroupsTab()
	{
		SaveSortingOrder();

		actionPanel.SetActive(false);
		archiveViewActionPanel.SetActive(false);
		groupActionPanel.SetActive(true);

		ShowTabContents(PlayerManagerTab.GroupsTab);
	}

	public void SwitchToArchiveTab()
	{
		SaveSortingOrder();

		actionPanel.SetActive(true);
		groupActionPanel.SetActive(false);

		ShowTabContents(PlayerManagerTab.ArchiveTab);
	}

	/// <summary>
	/// CurrentTab is set first because ChooseSortingField reads it to skip sorting on the groups
	/// tab. The archive tab always hides the group buttons, and the other two tabs hide them only
	/// for local users.
	/// </summary>
	void ShowTabContents(PlayerManagerTab tab)
	{
		CurrentTab = tab;

		switch (CurrentTab)
		{
			case PlayerManagerTab.PlayersTab:
				ListPlayers(PlayerType.ACTIVE);
				mainCamera.backgroundColor = playersBackColor;
				SetGroupButtonsVisibility(!UserHandler.Instance.CurrentUser.isLocal);
				break;
			case PlayerManagerTab.ArchiveTab:
				ListPlayers(PlayerType.ARCHIVED);
				mainCamera.backgroundColor = archivedPlayersBackColor;
				SetGroupButtonsVisibility(false);
				break;
			case PlayerManagerTab.GroupsTab:
				ListGroups();
				mainCamera.backgroundColor = groupsBackColor;
				SetGroupButtonsVisibility(!UserHandler.Instance.CurrentUser.isLocal);
				break;
		}

		ChooseSortingField();
	}

	/// <summary>
	/// Escape handler that returns true only when it closed a visible expanded card, and false
	/// otherwise.
	/// </summary>
	private bool OnEscPressed()
	{
		if (expandedCard != null && expandedCardScreen != null && expandedCardScreen.activeInHierarchy && expandedCard.gameObject.activeInHierarchy)
		{
			expandedCard.CloseExpandedCard();
			return true;
		}

		return false;
	}

	/// <summary>
	/// A null card closes the expanded view and unsubscribes from Escape. Otherwise it shows the
	/// overlay with the card still hidden while stats refresh, and the active progress indicator
	/// doubles as the busy flag that drops further taps.
	/// </summary>
	public void ExpandCard(PlayerManagerElement card)
	{
		if (progressIndicator.activeSelf)
		{
			// Already busy, so ignore this request..
			return;
		}

		if (expandedCard == null || expandedCardScreen == null)
		{
			Debug.Log("The expanded card is not yet loaded, ignoring..");
			return;
		}

		if (card == null)
		{
			GInput.OnEscapePressedEvent -= OnEscPressed;
			expandedCardScreen.SetActive(false);
			expandedCard.gameObject.SetActive(false);

			return;
		}

		progressIndicator.SetActive(true);
		expandedCardScreen.SetActive(true);
		expandedCard.gameObject.SetActive(false);

		StartCoroutine(UpdatePlayerStatsRoutine(card, card.playerRef));
	}

	/// <summary>
	/// With a player and a stats provider, it asks the provider to update if required and shows the
	/// card from the callback. Without either, it shows the card at once. In both cases the Escape
	/// handler is subscribed and the indicator switched off when the card appears.
	/// </summary>
	IEnumerator UpdatePlayerStatsRoutine(PlayerManagerElement card, Player player)
	{
		if (player != null && game.GameSettings.PlayerStatsProvider != null)
		{
			// Lets one frame pass after ExpandCard switched the indicator on, before the provider
			// is called.
			yield return null;

			// False leaves it to the provider to decide whether an update is needed.
			bool forceUpdate = false;
			game.GameSettings.PlayerStatsProvider.UpdatePlayerStatsIfRequired(player, delegate (bool success)
				{
					if (!success)
                    {
						Debug.LogError("Failed to update stats for player " + player.playerName + " / " + player.playerID + "!");
                    }

					// This callback may arrive after the screen is hidden. The card is only shown
					// if the expanded card still exists and this object is active; the progress
					// indicator goes off either way.
					if (expandedCard != null && gameObject.activeSelf)
					{
						// Re-initialises the list card so it reflects the refreshed stats before
						// the expanded card copies it.
						card.Init(player, this);

						GInput.OnEscapePressedEvent += OnEscPressed;
						expandedCard.gameObject.SetActive(true);
						expandedCard.SetupExpandedCard(this, card);
						expandedCard.AnimateIn(card.transform.position);
					}

					progressIndicator.SetActive(false);

				}, forceUpdate);

			// Ends here so the immediate display path below runs only when no update was
			// requested.
			yield break;
		}

		GInput.OnEscapePressedEvent += OnEscPressed;
		expandedCard.gameObject.SetActive(true);
		expandedCard.SetupExpandedCard(this, card);
		expandedCard.AnimateIn(card.transform.position);

		progressIndicator.SetActive(false);
	}

	/// <summary>
	/// Stops any running tween and clamps the alpha into [mainCanvasFade, 1]; an alpha of 0.5 with
	/// a fade of 0.7 jumps to 0.7. It then tweens to mainCanvasFade over 1 second with a cubic
	/// ease-out and stores the tween id.
	/// </summary>
	public void DimBackground()
    {
		if (backgroundDimTweenID > 0 && GoKitLite.HasInstance)
        {
			GoKitLite.instance.stopTween(backgroundDimTweenID);
        }

		mainCanvasGroup.alpha = Mathf.Clamp(mainCanvasGroup.alpha, mainCanvasFade, 1f);

		FloatTweenProperty property = new FloatTweenProperty(mainCanvasGroup, "alpha", mainCanvasFade);
		var tween = GoKitLite.instance.propertyTween(property, 1f).setEaseFunction(GoKitLiteEasing.Cubic.EaseOut);
		tween.setCompletionHandler(
			delegate(Transform t) {
				backgroundDimTweenID = 0;
			}
		);

		backgroundDimTweenID = tween.getId();
	}

	/// <summary>
	/// Mirror of DimBackground that tweens the canvas alpha back to 1 with the same clamp, duration
	/// and easing.
	/// </summary>
	public void RestoreBackground()
	{
		if (backgroundDimTweenID > 0 && GoKitLite.HasInstance)
        {
			GoKitLite.instance.stopTween(backgroundDimTweenID);
        }

		mainCanvasGroup.alpha = Mathf.Clamp(mainCanvasGroup.alpha, mainCanvasFade, 1f);

		FloatTweenProperty property = new FloatTweenProperty(mainCanvasGroup, "alpha", 1f);
		var tween = GoKitLite.instance.propertyTween(property, 1f).setEaseFunction(GoKitLiteEasing.Cubic.EaseOut);
		tween.setCompletionHandler(
			delegate(Transform t) {
				backgroundDimTweenID = 0;
			}
		);

		backgroundDimTweenID = tween.getId();
	}

	/// <summary>
	/// Rebuilds the card list for active or archived players. It resets the mode, swaps the archive
	/// and unarchive buttons and the action panels, destroys the old cards, and creates a card for
	/// each non-null player whose archive state matches the requested type.
	/// </summary>
	void ListPlayers(PlayerType playerType)
	{
		showingArchivedPlayers = (playerType == PlayerType.ALL || playerType == PlayerType.ARCHIVED);

		archiveButton.SetActive(playerType == PlayerType.ACTIVE);
		unarchiveButton.SetActive(playerType == PlayerType.ARCHIVED);

		CurrentMode = PlayerManagerMode.Normal;

		playerElements.Clear();

		archiveViewActionPanel.SetActive(playerType == PlayerType.ARCHIVED);
		actionPanel.SetActive(playerType != PlayerType.ARCHIVED);

		// Destroy existing players from list
		for (int i = PlayersList.childCount - 1; i >= 0; i--)
		{
			// DestroyImmediate removes the children now. Destroy would leave them attached until
			// the end of the frame, and the Sort called later in the same ShowTabContents would
			// then detach and reorder the dead cards too.
			DestroyImmediate(PlayersList.GetChild(i).gameObject);
		}

		IEnumerable<Player> players;
		if (playerType == PlayerType.ARCHIVED)
		{
			// Archived cards come from the archived group's IDs; an ID that GetPlayer cannot
			// resolve is skipped.
			PlayerGroup archivedPlayers = UserHandler.Instance.CurrentUser.LoadArchivedGroup();
			List<Player> list = new List<Player>();

			for (int i = 0; i < archivedPlayers.playerIDs.Count; i++)
			{
				Player p = archivedPlayers.GetPlayer(archivedPlayers.playerIDs[i]);
				if (p != null)
				{
					list.Add(p);
				}
			}

			players = list;
		}
		else
		{
			players = UserHandler.Instance.CurrentUser.CurrentGroup.iterablePlayers;
		}

		foreach (Player player in players)
		{
			if (player == null)
			{
				continue;
			}

			bool playerIsArchived = archivedPlayerIDs.Contains(player.playerID);

			// For example, a player ID present in archivedPlayerIDs is left out of the active list
			// even though the current group still contains it.
			if ((playerType == PlayerType.ACTIVE && playerIsArchived) || (playerType == PlayerType.ARCHIVED && !playerIsArchived))
			{
				// Player is already archived but wasn't taken out of the group or vice versa..
				continue;
			}

			if (player != null)
			{
				// Progress data is loaded on demand the first time a player is listed.
				if (player.progressOverview == null)
				{
					player.LoadLocalProgressOverview();
				}

				GameObject playerObj = Instantiate(playerCardPrefab) as GameObject;
				PlayerManagerElement pmElement = playerObj.GetComponent<PlayerManagerElement>();
				pmElement.Init(player, this);

				playerObj.transform.SetParent(PlayersList, false);
				playerElements.Add(pmElement);
			}

		}
	}

	/// <summary>
	/// Rebuilds the list with one card per group, ordered by a culture-sensitive comparison of
	/// group names. Default and archived groups are excluded, and ChooseSortingField later skips
	/// sorting on this tab.
	/// </summary>
	void ListGroups()
	{
		CurrentMode = PlayerManagerMode.Normal;

		sortingPanel.SetActive(false);

		playerElements.Clear();

		// Destroy existing cards from list
		for (int i = PlayersList.childCount - 1; i >= 0; i--)
		{
			DestroyImmediate(PlayersList.GetChild(i).gameObject);
		}

		List<PlayerGroup> playerGroups = UserHandler.Instance.CurrentUser.GetAllPlayerGroups();
		playerGroups.Sort(delegate(PlayerGroup a, PlayerGroup b)
		{
			return a.groupName.CompareTo(b.groupName);
		});

		foreach (PlayerGroup group in playerGroups)
		{
			if (group.isDefaultOrArchived)
			{
				// Default and archived groups are not shown
				continue;
			}

			GameObject groupObj = Instantiate(groupCardPrefab) as GameObject;
			PlayerManagerElement pmElement = groupObj.GetComponent<PlayerManagerElement>();
			pmElement.Init(group, this);

			groupObj.transform.SetParent(PlayersList, false);
			playerElements.Add(pmElement);
		}

	}

	/// <summary>
	/// Counts toggled cards of either kind, so the group actions use it as well.
	/// </summary>
	public int CountSelectedPlayers()
	{
		int count = 0;

		for (int i = 0; i < playerElements.Count; i++)
		{
			if (playerElements[i].selectionToggle.isOn)
			{
				count++;
			}
		}

		return count;
	}

	/// <summary>
	/// Clears the given list before refilling it, so it always holds exactly the current selection.
	/// </summary>
	void GetSelectedElements(ref List<PlayerManagerElement> selection)
	{
		selection.Clear();
		for (int i = 0; i < playerElements.Count; i++)
		{
			if (playerElements[i].selectionToggle.isOn)
			{
				selection.Add(playerElements[i]);
			}
		}
	}

	/// <summary>
	/// Selects every card unless all are already selected, in which case it clears them all. For
	/// example, 3 of 5 selected leads to all 5 on, and 5 of 5 leads to all off. With no cards, 0
	/// &lt; 0 fails and nothing changes.
	/// </summary>
	public void SelectAllPlayers()
	{
		int count = CountSelectedPlayers();
		bool isOn = (count >= 0 && count < playerElements.Count) ? true : false;

		for (int i = 0; i < playerElements.Count; i++)
		{
			playerElements[i].selectionToggle.isOn = isOn;
		}
	}

	public void ToggleSortingPanel()
	{
		sortingPanel.SetActive(!sortingPanel.activeSelf);
	}

	public void ExitSelectionMode()
	{
		for (int i = 0; i < playerElements.Count; i++)
		{
			playerElements[i].selectionToggle.isOn = false;
		}

		CurrentMode = PlayerManagerMode.Normal;
	}

	/// <summary>
	/// The selected IDs are collected inside the callback, when the dialog is ready, so they
	/// reflect the toggles at that moment; the earlier count only sets the list capacity.
	/// </summary>
	public void OpenPlayerGroupAssignmentDialog()
	{
		int selectedCount = CountSelectedPlayers();

		if (selectedCount > 0)
		{
			MenuManager.Instance.SwitchMenu("PlayerGroupAssignDialog", delegate(GameObject dialog) {
				List<long> selection = new List<long>(selectedCount);

				for (int i = 0; i < playerElements.Count; i++)
				{
					if (playerElements[i].selectionToggle.isOn)
					{
						selection.Add(playerElements[i].playerID);
					}
				}

				PlayerGroupAssignDialog grouping = dialog.GetComponent<PlayerGroupAssignDialog>();
				grouping.SelectedPlayers = selection;
				grouping.ShowDefaultGroup = false;
				grouping.Manager = this;
				grouping.DialogPurpose = PlayerGroupAssignDialog.GroupDialogType.PlayerGroupAssignment;
			});
		}

	}

	/// <summary>
	/// Same pattern as the group assignment dialog, but the dialog is configured to share players.
	/// </summary>
	public void OpenPlayerSharingDialog()
	{
		int selectedCount = CountSelectedPlayers();

		if (selectedCount > 0)
		{
			MenuManager.Instance.SwitchMenu("ShareDialog", delegate(GameObject dialog) {
				List<long> selection = new List<long>(selectedCount);

				for (int i = 0; i < playerElements.Count; i++)
				{
					if (playerElements[i].selectionToggle.isOn)
					{
						selection.Add(playerElements[i].playerID);
					}
				}

				SharePlayersDialog sharing = dialog.GetComponent<SharePlayersDialog>();
				sharing.SelectedIDs = selection;
				sharing.DialogPurpose = SharePlayersDialog.ShareDialogType.SharePlayers;
			});
		}
	}

	/// <summary>
	/// Unlike the player dialogs, the group IDs are gathered before the menu switch, from each
	/// selected card's groupRef, which only group cards from the groups tab provide.
	/// </summary>
	public void OpenGroupSharingDialog()
	{
		int selectedCount = CountSelectedPlayers();

		if (selectedCount > 0)
		{
			GetSelectedElements(ref elementsBeingProcessed);

			List<long> selection = new List<long>(elementsBeingProcessed.Count);

			foreach (PlayerManagerElement pme in elementsBeingProcessed)
			{
				selection.Add(pme.groupRef.groupID);
			}

			MenuManager.Instance.SwitchMenu("ShareDialog", delegate(GameObject dialog) {
				SharePlayersDialog sharing = dialog.GetComponent<SharePlayersDialog>();
				sharing.SelectedIDs = selection;
				sharing.DialogPurpose = SharePlayersDialog.ShareDialogType.SharePlayerGroups;
			});
		}
	}

	/// <summary>
	/// Asks for confirmation and deletes only on a positive answer.
	/// </summary>
	public void ConfirmDeleteGroups()
	{
		int selectedCount = CountSelectedPlayers();

		if (selectedCount > 0)
		{
			MenuManager.Instance.ShowConfirmDialog(Language.Get("playerGroups_removeGroup"), Language.Get("playerGroups_confirmRemoveGroup"), delegate(bool result) {
				if (result)
				{
					PerformDeleteGroups();
				}
			});
		}
	}

	/// <summary>
	/// Opens the progress dialog, resets the counters, and queues one server removal for each
	/// selected card that has a group.
	/// </summary>
	void PerformDeleteGroups()
	{
		ProgressDialogUI.ShowProgressDialog(Language.Get("playerGroups_progressUpdatingGroups"), true);

		elementsProcessed = 0;
		elementsProcessedWithErrors = 0;

		GetSelectedElements(ref elementsBeingProcessed);

		for (int i = 0; i < elementsBeingProcessed.Count; i++)
		{
			PlayerManagerElement element = elementsBeingProcessed[i];

			if (element.groupRef != null)
			{
				// element is declared inside the loop, so each queued delegate captures its own
				// card rather than the last one.
				GameServer.Instance.QueueNetworkCall(delegate() {
					GameServer.Instance.RemovePlayerGroup(element.groupRef, RemoveGroupsCallback);
				});
			}
		}
	}

	/// <summary>
	/// Runs once per queued removal. For example, with 3 groups selected and the second failing,
	/// the third callback brings the processed count to 3, closes the progress dialog, refreshes
	/// the view and shows an error with 1 failure.
	/// </summary>
	void RemoveGroupsCallback(ZalnenorStatusCode result, PlayerGroup group)
	{
		elementsProcessed++;

		if (result != ZalnenorStatusCode.OK)
		{
			Debug.LogError("Failed to remove player group " + group.groupName + "," + group.groupID + " on the server: " + result);
			elementsProcessedWithErrors++;
		}
		else
		{
			Debug.Log(" - Removed group " + group.groupName + ", " + elementsProcessed + "/" + elementsBeingProcessed.Count);
		}

		if (elementsProcessed >= elementsBeingProcessed.Count)
		{
			ProgressDialogUI.CloseProgressDialog();

			Debug.Log("All selected groups removed, errors: " + elementsProcessedWithErrors);

			// Reloads the current group by ID, and falls back to the default group when the load
			// returns null, as it does when that group was one of those removed.
			PlayerGroup currentGroup = UserHandler.Instance.CurrentUser.LoadPlayerGroup(UserHandler.Instance.CurrentUser.CurrentGroup.groupID);
			if (currentGroup == null)
			{
				currentGroup = UserHandler.Instance.CurrentUser.LoadDefaultGroup();
			}

			UserHandler.Instance.CurrentUser.CurrentGroup = currentGroup;
			OnPlayerGroupChanged(currentGroup.groupID);
			playerGroupList.PopulateList();

			if (elementsProcessedWithErrors > 0)
			{
				MenuManager.Instance.ShowErrorDialog(Language.Get("playerGroups_error"), Language.Get("playerGroups_errorUpdatingGroups"));
			}

			elementsBeingProcessed.Clear();
		}
	}

	/// <summary>
	/// Called when current group of a user (groupID) has been changed to other group
	/// </summary>
	public void OnPlayerGroupChanged(long groupID)
	{
		if (Game.IsDebugBuild)
		{
			Debug.Log("PlayerManager: Switching to player group " + groupID);
		}

		SaveSortingOrder();
		ShowTabContents(CurrentTab);
	}

	/// <summary>
	/// Always starts a fresh list and copies the archived group's IDs without duplicates. When the
	/// group is null the list stays empty and no migration is tried. When the group holds no IDs,
	/// the old file is read, and any IDs found there are written back into the group.
	/// </summary>
	static void ReadArchivedPlayers()
	{
		archivedPlayerIDs = new List<long>();

		PlayerGroup archivedPlayers = UserHandler.Instance.CurrentUser.LoadArchivedGroup();

		if (archivedPlayers != null)
		{
			foreach (long playerID in archivedPlayers.playerIDs)
			{
				if (!archivedPlayerIDs.Contains(playerID))
				{
					archivedPlayerIDs.Add(playerID);
				}
			}

			if (archivedPlayerIDs.Count <= 0)
			{
				// Check the old way (save data migration).
				ReadArchivedPlayersOld();

				if (archivedPlayerIDs.Count > 0)
				{
					// We read them from the old way, resave.
					SaveArchivedPlayers();
				}
			}
		}
	}

	/// <summary>
	/// The old file holds one ID per line; lines that do not parse as a long and repeated IDs are
	/// skipped. Any exception is logged and swallowed, keeping whatever IDs were read before it.
	/// </summary>
	static void ReadArchivedPlayersOld()
	{
		try
		{
			FileInfo archivedFile = DataStorage.Instance.GetUserGameFile(UserHandler.Instance.CurrentUser.UserID, archivedPlayersFileName);

			if (archivedFile.Exists)
			{
				string[] lines = FileOperations.ReadTextLines(archivedFile);

				foreach (string line in lines)
				{
					long savedID;

					if (long.TryParse(line, out savedID) && !archivedPlayerIDs.Contains(savedID))
					{
						archivedPlayerIDs.Add(savedID);
					}
				}
			}
		}
		catch (IsolatedStorageException e)
		{
			Debug.Log(e.Message);
		}
		catch (FileNotFoundException fnfe)
		{
			Debug.Log(fnfe.Message);
		}
		catch (IOException ioe)
		{
			Debug.Log(ioe.Message);
		}
		catch (System.Exception e)
		{
			Debug.LogException(e);
		}
	}

	/// <summary>
	/// Makes the archived group match archivedPlayerIDs by removing IDs no longer listed and adding
	/// missing ones, then saves only if something changed. Local users save to file only; others
	/// also queue a server update whose failure is only logged.
	/// </summary>
	static void SaveArchivedPlayers()
	{
		PlayerGroup archivedPlayerGroup = UserHandler.Instance.CurrentUser.LoadArchivedGroup();

		bool saveGroup = false;

		if (archivedPlayerGroup.playerIDs.Count > 0)
		{
			// Let's remove players, who are no longer archived
			for (int i = archivedPlayerGroup.playerIDs.Count - 1; i >= 0; i--)
			{
				long playerID = archivedPlayerGroup.playerIDs[i];

				if (!archivedPlayerIDs.Contains(playerID))
				{
					archivedPlayerGroup.RemovePlayer(playerID);
					saveGroup = true;
				}
			}
		}

		foreach (long playerID in archivedPlayerIDs)
		{
			if (!archivedPlayerGroup.ContainsPlayerID(playerID))
			{
				archivedPlayerGroup.playerIDs.Add(playerID);
				saveGroup = true;
			}
		}

		if (saveGroup)
		{
			if (UserHandler.Instance.CurrentUser.isLocal)
			{
				archivedPlayerGroup.SaveToFile();
			}
			else
			{
				archivedPlayerGroup.SaveToFile();

				GameServer.Instance.QueueNetworkCall(delegate () {
					GameServer.Instance.UpdatePlayerGroup(archivedPlayerGroup, delegate (ZalnenorStatusCode result, PlayerGroup group) {
						if (result != ZalnenorStatusCode.OK)
						{
							Debug.LogError("Failed to update archived players group on the server: " + result);
						}
					});
				});
			}
		}
	}

	/// <summary>
	/// In the active list it asks for confirmation and then archives; in the archived list it
	/// unarchives immediately without asking. Either way the mode returns to Normal, and nothing
	/// happens while an archive run is still animating.
	/// </summary>
	public void ArchiveSelectedPlayers()
	{
		if (currentlyArchiving)
		{
			// Already processing these, ignore
			return;
		}

		GetSelectedElements(ref elementsBeingProcessed);

		if (elementsBeingProcessed.Count <= 0)
		{
			return;
		}

		if (!showingArchivedPlayers)
		{
			MenuManager.Instance.ShowConfirmDialog(Language.Get("playerManager_confirmPlayerDeleteTitle"), Language.Get("playerManager_confirmPlayerDeleteQuestion"), delegate (bool result) {
				if (result)
				{
					ArchivePlayers();
					CurrentMode = PlayerManagerMode.Normal;
				}
			});
		}
		else
		{
			UnArchivePlayers();
			CurrentMode = PlayerManagerMode.Normal;
		}
	}

	/// <summary>
	/// Drops the selected IDs from the static list, syncs the archived group, and then fades out
	/// the cards, which no longer belong in the archived view.
	/// </summary>
	void UnArchivePlayers()
	{
		currentlyArchiving = true;

		for (int i = 0; i < elementsBeingProcessed.Count; i++)
		{
			archivedPlayerIDs.Remove(elementsBeingProcessed[i].playerID);
		}

		SaveArchivedPlayers();

		StartCoroutine(ArchiveAnimationRoutine());
	}

	/// <summary>
	/// Adds each selected ID once, syncs the archived group, and then fades the cards out of the
	/// active view.
	/// </summary>
	void ArchivePlayers()
	{
		currentlyArchiving = true;

		for (int i = 0; i < elementsBeingProcessed.Count; i++)
		{
			PlayerManagerElement element = elementsBeingProcessed[i];

			if (!archivedPlayerIDs.Contains(element.playerID))
			{
				archivedPlayerIDs.Add(element.playerID);
			}
		}

		SaveArchivedPlayers();

		StartCoroutine(ArchiveAnimationRoutine());
	}

	/// <summary>
	/// Loads the list on first use or after ResetArchivedList, which requires a current user.
	/// </summary>
	public static bool IsArchived(long playerID)
    {
		if (archivedPlayerIDs == null)
        {
			ReadArchivedPlayers();
        }

		return archivedPlayerIDs.Contains(playerID);
    }

	/// <summary>
	/// Disables the cards' buttons and toggles, then lowers each card's alpha by 4 per second for
	/// 0.25 seconds, so a fully opaque card reaches 0. At 60 fps that is about 15 frames of roughly
	/// 0.067 each. It then destroys the cards, drops them from playerElements, empties the buffer
	/// and clears currentlyArchiving.
	/// </summary>
	public IEnumerator ArchiveAnimationRoutine()
	{
		for (int i = 0; i < elementsBeingProcessed.Count; i++)
		{
			// Lock the selected players from further actions
			elementsBeingProcessed[i].GetComponent<Button>().enabled = false;
			elementsBeingProcessed[i].GetComponent<Button>().interactable = false;
			elementsBeingProcessed[i].selectionToggle.interactable = false;
		}

		float time = 0;

		while (time < 0.25f)
		{
			for (int i = 0; i < elementsBeingProcessed.Count; i++)
			{
				if (elementsBeingProcessed[i] == null)
				{
					// Destroyed meanwhile, when another tab listed its cards anew.
					continue;
				}

				CanvasGroup fader = elementsBeingProcessed[i].CanvasGroup;

				if (fader.alpha > 0)
				{
					fader.alpha -= 4 * Time.deltaTime;
				}
			}

			time += Time.deltaTime;

			yield return null;
		}

		for (int i = 0; i < elementsBeingProcessed.Count; i++)
		{
			PlayerManagerElement player = elementsBeingProcessed[i];

			if (player != null)
			{
				Destroy(player.gameObject);
			}

			playerElements.Remove(player);
		}

		elementsBeingProcessed.Clear();
		currentlyArchiving = false;
	}

	/// <summary>
	/// Makes the next IsArchived call reload from the current user's archived group.
	/// </summary>
	internal static void ResetArchivedList()
	{
		archivedPlayerIDs = null;
	}

    /// <summary>
    /// Resets every other sorter to 0 so that at most one holds a non-zero value, which
    /// SaveSortingOrder relies on to find the active one. It then sorts and jumps the scroll view
    /// to the top, where 1 is the top, stopping any inertia.
    /// </summary>
    internal void Sort(PlayerManagerSort sorter, int sortDirection, string sortFieldText)
    {
        for (int i = 0; i < sortFields.Length; i++)
        {
            if (sortFields[i] == sorter)
            {
                continue;
            }

            sortFields[i].SetSortValue(0);
        }

        sorter.SetSortValue(sortDirection);

        Sort(sorter.sortField, sorter.sortValue, sortFieldText);

        scrollRect.verticalNormalizedPosition = 1;
        scrollRect.StopMovement();

    }

    /// <summary>
    /// Scopes a PlayerPrefs key to the current user so each user keeps a separate sort.
    /// </summary>
    public static string GetUserSettingsKey(string setting)
    {
        return string.Format("{0}_{1}", setting, UserHandler.Instance.CurrentUser.UserID);
    }

    /// <summary>
    /// Updates each card's dynamic field text first, even when there are too few cards to sort. It
    /// then detaches every child of PlayersList, sorts the transforms and reattaches them in order,
    /// because sibling order decides the layout; the order of playerElements is left unchanged.
    /// </summary>
    void Sort(PlayerManagerSort.SortField fieldType, int direction, string sortFieldText)
    {
        for (int i = playerElements.Count - 1; i >= 0; i--)
        {
            playerElements[i].UpdateDynamicField(fieldType, sortFieldText);
        }

        if (playerElements.Count < 2)
        {
            // No need to sort if 0-1 players...
            return;
        }

        List<Transform> players = new List<Transform>();

        // First move all players to players holder, because getting child
        // index in list is important
        for (int i = PlayersList.childCount - 1; i >= 0; i--)
        {
            players.Add(PlayersList.GetChild(i));
            PlayersList.GetChild(i).SetParent(null, false);
        }

        players.Sort(new PlayerManagerComparison(fieldType, direction));

        for (int i = 0; i < players.Count; i++)
        {
            players[i].SetParent(PlayersList, false);
        }
    }

    /// <summary>
    /// Reads the saved field, defaulting to firstSort's, and uses the matching sorter or firstSort
    /// if none matches. It then reads the saved direction, defaulting to that sorter's own default.
    /// With nothing saved, firstSort is applied in its default direction.
    /// </summary>
    void ChooseSortingField()
    {
        if (CurrentTab == PlayerManagerTab.GroupsTab)
        {
            // Don't do sorting on groups
            return;
        }

        PlayerManagerSort playerSort = firstSort;
        PlayerManagerSort.SortField sortField = (PlayerManagerSort.SortField)PlayerPrefs.GetInt(GetUserSettingsKey(SETTING_KEY_SORTING_ORDER), (int)firstSort.sortField);

        foreach (PlayerManagerSort sorter in sortFields)
        {
            if (sorter.sortField == sortField)
            {
                playerSort = sorter;
                break;
            }
        }

        int sortDir = PlayerPrefs.GetInt(GetUserSettingsKey(SETTING_KEY_SORTING_DIR), playerSort.defaultSortDirection);
        playerSort.sortValue = sortDir;

        Sort(playerSort, sortDir, playerSort.buttonText.text);
    }

    /**
    * Saves the last selections of the sorting.
    */
    void SaveSortingOrder()
    {
        // Picks the first sorter with a non-zero value, or firstSort with whatever value it holds,
        // and writes its field and direction under user-scoped keys before flushing PlayerPrefs.
        PlayerManagerSort playerSort = firstSort;

        foreach (PlayerManagerSort sortField in sortFields)
        {
            if (sortField.sortValue != 0)
            {
                playerSort = sortField;
                break;
            }
        }

        PlayerPrefs.SetInt(GetUserSettingsKey(SETTING_KEY_SORTING_ORDER), (int)playerSort.sortField);
        PlayerPrefs.SetInt(GetUserSettingsKey(SETTING_KEY_SORTING_DIR), playerSort.sortValue);
        PlayerPrefs.Save();
    }

    public override bool ExitModule()
    {
        return true;
    }

	public void ImmigrantLanguageChanged(Player player)
	{
		// Expects the expanded card to be loaded and showing this player; otherwise it logs and
		// changes nothing.
		if (player != expandedCard.playerRef)
        {
            Debug.LogError("Expanded card player doesn't match our player settings player!");
            return;
        }

		string contentLanguage = player.ImmigrantContentLanguage;

		expandedCard.contentLanguageText.text = contentLanguage;

		// Only the first list card for this player is updated.
		for (int i = 0; i < playerElements.Count; i++)
        {
			if (playerElements[i].playerRef == player)
            {
				playerElements[i].contentLanguageText.text = contentLanguage;
				break;
            }
        }
	}

	/// <summary>
	/// Once a group is created, the group list is repopulated, and the cards are re-listed only
	/// while the groups tab is showing so that the new group appears.
	/// </summary>
	public void CreateNewPlayerGroup()
    {
		MenuManager.Instance.SwitchMenu("NewPlayerGroupDialog", delegate (GameObject menu) {
			var createGroupDialog = menu.GetComponent<CreatePlayerGroup>();
			createGroupDialog.OnGroupCreated = delegate
			{
				playerGroupList.PopulateList();

				if (CurrentTab == PlayerManagerTab.GroupsTab)
				{
				    ShowTabContents(CurrentTab);
				}
			};
		});
    }
}
