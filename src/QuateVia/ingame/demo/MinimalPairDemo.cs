/*
 * Presents a minimal pair as two texts and their sounds, with no answer to pick. GenerateTrial
 * creates the items with invisible text and starts TrialRoutine. TrialRoutine plays the first item
 * alone, then the second, then two more rounds alternating them while the silent one is dimmed.
 * When it ends, both texts are dimmed and the forward button appears; ForwardClick hides the
 * button and ends the trial.
 */
using System.Collections;
using System.Collections.Generic;
using QuateVia.adaptation;
using UnityEngine;
using UnityEngine.UI;

namespace QuateVia.ingame.demo
{
	public class MinimalPairDemo : BaseTrialGame
	{
		[SerializeField]
		[Header("MinimalPairDemo")]
		private Color normalColor = Color.white;

		[SerializeField]
		private Color disabledColor = new Color(1, 1, 1, 0.5f);

		[SerializeField]
		private Color hiddenColor = new Color(1, 1, 1, 0);

		private List<BaseTrialObject> trialObjects = new List<BaseTrialObject>(2);

		protected override void Start()
		{
			base.Start();

			PlayLevelInstructionsAndStartTrial();
		}

		public override QuateVia.levels.GameLevel GetLevelForTesting()
		{
			QuateVia.levels.GameLevel gameLevel = new QuateVia.levels.GameLevel("MinimalPairDemo");
			gameLevel.AddContentRawData("ba{k}e ba{kk}e}");
			gameLevel.AddContentRawData("u{l} u{ll}");
			gameLevel.AddContentRawData("fi{n} fi{nn}");
			ApplyFeedbackTestSettings(gameLevel);
			return gameLevel;
		}

		protected internal override List<TrialItem> GenerateTrial()
		{
			// Copies the trial's list, so the returned list is separate from activeTrial.Items.
			List<TrialItem> trialItems = new List<TrialItem>(activeTrial.Items);
			trialObjects.Clear();

			// Create trialObject instances.
			foreach (TrialItem item in trialItems)
			{
				BaseTrialObject trialObject = trialItemFactory.CreateItem(item);
				trialObjects.Add(trialObject);
				// Alpha 0 hides each text until TrialRoutine reveals it.
				trialObject.text.color = hiddenColor;
			}

			StartCoroutine(TrialRoutine());

			return trialItems;
		}

		private IEnumerator TrialRoutine()
		{
			// Wait a bit before showing the new trial.
			WaitForSeconds smallWait = new WaitForSeconds(0.1f);
			WaitForSeconds longWait = new WaitForSeconds(1f);

			yield return smallWait;

			// Only the first two objects are used, so at least two items are needed; any others
			// keep hidden text.
			BaseTrialObject obj1 = trialObjects[0];
			BaseTrialObject obj2 = trialObjects[1];

			obj1.text.color = normalColor;
			obj2.text.color = hiddenColor;
			trialSoundEngine.LoadAndPlay(obj1.Item.FirstItemSound.GetRandomSound());

			// Checks every 0.1 seconds until the sound finishes.
			while (trialSoundEngine.IsPlaying())
			{
				yield return smallWait;
			}

			yield return longWait;

			obj1.text.color = hiddenColor;
			obj2.text.color = normalColor;

			trialSoundEngine.LoadAndPlay(obj2.Item.FirstItemSound.GetRandomSound());
			while (trialSoundEngine.IsPlaying())
			{
				yield return smallWait;
			}

			yield return longWait;

			// Two rounds, each playing the first item and then the second at normal color while
			// the other sits at half alpha.
			for (int i = 0; i < 2; i++)
			{
				obj1.text.color = normalColor;
				obj2.text.color = disabledColor;

				trialSoundEngine.LoadAndPlay(obj1.Item.FirstItemSound.GetRandomSound());
				while (trialSoundEngine.IsPlaying())
				{
					yield return smallWait;
				}

				yield return smallWait;

				obj1.text.color = disabledColor;

				yield return longWait;

				obj1.text.color = disabledColor;
				obj2.text.color = normalColor;

				trialSoundEngine.LoadAndPlay(obj2.Item.FirstItemSound.GetRandomSound());
				while (trialSoundEngine.IsPlaying())
				{
					yield return smallWait;
				}

				yield return smallWait;

				obj2.text.color = disabledColor;

				yield return longWait;
			}

			obj1.text.color = disabledColor;
			obj2.text.color = disabledColor;

			forwardButton.SetActive(true);
		}

		public void ForwardClick()
		{
			forwardButton.SetActive(false);
			trialBehaviour.EndTrial();
		}
	}
}
