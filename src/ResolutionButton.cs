/*
 * Opens the "Resolution Menu" when clicked. It deactivates itself on Awake when a BaseTrialGame
 * exists in the scene.
 */
using QuateVia;
using QuateVia.ingame;
using QuateVia.ui.menus;
using UnityEngine;


public class ResolutionButton : MonoBehaviour {
    private void Awake() {
        BaseTrialGame btg = FindObjectOfType<BaseTrialGame>();
        if (btg) gameObject.SetActive(false);
    }

    public void OnClick() {
        MenuManager.Instance.SwitchMenu("Resolution Menu", null);
    }
}
