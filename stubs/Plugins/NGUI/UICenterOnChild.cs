// Part of the NGUI stand-in: centres a child of a scroll view in the clipped region and reports which.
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

	public void CenterOnImmediate(Transform target)
	{
		UIScrollView scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (target == null || scrollView == null || scrollView.panel == null) return;
		m_CenteredObject = target.gameObject;
		if (onStart != null) onStart(m_CenteredObject);
		Transform panelTransform = scrollView.panel.transform;
		Vector4 clip = scrollView.panel.finalClipRegion;
		Vector3 position = panelTransform.InverseTransformPoint(target.position);
		scrollView.MoveRelative(new Vector3(clip.x - position.x, clip.y - position.y, 0f));
	}
}
