/*
 * Opens the player manager module, but first asks for a password when the current user is not
 * local and its settings request one; a wrong or cancelled check leaves the module closed.
 */
using UnityEngine;
using QuateVia.ui.menus;

public class PlayerManagerButton : MonoBehaviour {
    public void StartPlayerManager()
    {
        if (!QuateVia.user.UserHandler.Instance.CurrentUser.isLocal && QuateVia.user.UserHandler.Instance.CurrentUser.settings.askForPlayerManagerPassword)
        {
            PasswordChecker.PasswordCheck(delegate(PasswordChecker.PasswordResult result)
            {
                if (result == PasswordChecker.PasswordResult.Correct)
                {
                    // Records that the password was checked on the way in, which the player
                    // manager can read; the branch that skips the check sets it false.
                    PlayerManager.PasswordVerifiedPriorEntering = true;
                    QuateVia.Game.Instance.ActivateModule(SceneName.PlayerManager);
                }
            });
        }
        else
        {
            PlayerManager.PasswordVerifiedPriorEntering = false;
            QuateVia.Game.Instance.ActivateModule(SceneName.PlayerManager);
        }
    }
}
