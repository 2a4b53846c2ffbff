namespace QuateVia.ingame
{
	/// <summary>
	/// Outcome of a trial, read when the trial ends.
	/// </summary>
	public enum TrialResult
	{
		CorrectOnFirst,
		Wrong,

		/// <summary>
		/// Answered correctly after a wrong answer in the same trial.
		/// </summary>
		CorrectOnRetry,
	}
}
