// Stand-in for the Unity engine: the internal machinery behind the object model (lifecycle and
// message methods found by reflection, Instantiate, deferred Destroy, scenes, the frame loop and
// coroutines). Written from the game's calls, not from Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	internal sealed class SceneData
	{
		public string name;
		public readonly List<GameObject> roots = new List<GameObject>();
		public SceneData(string name) { this.name = name; }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal float resumeAt;
		internal bool done;
		internal void Stop() { done = true; stack.Clear(); }
	}

	internal static class Engine
	{
		internal static readonly List<SceneData> scenes = new List<SceneData>();
		internal static SceneData active, ddol, loading;
		internal static int building;
		internal static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
		internal static readonly List<KeyValuePair<string, KeyValuePair<bool, AsyncOperation>>> pendingLoads = new List<KeyValuePair<string, KeyValuePair<bool, AsyncOperation>>>();
		internal static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> messages = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

		static Engine() { EngineHost.Reset(); }

		internal static SceneData CreationScene => loading ?? active;

		internal static void Reset()
		{
			foreach (SceneData s in scenes) foreach (GameObject g in s.roots) MarkDestroyed(g);
			if (ddol != null) foreach (GameObject g in ddol.roots) MarkDestroyed(g);
			scenes.Clear();
			ddol = new SceneData("DontDestroyOnLoad");
			active = new SceneData("");
			scenes.Add(active);
			loading = null;
			building = 0;
			sceneBuilders.Clear();
			pendingLoads.Clear();
			pendingDestroys.Clear();
			coroutines.Clear();
		}

		static void MarkDestroyed(GameObject g)
		{
			g.destroyed = true;
			foreach (Component c in g.comps) c.destroyed = true;
			foreach (Transform t in g.transform.children) MarkDestroyed(t.go);
		}

		// ---- messages ----

		internal static MethodInfo FindMessage(Type type, string name)
		{
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
			if (!messages.TryGetValue(key, out MethodInfo m))
			{
				for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType)
					m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				messages[key] = m;
			}
			return m;
		}

		internal static object Send(Component c, string name)
		{
			MethodInfo m = FindMessage(c.GetType(), name);
			if (m == null) return null;
			try { return m.Invoke(c, null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			return null;
		}

		// ---- lifecycle ----

		internal static void AddRoot(GameObject g, SceneData s)
		{
			g.transform.parentT = null;
			g.scene = s;
			if (s != null) s.roots.Add(g);
		}

		internal static void Detach(GameObject g)
		{
			Transform t = g.transform;
			if (t.parentT != null) t.parentT.children.Remove(t);
			else if (g.scene != null) g.scene.roots.Remove(g);
			t.parentT = null;
			g.scene = null;
		}

		internal static void LiveChanged(GameObject g, bool wasLive)
		{
			if (building > 0) return;
			if (!wasLive && g.Live) Activate(g);
			else if (wasLive && !g.Live) Deactivate(g);
		}

		internal static void Activate(GameObject g)
		{
			if (building > 0 || !g.Live) return;
			foreach (Component c in g.comps.ToArray())
			{
				if (!(c is Behaviour b) || b.destroyed) continue;
				if (!b.awoken) { b.awoken = true; Send(b, "Awake"); }
				if (!g.Live) return;
				if (b.enabled && !b.onEnabled && !b.destroyed) { b.onEnabled = true; Send(b, "OnEnable"); }
				if (!g.Live) return;
			}
			foreach (Transform t in g.transform.children.ToArray()) Activate(t.go);
		}

		internal static void Deactivate(GameObject g)
		{
			foreach (Coroutine co in coroutines) if (co.owner.go == g) co.Stop();
			foreach (Component c in g.comps.ToArray())
				if (c is Behaviour b && b.onEnabled) { b.onEnabled = false; Send(b, "OnDisable"); }
			foreach (Transform t in g.transform.children.ToArray()) Deactivate(t.go);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (building > 0 || b.go == null || !b.go.Live || !b.awoken) return;
			if (b.enabled && !b.onEnabled) { b.onEnabled = true; Send(b, "OnEnable"); }
			else if (!b.enabled && b.onEnabled) { b.onEnabled = false; Send(b, "OnDisable"); }
		}

		internal static void SendDimensionsChanged(GameObject g)
		{
			if (g == null || building > 0 || !g.Live) return;
			foreach (Component c in g.comps.ToArray()) if (c is Behaviour b && b.ActiveAndEnabled) Send(b, "OnRectTransformDimensionsChange");
			foreach (Transform t in g.transform.children.ToArray()) SendDimensionsChanged(t.go);
		}

		static bool IsUI(Type t) => typeof(UIBehaviour).IsAssignableFrom(t) || t == typeof(Canvas) || t == typeof(CanvasGroup);

		internal static Component AddComponent(GameObject g, Type type)
		{
			if (type == typeof(Transform)) return g.transform;
			if (type == typeof(RectTransform) || IsUI(type)) ToRect(g);
			if (type == typeof(RectTransform)) return g.transform;
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (r.type != null && g.GetComponent(r.type) == null && !r.type.IsAbstract) AddComponent(g, r.type);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = g;
			g.comps.Add(c);
			Activate(g);
			return c;
		}

		/// <summary>Replaces a plain Transform by a RectTransform, keeping place, values and children.</summary>
		internal static void ToRect(GameObject g)
		{
			Transform old = g.transform;
			if (old is RectTransform) return;
			RectTransform rt = new RectTransform();
			rt.go = g;
			CopyFields(old, rt, typeof(Transform), null, 0);
			rt.parentT = old.parentT;
			if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
			rt.children = old.children;
			foreach (Transform c in rt.children) c.parentT = rt;
			g.comps[0] = rt;
			old.destroyed = true;
		}

		// ---- destroy ----

		internal static void DestroyLater(Object o, float t)
		{
			if (!Object.Dead(o)) pendingDestroys.Add(new KeyValuePair<Object, float>(o, Time.time + t));
		}

		internal static void DestroyNow(Object o)
		{
			if (Object.Dead(o)) return;
			if (o is GameObject g)
			{
				Deactivate(g);
				Detach(g);
				Destroyed(g);
			}
			else if (o is Component c)
			{
				// Destroying a Transform is ignored here without a message, unlike Unity, which
				// refuses it and logs an error telling the caller to destroy the GameObject
				// instead.
				if (c is Transform) return;
				if (c is Behaviour b)
				{
					if (b.onEnabled) { b.onEnabled = false; Send(b, "OnDisable"); }
					if (b.awoken) Send(b, "OnDestroy");
				}
				c.destroyed = true;
				c.go.comps.Remove(c);
			}
			else o.destroyed = true;
		}

		static void Destroyed(GameObject g)
		{
			foreach (Component c in g.comps.ToArray())
				if (c is Behaviour b && b.awoken && !b.destroyed) Send(b, "OnDestroy");
			g.destroyed = true;
			foreach (Component c in g.comps) c.destroyed = true;
			foreach (Transform t in g.transform.children.ToArray()) Destroyed(t.go);
		}

		internal static void DontDestroyOnLoad(Object o)
		{
			GameObject g = o as GameObject ?? (o as Component)?.go;
			// A non-root object is skipped silently here, unlike Unity, which logs a warning that
			// DontDestroyOnLoad only works for root GameObjects.
			if (Object.Dead(g) || g.transform.parentT != null || g.asset) return;
			Detach(g);
			AddRoot(g, ddol);
		}

		// ---- queries ----

		internal static IEnumerable<GameObject> AllObjects(bool liveOnly)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (SceneData s in Scenes()) foreach (GameObject g in s.roots) Walk(g, list, liveOnly);
			return list;
		}

		static void Walk(GameObject g, List<GameObject> list, bool liveOnly)
		{
			if (liveOnly && !g.Live) return;
			list.Add(g);
			foreach (Transform t in g.transform.children) Walk(t.go, list, liveOnly);
		}

		internal static List<SceneData> Scenes()
		{
			List<SceneData> list = new List<SceneData>(scenes);
			if (ddol.roots.Count > 0) list.Add(ddol);
			return list;
		}

		internal static IEnumerable<Object> LiveObjects(Type type)
		{
			foreach (GameObject g in AllObjects(true))
			{
				if (type.IsInstanceOfType(g)) yield return g;
				foreach (Component c in g.comps) if (type.IsInstanceOfType(c) && !c.destroyed) yield return c;
			}
		}

		// ---- Instantiate ----

		internal static Object Clone(Object original)
		{
			if (Object.Dead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.go;
			// An object that is neither a GameObject nor a Component, such as a ScriptableObject,
			// is copied with MemberwiseClone, so its lists, arrays and other reference fields stay
			// shared with the original. Unity's Instantiate copies its serialized data into new
			// collections instead.
			if (src == null) { Object copy = original.ShallowCopy(); copy.destroyed = false; return copy; }
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root;
			building++;
			try
			{
				root = Make(src, null, map);
				root.objName = src.objName + "(Clone)";
				foreach (KeyValuePair<object, object> kv in map)
					if (kv.Key is Component c && !(c is Transform))
						CopyFields(kv.Key, kv.Value, kv.Key.GetType(), map, 0);
			}
			finally { building--; }
			Activate(root);
			return (Object)map[original];
		}

		static GameObject Make(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			GameObject g = new GameObject(src.objName, src.transform is RectTransform);
			g.self = src.self;
			g.tag = src.tag;
			CopyFields(src.transform, g.transform, src.transform.GetType(), null, 0);
			if (parent != null)
			{
				Detach(g);
				g.transform.parentT = parent;
				parent.children.Add(g.transform);
			}
			map[src] = g;
			map[src.transform] = g.transform;
			foreach (Component c in src.comps)
			{
				if (c is Transform || c.destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = g;
				g.comps.Add(n);
				map[c] = n;
			}
			foreach (Transform t in src.transform.children) Make(t.go, g.transform, map);
			return g;
		}

		static bool IsEngine(Type t) => t.Assembly == typeof(Object).Assembly;

		/// <summary>Copies serialized fields (public or [SerializeField]; every field of engine types
		/// except [NonSerialized] ones) from src to dst, remapping references found in map.</summary>
		internal static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map, int depth)
		{
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				bool eng = IsEngine(t);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized) continue;
					if (!eng && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (CopyValue(f.GetValue(src), f.FieldType, eng, map, depth, out object v)) f.SetValue(dst, v);
				}
			}
		}

		static bool CopyValue(object v, Type ft, bool eng, Dictionary<object, object> map, int depth, out object r)
		{
			r = v;
			if (typeof(Delegate).IsAssignableFrom(ft)) return false;
			if (ft.IsPrimitive || ft.IsEnum || ft == typeof(string)) return true;
			if (typeof(Object).IsAssignableFrom(ft))
			{
				if (v != null && map != null && map.TryGetValue(v, out object m)) r = m;
				return true;
			}
			if (ft.IsValueType)
			{
				if (v != null && !IsEngine(ft) && depth < 8) CopyFields(v, v, ft, map, depth + 1);
				return true;
			}
			if (ft.IsArray)
			{
				Type et = ft.GetElementType();
				if (v == null) return true;
				Array a = (Array)v, n = Array.CreateInstance(et, a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					if (!CopyValue(a.GetValue(i), et, eng, map, depth + 1, out object e)) return eng;
					n.SetValue(e, i);
				}
				r = n;
				return true;
			}
			if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type et = ft.GetGenericArguments()[0];
				if (v == null) return true;
				IList l = (IList)v, n = (IList)Activator.CreateInstance(ft);
				foreach (object o in l)
				{
					if (!CopyValue(o, et, eng, map, depth + 1, out object e)) return eng;
					n.Add(e);
				}
				r = n;
				return true;
			}
			if (typeof(Events.UnityEventBase).IsAssignableFrom(ft))
			{
				if (v == null) return true;
				// Listeners bound to an object (as the inspector wires them) are kept, rebound to the
				// clone's counterpart; runtime listeners such as closures are not copied.
				Events.UnityEventBase e = (Events.UnityEventBase)Activator.CreateInstance(v.GetType(), true);
				// Unlike Unity, which copies only persistent listeners set in the inspector, this
				// stub keeps every listener whose target is an Object. That includes a component's
				// method added by AddListener at runtime.
				foreach (Delegate d in ((Events.UnityEventBase)v).listeners)
					if (d.Target is Object o)
						e.Add(Delegate.CreateDelegate(d.GetType(), map != null && map.TryGetValue(o, out object m) ? m : o, d.Method));
				r = e;
				return true;
			}
			if (ft.IsSerializable && depth < 8)
			{
				if (v == null) return true;
				Type vt = v.GetType();
				r = vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(vt, true) : RuntimeHelpers.GetUninitializedObject(vt);
				CopyFields(v, r, vt, map, depth + 1);
				return true;
			}
			return eng;
		}

		// ---- scenes ----

		internal static AsyncOperation QueueLoad(string name, bool additive)
		{
			if (name == null || !sceneBuilders.ContainsKey(name))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered with EngineHost.RegisterScene.");
				return null;
			}
			AsyncOperation op = new AsyncOperation();
			pendingLoads.Add(new KeyValuePair<string, KeyValuePair<bool, AsyncOperation>>(name, new KeyValuePair<bool, AsyncOperation>(additive, op)));
			return op;
		}

		internal static void LoadNow(string name, bool additive)
		{
			SceneData s = new SceneData(name);
			SceneData outer = loading;
			loading = s;
			try
			{
				if (!additive)
				{
					foreach (SceneData old in scenes.ToArray())
					{
						foreach (GameObject g in old.roots.ToArray()) DestroyNow(g);
						scenes.Remove(old);
					}
				}
				scenes.Add(s);
				building++;
				try { sceneBuilders[name](); }
				catch (Exception e) { Debug.LogException(e); }
				finally { building--; }
			}
			finally { loading = outer; }
			if (!additive || active == null || !scenes.Contains(active)) active = s;
			ActivateAll();
		}

		/// <summary>After a builder: wakes what it made, also objects it moved to other scenes.</summary>
		static void ActivateAll()
		{
			if (building > 0) return;
			foreach (SceneData sd in Scenes()) foreach (GameObject g in sd.roots.ToArray()) Activate(g);
		}

		internal static void RunPendingLoads()
		{
			while (pendingLoads.Count > 0)
			{
				var p = pendingLoads[0];
				pendingLoads.RemoveAt(0);
				LoadNow(p.Key, p.Value.Key);
				p.Value.Value.isDone = true;
			}
		}

		/// <summary>Runs a builder with activation held back; its objects become assets (prefabs).</summary>
		internal static GameObject BuildAsset(Func<GameObject> builder)
		{
			SceneData outer = loading, temp = new SceneData("(prefab)");
			loading = temp;
			building++;
			GameObject g;
			try { g = builder(); }
			finally { building--; loading = outer; }
			MakeAsset(g);
			foreach (GameObject other in temp.roots.ToArray()) MakeAsset(other);
			ActivateAll();
			return g;
		}

		internal static void MakeAsset(GameObject g)
		{
			if (Object.Dead(g)) return;
			if (g.Live) Deactivate(g);
			if (g.transform.parentT == null) Detach(g);
			Mark(g);
		}

		static void Mark(GameObject g) { g.asset = true; foreach (Transform t in g.transform.children) Mark(t.go); }

		// ---- frame loop and coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (owner.go == null || !owner.go.Live || owner.destroyed)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = owner };
			co.stack.Push(routine);
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			while (!co.done && co.stack.Count > 0)
			{
				IEnumerator top = co.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); co.Stop(); break; }
				if (co.done) break;
				if (!moved) { co.stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
				co.wait = y;
				if (y is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
				return;
			}
			co.done = true;
		}

		static bool Ready(Coroutine co)
		{
			object w = co.wait;
			if (w is WaitForSeconds) return Time.time + 1e-5f >= co.resumeAt;
			if (w is Coroutine c) return c.done;
			if (w is AsyncOperation op) return op.isDone;
			return true;
		}

		/// <summary>Resumes the coroutines that were running when the frame began; one started during
		/// this frame's Start or Update waits for the next frame.</summary>
		static void StepCoroutines(Coroutine[] due)
		{
			foreach (Coroutine co in due)
			{
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.go.Live) { co.Stop(); continue; }
				if (Ready(co)) Advance(co);
			}
			coroutines.RemoveAll(c => c.done);
		}

		internal static void Step()
		{
			Time.Advance();
			Input.NextFrame();
			RunPendingLoads();
			Coroutine[] due = coroutines.ToArray();
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject g in AllObjects(true))
				foreach (Component c in g.comps) if (c is MonoBehaviour m) list.Add(m);
			foreach (MonoBehaviour m in list)
			{
				if (m.started || !m.awoken || !m.ActiveAndEnabled) continue;
				m.started = true;
				if (Send(m, "Start") is IEnumerator e) StartCoroutine(m, e);
			}
			foreach (MonoBehaviour m in list) if (m.started && m.ActiveAndEnabled) Send(m, "Update");
			foreach (Object o in new List<Object>(LiveObjects(typeof(Animator)))) if (((Animator)o).enabled) ((Animator)o).Tick(Time.deltaTime);
			StepCoroutines(due);
			foreach (MonoBehaviour m in list) if (m.started && m.ActiveAndEnabled) Send(m, "LateUpdate");
			foreach (var p in pendingDestroys.ToArray())
			{
				if (p.Value > Time.time) continue;
				pendingDestroys.Remove(p);
				DestroyNow(p.Key);
			}
		}
	}
}
