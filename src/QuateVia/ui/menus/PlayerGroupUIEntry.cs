using QuateVia.player;
using TMPro;
using UnityEngine;

namespace QuateVia.ui.menus
{
	/// <summary>
	/// One player group in the group assignment list.
	/// </summary>
	public class PlayerGroupUIEntry : MonoBehaviour
	{
		public TMP_Text groupName;
		public TMP_Text infoText;
		public CustomCheckmarkToggle toggle;

		public PlayerGroup Group { get; set; }

		/// <summary>
		/// Set when the user changed the toggle.
		/// </summary>
		public bool SelectionChanged { get; set; }
	}
}
