namespace QuateVia.adaptation
{
	/// <summary>
	/// Settings of the research editions.
	/// </summary>
	public class ResearchSettings
	{
		/// <summary>
		/// After the first assessment level is passed, extra levels can be played for this many
		/// seconds.
		/// </summary>
		public int limitExtraActivitySeconds = 3 * 60;
	}
}
