// Stand-in for the Unity engine: scene components (Camera, Canvas, CanvasGroup, renderers, audio)
// animation (Animator, AnimationClip, AnimationEvent) and scene management. Written from the game's calls, not from Unity's code.
// Nothing is drawn or played: the components keep what they are told.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		float aspectValue = -1f;

		/// <summary>The first live camera tagged "MainCamera", else the first live camera.</summary>
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Object o in Engine.LiveObjects(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (!c.enabled) continue;
					if (c.go.tag == "MainCamera") return c;
					if (first == null) first = c;
				}
				return first;
			}
		}

		public float aspect { get { return aspectValue > 0 ? aspectValue : (float)Screen.width / Screen.height; } set { aspectValue = value; } }
		public Color backgroundColor { get; set; }
		public RenderTexture targetTexture { get; set; }
	}

	public class Canvas : Behaviour
	{
		public Camera worldCamera { get; set; }
		public float scaleFactor { get; set; } = 1f;
	}

	public class CanvasGroup : Behaviour
	{
		float alphaValue = 1f;
		public float alpha { get { return alphaValue; } set { alphaValue = Mathf.Clamp01(value); } }
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
		/// <summary>When set, groups above this one do not limit the objects below it.</summary>
		public bool ignoreParentGroups { get; set; }
	}

	public class Renderer : Component
	{
		public int sortingOrder { get; set; }
		public bool enabled { get; set; } = true;
	}

	public class SpriteRenderer : Renderer
	{
		public Color color { get; set; } = Color.white;
	}

	/// <summary>A sound of a length; no samples are kept.</summary>
	public sealed class AudioClip : Object
	{
		public float length { get; internal set; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { objName = name, length = (float)lengthSamples / frequency };
	}

	/// <summary>Records what it is told: playing, paused, its output group, clip and loop, and the
	/// clips played as one-shots (EngineHost.OneShots). A clip plays for its length in real time
	/// unless it loops; without a clip it plays until stopped.</summary>
	public class AudioSource : Behaviour
	{
		bool paused, playing;
		float end, left;
		internal readonly List<AudioClip> oneShots = new List<AudioClip>();
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public bool isPlaying => playing && (clip == null || loop || Time.realtimeSinceStartup < end);
		public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
		public void PlayOneShot(AudioClip clip) => oneShots.Add(clip);
		public void Play() { playing = true; paused = false; end = Time.realtimeSinceStartup + (clip != null ? clip.length : 0f); }
		public void Stop() { playing = false; paused = false; }
		public void Pause() { if (isPlaying) { left = end - Time.realtimeSinceStartup; playing = false; paused = true; } }
		public void UnPause() { if (paused) { end = Time.realtimeSinceStartup + left; playing = true; paused = false; } }
	}

	/// <summary>An event of a clip: at its time the clip's animator calls the function, with the int
	/// parameter when the function takes one, on every script of its object.</summary>
	public class AnimationEvent
	{
		public float time;
		public string functionName;
		public int intParameter;
	}

	/// <summary>A clip of a given length with its events (made by EngineHost.CreateClip).</summary>
	public class AnimationClip : Object
	{
		public float length { get; internal set; }
		public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
	}

	/// <summary>Plays the state named by Play: the clip of that name among those the host gave it
	/// (EngineHost.SetClips), looping, with its events sent each frame as time passes.</summary>
	public class Animator : Behaviour
	{
		internal AnimationClip[] clips = new AnimationClip[0];
		internal AnimationClip current;
		internal float time;

		public void Play(string stateName)
		{
			current = System.Array.Find(clips, c => c.name == stateName);
			time = 0f;
			if (current == null) Debug.LogWarning("Animator.GotoState: State could not be found: " + stateName);
		}

		internal void Tick(float dt)
		{
			if (current == null || current.length <= 0f) return;
			float from = time;
			time += dt;
			Fire(from, System.Math.Min(time, current.length));
			while (time >= current.length)
			{
				time -= current.length;
				Fire(0f, time);
			}
		}

		void Fire(float from, float to)
		{
			foreach (AnimationEvent e in current.events)
			{
				if (e.time < from || e.time >= to) continue;
				foreach (Component c in go.comps.ToArray())
				{
					if (!(c is MonoBehaviour m) || !m.ActiveAndEnabled) continue;
					var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
					var withInt = c.GetType().GetMethod(e.functionName, flags, null, new[] { typeof(int) }, null);
					var plain = withInt ?? c.GetType().GetMethod(e.functionName, flags, null, System.Type.EmptyTypes, null);
					try { plain?.Invoke(c, withInt != null ? new object[] { e.intParameter } : null); }
					catch (System.Reflection.TargetInvocationException x) { Debug.LogException(x.InnerException ?? x); }
				}
			}
		}
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> values = new Dictionary<string, float>();
		public bool SetFloat(string name, float value) { values[name] = value; return true; }
		public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
	}

	/// <summary>A group belongs to one mixer; a group made without one gets its own.</summary>
	public class AudioMixerGroup : Object
	{
		internal AudioMixer mixer;
		public AudioMixer audioMixer => mixer ?? (mixer = new AudioMixer());
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene
	{
		internal SceneData data;
		internal Scene(SceneData data) { this.data = data; }
		public string name => data?.name;
		public GameObject[] GetRootGameObjects() => data == null ? new GameObject[0] : data.roots.ToArray();
	}

	/// <summary>Loads scenes from the builders registered with EngineHost.RegisterScene. A load takes
	/// effect at the start of the next frame, as Unity's does.</summary>
	public static class SceneManager
	{
		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Engine.QueueLoad(sceneName, mode == LoadSceneMode.Additive);
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Engine.QueueLoad(sceneName, mode == LoadSceneMode.Additive);
		public static Scene GetActiveScene() => new Scene(Engine.active);

		public static Scene GetSceneByName(string name)
		{
			for (int i = Engine.scenes.Count - 1; i >= 0; i--)
				if (Engine.scenes[i].name == name) return new Scene(Engine.scenes[i]);
			return new Scene(null);
		}
	}
}
