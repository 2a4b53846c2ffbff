/*
 * Waits the given real-time seconds, unaffected by Time.timeScale, yielding once per frame until
 * done.
 */
using UnityEngine;
using System.Collections;

public class CoroutineUtil {

    public static IEnumerator WaitForRealSeconds(float time)
    {
        float start = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup < start + time)
        {
            yield return null;
        }
    }
}
