// Part of the NGUI stand-in: a drag on this object scrolls the scroll view it lies in.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	void OnPress(bool pressed)
	{
		UIScrollView target = Target();
		if (enabled && target != null) target.Press(pressed);
	}

	void OnDrag(Vector2 delta)
	{
		UIScrollView target = Target();
		if (enabled && target != null) target.Drag(delta);
	}

	UIScrollView Target()
	{
		if (scrollView == null) scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
		return scrollView;
	}
}
