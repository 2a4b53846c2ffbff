/*
 * Runs a demo trial in which part items appear one by one and then merge into a model item.
 * GenerateTrial creates the items, lays the parts out in a hidden row and starts AppearRoutine,
 * after the instruction sound if there is one. AppearRoutine reveals each part with its sound,
 * moves the parts halfway to the model, then spins and shrinks them into it while the model grows,
 * and finally shows the buttons. ReplayTrial and NextTrial record a result and end the trial, and
 * EndLevel stops AppearRoutine through the stored handle.
 */
using System.Collections;
using System.Collections.Generic;
using QuateVia.adaptation;
using QuateVia.game;
using QuateVia.ingame;
using Prime31.GoKitLite;
using TMPro;
using UnityEngine;

namespace QuateVia.ingame.demo
{
	public class JoinDemo : BaseTrialGame
	{
		/// <summary>
		/// The trial's MODEL item; if several are present, the last one created is kept.
		/// </summary>
		private BaseTrialObject model;

		private List<BaseTrialObject> joinItems;

		[Header("JoinDemo")]
		public GameObject appearEffect;

		public GameObject buttons;

		/// <summary>
		/// Handle to the running AppearRoutine, set in GenerateTrial or in its instruction
		/// callback, so EndLevel can stop it.
		/// </summary>
		private Coroutine appearRoutine;

		protected override void Start()
		{
			base.Start();

			joinItems = new List<BaseTrialObject>();

			PlayLevelInstructionsAndStartTrial();
		}

		protected internal override void EndLevel(float waitTime = 0.5f)
		{
			if (appearRoutine != null)
			{
				ErrorLog.LogInfo("stopping demo!");
				StopCoroutine(appearRoutine);
			}

			base.EndLevel(waitTime);
		}

		public override QuateVia.levels.GameLevel GetLevelForTesting()
		{
			QuateVia.levels.GameLevel gameLevel = new QuateVia.levels.GameLevel("JoinDemo");
			gameLevel.settings.trialSettings.soundFolder = game.GameSettings.defaultSoundFolder;
			gameLevel.AddContentRawData("it ip ap");
			return gameLevel;
		}

		protected internal override List<TrialItem> GenerateTrial()
		{
			List<TrialItem> trialItems = activeTrial.Items;
			joinItems.Clear();

			for (int i = 0; i < trialItems.Count; i++)
			{
				TrialItem item = trialItems[i];
				BaseTrialObject trialObject = trialItemFactory.CreateItem(item);
				if (item.itemType == ItemType.MODEL)
				{
					model = trialObject;
				}
				else
				{
					joinItems.Add(trialObject);
				}
			}

			int count = joinItems.Count;

			float lineWidth = 1.5f;
			// Spreads the parts evenly across 1.5 units centered on zero: with three parts diff is
			// 0.75, giving x values of -0.75, 0 and 0.75.
			float diff = lineWidth / (count - 1);
			float currNudge = -lineWidth * 0.5f;

			for (int i = 0; i < count; i++)
			{
				GameObject joinItemObject = joinItems[i].gameObject;
				joinItemObject.SetLogicalPosition(currNudge, -0.66f);
				currNudge += diff;
				// Part sprites draw at -1 and their text at 1, below the model's 3 and 4 set
				// further down.
				joinItemObject.GetComponent<SpriteRenderer>().sortingOrder = -1;
				joinItemObject.GetComponentInChildren<TextMeshPro>().sortingOrder = 1;
			}

			ItemTextResizer.NormalizeTextSize(joinItems);

			for (int i = 0; i < count; i++)
			{
				joinItems[i].gameObject.SetActive(false);
			}

			model.GetComponent<SpriteRenderer>().sortingOrder = 3;
			model.transform.position = new Vector3(0, 0, -0.2f);
			model.GetComponentInChildren<TextMeshPro>().enableAutoSizing = true;
			model.GetComponentInChildren<TextMeshPro>().sortingOrder = 4;

			model.ItemState = BaseTrialObject.TrialItemState.DEACTIVATED;

			if (activeTrial.HasInstructions())
			{
				// With instructions, AppearRoutine starts only once the instruction sound reports
				// back through the listener.
				PlayTrialInstruction(0.2f, new SoundListener(sound => { appearRoutine = StartCoroutine(AppearRoutine()); }));
			}
			else
			{
				appearRoutine = StartCoroutine(AppearRoutine());
			}

			return trialItems;
		}

		private IEnumerator AppearRoutine()
		{
			int count = joinItems.Count;
			float moveTime = 0.6f;

			WaitForSeconds tinyWait = new WaitForSeconds(0.2f);
			WaitForSeconds smallWait = new WaitForSeconds(0.5f);
			WaitForSeconds moveWait = new WaitForSeconds(moveTime);

			yield return smallWait;

			//Pop out individual items
			for (int i = 0; i < count; i++)
			{
				BaseTrialObject trialObject = joinItems[i];
				trialObject.gameObject.SetActive(true);
				trialObject.ItemState = BaseTrialObject.TrialItemState.ACTIVE;
				// Each part's sound plays in full, checked every frame, before the half-second
				// pause and the next part.
				trialSoundEngine.QueueSound(trialObject.SoundClip, null, null, 0f);
				while (trialSoundEngine.IsPlaying())
				{
					yield return null;
				}

				yield return smallWait;

				trialObject.ItemState = BaseTrialObject.TrialItemState.DISABLED;
			}

			//begin moving parts towards center
			yield return smallWait;
			for (int i = 0; i < count; i++)
			{
				BaseTrialObject trialObject = joinItems[i];
				// Tweens each part to the midpoint between it and the model: in x and y, a part at
				// (-0.75, -0.66) with the model at (0, 0) goes to (-0.375, -0.33). The loop waits
				// on the sound, not on the tween.
				GoKitLite.instance.positionTo(trialObject.transform, moveTime, Vector3.Lerp(trialObject.transform.position, model.transform.position, 0.5f));
				trialSoundEngine.QueueSound(trialObject.SoundClip, null, null, 0f);
				trialObject.ItemState = BaseTrialObject.TrialItemState.ACTIVE;
				while (trialSoundEngine.IsPlaying())
				{
					yield return null;
				}

				trialObject.ItemState = BaseTrialObject.TrialItemState.DISABLED;
			}

			//Move individual parts all the way to the center of model and shrink them away.
			yield return tinyWait;
			// All parts start their linear move, 720-degree spin and shrink to 0.1 together, with
			// no wait between them.
			for (int i = 0; i < count; i++)
			{
				BaseTrialObject trialObject = joinItems[i];
				GoKitLite.instance
					.positionTo(trialObject.transform, moveTime, model.transform.position)
					.setEaseFunction(GoKitLiteEasing.Linear.EaseNone);
				GoKitLite.instance
					.rotationTo(trialObject.transform, moveTime, new Vector3(0, 0, 720))
					.setEaseFunction(GoKitLiteEasing.Linear.EaseNone);
				GoKitLite.instance
					.scaleTo(trialObject.transform, moveTime, new Vector3(0.1f, 0.1f, 0.1f))
					.setEaseFunction(GoKitLiteEasing.Linear.EaseNone);
			}

			GameObject effect = Instantiate(appearEffect);
			// The effect object is removed 1.55 seconds after it is created.
			Destroy(effect, 1.55f);

			//Pop in model
			model.gameObject.SetActive(true);

			// The model starts at a tenth of its size and grows to full size over the same 0.6
			// seconds the parts take to shrink.
			model.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
			GoKitLite.instance
				.scaleTo(model.transform, moveTime, new Vector3(1f, 1f, 1f))
				.setEaseFunction(GoKitLiteEasing.Linear.EaseNone);

			trialSoundEngine.QueueSound(model.SoundClip, null, null, 0f);
			yield return moveWait;

			for (int i = 0; i < count; i++)
			{
				joinItems[i].ItemState = BaseTrialObject.TrialItemState.DEACTIVATED;
			}

			SoundListener finishedListener = new SoundListener((sound) => {
				model.ItemState = BaseTrialObject.TrialItemState.DISABLED;
				buttons.SetActive(true);
			});

			// The model sound is queued a second time; when it finishes, the listener disables the
			// model and shows the buttons.
			trialSoundEngine.QueueSound(model.SoundClip, finishedListener, null, 0.75f);

			yield return null;
		}

		protected override void StartReward()
		{
			// No rewards in this level.
			// disable state logic
			enabled = false;
			GameHandler.Instance.LevelFinished(SceneName.GameMapScene);
		}

		public void ReplayTrial()
		{
			// Recording Wrong here versus CorrectOnFirst in NextTrial is the only difference
			// between the two handlers.
			trialResult = TrialResult.Wrong;
			buttons.SetActive(false);
			trialBehaviour.EndTrial();
		}

		public void NextTrial()
		{
			trialResult = TrialResult.CorrectOnFirst;
			buttons.SetActive(false);
			trialBehaviour.EndTrial();
		}

		public override void ProcessModuleCheat()
		{
			SkipLevel();
		}
	}
}
