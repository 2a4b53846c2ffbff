// The host's command language (scene, click, toggle, type, choose, key, wait, show): each command
// acts as a user would, then runs at least one frame so the game reacts, and more while the game's
// server calls are under way. Written for this project.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using QuateVia.sound;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace QuateVia.Host
{
	public static class Commands
	{
		public const string Help = "scene NAME | click PATH | toggle PATH on|off | type PATH TEXT | choose PATH N | key KEYCODE | wait SECONDS | show [PATH] | quit";

		/// <summary>Where the commands report (the console; tests give a StringWriter).</summary>
		public static TextWriter Output = Console.Out;

		static string lastScene, lastURL;
		static float lastScale = 1f;

		/// <summary>Runs one command line; false on "quit". Lines starting with '#' are comments.</summary>
		public static bool Run(string line)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) return true;
			Output.WriteLine("> " + line);
			int space = line.IndexOf(' ');
			string verb = space < 0 ? line : line.Substring(0, space), rest = space < 0 ? "" : line.Substring(space + 1).Trim();
			try
			{
				switch (verb)
				{
					case "quit": case "exit": return false;
					case "show": Show(rest); return true;
					case "scene": Scene(rest); break;
					case "click": Say(Click(rest) ? "clicked " + rest : "cannot click " + rest + Why(rest)); break;
					case "toggle": Toggle(rest); break;
					case "type": TypeText(rest); break;
					case "choose": Choose(rest); break;
					case "key": Key(rest); break;
					case "wait":
						float s = float.Parse(rest, CultureInfo.InvariantCulture);
						EngineHost.RunSeconds(s);
						AwaitServers();
						Say("waited " + s.ToString(CultureInfo.InvariantCulture) + " s");
						Report();
						return true;
					default: Say("unknown command; " + Help); return true;
				}
			}
			catch (FormatException e) { Say("bad argument: " + e.Message); return true; }
			catch (ArgumentException e) { Say("bad argument: " + e.Message); return true; }
			EngineHost.Step();
			// A pressed key stays down for the command after it, so no more frames run here.
			if (verb != "key") AwaitServers();
			Report();
			return true;
		}

		/// <summary>With a game server: lets real time pass while the game's server connections are
		/// busy and runs a frame after, so that their replies reach the game, until no call is left;
		/// then one more frame for what they changed.</summary>
		public static void AwaitServers()
		{
			if (!connection.GameServer.hasInstance) return;
			for (int round = 0; round < 100; round++)
			{
				while (ServersBusy()) System.Threading.Thread.Sleep(5);
				EngineHost.Step();
				if (!ServersBusy()) break;
			}
			EngineHost.Step();
		}

		static bool ServersBusy() => connection.GameServer.InstanceProcessing || connection.AuthServer.InstanceProcessing || connection.LogServer.InstanceProcessing;

		static void Say(string text) => Output.WriteLine(text);

		/// <summary>Prints what changed that a user would notice: the scene, the time scale, an opened URL.</summary>
		public static void Report()
		{
			string scene = SceneManager.GetActiveScene().name;
			if (scene != lastScene) Say("scene " + scene + " is active");
			if (Time.timeScale != lastScale) Say("time scale is now " + Time.timeScale.ToString(CultureInfo.InvariantCulture));
			if (EngineHost.LastOpenedURL != lastURL && EngineHost.LastOpenedURL != null) Say("opened URL " + EngineHost.LastOpenedURL);
			lastScene = scene;
			lastScale = Time.timeScale;
			lastURL = EngineHost.LastOpenedURL;
		}

		// ---- the actions (the tests use these too) ----

		/// <summary>Loads a scene as Game.ActivateModule does for a SceneName member, else by name.</summary>
		public static void Scene(string name)
		{
			if (Enum.TryParse(name, out SceneName module) && Enum.IsDefined(typeof(SceneName), module))
				Game.Instance.ActivateModule(module);
			else
				SceneManager.LoadScene(name);
			Say("loading scene " + name);
		}

		public static bool Click(string path) => EngineHost.Click(Find(path));

		public static void Toggle(string args)
		{
			int space = args.LastIndexOf(' ');
			if (space < 0) throw new ArgumentException("toggle PATH on|off");
			string path = args.Substring(0, space), value = args.Substring(space + 1);
			if (value != "on" && value != "off") throw new ArgumentException("toggle PATH on|off");
			GameObject g = Find(path);
			Toggle t = g ? g.GetComponent<Toggle>() : null;
			if (!t || !t.IsActive() || !t.IsInteractable()) { Say("cannot toggle " + path + Why(path)); return; }
			t.isOn = value == "on";
			Say("toggled " + path + " " + value);
		}

		/// <summary>"type PATH TEXT": the longest leading part that names an object is the path;
		/// "\n" in the text is a new line.</summary>
		public static void TypeText(string args)
		{
			string path = args, text = "";
			for (int i = args.Length; i > 0; i = args.LastIndexOf(' ', i - 1))
				if (Find(args.Substring(0, i)) != null) { path = args.Substring(0, i); text = i < args.Length ? args.Substring(i + 1) : ""; break; }
			text = text.Replace("\\n", "\n");
			Say(EngineHost.Type(Find(path), text) ? "typed \"" + text.Replace("\n", "\\n") + "\" into " + path : "cannot type into " + path + Why(path));
		}

		public static void Choose(string args)
		{
			int space = args.LastIndexOf(' ');
			if (space < 0) throw new ArgumentException("choose PATH N");
			string path = args.Substring(0, space);
			float value = float.Parse(args.Substring(space + 1), CultureInfo.InvariantCulture);
			Say(EngineHost.Choose(Find(path), value) ? "chose " + value.ToString(CultureInfo.InvariantCulture) + " in " + path : "cannot choose in " + path + Why(path));
		}

		/// <summary>The key is down during the next frame and until the one after (so a "type" right
		/// after "key Return" ends its edit with Return down).</summary>
		public static void Key(string name)
		{
			KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
			EngineHost.PressKey(key);
			Say("pressed " + key);
		}

		static string Why(string path)
		{
			GameObject g = Find(path);
			if (g == null) return " (no such object)";
			if (!g.activeInHierarchy) return " (inactive)";
			return " (not interactable or no such control)";
		}

		// ---- paths ----

		/// <summary>Slash-separated names from a scene root (the newest scene first, then the
		/// DontDestroyOnLoad objects); "Name[i]" is the i-th (from 0) of siblings sharing a name.
		/// Inactive objects are found too.</summary>
		public static GameObject Find(string path)
		{
			string[] parts = path.Trim().Trim('/').Split('/');
			Scene[] scenes = EngineHost.Scenes;
			for (int s = scenes.Length - 1; s >= 0; s--)
			{
				GameObject g = Pick(new List<GameObject>(scenes[s].GetRootGameObjects()), parts[0]);
				for (int i = 1; g != null && i < parts.Length; i++)
				{
					List<GameObject> children = new List<GameObject>();
					for (int c = 0; c < g.transform.childCount; c++) children.Add(g.transform.GetChild(c).gameObject);
					g = Pick(children, parts[i]);
				}
				if (g != null) return g;
			}
			return null;
		}

		static GameObject Pick(List<GameObject> list, string part)
		{
			int index = 0, open = part.LastIndexOf('[');
			if (open > 0 && part.EndsWith("]") && int.TryParse(part.Substring(open + 1, part.Length - open - 2), out index))
				part = part.Substring(0, open);
			foreach (GameObject g in list)
				if (g.name == part && index-- == 0) return g;
			return null;
		}

		// ---- show ----

		/// <summary>Prints the active objects under the path (or every scene) with their texts and states.</summary>
		public static void Show(string path)
		{
			Say(string.Format(CultureInfo.InvariantCulture, "frame {0}, real time {1:0.00} s, time scale {2}",
				EngineHost.FrameCount, Time.realtimeSinceStartup, Time.timeScale));
			if (path.Length > 0)
			{
				GameObject g = Find(path);
				if (g == null || !g.activeInHierarchy) Say(path + Why(path));
				else ShowObject(g, g.name, "");
				return;
			}
			foreach (Scene s in EngineHost.Scenes)
			{
				Say("scene " + s.name + ":");
				ShowList(new List<GameObject>(s.GetRootGameObjects()), "  ");
			}
		}

		static void ShowList(List<GameObject> list, string indent)
		{
			Dictionary<string, int> seen = new Dictionary<string, int>();
			foreach (GameObject g in list)
			{
				int n = seen.TryGetValue(g.name, out int k) ? k : 0;
				seen[g.name] = n + 1;
				bool shared = list.FindAll(o => o.name == g.name).Count > 1;
				if (g.activeInHierarchy) ShowObject(g, shared ? g.name + "[" + n + "]" : g.name, indent);
			}
		}

		static void ShowObject(GameObject g, string label, string indent)
		{
			StringBuilder sb = new StringBuilder(indent).Append(label);
			foreach (Component c in g.GetComponents<Component>())
			{
				string d = Describe(c);
				if (d != null) sb.Append("  [").Append(d).Append(']');
			}
			Say(sb.ToString());
			List<GameObject> children = new List<GameObject>();
			for (int i = 0; i < g.transform.childCount; i++) children.Add(g.transform.GetChild(i).gameObject);
			ShowList(children, indent + "  ");
		}

		static string F(float v) => v.ToString("0.##", CultureInfo.InvariantCulture);

		static string Gain(UnityEngine.Audio.AudioMixer mixer, string parameter) =>
			parameter + " " + (mixer != null && mixer.GetFloat(parameter, out float v) ? F(v) + " dB" : "unset");

		static string Describe(Component c)
		{
			if (c is Behaviour b && !b.enabled) return c.GetType().Name + " disabled";
			if (Scenes.DescribeDiggingAndSaving(c) is string description) return description;
			switch (c)
			{
				case Button x: return x.IsInteractable() ? "button" : "button, not interactable";
				case Toggle x: return "toggle " + (x.isOn ? "on" : "off") + (x.IsInteractable() ? "" : ", not interactable");
				case Slider x: return "slider " + F(x.value) + " (" + F(x.minValue) + ".." + F(x.maxValue) + ")" + (x.IsInteractable() ? "" : ", not interactable");
				case TMP_InputField x: return "input \"" + x.text + "\"" + (x.contentType == TMP_InputField.ContentType.Password ? ", password" : "") + (x.IsInteractable() ? "" : ", not interactable");
				case TMP_Dropdown x: return "dropdown " + x.value + (x.IsInteractable() ? "" : ", not interactable");
				case TMP_Text x: return "text \"" + x.text.Replace("\n", "\\n") + "\"" + (x.color.a < 1f ? ", alpha " + F(x.color.a) : "");
				case RawImage x: return "raw image " + (x.texture ? x.texture.width + "x" + x.texture.height : "empty")
					+ ", size " + F(x.rectTransform().sizeDelta.x) + "x" + F(x.rectTransform().sizeDelta.y) + ", scale " + F(x.transform.localScale.x);
				case Image x: return "image" + (x.sprite ? " " + x.sprite.name : "") + (x.color.r < 1 || x.color.g < 1 || x.color.b < 1 ? ", colour " + F(x.color.r) + " " + F(x.color.g) + " " + F(x.color.b) : "");
				case CanvasGroup x: return "group alpha " + F(x.alpha) + (x.interactable ? "" : ", not interactable") + (x.blocksRaycasts ? "" : ", not blocking");
				case Canvas x: return "canvas scale " + F(x.scaleFactor);
				case Camera x: return "camera aspect " + F(x.aspect) + (x.targetTexture ? ", renders to texture" : "");
				case AudioSource x: return "audio " + (x.isPlaying ? "playing" + (x.clip ? " " + x.clip.name : "") : "not playing");
				case QuateVia.ingame.BaseTrialObject x when !(x is QuateVia.ingame.UITrialObject):
					return x.GetType().Name + " " + x.ItemState + " at " + F(x.transform.position.x) + " " + F(x.transform.position.y) + ", scale " + F(x.transform.localScale.x);
				case LayoutElement x: return "layout preferred height " + F(x.preferredHeight);
				case EventSystem x: return "event system, drag threshold " + x.pixelDragThreshold + " px";
				case ItemParticles x: return "ItemParticles, " + x.emittedPositions.Count + " bursts";
				case SoundVolumeSlider x: return "SoundVolumeSlider, " + Gain(x.audioSource.outputAudioMixerGroup.audioMixer, x.audioPropertyName);
				case MusicEngine x: return "MusicEngine, " + Gain(x.audioMixer, x.musicVolumeParameter);
				case SoundEngine x: return "SoundEngine, " + Gain(x.audioMixer, x.effectsVolumeParameter);
				case Transform _: return null;
				case Selectable _: return null;
				case UIBehaviour _: return c.GetType().Assembly == typeof(UIBehaviour).Assembly ? null : c.GetType().Name;
				case MonoBehaviour _: return c.GetType().Name;
				default: return null;
			}
		}

		static RectTransform rectTransform(this Component c) => (RectTransform)c.transform;
	}
}
