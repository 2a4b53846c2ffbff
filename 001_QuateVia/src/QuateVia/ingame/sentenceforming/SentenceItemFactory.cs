using System;

namespace QuateVia.ingame.sentenceforming
{
	/// <summary>
	/// Creates the pieces of a sentence and the holders they are picked from.
	/// </summary>
	public class SentenceItemFactory : TrialItemFactory
	{
		public void SetItemsHoldersEnabled(bool enabled)
		{
			throw new NotImplementedException();
		}

		public void ResetWordHolders()
		{
			throw new NotImplementedException();
		}
	}
}
