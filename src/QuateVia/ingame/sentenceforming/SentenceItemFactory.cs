namespace QuateVia.ingame.sentenceforming
{
	/// <summary>
	/// Creates the pieces of a sentence in its own object, the item holders they are picked from.
	/// </summary>
	public class SentenceItemFactory : TrialItemFactory
	{
		public SentencePanel sentencePanel;

		/// <summary>
		/// Shows or hides the item holders with their pieces.
		/// </summary>
		public void SetItemsHoldersEnabled(bool enabled)
		{
			gameObject.SetActive(enabled);
		}

		/// <summary>
		/// Makes the sentence panel's word holders anew for the pieces now made; after
		/// ResetTrialItems there are none, and the holders are hidden.
		/// </summary>
		public void ResetWordHolders()
		{
			sentencePanel.SetupWordHolders();
		}
	}
}
