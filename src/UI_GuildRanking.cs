using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// ギルドランキング
/// Lists the guilds of the current ranking event with their points, the time to the next event
/// and the player's guild's total toward the next total reward. A listed guild opens its info
/// screen through the guild screen.
/// </summary>
public class UI_GuildRanking : MonoBehaviour
{
	[SerializeField]
	private UIGrid m_Grid;
	[SerializeField]
	private UIScrollView m_ScrollView;
	[SerializeField]
	private UILabel m_LabelRemainTime;
	[SerializeField]
	private UILabel m_LabelTotalPoint;
	// イベントがないとき
	[SerializeField]
	private GameObject m_NoEventObject;

	/// <summary>
	/// ギルド画面を閉じるとき
	/// </summary>
	public Action<bool> m_OnClose;

	private GameObject m_GuildObj;
	private List<UI_GuildListItem> m_Items = new List<UI_GuildListItem>();

	/// <summary>
	/// 開く. isForJoin is true when the player has no guild.
	/// </summary>
	public void Open(bool isForJoin, GameObject guildObj)
	{
		m_GuildObj = guildObj;
		m_LabelTotalPoint.gameObject.SetActive(!isForJoin);
	}

	/// <summary>
	/// ランキングの取得
	/// </summary>
	public void RequestRankingList(Action onComplete)
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<GuildRankingListSendParam, GuildRankingListModel>(GuildRankingListModel.URL, new GuildRankingListSendParam(), (GuildRankingListModel ret) =>
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			if (ret.Error != App.Network.Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
				return;
			}
			var result = ret.result;
			m_NoEventObject.SetActive((GuildInfoHelper.GuildEventStatus)result.eventStatus == GuildInfoHelper.GuildEventStatus.NotOpen);
			m_LabelRemainTime.text = result.remainTime;
			m_LabelTotalPoint.text = string.Format("{0}/{1}", result.nextTotalReward.currentPoint, result.nextTotalReward.point);
			SetupList(result.guildList);
			if (onComplete != null) onComplete();
		});
	}

	private void SetupList(List<GuildInfoModel.Param> guildList)
	{
		foreach (var item in m_Items)
		{
			Destroy(item.gameObject);
		}
		m_Items.Clear();
		foreach (var guildInfo in guildList)
		{
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_GuildListItem")) as GameObject;
			obj.transform.parent = m_Grid.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			UI_GuildListItem item = obj.GetComponent<UI_GuildListItem>();
			item.Open(guildInfo, true);
			item.m_OnButton = OnSelectItem;
			m_Items.Add(item);
		}
		m_Grid.Reposition();
		m_ScrollView.ResetPosition();
	}

	/// <summary>
	/// リストのギルドを選択した時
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
