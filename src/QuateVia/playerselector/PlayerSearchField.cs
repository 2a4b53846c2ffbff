/*
 * Cleans what is typed into a player search box and passes it to the player selector as the search
 * term. A result of zero or less shows an exclamation mark and tints the field red; ending the
 * edit while that mark shows enables a shake effect.
 */
using QuateVia.player;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace QuateVia.playerselector
{
    public class PlayerSearchField : MonoBehaviour
    {
        [SerializeField]
        private TMP_InputField inputField;
        [SerializeField]
        private PlayerSelector playerSelector;
        [SerializeField]
        private GameObject exclamation;
        [SerializeField]
        private Shake shake;

        /// <summary>
        /// Holds the last cleaned text, so a call where the field text has not changed does
        /// nothing.
        /// </summary>
        private string previousRawText = string.Empty;

        [SerializeField]
        private Color normalColor = Color.white;
        [SerializeField]
        private Color errorColor = Color.red;

        public void Start()
        {
            // Desktop focuses the field at once so typing can begin; on mobile it stays unfocused.
            if (!Game.IsMobile)
            {
                inputField.ActivateInputField(false);
            }
        }

        public void TextUpdated()
        {
            string rawText = inputField.text;

            if (previousRawText != rawText)
            {

                string cleanText = Player.CleanPlayerName(rawText);

                // If this method is bound to the field's change event, this write fires it again,
                // but the text then equals previousRawText and the repeat call exits.
                inputField.text = cleanText;

                previousRawText = cleanText;

                ShowError(playerSelector.UpdateSearchTerm(cleanText, true) <= 0);
            }
        }

        private void ShowError(bool value)
        {
            exclamation.SetActive(value);
            inputField.image.color = value ? errorColor : normalColor;
        }

        public void EndEdit()
        {
            if (exclamation.activeSelf)
            {
                shake.enabled = true;
            }
        }
    }
}
