/*
 * Which way up the device's screen is held: portrait when the screen is taller than it is wide.
 */
using UnityEngine;

public class ScreenOrientationManager
{
	private static readonly ScreenOrientationManager s_Instance = new ScreenOrientationManager();

	public static ScreenOrientationManager Instance
	{
		get { return s_Instance; }
	}

	public bool IsPortrait()
	{
		return Screen.height > Screen.width;
	}
}
