using System;
using System.Collections;
using UnityEngine;

namespace QuateVia.ingame
{
	/// <summary>
	/// The trial state machine of a trial-game scene: starts and ends the trials of its module.
	/// </summary>
	public class BaseTrialBehaviour : MonoBehaviour
	{
		protected BaseTrialGame baseModule;

		public TrialEvents trialEvents = new TrialEvents();

		public FeedbackSettings feedback = new FeedbackSettings();

		/// <summary>
		/// Set while a trial animation runs; input and the forward button wait for it.
		/// </summary>
		public bool trialAnimPlaying;

		protected virtual void Start()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Returns the object that is the correct next answer, or null.
		/// </summary>
		public virtual BaseTrialObject GetTargetAnswerObject(bool target, bool testClickability)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Ends the trial by the module's trial result, plays the end animation, then runs the same
		/// trial again or the next one.
		/// </summary>
		public void EndTrial()
		{
			throw new NotImplementedException();
		}

		public void SetTrialItemsClickable(bool clickable)
		{
			throw new NotImplementedException();
		}

		protected virtual IEnumerator PlayTrialEndAnimationRoutine()
		{
			throw new NotImplementedException();
		}
	}
}
