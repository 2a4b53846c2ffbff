using System;
using System.Collections;
using System.Collections.Generic;
using QuateVia.adaptation;
using QuateVia.game;
using QuateVia.levels;
using QuateVia.player;
using QuateVia.Protobuf.Logging;
using TMPro;
using UnityEngine;

namespace QuateVia.ingame
{
	/// <summary>
	/// Base of the trial-game modules: plays the level's trials one after another, each built by
	/// GenerateTrial from the active trial's items, and gives feedback on the answers. A wrong
	/// result plays the same trial again. At the level's end the answers are saved as the current
	/// player's minilog and the game moves on.
	/// </summary>
	public abstract class BaseTrialGame : GameModule
	{
		[Header("BaseTrialGame")]
		public GameObject forwardButton;

		public BaseTrialBehaviour trialBehaviour;

		public BaseItemBehaviour itemBehaviour;

		public TrialItemFactory trialItemFactory;

		public TrialSoundEngine trialSoundEngine;

		/// <summary>
		/// Shows the level's instructions text.
		/// </summary>
		public TMP_Text instructionsText;

		[SerializeField]
		private string correctSound = "sound/correct";

		[SerializeField]
		private string wrongSound = "sound/wrong";

		protected internal Trial activeTrial;

		/// <summary>
		/// Read when the trial ends; Wrong makes the same trial run again.
		/// </summary>
		protected internal TrialResult trialResult;

		protected internal BaseAdaptation adaptation;

		private GameLevel level;
		private readonly ProtoMiniLog miniLog = new ProtoMiniLog();
		private float levelStartTime;
		private float trialActiveTime;
		private bool levelStarted;
		private bool levelEnding;

		/// <summary>
		/// Takes the level handed over by GameHandler or, when the scene was started on its own, the
		/// module's test level, and reads its trials.
		/// </summary>
		protected virtual void Awake()
		{
			level = GameHandler.Instance != null ? GameHandler.Instance.currentLevel : null;
			if (level == null)
			{
				level = GetLevelForTesting();
			}
			adaptation = CreateAdaptation();
			adaptation.ReadLevel(level);
		}

		/// <summary>
		/// The adaptation that reads the level and chooses its trials; a module with its own
		/// adaptation returns that.
		/// </summary>
		protected virtual BaseAdaptation CreateAdaptation()
		{
			return new BaseAdaptation();
		}

		/// <summary>
		/// Starts the level; a module that starts it itself calls PlayLevelInstructionsAndStartTrial
		/// after this, which then changes nothing.
		/// </summary>
		protected virtual void Start()
		{
			levelStartTime = Time.time;
			PlayLevelInstructionsAndStartTrial();
		}

		/// <summary>
		/// The base module has nothing to do each frame.
		/// </summary>
		protected virtual void Update()
		{
		}

		/// <summary>
		/// Builds a stand-alone level for running the module on its own; null when the module has
		/// none.
		/// </summary>
		public virtual GameLevel GetLevelForTesting()
		{
			return null;
		}

		/// <summary>
		/// Creates the trial objects of activeTrial and returns the items used.
		/// </summary>
		protected internal abstract List<TrialItem> GenerateTrial();

		/// <summary>
		/// Ends the level after waitTime: saves its results, then starts the reward. Only the first
		/// call counts.
		/// </summary>
		protected internal virtual void EndLevel(float waitTime = 0.5f)
		{
			if (levelEnding)
			{
				return;
			}
			levelEnding = true;
			StartCoroutine(EndLevelRoutine(waitTime));
		}

		private IEnumerator EndLevelRoutine(float waitTime)
		{
			yield return new WaitForSeconds(waitTime);
			SaveLevelResults();
			StartReward();
		}

		/// <summary>
		/// Writes the level's minilog for the current player and checks the edition's dimension
		/// triggers; a module scene started on its own has no player, and then nothing is recorded.
		/// </summary>
		private void SaveLevelResults()
		{
			Player player = PlayerHandler.CurrentPlayer;
			if (player == null)
			{
				return;
			}
			if (GameSettings.logging.miniLogs)
			{
				miniLog.levelID = level.levelID;
				miniLog.timestamp = DateTime.UtcNow.Ticks;
				miniLog.levelTime = (long)((Time.time - levelStartTime) * 1000f);
				player.MiniLogs.SaveMiniLog(miniLog);
			}
			if (GameSettings.dimensionSettings != null)
			{
				GameSettings.dimensionSettings.CheckDimensionTriggers(player);
			}
		}

		/// <summary>
		/// Marks the correct items, waits, then removes the trial's objects.
		/// </summary>
		internal virtual IEnumerator HideTrialItemsAfterDelay(bool showCorrect = true, float delay = 0.66f)
		{
			if (showCorrect)
			{
				foreach (BaseTrialObject trialObject in trialItemFactory.activeTrialObjects)
				{
					if (trialObject.Item.target)
					{
						trialObject.ItemState = BaseTrialObject.TrialItemState.ACTIVE;
					}
				}
			}
			yield return new WaitForSeconds(delay);
			trialItemFactory.ResetTrialItems();
		}

		/// <summary>
		/// No reward screen is among the game's scenes: the level hands on to the map.
		/// </summary>
		protected virtual void StartReward()
		{
			GameHandler.Instance.LevelFinished(SceneName.GameMapScene);
		}

		/// <summary>
		/// The module's cheat: skips the level.
		/// </summary>
		public virtual void ProcessModuleCheat()
		{
			SkipLevel();
		}

		/// <summary>
		/// Records a wrong answer in the level's minilog.
		/// </summary>
		protected virtual void RecordItemMistake()
		{
			RecordAnswer(false);
		}

		/// <summary>
		/// The object of the latest answer, whose item's text is recorded as the answer.
		/// </summary>
		private GameObject answeredObject;

		private void RecordAnswer(bool correct)
		{
			TrialItem target = activeTrial.Items.Find(item => item.target);
			ProtoMiniLogTrial logTrial = new ProtoMiniLogTrial();
			logTrial.target = target != null ? target.PlainText : activeTrial.trialName;
			logTrial.answerWasCorrect = correct;
			BaseTrialObject answered = answeredObject != null ? answeredObject.GetComponent<BaseTrialObject>() : null;
			logTrial.answer = answered != null && answered.Item != null ? answered.Item.PlainText : null;
			logTrial.trialSelectableTime = Time.time - trialActiveTime;
			miniLog.trials.Add(logTrial);
		}

		/// <summary>
		/// Shows the level instructions, then starts the first trial. Only the first call counts.
		/// </summary>
		protected void PlayLevelInstructionsAndStartTrial()
		{
			if (levelStarted)
			{
				return;
			}
			levelStarted = true;
			StartCoroutine(LevelInstructionsRoutine());
		}

		private IEnumerator LevelInstructionsRoutine()
		{
			instructionsText.text = level.settings.instructionSettings.instructionsText;
			// The first trial waits a frame, so that the module's own Start has run to its end.
			yield return null;
			StartNextTrial();
		}

		/// <summary>
		/// Starts the trial the adaptation chooses after the last result, or ends the level when
		/// there is none.
		/// </summary>
		internal void StartNextTrial()
		{
			activeTrial = adaptation.GetNextTrial(trialResult == TrialResult.Wrong);
			if (activeTrial == null)
			{
				EndLevel();
				return;
			}
			trialResult = TrialResult.CorrectOnFirst;
			GenerateTrial();
			trialActiveTime = Time.time;
			trialBehaviour.TrialActive();
		}

		/// <summary>
		/// Plays the trial's instruction sound after the delay; onEnd is called when it ends, or at
		/// once when the trial has no instructions.
		/// </summary>
		protected void PlayTrialInstruction(float delay = 0f, SoundListener onEnd = null)
		{
			if (activeTrial.HasInstructions())
			{
				trialSoundEngine.QueueSound(activeTrial.instructionSound, onEnd, null, delay);
			}
			else if (onEnd != null)
			{
				onEnd(null);
			}
		}

		protected void SkipLevel()
		{
			EndLevel();
		}

		/// <summary>
		/// Puts the feedback settings for test runs on a test level. The level settings hold no
		/// feedback settings, so they go to the trial behaviour that plays the level: the trial
		/// instruction is repeated after a wrong answer.
		/// </summary>
		protected void ApplyFeedbackTestSettings(GameLevel level)
		{
			trialBehaviour.feedback.repeatSoundAfterWrong = true;
		}

		/// <summary>
		/// Returns the level's value of a module parameter, or the default when the level sets none.
		/// The values are kept with the level's parameters, keyed by the module's enum.
		/// </summary>
		protected T GetModuleParam<T>(Enum key, T defaultValue)
		{
			return adaptation.levelSettings.adaptationSettings.GetAdaptationParam(key, defaultValue);
		}

		/// <summary>
		/// A wrong answer makes the trial's result Wrong; a correct one after it makes it
		/// CorrectOnRetry.
		/// </summary>
		protected internal void UpdateTrialResult(bool correct)
		{
			if (!correct)
			{
				trialResult = TrialResult.Wrong;
			}
			else if (trialResult == TrialResult.Wrong)
			{
				trialResult = TrialResult.CorrectOnRetry;
			}
		}

		/// <summary>
		/// Feedback on a correct answer: records it and plays the correct sound if playSound is set.
		/// The score and effect position have no score meter or effect to go to in this game.
		/// </summary>
		protected internal void CorrectClicked(GameObject gameItem, int score, bool playSound, Vector3 effectPosition)
		{
			answeredObject = gameItem;
			RecordAnswer(true);
			if (playSound)
			{
				trialSoundEngine.QueueSound(correctSound, null, null, 0f);
			}
		}

		/// <summary>
		/// Feedback on a wrong answer: makes the result Wrong, records the mistake and plays the
		/// wrong sound if playSound is set.
		/// </summary>
		protected internal void WrongClicked(GameObject gameItem, bool playSound, Vector3 effectPosition)
		{
			UpdateTrialResult(false);
			answeredObject = gameItem;
			RecordItemMistake();
			if (playSound)
			{
				trialSoundEngine.QueueSound(wrongSound, null, null, 0f);
			}
		}
	}
}
