// Part of the touch-gesture plug-in stand-in: the component that turns the pointer (Input's mouse) into touch, tap, drag and swipe events; a pinch needs two fingers, so the host and the tests raise it with RaisePinch.
using UnityEngine;

public class Gesture : MonoBehaviour
{
	public delegate void TouchHandler(Vector2 pos);
	public delegate void DragHandler(DragInfo info);
	public delegate void PinchHandler(PinchInfo info);
	public delegate void SwipeHandler(SwipeInfo info);

	// While held, every frame.
	public static event TouchHandler onTouchE;
	public static event TouchHandler onTouchDownE;
	public static event TouchHandler onTouchUpE;
	// Released soon without moving.
	public static event TouchHandler onShortTapE;
	public static event DragHandler onDraggingStartE;
	public static event DragHandler onDraggingE;
	public static event DragHandler onDraggingEndE;
	public static event PinchHandler onPinchE;
	// Released soon after a long quick move.
	public static event SwipeHandler onSwipeE;

	// Pixels the finger moves before a touch becomes a drag.
	public float dragThreshold = 10f;
	public float shortTapTime = 0.3f;
	public float swipeTime = 0.5f;
	public float swipeMinDistance = 50f;

	private Vector2 m_StartPos;
	private Vector2 m_LastPos;
	private float m_StartTime;
	private bool m_IsDragging;

	public static void RaisePinch(float magnitude)
	{
		onPinchE?.Invoke(new PinchInfo(magnitude));
	}

	void Update()
	{
		Vector2 pos = Input.mousePosition;
		if (Input.GetMouseButtonDown(0))
		{
			m_StartPos = m_LastPos = pos;
			m_StartTime = Time.time;
			m_IsDragging = false;
			onTouchDownE?.Invoke(pos);
		}
		if (Input.GetMouseButton(0))
		{
			onTouchE?.Invoke(pos);
			if (!m_IsDragging && (pos - m_StartPos).magnitude >= dragThreshold)
			{
				m_IsDragging = true;
				onDraggingStartE?.Invoke(new DragInfo(m_StartPos));
			}
			if (m_IsDragging && pos != m_LastPos)
			{
				onDraggingE?.Invoke(new DragInfo(pos));
			}
			m_LastPos = pos;
		}
		if (Input.GetMouseButtonUp(0))
		{
			onTouchUpE?.Invoke(pos);
			float duration = Time.time - m_StartTime;
			if (m_IsDragging)
			{
				m_IsDragging = false;
				onDraggingEndE?.Invoke(new DragInfo(pos));
				if (duration <= swipeTime && (pos - m_StartPos).magnitude >= swipeMinDistance)
				{
					onSwipeE?.Invoke(new SwipeInfo(pos - m_StartPos));
				}
			}
			else if (duration <= shortTapTime)
			{
				onShortTapE?.Invoke(pos);
			}
		}
	}
}
