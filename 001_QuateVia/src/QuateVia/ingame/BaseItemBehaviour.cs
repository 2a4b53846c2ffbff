using System;
using UnityEngine;

namespace QuateVia.ingame
{
	/// <summary>
	/// Handles clicks on trial objects: a click on the target item is correct, any other is wrong.
	/// </summary>
	public class BaseItemBehaviour : MonoBehaviour
	{
		public void ItemClicked(BaseEvent ev)
		{
			throw new NotImplementedException();
		}

		protected internal virtual void CorrectItemClicked(GameObject gameItem)
		{
			throw new NotImplementedException();
		}

		protected internal virtual void WrongItemClicked(GameObject gameItem)
		{
			throw new NotImplementedException();
		}
	}
}
