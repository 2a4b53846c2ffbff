/*
 * Exit menu of the player manager: on show it hides the feedback button when game settings turn
 * feedback off and, for non-local users, loads the password-prompt toggle from the user's
 * settings. The toggle's value is written back and saved when the menu hides or the user exits to
 * the player selector.
 */
using QuateVia.user;
using UnityEngine;
using UnityEngine.UI;

namespace QuateVia.ui.menus
{
    public class PlayerManagerExitMenu : BaseMenu
    {
        [SerializeField]
        private Toggle askForPasswordToggle;

        internal override void OnShowMenu()
        {
            base.OnShowMenu();
            
            if (!game.GameSettings.ShowFeedbackScreen)
            {
                // Found by name among the children; if no such child exists, nothing is hidden.
                Transform feedbackButton = transform.FindTransformInChildren("FeedbackButton");
                if (feedbackButton != null)
                    feedbackButton.gameObject.SetActive(false);
            }

            // The password option only exists for non-local users; for local users the whole row
            // is hidden.
            if (!UserHandler.Instance.CurrentUser.isLocal)
            {
                askForPasswordToggle.isOn = UserHandler.Instance.CurrentUser.settings.askForPlayerManagerPassword;
            }
            else
            {
                askForPasswordToggle.transform.parent.gameObject.SetActive(false);
            }
        }
        
        internal override void OnHideMenu()
        {
            base.OnHideMenu();
            // The toggle is saved whenever the menu hides, not only when exiting to the player
            // selector.
            SavePrefs(false);
        }

        /// <summary>
        /// Local users are skipped, matching the hidden toggle row, so their settings are never
        /// overwritten.
        /// </summary>
        private void SavePrefs(bool exit)
        {
            if (!UserHandler.Instance.CurrentUser.isLocal)
            {
                UserHandler.Instance.CurrentUser.settings.askForPlayerManagerPassword = askForPasswordToggle.isOn;
                UserHandler.Instance.SaveToFile();
            }
        }
        
        public void ExitToPlayerSelector()
        {
            // Saves the toggle before the module switch leaves this menu.
            SavePrefs(true);
            Game.Instance.ActivateModule(SceneName.PlayerSelector);
        }
    }
}
