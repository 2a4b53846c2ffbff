/*
 * Pauses the game while the player selector's exit menu is shown and unpauses it when the menus
 * are left, and it hides the feedback button when feedback is turned off or on iPhone and macOS
 * players.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuateVia.ui.menus
{
    public class PlayerSelectorExitMenu : BaseMenu
    {
        internal override void OnShowMenu()
        {
            Game.SetPaused(true, PauseCause.Menu);
            
            if (!game.GameSettings.ShowFeedbackScreen || Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
            {
                Transform feedbackButton = transform.FindTransformInChildren("FeedbackButton");
                if (feedbackButton != null)
                    feedbackButton.gameObject.SetActive(false);
            }
        }

        internal override void OnLeavingMenus()
        {
            Game.SetPaused(false, PauseCause.Menu);
        }
    }
}
