// Stand-in for the A* Pathfinding Project's dynamic obstacle: when its collider moves, turns off or is asked to, the nodes it covered and covers are checked again.
using UnityEngine;

public class DynamicGridObstacle : MonoBehaviour
{
	public float updateError = 1f;

	Collider m_Collider;
	Bounds m_PreviousBounds;

	void Start()
	{
		m_Collider = GetComponent<Collider>();
		UpdateBounds();
	}

	void Update()
	{
		if (m_Collider == null || !m_Collider.enabled || AstarPath.s_Active == null) return;
		Bounds bounds = m_Collider.bounds;
		if ((bounds.min - m_PreviousBounds.min).sqrMagnitude > updateError * updateError
			|| (bounds.max - m_PreviousBounds.max).sqrMagnitude > updateError * updateError)
		{
			DoUpdateGraphs();
		}
	}

	/// <summary>
	/// Remembers where the collider is now, so the next update also frees the nodes it leaves.
	/// </summary>
	public void UpdateBounds()
	{
		if (m_Collider == null) m_Collider = GetComponent<Collider>();
		if (m_Collider != null) m_PreviousBounds = m_Collider.bounds;
	}

	public void DoUpdateGraphs()
	{
		if (m_Collider == null) m_Collider = GetComponent<Collider>();
		if (m_Collider == null || AstarPath.s_Active == null) return;
		Bounds bounds = m_PreviousBounds;
		if (m_Collider.enabled)
		{
			bounds.Encapsulate(m_Collider.bounds);
			m_PreviousBounds = m_Collider.bounds;
		}
		AstarPath.s_Active.UpdateGraphs(bounds);
	}
}
