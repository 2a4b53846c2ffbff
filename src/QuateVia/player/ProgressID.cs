namespace QuateVia.player
{
	/// <summary>
	/// Keys of the settings stored in a player's progress.
	/// </summary>
	public enum ProgressID
	{
		levelQueue,
		LevelsFile,
		adaptationItemKnowledgeLimit,
		letterCase,
		readingLevelSetting,
		LevelSelectorShouldResetLevels,
		FreestyleFormingProgress,
		playedLevels,
		passedLevels,
		itemKnowledge,
		adaptationTriggers,
		dimensionsOff
	}
}
