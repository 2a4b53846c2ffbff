using UnityEngine;

namespace QuateVia.ui.menus
{
	/// <summary>
	/// Base of the menus that MenuManager shows. MenuManager calls the hooks: OnShowMenu each time
	/// the menu is shown (after the caller's setup), OnHideMenu each time it is hidden (also when
	/// another menu covers it), CallListeners when it is closed, OnLeavingMenus when the menus are
	/// left, HandleESCPress on an Escape that no handler consumed.
	/// </summary>
	public class BaseMenu : MonoBehaviour
	{
		internal virtual void OnShowMenu()
		{
		}

		internal virtual void OnHideMenu()
		{
		}

		internal virtual void OnLeavingMenus()
		{
		}

		/// <summary>
		/// Returns true if the menu consumed the Escape press; otherwise MenuManager goes back to
		/// the previous menu.
		/// </summary>
		internal virtual bool HandleESCPress()
		{
			return false;
		}

		/// <summary>
		/// Reports the menu's result to its listeners; called whenever the menu closes.
		/// </summary>
		internal virtual void CallListeners()
		{
		}

		public void BackToPreviousMenu()
		{
			MenuManager.Instance.BackToPreviousMenu();
		}

		/// <summary>
		/// Closes this menu; its listeners are called after it is hidden.
		/// </summary>
		public void CloseMenu()
		{
			MenuManager.Instance.CloseMenu(this);
		}
	}
}
