// Part of the NGUI stand-in: the base of widgets and panels, which both carry an alpha.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	// Where an edge is held: `relative` of the way across the target, moved by `absolute` pixels. The stand-in
	// keeps the values and moves no edge.
	[System.Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;
	}

	public AnchorPoint bottomAnchor = new AnchorPoint();

	public abstract float alpha { get; set; }

	// The nearest rectangle above this one.
	public UIRect parent
	{
		get
		{
			Transform above = transform.parent;
			return above != null ? NGUITools.FindInParents<UIRect>(above.gameObject) : null;
		}
	}

	// Nothing is drawn, so a frame has nothing to bring up to date.
	public void Update()
	{
	}
}
