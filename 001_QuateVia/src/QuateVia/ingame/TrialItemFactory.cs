using System;
using System.Collections.Generic;
using QuateVia.adaptation;
using UnityEngine;

namespace QuateVia.ingame
{
	/// <summary>
	/// Creates the trial objects of the active trial and keeps them until the trial is reset.
	/// </summary>
	public class TrialItemFactory : MonoBehaviour
	{
		public List<BaseTrialObject> activeTrialObjects = new List<BaseTrialObject>();

		/// <summary>
		/// Creates the object of an item, with its text, sound and item set, and adds it to
		/// activeTrialObjects.
		/// </summary>
		public BaseTrialObject CreateItem(TrialItem item)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Removes every active trial object and clears the list.
		/// </summary>
		public void ResetTrialItems()
		{
			throw new NotImplementedException();
		}
	}
}
