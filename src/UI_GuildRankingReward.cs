/*
 * Open fetches the reward list for one ranking id and keeps it in m_RewardList, and both tabs then
 * rebuild their rows from that stored copy without a new request. A tab switch first destroys the
 * rows tracked in m_Items, then adds one cloned row per reward entry through AddRow, and finally
 * repositions the grid and resets the scroll. Until the response arrives, only the close button
 * does anything.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// ギルドランキング報酬一覧
/// Two tabs list the rewards of a ranking event: by rank range and by total points. Each row shows
/// its condition and a box icon whose dialog lists the rewards (a single reward shows as its own
/// icon). Close calls m_OnClose.
/// </summary>
public class UI_GuildRankingReward : MonoBehaviour
{
	[SerializeField]
	private UIGrid m_Grid;
	[SerializeField]
	private UIScrollView m_ScrollView;
	// 1行のひな形: a UILabel for the condition and a child named "Icon" for the reward icon.
	[SerializeField]
	private GameObject m_ItemTemplate;
	[SerializeField]
	private UISprite m_TabRankingButton;
	[SerializeField]
	private UISprite m_TabTotalButton;

	public Action m_OnClose;

	private GuildRankingRewardListModel.Param m_RewardList;
	private List<GameObject> m_Items = new List<GameObject>();

	public void Open(int rankingId)
	{
		// The template stays hidden so that only its clones show in the grid, and AddRow activates
		// each clone.
		m_ItemTemplate.SetActive(false);
		GuildRankingRewardListSendParam param = new GuildRankingRewardListSendParam();
		param.rankingId = rankingId;
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<GuildRankingRewardListSendParam, GuildRankingRewardListModel>(GuildRankingRewardListModel.URL, param, (GuildRankingRewardListModel ret) =>
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			if (ret.Error != App.Network.Error.None)
			{
				// On a failed request, dismissing the dialog closes the whole screen, because
				// without a list the tabs would stay empty.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (sel) => Close());
				return;
			}
			m_RewardList = ret.result;
			ShowRanking();
		});
	}

	private void ShowRanking()
	{
		m_TabRankingButton.spriteName = "tab_on";
		m_TabTotalButton.spriteName = "tab_off";
		ClearList();
		foreach (var reward in m_RewardList.rankingRewardList)
		{
			// A range of one rank shows just that rank. For example, fromRank 3 and toRank 3 give
			// "3", while 4 and 10 give "4-10".
			string condition = reward.fromRank == reward.toRank ? reward.fromRank.ToString() : string.Format("{0}-{1}", reward.fromRank, reward.toRank);
			AddRow(condition, reward.boxRarity, reward.rewards);
		}
		m_Grid.Reposition();
		m_ScrollView.ResetPosition();
	}

	private void ShowTotal()
	{
		m_TabRankingButton.spriteName = "tab_off";
		m_TabTotalButton.spriteName = "tab_on";
		ClearList();
		foreach (var reward in m_RewardList.totalRewardList)
		{
			AddRow(string.Format("{0}pt {1}", reward.point, reward.rewardName), reward.boxRarity, reward.rewards);
		}
		m_Grid.Reposition();
		m_ScrollView.ResetPosition();
	}

	private void AddRow(string condition, int boxRarity, List<GlobalDataManager.Item> rewards)
	{
		GameObject obj = Instantiate(m_ItemTemplate) as GameObject;
		obj.transform.parent = m_Grid.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;
		obj.SetActive(true);
		obj.GetComponentInChildren<UILabel>().text = condition;

		var iconObj = Instantiate(Resources.Load("UI/Prefabs/UI_TownMissionIcon")) as GameObject;
		iconObj.transform.parent = obj.transform.Find("Icon");
		iconObj.transform.localPosition = Vector3.zero;
		iconObj.transform.localScale = Vector3.one;
		var icon = iconObj.GetComponent<UI_TownMissionIcon>();
		// A nonzero boxRarity shows a box whose dialog lists every reward. A rarity of 0 shows the
		// first reward's own icon instead. With rarity 0 and an empty list, the icon is added but
		// never set.
		if (boxRarity != 0)
		{
			icon.setSumIcon(boxRarity);
			icon.setDialogInfo(condition, string.Empty, rewards, null);
		}
		else if (rewards.Count > 0)
		{
			icon.setIcon(rewards[0], true);
		}
		m_Items.Add(obj);
	}

	/// <summary>
	/// DestroyImmediate removes the old rows at once, so the Reposition that runs later in the same
	/// frame lays out only the new rows.
	/// </summary>
	private void ClearList()
	{
		foreach (var item in m_Items)
		{
			DestroyImmediate(item);
		}
		m_Items.Clear();
	}

	private void Close()
	{
		if (m_OnClose != null)
		{
			m_OnClose();
		}
	}

	void OnButton(GameObject buttonObj)
	{
		// m_RewardList is still null while the request is pending or after it has failed, so tab
		// presses are ignored until then.
		if (m_RewardList == null && buttonObj.name != "Button Close")
		{
			return;
		}
		switch (buttonObj.name)
		{
		case "Button Tab Ranking":
			ShowRanking();
			break;
		case "Button Tab Total":
			ShowTotal();
			break;
		case "Button Close":
			Close();
			break;
		}
	}
}
