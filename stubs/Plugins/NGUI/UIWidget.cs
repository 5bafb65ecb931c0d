// Part of the NGUI stand-in: a rectangle on screen with a colour, a depth, a size and a pivot.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	public static bool ForceUpdate;

	[SerializeField] protected Color m_Color = Color.white;
	[SerializeField] protected Pivot m_Pivot = Pivot.Center;
	[SerializeField] protected int m_Width = 100;
	[SerializeField] protected int m_Height = 100;
	[SerializeField] protected int m_Depth;

	public UIDrawCall drawCall;

	public Color color
	{
		get { return m_Color; }
		set { m_Color = value; }
	}

	public override float alpha
	{
		get { return m_Color.a; }
		set { m_Color.a = value; }
	}

	public int depth
	{
		get { return m_Depth; }
		set { m_Depth = value; }
	}

	public virtual int width
	{
		get { return m_Width; }
		set { m_Width = Mathf.Max(value, 2); }
	}

	public virtual int height
	{
		get { return m_Height; }
		set { m_Height = Mathf.Max(value, 2); }
	}

	public Pivot pivot
	{
		get { return m_Pivot; }
		set { m_Pivot = value; }
	}

	public Vector2 localSize
	{
		get { return new Vector2(width, height); }
	}

	// The share of the size that lies left of and below the pivot: (0, 0) for BottomLeft, (1, 1) for TopRight.
	Vector2 pivotOffset
	{
		get
		{
			int column = (int)m_Pivot % 3;
			int row = (int)m_Pivot / 3;
			return new Vector2(column * 0.5f, 1f - row * 0.5f);
		}
	}

	// Corners in the widget's own space: bottom left, top left, top right, bottom right.
	Vector3[] localCorners
	{
		get
		{
			Vector2 offset = pivotOffset;
			float left = -offset.x * width;
			float bottom = -offset.y * height;
			float right = left + width;
			float top = bottom + height;
			return new Vector3[] { new Vector3(left, bottom, 0f), new Vector3(left, top, 0f), new Vector3(right, top, 0f), new Vector3(right, bottom, 0f) };
		}
	}

	// The drawn area in the widget's own space: left, bottom, right, top.
	public Vector4 drawingDimensions
	{
		get
		{
			Vector3[] corners = localCorners;
			return new Vector4(corners[0].x, corners[0].y, corners[2].x, corners[2].y);
		}
	}

	public Vector3[] worldCorners
	{
		get
		{
			Vector3[] corners = localCorners;
			for (int i = 0; i < corners.Length; i++)
			{
				corners[i] = transform.TransformPoint(corners[i]);
			}
			return corners;
		}
	}

	public virtual void MakePixelPerfect()
	{
		Vector3 position = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(position.x), Mathf.Round(position.y), position.z);
	}
}
