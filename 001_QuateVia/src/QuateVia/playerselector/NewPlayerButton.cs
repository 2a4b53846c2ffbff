using UnityEngine;
using QuateVia.metrics;
using QuateVia.player;
using QuateVia.auth;
using QuateVia.user;
using QuateVia.network;
using QuateVia.logging;
using GameDataHandler;

namespace QuateVia.playerselector
{
    public class NewPlayerButton : MonoBehaviour
    {

        public void OnClick()
        {
            StartNewPlayerCreation();

        }

        /// <summary>
        /// Static, so it can be called without a button instance.
        /// </summary>
        internal static void StartNewPlayerCreation()
        {
            Game.Instance.ActivateModule(game.GameSettings.playerCreation.playerCreationScene);
        }
    }
}
