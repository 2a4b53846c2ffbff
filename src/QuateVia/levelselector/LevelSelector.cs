using System.Collections.Generic;
using QuateVia.levels;
using UnityEngine;

namespace QuateVia.levelselector
{
	/// <summary>
	/// The module of the map scene: lists the current player's next levels, each as an entry that
	/// plays its level.
	/// </summary>
	public class LevelSelector : BaseLevelSelector
	{
		/// <summary>
		/// The list the levels are shown in.
		/// </summary>
		public Transform levelList;

		/// <summary>
		/// The inactive entry copied for each level: a button that plays the level, with the level's
		/// ID in a text below it.
		/// </summary>
		public GameObject levelEntryModel;

		private readonly List<GameObject> entries = new List<GameObject>();

		private void Start()
		{
			RecreateNextPlayLevels();
		}

		/// <summary>
		/// Rebuilds the levels offered next and their entries.
		/// </summary>
		public override void RecreateNextPlayLevels()
		{
			base.RecreateNextPlayLevels();
			foreach (GameObject entry in entries)
			{
				Destroy(entry);
			}
			entries.Clear();
			foreach (GameLevel level in nextPlayLevels)
			{
				GameLevel chosen = level;
				GameObject entry = CreateListEntry(levelEntryModel, levelList, level.levelID, () => PlayLevel(chosen));
				entry.SetActive(true);
				entries.Add(entry);
			}
		}

		/// <summary>
		/// Hands the level to GameHandler and loads the scene of its module.
		/// </summary>
		private void PlayLevel(GameLevel level)
		{
			GameHandler.Instance.currentLevel = level;
			Game.Instance.ActivateModule(level.moduleName);
		}
	}
}
