using System;
using System.Collections.Generic;
using QuateVia.connection;
using QuateVia.files;
using QuateVia.sound;
using QuateVia.ui.menus;
using QuateVia.user;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

namespace QuateVia
{
	/// <summary>
	/// Why the game is paused. The game stays paused while any cause is set.
	/// </summary>
	public enum PauseCause
	{
		Menu
	}

	/// <summary>
	/// The start class of the game, on the first scene's object: reads the launch settings, loads
	/// the edition's settings, creates the services (settings, users, sound, menus, the main thread
	/// queue and the server connection) and opens the player selector. It owns the GUI camera, the
	/// pause state and the switching of the module scenes.
	/// </summary>
	public class Game : MonoBehaviour
	{
		public static Game Instance { get; private set; }

		/// <summary>
		/// True once the application has started quitting.
		/// </summary>
		public static bool Exited { get; private set; }

		/// <summary>
		/// True in development builds; enables the extra logging.
		/// </summary>
		public static bool IsDebugBuild { get; set; }

		public static bool IsMobile { get { return Application.isMobilePlatform; } }

		/// <summary>
		/// True while any pause cause is set.
		/// </summary>
		public static bool IsPaused { get { return pauseCauses.Count > 0; } }

		private static readonly HashSet<PauseCause> pauseCauses = new HashSet<PauseCause>();

		/// <summary>
		/// The camera that the GUI canvases use as their world camera.
		/// </summary>
		public Camera guiCamera;

		public static Camera GetGUICamera()
		{
			return Instance != null ? Instance.guiCamera : null;
		}

		/// <summary>
		/// Sets or clears one pause cause. Setting a cause that is already set, or clearing one that
		/// is not, changes nothing; game time stops while any cause is set.
		/// </summary>
		public static void SetPaused(bool paused, PauseCause cause)
		{
			if (paused)
				pauseCauses.Add(cause);
			else
				pauseCauses.Remove(cause);

			Time.timeScale = pauseCauses.Count > 0 ? 0f : 1f;
		}

		/// <summary>
		/// Leaves the current module, unless its ExitModule refuses, closes the menus and loads the
		/// scene named after the module.
		/// </summary>
		public void ActivateModule(SceneName scene)
		{
			ActivateModule(scene.ToString());
		}

		/// <summary>
		/// As ActivateModule(SceneName), for a scene by its name, such as a trial game's.
		/// </summary>
		public void ActivateModule(string scene)
		{
			GameModule current = GameModule.FindModule();
			if (current != null && !current.ExitModule()) return;

			MenuManager.Instance.CloseAllMenus();
			SceneManager.LoadScene(scene);
		}

		private void Awake()
		{
			Instance = this;
			pauseCauses.Clear();
			DontDestroyOnLoad(gameObject);

			Dictionary<string, string> settings = ReadLaunchSettings();
			GameID gameID;
			// A name that is no edition gets no settings; LoadSettings reports it.
			if (!Enum.TryParse(settings["gameID"], out gameID))
				gameID = (GameID)(-1);
			game.GameSettings.LoadSettings(gameID);

			// LoadSettings made the launch configuration; the rest of the settings go into it.
			LaunchConfig config = LaunchConfig.Instance;
			if (settings["dataFolder"].Length > 0)
				config.DataFolder = settings["dataFolder"];
			if (settings["serverURL"].Length > 0)
			{
				config.GameServerSettings = new ServerSettings(new Uri(settings["serverURL"]).Authority, settings["serverURL"]);
				config.AuthServerSettings = config.GameServerSettings;
			}
			config.Account = settings["account"];
			config.Password = settings["password"];

			LocalSettingsManager.CreateInstance();
			// The user handler makes itself on first use; made here so that it exists from the start.
			UserHandler users = UserHandler.Instance;

			AudioMixer mixer = new AudioMixer();
			GameObject music = CreatePersistentObject("MusicEngine");
			MusicEngine musicEngine = music.AddComponent<MusicEngine>();
			musicEngine.musicSource = music.AddComponent<AudioSource>();
			musicEngine.audioMixer = mixer;
			musicEngine.LoadMusicVolume();
			musicEngine.MusicToggled();
			SoundEngine soundEngine = CreatePersistentObject("SoundEngine").AddComponent<SoundEngine>();
			soundEngine.audioMixer = mixer;
			soundEngine.LoadEffectsVolume();

			GameObject menus = CreatePersistentObject("Menus");
			menus.AddComponent<Canvas>().worldCamera = guiCamera;
			menus.AddComponent<MenuManager>();
			CreatePersistentObject("Loom").AddComponent<Loom>();
			gameObject.AddComponent<GameHandler>();

			if (game.GameSettings.onlineSettings.useServers)
			{
				GameServer.CreateNewInstance(LaunchConfig.Instance);
				AuthServer.CreateNewInstance(LaunchConfig.Instance);
				LogServer.CreateNewInstance(LaunchConfig.Instance);
			}

			ActivateModule(SceneName.PlayerSelector);
		}

		/// <summary>
		/// The launch settings: the "key=value" lines of the LaunchSettings resource, where a line
		/// starting with '#' is a comment. A missing key reads as empty.
		/// </summary>
		private static Dictionary<string, string> ReadLaunchSettings()
		{
			var settings = new Dictionary<string, string> { { "gameID", "" }, { "dataFolder", "" }, { "serverURL", "" }, { "account", "" }, { "password", "" } };
			foreach (string rawLine in Resources.Load<TextAsset>("LaunchSettings").text.Split('\n'))
			{
				string line = rawLine.Trim();
				int separator = line.IndexOf('=');
				if (separator > 0 && !line.StartsWith("#"))
					settings[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
			}
			return settings;
		}

		private static GameObject CreatePersistentObject(string name)
		{
			GameObject gameObject = new GameObject(name);
			DontDestroyOnLoad(gameObject);
			return gameObject;
		}

		private void Update()
		{
			GInput.ProcessInput();
			ResolutionChange.Instance.Check();
		}

		private void OnApplicationQuit()
		{
			Exited = true;
		}
	}
}
