using UnityEngine;

namespace QuateVia.ingame.sentenceforming
{
	/// <summary>
	/// A sentence piece: a button in the item holders that, when clicked, is placed into the
	/// sentence panel's first free word holder, and goes back to its place when taken back.
	/// </summary>
	public class SentenceTrialObject : UITrialObject
	{
		private Transform itemHolder;
		private int holderIndex;

		/// <summary>
		/// The piece's click: places it into the sentence, or takes it back.
		/// </summary>
		public void Clicked()
		{
			FindObjectOfType<SentencePanel>().PieceClicked(this);
		}

		internal void MoveTo(Transform wordHolder)
		{
			itemHolder = transform.parent;
			holderIndex = transform.GetSiblingIndex();
			transform.SetParent(wordHolder, false);
		}

		/// <summary>
		/// Puts the piece back where it was taken from; pieces put back in the reverse order of
		/// their placing keep their order.
		/// </summary>
		internal void MoveBack()
		{
			itemBackground.color = Color.white;
			transform.SetParent(itemHolder, false);
			transform.SetSiblingIndex(holderIndex);
		}
	}
}
