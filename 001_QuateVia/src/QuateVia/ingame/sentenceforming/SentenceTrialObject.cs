namespace QuateVia.ingame.sentenceforming
{
	/// <summary>
	/// A sentence piece.
	/// </summary>
	public class SentenceTrialObject : BaseTrialObject
	{
	}
}
