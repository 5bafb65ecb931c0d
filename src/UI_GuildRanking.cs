using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// ギルドランキング
/// Lists the guilds of the current ranking event with their points, the time to the next event
/// and the player's guild's total toward the next total reward. A listed guild opens its info
/// screen through the guild screen.
/// </summary>
public class UI_GuildRanking : UI_GuildListBase
{
	[SerializeField]
	private UILabel m_LabelRemainTime;
	[SerializeField]
	private UILabel m_LabelTotalPoint;
	// イベントがないとき
	[SerializeField]
	private GameObject m_NoEventObject;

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
			SetupList(result.guildList, true);
			if (onComplete != null) onComplete();
		});
	}
}
