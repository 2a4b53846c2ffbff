using System;
using UnityEngine;

namespace QuateVia
{
	/// <summary>
	/// Runs a played level: finishes it and moves on to the next scene.
	/// </summary>
	public class GameHandler : MonoBehaviour
	{
		public static GameHandler Instance { get; private set; }

		private void Awake()
		{
			Instance = this;
		}

		/// <summary>
		/// Finishes the current level without a reward and loads the given scene.
		/// </summary>
		public void LevelFinished(SceneName next)
		{
			throw new NotImplementedException();
		}
	}
}
