using QuateVia.levels;
using UnityEngine;

namespace QuateVia
{
	/// <summary>
	/// Runs a played level: hands it to the trial game and, when it is finished, moves on to the
	/// next scene. It lives on the game's start object.
	/// </summary>
	public class GameHandler : MonoBehaviour
	{
		public static GameHandler Instance { get; private set; }

		/// <summary>
		/// The level the next trial game plays; when null, a trial game plays its test level.
		/// </summary>
		public GameLevel currentLevel;

		private void Awake()
		{
			Instance = this;
		}

		/// <summary>
		/// Finishes the current level without a reward and loads the given scene.
		/// </summary>
		public void LevelFinished(SceneName next)
		{
			currentLevel = null;
			Game.Instance.ActivateModule(next);
		}
	}
}
