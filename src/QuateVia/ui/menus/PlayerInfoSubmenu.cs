/*
 * Shows the player info submenu and opens the current player's expanded player card on request.
 * The card is in a separate scene, PlayerManagerExpandedCard, which is loaded additively the first
 * time and again whenever the cached objects are gone. The game stays paused while the card is
 * shown. ExpandCard and CloseCard pair up the pause and the Escape key handler, and the card's
 * close event and Escape both lead back to CloseCard.
 */
using System.Collections;
using System.Collections.Generic;
using QuateVia.player;
using QuateVia.user;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace QuateVia.ui.menus
{
    public class PlayerInfoSubmenu : BaseMenu
    {
        public bool IsPlayerCardReady
        {
            get
            {
                // Unity's overloaded null check also treats destroyed objects as null, so
                // unloading the card scene makes this false again.
                return expandedCardScreen != null && expandedCard != null;
            }
        }
        
        [SerializeField]
        private Button playerCardButton;
        [SerializeField]
        private Button knownLettersButton;

        private GameObject expandedCardScreen;
        private PlayerManagerExpandedElement expandedCard;
        
        private void Awake()
        {
            if (game.GameSettings.letterScreenLetters == null)
            {
                // Hide known letters button if no data to show
                knownLettersButton.gameObject.SetActive(false);
            }
        }
        
        internal override void OnShowMenu()
        {
            // Enable or disable buttons based on player selection. Must have selected player to view information.
            var player = PlayerHandler.CurrentPlayer;
            // The card needs the player's progress data, so the button works only when a player is
            // selected and both progress objects exist.
            playerCardButton.interactable = player != null && player.progress != null && player.progressOverview != null;
        }

        public void OpenPlayerCard()
        {
            MenuManager.Instance.CloseAllMenus();
            Game.SetPaused(true, PauseCause.Menu);

            // A password is asked only for a non-local user in the isEkapeli game setting whose
            // settings ask for it, and only when the current player has no passCode; a failed
            // check undoes the pause set above.
            if (UserHandler.Instance.CurrentUser.isLocal)
            {
                PrepareOrOpenCard();
            }
            else if (game.GameSettings.isEkapeli &&
                     UserHandler.Instance.CurrentUser.settings.askForPlayerManagerPassword &&
                     string.IsNullOrEmpty(PlayerHandler.CurrentPlayer.passCode))
            {
                PasswordChecker.PasswordCheck(delegate (PasswordChecker.PasswordResult result)
                {
                    if (result == PasswordChecker.PasswordResult.Correct)
                    {
                        PrepareOrOpenCard();
                    }
                    else
                    {
                        Game.SetPaused(false, PauseCause.Menu);
                    }
                });
            }
            else
            {
                PrepareOrOpenCard();
            }
        }

        /// <summary>
        /// Starts loading the level screen if it hasn't been loaded yet, or was unloaded with its
        /// card by a scene change since. Otherwise just expands the card.
        /// </summary>
        private void PrepareOrOpenCard()
        {
            if (!IsPlayerCardReady)
            {
                // Runs on the module's coroutine host.
                GameModule.FindModule().StartCoroutine(LoadExpandedCardScene());
            }
            else
            {
                ExpandCard();
            }
        }

        private void ExpandCard()
        {
            // The active check keeps the card from opening twice, which would also subscribe
            // OnEscPressed twice.
            if (!IsPlayerCardReady || expandedCard.gameObject.activeInHierarchy) return;
            
            Game.SetPaused(true, PauseCause.Menu);
            GInput.OnEscapePressedEvent += OnEscPressed;
            
            expandedCardScreen.SetActive(true);
            expandedCard.gameObject.SetActive(true);
            // The card's dummy player card is filled from the current player each time, so the
            // card always shows whoever is selected when it is opened.
            expandedCard.dummyPlayerCard.Init(PlayerHandler.CurrentPlayer, null);
            expandedCard.SetupExpandedCard(null, expandedCard.dummyPlayerCard);
            expandedCard.AnimateIn(expandedCard.transform.position);
        }

        /// <summary>
        /// Undoes ExpandCard: unpauses, unsubscribes Escape and hides the card and its screen. It
        /// is also the handler for the card's own close event.
        /// </summary>
        private void CloseCard()
        {
            Game.SetPaused(false, PauseCause.Menu);
            GInput.OnEscapePressedEvent -= OnEscPressed;
            
            expandedCard.gameObject.SetActive(false);
            expandedCardScreen.SetActive(false);
        }
        
        private IEnumerator LoadExpandedCardScene()
        {
            Game.SetPaused(true, PauseCause.Menu);
            
            ProgressDialogUI.ShowProgressDialog(null, true);
            // Loads the card scene additively, so the current scene stays loaded, and waits for it
            // inside the coroutine.
            yield return SceneManager.LoadSceneAsync("PlayerManagerExpandedCard", LoadSceneMode.Additive);
            
            Scene cardScene = SceneManager.GetSceneByName("PlayerManagerExpandedCard");
            GameObject[] objects = cardScene.GetRootGameObjects();
            // The first root object that has a Canvas is taken as the card screen, and its camera
            // is set to the game's GUI camera.
            foreach (GameObject obj in objects)
            {
                Canvas canvas = obj.GetComponent<Canvas>();
                if (canvas != null)
                {
                    canvas.worldCamera = Game.GetGUICamera();
                    expandedCardScreen = obj;
                    break;
                }
            }

            ProgressDialogUI.CloseProgressDialog();
            
            if (expandedCardScreen == null)
            {
                Debug.LogError("Didn't find our expanded card canvas!");
                yield break;
            }
            
            // Passing true also finds the card when it is inactive in the loaded scene.
            expandedCard = expandedCardScreen.GetComponentInChildren<PlayerManagerExpandedElement>(true);
            if (expandedCard == null)
            {
                Debug.LogError("Didn't find the expanded card instance!");
                yield break;
            }
            
            expandedCard.OnExpandedCardClosed += CloseCard;
            
            // CloseCard first resets the freshly loaded card to the hidden state, because
            // ExpandCard returns early if the card is already active; ExpandCard then opens it and
            // pauses the game again.
            CloseCard();
            
            ExpandCard();
        }
        
        /// <summary>
        /// Returns true when Escape was used to close an open card, false when the card was not
        /// showing.
        /// </summary>
        private bool OnEscPressed()
        {
            if (expandedCard != null && expandedCardScreen != null && expandedCardScreen.activeInHierarchy && expandedCard.gameObject.activeInHierarchy)
            {
                expandedCard.CloseExpandedCard();
                return true;
            }
            return false;
        }
    }
}
