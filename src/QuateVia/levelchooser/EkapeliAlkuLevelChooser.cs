using System;
using System.Collections.Generic;
using QuateVia.adaptation;
using QuateVia.game;
using QuateVia.levels;
using QuateVia.player;

namespace QuateVia.levelchooser
{
	/// <summary>
	/// Chooser over several level streams, in the given order: those of the reading levels
	/// Letters, Words, Fluency and AuditoryDuration. After the unplayed assessment levels, it
	/// offers the stream of the player's reading level setting, or with Automatic the levels
	/// not passed of all the streams in order.
	/// </summary>
	public class EkapeliAlkuLevelChooser : DefaultLevelChooser
	{
		private static readonly ReadingLevelSetting[] streamReadingLevels =
		{
			ReadingLevelSetting.Letters, ReadingLevelSetting.Words, ReadingLevelSetting.Fluency, ReadingLevelSetting.AuditoryDuration
		};

		public readonly string[] streams;

		public EkapeliAlkuLevelChooser(params string[] streams)
		{
			this.streams = streams;
		}

		protected override void AddLevels(Player player, GameLevels levels, List<string> ids)
		{
			AddAssessment(player, levels, ids);
			int index = Array.IndexOf(streamReadingLevels, player.progress.GetReadingLevelSetting());
			for (int i = 0; i < streams.Length; i++)
			{
				if (index < 0 || index == i)
				{
					AddStream(player, levels, streams[i], GameSettings.levelSelection.loopLevels || index == i, ids);
				}
			}
		}
	}
}
