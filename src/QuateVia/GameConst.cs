namespace QuateVia
{
	public static class GameConst
	{
		/// <summary>
		/// The Morning Circle edition; it offers the immigrant content language per player.
		/// </summary>
		public const GameID ID_MORNING_CIRCLE = GameID.MorningCircle;
	}
}
