// Part of the NGUI stand-in: content in a clipped panel that moves under the clipped region. Moving the
// content moves the panel's clip offset the other way, so the clipped region keeps its place on screen.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public delegate void OnDragNotification();

	public enum Movement
	{
		Horizontal,
		Vertical,
		Unrestricted,
		Custom,
	}

	// The axes that a drag, a pull-back, a reset and a centring move the content along.
	public Movement movement = Movement.Horizontal;

	// Runs when a drag of the content is released.
	public OnDragNotification onDragFinished;

	UIPanel m_Panel;
	bool m_Pressed;
	bool m_Dragged;

	// Custom moves as NGUI's default custom movement does: across.
	internal bool canMoveHorizontally
	{
		get { return movement != Movement.Vertical; }
	}

	internal bool canMoveVertically
	{
		get { return movement == Movement.Vertical || movement == Movement.Unrestricted; }
	}

	internal UIPanel panel
	{
		get
		{
			if (m_Panel == null) m_Panel = GetComponent<UIPanel>();
			return m_Panel;
		}
	}

	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		if (panel != null) panel.clipOffset -= new Vector2(relative.x, relative.y);
	}

	// A finger's drag moves the content with it while the scroll view is enabled.
	internal void Drag(Vector2 delta)
	{
		if (!enabled) return;
		m_Dragged = true;
		MoveAlongMovement(delta);
	}

	// Moves the content by the parts of relative that lie along its movement.
	internal void MoveAlongMovement(Vector3 relative)
	{
		MoveRelative(new Vector3(canMoveHorizontally ? relative.x : 0f, canMoveVertically ? relative.y : 0f, 0f));
	}

	// A release brings content that was pulled past an edge back inside; after a drag it tells onDragFinished.
	public void Press(bool pressed)
	{
		if (m_Pressed && !pressed)
		{
			RestrictWithinBounds(false, canMoveHorizontally, canMoveVertically);
			if (m_Dragged && onDragFinished != null) onDragFinished();
		}
		m_Pressed = pressed;
		m_Dragged = false;
	}

	// Puts the content's top left corner at the top left of the clipped region, along the axes it moves. Content
	// without an active widget (a scroll view not shown yet) has no bounds, as in NGUI, and stays where it is.
	public void ResetPosition()
	{
		if (panel == null) return;
		Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(transform);
		if (bounds.size == Vector3.zero) return;
		Vector4 clip = panel.finalClipRegion;
		Vector3 offset = new Vector3(clip.x - clip.z * 0.5f - bounds.min.x, clip.y + clip.w * 0.5f - bounds.max.y, 0f);
		if (bounds.size.x <= clip.z) offset.x = 0f;
		MoveAlongMovement(offset);
	}

	// Moves the content back inside the clipped region where it shows an empty edge; true when it moved.
	public bool RestrictWithinBounds(bool instant)
	{
		return RestrictWithinBounds(instant, true, true);
	}

	// The same along the axes given only.
	public bool RestrictWithinBounds(bool instant, bool horizontal, bool vertical)
	{
		if (panel == null) return false;
		Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(transform);
		if (bounds.size == Vector3.zero) return false;
		Vector4 clip = panel.finalClipRegion;
		Vector3 offset = new Vector3(horizontal ? AxisOffset(bounds.min.x, bounds.max.x, clip.x - clip.z * 0.5f, clip.x + clip.z * 0.5f, true) : 0f, vertical ? AxisOffset(bounds.min.y, bounds.max.y, clip.y - clip.w * 0.5f, clip.y + clip.w * 0.5f, false) : 0f, 0f);
		if (offset.sqrMagnitude < 0.0001f) return false;
		MoveRelative(offset);
		return true;
	}

	// Content smaller than the region keeps to its start: the left edge across, the top edge down.
	static float AxisOffset(float contentMin, float contentMax, float regionMin, float regionMax, bool startAtMin)
	{
		if (contentMax - contentMin <= regionMax - regionMin) return startAtMin ? regionMin - contentMin : regionMax - contentMax;
		if (contentMin > regionMin) return regionMin - contentMin;
		if (contentMax < regionMax) return regionMax - contentMax;
		return 0f;
	}
}
