/*
 * Shows the settings hub. The player settings button appears only when a current player exists and
 * HaveSettingsForPlayer agrees. OpenPlayerSettings switches menus, hands the current player to
 * PlayerSettingsMenu and clears ManagerRef, so language changes there notify no PlayerManager.
 */
using QuateVia;
using QuateVia.player;
using UnityEngine;
using UnityEngine.UI;


namespace QuateVia.ui.menus
{
    public class SettingsMenu : BaseMenu
    {
        [SerializeField]
        private GameObject playerSettingsButton = null;

        internal override void OnShowMenu()
        {
            base.OnShowMenu();
            // Enable player settings button if have settings for the current player
            playerSettingsButton.SetActive(PlayerHandler.CurrentPlayer != null && PlayerSettingsMenu.HaveSettingsForPlayer(PlayerHandler.CurrentPlayer));
        }

        public void OpenPlayerSettings()
        {
            MenuManager.Instance.SwitchMenu("PlayerSettingsMenu", delegate (GameObject menu)
            {
                var pm = menu.GetComponent<ui.menus.PlayerSettingsMenu>();
                pm.CurrentPlayer = player.PlayerHandler.CurrentPlayer;
                pm.ManagerRef = null;
            });
        }
   }
}
