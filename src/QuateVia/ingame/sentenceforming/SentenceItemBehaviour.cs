using UnityEngine;

namespace QuateVia.ingame.sentenceforming
{
	public class SentenceItemBehaviour : BaseItemBehaviour
	{
		/// <summary>
		/// Records a submitted sentence and whether it was correct in the game's log.
		/// </summary>
		public void SentenceFormed(string loggingText, bool correct)
		{
			Debug.Log(string.Format("Sentence formed: {0} ({1})", loggingText, correct ? "correct" : "wrong"));
		}
	}
}
