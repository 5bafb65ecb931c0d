/*
 * A location-list entry for an event. It shows the limit-time text, loads the banner
 * asynchronously and shows it only once loaded, and reports its event location when pressed. Its
 * quest status is always set to Normal.
 */
using UnityEngine;

/// <summary>
/// イベント場所リスト用
/// </summary>
public class UI_PortalEventLocationListItem : UI_PortalLocationListItemBase
{
	#region SerializeField
	[SerializeField]
	public UILabel m_LabelDate;
	[SerializeField]
	public UITexture m_TextureLabel;
	#endregion SerializeField
	private LocationEventModel.Param m_EventLocation;
	private System.Action<LocationEventModel.Param> m_OnButton;

	public void Open (LocationEventModel.Param eventLocation, System.Action<LocationEventModel.Param> onButton)
	{
		m_EventLocation = eventLocation;
		m_OnButton = onButton;

		// date
		m_LabelDate.text = m_EventLocation.limitTimeInfo;

		// banner ※すぐ消す.
		m_TextureLabel.gameObject.SetActive(false);
		// m_TextureLabel is checked again when the load finishes, in case the entry was destroyed
		// while the banner loaded.
		Singleton<ResourceManager>.I.LoadAsyncRequest
		(
			m_EventLocation.GetBannerImgPath (),
			this,
			(asset) =>
			{
				// 同時にオブジェクト削除されたらエラー落ちするので念のため.
				if (m_TextureLabel != null)
				{ 
					m_TextureLabel.mainTexture = (asset.asset as Texture2D);
					m_TextureLabel.gameObject.SetActive(true);
				}
			}, true, false, true
		);

		SetQuestStatus(QuestModel.Param.Status.Normal);
	}

	private void OnButton(GameObject buttonObj)
	{
		// Without a callback from Open, a press does nothing.
		if (null != m_OnButton)
		{
			m_OnButton(m_EventLocation);
		}
	}
}
