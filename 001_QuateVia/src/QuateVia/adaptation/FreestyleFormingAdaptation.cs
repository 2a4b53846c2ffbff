namespace QuateVia.adaptation
{
	/// <summary>
	/// Adaptation of freestyle forming: a trial is reused until all its hint words are found.
	/// </summary>
	public class FreestyleFormingAdaptation : BaseAdaptation
	{
		public enum AdaptationParams
		{
			/// <summary>
			/// The IFreestyleItemKnownCheck that stores the words found.
			/// </summary>
			itemKnownChecker,
		}

		/// <summary>
		/// Set once every hint word of the trial is found; a new trial is then chosen.
		/// </summary>
		public bool readyForNewTrial;
	}
}
