// Part of the NGUI stand-in: a progress bar that a touch sets: a press or drag on the bar (its widget and collider)
// moves the value to where the touch lands along the bar's width, left 0 and right 1.
using UnityEngine;

public class UISlider : UIProgressBar
{
	void OnPress(bool isPressed)
	{
		if (isPressed) ValueAtTouch();
	}

	void OnDrag(Vector2 delta)
	{
		ValueAtTouch();
	}

	void ValueAtTouch()
	{
		UIWidget bar = GetComponent<UIWidget>();
		if (bar == null) return;
		Vector4 area = bar.drawingDimensions;
		value = (transform.InverseTransformPoint(UICamera.lastHit.point).x - area.x) / (area.z - area.x);
	}
}
