// The host's settings prefabs: the settings menu, the player settings menu (a menu, or embedded in
// the host-only scene PlayerSettingsEmbedded), the PIN dialog with its picture collection, the
// ContentLanguages asset read from Resources/ContentLanguages.txt.
// Buttons are wired as Unity's inspector would. Written for this project.
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using QuateVia.player;
using QuateVia.ui.menus;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static QuateVia.Host.Scenes;

namespace QuateVia.Host
{
	public static partial class Prefabs
	{
		static GameObject SettingsMenu()
		{
			SettingsMenu menu = UI<SettingsMenu>("SettingsMenu", null);
			Button("playerSettingsButton", menu.transform, menu.OpenPlayerSettings);
			Button("BackButton", menu.transform, menu.BackToPreviousMenu);
			return Fill(menu).gameObject;
		}

		/// <summary>The player settings: the PIN and exit buttons, and each section (letter case,
		/// reading level, content language) with its dropdown and the dropdown's Label.</summary>
		static GameObject PlayerSettingsMenu(bool embedded)
		{
			PlayerSettingsMenu menu = UI<PlayerSettingsMenu>("PlayerSettingsMenu", null);
			if (embedded) Bind(menu, "menuMode", QuateVia.ui.menus.PlayerSettingsMenu.PlayerSettingsMenuMode.EmbeddedIntoScene);
			Button("pinButton", menu.transform, menu.SetPlayerPIN);
			Button("exitButton", menu.transform, menu.BackToPreviousMenu);
			Dropdown("lettercase", menu.transform).onValueChanged.AddListener(menu.SwitchLetterCase);
			Dropdown("readingLevel", menu.transform).onValueChanged.AddListener(menu.SwitchReadingLevel);
			Dropdown("immigrantLang", menu.transform).onValueChanged.AddListener(menu.SwitchImmigrantContentLanguage);
			Fill(menu);
			Sprites(menu);
			return menu.gameObject;
		}

		static TMP_Dropdown Dropdown(string section, Transform parent)
		{
			TMP_Dropdown d = UI<TMP_Dropdown>(section + "Dropdown", UI(section + "Settings", parent).transform);
			UI<TextMeshProUGUI>("Label", d.transform);
			return d;
		}

		/// <summary>Gives each unset Sprite field of the component a blank sprite named after the field.</summary>
		static void Sprites(Component c)
		{
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (f.FieldType == typeof(Sprite) && !(f.GetValue(c) as Sprite)) f.SetValue(c, Icon(f.Name));
		}

		/// <summary>The PIN dialog: the caption, four code slots (a click empties one), nine
		/// pictures (a click fills the next slot), the show-code toggle, and the done, clear and
		/// cancel buttons; its pictures come from a collection of twelve blank sprites.</summary>
		static GameObject PlayerCodeDialog()
		{
			PlayerCodeDialog dialog = UI<PlayerCodeDialog>("PlayerCodeDialog", null);
			UI<TextMeshProUGUI>("caption", dialog.transform);
			Transform row = UI("slots", dialog.transform).transform;
			PinSlot[] slots = new PinSlot[4];
			for (int i = 0; i < slots.Length; i++)
			{
				PinSlot slot = slots[i] = Fill(UI<PinSlot>("slot" + (i + 1), row));
				Call(slot.gameObject, dialog, "RemoveAssigned", slot);
				slot.image.gameObject.SetActive(false);
			}
			Transform pictures = UI("pictures", dialog.transform).transform;
			Image[] images = new Image[9];
			for (int i = 0; i < images.Length; i++)
			{
				Image image = images[i] = UI<Image>("picture" + (i + 1), pictures);
				Call(image.gameObject, dialog, "AssignNextPicture", image);
			}
			List<Sprite> sprites = new List<Sprite>();
			foreach (string name in new[] { "apple", "ball", "bird", "boat", "car", "cat", "dog", "fish", "house", "moon", "star", "tree" })
				sprites.Add(Icon(name));
			Bind(dialog, "spriteCollection", new SpriteCollection { sprites = sprites });
			Bind(dialog, "selectedSlots", slots);
			Bind(dialog, "availableImages", images);
			UI<Toggle>("showCodeToggle", dialog.transform).onValueChanged.AddListener(dialog.ShowCode);
			Button("doneButton", dialog.transform, dialog.Apply);
			Button("ClearButton", dialog.transform, dialog.ClearPin);
			Button("CancelButton", dialog.transform, dialog.Cancel);
			Fill(dialog);
			Sprites(dialog);
			return dialog.gameObject;
		}

		/// <summary>A button on the object whose click calls the target's method with the argument.</summary>
		static void Call(GameObject button, Component target, string method, Object argument)
		{
			InspectorCall call = button.AddComponent<InspectorCall>();
			call.target = target;
			call.method = method;
			call.argument = argument;
			button.AddComponent<Button>().onClick.AddListener(call.Invoke);
		}

		/// <summary>The content languages, one "code=name" a line, each with a blank icon.</summary>
		static Object ContentLanguages()
		{
			List<ContentLanguage> languages = new List<ContentLanguage>();
			foreach (string line in File.ReadAllLines(Path.Combine(EngineHost.ResourcesFolder, "ContentLanguages.txt")))
			{
				int eq = line.IndexOf('=');
				if (line.StartsWith("#") || eq < 0) continue;
				string code = line.Substring(0, eq).Trim();
				languages.Add(new ContentLanguage { languageCode = code, languageName = line.Substring(eq + 1).Trim(), languageIcon = Icon("flag_" + code) });
			}
			return new ContentLanguageAsset { languages = languages.ToArray() };
		}

		/// <summary>Host-only scene: the player settings embedded in a scene, set up for the current
		/// player as an embedding scene's script would.</summary>
		static void EmbeddedPlayerSettings()
		{
			Transform canvas = UI<Canvas>("Canvas", null).transform;
			PlayerSettingsMenu menu = PlayerSettingsMenu(true).GetComponent<PlayerSettingsMenu>();
			menu.transform.SetParent(canvas, false);
			canvas.gameObject.AddComponent<EmbeddingScene>().menu = menu;
		}
	}

	/// <summary>Stands in for a call with one argument as Unity's inspector binds it to a button.</summary>
	public class InspectorCall : MonoBehaviour
	{
		public Component target;
		public string method;
		public Object argument;

		public void Invoke() => target.GetType().GetMethod(method).Invoke(target, new object[] { argument });
	}

	/// <summary>Stands in for the script of a button that opens a menu (as SoundMenuButton does).</summary>
	public class MenuButton : MonoBehaviour
	{
		public string menuName;

		public void OnClick() => MenuManager.Instance.SwitchMenu(menuName);
	}

	/// <summary>Stands in for the script of a scene that embeds the player settings.</summary>
	public class EmbeddingScene : MonoBehaviour
	{
		public PlayerSettingsMenu menu;

		void Start() => menu.Initialize(PlayerHandler.CurrentPlayer);
	}
}
