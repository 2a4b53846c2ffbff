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
			baseModule = GameModule.FindModule<BaseTrialGame>();
		}

		/// <summary>
		/// Returns the object that is the correct next answer (or, with target unset, a wrong one),
		/// or null; with testClickability only an object that can be clicked.
		/// </summary>
		public virtual BaseTrialObject GetTargetAnswerObject(bool target, bool testClickability)
		{
			foreach (BaseTrialObject trialObject in baseModule.trialItemFactory.activeTrialObjects)
			{
				UITrialObject uiObject = trialObject as UITrialObject;
				bool clickable = uiObject == null || uiObject.selectable.IsInteractable();
				if (trialObject.Item.target == target && (clickable || !testClickability))
				{
					return trialObject;
				}
			}
			return null;
		}

		/// <summary>
		/// Called when the module has generated a trial: its items can be clicked.
		/// </summary>
		internal void TrialActive()
		{
			SetTrialItemsClickable(true);
			trialEvents.OnTrialActive();
		}

		/// <summary>
		/// Ends the trial by the module's trial result, plays the end animation, then runs the same
		/// trial again or the next one.
		/// </summary>
		public void EndTrial()
		{
			SetTrialItemsClickable(false);
			StartCoroutine(EndTrialRoutine());
		}

		private IEnumerator EndTrialRoutine()
		{
			trialAnimPlaying = true;
			yield return PlayTrialEndAnimationRoutine();
			trialAnimPlaying = false;
			baseModule.StartNextTrial();
		}

		public void SetTrialItemsClickable(bool clickable)
		{
			foreach (BaseTrialObject trialObject in baseModule.trialItemFactory.activeTrialObjects)
			{
				UITrialObject uiObject = trialObject as UITrialObject;
				if (uiObject != null)
				{
					uiObject.selectable.interactable = clickable;
				}
			}
		}

		/// <summary>
		/// Shows the correct items after a right answer, then removes the trial's objects.
		/// </summary>
		protected virtual IEnumerator PlayTrialEndAnimationRoutine()
		{
			yield return baseModule.HideTrialItemsAfterDelay(baseModule.trialResult != TrialResult.Wrong);
		}
	}
}
