namespace QuateVia
{
	/// <summary>
	/// State of the Ekapeli editions.
	/// </summary>
	public static class Ekapeli
	{
		/// <summary>
		/// When set, the cheat helpers (for example the extra player details in the player
		/// manager) are shown.
		/// </summary>
		public static bool CheatsEnabled { get; set; }
	}
}
