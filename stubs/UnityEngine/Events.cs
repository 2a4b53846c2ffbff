// Stand-in for the Unity engine: UnityEngine.Events and UnityEngine.EventSystems. Written from the
// game's calls, not from Unity's code. Listeners bound to an object are copied by Instantiate.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		[NonSerialized] internal readonly List<Delegate> listeners = new List<Delegate>();
		internal void Add(Delegate d) { if (d != null) listeners.Add(d); }
		internal void Remove(Delegate d) { int i = listeners.LastIndexOf(d); if (i >= 0) listeners.RemoveAt(i); }
		public void RemoveAllListeners() => listeners.Clear();
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) => Add(call);
		public void RemoveListener(UnityAction call) => Remove(call);
		public void Invoke() { foreach (Delegate d in listeners.ToArray()) ((UnityAction)d)(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) => Add(call);
		public void RemoveListener(UnityAction<T0> call) => Remove(call);
		/// <summary>A parameterless listener (EngineHost.AddVoidListener, as the inspector wires one)
		/// is called without the argument.</summary>
		public void Invoke(T0 arg0) { foreach (Delegate d in listeners.ToArray()) if (d is UnityAction a) a(); else ((UnityAction<T0>)d)(arg0); }
	}
}

namespace UnityEngine.EventSystems
{
	public class BaseEventData { }
	public interface ISelectHandler { void OnSelect(BaseEventData eventData); }
	public interface IDeselectHandler { void OnDeselect(BaseEventData eventData); }

	/// <summary>Base of the UI components; its message methods are protected virtual, as the game's
	/// overrides need.</summary>
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected UIBehaviour() { }
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }
		protected virtual void OnRectTransformDimensionsChange() { }
		public virtual bool IsActive() => ActiveAndEnabled;
	}

	public class EventSystem : UIBehaviour
	{
		public int pixelDragThreshold { get; set; } = 10;
	}
}
