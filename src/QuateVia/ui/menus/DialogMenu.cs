using System;
using TMPro;
using UnityEngine.UI;

namespace QuateVia.ui.menus
{
	/// <summary>
	/// A small dialog with a title and a message: a yes/no question (ConfirmDialog) or an error
	/// to acknowledge (ErrorDialog). The answer is reported when the dialog closes: true only
	/// after Yes.
	/// </summary>
	public class DialogMenu : BaseMenu
	{
		public TMP_Text title;
		public TMP_Text message;
		public Button yesButton;
		public Button noButton;
		public Button okButton;

		private Action<bool> callback;
		private bool answer;

		/// <summary>
		/// Fills the dialog; a question shows the yes and no buttons, otherwise only OK shows.
		/// </summary>
		internal void Setup(string titleText, string messageText, Action<bool> callback, bool question)
		{
			title.text = titleText;
			message.text = messageText;
			this.callback = callback;
			answer = false;
			yesButton.gameObject.SetActive(question);
			noButton.gameObject.SetActive(question);
			okButton.gameObject.SetActive(!question);
		}

		public void Yes()
		{
			answer = true;
			CloseMenu();
		}

		public void No()
		{
			answer = false;
			CloseMenu();
		}

		public void Ok()
		{
			CloseMenu();
		}

		internal override void CallListeners()
		{
			Action<bool> listener = callback;
			callback = null;
			if (listener != null)
				listener(answer);
		}
	}
}
