using System.Collections.Generic;

namespace QuateVia.player
{
	/// <summary>
	/// Feeds a player's data to its listeners, which update statistics, alerts and adaptation.
	/// </summary>
	public class PlayerDataProcessor
	{
		private List<KeyValuePair<IPlayerDataListener, bool>> listeners = new List<KeyValuePair<IPlayerDataListener, bool>>();

		public PlayerDataProcessor()
		{
		}

		/// <summary>
		/// Adds a listener. With ignorePlayerDataIfEmpty set, the listener is not run for a player
		/// without data.
		/// </summary>
		public void AddListener(IPlayerDataListener listener, bool ignorePlayerDataIfEmpty = false)
		{
			listeners.Add(new KeyValuePair<IPlayerDataListener, bool>(listener, ignorePlayerDataIfEmpty));
		}
	}
}
