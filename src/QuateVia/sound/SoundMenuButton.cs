/*
 * Switches MenuManager to the menu named "SoundMenu" when clicked, passing no setup callback.
 */
using QuateVia.ui.menus;
using UnityEngine;
namespace QuateVia.sound
{
    public class SoundMenuButton : MonoBehaviour {
        public void OnClick() {
            MenuManager.Instance.SwitchMenu("SoundMenu", null);
        }
    }
}
