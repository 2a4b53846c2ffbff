/*
 * Switches the game to the player creation module named in game settings; the static method lets
 * other code start it without a click.
 */
using UnityEngine;
using QuateVia.player;
using QuateVia.user;

namespace QuateVia.playerselector
{
    public class NewPlayerButton : MonoBehaviour
    {

        public void OnClick()
        {
            StartNewPlayerCreation();

        }

        internal static void StartNewPlayerCreation()
        {
            Game.Instance.ActivateModule(game.GameSettings.playerCreation.playerCreationScene);
        }
    }
}
