using UnityEngine;
using QuateVia;
using Quatevia.levels;

namespace QuateVia.game
{
	/// <summary>
	/// For player reward from something else than gameplay.
	/// </summary>
	public struct NewPlayerReward
	{
		/// <summary>
		/// Initial coins that player receives, when a new player is created
		/// </summary>
		public int initialCoins;

		/// <summary>
		/// If set, a player registration adds new treasure chest with the name of this prefab
		/// under the loot box.
		/// </summary>
		public string initialTreasureChestPrefab;

		/// <summary>
		/// Coins and prefab name are stored as given. A null prefab name means no extra treasure
		/// chest is added on registration.
		/// </summary>
		public NewPlayerReward( int coins, string treasureChestPrefab)
		{
			this.initialCoins = coins;
			this.initialTreasureChestPrefab = treasureChestPrefab;
		}
	}

}
