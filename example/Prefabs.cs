// The host's prefabs, registered under the names the game loads them by: the pause menus (one per
// menu type a scene can open), the player selector's exit menu, the resolution and sound menus,
// the text field, confirm and error dialogs, and the progress dialog. Buttons are wired with
// method groups on the prefab's own components, as Unity's inspector does. Written for this project.
using System;
using QuateVia.sound;
using QuateVia.ui.menus;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static QuateVia.Host.Scenes;

namespace QuateVia.Host
{
	public static partial class Prefabs
	{
		public static void Register()
		{
			EngineHost.RegisterPrefab("PauseMenu", () => Pause("PauseMenu", PauseMenu.MenuType.InGamePauseMenu));
			foreach (PauseMenu.MenuType type in new[] { PauseMenu.MenuType.LevelSelectorPauseMenu, PauseMenu.MenuType.MinimalPauseMenu, PauseMenu.MenuType.ExitConfirmationMenu })
			{
				PauseMenu.MenuType t = type;
				EngineHost.RegisterPrefab(t.ToString(), () => Pause(t.ToString(), t));
			}
			EngineHost.RegisterPrefab("PlayerSelectorExitMenu", ExitMenu);
			EngineHost.RegisterPrefab("Resolution Menu", ResolutionMenu);
			EngineHost.RegisterPrefab("SoundMenu", SoundMenu);
			EngineHost.RegisterPrefab("TextFieldDialog", TextFieldDialog);
			EngineHost.RegisterPrefab("ConfirmDialog", () => Dialog("ConfirmDialog"));
			EngineHost.RegisterPrefab("ErrorDialog", () => Dialog("ErrorDialog"));
			EngineHost.RegisterPrefab("ProgressDialogCanvas", ProgressDialog);
			EngineHost.RegisterPrefab("SettingsMenu", SettingsMenu);
			EngineHost.RegisterPrefab("PlayerSettingsMenu", () => PlayerSettingsMenu(false));
			EngineHost.RegisterPrefab("PlayerCodeDialog", PlayerCodeDialog);
			EngineHost.RegisterResource("ContentLanguages", ContentLanguages);
			EngineHost.RegisterScene("PlayerSettingsEmbedded", EmbeddedPlayerSettings);
			RegisterPlayerManagerPrefabs();
		}

		static Sprite Icon(string name)
		{
			Sprite s = Sprite.Create(new Texture2D(), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f), 100f, 0, SpriteMeshType.FullRect);
			s.name = name;
			return s;
		}

		/// <summary>A pause menu: its buttons under "buttons" (PauseMenu looks up
		/// buttons/SettingsButton and a FeedbackButton below it), the quit button's icon and the map sprite.</summary>
		static GameObject Pause(string name, PauseMenu.MenuType type)
		{
			PauseMenu menu = UI<PauseMenu>(name, null);
			menu.menuType = type;
			Transform buttons = UI("buttons", menu.transform).transform;
			Button("ResumeButton", buttons, menu.CloseAllMenus);
			OpenMenuButton("SettingsButton", buttons, "SettingsMenu");
			SoundMenuButton sound = Button("SoundButton", buttons).gameObject.AddComponent<SoundMenuButton>();
			sound.GetComponent<Button>().onClick.AddListener(sound.OnClick);
			ResolutionButton resolution = Button("ResolutionButton", buttons).gameObject.AddComponent<ResolutionButton>();
			resolution.GetComponent<Button>().onClick.AddListener(resolution.OnClick);
			Button("FeedbackButton", buttons);
			OpenMenuButton("infoButton", buttons, "PlayerInfoSubmenu");
			PauseMenuExits exits = menu.gameObject.AddComponent<PauseMenuExits>();
			Button("changePlayerButton", buttons, exits.ChangePlayer).gameObject.SetActive(false);
			UI<Image>("quitButtonIcon", Button("quitButton", buttons, exits.QuitLevel).transform).sprite = Icon("QuitIcon");
			menu.mapSprite = Icon("MapIcon");
			Fill(menu);
			return menu.gameObject;
		}

		static GameObject ExitMenu()
		{
			PlayerSelectorExitMenu menu = UI<PlayerSelectorExitMenu>("PlayerSelectorExitMenu", null);
			Button("FeedbackButton", menu.transform);
			Button("BackButton", menu.transform, menu.BackToPreviousMenu);
			return menu.gameObject;
		}

		/// <summary>The resolution menu: a CanvasGroup on the menu, the list of resolutions (a
		/// ToggleGroup) with its line prefab (Toggle, Image, text), the confirmation dialog.</summary>
		static GameObject ResolutionMenu()
		{
			ResolutionMenu menu = UI<ResolutionMenu>("Resolution Menu", null);
			menu.gameObject.AddComponent<CanvasGroup>();
			Transform panel = UI("resolutionPanel", menu.transform).transform;
			UI<ToggleGroup>("resolutionContents", panel);
			UI<Scrollbar>("resolutionScrollbar", panel);
			UI<Toggle>("fullScreenToggle", panel);
			GameObject line = UI("ResolutionLine", null);
			line.AddComponent<Toggle>();
			line.AddComponent<Image>();
			UI<TextMeshProUGUI>("Label", line.transform);
			menu.resolutionLinePrefab = line;
			Fill(menu);
			// The menu's group turns non-interactable while the confirmation shows; the dialog's own does not follow it.
			menu.confirmDialog.AddComponent<CanvasGroup>().ignoreParentGroups = true;
			Button("AcceptButton", menu.confirmDialog.transform, menu.AcceptResolution);
			Button("RevertButton", menu.confirmDialog.transform, menu.RevertResolution);
			menu.confirmDialog.SetActive(false);
			Button("ApplyButton", menu.transform, menu.ApplySettings);
			Button("BackButton", menu.transform, menu.BackToPreviousMenu);
			return menu.gameObject;
		}

		static GameObject SoundMenu()
		{
			SoundMenu menu = UI<SoundMenu>("SoundMenu", null);
			VolumeSlider("music", menu.transform, true);
			VolumeSlider("effects", menu.transform, false);
			Fill(menu);
			Button("SaveButton", menu.transform, menu.Save);
			Button("BackButton", menu.transform, menu.BackToPreviousMenu);
			return menu.gameObject;
		}

		static GameObject TextFieldDialog()
		{
			TextFieldDialog dialog = UI<TextFieldDialog>("TextFieldDialog", null);
			UI<TextMeshProUGUI>("placeholder", UI<TMP_InputField>("inputField", dialog.transform).transform).text = "...";
			Fill(dialog);
			EngineHost.AddVoidListener(dialog.inputField.onValueChanged, dialog.ValueChangeListener);
			dialog.okButton.onClick.AddListener(dialog.ApplyText);
			Button("CancelButton", dialog.transform, dialog.CancelDialog);
			return dialog.gameObject;
		}

		static GameObject Dialog(string name)
		{
			DialogMenu dialog = Fill(UI<DialogMenu>(name, null));
			dialog.yesButton.onClick.AddListener(dialog.Yes);
			dialog.noButton.onClick.AddListener(dialog.No);
			dialog.okButton.onClick.AddListener(dialog.Ok);
			return dialog.gameObject;
		}

		/// <summary>The progress dialog: Canvas and CanvasGroup on its object, one progress bar, the
		/// stop button, and the bar prefab for more bars.</summary>
		static GameObject ProgressDialog()
		{
			ProgressDialogUI dialog = UI<ProgressDialogUI>("ProgressDialogCanvas", null);
			dialog.gameObject.AddComponent<Canvas>();
			Bind(dialog, "canvasGroup", dialog.gameObject.AddComponent<CanvasGroup>());
			Fill(UI<ProgressBarUI>("ProgressBar", dialog.transform));
			dialog.progressBarPrefab = Fill(UI<ProgressBarUI>("ProgressBar", null)).gameObject;
			Fill(dialog);
			dialog.stopButton.onClick.AddListener(dialog.Cancel);
			return dialog.gameObject;
		}
	}

	/// <summary>Stands in for the scripts of the pause menus' change-player and quit buttons.</summary>
	public class PauseMenuExits : MonoBehaviour
	{
		/// <summary>Back to the player selector, as PlayerManagerExitMenu.ExitToPlayerSelector goes.</summary>
		public void ChangePlayer() => Game.Instance.ActivateModule(SceneName.PlayerSelector);

		/// <summary>Leaves the level for the map unrecorded, as a finished level moves on.</summary>
		public void QuitLevel() => GameHandler.Instance.LevelFinished(SceneName.GameMapScene);
	}
}
