/*
 * Opens the difficulty list for either a normal mission or an event mission. The event path first
 * sets the news button and an optional background image on the portal's info panel. It then wraps
 * the event's locationId and name in a plain Mission. Cancel hides those extras, plays an out
 * transition and returns to the coop top when it ends. OnButton opens the stored news link.
 */
using UnityEngine;

public class UI_PortalDifficultMenu : MonoBehaviour
{
	[SerializeField]
	private UI_PortalDifficultListMenu difficultListMenu;

	public UI_Portal Owner { get; set; }

	#region EventMission
	private string m_LinkUrl;
	private bool m_IsNextPlaceEvent = false;
	#endregion EventMission

	public void Awake ()
	{

	}

	public void Open(CoopQuestModel.Mission mission)
	{
		Close();

		// Portal is assigned before the list's Open, which reads Portal to find the quests.
		difficultListMenu.Portal = Owner;
		difficultListMenu.Owner = gameObject;
		difficultListMenu.Open(mission);
	}

	#region EventMission
	public void Open(CoopQuestModel.EventMission eventMission)
	{
		// Reset on every open so an earlier event's link cannot carry over.
		m_LinkUrl = string.Empty;
		if (!string.IsNullOrEmpty(eventMission.newsUrl))
		{
			m_LinkUrl = eventMission.newsUrl;
			Owner.OpenButtonNews();
		}
		else
		{
			Owner.CloseButtonNews();
		}
		
		if(eventMission.hasBgImg())
		{
			Singleton<ResourceManager>.I.LoadAsyncRequest(eventMission.GetImageAssetPath(), this, (asset) =>
			{
				if (asset != null)
				{
					// The image is loaded asynchronously, so the background appears only later and
					// only if an asset came back.
					Owner.m_DifficultInfo.m_TextureImage.mainTexture = asset.asset as Texture2D;
					Owner.m_DifficultInfo.m_LocationImageBG.SetActive(true);
				}
			}, true, false, true);
		}
		
		m_IsNextPlaceEvent = true;
		Open(
		new CoopQuestModel.Mission()
		{
			locationId = eventMission.locationId,
			name = eventMission.name,
		}
		);
	}
	#endregion EventMission

	public void Close()
	{
		if (null != difficultListMenu)
		{
			difficultListMenu.Close();
		}
	}

	private void OnButtonCancel()
	{
		Owner.m_DifficultInfo.m_LocationImageBG.SetActive(false);
		Owner.CloseButtonNews();
		
		var anim = UI_PortalCounter.Anim.Normal_Out;

		// A selection with an event mission and no normal mission plays Take_0012; everything else
		// plays Normal_Out.
		if (Owner.SelectEventMission != null && Owner.SelectMission == null)
		{
			// イベントクエストキャンセル演出
			anim = UI_PortalCounter.Anim.Take_0012;
		}

		Close();
		// OnFadeOutBlackBG receives the clip's normalized time each frame, then the coop top opens
		// once the clip ends.
		Owner.PortalCount.Play(anim, Owner.OnFadeOutBlackBG, () =>
		{
			Owner.OnSelectCoopTop();
		});
	}
	
	public void OnButton(GameObject buttonObj)
	{
		if (string.IsNullOrEmpty (m_LinkUrl))
		{
			return;
		}

		// The stored path is appended to NetworkManager.APP_HOST before being handed to
		// NotificationManager.
		Singleton<NotificationManager>.I.Open(Singleton<NotificationManager>.I.ReplaceUrl(NetworkManager.APP_HOST + m_LinkUrl), null);
	}
}
