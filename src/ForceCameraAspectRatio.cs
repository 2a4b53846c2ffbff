/*
 * Copies another camera's aspect ratio onto this camera on each reported resolution change,
 * listening only while enabled.
 */
using UnityEngine;

[RequireComponent (typeof(Camera))]
public class ForceCameraAspectRatio : MonoBehaviour
{
	public Camera aspectRatioFromCamera;

	private Camera cam;

	private void Awake ()
	{
		cam = GetComponent<Camera> ();
	}

	private void OnEnable ()
	{
		ResolutionChange.Instance.AttachListener (FixAspect);
	}

	private void OnDisable ()
	{
		ResolutionChange.DetachListener (FixAspect);
	}

	private void FixAspect ()
	{
		if (cam != null && aspectRatioFromCamera != null) {
			this.cam.aspect = aspectRatioFromCamera.aspect;
		}
	}
}
