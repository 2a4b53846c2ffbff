/*
 * Runs a pause menu whose buttons depend on which kind of menu it is set up as. Start adjusts the
 * quit and change-player buttons once. Each showing pauses the game, hides the info, settings and
 * feedback buttons where they don't apply, and subscribes ResumeGame to the menu manager's leaving
 * event. ResumeGame unpauses the game when the menus are left.
 */
using UnityEngine;
using QuateVia;
using QuateVia.ui.menus;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace QuateVia.ui.menus
{
	public class PauseMenu : BaseMenu
	{
		void Start()
		{
			// In the in-game variant the quit icon becomes the map sprite when levels are picked
			// from a map. The level selector variant swaps quit for change-player, and the minimal
			// variant hides both.
			switch (menuType)
			{
                case MenuType.InGamePauseMenu:
                    if(game.GameSettings.levelSelection.levelSelector == game.LevelSelectorType.MAP && mapSprite != null)
						quitButtonIcon.sprite = mapSprite;
                    break;
				case MenuType.LevelSelectorPauseMenu:
					quitButton.SetActive(false);
					changePlayerButton.SetActive(true);
					break;
				case MenuType.MinimalPauseMenu:
					quitButton.SetActive(false);
					changePlayerButton.SetActive(false);
					break;
			}
		}
	
		internal override void OnShowMenu()
		{
			// ResumeGame removes itself when it runs, so each showing adds exactly one handler and
			// the game unpauses once.
			MenuManager.Instance.OnLeavingMenusListener += ResumeGame;
			
			Game.SetPaused(true, PauseCause.Menu);
			
			// The info button stays visible only in the level selector pause menu, and only when
			// the game settings turn on the player info menu.
			if (menuType != MenuType.LevelSelectorPauseMenu || (menuType == MenuType.LevelSelectorPauseMenu && !game.GameSettings.showPlayerInfoMenu))
			{
				if (infoButton != null)
					infoButton.SetActive(false);
			}

			if (menuType == MenuType.InGamePauseMenu)
			{
				buttons.transform.Find("SettingsButton").gameObject.SetActive(false);
				if (infoButton != null)
					infoButton.SetActive(false);
			}
			// Feedback is hidden when it is turned off in the settings and on iPhone and macOS
			// players.
			if (!game.GameSettings.ShowFeedbackScreen || Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
			{
				Transform feedbackButton = transform.FindTransformInChildren("FeedbackButton");
				if (feedbackButton != null)
					feedbackButton.gameObject.SetActive(false);
			}
		}

		internal override void OnHideMenu()
		{
			if (menuType == MenuType.InGamePauseMenu)
			{
				MenuManager.Instance.OnLeavingMenusListener -= ResumeGame;
			}
		}
		
		private void ResumeGame(GameObject lastMenu)
		{
			// Unpausing with the same Menu cause that OnShowMenu used removes only the menu's own
			// pause.
			MenuManager.Instance.OnLeavingMenusListener -= ResumeGame;
			Game.SetPaused(false, PauseCause.Menu);
		}

		public void CloseAllMenus()
		{
			MenuManager.Instance.CloseAllMenus();
		}

		public GameObject buttons;
		public UnityEngine.GameObject quitButton;
		public UnityEngine.GameObject changePlayerButton;
		public UnityEngine.GameObject infoButton;
		public Image quitButtonIcon;
		public Sprite mapSprite;
		public MenuType menuType;

		public enum MenuType
		{
			InGamePauseMenu,
			PlayerSelectorExitMenu,
			LevelSelectorPauseMenu,
			ExitConfirmationMenu,
			MinimalPauseMenu
		}
	}

}
