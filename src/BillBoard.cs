using UnityEngine;

/// <summary>
/// 常にカメラの方を向く. Without a camera the object keeps its rotation.
/// </summary>
public class BillBoard : MonoBehaviour
{
	public Camera m_Camera;

	void LateUpdate()
	{
		if (m_Camera == null)
		{
			return;
		}
		transform.rotation = m_Camera.transform.rotation;
	}
}
