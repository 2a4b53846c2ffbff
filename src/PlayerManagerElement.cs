/*
 * Shows one row of a player manager list, either for a single player or for a player group, and
 * sorts those rows. An Init overload copies the player's or group's data into the row's texts,
 * icons, colours and sort keys, and wires its click and selection handlers to the owning
 * PlayerManager. Clicks and toggle changes then call back into that manager to expand a card or to
 * switch between normal and selection modes. PlayerManagerComparison orders row Transforms by the
 * sort keys that Init stored, and UpdateDynamicField shows the value of the active sort field on
 * the row.
 */
using System;
using System.Collections.Generic;
using QuateVia.player;
using QuateVia.player.alerts;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Compares two list rows through the PlayerManagerElement on each Transform, so every Transform
/// passed in is expected to carry that component.
/// </summary>
internal class PlayerManagerComparison : IComparer<Transform>
{
    private PlayerManagerSort.SortField field;
    /// <summary>
    /// The result of each key comparison is multiplied by this value, so 1 keeps ascending order
    /// and -1 turns it into descending order.
    /// </summary>
    private int direction;

    public PlayerManagerComparison(PlayerManagerSort.SortField field, int direction)
    {
        this.field = field;
        this.direction = direction;
    }

    /// <summary>
    /// The result comes from comparing one sort key chosen by field. None compares every pair as
    /// equal, and any field not listed also returns 0.
    /// </summary>
    public int Compare(Transform item1, Transform item2)
    {
        PlayerManagerElement element1 = item1.GetComponent<PlayerManagerElement>();
        PlayerManagerElement element2 = item2.GetComponent<PlayerManagerElement>();

        switch(field)
        {
            case (PlayerManagerSort.SortField.None):
                return 0;
            case (PlayerManagerSort.SortField.PlayerName):
                return element1.playerName.CompareTo(element2.playerName) * direction;
            case (PlayerManagerSort.SortField.PlayTime):
                // PlayTime sorts by the level time that is displayed on the card, not by
                // playTimeValue.
                return element1.levelTimeValue.CompareTo(element2.levelTimeValue) * direction;
            case (PlayerManagerSort.SortField.CreationDate):
                return element1.createdTimeValue.CompareTo(element2.createdTimeValue) * direction;
            case (PlayerManagerSort.SortField.LastPlayedDate):
                return element1.lastPlayedTimeValue.CompareTo(element2.lastPlayedTimeValue) * direction;
            case (PlayerManagerSort.SortField.TotalCorrectPercentage):
                return element1.totalCorrectPercentage.CompareTo(element2.totalCorrectPercentage) * direction;
            // Rows with the same alert level are ordered by their alert count. For example, two
            // MediumAlert rows with 3 and 5 alerts compare as -1 when direction is 1.
            case (PlayerManagerSort.SortField.AlertLevel):
                if(element1.AlertLevel == element2.AlertLevel)
                {
                    return element1.AlertCount.CompareTo(element2.AlertCount) * direction;
                }
                else
                {
                    return element1.AlertLevel.CompareTo(element2.AlertLevel) * direction;
                }
        }

        return 0;
    }
}

public class PlayerManagerElement : MonoBehaviour
{
    public enum ElementType
    {
        PlayerCard,
        GroupCard
    }


    /// <summary>
    /// Day.month.year with leading zeros. For example, 5 March 2021 becomes "05.03.2021".
    /// </summary>
    private const string dateFormat = "dd.MM.yyyy";

    /// <summary>
    /// For a group card this stays 0, because the group overload of Init never sets it.
    /// </summary>
    public long playerID { get; protected set; }
    public Player playerRef { get; protected set; }
    public PlayerGroup groupRef { get; protected set; }

    [SerializeField]
    [Header("Alert level colors")]
    private Color normalBGColor = Color.black;
    [SerializeField]
    private Color mediumAlertBGColor = Color.black;
    [SerializeField]
    private Color highAlertBGColor = Color.black;

    public Image icon;
    [SerializeField]
    protected Image sharedIcon;
    public TMP_Text nameText;
    private string _playerName;
    public string playerName
    {
        get
        {
            return _playerName;
        }
        protected set
        {
            this._playerName = value;
            nameText.text = value;
        }
    }

    /// <summary>
    /// Milliseconds
    /// </summary>
    public long playTimeValue { get; protected set; }
    public long levelTimeValue { get; protected set; }
    public DateTime lastPlayedTimeValue { get; protected set; }
    public DateTime createdTimeValue { get; protected set; }

    public string createdTimeStr { get; protected set; }
    public string lastPlayedTimeStr { get; protected set; }

    public float totalCorrectPercentage { get; protected set; }

    public TMP_Text idText;
    public TMP_Text levelPlayTime;
    public TMP_Text lastPlayedTime;
    public TMP_Text contentLanguageText;
    public Toggle selectionToggle;
    [SerializeField]
    protected Slider progressBar;
    [SerializeField]
    protected TMP_Text progressText;
    [SerializeField]
    protected Button statsButton;
    public string progressTextStr  { get; protected set; }

    [Header("Dynamic field")]
    public GameObject dynamicFieldArea;
    public TMP_Text dynamicFieldName;
    public TMP_Text dynamicFieldValue;
    
    [SerializeField]
    private Image alertIcon;
    [SerializeField]
    protected AlertIconsCollection alertIcons;
    
    private bool _isShared = false;
    public bool isShared
    {
        get
        {
            return _isShared;
        }
        protected set
        {
            _isShared = value;
            if (sharedIcon != null)
            {
                sharedIcon.gameObject.SetActive(value);
            }
        }
    }

    public ElementType elementType { get; private set; }

    protected PlayerManager manager;

    private PlayerAlertLevel alertLevel;
    /// <summary>
    /// The setter records the level and recolours the row. It sets the background Image on this
    /// same GameObject and, if one is assigned, sets the alert icon's visibility and tint.
    /// </summary>
    public PlayerAlertLevel AlertLevel
    {
        get 
        {
            return this.alertLevel;
        }
        set
        {
            alertLevel = value;

            Color bgColor;
            bool showAlertIcon = false;
            Color alertColor = Color.white;

            // NoAlert, LowAlert and any unlisted level all use the normal background with the icon
            // hidden. Only MediumAlert and HighAlert show the icon, tinted in the colour of the
            // matching icon from alertIcons.
            switch (alertLevel)
            {
                case PlayerAlertLevel.NoAlert:
                case PlayerAlertLevel.LowAlert:
                default:
                    bgColor = normalBGColor;
                    showAlertIcon = false;
                    break;
                
                case PlayerAlertLevel.MediumAlert:
                    bgColor = mediumAlertBGColor;
                    showAlertIcon = true;
                    alertColor = this.alertIcons.mediumAlert.color;
                    break;

                case PlayerAlertLevel.HighAlert:
                    bgColor = highAlertBGColor;
                    showAlertIcon = true;
                    alertColor = alertIcons.highAlert.color;
                    break;
            }

            this.GetComponent<Image>().color = bgColor;

            if (alertIcon != null)
            {
                alertIcon.gameObject.SetActive(showAlertIcon);
                alertIcon.color = alertColor;
            }
        }
    }

    /// <summary>
    /// The number of alerts
    /// </summary>
    public int AlertCount { get; private set; }
    
    private CanvasGroup canvasGroup;
    /// <summary>
    /// The CanvasGroup is looked up on first access and cached. If this object has none, the lookup
    /// is repeated on every access.
    /// </summary>
    public CanvasGroup CanvasGroup
    {
        get
        {
            if (canvasGroup == null)
            {
                canvasGroup = this.GetComponent<CanvasGroup>();
            }

            return canvasGroup;
        }
    }

    public float ProgressValue
    {
        get
        {
            return progressBar.value;
        }
        set
        {
            progressBar.value = value;
        }
    }


    public bool ProgressBarVisible
    {
        get
        {
            return progressBar.gameObject.activeSelf;
        }
        set
        {
            progressBar.gameObject.SetActive(value);
        }
    }

    /// <summary>
    /// A new row starts unselected, and its dynamic field is hidden until a sort field is applied.
    /// </summary>
    protected virtual void Awake()
    {
        if (selectionToggle != null)
        {
            selectionToggle.isOn = false;
        }
        UpdateDynamicField(PlayerManagerSort.SortField.None, null);
    }

    protected virtual void OnDestroy()
    {
    }

    /// <summary>
    /// Sets the row up as a group card. Group cards get a name, an ID, a member count and no
    /// alerts, and their stats button is hidden.
    /// </summary>
    public void Init(PlayerGroup group, PlayerManager manager)
    {
        elementType = ElementType.GroupCard;
        this.manager = manager;
        this.groupRef = group;
        isShared = group.isShared;
        this.SetID(group.groupID);
        this.AlertLevel = PlayerAlertLevel.NoAlert;
        this.AlertCount = 0;
        this.playerName = group.groupName;

        dynamicFieldValue.SetText("{0}", group.count);

        if (selectionToggle != null)
        {
            // The handler is removed before it is added so that calling Init again on the same row
            // does not register it twice.
            selectionToggle.onValueChanged.RemoveListener(this.SelectionToggled);
            selectionToggle.onValueChanged.AddListener(this.SelectionToggled);
        }

        Button button = this.GetComponent<Button>();
        // The lambda cannot be removed on its own, so every click listener is cleared first.
        // Otherwise a reused row would call CardClicked once for each earlier Init.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() =>
        {
            this.CardClicked(false);
        });
        this.statsButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sets the row up as a player card. It copies the sort keys and display strings from the
    /// player and its progress overview, and it wires the click handlers only when a manager is
    /// given.
    /// </summary>
    public void Init(Player player, PlayerManager manager)
    {
        elementType = ElementType.PlayerCard;
        this.playerRef = player;
        this.playerID = player.playerID;
        isShared = player.isShared;
        this.manager = manager;

        createdTimeValue = player.createdTimeStamp;
        var progressOverview = player.progressOverview;
         
        lastPlayedTimeValue = progressOverview.lastPlayedTimeStamp;
        totalCorrectPercentage = progressOverview.totalCorrectPercentage;

        // The alert and progress values come from the stats provider when one is set. Without a
        // provider, the row shows no alert and hides the progress bar.
        if (QuateVia.game.GameSettings.PlayerStatsProvider != null)
        {
            this.AlertLevel = QuateVia.game.GameSettings.PlayerStatsProvider.GetPlayerAlertLevel(player);
            this.AlertCount = QuateVia.game.GameSettings.PlayerStatsProvider.GetPlayerAlertsCount(player);
            // The bar's visibility is assigned first and then read back, so the progress value and
            // text are fetched only when the provider supports main progress.
            this.ProgressBarVisible = QuateVia.game.GameSettings.PlayerStatsProvider.SupportsPlayerMainProgress();
            if (this.ProgressBarVisible)
            {
                this.ProgressValue = QuateVia.game.GameSettings.PlayerStatsProvider.GetPlayerMainProgress(player);
                this.progressTextStr = QuateVia.game.GameSettings.PlayerStatsProvider.GetPlayerMainProgressText(player);
                this.progressText.text = this.progressTextStr;
            }
        }
        else
        {
            this.AlertLevel = QuateVia.player.alerts.PlayerAlertLevel.NoAlert;
            this.AlertCount = 0;
            this.ProgressValue = 0f;
            this.ProgressBarVisible = false;
            this.progressTextStr = null;
        }

        // The content language label is shown only when the progress overview holds a non-empty
        // value under this key. Otherwise the label is cleared and hidden.
        if (!string.IsNullOrEmpty(progressOverview.GetString("immigrantContentLang", null)))
        {
            contentLanguageText.text = progressOverview.GetString("immigrantContentLang", null);
            contentLanguageText.gameObject.SetActive(true);
        }
        else
        {
            contentLanguageText.text = string.Empty;
            contentLanguageText.gameObject.SetActive(false);
        }

        SetID(playerID);

        playerName = player.playerName;

        createdTimeStr = GetDateString(createdTimeValue);
        lastPlayedTimeStr = GetDateString(lastPlayedTimeValue);

        playTimeValue = progressOverview.totalPlayTime;
        levelTimeValue = progressOverview.totalLevelTime;

        levelPlayTime.text = GetPlayTimeString(levelTimeValue);

        lastPlayedTime.text = lastPlayedTimeStr;

        // With a null manager the row gets no click or toggle handlers, because CardClicked and
        // SelectionToggled both dereference the manager.
        if (manager != null)
        {
            if (selectionToggle != null)
            {
                selectionToggle.onValueChanged.RemoveListener(this.SelectionToggled);
                selectionToggle.onValueChanged.AddListener(this.SelectionToggled);
            }
            Button button = this.GetComponent<Button>();
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                this.CardClicked(false);
            });
            this.statsButton.onClick.RemoveAllListeners();
            this.statsButton.onClick.AddListener(() =>
            {
                this.CardClicked(true);
            });
        }

        if (player.Thumbnail != null)
        {
            // Builds a sprite that covers the whole thumbnail, with its pivot at the bottom-left
            // corner and one pixel per unit.
            Sprite sprite = Sprite.Create(player.Thumbnail, new Rect(0, 0, player.Thumbnail.width, player.Thumbnail.height), Vector2.zero, 1f, 0, SpriteMeshType.FullRect);

            icon.sprite = sprite;
            icon.enabled = true;
        }
        else
        {
            // With no thumbnail the icon is disabled until a later Init brings one.
            icon.enabled = false;
        }
    }

	/// <summary>
	/// The ID label is shown only when cheats are enabled or the build is a debug build, and its
	/// text is set only while it is shown.
	/// </summary>
	protected void SetID(long id)
	{
		idText.gameObject.SetActive(QuateVia.Ekapeli.CheatsEnabled || QuateVia.Game.IsDebugBuild);
		if (idText.gameObject.activeSelf)
		{
			idText.text = id.ToString();
		}
	}

	/// <summary>
	/// Returns hours and minutes from one hour up, and rounded-up minutes below that. For example,
	/// 5,400,000 ms is 1.5 hours, giving "1h 30m". 90,000 ms is 1.5 minutes, giving "2m", and 0 ms
	/// gives "0m".
	/// </summary>
	public static string GetPlayTimeString(long milliseconds)
    {
        TimeSpan t = TimeSpan.FromMilliseconds(milliseconds);
        if (t.TotalHours >= 1)
        {
            return string.Format("{0}h {1}m", (int)t.TotalHours, Mathf.RoundToInt(t.Minutes));
        }
        else
        {
            return string.Format("{0}m", Mathf.CeilToInt((float)t.TotalMinutes));
        }
    }

    /// <summary>
    /// A default DateTime (0 ticks) or any year before 2010 counts as no date, giving "-".
    /// </summary>
    private static string GetDateString(DateTime dateTime)
    {
        if (dateTime.Ticks == 0 || dateTime.Year < 2010)
        {
            return "-";
        }
        else
        {
            // UtcNow minus Now is the local offset with its sign reversed. For example, at UTC+2
            // it is -2 hours, so subtracting it moves the stamp 2 hours later.
            TimeSpan offset = DateTime.UtcNow - DateTime.Now;
            dateTime -= offset; // Convert stamp to local time
            return dateTime.ToString(dateFormat);
        }
    }

    /// <summary>
    /// forceExpand comes from the stats button, and it expands a player card in any mode. A plain
    /// click expands in normal mode and flips the selection toggle in selection mode. A group card
    /// reacts only in selection mode, and there it only flips its toggle.
    /// </summary>
    protected virtual void CardClicked(bool forceExpand)
    {
        if (elementType == ElementType.PlayerCard)
        {
            if (forceExpand || manager.CurrentMode == PlayerManager.PlayerManagerMode.Normal)
            {
                manager.ExpandCard(this);
            }
            else if (!forceExpand && manager.CurrentMode == PlayerManager.PlayerManagerMode.Selection)
            {
                // Toggle
                selectionToggle.isOn = !selectionToggle.isOn;
            }
        }
        else
        {
            if (manager.CurrentMode == PlayerManager.PlayerManagerMode.Selection)
            {
                // Changing isOn raises onValueChanged, so SelectionToggled then runs and updates
                // the manager's mode.
                selectionToggle.isOn = !selectionToggle.isOn;
            }
        }       
    }

    /// <summary>
    /// Selecting any card puts the manager into selection mode. A deselection leaves that mode only
    /// when the manager counts no selected players.
    /// </summary>
    private void SelectionToggled(bool selected)
    {
        if (selected)
        {
            manager.CurrentMode = PlayerManager.PlayerManagerMode.Selection;
        }
        else if (manager.CountSelectedPlayers() <= 0)
        {
            // The last player was deselected
            manager.CurrentMode = PlayerManager.PlayerManagerMode.Normal;
        }
    }

    /// <summary>
    /// Shows a label and a value on the row only for sort fields whose values are not already
    /// visible on the card, namely the creation date and the correct percentage. Rows without a
    /// dynamic area are left as they are.
    /// </summary>
    internal void UpdateDynamicField(PlayerManagerSort.SortField fieldType, string sortFieldText)
    {
        if (dynamicFieldArea == null)
        {
            return;
        }

        bool show = true;
        switch (fieldType)
        {
            case PlayerManagerSort.SortField.None:
            case PlayerManagerSort.SortField.PlayerName:
            case PlayerManagerSort.SortField.PlayTime:
            case PlayerManagerSort.SortField.LastPlayedDate:
            case PlayerManagerSort.SortField.AlertLevel:
                show = false;
                break;

            case PlayerManagerSort.SortField.CreationDate:
                dynamicFieldName.text = sortFieldText;
                dynamicFieldValue.text = this.createdTimeStr;
                break;

            case PlayerManagerSort.SortField.TotalCorrectPercentage:
                dynamicFieldName.text = sortFieldText;
                // The stored percentage is treated as a fraction. For example, 0.873 becomes 87.3,
                // which rounds to 87 and is shown as "87%".
                dynamicFieldValue.text = string.Format("{0}%", Mathf.RoundToInt(this.totalCorrectPercentage * 100f));
                break;

            // Unknown sort fields hide the area and log an error instead of showing stale text.
            default:
                show = false;
                Debug.LogError("Unhandled field type: " + fieldType);
                break;
        }

        dynamicFieldArea.SetActive(show);
    }
}
