using System.Collections.Generic;
using QuateVia.adaptation;
using UnityEngine;

namespace QuateVia.ingame.sentenceforming
{
	/// <summary>
	/// The sentence-forming module: the pieces of one sentence are placed in order, and the
	/// forward button submits the sentence, which must equal the trial's MODEL item.
	/// </summary>
	public class SentenceForming : BaseTrialGame, ISentenceFormingModule
	{
		public enum ModuleParams
		{
			[Template(typeof(bool))] RightToLeft,
		}

		[Header("SentenceForming")]
		public SentencePanel sentencePanel;

		protected override void Awake()
		{
			base.Awake();
			sentencePanel.rightToLeft = GetModuleParam<bool>(ModuleParams.RightToLeft, false);
		}

		protected override void Update()
		{
			base.Update();
			forwardButton.SetActive(!trialBehaviour.trialAnimPlaying && sentencePanel.SentenceReady());
		}

		/// <summary>
		/// Creates a piece for each item but the MODEL, the sentence, and a word holder for each.
		/// </summary>
		protected internal override List<TrialItem> GenerateTrial()
		{
			for (int i = activeTrial.Items.Count - 1; i >= 0; i--)
			{
				if (activeTrial.Items[i].itemType != ItemType.MODEL)
				{
					trialItemFactory.CreateItem(activeTrial.Items[i]);
				}
			}
			SetupWordHolders();
			return activeTrial.Items;
		}

		public void SetupWordHolders()
		{
			sentencePanel.SetupWordHolders();
		}

		/// <summary>
		/// Checks the placed sentence (end pieces left out) against the MODEL item, flashes and
		/// clears it, then ends the trial; a wrong one is played again.
		/// </summary>
		public void ApplySentence()
		{
			bool lastWordAdded;
			string sentence = sentencePanel.GetCurrentSentence(out lastWordAdded).Replace(SentencePanel.EndPiece, string.Empty);
			TrialItem model = activeTrial.Items.Find(item => item.itemType == ItemType.MODEL);
			bool correct = model != null && sentence == model.PlainText.Replace(SentencePanel.EndPiece, string.Empty);
			trialBehaviour.SetTrialItemsClickable(false);
			((SentenceItemBehaviour)itemBehaviour).SentenceFormed(sentencePanel.GetCurrentLoggingSentence().TrimEnd('|'), correct);
			if (correct)
			{
				UpdateTrialResult(true);
				CorrectClicked(forwardButton, 1, true, Vector3.zero);
			}
			else
			{
				WrongClicked(forwardButton, true, Vector3.zero);
			}
			trialBehaviour.trialAnimPlaying = true;
			StartCoroutine(sentencePanel.RemoveAll(correct ? new Color(0.5f, 1f, 0.5f) : new Color(1f, 0.5f, 0.5f), trialBehaviour.EndTrial));
		}
	}
}
