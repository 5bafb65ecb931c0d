using UnityEngine;

/// <summary>
/// エリアのローカルイベント用バナー. The area map shows it only while the map is in front.
/// </summary>
public class UI_EventBanner : MonoBehaviour
{
	[SerializeField]
	private GameObject m_BannerObject;

	public void SetEnable(bool enable)
	{
		m_BannerObject.SetActive(enable);
	}
}
