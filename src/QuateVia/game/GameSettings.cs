/*
 * Holds process-wide static settings that the rest of the app reads, and LoadSettings fills them
 * for one GameID. It first installs a new LaunchConfig and data storage for that ID. It then
 * replaces the card, shop, reward, online, text, player-creation and logging settings objects and
 * the PlayerDataProcessor with fresh instances that carry their own defaults. A switch on the ID
 * overwrites chosen values and registers stats providers and alert processors on the processor.
 * Static fields that are not rebuilt, such as showFeedbackScreen, minButtonSizeCM, isGame,
 * levelSelection or dimensionSettings, keep whatever an earlier call or their initializer left
 * when the chosen case does not assign them.
 */
using UnityEngine;
using Quatevia.levels;
using QuateVia;
using QuateVia.player;
using QuateVia.levelchooser;
using QuateVia.files;
using QuateVia.adaptation;
using QuateVia.player.stats;
using QuateVia.game;
using QuateVia.game.Reward;
using QuateVia.adaptation.dimension;
using QuateVia.levels;

namespace QuateVia.game
{
    /// <summary>
    /// GameSettings is only used to overwrite default values of the app.
    /// </summary>
    public class GameSettings
    {
        /// <summary>
        /// Only LoadSettings writes the backing field. DimensionDemo and the default case leave it
        /// at its previous value, which is true before any assignment.
        /// </summary>
        public static bool ShowFeedbackScreen { get { return showFeedbackScreen; } }
        private static bool showFeedbackScreen = true;

        /// <summary>
        /// Starts as RADIAL_BOTH. LoadSettings changes it to RADIAL for Card and KirjaintenAanne
        /// and to NONE for MeetFrequencies_evaluationVersion, while Demo_evaluationVersion and the
        /// default case leave the current value.
        /// </summary>
        public static ScoreMeterType ScoreMeterType { get { return scoreMeterType; } }
        private static ScoreMeterType scoreMeterType = ScoreMeterType.RADIAL_BOTH;

        /// <summary>
        /// Stays -1 unless a case sets it. Four case blocks set 10 * 60, which is 600 seconds, and
        /// no case sets it back, so a later call for another ID keeps 600.
        /// </summary>
        public static long SessionLevelTimeSeconds { get { return sessionLevelTimeSeconds; } }
        private static long sessionLevelTimeSeconds = -1;

        private static bool _showNaggingScreen = false;
        /// <summary>
        /// A flag indicating whether to show a nagging screen (ad and purchase game) after 15 minutes.
        /// </summary>
        public static bool showNaggingScreen
        {
            get { return _showNaggingScreen; }
        }

        /// <summary>
		/// If this is set the default sound folder is used for item and instruction sounds, but default sound
		/// for other sounds :(. (call to Sound.Play(letter))
        /// </summary>
        public static string defaultSoundFolder { get; private set; }

        /// <summary>
        /// Minimum sizre of main UI buttons in cm
        /// </summary>
        public static float minButtonSizeCM = 1.35f;

        /// <summary>
        /// Default settings for social media reward screen
        /// </summary>
        public static string[] letterScreenLetters { get; private set; }

        /// <summary>
        /// Settings for the loot box related features
        /// </summary>
        public static NewPlayerReward newPlayerReward { get; private set; }

        /// <summary>
        /// Settings for the reward screen provided to user after completing a level
        /// </summary>
        public static RewardSettings rewardSettings { get; private set; }

		/// <summary>
		/// Gets a value indicating whether show player info menu in main menu
		/// </summary>
        public static bool showPlayerInfoMenu { get; private set; }

        /// <summary>
        /// Default settings for user creation
        /// </summary>
        public static PlayerCreationSettings playerCreation { get; private set; }

        /// <summary>
        /// Card settings
        /// </summary>
        public static CardSettings cardSettings { get; private set; }

        /// <summary>
        /// Shop related settings
        /// </summary>
        public static ShopSettings shopSettings { get; private set; }

        /// <summary>
        /// A flag indicating whether automatic instructor is used (e.g. adaptive saying the instructions).
        /// </summary>
	    public static InstructorType instructorType { get; private set; }

        /// <summary>
        /// On-line related settings
        /// </summary>
        public static OnlineSettings onlineSettings { get; private set; }

        /// <summary>
        /// Text related settings, e.g. default font, Case used in the game.
        /// </summary>
        public static TextSettings textSettings { get; private set; }

        /// <summary>
        /// Logging related settings
        /// </summary>
        public static LoggingSettings logging { get; private set; }


        /// <summary>
        /// To distinguish, if learning app (true) or card game (false)
        /// </summary>
        public static bool isGame = true;

        /// <summary>
        /// Settings specific to Ekapeli applications (both learning game and card game).
        /// </summary>
        static bool _isEkapeli = false;

        /// <summary>
        /// Settings specific to Ekapeli applications (both learning game and card game).
        /// </summary>
        internal static bool isEkapeli { get { return _isEkapeli; } }

        /// <summary>
        /// Settings specific to QuateVia applications (both learning game and card game).
        /// </summary>
        internal static bool isQuateVia { get { return !_isEkapeli; } }

		/// <summary>
		/// Level selection related setting that determine behaviour of the Level Select Scene.
		/// </summary>
        public static LevelSelectionSettings levelSelection { get; private set; }

		#region Adaptation Settings

        /// <summary>
        /// When setting this to null allows user to play unlimited number of extra levels when first assessment level is passed.
        /// 
        /// The value is the time limit in seconds. Default time limit is 3 minutes.
        /// </summary>
        public static ResearchSettings researchSettings { get; private set; }

        /// <summary>
        /// Dimension settings (settings for triggers and limits in sounds and memory level
        /// items.
        /// </summary>
        public static DimensionSettings dimensionSettings { get; private set; }

		#endregion Adaptation Settings

		#region Automatic Characeristics

        /// <summary>
        /// Gets or sets the expiration days for access code.
        /// </summary>
        /// <value>The expiration days.</value>
        public static int expirationDays { get; set; }

        /// <summary>
        /// Card, KirjaintenAanne and DimensionDemo raise this to 2, and nothing in LoadSettings
        /// lowers it again.
        /// </summary>
        private static float _defaultWaitAfterWrong = 1f;
		/// <summary>
		/// The default wait after wrong, if next level not given, and item not focused on.
		/// </summary>
		/// <value>The default wait after wrong in seconds.</value>
        public static float defaultWaitAfterWrong { get { return _defaultWaitAfterWrong; } }

        /// <summary>
        /// Assigned only by cases that also register it on PlayerDataProcessor. The
        /// MeetFrequencies, evaluation and default cases leave the earlier value, which is null on
        /// the first call, even though the processor itself is new.
        /// </summary>
        public static IPlayerStatsProvider PlayerStatsProvider { get; private set; }

        /// <summary>
        /// Defines the different type of reading levels that can be shown
        /// from player settings. if not set all reading levels are visible.
        /// </summary>
        public static ReadingLevelSetting[] ReadingLevelSettingsAvailable = null;

        /// <summary>
        /// These store the time periods (unit: minutes) after which a mid-level pause should be prompted because of inactivity.
        /// </summary>
        public static float gamePauseTimeoutMins = 30;

		/// <summary>
		/// LoadSettings never assigns this, so 60 remains unless other code writes the public
		/// field.
		/// </summary>
		public static float autoPauseSeconds = 60f;

		#endregion Automatic Characeristics
		/// <summary>
		/// If set to anything than string.Empty
		/// every <alpha=#3F>any alpha value</alpha> is replace by this string.
		/// e.g. replaceColorStr = "<alpha=#88>"
		/// </summary>
        public static string replaceColorStr = string.Empty;

		/// <summary>
		/// Gets the player data processor that applies player statistics updating, alert determination and adaptation processing.
		/// </summary>
        public static PlayerDataProcessor PlayerDataProcessor { get; private set; }

		/// <summary>
		/// Loads the settings of the given game.
		/// </summary>
		/// <param name="gameID">Game ID.</param>
        public static void LoadSettings(GameID gameID = GameID.KirjaintenAanne)
        {
			// The launch config is built first because DataStorage.CreateInstance receives it.
			// OnlineSettings.useServers also dereferences LaunchConfig.Instance, so this instance
			// must exist before that getter is read.
			LaunchConfig.Instance = new LaunchConfig(gameID);
            DataStorage.CreateInstance(LaunchConfig.Instance);

            // New settings objects replace those of any earlier call, so values such as
            // blacklisted card IDs or cleared card categories do not accumulate across calls. Each
            // starts from its constructor or field defaults, for example all card category bits
            // set, and a Dynamic shop progress type with a price multiplier of 1.
            cardSettings = new CardSettings();
            shopSettings = new ShopSettings();
            rewardSettings = new RewardSettings();
            onlineSettings = new OnlineSettings();
            textSettings = new TextSettings();
            playerCreation = new PlayerCreationSettings();
            logging = new LoggingSettings();

            // Created before the switch because every case that registers listeners calls
            // AddListener on it. Listeners added by an earlier call are not on this new instance.
            PlayerDataProcessor = new PlayerDataProcessor();

            #region SETTINGS
            // Several GameIDs share one block by stacking case labels. An ID with no label falls
            // to default.
            switch (gameID)
            {
                case GameID.Card: //CARD GAME
                case GameID.KirjaintenAanne:
                    // This is the only assignment to _isEkapeli, so after a Card or
                    // KirjaintenAanne load, isEkapeli stays true and isQuateVia stays false for
                    // any later load.
                    _isEkapeli = true;
                    showFeedbackScreen = true;
                    textSettings.showPlayerLetterCaseSetting = true;

                    // The first call creates the blacklist. Both IDs get these four entries, and
                    // KirjaintenAanne appends a fifth, giving a list of five.
                    cardSettings.BlacklistCardIDs(-29362334, -730106562, 1673640702, -1673905632);
                    if (gameID == GameID.KirjaintenAanne)
                    {
                        cardSettings.BlacklistCardIDs(-448323733);
                    }
                    // Only this block sets updateInfoURL; every other ID leaves it null on the
                    // fresh OnlineSettings.
                    onlineSettings.updateInfoURL = "http://updates.example/updateInfoEkapeli.xml";

                    // Lowers the price multiplier from the constructor's 1 to 0.1. It keeps the
                    // Dynamic progress type the constructor already chose, while hiding locked
                    // items.
                    shopSettings.shopPriceMultiplier = 0.1f;
                    shopSettings.progressType = ShopSettings.ProgressType.Dynamic;
                    shopSettings.showLockedItems = false;

                    // With forceLocalModeOnly false, AllowLocalMode reads back the true stored
                    // here, and SyncAutomatically keeps its default true.
                    onlineSettings.AllowLocalMode = true;
                    onlineSettings.allowIngameRegistration = true;
                    onlineSettings.forceLocalModeOnly = false;

                    // Card gets no letter case, a map selector with no stream names and its own
                    // chooser. KirjaintenAanne gets practice and assessment stream names, a
                    // different chooser and a restricted list of reading levels.
                    if (gameID == GameID.Card)
                    {
                        textSettings.letterCase = ItemCase.NO_CASE;
                        // Passing a chooser means the struct's DefaultLevelChooser fallback is not
                        // used; -1 and false fill repeatAssessmentAfterLevels and loopLevels.
                        levelSelection = new LevelSelectionSettings(LevelSelectorType.MAP, null, null, -1, false,
                            new EkapeliMaahanmuuttajaLevelChooser("Practice", "StoryRewards"));
                        defaultSoundFolder = "sound";
                        onlineSettings.showServerIntroMessage = false;
                    }
                    else
                    {
                        textSettings.letterCase = ItemCase.UPPER_AND_LOWER;
                        levelSelection = new LevelSelectionSettings(LevelSelectorType.MAP, "Practice", "Assessment", -1, false,
                            new EkapeliAlkuLevelChooser("Practice", "Words", "Fluency", "ExtraPractice:AuditoryDuration"));
                        defaultSoundFolder = "sound/kirjainaanet";
                        // This is the only assignment of ReadingLevelSettingsAvailable. Because it
                        // is static and not reset, this five-entry array outlives a later
                        // LoadSettings for another ID.
                        ReadingLevelSettingsAvailable = new ReadingLevelSetting[]
                        {
                            ReadingLevelSetting.Automatic, ReadingLevelSetting.Letters, ReadingLevelSetting.Words,
                            ReadingLevelSetting.AuditoryDuration, ReadingLevelSetting.Fluency
                        };
                        onlineSettings.showServerIntroMessage = true;
                    }

                    // RADIAL replaces the RADIAL_BOTH initializer, and the reward becomes a fixed
                    // 5 coins through ConstantCoins.
                    scoreMeterType = ScoreMeterType.RADIAL;
                    rewardSettings.defaultReward = RewardType.ConstantCoins;
                    rewardSettings.constantCoinsRewardAmount = 5;

                    // All three logging flags are on, while sendLogsAfterEachLevel stays false
                    // from the fresh LoggingSettings.
                    logging.sendLogs = true;
                    logging.miniLogs = true;
                    logging.fullLogs = true;
                    // Doubles the initializer value of 1.
                    _defaultWaitAfterWrong = 2f;
                    rewardSettings.showLevelSummary = true;

                    // Holds 23 letters. The same array reference goes to the stats provider, the
                    // letter mistake alert processor and the letter learned graph.
                    letterScreenLetters = new[] { "A", "B", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "R", "S", "T", "U", "V", "Y", "Ä", "Ö" };
                    showPlayerInfoMenu = true;

                    // Four listeners are added with ignorePlayerDataIfEmpty set to true, while the
                    // two graphs use AddListener's default for that parameter.
                    PlayerStatsProvider = new EkapeliAlkuPlayerStatsProvider(letterScreenLetters);
                    PlayerDataProcessor.AddListener(PlayerStatsProvider, ignorePlayerDataIfEmpty: true);
                    PlayerDataProcessor.AddListener(new player.alerts.LetterMistakeAlertProcessor(letterScreenLetters), ignorePlayerDataIfEmpty: true);
                    PlayerDataProcessor.AddListener(new player.alerts.ReverseReadingAlertProcessor(), ignorePlayerDataIfEmpty: true);
                    PlayerDataProcessor.AddListener(new player.alerts.AuditoryDurationAlertProcessor(), ignorePlayerDataIfEmpty: true);
                    PlayerDataProcessor.AddListener(new player.stats.LetterLearnedGraph(letterScreenLetters));
                    PlayerDataProcessor.AddListener(new player.stats.ReadingLevelGraph());
                    break;
                // Card2 and EkapeliMaahanmuuttaja share this block, which forces local-only mode
                // and turns off server log sending.
                case GameID.EkapeliMaahanmuuttaja: //CARD GAME MATERIAALIPALVELU
                case GameID.Card2: //CARD GAME 2 - DEMO
                    textSettings.letterCase = ItemCase.LOWER_CASE;
                    showFeedbackScreen = false;
                    onlineSettings.allowIngameRegistration = false;
                    onlineSettings.AllowLocalMode = true;
                    // With forceLocalModeOnly true, AllowLocalMode is true whatever was stored,
                    // and SyncAutomatically and useServers both read false.
                    onlineSettings.forceLocalModeOnly = true;

                    logging.sendLogs = false;
                    logging.miniLogs = true;
                    logging.fullLogs = true;

                    // No chooser is passed, so the struct constructor installs a
                    // DefaultLevelChooser, and both stream names stay null.
                    levelSelection = new LevelSelectionSettings(LevelSelectorType.STARS, null, null, -1, false);

                    // The fresh mask has every bit set. Each &= ~flag clears only that flag's
                    // bits, so all other categories remain available.
                    cardSettings.availableCardCategories &= ~CardCategory.Ammatit;
                    cardSettings.availableCardCategories &= ~CardCategory.Aakkoset;

                    shopSettings.progressType = ShopSettings.ProgressType.PassedLevelsPercentage;
                    shopSettings.showLockedItems = true;

                    scoreMeterType = ScoreMeterType.RADIAL_BOTH;
                    rewardSettings.defaultReward = RewardType.Coins;
                    rewardSettings.rewardCoinMultiplier = 2f;
                    shopSettings.shopPriceMultiplier = 1f;
                    // Overrides the LootBoxScreen default for the scene loaded after player
                    // creation; the player code question and the PIN setting are both turned on.
                    playerCreation.playerCreationScene = SceneName.CardProjectUserRegistrationScreen;

                    playerCreation.askPlayerCode = true;
                    playerCreation.enablePinSetting = true;
                    // A non-empty value replaces the string.Empty initializer. Only this block and
                    // DimensionDemo set it, and because it is static, it stays for later loads.
                    replaceColorStr = "<alpha=#88>";
                    // 10 * 60 gives 600 seconds.
                    sessionLevelTimeSeconds = 10*60;
                    instructorType = InstructorType.Starling;
                    // Lowers the 1.35 initializer, and like the other static fields, a later load
                    // does not restore it.
                    minButtonSizeCM = 0.9f;

                    // 3 * 60 gives a limitExtraActivitySeconds of 180.
                    researchSettings = new ResearchSettings()
					{
						limitExtraActivitySeconds = 3 * 60,
                    };

                    rewardSettings.showFireworksReward = true;
                    rewardSettings.showLevelSummary = true;

                    // The sorting flag is set before the provider is registered. The overall
                    // percentage, last played and level time alert processors are added after it.
                    PlayerStatsProvider = new GGPlayerStatsProvider();
                    PlayerStatsProvider.showCorrectPercentageSorting = true;
                    PlayerDataProcessor.AddListener(PlayerStatsProvider, ignorePlayerDataIfEmpty: true);
                    PlayerDataProcessor.AddListener(new player.alerts.OverallPercentageAlertProcessor(), ignorePlayerDataIfEmpty: true);
                    PlayerDataProcessor.AddListener(new player.alerts.LastPlayedAlertProcessor(), ignorePlayerDataIfEmpty: true);
                    PlayerDataProcessor.AddListener(new player.alerts.LevelTimeAlertProcessor(), ignorePlayerDataIfEmpty: true);
                    break;
                // Differs from the previous block in several ways: it shows the feedback screen,
                // allows in-game registration without forcing local mode, and sends logs after
                // each level. It also shows the player info menu and uses its own sound folder,
                // but does not set replaceColorStr.
                case GameID.Quatevia_KISU_Demo: //Quatevia KISU Demo
                    textSettings.letterCase = ItemCase.UPPER_AND_LOWER;

                    showFeedbackScreen = true;
                    onlineSettings.AllowLocalMode = true;
                    onlineSettings.allowIngameRegistration = true;
                    onlineSettings.forceLocalModeOnly = false;

                    logging.miniLogs = true;
                    logging.fullLogs = true;
                    // sendLogsAfterEachLevel is set alongside sendLogs; the fresh LoggingSettings
                    // would leave both false otherwise.
                    logging.sendLogsAfterEachLevel = true;
                    logging.sendLogs = true;
                    showPlayerInfoMenu = true;

                    levelSelection = new LevelSelectionSettings(LevelSelectorType.STARS, null, null, -1, false);

                    cardSettings.availableCardCategories &= ~CardCategory.Ammatit;
                    cardSettings.availableCardCategories &= ~CardCategory.Aakkoset;

                    shopSettings.progressType = ShopSettings.ProgressType.PassedLevelsPercentage;
                    shopSettings.showLockedItems = true;

                    scoreMeterType = ScoreMeterType.RADIAL_BOTH;
                    rewardSettings.defaultReward = RewardType.Coins;
                    rewardSettings.rewardCoinMultiplier = 2f;
                    shopSettings.shopPriceMultiplier = 1f;
                    sessionLevelTimeSeconds = 10 * 60;
                    playerCreation.playerCreationScene = SceneName.CardProjectUserRegistrationScreen;
                    playerCreation.askPlayerCode = true;
                    playerCreation.enablePinSetting = true;
                    minButtonSizeCM = 0.9f;
                    // Only the KISU demo and EkapeliAlkuMaahanmuuttaja blocks use this sound
                    // folder.
                    defaultSoundFolder = "sound/ItemSounds";
                    instructorType = InstructorType.Starling;

                    rewardSettings.showFireworksReward = true;
                    rewardSettings.showLevelSummary = true;

                    researchSettings = new ResearchSettings()
                    {
                        limitExtraActivitySeconds = 3 * 60,
                    };

                    PlayerStatsProvider = new GGPlayerStatsProvider();
                    PlayerStatsProvider.showCorrectPercentageSorting = true;
                    PlayerDataProcessor.AddListener(PlayerStatsProvider, ignorePlayerDataIfEmpty: true);
                    PlayerDataProcessor.AddListener(new player.alerts.OverallPercentageAlertProcessor(), ignorePlayerDataIfEmpty: true);
                    PlayerDataProcessor.AddListener(new player.alerts.LastPlayedAlertProcessor(), ignorePlayerDataIfEmpty: true);
                    PlayerDataProcessor.AddListener(new player.alerts.LevelTimeAlertProcessor(), ignorePlayerDataIfEmpty: true);
                    break;
                // Sets the same values as the KISU demo block, except that in-game registration is
                // off, local-only mode is forced and showPlayerInfoMenu is not set.
                case GameID.EkapeliAlkuMaahanmuuttaja:
                    textSettings.letterCase = ItemCase.UPPER_AND_LOWER;

                    showFeedbackScreen = true;
                    onlineSettings.AllowLocalMode = true;
                    onlineSettings.allowIngameRegistration = false;
                    // Forcing local-only mode also makes SyncAutomatically and useServers read
                    // false through the OnlineSettings getters.
                    onlineSettings.forceLocalModeOnly = true;

                    logging.miniLogs = true;
                    logging.fullLogs = true;
                    logging.sendLogsAfterEachLevel = true;
                    logging.sendLogs = true;

                    levelSelection = new LevelSelectionSettings(LevelSelectorType.STARS, null, null, -1, false);

                    cardSettings.availableCardCategories &= ~CardCategory.Ammatit;
                    cardSettings.availableCardCategories &= ~CardCategory.Aakkoset;

                    shopSettings.progressType = ShopSettings.ProgressType.PassedLevelsPercentage;
                    shopSettings.showLockedItems = true;

                    scoreMeterType = ScoreMeterType.RADIAL_BOTH;
                    rewardSettings.defaultReward = RewardType.Coins;
                    rewardSettings.rewardCoinMultiplier = 2f;
                    shopSettings.shopPriceMultiplier = 1f;
                    sessionLevelTimeSeconds = 10 * 60;
                    playerCreation.playerCreationScene = SceneName.CardProjectUserRegistrationScreen;
                    playerCreation.askPlayerCode = true;
                    playerCreation.enablePinSetting = true;
                    minButtonSizeCM = 0.9f;
                    defaultSoundFolder = "sound/ItemSounds";
                    instructorType = InstructorType.Starling;

                    rewardSettings.showFireworksReward = true;
                    rewardSettings.showLevelSummary = true;

                    researchSettings = new ResearchSettings()
                    {
                        limitExtraActivitySeconds = 3 * 60,
                    };

                    PlayerStatsProvider = new GGPlayerStatsProvider();
                    PlayerStatsProvider.showCorrectPercentageSorting = true;
                    PlayerDataProcessor.AddListener(PlayerStatsProvider, ignorePlayerDataIfEmpty: true);
                    PlayerDataProcessor.AddListener(new player.alerts.OverallPercentageAlertProcessor(), ignorePlayerDataIfEmpty: true);
                    PlayerDataProcessor.AddListener(new player.alerts.LastPlayedAlertProcessor(), ignorePlayerDataIfEmpty: true);
                    PlayerDataProcessor.AddListener(new player.alerts.LevelTimeAlertProcessor(), ignorePlayerDataIfEmpty: true);
                    break;
                // Sets five blacklisted card IDs, a level-count shop progress, a loot box reward
                // for new players and a dimension-based level chooser. It also builds a
                // DimensionSettings with linked triggers and limits whose listeners change the
                // current player's progress. showFeedbackScreen is not assigned here, so it keeps
                // its current value.
                case GameID.DimensionDemo:
                    //Card settings
                    cardSettings.BlacklistCardIDs(-448323733);
                    // These calls append to the list that the preceding call created, ending with
                    // five blacklisted IDs.
                    cardSettings.BlacklistCardIDs(1993067076);
                    cardSettings.BlacklistCardIDs(-1482748469);
                    cardSettings.BlacklistCardIDs(371354957);
                    cardSettings.BlacklistCardIDs(-192157945);
                    // Only Aakkoset is cleared here, so Ammatit stays available, unlike the three
                    // STARS-selector blocks above.
                    cardSettings.availableCardCategories &= ~CardCategory.Aakkoset;

                    //Shop settings
                    shopSettings.shopPriceMultiplier = 1f;
                    // Uses PassedLevelCountPercentage with a passedLevelsTarget of 100, and
                    // dynamicLimit 1 replaces the constructor's 0.5.
                    shopSettings.progressType = ShopSettings.ProgressType.PassedLevelCountPercentage;
                    shopSettings.dynamicLimit = 1f;
                    shopSettings.passedLevelsTarget = 100f;
                    shopSettings.showLockedItems = false;

                    //Online settings :)
                    onlineSettings.allowIngameRegistration = false;
                    onlineSettings.AllowLocalMode = true;
                    // Forcing local-only mode disables sync and server use through the
                    // OnlineSettings getters.
                    onlineSettings.forceLocalModeOnly = true;

                    //Loot box settings
                    newPlayerReward = new NewPlayerReward(50, "GoldTreasurePrefab");
					
					//Misc
					showPlayerInfoMenu = true;
                    // This is a colour tag string rather than the alpha tag used by the Card2
                    // block, and both write the same static field.
                    replaceColorStr = "<color=#850000>";

                    //Game settings
                    textSettings.letterCase = ItemCase.UPPER_AND_LOWER;
                    // The chooser is configured through an object initializer before being handed
                    // to LevelSelectionSettings, so the struct keeps this instance instead of a
                    // DefaultLevelChooser.
                    var generalDimensionLevelChooser = new GeneralDimensionLevelChooser()
                    {
                        preAssessmentStreamName = "Pre-Assessment"
                    };
                    levelSelection = new LevelSelectionSettings(LevelSelectorType.MAP, "Practice", "Assessment", -1, false,
                        generalDimensionLevelChooser);
                    defaultSoundFolder = "sound";

                    scoreMeterType = ScoreMeterType.RADIAL_BOTH;
                    rewardSettings.defaultReward = RewardType.Coins;
                    rewardSettings.rewardCoinMultiplier = 2f;

                    logging.miniLogs = true;
                    logging.fullLogs = true;
                    logging.sendLogsAfterEachLevel = true;
                    logging.sendLogs = true;

                    // Raises the wait after a wrong answer to 2, as the Card block does.
                    _defaultWaitAfterWrong = 2f;

                    rewardSettings.showLevelSummary = true;

                    // Sets 600 seconds, with a limitExtraActivitySeconds of 180 below.
                    sessionLevelTimeSeconds = 10 * 60;
                    researchSettings = new ResearchSettings()
                    {
                        limitExtraActivitySeconds = 3 * 60,
                    };

                    instructorType = InstructorType.Starling;
                    minButtonSizeCM = 0.9f;

                    rewardSettings.showLevelSummary = true;
                    playerCreation.playerCreationScene = SceneName.CardProjectUserRegistrationScreen;
                    // Unlike the other blocks that set the CardProjectUserRegistrationScreen
                    // scene, this one sets askPlayerCode to false while the PIN setting stays
                    // enabled.
                    playerCreation.askPlayerCode = false;
                    playerCreation.enablePinSetting = true;

                    // Registers the same stats provider and three alert processors as the Card2,
                    // KISU demo and EkapeliAlkuMaahanmuuttaja blocks.
                    PlayerStatsProvider = new GGPlayerStatsProvider();
                    PlayerStatsProvider.showCorrectPercentageSorting = true;
                    PlayerDataProcessor.AddListener(PlayerStatsProvider, ignorePlayerDataIfEmpty: true);
                    PlayerDataProcessor.AddListener(new player.alerts.OverallPercentageAlertProcessor(), ignorePlayerDataIfEmpty: true);
                    PlayerDataProcessor.AddListener(new player.alerts.LastPlayedAlertProcessor(), ignorePlayerDataIfEmpty: true);
                    PlayerDataProcessor.AddListener(new player.alerts.LevelTimeAlertProcessor(), ignorePlayerDataIfEmpty: true);

                    // Only this case creates dimensionSettings. Other IDs leave the static
                    // property at its earlier value, which is null on the first call.
                    dimensionSettings = new DimensionSettings();
                    dimensionSettings.generalDimensionContentRequirement = RequirementType.knowsCharacters;
                    dimensionSettings.generalDimensionShowLearnedLetters = true;
                    dimensionSettings.generalDimensionLettersOnlyLimit = 0.6f;

                    // Passed as the last argument of the syllable training trigger below.
                    var syllableTrainingRequirements = new string[] {
                        "SyllableTraining:Syllable training 1",
                    };

                    dimensionSettings.SetMinContentChance(ContentType.Syllables, 0.85f);

                    // Trigger names are kept in locals because each DimensionLimit refers to its
                    // trigger by the same string. The Letters-based trigger is named by the
                    // Syllables limit, and the Syllables-based trigger by the Words limit.
                    string syllableTrainingTriggerName = "syllable_training";
                    dimensionSettings.AddDimensionTrigger(new DimensionTrigger(syllableTrainingTriggerName, ContentType.Letters, 0.6f, -1,
                        syllableTrainingRequirements));
                    dimensionSettings.AddDimensionLimit(new DimensionLimit(ContentType.Syllables, 0,
                        syllableTrainingTriggerName));

                    string wordTriggerName = "words";
                    dimensionSettings.AddDimensionTrigger(new DimensionTrigger(wordTriggerName, ContentType.Syllables, 0.6f, -1));
                    dimensionSettings.AddDimensionLimit(new DimensionLimit(ContentType.Words, 0,
                        wordTriggerName));

                    // Both names go into minimalPairTriggerNames, which the shared listener checks
                    // and which minimalPairLimit refers to.
                    string triggerDiph = "diphtongs";
                    string triggerMP = "minimalPairs";
                    string[] minimalPairTriggerNames = new string[]
                    {
                        triggerDiph, triggerMP
                    };
                    // Levels appended to the player's level queue once the listener's trigger
                    // check passes.
                    string[] minimalPairDemoLevels = new string[] {
                        "Demo:Minimal pair demo 1",
                    };

                    // Built from Syllables with -1f and 21. The minimal pair trigger below uses
                    // Words with -1f and 18, and both get the same listener.
                    var diphtongsTrigger = new DimensionTrigger(triggerDiph, ContentType.Syllables, -1f, 21
                    );
                    // One delegate serves both triggers. Whichever trigger is enabled, the
                    // delegate asks the current player's progress whether CheckAdaptationTriggers
                    // succeeds for the two names and, if so, appends the demo levels to
                    // levelQueue. PlayerHandler.CurrentPlayer is read when the delegate runs, not
                    // during LoadSettings, and the closure captures the two arrays.
                    DefaultDelegate triggerListener = () =>
                    {
                        if (PlayerHandler.CurrentPlayer.progress.CheckAdaptationTriggers(minimalPairTriggerNames))
                        {
                            PlayerHandler.CurrentPlayer.progress.AddRangeToList(ProgressID.levelQueue, minimalPairDemoLevels);
                        }
                    };
                    diphtongsTrigger.AddTriggerEnabledListener(triggerListener);


                    dimensionSettings.AddDimensionTrigger(
                        diphtongsTrigger
                    );

                    var minimalPairTrigger = new DimensionTrigger(triggerMP, ContentType.Words, -1f, 18);
                    minimalPairTrigger.AddTriggerEnabledListener(triggerListener);
                    dimensionSettings.AddDimensionTrigger(minimalPairTrigger);

                    // Creates a Words limit with 19 that names both minimal pair triggers through
                    // the shared array.
                    var minimalPairLimit = new DimensionLimit(ContentType.Words, 19, minimalPairTriggerNames);

                    dimensionSettings.AddDimensionLimit(minimalPairLimit);

                    // Uses the three-argument DimensionTrigger constructor with Words and 1. Its
                    // listener is attached after the trigger is added to dimensionSettings, the
                    // reverse of the two triggers above.
                    var fluencyTrigger = new DimensionTrigger("FluencyContents", ContentType.Words, 1);
                    dimensionSettings.AddDimensionTrigger(fluencyTrigger);
                    // When enabled, the listener stores the fluency file path on the current
                    // player's progress and in GameLevels.LevelsResourcePath, and only then calls
                    // GameLevels.CreateInstance. It then sets the item knowledge limit to 6, turns
                    // Letters off and turns Syllables and Words on.
                    fluencyTrigger.AddTriggerEnabledListener(() =>
                        {
                            UnityEngine.Debug.LogWarning("Fluency trigger reached - contents should be changed");
                            string fluencyLevelsFile = "levels/fluency_levels.txt";

                            PlayerHandler.CurrentPlayer.progress.SetSetting(ProgressID.LevelsFile, fluencyLevelsFile);
                            GameLevels.LevelsResourcePath = fluencyLevelsFile;
                            GameLevels.CreateInstance();

                            PlayerHandler.CurrentPlayer.progress.SetSetting(ProgressID.adaptationItemKnowledgeLimit, 6f);
                            PlayerHandler.CurrentPlayer.progress.SetDimensionOn(ContentType.Letters, false);
                            PlayerHandler.CurrentPlayer.progress.SetDimensionOn(ContentType.Syllables, true);
                            PlayerHandler.CurrentPlayer.progress.SetDimensionOn(ContentType.Words, true);
                        });
                    break;
                // Uses the Pelican instructor, a desk selector with DefaultLevelChooser, and
                // clears only Ammatit. sendLogs and miniLogs are not set, so they keep the fresh
                // LoggingSettings values of false and true.
                case GameID.MeetFrequencies_1:
                    textSettings.letterCase = ItemCase.UPPER_AND_LOWER;

                    showFeedbackScreen = true;

                    instructorType = InstructorType.Pelican;
                    onlineSettings.allowIngameRegistration = false;
                    onlineSettings.AllowLocalMode = true;
                    onlineSettings.forceLocalModeOnly = false;

                    levelSelection = new LevelSelectionSettings(LevelSelectorType.DESK, null, null, -1, false);

                    cardSettings.availableCardCategories &= ~CardCategory.Ammatit;

                    playerCreation.playerCreationScene = SceneName.CardProjectUserRegistrationScreen;
                    playerCreation.askPlayerCode = true;
                    scoreMeterType = ScoreMeterType.RADIAL_BOTH;
                    rewardSettings.defaultReward = RewardType.Coins;

                    logging.fullLogs = true;

                    defaultSoundFolder = "sound/kirjain-aanne";
                    break;
                // Like the previous block, but with the Starling instructor, a STARS selector,
                // per-level log sending and the level summary shown.
                case GameID.MeetFrequenciesKISU_1:
                    textSettings.letterCase = ItemCase.UPPER_AND_LOWER;
                    showFeedbackScreen = true;
                    instructorType = InstructorType.Starling;

                    onlineSettings.allowIngameRegistration = false;
                    onlineSettings.AllowLocalMode = true;
                    onlineSettings.forceLocalModeOnly = false;

                    logging.miniLogs = true;
                    logging.fullLogs = true;
                    logging.sendLogsAfterEachLevel = true;
                    logging.sendLogs = true;
                    levelSelection = new LevelSelectionSettings(LevelSelectorType.STARS, null, null, -1, false);

                    cardSettings.availableCardCategories &= ~CardCategory.Ammatit;

                    playerCreation.playerCreationScene = SceneName.CardProjectUserRegistrationScreen;
                    playerCreation.askPlayerCode = true;
                    scoreMeterType = ScoreMeterType.RADIAL_BOTH;
                    rewardSettings.defaultReward = RewardType.Coins;
                    rewardSettings.showLevelSummary = true;

                    defaultSoundFolder = "sound/kirjain-aanne";
                    break;
                // Sets every category and feature bit explicitly, which is the same all-bits mask
                // the CardSettings constructor starts from. Scores are hidden and both log kinds
                // are off.
                case GameID.MeetFrequencies_evaluationVersion:
                    textSettings.letterCase = ItemCase.LOWER_CASE;
                    showFeedbackScreen = false;
                    onlineSettings.allowIngameRegistration = false;
                    onlineSettings.AllowLocalMode = true;
                    onlineSettings.forceLocalModeOnly = false;
                    levelSelection = new LevelSelectionSettings(LevelSelectorType.LIST, null, null, -1, false);

                    scoreMeterType = ScoreMeterType.NONE;
                    rewardSettings.defaultReward = RewardType.Coins;
                    logging.miniLogs = false;
                    logging.fullLogs = false;

                    // LoadSettings never sets isGame back to true, so after this load it stays
                    // false even if another ID is loaded later.
                    isGame = false;
                    cardSettings.availableCardCategories = (CardCategory)(~0);
                    cardSettings.availableCardFeatures = (CardFeature)(~0);

                    break;
                // Uses the same online, logging and card values as the block above, but does not
                // assign letterCase, scoreMeterType, levelSelection or the reward type. letterCase
                // stays LOWER_CASE from the fresh TextSettings. The static levelSelection keeps
                // its earlier value, which before any assignment is the default struct with a null
                // levelChooser.
                case GameID.Demo_evaluationVersion:
                    showFeedbackScreen = false;
                    onlineSettings.allowIngameRegistration = false;
                    onlineSettings.AllowLocalMode = true;
                    onlineSettings.forceLocalModeOnly = false;

                    logging.miniLogs = false;
                    logging.fullLogs = false;

                    isGame = false;
                    cardSettings.availableCardCategories = (CardCategory)(~0);
                    cardSettings.availableCardFeatures = (CardFeature)(~0);
                    break;
                // An unknown ID only logs an error. The new LaunchConfig, data storage, settings
                // objects and listener-free PlayerDataProcessor from the top of the method remain
                // in place.
                default:
                    Debug.LogError("No settings for GameID " + gameID);
                    break;
            }
            #endregion SETTINGS
        }
    }
}
