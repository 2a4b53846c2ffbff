using System;

namespace QuateVia.ui.menus
{
	/// <summary>
	/// The "NewPlayerGroupDialog" menu, which creates a player group.
	/// </summary>
	public class CreatePlayerGroup : BaseMenu
	{
		/// <summary>
		/// Called after a group was created.
		/// </summary>
		public Action OnGroupCreated;
	}
}
