namespace QuateVia.game.Reward
{
	/// <summary>
	/// Settings of the reward screen shown after a level.
	/// </summary>
	public class RewardSettings
	{
		public RewardType defaultReward = RewardType.Coins;

		/// <summary>
		/// Coins paid for each finished level with RewardType.ConstantCoins.
		/// </summary>
		public int constantCoinsRewardAmount;

		/// <summary>
		/// Coin rewards are multiplied by this.
		/// </summary>
		public float rewardCoinMultiplier = 1f;

		public bool showLevelSummary;

		public bool showFireworksReward;
	}
}
