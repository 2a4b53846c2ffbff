using UnityEngine;

/// <summary>
/// The screen's dots per inch; 0 when the platform does not tell it.
/// </summary>
public static class ScreenDPI
{
	public static float DPI
	{
		get { return Screen.dpi; }
	}
}
