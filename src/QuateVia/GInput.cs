using System.Collections.Generic;
using QuateVia.ui.menus;
using UnityEngine;

namespace QuateVia
{
	/// <summary>
	/// Handles an Escape press; returns true when it consumed the press.
	/// </summary>
	public delegate bool EscapeHandler();

	/// <summary>
	/// Game input. Escape goes to a stack of handlers: the latest one first, down the stack until
	/// one of them consumes it; if none does, to the menus.
	/// </summary>
	public static class GInput
	{
		// The top of the stack is the end of the list.
		private static readonly List<EscapeHandler> escapeHandlers = new List<EscapeHandler>();

		public static event EscapeHandler OnEscapePressedEvent
		{
			add
			{
				if (value != null) escapeHandlers.Add(value);
			}
			remove
			{
				int index = escapeHandlers.LastIndexOf(value);
				if (index >= 0) escapeHandlers.RemoveAt(index);
			}
		}

		/// <summary>
		/// Moves a registered handler to the top of the stack, so it gets Escape first.
		/// </summary>
		public static void SendEscapeHandlerToTop(EscapeHandler handler)
		{
			int index = escapeHandlers.LastIndexOf(handler);
			if (index < 0 || index == escapeHandlers.Count - 1) return;
			escapeHandlers.RemoveAt(index);
			escapeHandlers.Add(handler);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return Input.GetKeyDown(key);
		}

		/// <summary>
		/// Run once a frame: passes an Escape press down the handler stack, and when no handler
		/// consumes it, on to the menus.
		/// </summary>
		internal static void ProcessInput()
		{
			if (Input.GetKeyDown(KeyCode.Escape) && !EscapePressed() && MenuManager.Instance != null)
				MenuManager.Instance.EscapePressed();
		}

		/// <summary>
		/// Offers Escape to the handlers from the top; returns true when one consumed it.
		/// </summary>
		internal static bool EscapePressed()
		{
			// A copy, since handlers may add or remove handlers while they run.
			var handlers = escapeHandlers.ToArray();
			for (int i = handlers.Length - 1; i >= 0; i--)
			{
				if (handlers[i]()) return true;
			}
			return false;
		}
	}
}
