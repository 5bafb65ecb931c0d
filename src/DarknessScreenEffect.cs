using UnityEngine;

/// <summary>
/// 暗闇状態の画面効果
/// A dark overlay with a hole around the owner: the hole's size follows OnUpdateDarkness (large is
/// open, small is dark) and it follows the owner on screen. OnCompleteRemove ends it.
/// </summary>
public class DarknessScreenEffect : MonoBehaviour
{
	[HideInInspector]
	public UIPanel parentPanel;
	[HideInInspector]
	public Character owner;

	void LateUpdate()
	{
		if (owner == null || !Singleton<CameraManager>.IsValid())
		{
			return;
		}
		// 所有者の画面上の位置へ
		Vector3 viewportPos = Singleton<CameraManager>.I.root3D.WorldToViewportPoint(owner.transform.position);
		Vector3 pos = Singleton<CameraManager>.I.root2D.ViewportToWorldPoint(viewportPos);
		pos.z = transform.position.z;
		transform.position = pos;
	}

	/// <summary>
	/// 暗闇の穴の大きさ
	/// </summary>
	void OnUpdateDarkness(float scale)
	{
		transform.localScale = new Vector3(scale, scale, 1f);
	}

	void OnCompleteRemove()
	{
		Destroy(gameObject);
	}
}
