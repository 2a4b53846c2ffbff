using System.Collections.Generic;
using QuateVia.adaptation;
using UnityEngine;

namespace QuateVia.ingame
{
	/// <summary>
	/// Creates the trial objects of the active trial, as children of its own object, and keeps them
	/// until the trial is reset.
	/// </summary>
	public class TrialItemFactory : MonoBehaviour
	{
		/// <summary>
		/// The object made for each item.
		/// </summary>
		public BaseTrialObject itemPrefab;

		public List<BaseTrialObject> activeTrialObjects = new List<BaseTrialObject>();

		/// <summary>
		/// Creates the object of an item, with its text, sound and item set, and adds it to
		/// activeTrialObjects.
		/// </summary>
		public BaseTrialObject CreateItem(TrialItem item)
		{
			BaseTrialObject trialObject = Instantiate(itemPrefab);
			trialObject.transform.SetParent(transform, false);
			trialObject.Item = item;
			trialObject.text.text = item.RichText;
			trialObject.SoundClip = item.FirstItemSound.GetRandomSound();
			activeTrialObjects.Add(trialObject);
			return trialObject;
		}

		/// <summary>
		/// Removes every active trial object and clears the list.
		/// </summary>
		public void ResetTrialItems()
		{
			foreach (BaseTrialObject trialObject in activeTrialObjects)
			{
				Destroy(trialObject.gameObject);
			}
			activeTrialObjects.Clear();
		}
	}
}
