// Part of the NGUI stand-in: geometry of widgets.
using UnityEngine;

public static class NGUIMath
{
	// The box around the active widgets under the transform, in the transform's own space.
	public static Bounds CalculateRelativeWidgetBounds(Transform trans)
	{
		bool found = false;
		Bounds bounds = new Bounds(Vector3.zero, Vector3.zero);
		foreach (UIWidget widget in trans.GetComponentsInChildren<UIWidget>())
		{
			if (!widget.enabled) continue;
			foreach (Vector3 corner in widget.worldCorners)
			{
				Vector3 point = trans.InverseTransformPoint(corner);
				if (!found)
				{
					bounds = new Bounds(point, Vector3.zero);
					found = true;
				}
				else
				{
					bounds.Encapsulate(point);
				}
			}
		}
		return bounds;
	}
}
