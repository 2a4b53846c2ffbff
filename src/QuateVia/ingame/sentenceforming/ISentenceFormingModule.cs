namespace QuateVia.ingame.sentenceforming
{
	/// <summary>
	/// A module whose answers are formed by placing pieces into word holders.
	/// </summary>
	public interface ISentenceFormingModule
	{
		/// <summary>
		/// Rebuilds the word holders for the active trial.
		/// </summary>
		void SetupWordHolders();
	}
}
