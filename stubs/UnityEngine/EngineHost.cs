// The engine stand-in's OWN host-facing API (this is not part of Unity): the host (example/) and
// the tests use it to reset the stand-in, drive frames, press keys, register scenes, prefabs and
// resources, set the data and Resources folders, the screen and the platform, and to look at the
// scenes. Written for this project, not from Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

namespace UnityEngine
{
	public static class EngineHost
	{
		static string resourcesFolder, dataFolder;
		static bool stepping;

		/// <summary>Seconds of game time per frame (default 1/30).</summary>
		public static float FrameStep { get; set; } = 1f / 30f;
		/// <summary>Frames run since the last Reset.</summary>
		public static int FrameCount { get; private set; }
		public static RuntimePlatform Platform { get; set; }
		public static bool IsMobilePlatform { get; set; }
		/// <summary>The last URL given to Application.OpenURL.</summary>
		public static string LastOpenedURL { get; set; }
		/// <summary>Where Debug writes (default standard error; null for silence).</summary>
		public static TextWriter LogWriter { get; set; } = Console.Error;
		/// <summary>Warnings, errors and exceptions logged since the last Reset.</summary>
		public static readonly List<string> Errors = new List<string>();
		/// <summary>Exceptions thrown by message methods, coroutines or given to Debug.LogException.</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();

		/// <summary>Everything back to a fresh start: no objects, one empty active scene, no
		/// registrations, time 0, default screen, platform, folders and PlayerPrefs cache.</summary>
		public static void Reset()
		{
			Engine.Reset();
			stepping = false;
			FrameStep = 1f / 30f;
			FrameCount = 0;
			Time.Reset();
			Input.pending.Clear();
			Input.down.Clear();
			Screen.Reset();
			QualitySettings.levelNames = new[] { "Low", "Medium", "High" };
			QualitySettings.level = 2;
			Platform = RuntimePlatform.LinuxPlayer;
			IsMobilePlatform = false;
			LastOpenedURL = null;
			resourcesFolder = null;
			dataFolder = null;
			PlayerPrefs.Reset();
			Resources.Reset();
			Random.rng = new System.Random(0);
			lock (Errors) Errors.Clear();
			lock (Exceptions) Exceptions.Clear();
		}

		/// <summary>One frame: time advances by FrameStep, pending scene loads run, then Start,
		/// Update, coroutines, LateUpdate and due destroys.</summary>
		public static void Step()
		{
			if (stepping) throw new InvalidOperationException("EngineHost.Step called from inside a frame.");
			stepping = true;
			try { Engine.Step(); FrameCount++; }
			finally { stepping = false; }
		}

		public static void RunFrames(int frames) { for (int i = 0; i < frames; i++) Step(); }

		public static void RunSeconds(float seconds) => RunFrames(Math.Max(1, (int)Math.Ceiling(seconds / FrameStep - 1e-4)));

		/// <summary>Input.GetKeyDown answers true for this key during the next frame.</summary>
		public static void PressKey(KeyCode key) => Input.pending.Add(key);

		/// <summary>The builder creates the scene's root objects; Awake/OnEnable run after it returns.</summary>
		public static void RegisterScene(string name, Action builder) => Engine.sceneBuilders[name] = builder;

		/// <summary>A prefab built on first Resources.Load (its Awake never runs; clones' do).</summary>
		public static void RegisterPrefab(string name, Func<GameObject> builder)
		{
			GameObject built = null;
			Resources.Register(name, () => built ? built : (built = Engine.BuildAsset(builder)));
		}

		/// <summary>An existing object becomes a prefab asset (leaves its scene, gets no messages).</summary>
		public static void RegisterPrefab(string name, GameObject prefab)
		{
			Engine.MakeAsset(prefab);
			Resources.Register(name, () => prefab);
		}

		/// <summary>Any other asset for Resources.Load (for example a ScriptableObject).</summary>
		public static void RegisterResource(string path, Func<Object> make)
		{
			Object made = null;
			Resources.Register(path, () => made ? made : (made = make()));
		}

		/// <summary>The game's Resources folder; by default Resources, found by walking
		/// up from the current directory and from the application's base directory.</summary>
		public static string ResourcesFolder
		{
			get { return resourcesFolder ?? (resourcesFolder = FindUp(Directory.GetCurrentDirectory()) ?? FindUp(AppContext.BaseDirectory)); }
			set { resourcesFolder = value; Resources.ClearCache(); }
		}

		static string FindUp(string dir)
		{
			for (DirectoryInfo d = new DirectoryInfo(dir); d != null; d = d.Parent)
			{
				string p = Path.Combine(d.FullName, "Resources");
				if (Directory.Exists(p)) return p;
			}
			return null;
		}

		/// <summary>Application.persistentDataPath (PlayerPrefs lives there). Default: the
		/// environment variable QUATEVIA_DATA_FOLDER, else a QuateVia folder in the temp folder.</summary>
		public static string DataFolder
		{
			get { return dataFolder ?? (dataFolder = Environment.GetEnvironmentVariable("QUATEVIA_DATA_FOLDER") ?? Path.Combine(Path.GetTempPath(), "QuateVia")); }
			set { dataFolder = value; PlayerPrefs.Reset(); }
		}

		public static Resolution[] Resolutions { get { return Screen.list; } set { Screen.list = value ?? new Resolution[0]; } }
		public static Resolution MakeResolution(int width, int height) => Screen.Res(width, height);
		public static float ScreenDpi { get { return Screen.dpiValue; } set { Screen.dpiValue = value; } }
		public static string[] QualityNames { get { return QualitySettings.levelNames; } set { QualitySettings.levelNames = value; } }

		/// <summary>The loaded scenes, then "DontDestroyOnLoad" if it holds objects.</summary>
		public static Scene[] Scenes => Engine.Scenes().ConvertAll(s => new Scene(s)).ToArray();

		/// <summary>Slash-separated object names from a scene root ("Canvas/Panel/OK"), searched in
		/// the last loaded scene first.</summary>
		public static GameObject FindPath(string path, bool activeOnly = false)
		{
			string[] parts = path.Trim('/').Split(new[] { '/' }, 2);
			List<SceneData> scenes = Engine.Scenes();
			for (int i = scenes.Count - 1; i >= 0; i--)
				foreach (GameObject root in scenes[i].roots)
				{
					if (root.objName != parts[0]) continue;
					Transform t = parts.Length > 1 ? root.transform.Find(parts[1]) : root.transform;
					if (t != null && (!activeOnly || t.go.activeInHierarchy)) return t.go;
				}
			return null;
		}

		/// <summary>A new object (with a RectTransform when ui is true) under parent, or a root.</summary>
		public static GameObject CreateObject(string name, Transform parent = null, bool ui = false)
		{
			GameObject g = new GameObject(name, ui);
			if (parent != null) g.transform.SetParent(parent, false);
			return g;
		}

		public static Component AddComponent(GameObject target, Type type) => Engine.AddComponent(target, type);
		public static void SetTag(GameObject target, string tag) => target.tag = tag;
		public static string GetTag(GameObject target) => target.tag;
		/// <summary>Wires a parameterless method to an event that has an argument (the argument is
		/// dropped), as Unity's inspector can; Instantiate keeps it like other listeners bound to an object.</summary>
		public static void AddVoidListener(Events.UnityEventBase target, Events.UnityAction call) => target.Add(call);
		public static AudioMixerGroup CreateMixerGroup(AudioMixer mixer) => new AudioMixerGroup { mixer = mixer };
		/// <summary>An animation clip as an asset holds it: name, length and events.</summary>
		public static AnimationClip CreateClip(string name, float length, params AnimationEvent[] events) => new AnimationClip { name = name, length = length, events = events };
		/// <summary>The clips of the animator's controller; each is the state of its name.</summary>
		public static void SetClips(Animator animator, params AnimationClip[] clips) => animator.clips = clips;
		/// <summary>The state the animator plays, or null.</summary>
		public static string AnimatorState(Animator animator) => animator.current?.name;
		/// <summary>The clips the source has played as one-shots, oldest first.</summary>
		public static IList<AudioClip> OneShots(AudioSource source) => source.oneShots;

		/// <summary>A user's click: presses an interactable Button or flips a Toggle; false if
		/// there is nothing active and interactable to click.</summary>
		public static bool Click(GameObject target)
		{
			if (!target || !target.activeInHierarchy) return false;
			Button b = target.GetComponent<Button>();
			// An exception in a listener is logged, as Unity's event system does, and the click counts.
			if (b && b.IsActive() && b.IsInteractable()) { try { b.onClick.Invoke(); } catch (Exception e) { Debug.LogException(e); } return true; }
			Toggle t = target.GetComponent<Toggle>();
			if (t && t.IsActive() && t.IsInteractable()) { t.isOn = !t.isOn; return true; }
			return false;
		}

		/// <summary>A user's typing: sets the text (value changed), then ends the edit.</summary>
		public static bool Type(GameObject target, string text)
		{
			TMP_InputField f = target ? target.GetComponent<TMP_InputField>() : null;
			if (!f || !f.IsActive() || !f.IsInteractable()) return false;
			f.text = text;
			f.onEndEdit.Invoke(f.text);
			return true;
		}

		/// <summary>A user's choice: sets a dropdown's or slider's value.</summary>
		public static bool Choose(GameObject target, float value)
		{
			if (!target || !target.activeInHierarchy) return false;
			TMP_Dropdown d = target.GetComponent<TMP_Dropdown>();
			if (d && d.IsInteractable()) { d.value = (int)value; return true; }
			Slider s = target.GetComponent<Slider>();
			if (s && s.IsInteractable()) { s.value = value; return true; }
			return false;
		}
	}
}
