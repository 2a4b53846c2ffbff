using System;
using QuateVia.Protobuf.Logging;

namespace QuateVia.player.alerts
{
	public class LastPlayedAlertProcessor : IPlayerDataListener
	{
		public LastPlayedAlertProcessor()
		{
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
