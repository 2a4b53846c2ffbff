using System.Collections.Generic;
using Quatevia.levels;
using QuateVia.game;
using QuateVia.levels;
using QuateVia.player;

namespace QuateVia.levelchooser
{
	/// <summary>
	/// The chooser of the editions that name none: it uses the streams of the level selection
	/// settings: the assessment stream's unplayed levels first, then the level stream's levels not
	/// passed, the file's first stream when the settings name none.
	/// </summary>
	public class DefaultLevelChooser : LevelChooser
	{
		protected override void AddLevels(Player player, GameLevels levels, List<string> ids)
		{
			LevelSelectionSettings selection = GameSettings.levelSelection;
			AddAssessment(player, levels, ids);
			AddStream(player, levels, selection.levelStreamName ?? levels.FirstStreamName, selection.loopLevels, ids);
		}

		protected static void AddAssessment(Player player, GameLevels levels, List<string> ids)
		{
			if (GameSettings.levelSelection.assessmentStreamName != null)
			{
				AddUnplayed(player, levels, GameSettings.levelSelection.assessmentStreamName, ids);
			}
		}
	}
}
