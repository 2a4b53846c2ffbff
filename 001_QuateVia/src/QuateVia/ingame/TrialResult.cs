namespace QuateVia.ingame
{
	/// <summary>
	/// Outcome of a trial, read when the trial ends.
	/// </summary>
	public enum TrialResult
	{
		CorrectOnFirst,
		Wrong,
	}
}
