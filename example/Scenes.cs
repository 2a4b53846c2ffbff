// The host's scenes: the reflection helper that fills a component's serialized fields with child
// objects, and the builders of the scenes Boot, PlayerSelector, GameMapScene and the host-only Test
// scene. Each scene holds just the objects its scripts look up or bind; buttons are wired as
// Unity's inspector would. Written for this project.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using Prime31.GoKitLite;
using QuateVia.levelselector;
using QuateVia.playerselector;
using QuateVia.sound;
using QuateVia.ui.menus;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace QuateVia.Host
{
	public static partial class Scenes
	{
		/// <summary>A fresh engine with the host's scenes, prefabs and launch settings registered.</summary>
		public static void Setup(HostOptions options)
		{
			EngineHost.Reset();
			if (options.DataFolder != null) EngineHost.DataFolder = options.DataFolder;
			if (options.Dpi >= 0) EngineHost.ScreenDpi = options.Dpi;
			// The screen's modes, in the order a driver might list them.
			EngineHost.Resolutions = new[] { Res(1280, 720), Res(1920, 1080), Res(1024, 768), Res(1920, 1200), Res(1280, 1024), Res(1680, 1050), Res(2560, 1080) };
			string overrides = options.LaunchSettingsLines();
			if (overrides.Length > 0)
			{
				string file = File.ReadAllText(Path.Combine(EngineHost.ResourcesFolder, "LaunchSettings.txt"));
				EngineHost.RegisterResource("LaunchSettings", () => new TextAsset(file + "\n# host options\n" + overrides));
			}
			EngineHost.RegisterScene("Boot", Boot);
			EngineHost.RegisterScene(SceneName.PlayerSelector.ToString(), PlayerSelector);
			EngineHost.RegisterScene("Test", Test);
			EngineHost.RegisterScene("JoinDemo", JoinDemoScene);
			EngineHost.RegisterScene("MinimalPairDemo", MinimalPairDemoScene);
			EngineHost.RegisterScene("DialogueGame", DialogueGameScene);
			EngineHost.RegisterScene("FreestyleForming", FreestyleFormingScene);
			EngineHost.RegisterScene(SceneName.GameMapScene.ToString(), GameMapScene);
			RegisterPlayerManagerScenes();
			// Scenes still without their objects: the player creation scenes.
			foreach (SceneName empty in new[] { SceneName.LootBoxScreen, SceneName.CardProjectUserRegistrationScreen })
				EngineHost.RegisterScene(empty.ToString(), () => { });
			EngineHost.RegisterScene("Digging", Digging);
			EngineHost.RegisterScene("SaveGame", SaveGame);
			Prefabs.Register();
		}

		static Resolution Res(int width, int height) => EngineHost.MakeResolution(width, height);

		/// <summary>Loads Boot (Game) and runs the frames in which the game opens its first scene.</summary>
		public static void Start()
		{
			SceneManager.LoadScene("Boot");
			EngineHost.RunFrames(2);
		}

		// ---- the reflection helper ----

		/// <summary>
		/// Fills each unset serialized field (public or [SerializeField]) of the component that
		/// refers to a GameObject or a component with the object named after the field anywhere below
		/// the component's object, made as a child when there is none, with the component added when
		/// missing. New components of the game's own types are filled the same way. Fields named
		/// in skip are left unset.
		/// </summary>
		public static T Fill<T>(T component, params string[] skip) where T : Component
		{
			for (Type t = component.GetType(); t != null && t.Assembly != typeof(MonoBehaviour).Assembly; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (f.FieldType != typeof(GameObject) && !typeof(Component).IsAssignableFrom(f.FieldType)) continue;
					if (f.GetValue(component) as UnityEngine.Object || Array.IndexOf(skip, f.Name) >= 0) continue;
					f.SetValue(component, Child(component.transform, f.Name, f.FieldType));
				}
			return component;
		}

		/// <summary>The object named name below parent (made if missing), or its component of the type.</summary>
		public static object Child(Transform parent, string name, Type type)
		{
			Transform found = Below(parent, name);
			GameObject g = found ? found.gameObject : EngineHost.CreateObject(name, parent, parent is RectTransform);
			if (type == typeof(GameObject)) return g;
			if (type == typeof(Transform) || type == typeof(RectTransform))
			{
				if (type == typeof(RectTransform)) EngineHost.AddComponent(g, typeof(RectTransform));
				return g.transform;
			}
			foreach (Component c in g.GetComponents<Component>()) if (type.IsInstanceOfType(c)) return c;
			Component made = EngineHost.AddComponent(g, type == typeof(TMP_Text) ? typeof(TextMeshProUGUI) : type);
			if (made.GetType().Assembly == typeof(Game).Assembly) Fill(made);
			return made;
		}

		static Transform Below(Transform parent, string name)
		{
			for (int i = 0; i < parent.childCount; i++)
			{
				Transform c = parent.GetChild(i);
				Transform hit = c.name == name ? c : Below(c, name);
				if (hit) return hit;
			}
			return null;
		}

		/// <summary>Sets a serialized field by name (for private [SerializeField] fields, also a base class's).</summary>
		public static void Bind(Component component, string field, object value)
		{
			Type t = component.GetType();
			while (t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) == null) t = t.BaseType;
			t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
		}

		public static GameObject UI(string name, Transform parent) => EngineHost.CreateObject(name, parent, true);

		public static T UI<T>(string name, Transform parent) where T : Component => UI(name, parent).AddComponent<T>();

		/// <summary>A button whose click calls the actions (method groups, as the inspector wires them).</summary>
		public static Button Button(string name, Transform parent, params UnityAction[] onClick)
		{
			Button b = UI<Button>(name, parent);
			foreach (UnityAction a in onClick) b.onClick.AddListener(a);
			return b;
		}

		/// <summary>A button whose MenuButton opens the named menu.</summary>
		public static Button OpenMenuButton(string name, Transform parent, string menuName)
		{
			Button b = Button(name, parent);
			MenuButton opener = b.gameObject.AddComponent<MenuButton>();
			opener.menuName = menuName;
			b.onClick.AddListener(opener.OnClick);
			return b;
		}

		/// <summary>A volume slider: Slider and AudioSource on its object, its output group on the
		/// game's mixer, the mixer parameter of the music or effects engine, the slider wired to it.</summary>
		public static SoundVolumeSlider VolumeSlider(string name, Transform parent, bool music)
		{
			GameObject g = UI(name, parent);
			SoundVolumeSlider s = g.AddComponent<SoundVolumeSlider>();
			s.slider = g.AddComponent<Slider>();
			s.audioSource = g.AddComponent<AudioSource>();
			s.audioSource.outputAudioMixerGroup = EngineHost.CreateMixerGroup(MusicEngine.Instance.audioMixer);
			s.audioPropertyName = music ? MusicEngine.Instance.musicVolumeParameter : SoundEngine.Instance.effectsVolumeParameter;
			Fill(s);
			EngineHost.AddVoidListener(s.slider.onValueChanged, s.UpdateVolume);
			return s;
		}

		internal static void Open(string menu) => MenuManager.Instance.SwitchMenu(menu);

		// ---- scenes ----

		/// <summary>Boot: the object Game with the game's start class and its GUI camera.</summary>
		static void Boot()
		{
			GameObject game = new GameObject("Game");
			game.AddComponent<Game>().guiCamera = EngineHost.CreateObject("GUICamera", game.transform).AddComponent<Camera>();
		}

		/// <summary>
		/// The player selector: its module with the player list and its entry model (a button with
		/// a Name text), the search field with its error mark and shake, the group list, the user
		/// name panel with its connection warning, the new player and player manager buttons, the
		/// title logo, and the buttons of the menus: exit, sound, resolution, and the volume panel.
		/// </summary>
		static void PlayerSelector()
		{
			PlayerSelector selector = new GameObject("PlayerSelector").AddComponent<PlayerSelector>();
			Transform canvas = UI<Canvas>("Canvas", null).transform;
			canvas.GetComponent<Canvas>().worldCamera = Game.GetGUICamera();
			selector.playerList = UI("PlayerList", canvas).transform;
			selector.playerEntryModel = Button("PlayerEntry", canvas).gameObject;
			UI<TextMeshProUGUI>("Name", selector.playerEntryModel.transform);
			selector.playerEntryModel.SetActive(false);

			PlayerSearchField search = UI<PlayerSearchField>("PlayerSearchField", canvas);
			Bind(search, "playerSelector", selector);
			TMP_InputField input = UI<TMP_InputField>("inputField", search.transform);
			input.gameObject.AddComponent<Image>();
			Shake shake = input.gameObject.AddComponent<Shake>();
			shake.enabled = false;
			Bind(search, "shake", shake);
			Fill(search);
			search.transform.Find("exclamation").gameObject.SetActive(false);
			EngineHost.AddVoidListener(input.onValueChanged, search.TextUpdated);
			EngineHost.AddVoidListener(input.onEndEdit, search.EndEdit);

			// The group list fills itself in OnEnable, so it is enabled once its fields are set.
			GameObject groupsObject = UI("PlayerGroupList", canvas);
			groupsObject.SetActive(false);
			PlayerGroupList groups = Fill(groupsObject.AddComponent<PlayerGroupList>());
			groups.groupsDropdown.captionText = UI<TextMeshProUGUI>("caption", groups.groupsDropdown.transform);
			groups.groupsDropdown.onValueChanged.AddListener(groups.GroupChanged);
			UnityEvent<long> changed = new PlayerGroupChangedEvent();
			changed.AddListener(selector.PlayerGroupChanged);
			Bind(groups, "onPlayerGroupChanged", changed);
			groupsObject.SetActive(true);
			LoggedUserName loggedUser = Fill(UI<LoggedUserName>("LoggedUserName", canvas));
			loggedUser.warnings.warning.AddComponent<TextMeshProUGUI>().text = "No connection to the game server";
			NewPlayerButton newPlayer = Button("NewPlayerButton", canvas).gameObject.AddComponent<NewPlayerButton>();
			newPlayer.GetComponent<Button>().onClick.AddListener(newPlayer.OnClick);
			Button manager = Button("PlayerManagerButton", canvas);
			manager.onClick.AddListener(manager.gameObject.AddComponent<PlayerManagerButton>().StartPlayerManager);
			Bind(manager.gameObject.AddComponent<PlayerManagerButtonVisibility>(), "playerManagerButton", manager);
			UI<Image>("TitleLogo", canvas).gameObject.AddComponent<LoadTitleLogoSprite>();
			Button("ExitButton", canvas, () => Open("PlayerSelectorExitMenu"));
			SoundMenuButton sound = Button("SoundButton", canvas).gameObject.AddComponent<SoundMenuButton>();
			sound.GetComponent<Button>().onClick.AddListener(sound.OnClick);
			ResolutionButton resolution = Button("ResolutionButton", canvas).gameObject.AddComponent<ResolutionButton>();
			resolution.GetComponent<Button>().onClick.AddListener(resolution.OnClick);

			GameObject panel = UI("VolumePanel", canvas);
			panel.SetActive(false);
			Button("VolumeButton", canvas, () => panel.SetActive(true));
			SaveVolumes volumes = panel.AddComponent<SaveVolumes>();
			VolumeSlider("music", panel.transform, true);
			VolumeSlider("effects", panel.transform, false);
			Fill(volumes);
			Button("SaveButton", panel.transform, volumes.Save);
			Button("CloseButton", panel.transform, () => panel.SetActive(false));
		}

		/// <summary>The map, where a chosen player goes and a finished level lands: the level
		/// selector with its level list and entry model (a button with a Name text), and a button
		/// that opens its pause menu.</summary>
		static void GameMapScene()
		{
			LevelSelector selector = new GameObject("LevelSelector").AddComponent<LevelSelector>();
			Transform canvas = UI<Canvas>("Canvas", null).transform;
			selector.levelList = UI("LevelList", canvas).transform;
			selector.levelEntryModel = Button("LevelEntry", canvas).gameObject;
			UI<TextMeshProUGUI>("Name", selector.levelEntryModel.transform);
			selector.levelEntryModel.SetActive(false);
			OpenMenuButton("PauseButton", canvas, "LevelSelectorPauseMenu");
		}

		/// <summary>
		/// Host-only scene with the helpers that no scene of the first commit shows: buttons that
		/// open the pause menus and the dialogs, TestToggle with the progress dialog, OpenUrl, a
		/// wait in real seconds, the canvas, camera and text helpers, a text alpha tween and the
		/// particles test.
		/// </summary>
		static void Test()
		{
			Transform canvas = UI<Canvas>("Canvas", null).transform;
			canvas.gameObject.AddComponent<PhysicalResolutionCustom>();
			canvas.gameObject.AddComponent<ReferenceResolution>();
			foreach (string menu in new[] { "PauseMenu", "LevelSelectorPauseMenu", "MinimalPauseMenu", "ExitConfirmationMenu" })
			{
				string name = menu;
				Button(menu + "Button", canvas, () => Open(name));
			}
			Button("TextFieldButton", canvas, () => MenuManager.Instance.SwitchMenu("TextFieldDialog", delegate(GameObject menu)
			{
				TextFieldDialog dialog = menu.GetComponent<TextFieldDialog>();
				dialog.title.text = "Your name";
				dialog.resultEvent = (canceled, text) => Debug.Log("TextFieldDialog result: canceled " + canceled + ", text " + (text ?? "null"));
			}));
			Button("ConfirmButton", canvas, () => MenuManager.Instance.ShowConfirmDialog("Question", "Go on?", answer => Debug.Log("ConfirmDialog answer: " + answer)));
			Button("ErrorButton", canvas, () => MenuManager.Instance.ShowErrorDialog("Error", "Something failed."));

			TestToggle toggle = Button("TestToggle", canvas).gameObject.AddComponent<TestToggle>();
			toggle.GetComponent<Button>().onClick.AddListener(toggle.Toggle);
			Button("HideProgressButton", canvas, () => CallInternal(typeof(ProgressDialogUI), "HideDialog"));
			Button("RestoreProgressButton", canvas, () => CallInternal(typeof(ProgressDialogUI), "RestoreDialog"));

			Type openUrlType = typeof(Game).Assembly.GetType("OpenUrl");
			Button openUrl = Button("OpenUrlButton", canvas);
			Component opener = EngineHost.AddComponent(openUrl.gameObject, openUrlType);
			openUrl.onClick.AddListener(() => openUrlType.GetMethod("OpenURL").Invoke(opener, new object[] { "https://example.com/quatevia" }));

			Button wait = Button("WaitButton", canvas);
			wait.onClick.AddListener(() => wait.StartCoroutine(WaitRealSeconds(1f)));

			RectTransform area = UI("ImageArea", canvas).GetComponent<RectTransform>();
			area.sizeDelta = new Vector2(400, 300);
			area.gameObject.AddComponent<RectTransformDimensionChangeListener>().DimensionsChangeEvent +=
				() => Debug.Log("ImageArea dimensions changed: " + area.rect.width.ToString(CultureInfo.InvariantCulture) + " x " + area.rect.height.ToString(CultureInfo.InvariantCulture));
			RawImagePreserveAspect fit = UI("Image", area).AddComponent<RawImagePreserveAspect>();
			fit.GetComponent<RawImage>().texture = new Texture2D();
			fit.fitIntoArea = area;
			fit.resizeAreaToContent = true;
			fit.padding = new RawImagePreserveAspect.Padding { top = 10, bottom = 10, left = 10, right = 10 };

			TextHeightFitter fitter = UI<TextHeightFitter>("FittedText", canvas);
			fitter.tmp = fitter.gameObject.AddComponent<TextMeshProUGUI>();
			fitter.tmp.text = "one line";
			fitter.layoutElement = fitter.gameObject.AddComponent<LayoutElement>();
			TMP_InputField input = UI<TMP_InputField>("TextInput", canvas);
			input.onValueChanged.AddListener(fitter.tmp.SetText);

			TextMeshProUGUI fading = UI<TextMeshProUGUI>("FadingText", canvas);
			fading.text = "fading out";
			GoKitLite.instance.propertyTween(new TextAlphaTweenProperty(fading.gameObject, 0f), 2f);

			GameObject main = new GameObject("MainCamera");
			EngineHost.SetTag(main, "MainCamera");
			EnableBlur blur = main.AddComponent<EnableBlur>();
			blur.backgroundRT = new RenderTexture();
			Fill(blur);
			blur.firstPass.SetActive(false);
			blur.finalPass.SetActive(false);
			ForceCameraAspectRatio uiCamera = new GameObject("UICamera").AddComponent<ForceCameraAspectRatio>();
			uiCamera.aspectRatioFromCamera = main.GetComponent<Camera>();
			uiCamera.GetComponent<Camera>().aspect = 16f / 9f;

			new GameObject("EventSystem").AddComponent<EventSystem>().gameObject.AddComponent<PhysicalDragThreshold>();
			// The player info menu (opened from a level selector's pause menu) with the module that such a
			// scene holds: PlayerInfoSubmenu runs its loading there.
			Button("PlayerInfoButton", canvas, () => Open("PlayerInfoSubmenu"));
			new GameObject("Module").AddComponent<GameModule>();

			GameObject particles = new GameObject("Particles");
			particles.transform.localPosition = new Vector3(1, 2, 0);
			particles.AddComponent<ItemParticles>();
			particles.AddComponent<ParticlesTest>();
		}

		static void CallInternal(Type type, string method) =>
			type.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).Invoke(null, null);

		static IEnumerator WaitRealSeconds(float seconds)
		{
			float real = Time.realtimeSinceStartup;
			Debug.Log("WaitForRealSeconds(" + seconds.ToString(CultureInfo.InvariantCulture) + ") started at time scale " + Time.timeScale.ToString(CultureInfo.InvariantCulture));
			yield return CoroutineUtil.WaitForRealSeconds(seconds);
			Debug.Log(string.Format(CultureInfo.InvariantCulture, "WaitForRealSeconds({0}) done after {1:0.00} real s, time scale {2}",
				seconds, Time.realtimeSinceStartup - real, Time.timeScale));
		}
	}
}
