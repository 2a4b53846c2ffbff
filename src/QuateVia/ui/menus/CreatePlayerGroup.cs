using System;
using QuateVia.connection;
using TMPro;
using UnityEngine.UI;

namespace QuateVia.ui.menus
{
	/// <summary>
	/// The "NewPlayerGroupDialog" menu, which asks for a name and creates a player group on the
	/// server; the server's group is then stored locally with the user's rights to it.
	/// </summary>
	public class CreatePlayerGroup : BaseMenu
	{
		/// <summary>
		/// Called after a group was created.
		/// </summary>
		public Action OnGroupCreated;

		public TMP_InputField nameField;
		public Button createButton;

		internal override void OnShowMenu()
		{
			base.OnShowMenu();
			nameField.text = string.Empty;
			createButton.interactable = true;
		}

		internal override void OnLeavingMenus()
		{
			base.OnLeavingMenus();
			// The next opening sets its own listener, or none.
			OnGroupCreated = null;
		}

		public void CreateGroup()
		{
			string groupName = nameField.text.Trim();
			if (groupName.Length == 0)
			{
				return;
			}

			createButton.interactable = false;
			GameServer.Instance.QueueNetworkCall(() => GameServer.Instance.AddPlayerGroup(groupName, GroupAdded));
		}

		private void GroupAdded(ZalnenorStatusCode result, string groupName, long groupID)
		{
			createButton.interactable = true;

			if (result != ZalnenorStatusCode.OK)
			{
				MenuManager.Instance.ShowErrorDialog(Language.Get("playerGroups_error"), Language.Get("playerGroups_errorUpdatingGroups"));
				return;
			}

			// Called before the menu closes, since leaving the menus drops the listener.
			if (OnGroupCreated != null)
			{
				OnGroupCreated();
			}
			BackToPreviousMenu();
		}
	}
}
