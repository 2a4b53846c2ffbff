/*
 * Replaces the trial-end animation: resets all trial items, then yields for one frame.
 */
using System.Collections;
using UnityEngine;

namespace QuateVia.ingame
{
	public class JoinDemoTrialBehaviour : BaseTrialBehaviour
	{
		protected override IEnumerator PlayTrialEndAnimationRoutine()
		{
			baseModule.trialItemFactory.ResetTrialItems();
			yield return null;
		}
	}
}
