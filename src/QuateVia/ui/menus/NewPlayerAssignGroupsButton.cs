using System.Collections.Generic;
using UnityEngine;

namespace QuateVia.ui.menus
{
	/// <summary>
	/// The button of the new player screen that opens the group assignment dialog for the new
	/// player.
	/// </summary>
	public class NewPlayerAssignGroupsButton : MonoBehaviour
	{
		/// <summary>
		/// When set, the dialog starts with the user's current group selected.
		/// </summary>
		public static bool ShouldSelectCurrentGroup;

		/// <summary>
		/// The groups chosen for the new player; the dialog fills it.
		/// </summary>
		public List<long> SelectedGroups = new List<long>();

		public void OnClick()
		{
			MenuManager.Instance.SwitchMenu("PlayerGroupAssignDialog", delegate(GameObject menu)
			{
				var dialog = menu.GetComponent<PlayerGroupAssignDialog>();
				dialog.DialogPurpose = PlayerGroupAssignDialog.GroupDialogType.NewPlayerGroupAssignment;
				dialog.SelectedGroups = SelectedGroups;
				dialog.ShouldSelectCurrentGroup = ShouldSelectCurrentGroup;
				dialog.Manager = null;
			});
		}
	}
}
