using System;
using System.Collections.Generic;
using System.Text;
using QuateVia.player;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace QuateVia.ui.menus
{
    /// <summary>
    /// A dialog used to input or modify a PIN code.
    /// </summary>
    public class PlayerCodeDialog : BaseMenu
    {
        /// <summary>
        /// The source image list used for randomizing the images.
        /// </summary>
        [SerializeField] private SpriteCollection spriteCollection;
        /// <summary>
        /// List of labels for each of the codee slots.
        /// </summary>
        [SerializeField] private PinSlot[] selectedSlots;
        /// <summary>
        /// List of clickable graphics.
        /// </summary>
        [SerializeField] private Image[] availableImages;
        /// <summary>
        /// The confirmation button.
        /// </summary>
        [SerializeField] private Button doneButton;
        /// <summary>
        /// The hidden image
        /// </summary>
        [SerializeField] private Sprite hiddenIcon;
        /// <summary>
        /// The color for the hidden images asterisk.
        /// </summary>
        [SerializeField] private Color asteriskColor = Color.blue;
        /// <summary>
        /// Prefix reflecting the data type of the numbers in the dialog.
        /// </summary>
        public PINType pinType;

        /// <summary>
        /// The visible caption at the top of the dialog.
        /// </summary>
        [SerializeField] private TMP_Text caption;
        /// <summary>
        /// Delegates called when the PIN code is selected.
        /// </summary>
        public CodeAppliedDelegate codeAppliedListener;
        
        /// <summary>
        /// The numbers of the selected images.
        /// </summary>
        private int numAssigned = 0;
        /// <summary>
        /// If true, the numbers associated with the pictures are shown in overlay.
        /// </summary>
        private bool showCode;
        private long playerID;

        #region Menu Events

        private void OnEnable()
        {
            ShowCode(false);
        }

        private void Start()
        {
            if (availableImages[0].sprite == null)
            {
                Debug.LogWarning("Randomizing images on start");
                RandomizeImages();
            }
        }

        private void RandomizeImages()
        {
            // Falls back to the current player only when Init has not supplied an ID.
            if (playerID == 0 && PlayerHandler.CurrentPlayer != null)
            {
                playerID = PlayerHandler.CurrentPlayer.playerID < 0 ? PlayerHandler.CurrentPlayer.playerID : PlayerHandler.CurrentPlayer.localPlayerID;
            }

            // The same player ID always produces the same picture layout. The remainder keeps the
            // seed within int range, and a negative ID gives a negative seed.
            var seed = (int)(playerID % int.MaxValue);
            var random = new System.Random(seed);
            // Copies the sprite list so that removing picks never changes the asset. The
            // collection must hold at least as many sprites as availableImages, and no picture
            // repeats.
            var spriteList = new List<Sprite>(spriteCollection.sprites);
            for (int i = 0; i < availableImages.Length; i++)
            {
                int rand = random.Next(spriteList.Count);
                availableImages[i].sprite = spriteList[rand];
                spriteList.RemoveAt(rand);
            }
        }

        private void OnDisable()
        {
            // Leaving the dialog wipes every entered slot and the picture layout, so a code is
            // never left behind for the next use.
            numAssigned = 0;
            doneButton.interactable = true;
            foreach (var availableImage in availableImages)
            {
                availableImage.sprite = null;
            }
            foreach(var slot in selectedSlots)
            {
                slot.image.gameObject.SetActive(false);
                slot.image.sprite = null;
                slot.image.color = Color.white;
                slot.text.text = string.Empty;
            }
        }

        #endregion

        #region UI Action Handlers

        /// <summary>
        /// Assigns the selected image to the next free slot or the last slot.
        /// </summary>
        /// <param name="image">Clickable image sprite.</param>
        public void AssignNextPicture(Image image)
        {
            var handled = false;
            var filledSprite = image.sprite;
            for (int i = 0; i < selectedSlots.Length; i++)
            {
                var item = selectedSlots[i];
                // Only the first empty slot is filled. When all slots are full, a click does
                // nothing.
                if (item.image.sprite == null && !handled)
                {
                        // we found an empty one
                        item.code = GetNumber(image);
                        if (showCode)
                        {
                            item.image.sprite = filledSprite;
                            item.image.color = Color.white;
                            item.image.gameObject.SetActive(true);
                            item.text.SetText("{0}", item.code);
                        }
                        else
                        {
                            item.image.sprite = hiddenIcon;
                            item.image.gameObject.SetActive(true);
                            item.image.color = asteriskColor;
                        }
                        handled = true;
                        numAssigned++;
                }
            }
            // Done is allowed for an empty code or a complete one, never for a partial one.
            doneButton.interactable = numAssigned == 0 || numAssigned == selectedSlots.Length;
        }

        /// <summary>
        /// Resolves the 1-based number associated with the image sprite.
        /// </summary>
        /// <param name="image"></param>
        /// <returns></returns>
        private int GetNumber(Image image)
        {
            for (int i = 0; i < availableImages.Length; i++)
            {
                if (availableImages[i] == image)
                {
                    return i + 1;
                }
            }
            // Returns -1 for an image that is not in availableImages.
            return -1;
        }

        /// <summary>
        /// Returns a selected image to the list of available ones.
        /// </summary>
        /// <param name="slot">Selected image slot.</param>
        public void RemoveAssigned(PinSlot slot)
        {
            // Decrements only for a filled slot, so removing an empty slot twice does not throw
            // the count off.
            if (slot.image.sprite != null) numAssigned--;
            slot.image.gameObject.SetActive(false);
            slot.image.sprite = null;
            slot.image.color = Color.white;
            slot.text.text = string.Empty;
            slot.code = -1;
            doneButton.interactable = numAssigned == 0 || numAssigned == selectedSlots.Length;
        }

        /// <summary>
        /// Confirms the code, composes it into a string and notifies listeners.
        /// </summary>
        public void Apply()
        {
            // An empty code is reported as an empty string, which keeps it distinct from a cancel,
            // which reports null.
            if (numAssigned == 0)
            {
                BackToPreviousMenu();
                if (codeAppliedListener != null)
                {
                    codeAppliedListener(string.Empty);
                    codeAppliedListener = null;
                }
                return;
            }
            var sb = new StringBuilder();
            // The result is the PIN type number, an underscore, then the slot codes joined
            // together. For example, type 2 with picks 3, 1, 4, 1 gives "2_3141".
            sb.Append((int)pinType);
            sb.Append('_');
            foreach (var slot in selectedSlots)
            {
                sb.Append(slot.code);
            }
            // The menu goes back before the listener fires. The listener is then cleared, so it
            // runs only once.
            BackToPreviousMenu();
            if (codeAppliedListener != null)
            {
                codeAppliedListener(sb.ToString());
                codeAppliedListener = null;
            }
        }

        /// <summary>
        /// Cancels the dialog and notifies listeners with a null result.
        /// </summary>
        public void Cancel()
        {
            BackToPreviousMenu();
            if (codeAppliedListener != null)
            {
                codeAppliedListener(null);
                codeAppliedListener = null;
            }
        }

        /// <summary>
        /// Shows or hides the numbers of the selected images
        /// </summary>
        /// <param name="value">True to show, false to hide.</param>
        public void ShowCode(bool value)
        {
            showCode = value;
            if (showCode)
            {
                for (var i = 0; i < selectedSlots.Length; i++)
                {
                    var item = selectedSlots[i];
                    if (item.image.sprite != null)
                    {
                        item.image.gameObject.SetActive(true);
                        // Restores the real picture from the stored 1-based code.
                        item.image.sprite = availableImages[item.code - 1].sprite;
                        item.GetComponentInChildren<TMP_Text>().SetText("{0}", item.code);
                    }
                    item.image.color = Color.white;
                }
            }
            else
            {
                foreach (var item in selectedSlots)
                {
                    if (item.image.sprite != null)
                    {
                        item.image.gameObject.SetActive(true);
                        item.image.sprite = hiddenIcon;
                        item.image.color = asteriskColor;
                        item.text.text = string.Empty;
                    }
                    else
                    {
                        item.image.color = Color.white;
                    }
                }
            }
        }

        /// <summary>
        /// Clears the selected images.
        /// </summary>
        public void ClearPin()
        {
            for (var i = 0; i < selectedSlots.Length; i++)
            {
                var item = selectedSlots[i];
                item.code = -1;
                item.image.sprite = null;
                item.image.gameObject.SetActive(false);
                item.image.color = Color.white;
                item.text.text = string.Empty;
            }
            numAssigned = 0;
            // After clearing, no slots are filled, which counts as an allowed empty code.
            doneButton.interactable = true;
        }

        #endregion


        /// <summary>
        /// Populates the caption and initializes randomization based on the target player id. 
        /// </summary>
        /// <param name="localID"></param>
        /// <param name="caption"></param>
        internal void Init(long localID, string caption)
        {
            this.caption.text = caption;
            // Clears any earlier caller's listener. Callers must set theirs after Init.
            codeAppliedListener = null;
            playerID = localID;
            Debug.Log("Using player ID " + playerID);
            RandomizeImages();
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Backspace))
            {
                // Backspace removes the last filled slot.
                for (var i = selectedSlots.Length - 1; i >= 0 ; i--)
                {
                    if (selectedSlots[i].image.sprite != null)
                    {
                        RemoveAssigned(selectedSlots[i]);
                        break;
                    }
                }
            }
            else if (Input.GetKeyDown(KeyCode.Alpha1) || Input.GetKeyDown(KeyCode.Keypad1))
            {
                // Keys 1 to 9 map to pictures 1 to 9, so availableImages must hold at least nine
                // entries.
                AssignNextPicture(availableImages[0]);                
            }
            else if (Input.GetKeyDown(KeyCode.Alpha2) || Input.GetKeyDown(KeyCode.Keypad2))
            {
                AssignNextPicture(availableImages[1]);                
            }
            else if (Input.GetKeyDown(KeyCode.Alpha3) || Input.GetKeyDown(KeyCode.Keypad3))
            {
                AssignNextPicture(availableImages[2]);                
            }
            else if (Input.GetKeyDown(KeyCode.Alpha4) || Input.GetKeyDown(KeyCode.Keypad4))
            {
                AssignNextPicture(availableImages[3]);                
            }
            else if (Input.GetKeyDown(KeyCode.Alpha5) || Input.GetKeyDown(KeyCode.Keypad5))
            {
                AssignNextPicture(availableImages[4]);                
            }
            else if (Input.GetKeyDown(KeyCode.Alpha6) || Input.GetKeyDown(KeyCode.Keypad6))
            {
                AssignNextPicture(availableImages[5]);                
            }
            else if (Input.GetKeyDown(KeyCode.Alpha7) || Input.GetKeyDown(KeyCode.Keypad7))
            {
                AssignNextPicture(availableImages[6]);                
            }
            else if (Input.GetKeyDown(KeyCode.Alpha8) || Input.GetKeyDown(KeyCode.Keypad8))
            {
                AssignNextPicture(availableImages[7]);                
            }
            else if (Input.GetKeyDown(KeyCode.Alpha9) || Input.GetKeyDown(KeyCode.Keypad9))
            {
                AssignNextPicture(availableImages[8]);                
            }
            else if (doneButton.interactable && (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return)))
            {
                Apply();                
            }
        }

        public delegate void CodeAppliedDelegate(string code);
    }
}
