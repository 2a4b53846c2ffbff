using System.Collections.Generic;

namespace QuateVia.ui.menus
{
	/// <summary>
	/// The "ShareDialog" menu, which shares the selected players or player groups.
	/// </summary>
	public class SharePlayersDialog : BaseMenu
	{
		public enum ShareDialogType
		{
			SharePlayers,
			SharePlayerGroups
		}

		/// <summary>
		/// IDs of the players or groups to share, as DialogPurpose tells.
		/// </summary>
		public List<long> SelectedIDs { get; set; }

		public ShareDialogType DialogPurpose { get; set; }
	}
}
