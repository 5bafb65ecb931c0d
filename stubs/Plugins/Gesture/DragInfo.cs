// Part of the touch-gesture plug-in stand-in: the data of a drag event, the finger's screen position.
using UnityEngine;

public class DragInfo
{
	public Vector2 pos;

	public DragInfo(Vector2 pos)
	{
		this.pos = pos;
	}
}
