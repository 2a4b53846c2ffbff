namespace QuateVia.game.Reward
{
	/// <summary>
	/// How a finished level is rewarded.
	/// </summary>
	public enum RewardType
	{
		/// <summary>
		/// Coins by the result of the level, times the coin multiplier.
		/// </summary>
		Coins,

		/// <summary>
		/// The same number of coins for every finished level.
		/// </summary>
		ConstantCoins
	}
}
