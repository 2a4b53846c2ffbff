/*
 * Opens a given URL in the platform's default handler through Application.OpenURL.
 */
using UnityEngine;

class OpenUrl : MonoBehaviour
{
    public void OpenURL(string url)
    {
        Application.OpenURL(url);
    }
}
