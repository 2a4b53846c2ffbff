// Stand-in for the Unity engine: the object model (Object, Component, Behaviour, MonoBehaviour,
// GameObject, Transform, RectTransform, ScriptableObject). Written from the game's calls, not from Unity's code. The lifecycle machinery lives in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal string objName = "";
		[NonSerialized] internal bool destroyed;

		public string name
		{
			get { return this is Component c && c.go != null ? c.go.objName : objName; }
			set { if (this is Component c && c.go != null) c.go.objName = value; else objName = value; }
		}

		internal static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
		internal Object ShallowCopy() => (Object)MemberwiseClone();

		public static bool operator ==(Object a, Object b)
		{
			bool an = Dead(a), bn = Dead(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !Dead(o);
		public override bool Equals(object other) => ReferenceEquals(this, other) || (other == null && destroyed);
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => name + " (" + GetType().FullName + ")";

		public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original);
		public static Object Instantiate(Object original) => Engine.Clone(original);
		public static void Destroy(Object obj, float t = 0f) => Engine.DestroyLater(obj, t);
		public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
		public static void DontDestroyOnLoad(Object target) => Engine.DontDestroyOnLoad(target);

		public static T FindObjectOfType<T>() where T : Object
		{
			// Only objects reachable from scene roots are searched, so this stub never finds a
			// ScriptableObject, unlike Unity, whose FindObjectOfType also returns loaded
			// ScriptableObject instances.
			foreach (Object o in Engine.LiveObjects(typeof(T))) return (T)o;
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in Engine.LiveObjects(typeof(T))) list.Add((T)o);
			return list.ToArray();
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public T GetComponent<T>() => go.GetComponent<T>();
		public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
		public T[] GetComponents<T>() => go.GetComponents<T>();
		public void GetComponentsInChildren<T>(List<T> results) => go.GetComponentsInChildren(results);
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		[NonSerialized] internal bool awoken, onEnabled, started;

		public bool enabled
		{
			get { return isEnabled; }
			set { if (isEnabled != value) { isEnabled = value; Engine.EnabledChanged(this); } }
		}

		internal bool ActiveAndEnabled => isEnabled && go != null && go.activeInHierarchy && !destroyed;
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
		public static void print(object message) => Debug.Log(message);
	}

	public class ScriptableObject : Object { }

	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> comps = new List<Component>();
		[NonSerialized] internal bool self = true, asset;
		[NonSerialized] internal SceneData scene;
		[NonSerialized] internal string tag = "Untagged";

		public GameObject(string name) : this(name, false) { }

		internal GameObject(string name, bool rect)
		{
			objName = name ?? "";
			Transform t = rect ? new RectTransform() : new Transform();
			t.go = this;
			comps.Add(t);
			Engine.AddRoot(this, Engine.CreationScene);
		}

		public Transform transform => (Transform)comps[0];
		public bool activeSelf => self;
		public bool activeInHierarchy => self && !destroyed && (transform.parentT == null || transform.parentT.go.activeInHierarchy);
		internal bool Live => activeInHierarchy && !asset;
		internal GameObject Root { get { Transform t = transform; while (t.parentT != null) t = t.parentT; return t.go; } }

		public void SetActive(bool value)
		{
			// SetActive on a destroyed object is ignored here, while Unity throws
			// MissingReferenceException for it.
			if (self == value || destroyed) return;
			bool was = Live;
			self = value;
			Engine.LiveChanged(this, was);
		}

		public T AddComponent<T>() where T : Component => (T)Engine.AddComponent(this, typeof(T));

		public T GetComponent<T>()
		{
			foreach (Component c in comps) if (c is T t && !c.destroyed) return t;
			return default(T);
		}

		internal Component GetComponent(Type type)
		{
			foreach (Component c in comps) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in comps) if (c is T t && !c.destroyed) list.Add(t);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			List<T> list = new List<T>();
			Collect(list, includeInactive, true);
			return list.Count > 0 ? list[0] : default(T);
		}

		public void GetComponentsInChildren<T>(List<T> results)
		{
			results.Clear();
			Collect(results, false, false);
		}

		void Collect<T>(List<T> list, bool includeInactive, bool firstOnly)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in comps)
			{
				if (c is T t && !c.destroyed) { list.Add(t); if (firstOnly) return; }
			}
			foreach (Transform child in transform.children.ToArray())
			{
				child.go.Collect(list, includeInactive, firstOnly);
				if (firstOnly && list.Count > 0) return;
			}
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/")) return EngineHost.FindPath(name.TrimStart('/'), true);
			foreach (Object o in Engine.LiveObjects(typeof(GameObject))) if (o.objName == name) return (GameObject)o;
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			// Any tag is accepted here, and an unknown one gives null, unlike Unity, which throws
			// UnityException for a tag not defined in the tag manager.
			foreach (Object o in Engine.LiveObjects(typeof(GameObject))) if (((GameObject)o).tag == tag) return (GameObject)o;
			return null;
		}
	}

	public class Transform : Component
	{
		[NonSerialized] internal Transform parentT;
		[NonSerialized] internal List<Transform> children = new List<Transform>();
		Vector3 localPos;
		Quaternion localRot = Quaternion.identity;
		Vector3 localScl = new Vector3(1, 1, 1);
		[NonSerialized] bool changed = true;

		void Changed() { changed = true; }

		public Vector3 localPosition { get { return localPos; } set { localPos = value; Changed(); } }
		public Quaternion localRotation { get { return localRot; } set { localRot = value; Changed(); } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; Changed(); } }
		/// <summary>
		/// Nothing ever clears the flag and there is no setter, so hasChanged is always true in
		/// this stub. In Unity, code can set it false, and it turns true again only after the
		/// transform changes.
		/// </summary>
		public bool hasChanged => changed;

		internal Quaternion rotation => parentT == null ? localRot : Quaternion.Mul(parentT.rotation, localRot);
		internal Vector3 lossyScale => parentT == null ? localScl : Vector3.Scale(parentT.lossyScale, localScl);

		public Vector3 position
		{
			get { return parentT == null ? localPos : parentT.TransformPoint(localPos); }
			set { localPosition = parentT == null ? value : parentT.InverseTransformPoint(value); }
		}

		internal Vector3 TransformPoint(Vector3 p) => position + Quaternion.Rotate(rotation, Vector3.Scale(lossyScale, p));
		internal Vector3 InverseTransformPoint(Vector3 p) => Vector3.Unscale(Quaternion.Rotate(Quaternion.Inverse(rotation), Vector3.Sub(p, position)), lossyScale);

		public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRotation = Quaternion.Euler(value.x, value.y, value.z); } }

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set
			{
				Quaternion q = Quaternion.Euler(value.x, value.y, value.z);
				localRotation = parentT == null ? q : Quaternion.Mul(Quaternion.Inverse(parentT.rotation), q);
			}
		}

		public Transform parent { get { return parentT; } set { SetParent(value, true); } }

		public void SetParent(Transform parent, bool worldPositionStays = true)
		{
			if (parent == parentT || destroyed) return;
			bool wasLive = go.Live;
			Vector3 pos = position, scl = lossyScale;
			Quaternion rot = rotation;
			SceneData oldScene = go.Root.scene;
			Engine.Detach(go);
			if (parent == null)
				Engine.AddRoot(go, oldScene ?? Engine.CreationScene);
			else
			{
				parentT = parent;
				parent.children.Add(this);
			}
			if (worldPositionStays)
			{
				Transform p = parentT;
				localRot = p == null ? rot : Quaternion.Mul(Quaternion.Inverse(p.rotation), rot);
				localScl = p == null ? scl : Vector3.Unscale(scl, p.lossyScale);
				localPos = p == null ? pos : p.InverseTransformPoint(pos);
			}
			Changed();
			Engine.LiveChanged(go, wasLive);
		}

		List<Transform> Siblings => parentT != null ? parentT.children : null;

		public int childCount => children.Count;
		/// <summary>
		/// An index out of range throws ArgumentOutOfRangeException from the list here, where Unity
		/// throws UnityException saying the transform child is out of bounds.
		/// </summary>
		public Transform GetChild(int index) => children[index];

		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				Transform found = null;
				foreach (Transform c in t.children) if (c.go.objName == part) { found = c; break; }
				if (found == null) return null;
				t = found;
			}
			return t;
		}

		public int GetSiblingIndex()
		{
			if (parentT != null) return parentT.children.IndexOf(this);
			SceneData s = go.scene;
			return s == null ? 0 : s.roots.IndexOf(go);
		}

		public void SetSiblingIndex(int index)
		{
			if (parentT != null) Move(parentT.children, this, index);
			else if (go.scene != null) Move(go.scene.roots, go, index);
		}

		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

		static void Move<T>(List<T> list, T item, int index)
		{
			list.Remove(item);
			list.Insert(Math.Max(0, Math.Min(index, list.Count)), item);
		}
	}

	public class RectTransform : Transform
	{
		Vector2 anchorMinV = new Vector2(0.5f, 0.5f), anchorMaxV = new Vector2(0.5f, 0.5f);
		Vector2 sizeDeltaV = new Vector2(100, 100), anchoredPos;
		Vector2 pivot = new Vector2(0.5f, 0.5f);

		void Resized() => Engine.SendDimensionsChanged(go);

		public Vector2 sizeDelta { get { return sizeDeltaV; } set { sizeDeltaV = value; Resized(); } }
		public Vector2 anchorMin { get { return anchorMinV; } set { anchorMinV = value; Resized(); } }
		public Vector2 anchorMax { get { return anchorMaxV; } set { anchorMaxV = value; Resized(); } }

		public Vector2 offsetMin
		{
			get { return new Vector2(anchoredPos.x - sizeDeltaV.x * pivot.x, anchoredPos.y - sizeDeltaV.y * pivot.y); }
			set
			{
				Vector2 o = offsetMin;
				float dx = value.x - o.x, dy = value.y - o.y;
				sizeDeltaV = new Vector2(sizeDeltaV.x - dx, sizeDeltaV.y - dy);
				anchoredPos = new Vector2(anchoredPos.x + dx * (1 - pivot.x), anchoredPos.y + dy * (1 - pivot.y));
				Resized();
			}
		}

		public Vector2 offsetMax
		{
			get { return new Vector2(anchoredPos.x + sizeDeltaV.x * (1 - pivot.x), anchoredPos.y + sizeDeltaV.y * (1 - pivot.y)); }
			set
			{
				Vector2 o = offsetMax;
				float dx = value.x - o.x, dy = value.y - o.y;
				sizeDeltaV = new Vector2(sizeDeltaV.x + dx, sizeDeltaV.y + dy);
				anchoredPos = new Vector2(anchoredPos.x + dx * pivot.x, anchoredPos.y + dy * pivot.y);
				Resized();
			}
		}

		/// <summary>Size = parent size times the anchor spread, plus sizeDelta; a root fills the screen.</summary>
		public Rect rect
		{
			get
			{
				float pw = Screen.width, ph = Screen.height;
				if (parentT is RectTransform p) { Rect pr = p.rect; pw = pr.width; ph = pr.height; }
				float w = pw * (anchorMaxV.x - anchorMinV.x) + sizeDeltaV.x, h = ph * (anchorMaxV.y - anchorMinV.y) + sizeDeltaV.y;
				return new Rect(-pivot.x * w, -pivot.y * h, w, h);
			}
		}
	}
}
