/*
 * Each Toggle call alternately opens an indeterminate, non-cancelable progress dialog and closes
 * it, starting with opening.
 */
using UnityEngine;

public class TestToggle : MonoBehaviour {

	bool toggleStatus;

	public void Toggle()
	{
		if (toggleStatus)
		{
			QuateVia.ui.menus.ProgressDialogUI.CloseProgressDialog();
		}
		else
		{
			QuateVia.ui.menus.ProgressDialogUI.ShowProgressDialog("progress test", true, false);
		}
		toggleStatus = !toggleStatus;
	}
}
