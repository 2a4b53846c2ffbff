using QuateVia.Protobuf.Logging;

namespace QuateVia.player
{
	/// <summary>
	/// Receives a player's data from PlayerDataProcessor: Begin, then each minilog trial, then End.
	/// </summary>
	public interface IPlayerDataListener
	{
		void OnPlayerDataProcessBegin(Player player);

		/// <summary>
		/// Returns false to stop receiving further trials of this pass.
		/// </summary>
		bool OnPlayerDataProcessTrial(Player player, ProtoMiniLogTrial trial, ProtoMiniLog log);

		void OnPlayerDataProcessEnd(Player player);
	}
}
