using System;
using QuateVia.user;
using UnityEngine;

namespace QuateVia.ui.menus
{
	/// <summary>
	/// Asks for the signed-in user's (teacher's) password before an administrative action.
	/// </summary>
	public static class PasswordChecker
	{
		public enum PasswordResult
		{
			Correct,
			Wrong,
			Cancelled
		}

		/// <summary>
		/// Asks for the password with the text field dialog and calls back with the result, also
		/// when it was wrong or the question was cancelled.
		/// </summary>
		public static void PasswordCheck(Action<PasswordResult> callback)
		{
			MenuManager.Instance.SwitchMenu("TextFieldDialog", delegate(GameObject menu)
			{
				TextFieldDialog dialog = menu.GetComponent<TextFieldDialog>();
				dialog.title.text = Language.Get("passwordCheck_title");
				dialog.IsPassword = true;
				dialog.resultEvent = delegate(bool canceled, string text)
				{
					dialog.resultEvent = null;
					if (canceled)
						callback(PasswordResult.Cancelled);
					else
						callback(text == UserHandler.Instance.CurrentUser.Password ? PasswordResult.Correct : PasswordResult.Wrong);
				};
			});
		}
	}
}
