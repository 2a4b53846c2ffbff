/*
 * Loads a sprite from Resources by name in Awake and puts it on the Image on this GameObject; if
 * no sprite is found, it keeps the existing sprite and logs a message.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuateVia.playerselector
{
    /*
     * loads the title logo sprite from resources
    */
    public class LoadTitleLogoSprite : MonoBehaviour
    {
        public bool replaceImage;

        public string filename = "logo_wide";

        private void Awake()
        {
            // load sprite by file name
            Sprite tmpSprite = (Sprite)Resources.Load(filename, typeof(Sprite));

            if (tmpSprite != null)
            {
                GetComponent<Image>().sprite = tmpSprite;
            }
            else
            {
                Debug.Log("TitleSprite not found?!");
            }
        }
    }
}
