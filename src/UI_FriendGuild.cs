/*
 * Open builds the guild info panel once under m_InfoParent and reopens it on later calls. Both the
 * panel's own close and this screen's close button end in Close, which reports once and then
 * destroys this object.
 */
using UnityEngine;
using System;

/// <summary>
/// 他のギルドの情報画面
/// Shows another guild (UI_GuildShowInfo in Join mode) with a close button; joining or closing
/// reports through m_OnClose.
/// </summary>
public class UI_FriendGuild : MonoBehaviour
{
	[SerializeField]
	private GameObject m_InfoParent;

	public Action<bool> m_OnClose;

	private UI_GuildShowInfo m_GuildShowInfo;

	public void Open(GuildShowModel.Param guildShowInfo, GameObject guildObj)
	{
		if (m_GuildShowInfo == null)
		{
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_GuildShowInfo")) as GameObject;
			obj.transform.parent = m_InfoParent.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			m_GuildShowInfo = obj.GetComponent<UI_GuildShowInfo>();
			m_GuildShowInfo.m_OnClose = Close;
		}
		m_GuildShowInfo.Open(UI_GuildShowInfo.ViewMode.Join, guildObj, guildShowInfo.baseInfo, false, UserGuildInfoModel.UserGuildRole.Member);
	}

	private void Close(bool isFinish)
	{
		if (m_OnClose != null)
		{
			// The field is cleared before the call, so the callback runs at most once even if
			// Close is reached again from inside it.
			var onClose = m_OnClose;
			m_OnClose = null;
			onClose(isFinish);
		}
		Destroy(gameObject);
	}

	void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
		case "Button Close":
			Close(false);
			break;
		}
	}
}
