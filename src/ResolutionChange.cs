using System.Collections.Generic;
using QuateVia;
using UnityEngine;

/// <summary>
/// Tells its listeners when the screen size changes. Check runs once a frame.
/// </summary>
public class ResolutionChange
{
	private static ResolutionChange instance;
	private static readonly List<DefaultDelegate> listeners = new List<DefaultDelegate>();

	private int width;
	private int height;

	public static ResolutionChange Instance
	{
		get
		{
			if (instance == null) instance = new ResolutionChange();
			return instance;
		}
	}

	private ResolutionChange()
	{
		width = Screen.width;
		height = Screen.height;
	}

	public void AttachListener(DefaultDelegate listener)
	{
		listeners.Add(listener);
	}

	public static void DetachListener(DefaultDelegate listener)
	{
		listeners.Remove(listener);
	}

	/// <summary>
	/// Calls the listeners if the screen size changed since the last check.
	/// </summary>
	internal void Check()
	{
		if (Screen.width == width && Screen.height == height) return;
		width = Screen.width;
		height = Screen.height;
		foreach (var listener in listeners.ToArray())
		{
			listener();
		}
	}
}
