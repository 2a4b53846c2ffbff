using System;

namespace QuateVia.ingame.sentenceforming
{
	public class SentenceItemBehaviour : BaseItemBehaviour
	{
		/// <summary>
		/// Records a submitted sentence and whether it was correct.
		/// </summary>
		public void SentenceFormed(string loggingText, bool correct)
		{
			throw new NotImplementedException();
		}
	}
}
