// Part of the touch-gesture plug-in stand-in: the data of a swipe event, its direction in degrees
// counter-clockwise from the screen's right (0 to 360).
using UnityEngine;

public class SwipeInfo
{
	public float angle;

	public SwipeInfo(Vector2 direction)
	{
		angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
		if (angle < 0f)
		{
			angle += 360f;
		}
	}
}
