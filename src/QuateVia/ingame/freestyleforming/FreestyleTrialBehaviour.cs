/*
 * Trial behaviour for freestyle sentence forming. It sets up word holders whenever a trial becomes
 * active and finds the answer object for the next empty sentence slot. Its end animation depends
 * on reallyFinished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using QuateVia.adaptation;
using QuateVia.ingame.sentenceforming;


namespace QuateVia.ingame.freestyleforming
{
	public class FreestyleTrialBehaviour : BaseTrialBehaviour
	{
		/// <summary>
		/// Set by the module once every hint word of the trial has been found.
		/// </summary>
		public bool reallyFinished { get; set; }
		[Header ("FreestyleTrialBehaviour")]
		[SerializeField] private SentencePanel sentencePanel;

		protected override void Start ()
		{
			base.Start ();

			
			trialEvents.TrialActiveEvent += delegate {
				((ISentenceFormingModule)baseModule).SetupWordHolders();
			};
		}

		public override BaseTrialObject GetTargetAnswerObject (bool target, bool testClickability)
		{
			int firstFreePosIndex = sentencePanel.GetFirstFreePosIndex ();
			if (firstFreePosIndex >= 0) {
				for (int i = 0; i < baseModule.trialItemFactory.activeTrialObjects.Count; i++) {
					SentenceTrialObject item = (SentenceTrialObject)baseModule.trialItemFactory.activeTrialObjects [i];
					// Only target requests can match: if slot 2 is the first free one, the item
					// with originalIndex 2 is returned.
					if ((target && item.Item.originalIndex == firstFreePosIndex)) {
						return item;
					}
				}
			}
			return null;
		}

		protected override IEnumerator PlayTrialEndAnimationRoutine ()
		{
			// When finished, items and holders are fully reset; otherwise only the panel is
			// cleared so the same trial can continue.
			if (reallyFinished) {
				baseModule.trialItemFactory.ResetTrialItems ();
				((SentenceItemFactory)baseModule.trialItemFactory).ResetWordHolders ();
			} else {
				yield return ((FreestyleForming)baseModule).sentencePanel.RemoveAll (Color.white);
			}
			yield return null;
		}
	}
}
