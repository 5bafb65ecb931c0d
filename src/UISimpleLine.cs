/*
 * A line drawn with a texture from this object to m_PointEnd: each frame it is turned toward the
 * end point and its texture is stretched to the distance. The owner colours it through
 * m_UITexture and grows it in by its y scale.
 */
using UnityEngine;

public class UISimpleLine : MonoBehaviour {
	public UITexture m_UITexture;
	public Transform m_PointEnd;

	void LateUpdate () {
		if (m_PointEnd == null || transform.parent == null) {
			return;
		}
		Vector3 start = transform.parent.InverseTransformPoint(transform.position);
		Vector3 end = transform.parent.InverseTransformPoint(m_PointEnd.position);
		Vector3 diff = end - start;
		diff.z = 0;
		// 線の向き: the texture's up axis points at the end.
		float angle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg - 90f;
		transform.localRotation = Quaternion.Euler(0, 0, angle);
		m_UITexture.height = Mathf.Max(1, (int)diff.magnitude);
	}
}
