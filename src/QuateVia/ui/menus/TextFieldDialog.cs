using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace QuateVia.ui.menus
{
    /// <summary>
    /// A menu for asking the user for a string of text with a customizable title.
    /// </summary>
    public class TextFieldDialog : BaseMenu
    {
        /// <summary>
        /// The label for the dialog. We assume a single label with a dynamic text size.
        /// </summary>
        public TMP_Text title;
        /// <summary>
        /// The input field used to collect the text.
        /// </summary>
        public TMP_InputField inputField;
        /// <summary>
        /// The text displayed when the input field is empty as a reminder to the user.
        /// </summary>
        public TMP_Text placeholder;
        /// <summary>
        /// The action and clickableButton that confirms entering or editing of the text. We assume a single label with a dynamic text size.
        /// </summary>
        public Button okButton;
        
        /// <summary>
        /// If true, the text field is used to input a password and the text is hidden during editing.
        /// </summary>
        public bool IsPassword
        {
            get { return inputField.contentType == TMP_InputField.ContentType.Password;}
            set { inputField.contentType = value ? TMP_InputField.ContentType.Password : TMP_InputField.ContentType.Standard;}
        }

        /// <summary>
        /// The text read from the input field on exiting the dialog successfully.
        /// </summary>
        private string resultText;
        /// <summary>
        /// Starts true so that closing the dialog any other way reports a cancel.
        /// </summary>
        private bool canceled;

        public delegate void TextFieldDialogResult(bool canceled, string text);

        public TextFieldDialogResult resultEvent;

        private void Awake()
        {
            // Enter confirms only when there is some text; losing focus ends the edit without
            // applying it.
            inputField.onEndEdit.AddListener(delegate(string text)
            {
                if (text.Length > 0 && (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)))
                {
                    ApplyText();
                }
            });

        }

        internal override void OnShowMenu()
        {
            // Every show starts from an empty, cancelled state, so a result from an earlier use
            // never leaks into the next one.
            okButton.interactable = false;
            canceled = true;
            resultText = null;
            inputField.text = string.Empty;
            // On mobile, the keyboard is not opened automatically.
            if (!Game.IsMobile)
            {
                inputField.ActivateInputField();
            }
        }

        /// <summary>
        /// The listener receives canceled = true with null text unless ApplyText ran.
        /// </summary>
        internal override void CallListeners()
        {
            if (resultEvent != null)
            {
                resultEvent(canceled, resultText);
            }
        }

        /// <summary>
        /// Cancels editing and hides the dialog.
        /// </summary>
        public void CancelDialog()
        {
            resultText = null;
            canceled = true;
            CloseMenu();
        }

        /// <summary>
        /// Confirms the text and hides the dialog.
        /// </summary>
        public void ApplyText()
        {
            resultText = inputField.text;
            canceled = false;
            CloseMenu();
        }

        /// <summary>
        /// Updates the confirm action based on whether the text field has any text.
        /// </summary>
        public void ValueChangeListener()
        {
            // The confirm button stays disabled while the field is empty.
            okButton.interactable = inputField.text.Length > 0;
        }
    }
}
