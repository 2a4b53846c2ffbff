using System;
using System.Collections.Generic;
using UnityEngine;

namespace QuateVia.ui.menus
{
	/// <summary>
	/// Shows the menus by name, one at a time, on a stack: going back shows the previous one, and
	/// leaving the last one leaves the menus. Each menu is made once from its prefab, under this
	/// object, and shown again later.
	/// </summary>
	public class MenuManager : MonoBehaviour
	{
		public static MenuManager Instance { get; private set; }

		/// <summary>
		/// Raised once when the menus are left, with the last menu shown.
		/// </summary>
		public event Action<GameObject> OnLeavingMenusListener;

		private readonly Dictionary<string, BaseMenu> menus = new Dictionary<string, BaseMenu>();

		// The open menus, the shown one last.
		private readonly List<BaseMenu> history = new List<BaseMenu>();

		// The menus shown since the menus were entered; told when the menus are left.
		private readonly List<BaseMenu> visited = new List<BaseMenu>();

		/// <summary>
		/// The menu shown, or null when no menu is open.
		/// </summary>
		public BaseMenu CurrentMenu { get { return history.Count > 0 ? history[history.Count - 1] : null; } }

		private void Awake()
		{
			Instance = this;
		}

		/// <summary>
		/// Shows the named menu over the current one. The setup gets the menu's object before the
		/// menu's OnShowMenu runs.
		/// </summary>
		public void SwitchMenu(string menuName, Action<GameObject> setup = null)
		{
			BaseMenu menu;
			if (!menus.TryGetValue(menuName, out menu))
			{
				GameObject menuObject = (GameObject)Instantiate(Resources.Load(menuName));
				menuObject.name = menuName;
				menuObject.transform.SetParent(transform, false);
				menu = menuObject.GetComponent<BaseMenu>();
				menus[menuName] = menu;
			}

			if (CurrentMenu != null)
				HideMenu(CurrentMenu);
			// A menu shown again while still open ends its earlier use and moves to the top.
			if (history.Remove(menu))
				menu.CallListeners();
			history.Add(menu);
			if (!visited.Contains(menu))
				visited.Add(menu);

			menu.gameObject.SetActive(true);
			if (setup != null)
				setup(menu.gameObject);
			menu.OnShowMenu();
		}

		/// <summary>
		/// Closes the current menu and shows the previous one; closing the last one leaves the menus.
		/// </summary>
		public void BackToPreviousMenu()
		{
			if (history.Count <= 1)
			{
				CloseAllMenus();
				return;
			}

			BaseMenu menu = CurrentMenu;
			history.RemoveAt(history.Count - 1);
			HideMenu(menu);
			CurrentMenu.gameObject.SetActive(true);
			CurrentMenu.OnShowMenu();
			menu.CallListeners();
		}

		/// <summary>
		/// Closes the menu: the current one as BackToPreviousMenu does, one under it without
		/// showing anything.
		/// </summary>
		public void CloseMenu(BaseMenu menu)
		{
			if (menu == CurrentMenu)
				BackToPreviousMenu();
			else if (history.Remove(menu))
				menu.CallListeners();
		}

		/// <summary>
		/// Leaves the menus: raises OnLeavingMenusListener, hides the current menu, tells every menu
		/// shown since the menus were entered, then lets the closed menus call their listeners.
		/// </summary>
		public void CloseAllMenus()
		{
			if (history.Count == 0) return;

			BaseMenu last = CurrentMenu;
			var closed = new List<BaseMenu>(history);
			var left = new List<BaseMenu>(visited);
			history.Clear();
			visited.Clear();

			if (OnLeavingMenusListener != null)
				OnLeavingMenusListener(last.gameObject);
			HideMenu(last);
			foreach (BaseMenu menu in left)
				menu.OnLeavingMenus();
			for (int i = closed.Count - 1; i >= 0; i--)
				closed[i].CallListeners();
		}

		public void ShowErrorDialog(string title, string message)
		{
			SwitchMenu("ErrorDialog", delegate(GameObject menu)
			{
				menu.GetComponent<DialogMenu>().Setup(title, message, null, false);
			});
		}

		/// <summary>
		/// Asks a yes/no question; the callback gets true for yes, false for no or any other close.
		/// </summary>
		public void ShowConfirmDialog(string title, string question, Action<bool> callback)
		{
			SwitchMenu("ConfirmDialog", delegate(GameObject menu)
			{
				menu.GetComponent<DialogMenu>().Setup(title, question, callback, true);
			});
		}

		/// <summary>
		/// Escape that no handler consumed: the current menu may use it, else it goes back.
		/// </summary>
		internal void EscapePressed()
		{
			BaseMenu menu = CurrentMenu;
			if (menu != null && !menu.HandleESCPress())
				BackToPreviousMenu();
		}

		private static void HideMenu(BaseMenu menu)
		{
			menu.OnHideMenu();
			menu.gameObject.SetActive(false);
		}
	}
}
