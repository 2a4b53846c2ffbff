// Replacement of the GoKitLite tween library (Prime31.GoKitLite), written from the game's calls, not from the library's code. Tweens advance in Update with the
// engine stand-in's Time.deltaTime.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Prime31.GoKitLite
{
	/// <summary>Something a property tween drives: prepareForUse once when it starts, then tick
	/// with the eased time (0 at the start, 1 at the end) every frame.</summary>
	public interface ITweenable
	{
		void prepareForUse();
		void tick(float easedTime);
	}

	/// <summary>Tweens a float property of any object, bound by reflection.</summary>
	public class FloatTweenProperty : ITweenable
	{
		readonly object target;
		readonly string propertyName;
		readonly float endValue;
		readonly bool isRelative;
		PropertyInfo property;
		float start, diff;

		public FloatTweenProperty(object target, string propertyName, float endValue, bool isRelative = false)
		{
			this.target = target;
			this.propertyName = propertyName;
			this.endValue = endValue;
			this.isRelative = isRelative;
		}

		public void prepareForUse()
		{
			property = target.GetType().GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			start = (float)property.GetValue(target);
			diff = isRelative ? endValue : endValue - start;
		}

		public void tick(float easedTime) => property.SetValue(target, start + diff * easedTime);
	}

	public static class GoKitLiteEasing
	{
		public static class Linear
		{
			public static float EaseNone(float t, float d) => t / d;
		}

		public static class Cubic
		{
			public static float EaseOut(float t, float d) { t = t / d - 1f; return t * t * t + 1f; }
		}
	}

	public class GoKitLite : MonoBehaviour
	{
		public class Tween
		{
			internal int id;
			internal Transform transform;
			internal float duration, elapsed;
			internal Func<float, float, float> ease = GoKitLiteEasing.Linear.EaseNone;
			internal Action<Transform> onComplete;
			internal Action prepare;
			internal Action<float> apply;
			internal bool prepared;

			public Tween setEaseFunction(Func<float, float, float> easeFunction) { ease = easeFunction; return this; }
			public Tween setCompletionHandler(Action<Transform> completionHandler) { onComplete = completionHandler; return this; }
			public int getId() => id;
		}

		static GoKitLite current;
		readonly List<Tween> tweens = new List<Tween>();
		int lastId;

		public static bool HasInstance => current != null;

		/// <summary>Lazily made on a hidden object that survives scene loads.</summary>
		public static GoKitLite instance
		{
			get
			{
				if (current == null)
				{
					GameObject holder = new GameObject("GoKitLite");
					DontDestroyOnLoad(holder);
					current = holder.AddComponent<GoKitLite>();
				}
				return current;
			}
		}

		Tween Add(Transform trans, float duration, Action prepare, Action<float> apply)
		{
			Tween t = new Tween { id = ++lastId, transform = trans, duration = duration, prepare = prepare, apply = apply };
			tweens.Add(t);
			return t;
		}

		public Tween propertyTween(ITweenable propertyTween, float duration) =>
			Add(null, duration, propertyTween.prepareForUse, propertyTween.tick);

		public Tween positionTo(Transform trans, float duration, Vector3 targetPosition, bool isRelative = false)
		{
			Vector3 start = Vector3.zero, end = targetPosition;
			return Add(trans, duration, () => { start = trans.position; if (isRelative) end = start + targetPosition; },
				e => trans.position = Lerp(start, end, e));
		}

		public Tween rotationTo(Transform trans, float duration, Vector3 targetEulers, bool isRelative = false)
		{
			Vector3 start = Vector3.zero, end = targetEulers;
			return Add(trans, duration, () => { start = trans.eulerAngles; if (isRelative) end = start + targetEulers; },
				e => trans.eulerAngles = Lerp(start, end, e));
		}

		public Tween scaleTo(Transform trans, float duration, Vector3 targetScale, bool isRelative = false)
		{
			Vector3 start = Vector3.zero, end = targetScale;
			return Add(trans, duration, () => { start = trans.localScale; if (isRelative) end = start + targetScale; },
				e => trans.localScale = Lerp(start, end, e));
		}

		/// <summary>Calls action with the transform and the eased time every frame.</summary>
		public Tween customAction(Transform trans, float duration, Action<Transform, float> action) =>
			Add(trans, duration, null, e => action(trans, e));

		/// <summary>Sets the graphic's color to from (or its color plus from, if relative), then
		/// tweens it back to the color it had.</summary>
		public Tween GraphicColorFrom(Graphic target, float duration, Color from, bool isRelative = false)
		{
			Color end = target.color, start = from;
			if (isRelative) start = new Color(end.r + from.r, end.g + from.g, end.b + from.b, end.a + from.a);
			target.color = start;
			return Add(target.transform, duration, null, e =>
			{
				if (target) target.color = new Color(start.r + (end.r - start.r) * e, start.g + (end.g - start.g) * e, start.b + (end.b - start.b) * e, start.a + (end.a - start.a) * e);
			});
		}

		static Vector3 Lerp(Vector3 a, Vector3 b, float t) => new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);

		public bool isTweenActive(int id) => tweens.Exists(t => t.id == id);

		/// <summary>Stops the tween where it is, without its completion handler.</summary>
		public void stopTween(int id) => tweens.RemoveAll(t => t.id == id);

		void Update()
		{
			foreach (Tween t in tweens.ToArray())
			{
				if (!tweens.Contains(t)) continue;
				if (!ReferenceEquals(t.transform, null) && t.transform == null) { tweens.Remove(t); continue; }
				if (!t.prepared) { t.prepared = true; t.prepare?.Invoke(); }
				t.elapsed = Math.Min(t.duration, t.elapsed + Time.deltaTime);
				bool finished = t.elapsed >= t.duration;
				t.apply(finished ? 1f : t.ease(t.elapsed, t.duration));
				if (!finished) continue;
				tweens.Remove(t);
				t.onComplete?.Invoke(t.transform);
			}
		}
	}
}
