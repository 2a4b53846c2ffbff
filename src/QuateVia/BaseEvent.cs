using UnityEngine;

namespace QuateVia
{
	/// <summary>
	/// An input event on a game object.
	/// </summary>
	public class BaseEvent
	{
		public GameObject sender;
	}
}
