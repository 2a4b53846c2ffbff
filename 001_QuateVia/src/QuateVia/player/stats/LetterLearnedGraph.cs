using System;
using QuateVia.Protobuf.Logging;

namespace QuateVia.player.stats
{
	/// <summary>
	/// Records the letters a player has learned over time.
	/// </summary>
	public class LetterLearnedGraph : IPlayerDataListener
	{
		private string[] letters;

		public LetterLearnedGraph(string[] letters)
		{
			this.letters = letters;
		}

		/// <summary>
		/// The letters the player has learned over time, or null.
		/// </summary>
		public static GraphData GetGraphDataFromPlayer(Player player)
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
