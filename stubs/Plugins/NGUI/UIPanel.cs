// Part of the NGUI stand-in: a group of widgets with an optional clipping region. Nothing is drawn, so
// refreshing the draw calls has nothing to do.
using UnityEngine;

public class UIPanel : UIRect
{
	[SerializeField] float m_Alpha = 1f;
	[SerializeField] int m_Depth;
	// x and y give the centre of the clipped region, z and w its size; a size of 0 clips nothing.
	[SerializeField] Vector4 m_ClipRange;
	[SerializeField] Vector2 m_ClipOffset;

	public override float alpha
	{
		get { return m_Alpha; }
		set { m_Alpha = Mathf.Clamp01(value); }
	}

	public int depth
	{
		get { return m_Depth; }
		set { m_Depth = value; }
	}

	public Vector4 baseClipRegion
	{
		get { return m_ClipRange; }
		set { m_ClipRange = value; }
	}

	// Moved by scroll views opposite to the content, so the clipped region stays where it is on screen.
	public Vector2 clipOffset
	{
		get { return m_ClipOffset; }
		set { m_ClipOffset = value; }
	}

	// The region in the panel's own space: the base region moved by the offset.
	internal Vector4 finalClipRegion
	{
		get { return new Vector4(m_ClipRange.x + m_ClipOffset.x, m_ClipRange.y + m_ClipOffset.y, width, height); }
	}

	public float width
	{
		get { return m_ClipRange.z > 0f ? m_ClipRange.z : ScreenSize().x; }
	}

	public float height
	{
		get { return m_ClipRange.w > 0f ? m_ClipRange.w : ScreenSize().y; }
	}

	public void SetDirty()
	{
	}

	public void Refresh()
	{
	}

	// Without clipping a panel spans the screen, in the virtual pixels of its UIRoot.
	Vector2 ScreenSize()
	{
		UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
		if (root == null || Screen.height <= 0) return new Vector2(Screen.width, Screen.height);
		return new Vector2((float)Screen.width * root.manualHeight / Screen.height, root.manualHeight);
	}
}
