// Part of the NGUI stand-in: centres a child of a scroll view in the clipped region, along the axes the scroll view
// moves, when shown and when a drag of the scroll view is released, and reports which.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	// Runs when centring on a child starts.
	public OnCenterCallback onStart;

	GameObject m_CenteredObject;

	public GameObject centeredObject
	{
		get { return m_CenteredObject; }
	}

	void OnEnable()
	{
		Recenter();
	}

	void OnDragFinished()
	{
		if (enabled) Recenter();
	}

	// Centres on the active child nearest the centre of the clipped region.
	void Recenter()
	{
		UIScrollView scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (scrollView == null || scrollView.panel == null) return;
		scrollView.onDragFinished = OnDragFinished;
		Vector4 clip = scrollView.panel.finalClipRegion;
		Vector3 centre = scrollView.panel.transform.TransformPoint(new Vector3(clip.x, clip.y, 0f));
		Transform nearest = null;
		foreach (Transform child in transform)
		{
			if (child.gameObject.activeSelf && (nearest == null || (child.position - centre).sqrMagnitude < (nearest.position - centre).sqrMagnitude)) nearest = child;
		}
		CenterOnImmediate(nearest);
	}

	public void CenterOnImmediate(Transform target)
	{
		UIScrollView scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (target == null || scrollView == null || scrollView.panel == null) return;
		m_CenteredObject = target.gameObject;
		if (onStart != null) onStart(m_CenteredObject);
		Transform panelTransform = scrollView.panel.transform;
		Vector4 clip = scrollView.panel.finalClipRegion;
		Vector3 position = panelTransform.InverseTransformPoint(target.position);
		scrollView.MoveAlongMovement(new Vector3(clip.x - position.x, clip.y - position.y, 0f));
	}
}
