using UnityEngine;

namespace QuateVia.ingame
{
	/// <summary>
	/// Handles clicks on trial objects: a click on the target item is correct, any other is wrong.
	/// Either answer ends the trial; a wrong one makes it run again.
	/// </summary>
	public class BaseItemBehaviour : MonoBehaviour
	{
		public void ItemClicked(BaseEvent ev)
		{
			if (ev.sender.GetComponent<BaseTrialObject>().Item.target)
			{
				CorrectItemClicked(ev.sender);
			}
			else
			{
				WrongItemClicked(ev.sender);
			}
		}

		protected internal virtual void CorrectItemClicked(GameObject gameItem)
		{
			BaseTrialGame module = GameModule.FindModule<BaseTrialGame>();
			module.UpdateTrialResult(true);
			module.CorrectClicked(gameItem, 1, true, gameItem.transform.position);
			module.trialBehaviour.EndTrial();
		}

		protected internal virtual void WrongItemClicked(GameObject gameItem)
		{
			BaseTrialGame module = GameModule.FindModule<BaseTrialGame>();
			module.WrongClicked(gameItem, true, gameItem.transform.position);
			module.trialBehaviour.EndTrial();
		}
	}
}
