using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuateVia
{
	/// <summary>
	/// Runs actions queued from worker threads on the main thread, in the order they were queued,
	/// in the Update of the Loom component.
	/// </summary>
	public class Loom : MonoBehaviour
	{
		private static readonly List<Action> queued = new List<Action>();

		/// <summary>
		/// Queues an action to run on the main thread; may be called from any thread.
		/// </summary>
		public static void QueueOnMainThread(Action action)
		{
			lock (queued)
			{
				queued.Add(action);
			}
		}

		private void Update()
		{
			Action[] actions;
			lock (queued)
			{
				actions = queued.ToArray();
				queued.Clear();
			}
			foreach (var action in actions)
			{
				action();
			}
		}
	}
}
