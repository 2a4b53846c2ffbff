using System;
using QuateVia.Protobuf.Logging;

namespace QuateVia.player.alerts
{
	public class LetterMistakeAlertProcessor : IPlayerDataListener
	{
		private string[] letters;

		public LetterMistakeAlertProcessor(string[] letters)
		{
			this.letters = letters;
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
