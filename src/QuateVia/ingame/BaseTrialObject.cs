using QuateVia.adaptation;
using TMPro;
using UnityEngine;

namespace QuateVia.ingame
{
	/// <summary>
	/// The scene object of one trial item, created by the trial item factory.
	/// </summary>
	public class BaseTrialObject : MonoBehaviour
	{
		public enum TrialItemState
		{
			/// <summary>
			/// Hidden or inert.
			/// </summary>
			DEACTIVATED,

			/// <summary>
			/// Highlighted, e.g. while its sound plays.
			/// </summary>
			ACTIVE,

			/// <summary>
			/// Shown but idle or not clickable.
			/// </summary>
			DISABLED,
		}

		public TMP_Text text;

		/// <summary>
		/// The item this object was created from.
		/// </summary>
		public TrialItem Item { get; set; }

		/// <summary>
		/// Resource path of the item's sound.
		/// </summary>
		public string SoundClip { get; set; }

		public TrialItemState ItemState { get; set; }
	}
}
