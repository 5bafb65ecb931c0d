// Part of the NGUI stand-in: an anchor to a side of the screen. With no screen to follow it only keeps the
// camera it measures against.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	public Camera uiCamera;
}
