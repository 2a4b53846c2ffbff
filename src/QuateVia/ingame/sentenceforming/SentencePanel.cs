using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Prime31.GoKitLite;
using UnityEngine;

namespace QuateVia.ingame.sentenceforming
{
	/// <summary>
	/// The panel of word holders into which the pieces of a sentence are placed, one piece per
	/// holder, in order.
	/// </summary>
	public class SentencePanel : MonoBehaviour
	{
		/// <summary>
		/// The piece that ends a sentence.
		/// </summary>
		public const string EndPiece = "|";

		/// <summary>
		/// Holders run from right to left.
		/// </summary>
		public bool rightToLeft;

		/// <summary>
		/// Any of the trial's answers counts, not one fixed sentence.
		/// </summary>
		public bool freestyle;

		public GameObject thoughtBubbles;

		/// <summary>
		/// Parent of the word holders.
		/// </summary>
		public Transform wordHolders;

		public GameObject wordHolderPrefab;

		/// <summary>
		/// The factory whose pieces the holders are made for.
		/// </summary>
		public TrialItemFactory itemFactory;

		[SerializeField] private float bubbleTime = 0.5f;
		[SerializeField] private float flashTime = 0.5f;

		private readonly List<Transform> holders = new List<Transform>();
		private int holderCount;

		/// <summary>
		/// The placed pieces; the i-th is in the i-th holder.
		/// </summary>
		private readonly List<SentenceTrialObject> placed = new List<SentenceTrialObject>();

		/// <summary>
		/// Shows the bubbles, then calls onShown.
		/// </summary>
		public void ShowThoughtBubbles(Action onShown)
		{
			thoughtBubbles.SetActive(true);
			thoughtBubbles.transform.localScale = Vector3.zero;
			GoKitLite.instance.scaleTo(thoughtBubbles.transform, bubbleTime, Vector3.one).setCompletionHandler(t => onShown());
		}

		public void HideSpeechBubbles()
		{
			thoughtBubbles.SetActive(false);
		}

		/// <summary>
		/// True when the placed pieces form a sentence that can be submitted: in freestyle when the
		/// last placed piece is the end piece, otherwise when every holder is filled.
		/// </summary>
		public bool SentenceReady()
		{
			if (freestyle)
			{
				return placed.Count > 0 && placed[placed.Count - 1].Item.PlainText == EndPiece;
			}
			return placed.Count > 0 && placed.Count == holderCount;
		}

		/// <summary>
		/// The placed pieces joined; lastWordAdded tells whether the end piece is the last of them.
		/// </summary>
		public string GetCurrentSentence(out bool lastWordAdded)
		{
			StringBuilder sb = new StringBuilder();
			foreach (SentenceTrialObject piece in placed)
			{
				sb.Append(piece.Item.PlainText);
			}
			lastWordAdded = placed.Count > 0 && placed[placed.Count - 1].Item.PlainText == EndPiece;
			return sb.ToString();
		}

		/// <summary>
		/// The placed pieces with "|" between them, which keeps the pieces apart in the log.
		/// </summary>
		public string GetCurrentLoggingSentence()
		{
			return string.Join("|", placed.ConvertAll(piece => piece.Item.PlainText));
		}

		/// <summary>
		/// Places the piece into the first free holder, if there is one; a placed piece is taken
		/// back instead, with the pieces placed after it.
		/// </summary>
		public void PieceClicked(SentenceTrialObject piece)
		{
			int placedIndex = placed.IndexOf(piece);
			int index = GetFirstFreePosIndex();
			if (placedIndex >= 0)
			{
				TakeBack(placedIndex);
			}
			else if (index >= 0)
			{
				piece.MoveTo(holders[index]);
				placed.Add(piece);
			}
		}

		private void TakeBack(int from)
		{
			for (int i = placed.Count - 1; i >= from; i--)
			{
				placed[i].MoveBack();
				placed.RemoveAt(i);
			}
		}

		/// <summary>
		/// Flashes the placed pieces in the colour, removes them, then calls onDone.
		/// </summary>
		public IEnumerator RemoveAll(Color flashColor, Action onDone = null)
		{
			if (placed.Count > 0)
			{
				foreach (SentenceTrialObject piece in placed)
				{
					piece.itemBackground.color = flashColor;
				}
				yield return new WaitForSeconds(flashTime);
			}
			TakeBack(0);
			if (onDone != null)
			{
				onDone();
			}
		}

		/// <summary>
		/// Makes one empty holder for each piece of the item factory, in order (right to left when
		/// rightToLeft is set); the holders left over are hidden.
		/// </summary>
		public void SetupWordHolders()
		{
			holderCount = itemFactory.activeTrialObjects.Count;
			while (holders.Count < holderCount)
			{
				GameObject holder = Instantiate(wordHolderPrefab);
				holder.transform.SetParent(wordHolders, false);
				holders.Add(holder.transform);
			}
			for (int i = 0; i < holders.Count; i++)
			{
				holders[i].gameObject.SetActive(i < holderCount);
				holders[i].SetSiblingIndex(rightToLeft ? 0 : i);
			}
		}

		/// <summary>
		/// Index of the first empty holder, or a negative value when all are filled.
		/// </summary>
		public int GetFirstFreePosIndex()
		{
			return placed.Count < holderCount ? placed.Count : -1;
		}
	}
}
