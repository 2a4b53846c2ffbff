using System;
using System.Collections;
using UnityEngine;

namespace QuateVia.ingame.sentenceforming
{
	/// <summary>
	/// The panel of word holders into which the pieces of a sentence are placed.
	/// </summary>
	public class SentencePanel : MonoBehaviour
	{
		/// <summary>
		/// Holders run from right to left.
		/// </summary>
		public bool rightToLeft;

		/// <summary>
		/// Any of the trial's answers counts, not one fixed sentence.
		/// </summary>
		public bool freestyle;

		/// <summary>
		/// Shows the bubbles, then calls onShown.
		/// </summary>
		public void ShowThoughtBubbles(Action onShown)
		{
			throw new NotImplementedException();
		}

		public void HideSpeechBubbles()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// True when the placed pieces form a sentence that can be submitted.
		/// </summary>
		public bool SentenceReady()
		{
			throw new NotImplementedException();
		}

		public string GetCurrentSentence(out bool lastWordAdded)
		{
			throw new NotImplementedException();
		}

		public string GetCurrentLoggingSentence()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Flashes the placed pieces in the colour, removes them, then calls onDone.
		/// </summary>
		public IEnumerator RemoveAll(Color flashColor, Action onDone = null)
		{
			throw new NotImplementedException();
		}

		public void SetupWordHolders()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Index of the first empty holder, or a negative value when all are filled.
		/// </summary>
		public int GetFirstFreePosIndex()
		{
			throw new NotImplementedException();
		}
	}
}
