using System;
using QuateVia.levels;

namespace QuateVia.player
{
	/// <summary>
	/// The levels a player has played, with their results.
	/// </summary>
	public class PlayedLevels
	{
		public int GetTimesTriedAllLevels()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// The fraction, from 0 to 1, of the given levels the player has passed.
		/// </summary>
		public float GetPassedPercentage(GameLevels levels)
		{
			throw new NotImplementedException();
		}
	}
}
