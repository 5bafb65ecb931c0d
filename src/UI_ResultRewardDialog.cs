/*
 * Lists everything the quest result gave (quest, area, sub-mission, first matching and co-op
 * rewards), one row an icon with its count. Open calls onOpen as the dialog appears; OK calls
 * onComplete with false and Retry with true.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UI_ResultRewardDialog : MonoBehaviour {

	/// <summary>
	/// One row: num is the count shown with the icon. CreateData leaves message empty, so rows
	/// built in this class show no text unless a caller sets it.
	/// </summary>
	public class ListItemData {
		public int num = 0;
		public UI_PresentIcon.IconInfo iconInfo = new UI_PresentIcon.IconInfo();
		public string message = string.Empty;
	}

	[SerializeField]
	private GameObject m_ContentObj;
	[SerializeField]
	private GameObject m_ListRoot;
	[SerializeField]
	private float m_ListItemHeight = 120f;
	[SerializeField]
	private UILabel m_NoItemLabel;

	/// <summary>
	/// Rows made by Open; Close destroys them and clears the list.
	/// </summary>
	private List<UI_ResultRewardListItem> m_ListItems = new List<UI_ResultRewardListItem>();
	/// <summary>
	/// Close takes it out and nulls it before invoking it, so one Open yields at most one callback
	/// even if OK and Retry are both hit.
	/// </summary>
	private Action<bool> m_OnComplete;

	public void Open(QuestCompleteModel.ResultReward rewards, Action onOpen, Action<bool> onComplete) {
		m_OnComplete = onComplete;
		gameObject.SetActive(true);

		// Rows follow this fixed source order, and within each source the order AddRewards uses:
		// money, aether, crystal, elite, then cards, weapons, accessories, items, ornaments.
		List<ListItemData> dataList = new List<ListItemData>();
		AddRewards(dataList, rewards.questRewards);
		AddRewards(dataList, rewards.areaRewards);
		AddRewards(dataList, rewards.subMissionAllClearRewards);
		AddRewards(dataList, rewards.firstMatchingRewards);
		AddRewards(dataList, rewards.multiplayRewards);

		// The empty label shows only when no source added a row: each was null, invalid, or had no
		// positive amounts and empty lists.
		m_NoItemLabel.gameObject.SetActive(dataList.Count == 0);
		for (int i = 0; i < dataList.Count; i++) {
			var itemObject = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_ResultRewardListItem")) as GameObject;
			itemObject.transform.parent = m_ListRoot.transform;
			// Rows stack downward; row i sits at y = -i × m_ListItemHeight, e.g. the third row (i
			// = 2) at -240 with the default 120.
			itemObject.transform.localPosition = Vector3.down * m_ListItemHeight * i;
			itemObject.transform.localScale = Vector3.one;
			var item = itemObject.GetComponent<UI_ResultRewardListItem>();
			item.SetItem(dataList[i]);
			m_ListItems.Add(item);
		}

		// onOpen runs after the rows exist but before the scale-in tween starts.
		if (onOpen != null) {
			onOpen();
		}
		// ScaleFrom grows the content from zero scale back to its current local scale over 0.3 s.
		iTween.ScaleFrom(m_ContentObj, iTween.Hash("x", 0.0f, "y", 0.0f, "time", 0.3f, "islocal", true, "easetype", iTween.EaseType.easeInOutBounce));
	}

	// 報酬1つ分の行
	private static void AddRewards(List<ListItemData> dataList, QuestCompleteModel.RewardInfo reward) {
		// A null or invalid reward adds nothing; past this check each list is used with ForEach,
		// so a valid reward is expected to carry them all.
		if (reward == null || !reward.IsValid) {
			return;
		}
		// Currency rows are added only for positive amounts; zero or negative adds no row.
		if (reward.getMoney > 0) dataList.Add(CreateData(UI_PresentIcon.CreateGoldIconInfo(), reward.getMoney));
		if (reward.getAether > 0) {
			var info = new UI_PresentIcon.IconInfo();
			info.type = UI_PresentIcon.IconInfo.Type.Eather;
			dataList.Add(CreateData(info, reward.getAether));
		}
		if (reward.getCrystal > 0) dataList.Add(CreateData(UI_PresentIcon.CreateCrystalIconInfo(), reward.getCrystal));
		if (reward.getElite > 0) dataList.Add(CreateData(UI_PresentIcon.CreateEliteIconInfo(), reward.getElite));
		// Each card, weapon, accessory and ornament becomes its own row with count 1; items carry
		// their own num.
		reward.getCards.ForEach(card => dataList.Add(CreateData(UI_PresentIcon.ToIconInfo(card), 1)));
		reward.getWeapons.ForEach(weapon => dataList.Add(CreateData(UI_PresentIcon.ToIconInfo(weapon), 1)));
		reward.getAccessories.ForEach(accessory => dataList.Add(CreateData(UI_PresentIcon.ToIconInfo(accessory), 1)));
		reward.getItems.ForEach(item => dataList.Add(CreateData(UI_PresentIcon.ToIconInfo(item), item.num)));
		reward.getOrnaments.ForEach(ornament => {
			// Ornaments use a building icon keyed by the numeric bId.
			var info = UI_PresentIcon.CreateBuildingIconInfo();
			info.id = ornament.bId;
			dataList.Add(CreateData(info, 1));
		});
	}

	private static ListItemData CreateData(UI_PresentIcon.IconInfo iconInfo, int num) {
		var data = new ListItemData();
		data.iconInfo = iconInfo;
		data.num = num;
		return data;
	}

	private void Close(bool isRetry) {
		// Entries already destroyed compare equal to null under Unity and are skipped.
		m_ListItems.ForEach(x => {
			if (x != null) {
				GameObject.Destroy(x.gameObject);
			}
		});
		m_ListItems.Clear();
		if (m_OnComplete != null) {
			var onComplete = m_OnComplete;
			m_OnComplete = null;
			onComplete(isRetry);
		}
	}

	void OnButton(GameObject buttonObj) {
		switch (buttonObj.name) {
		case "Button OK":
			Close(false);
			break;
		case "Button Retry":
			Close(true);
			break;
		}
	}
}
