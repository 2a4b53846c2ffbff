using System;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;

namespace QuateVia
{
	/// <summary>
	/// The project's extension methods on engine and system types.
	/// </summary>
	public static class QuateViaExtensions
	{
		private static readonly DateTime UnixZero = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>
		/// Finds a descendant with the given name, depth first; null when there is none.
		/// </summary>
		public static Transform FindTransformInChildren(this Transform transform, string name)
		{
			for (int i = 0; i < transform.childCount; i++)
			{
				Transform child = transform.GetChild(i);
				if (child.name == name) return child;
				Transform found = child.FindTransformInChildren(name);
				if (found != null) return found;
			}
			return null;
		}

		/// <summary>
		/// Returns the component of the object, adding one first if it has none.
		/// </summary>
		public static T AddOrGetComponent<T>(this GameObject gameObject) where T : Component
		{
			T component = gameObject.GetComponent<T>();
			if (component == null)
				component = gameObject.AddComponent<T>();
			return component;
		}

		public static bool EqualsIgnoreCase(this string a, string b)
		{
			return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// True for a date at or before 1970-01-01, which stands for an unset date.
		/// </summary>
		public static bool IsUnixZeroOrLess(this DateTime date)
		{
			return date <= UnixZero;
		}

		/// <summary>
		/// The items of the list as text, joined by the separator.
		/// </summary>
		public static string ListToString<T>(this IEnumerable<T> list, string separator)
		{
			var sb = new StringBuilder();
			bool first = true;
			foreach (T item in list)
			{
				if (!first) sb.Append(separator);
				sb.Append(item);
				first = false;
			}
			return sb.ToString();
		}

		/// <summary>
		/// Places the object at the given position of the game's logical (world) plane, keeping its
		/// depth.
		/// </summary>
		public static void SetLogicalPosition(this GameObject gameObject, float x, float y)
		{
			Transform transform = gameObject.transform;
			transform.position = new Vector3(x, y, transform.position.z);
		}

		/// <summary>
		/// A setter of the alpha of the object's text; the text component is looked up once.
		/// </summary>
		public static Action<float> GetTextAlphaSetter(this GameObject gameObject)
		{
			TMP_Text text = gameObject.GetComponent<TMP_Text>();
			return delegate(float alpha)
			{
				Color color = text.color;
				color.a = alpha;
				text.color = color;
			};
		}

		/// <summary>
		/// A getter of the alpha of the object's text; the text component is looked up once.
		/// </summary>
		public static Func<float> GetTextAlphaGetter(this GameObject gameObject)
		{
			TMP_Text text = gameObject.GetComponent<TMP_Text>();
			return delegate { return text.color.a; };
		}
	}
}
