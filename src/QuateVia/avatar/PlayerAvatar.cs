using UnityEngine;

namespace QuateVia.avatar
{
	/// <summary>
	/// The player's avatar; its model is instantiated as a separate object.
	/// </summary>
	public class PlayerAvatar : MonoBehaviour
	{
		[SerializeField]
		private GameObject modelPrefab;

		/// <summary>
		/// The instantiated model, which receives the animation events.
		/// </summary>
		public GameObject ModelInstance { get; protected set; }

		/// <summary>
		/// Makes the model as a child of the avatar.
		/// </summary>
		protected virtual void Awake()
		{
			ModelInstance = Instantiate(modelPrefab);
			ModelInstance.transform.SetParent(transform, false);
		}
	}
}
