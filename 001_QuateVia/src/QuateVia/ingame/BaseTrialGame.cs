using System;
using System.Collections;
using System.Collections.Generic;
using QuateVia.adaptation;
using QuateVia.levels;
using UnityEngine;

namespace QuateVia.ingame
{
	/// <summary>
	/// Base of the trial-game modules: plays the level's trials one after another, each built by
	/// GenerateTrial from the active trial's items, and gives feedback on the answers.
	/// </summary>
	public abstract class BaseTrialGame : GameModule
	{
		[Header("BaseTrialGame")]
		public GameObject forwardButton;

		public BaseTrialBehaviour trialBehaviour;

		public BaseItemBehaviour itemBehaviour;

		public TrialItemFactory trialItemFactory;

		public TrialSoundEngine trialSoundEngine;

		protected internal Trial activeTrial;

		/// <summary>
		/// Read when the trial ends; Wrong makes the same trial run again.
		/// </summary>
		protected internal TrialResult trialResult;

		protected internal BaseAdaptation adaptation;

		protected virtual void Awake()
		{
			throw new NotImplementedException();
		}

		protected virtual void Start()
		{
			throw new NotImplementedException();
		}

		protected virtual void Update()
		{
			throw new NotImplementedException();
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

		protected internal virtual void EndLevel(float waitTime = 0.5f)
		{
			throw new NotImplementedException();
		}

		internal virtual IEnumerator HideTrialItemsAfterDelay(bool showCorrect = true, float delay = 0.66f)
		{
			throw new NotImplementedException();
		}

		protected virtual void StartReward()
		{
			throw new NotImplementedException();
		}

		public virtual void ProcessModuleCheat()
		{
			throw new NotImplementedException();
		}

		protected virtual void RecordItemMistake()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Plays the level instructions, then starts the first trial.
		/// </summary>
		protected void PlayLevelInstructionsAndStartTrial()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Plays the trial's instruction sound after the delay; onEnd is called when it ends.
		/// </summary>
		protected void PlayTrialInstruction(float delay = 0f, SoundListener onEnd = null)
		{
			throw new NotImplementedException();
		}

		protected void SkipLevel()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Puts the feedback settings for test runs on a test level.
		/// </summary>
		protected void ApplyFeedbackTestSettings(GameLevel level)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Returns the level's value of a module parameter, or the default when the level sets none.
		/// </summary>
		protected T GetModuleParam<T>(Enum key, T defaultValue)
		{
			throw new NotImplementedException();
		}

		protected void UpdateTrialResult(bool correct)
		{
			throw new NotImplementedException();
		}

		protected void CorrectClicked(GameObject gameItem, int score, bool playSound, Vector3 effectPosition)
		{
			throw new NotImplementedException();
		}

		protected void WrongClicked(GameObject gameItem, bool playSound, Vector3 effectPosition)
		{
			throw new NotImplementedException();
		}
	}
}
