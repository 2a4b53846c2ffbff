// Stand-in for the Unity engine: scene components (Camera, Canvas, CanvasGroup, renderers, audio)
// and scene management. Written from the game's calls (gaps/unity_api.md), not from Unity's code.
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

	/// <summary>Records what it is told: playing, paused, its output group. A clip plays for its
	/// length in real time; without a clip it plays until stopped.</summary>
	public class AudioSource : Behaviour
	{
		bool paused, playing;
		float end, left;
		public AudioClip clip { get; set; }
		public bool isPlaying => playing && (clip == null || Time.realtimeSinceStartup < end);
		public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
		public void Play() { playing = true; paused = false; end = Time.realtimeSinceStartup + (clip != null ? clip.length : 0f); }
		public void Stop() { playing = false; paused = false; }
		public void Pause() { if (isPlaying) { left = end - Time.realtimeSinceStartup; playing = false; paused = true; } }
		public void UnPause() { if (paused) { end = Time.realtimeSinceStartup + left; playing = true; paused = false; } }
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
