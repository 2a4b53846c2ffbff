using System;
using QuateVia.Protobuf.Logging;

namespace QuateVia.player.stats
{
	/// <summary>
	/// Records a player's reading level and reading speed over time.
	/// </summary>
	public class ReadingLevelGraph : IPlayerDataListener
	{
		public ReadingLevelGraph()
		{
		}

		public static GraphData GetReadingGraphDataFromPlayer(Player player)
		{
			throw new NotImplementedException();
		}

		public static GraphData GetSpeedGraphDataFromPlayer(Player player)
		{
			throw new NotImplementedException();
		}

		public void OnPlayerDataProcessBegin(Player player)
		{
			throw new NotImplementedException();
		}

		public bool OnPlayerDataProcessTrial(Player player, ProtoMiniLogTrial trial, ProtoMiniLog log)
		{
			throw new NotImplementedException();
		}

		public void OnPlayerDataProcessEnd(Player player)
		{
			throw new NotImplementedException();
		}
	}
}
