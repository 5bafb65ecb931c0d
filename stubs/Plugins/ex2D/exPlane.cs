// Stand-in for ex2D's plane: the size, anchor, offset, colour and scale that a 2D sprite keeps; nothing is drawn.
using UnityEngine;

public class exPlane : MonoBehaviour
{
	public enum Anchor
	{
		MidCenter,
		BotLeft,
		BotRight,
	}

	public Anchor anchor = Anchor.MidCenter;
	public float width;
	public float height;
	public Vector2 offset = Vector2.zero;
	public Color color = Color.white;
	public Vector2 scale = Vector2.one;
	public Camera renderCamera;
}
