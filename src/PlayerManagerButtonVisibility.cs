using QuateVia.playerselector;
using UnityEngine;

/// <summary>
/// Configures the visibility of the player manager button.
/// </summary>
public class PlayerManagerButtonVisibility : MonoBehaviour
{
    /// <summary>
    /// The button to configure.
    /// </summary>
    [SerializeField] private UnityEngine.UI.Button playerManagerButton;

    /// <summary>
    /// The player selector instance.
    /// </summary>
    PlayerSelector playerSelector;

    private void OnEnable()
    {
        // The selector may be absent. In that case the button stays usable.
        playerSelector = FindObjectOfType<PlayerSelector>();
        if(playerManagerButton != null)
        {
            playerManagerButton.interactable = CanShowPlayerManager();
        }
    }

    /// <summary>
    /// Check if we can show the player manager.
    /// </summary>
    /// <returns>True if we can.</returns>
    private bool CanShowPlayerManager()
    {
        if (playerSelector != null)
        {
            // The button is blocked while player loading has to be waited for.
            return !playerSelector.MustWaitForPlayerLoad();
        }

        return true;
    }

    void Update()
    {
        // Rechecked every frame because the load state can change while the button is shown.
        if (playerManagerButton && playerManagerButton.gameObject.activeInHierarchy)
        {
            playerManagerButton.interactable = CanShowPlayerManager();
        }
    }
}
