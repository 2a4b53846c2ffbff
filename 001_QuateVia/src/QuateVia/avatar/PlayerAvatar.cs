using UnityEngine;

namespace QuateVia.avatar
{
	/// <summary>
	/// The player's avatar; its model is instantiated as a separate object.
	/// </summary>
	public class PlayerAvatar : MonoBehaviour
	{
		/// <summary>
		/// The instantiated model, which receives the animation events.
		/// </summary>
		public GameObject ModelInstance { get; protected set; }
	}
}
