using System.Collections.Generic;
using QuateVia.connection;
using QuateVia.Protobuf.User;
using QuateVia.user;
using TMPro;
using UnityEngine.UI;

namespace QuateVia.ui.menus
{
	/// <summary>
	/// The "ShareDialog" menu, which shares the selected players or player groups with the user
	/// of the given e-mail address. The server answers with an authorization code for the
	/// receiver, which the dialog shows, or with an error.
	/// </summary>
	public class SharePlayersDialog : BaseMenu
	{
		public enum ShareDialogType
		{
			SharePlayers,
			SharePlayerGroups
		}

		public TMP_Text title;
		public TMP_InputField emailField;
		public Button shareButton;
		/// <summary>
		/// Shows the authorization code or the error.
		/// </summary>
		public TMP_Text resultText;

		/// <summary>
		/// IDs of the players or groups to share, as DialogPurpose tells.
		/// </summary>
		public List<long> SelectedIDs { get; set; }

		public ShareDialogType DialogPurpose { get; set; }

		internal override void OnShowMenu()
		{
			base.OnShowMenu();
			title.text = Language.Get(DialogPurpose == ShareDialogType.SharePlayers ? "share_titlePlayers" : "share_titleGroups");
			emailField.text = string.Empty;
			resultText.gameObject.SetActive(false);
			shareButton.interactable = true;
		}

		/// <summary>
		/// Sends the share in the signed-in user's name. Each group is shared with the rights the
		/// user has to it.
		/// </summary>
		public void Share()
		{
			string email = emailField.text.Trim();
			if (email.Length == 0 || SelectedIDs == null || SelectedIDs.Count == 0)
			{
				return;
			}

			shareButton.interactable = false;
			User user = UserHandler.Instance.CurrentUser;
			List<long> ids = SelectedIDs;

			if (DialogPurpose == ShareDialogType.SharePlayers)
			{
				GameServer.Instance.QueueNetworkCall(() => GameServer.Instance.SharePlayers(user, user.UserName, ids, email, ShareDone));
			}
			else
			{
				List<GroupRightsType> rights = ids.ConvertAll(delegate(long id)
				{
					ProtoPlayerGroupRights groupRights = user.playerGroupRights.Find(r => r.groupID == id);
					return (GroupRightsType)(groupRights != null ? groupRights.rightsType : 0);
				});
				GameServer.Instance.QueueNetworkCall(() => GameServer.Instance.SharePlayerGroup(user, user.UserName, ids, rights, email, ShareDone));
			}
		}

		private void ShareDone(ZalnenorStatusCode result, string authCode)
		{
			shareButton.interactable = true;

			switch (result)
			{
				case ZalnenorStatusCode.OK:
					resultText.text = string.Format(Language.Get("share_authCode"), authCode);
					break;
				case ZalnenorStatusCode.InvalidEmail:
					resultText.text = Language.Get("share_invalidEmail");
					break;
				case ZalnenorStatusCode.InsufficientRights:
					resultText.text = Language.Get("share_noRights");
					break;
				default:
					resultText.text = string.Format(Language.Get("share_failed"), result);
					break;
			}
			resultText.gameObject.SetActive(true);
		}
	}
}
