/*
 * Once at Start, and only when server use is on in game settings, shows one of two panels based on
 * whether the current user is local. The online panel gets the user's name and connection
 * warnings; the local panel gets an empty name and hidden warnings.
 */
using UnityEngine;
using TMPro;
using QuateVia.user;
using QuateVia.player;

namespace QuateVia.playerselector
{

    public class LoggedUserName : MonoBehaviour
    {

        public GameObject onlinePanel;
        public GameObject localPanel;
        public TextMeshProUGUI userName;
        public ConnectionWarnings warnings;

        void Start()
        {
            // With servers off, both panels and the warnings keep the active state set in the
            // scene.
            if (game.GameSettings.onlineSettings.useServers)
            {
                UpdateUserNamePanel();
            }
        }

        private void UpdateUserNamePanel()
        {
            if (UserHandler.Instance.CurrentUser.isLocal)
            {
                localPanel.SetActive(true);
                onlinePanel.SetActive(false);
                userName.text = null;
                warnings.gameObject.SetActive(false);
            }    
            else
            {
                userName.text = UserHandler.Instance.CurrentUser.UserName;
                onlinePanel.SetActive(true);
                localPanel.SetActive(false);
                warnings.gameObject.SetActive(true);
            }           
        }      
    }

}
