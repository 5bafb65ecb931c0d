using UnityEngine;

/// <summary>
/// カメラとの距離で拡大率を変える
/// The camera's distance, taken relative to the distance when the object first has a camera, is
/// mapped from [m_CameraDistanceMin, m_CameraDistanceMax] onto a scale rate from m_ScaleRateMin up
/// to 1 (near is small). The rate applies to the axes that m_AxisIdentity leaves at 0; the axis it
/// names keeps its starting scale. Without a camera the starting scale is kept.
/// </summary>
public class CameraDistanceScale : MonoBehaviour
{
	public Camera m_Camera;
	public float m_CameraDistanceMin = 0.5f;
	public float m_CameraDistanceMax = 1.5f;
	public Vector3 m_AxisIdentity = Vector3.zero;
	public float m_ScaleRateMin = 0.2f;

	private Vector3 m_BaseScale;
	private float m_BaseDistance;

	void Awake()
	{
		m_BaseScale = transform.localScale;
	}

	void LateUpdate()
	{
		if (m_Camera == null)
		{
			transform.localScale = m_BaseScale;
			return;
		}
		float distance = Vector3.Distance(m_Camera.transform.position, transform.position);
		if (m_BaseDistance <= 0f)
		{
			m_BaseDistance = distance;
		}
		float t = Mathf.InverseLerp(m_CameraDistanceMin, m_CameraDistanceMax, m_BaseDistance > 0f ? distance / m_BaseDistance : 1f);
		float rate = Mathf.Lerp(m_ScaleRateMin, 1f, t);
		transform.localScale = new Vector3(
			m_AxisIdentity.x != 0f ? m_BaseScale.x : m_BaseScale.x * rate,
			m_AxisIdentity.y != 0f ? m_BaseScale.y : m_BaseScale.y * rate,
			m_AxisIdentity.z != 0f ? m_BaseScale.z : m_BaseScale.z * rate);
	}
}
