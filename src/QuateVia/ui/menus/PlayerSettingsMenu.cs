/*
 * Shows and edits one player's settings: letter case, reading level, an immigrant content language
 * when the game ID is GameConst.ID_MORNING_CIRCLE, and a PIN. Awake fills the dropdown options
 * once from game settings and localized text. Initialize, which OnShowMenu also runs, picks the
 * player, shows or hides each section and selects the stored values, and sets isInitialized only
 * at the end. The Switch* handlers turn a dropdown index back into a setting and store it in the
 * player's progress, but they do nothing until isInitialized is set, so the values Initialize
 * selects are not written back. In embedded mode the exit button is hidden, the language list is
 * never loaded, and PIN changes stay in memory.
 */
using System;
using QuateVia;
using QuateVia.adaptation;
using QuateVia.levelselector;
using QuateVia.player;
using Quatevia.levels;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace QuateVia.ui.menus
{
    public class PlayerSettingsMenu : BaseMenu
    {
        /// <summary>
        /// NormalMenu saves changes to disk and the server. EmbeddedIntoScene hides the exit
        /// button, skips the language list and keeps PIN and language changes on the Player object
        /// only.
        /// </summary>
        public enum PlayerSettingsMenuMode
        {
            NormalMenu,
            EmbeddedIntoScene
        }

        [SerializeField, Header("Player settings menu")]
        private PlayerSettingsMenuMode menuMode = PlayerSettingsMenuMode.NormalMenu;
        [SerializeField]
        private GameObject pinButton = null;
        [SerializeField]
        private GameObject exitButton = null;

        [Header("Letter case settings")]
        public GameObject lettercaseSettings;
        /// <summary>
        /// Its options are Automatic, Lower and Upper at indices 0, 1 and 2.
        /// UpdateLetterCaseSelection and SwitchLetterCase both depend on that order.
        /// </summary>
        [SerializeField] private TMP_Dropdown lettercaseDropdown = null;
        public Sprite lowercaseSprite;
        public Sprite uppercaseSprite;
        public Sprite autocaseSprite;

        [Header("Reading level settings")]
        [SerializeField] private TMP_Dropdown readingLevelDropdown = null;
        public GameObject readingLevelSettings;
        public Sprite readingLevelSpriteAuto;
        public Sprite readingLevelSpriteLetters;
        public Sprite readingLevelSpriteWords;
        public Sprite readingLevelSpriteFluency;
        public Sprite readingLevelSpriteAuditoryDuration;

        [SerializeField, Header("Immigrant language settings")]
        private TMP_Dropdown immigrantLangDropdown = null;
        [SerializeField]
        private GameObject immigrantLangSettings = null;
        /// <summary>
        /// Awake loads this only for the ID_MORNING_CIRCLE game in NormalMenu mode and leaves it
        /// null otherwise. Initialize hides the language section whenever it is null.
        /// </summary>
        private ContentLanguageAsset contentLanguages = null;

        public player.Player CurrentPlayer { get; set; }

        public PlayerManager ManagerRef { get; set; }

        /// <summary>
        /// Stays false while Initialize sets the dropdown values, so the Switch* handlers ignore
        /// those changes.
        /// </summary>
        private bool isInitialized = false;


        /// <summary>
        /// Returns true if any section could appear: the PIN setting is enabled, the game is
        /// ID_MORNING_CIRCLE, the letter case option is shown with a case other than All, or a
        /// reading level list exists. The result comes only from global settings; the player
        /// argument is not read.
        /// </summary>
        public static bool HaveSettingsForPlayer(player.Player player)
        {
            if (game.GameSettings.playerCreation.enablePinSetting) return true;
            if (LaunchConfig.Instance.gameID == GameConst.ID_MORNING_CIRCLE) return true;
            if (game.GameSettings.textSettings.showPlayerLetterCaseSetting &&
                game.GameSettings.textSettings.letterCase != ItemCase.All) return true;
            if (game.GameSettings.ReadingLevelSettingsAvailable != null) return true;
            return false;
        }

        private void Awake()
        {
            if (menuMode == PlayerSettingsMenuMode.EmbeddedIntoScene)
            {
                exitButton.SetActive(false);
            }

            // Clearing first replaces any options set in the prefab, so the indices start at 0
            // with Automatic.
            lettercaseDropdown.ClearOptions();
            var options = lettercaseDropdown.options;
            options.Add(new TMP_Dropdown.OptionData(Language.Get("settings_LetterCaseAutomatic"), autocaseSprite));
            options.Add(new TMP_Dropdown.OptionData(Language.Get("settings_LetterCaseLowercase"), lowercaseSprite));
            options.Add(new TMP_Dropdown.OptionData(Language.Get("settings_LetterCaseUppercase"), uppercaseSprite));

            readingLevelDropdown.ClearOptions();
            // With no reading level list the dropdown stays empty, and Initialize hides that
            // section for the same null check.
            if (game.GameSettings.ReadingLevelSettingsAvailable != null)
            {
                var rlOptions = readingLevelDropdown.options;
                foreach (ReadingLevelSetting rl in game.GameSettings.ReadingLevelSettingsAvailable)
                {
                    rlOptions.Add(new TMP_Dropdown.OptionData(GetTextForReadingLevel(rl), GetSpriteForReadingLevel(rl)));
                }
            }

            if (LaunchConfig.Instance.gameID == GameConst.ID_MORNING_CIRCLE)
            {
                if (menuMode == PlayerSettingsMenuMode.NormalMenu)
                {
                    immigrantLangDropdown.ClearOptions();
                    contentLanguages = Resources.Load<ContentLanguageAsset>("ContentLanguages");
                    if (contentLanguages != null)
                    {
                        var languageOptions = immigrantLangDropdown.options;
                        // This "none" entry has no icon and shifts every language down by one
                        // index.
                        languageOptions.Add(new TMP_Dropdown.OptionData(Language.Get("settings_NoImmigrantContentLangSet"),
                            null));
                        foreach (var language in contentLanguages.languages)
                        {
                            // Rich text puts the language name and its uppercased code in
                            // parentheses on the same row. The near-zero line height keeps the
                            // second line from dropping, and the code is smaller, right-aligned
                            // and faded.
                            string langName = String.Format(
                                "<line-height=0.001>{0}\n<size=70%><align=right><alpha=#AA>({1})</align></size></line-height>",
                                language.languageName, language.languageCode.ToUpperInvariant());
                            languageOptions.Add(new TMP_Dropdown.OptionData(langName, language.languageIcon));
                        }
                    }
                }
                else
                {
                    // We're not going to need the content language list, so let's clear the reference.
                    contentLanguages = null;
                }
            }
            else
            {
                // We're not going to need the content language list, so let's clear the reference.
                contentLanguages = null;
            }
        }

        /// <summary>
        /// Public wrapper so callers that cannot reach the internal override can still route ESC
        /// here.
        /// </summary>
        public bool CheckESCPress()
        {
            return HandleESCPress();
        }

        // Returns true if ESCAPE key was handled
        internal override bool HandleESCPress()
        {
            // Checks the dropdowns in order and closes only the first open one, so each ESC press
            // closes one list. Returning false means no dropdown consumed the key.
            if (lettercaseDropdown.IsActive() && lettercaseDropdown.IsExpanded) {
                lettercaseDropdown.Hide();
                return true;
            }
            if (readingLevelDropdown.IsActive() && readingLevelDropdown.IsExpanded) {
                readingLevelDropdown.Hide();
                return true;
            }
            if (immigrantLangDropdown.IsActive() && immigrantLangDropdown.IsExpanded) {
                immigrantLangDropdown.Hide();
                return true;
            }
            return false;
        }

        public void Initialize(player.Player player)
        {
            // Cleared before any dropdown value is set below, so those changes are not saved as
            // user choices.
            isInitialized = false;

            CurrentPlayer = player;
            // A null argument falls back to the global current player. OnShowMenu passes
            // CurrentPlayer, so a player set by the opener is kept.
            if (CurrentPlayer == null) CurrentPlayer = PlayerHandler.CurrentPlayer;

            // Every section below reads from progress, so it must be loaded before them.
            if (CurrentPlayer.progress == null) CurrentPlayer.LoadLocalPlayerProgress();

            // Letter case settings
            if (!game.GameSettings.textSettings.showPlayerLetterCaseSetting ||
                game.GameSettings.textSettings.letterCase == ItemCase.All)
            {
                // Uses the same condition as HaveSettingsForPlayer, so the menu and the settings
                // button agree on whether this section exists.
                lettercaseSettings.SetActive(false);
            }
            else
            {
                lettercaseSettings.SetActive(true);
                ItemCase currentCase = CurrentPlayer.progress.GetLetterCase();
                UpdateLetterCaseSelection(currentCase);
                // Setting value alone does not guarantee the caption changes, so the shown label
                // is refreshed explicitly.
                lettercaseDropdown.RefreshShownValue();
            }

            // Reading level settings
            if (game.GameSettings.ReadingLevelSettingsAvailable == null)
            {
                readingLevelSettings.SetActive(false);
            }
            else
            {
                readingLevelSettings.SetActive(true);
                ReadingLevelSetting readingLevelOption = CurrentPlayer.progress.GetReadingLevelSetting();
                UpdateReadingLevelSelection(readingLevelOption);
                readingLevelDropdown.RefreshShownValue();
            }

            // Immigrant content language
            if (contentLanguages == null)
            {
                // contentLanguages is non-null only for ID_MORNING_CIRCLE in normal mode, so this
                // one check covers both conditions.
                immigrantLangSettings.SetActive(false);
            }
            else
            {
                immigrantLangSettings.SetActive(true);
                UpdateImmigrantLanguageSelection(CurrentPlayer.ImmigrantContentLanguage);
                immigrantLangDropdown.RefreshShownValue();

                GameModule gm = GameModule.FindModule();
                // The language becomes read-only while the active module is a BaseLevelSelector.
                // It stays editable when no module is found.
                immigrantLangDropdown.interactable = !(gm != null && gm is BaseLevelSelector);
            }

            // The PIN button is shown only when game settings enable PINs, whatever the user type.
            pinButton.SetActive(game.GameSettings.playerCreation.enablePinSetting);
            isInitialized = true;
        }

        internal override void OnShowMenu()
        {
            base.OnShowMenu();
            // Re-reads the player's stored values on every show, so the dropdowns never show
            // leftovers from an earlier player.
            Initialize(CurrentPlayer);
        }

        internal override void OnLeavingMenus()
        {
            base.OnLeavingMenus();
            // Dropping both references keeps the next opening from reusing a stale player or
            // notifying an old manager.
            CurrentPlayer = null;
            ManagerRef = null;
        }

        private Sprite GetSpriteForReadingLevel(ReadingLevelSetting readingLevelSetting)
        {
            switch (readingLevelSetting)
            {
                case ReadingLevelSetting.Automatic:
                    return readingLevelSpriteAuto;

                case ReadingLevelSetting.Fluency:
                    return readingLevelSpriteFluency;

                case ReadingLevelSetting.Letters:
                    return readingLevelSpriteLetters;

                case ReadingLevelSetting.Words:
                    return readingLevelSpriteWords;

                case ReadingLevelSetting.AuditoryDuration:
                    return readingLevelSpriteAuditoryDuration;

                // An unrecognized enum value logs an error and gives the option no icon.
                default:
                    Debug.LogError("Unknown reading level setting: " + readingLevelSetting);
                    return null;
            }
        }

        private static string GetTextForReadingLevel(ReadingLevelSetting readingLevelSetting)
        {
            switch (readingLevelSetting)
            {
                case ReadingLevelSetting.Automatic:
                    return Language.Get("settings_ReadingLevelAutomatic");

                case ReadingLevelSetting.Fluency:
                    return Language.Get("settings_ReadingLevelFluency");

                case ReadingLevelSetting.Letters:
                    return Language.Get("settings_ReadingLevelLetters");

                case ReadingLevelSetting.Words:
                    return Language.Get("settings_ReadingLevelWords");

                case ReadingLevelSetting.AuditoryDuration:
                    return Language.Get("settings_ReadingLevelAuditoryDuration");

                // An unrecognized value logs an error and shows a red placeholder label, so the
                // dropdown still gets an entry.
                default:
                    Debug.LogError("Unknown reading level setting: " + readingLevelSetting);
                    return "<color=red>UNKNOWN</color>";
            }
        }

        /// <summary>
        /// Displays current value in the ui dropdown.
        /// </summary>
        private void UpdateLetterCaseSelection(ItemCase letterCaseSetting)
        {
            switch (letterCaseSetting)
            {
                // All has no dropdown entry, so it falls to index 0 (Automatic) along with any
                // unknown value. Lower maps to 1 and Upper to 2, matching the order built in
                // Awake.
                case ItemCase.All: // not actually in options...
                case ItemCase.Automatic:
                default:
                    lettercaseDropdown.value = 0;
                    break;

                case ItemCase.Lower:
                    lettercaseDropdown.value = 1;
                    break;

                case ItemCase.Upper:
                    lettercaseDropdown.value = 2;
                    break;
            }
        }

        /// <summary>
        /// Displays current value in the ui dropdown.
        /// </summary>
        private void UpdateReadingLevelSelection(ReadingLevelSetting setting)
        {
            // Searches the available list for the setting. If it is missing, the dropdown keeps
            // its previous index. If the list has duplicates, the last match wins. Initialize
            // calls this only when the list is non-null.
            for (var i = 0; i < game.GameSettings.ReadingLevelSettingsAvailable.Length; i++)
            {
                if (game.GameSettings.ReadingLevelSettingsAvailable[i] == setting) readingLevelDropdown.value = i;
            }
        }

        private void UpdateImmigrantLanguageSelection(string currentLang)
        {
            // A null or empty code selects the "none" entry at index 0.
            if (String.IsNullOrEmpty(currentLang))
            {
                immigrantLangDropdown.value = 0;
                return;
            }

            // Codes are compared case-insensitively, and the +1 skips the "none" entry: a match at
            // languages[2] selects index 3. With no match the dropdown keeps its previous value.
            for (var i = 0; i < contentLanguages.languages.Length; i++)
            {
                ContentLanguage language = contentLanguages.languages[i];
                if (language.languageCode.EqualsIgnoreCase(currentLang))
                {
                    immigrantLangDropdown.value = i + 1;
                }
            }
        }

        /// <summary>
        /// Called from ui to set letter case.
        /// </summary>
        public void SwitchLetterCase(int value)
        {
            // Ignores calls before Initialize finishes, and any with no player.
            if (!isInitialized || CurrentPlayer == null) return;

            ItemCase newCase = CurrentPlayer.progress.GetLetterCase();

            // Reverses the Awake order: 1 gives Lower, 2 gives Upper, and 0 or any other index
            // gives Automatic.
            switch (value)
            {
                case 0:
                default:
                    newCase = ItemCase.Automatic;
                    break;

                case 1:
                    newCase = ItemCase.Lower;
                    break;

                case 2:
                    newCase = ItemCase.Upper;
                    break;
            }

            CurrentPlayer.progress.SetSetting(ProgressID.letterCase, newCase);
        }

        /// <summary>
        /// Called from ui to set reading level.
        /// </summary>
        public void SwitchReadingLevel(int value)
        {
            if (!isInitialized || CurrentPlayer == null) return;

            ReadingLevelSetting setting = ReadingLevelSetting.Automatic;
            // An index outside the available list, or a missing list, throws. The error is logged
            // and the setting falls back to Automatic instead of aborting.
            try
            {
                setting = game.GameSettings.ReadingLevelSettingsAvailable[value];
            }
            catch (Exception e)
            {
                Debug.LogError(
                    "Something wrong with reading level; game settings and dropdown list not in sync? " + e);
                setting = ReadingLevelSetting.Automatic;
            }
            CurrentPlayer.progress.SetSetting(ProgressID.readingLevelSetting, setting);
            // After the setting is stored, an active level selector rebuilds its upcoming levels,
            // so the new reading level applies right away.
            GameModule gm = GameModule.FindModule();
            if (gm != null && gm is BaseLevelSelector) ((BaseLevelSelector)gm).RecreateNextPlayLevels();
        }

        public void SwitchImmigrantContentLanguage(int value)
        {
            if (!isInitialized || CurrentPlayer == null) return;

            string lang = null;
            // Index 0 is the "none" entry, so lang stays null and the language is cleared.
            if (value > 0)
            {
                try
                {
                    // Subtracting 1 undoes the offset of the "none" entry. If the lookup fails,
                    // lang stays null and the language is cleared.
                    lang = contentLanguages.languages[value - 1].languageCode;
                }
                catch (Exception e)
                {
                    Debug.LogError("Couldn't set immigrant content language: " + lang + ", " + e);
                }
            }

            if (menuMode == PlayerSettingsMenuMode.NormalMenu)
            {
                // Normal mode flags the level selector to reset, records the language on the
                // player and in its progress overview, saves locally, refreshes the overview, and
                // notifies the owning PlayerManager if one was given.
                CurrentPlayer.progress.SetSetting(ProgressID.LevelSelectorShouldResetLevels, true);
                CurrentPlayer.ImmigrantContentLanguage = lang;
                CurrentPlayer.progressOverview.SetString("immigrantContentLang", lang);
                CurrentPlayer.SaveLocalData();
                CurrentPlayer.UpdateProgressOverview();
                if (ManagerRef != null)
                {
                    ManagerRef.ImmigrantLanguageChanged(CurrentPlayer);
                }
            }
            else
            {
                // Embedded mode changes only the in-memory player and saves nothing.
                CurrentPlayer.ImmigrantContentLanguage = lang;
            }
        }

        public void SetPlayerPIN()
        {
            if (CurrentPlayer == null) return;

            // Local users and embedded scenes set the PIN directly. Other users must first pass
            // the administrator password check.
            if (user.UserHandler.Instance.CurrentUser.isLocal || menuMode == PlayerSettingsMenuMode.EmbeddedIntoScene)
            {
                PerformSetPlayerPIN(CurrentPlayer);
            }
            else
            {
                // We need administrator's password to set the PIN if on teacher mode!
                PasswordChecker.PasswordCheck(delegate (PasswordChecker.PasswordResult pwResult)
                {
                    // Any result other than Correct leaves the PIN unchanged.
                    if (pwResult == PasswordChecker.PasswordResult.Correct)
                    {
                        PerformSetPlayerPIN(CurrentPlayer);
                    }
                });
            }
        }

        private void PerformSetPlayerPIN(player.Player player)
        {
            // The old code is captured before the dialog opens, so a failed server update can
            // restore it.
            string previousCode = player.passCode;
            MenuManager.Instance.SwitchMenu("PlayerCodeDialog", delegate (GameObject go)
            {
                var pcd = go.GetComponent<PlayerCodeDialog>();

                pcd.Init(CurrentPlayer.localPlayerID, Language.Get("choosePIN"));
                // Set listeners here, since direction is UI > player
                pcd.codeAppliedListener = delegate (string code)
                {
                    // A null code applies nothing. An empty string clears the PIN, stored as null,
                    // and any other string becomes the new PIN.
                    if (code != null)
                    {
                        if (code.Length > 0)
                        {
                            player.passCode = code;
                        }
                        else
                        {
                            player.passCode = null;
                        }

                        // Embedded mode logs whether the PIN was set or cleared and returns before
                        // any disk or server write.
                        if (menuMode == PlayerSettingsMenuMode.EmbeddedIntoScene)
                        {
                            Debug.Log("Pass code was " + (player.passCode != null ? "set." : "cleared."));
                            return;
                        }

                        // The PIN is saved locally before the server call, so a server failure
                        // must save the old code again.
                        PlayerHandler.SavePlayerToDisk(player);

                        if (!user.UserHandler.Instance.CurrentUser.isLocal)
                        {
                            ProgressDialogUI.ShowProgressDialog("Setting player PIN", true, false);
                            connection.GameServer.Instance.QueueNetworkCall(() => connection.GameServer.Instance
                                .SetPlayerPIN(user.UserHandler.Instance.CurrentUser, player.playerID, player.passCode,
                                    (statusCode) =>
                                    {
                                        // On any status other than OK, an error is shown and the
                                        // previous code is restored and saved. The progress dialog
                                        // closes in both cases.
                                        if (statusCode != connection.ZalnenorStatusCode.OK)
                                        {
                                            MenuManager.Instance.ShowErrorDialog("Error",
                                                "Failed to set player PIN on the server.\nPIN will be reset to earlier value.");
                                            player.passCode = previousCode;
                                            PlayerHandler.SavePlayerToDisk(player);
                                        }
                                        else
                                        {
                                            Debug.Log("Player pin changed on the server!");
                                        }

                                        ProgressDialogUI.CloseProgressDialog();
                                    }));
                        }
                    }
                };
            });
        }
    }
}
