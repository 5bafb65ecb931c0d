using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// ギルド一覧(基本クラス)
/// Lists guilds as UI_GuildListItem rows in the grid; a listed guild opens its info screen
/// through the guild screen.
/// </summary>
public class UI_GuildListBase : MonoBehaviour
{
	[SerializeField]
	private UIGrid m_Grid;
	[SerializeField]
	private UIScrollView m_ScrollView;

	/// <summary>
	/// ギルド画面を閉じるとき
	/// </summary>
	public Action<bool> m_OnClose;

	protected GameObject m_GuildObj;
	private List<UI_GuildListItem> m_Items = new List<UI_GuildListItem>();

	protected void SetupList(List<GuildInfoModel.Param> guildList, bool isShowPoint)
	{
		foreach (var item in m_Items)
		{
			DestroyImmediate(item.gameObject);
		}
		m_Items.Clear();
		foreach (var guildInfo in guildList)
		{
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_GuildListItem")) as GameObject;
			obj.transform.parent = m_Grid.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			UI_GuildListItem item = obj.GetComponent<UI_GuildListItem>();
			item.Open(guildInfo, isShowPoint);
			item.m_OnButton = OnSelectItem;
			m_Items.Add(item);
		}
		m_Grid.Reposition();
		m_ScrollView.ResetPosition();
	}

	/// <summary>
	/// リストのギルドを選択した時: the guild is fetched and shown by the guild screen.
	/// </summary>
	private void OnSelectItem(UI_GuildListItem item)
	{
		GuildShowSendParam param = new GuildShowSendParam();
		param.guildId = item.m_guildInfo.id;
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<GuildShowSendParam, GuildShowModel>(GuildShowModel.URL, param, (GuildShowModel ret) =>
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			if (ret.Error != App.Network.Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
				return;
			}
			m_GuildObj.GetComponent<UI_Guild>().OpenGuild(ret.result, m_GuildObj);
		});
	}

	//	閉じるボタン.
	private void OnCloseButton(GameObject buttonObj)
	{
		if (m_OnClose != null)
		{
			m_OnClose(false);
		}
	}
}
