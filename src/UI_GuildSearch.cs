using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// ギルド検索
/// Searches guilds by name (two letters or more; empty lists them all) or by the advanced
/// conditions, and lists them; a listed guild opens its info screen through the guild screen.
/// </summary>
public class UI_GuildSearch : UI_GuildListBase
{
	[SerializeField]
	private UIInput m_InputName;
	[SerializeField]
	private GameObject m_AdvancedSearchParent;

	private bool m_IsForJoin;
	private AdvGuildSearchParams m_SearchParams = new AdvGuildSearchParams();

	void Awake()
	{
		m_SearchParams.minLevel = 1;
		m_SearchParams.maxLevel = 100;
		m_SearchParams.minRank = 1;
		m_SearchParams.maxRank = 100;
		m_SearchParams.acceptType = GuildInfoModel.GuildAcceptType.Public;
	}

	/// <summary>
	/// 開く. isForJoin is true when the player has no guild and searches one to join.
	/// </summary>
	public void Open(bool isForJoin, GameObject guildObj)
	{
		m_IsForJoin = isForJoin;
		m_GuildObj = guildObj;
		m_SearchParams.forJoin = isForJoin ? 1 : 0;
	}

	/// <summary>
	/// 検索. isAdvanced uses the advanced conditions; otherwise the name in the input.
	/// </summary>
	public void RequestSearchGuild(bool isAdvanced, Action onComplete)
	{
		GuildSearchSendParam param = new GuildSearchSendParam();
		param.forJoin = m_IsForJoin ? 1 : 0;
		if (isAdvanced)
		{
			param.minRank = m_SearchParams.minRank;
			param.maxRank = m_SearchParams.maxRank;
			param.minLevel = m_SearchParams.minLevel;
			param.maxLevel = m_SearchParams.maxLevel;
			param.isActive = m_SearchParams.isActive;
			param.acceptType = (int)m_SearchParams.acceptType;
			param.country = m_SearchParams.country;
		}
		else
		{
			param.name = m_InputName.value;
		}

		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<GuildSearchSendParam, GuildSearchModel>(GuildSearchModel.URL, param, (GuildSearchModel ret) =>
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			if (ret.Error != App.Network.Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
				return;
			}
			SetupList(ret.result.guildList, false);
			if (onComplete != null) onComplete();
		});
	}

	//	検索ボタン.
	private void OnSearchButton(GameObject buttonObj)
	{
		string name = m_InputName.value;
		if (!string.IsNullOrEmpty(name) && !GuildInfoHelper.CheckGuildSearch(name))
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_NAME_INPUT_ERROR), null, false);
			return;
		}
		RequestSearchGuild(false, null);
	}

	//	詳細検索ボタン.
	private void OnAdvancedSearchButton(GameObject buttonObj)
	{
		GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_GuildAdvancedSearch")) as GameObject;
		obj.transform.parent = m_AdvancedSearchParent.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;
		UI_GuildAdvancedSearch advancedSearch = obj.GetComponent<UI_GuildAdvancedSearch>();
		advancedSearch.m_OnClose = () =>
		{
			Destroy(obj);
		};
		advancedSearch.m_OnSearch = (searchParams) =>
		{
			m_SearchParams = searchParams;
			Destroy(obj);
			RequestSearchGuild(true, null);
		};
		advancedSearch.Open(m_SearchParams);
	}
}
