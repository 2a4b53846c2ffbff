/*
 * On enable, turns on both blur pass objects and renders this camera into backgroundRT. This
 * happens on desktop above quality level 0, or on mobile at the top two levels (six levels: 4 or
 * 5).
 */
using UnityEngine;

[RequireComponent (typeof(Camera))]
public class EnableBlur : MonoBehaviour
{
	public GameObject firstPass;
	public GameObject finalPass;

	public RenderTexture backgroundRT;

	private void OnEnable ()
	{
		if (!Application.isMobilePlatform) {
			if (QualitySettings.GetQualityLevel () > 0) {
				SetupBlur (true);
			}
		} else if (QualitySettings.GetQualityLevel () >= QualitySettings.names.Length - 2) {
			SetupBlur (true);
		}
	}

	private void OnDisable ()
	{
		SetupBlur (false);
	}

	private void SetupBlur (bool enabled)
	{
		if (firstPass != null && finalPass != null) {
			firstPass.SetActive (enabled);
			finalPass.SetActive (enabled);
		}
		// Null sends the camera's output back to the screen.
		GetComponent<Camera> ().targetTexture = enabled ? backgroundRT : null;

	}
}
