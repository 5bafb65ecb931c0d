/*
 * Shows the guild ranking result panel from a reward payload. Open displays the points gained,
 * builds an icon and progress bar for the next cumulative reward, and starts a coroutine that
 * lists the rewards already earned. The coroutine turns each earned reward into ListItemData rows:
 * one per card, weapon, item, accessory or ornament, plus one each for positive gold, crystal and
 * aether. It then instantiates one list item prefab per row. Ornament rows wait for town master
 * data to load, which is why the list is built in a coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_ResultGuildRanking : MonoBehaviour {

	/// <summary>
	/// One display row. num stays 0 for cards, weapons, accessories and ornaments and is set only
	/// for items and currency amounts.
	/// </summary>
	public class ListItemData {
		public int num = 0;
		public UI_PresentIcon.IconInfo iconInfo = new UI_PresentIcon.IconInfo();
		public string message = string.Empty;
	}
	
	[SerializeField]
	private GameObject m_ContentObj = null;
	[SerializeField]
	private UIPanel m_RankingRewardList = null;
	[SerializeField]
	private UILabel m_NoItemLabel = null;
	[SerializeField]
	private UILabel m_GetPointLabel = null;
	[SerializeField]
	private GameObject m_NextTotalRewardIconBgObj = null;
	[SerializeField]
	private UILabel m_NextTotalPointLabel = null;
	[SerializeField]
	private UISlider m_NextTotalRewardSlider = null;

	/// <summary>
	/// OnClickOkButton invokes this and then clears it, so each assigned callback runs at most
	/// once.
	/// </summary>
	public Action m_OnComplete = null;

	private List<ListItemData> m_ListItemDataList = new List<ListItemData>();
	private List<UI_ResultGuildRankingListItem> m_GuildRankingListItems = new List<UI_ResultGuildRankingListItem>();

	public QuestCompleteModel.GuildRankingReward m_GuildRankingReward = new QuestCompleteModel.GuildRankingReward();

	void Awake () {
	
	}
	
	void Start () {
	
	}
	
	void Update () {
	
	}

	public void Open( QuestCompleteModel.GuildRankingReward guildRankingReward ) {

		m_GuildRankingReward = guildRankingReward;

		// Points gained are the difference of the two totals, for example beforePoint 120 and
		// afterPoint 150 show "30".
		int addPoint = m_GuildRankingReward.afterPoint - m_GuildRankingReward.beforePoint;
		m_GetPointLabel.text = addPoint.ToString();

		var iconBgObj = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_TownMissionIcon")) as GameObject;
		iconBgObj.transform.parent = m_NextTotalRewardIconBgObj.transform;
		iconBgObj.transform.localPosition = Vector3.zero;
		iconBgObj.transform.localScale = Vector3.one;
		GlobalDataManager.Item rewardItem = new GlobalDataManager.Item();
		var uiTownMissionIcon = iconBgObj.GetComponent<UI_TownMissionIcon>();
		// A nonzero boxRarity shows a box icon that carries the whole reward list. Otherwise only
		// the first reward is shown as a single icon, and an empty list leaves the icon unset.
		if (m_GuildRankingReward.nextTotalReward.boxRarity != 0) {
			uiTownMissionIcon.setSumIcon(m_GuildRankingReward.nextTotalReward.boxRarity);
			uiTownMissionIcon.setDialogInfo(string.Empty, string.Empty, m_GuildRankingReward.nextTotalReward.rewards, null);
		} else if (0 < m_GuildRankingReward.nextTotalReward.rewards.Count) {
			rewardItem = m_GuildRankingReward.nextTotalReward.rewards[0];
			uiTownMissionIcon.setIcon(rewardItem, true);
		}

		// A zero target skips the division and leaves the label text unchanged. For example,
		// currentPoint 30 of point 120 shows "30/120" and a slider value of 0.25.
		if (m_GuildRankingReward.nextTotalReward.point != 0) {
			m_NextTotalPointLabel.text = m_GuildRankingReward.nextTotalReward.currentPoint + "/" + m_GuildRankingReward.nextTotalReward.point;
			m_NextTotalRewardSlider.value = (float)m_GuildRankingReward.nextTotalReward.currentPoint / (float)m_GuildRankingReward.nextTotalReward.point;
		} else {
			m_NextTotalRewardSlider.value = 0f;
		}

		// With no earned rewards, only the no-item label shows and no list is built.
		if (0 < m_GuildRankingReward.totalGuildRankingRewards.Count) {
			m_NoItemLabel.gameObject.SetActive(false);
			StartCoroutine(CreateRankingRewardList());
		} else {
			m_NoItemLabel.gameObject.SetActive(true);
		}



		// Grows the content in from zero width and height with a bouncing ease over 0.3 seconds.
		iTween.ScaleFrom (m_ContentObj, 
		                  iTween.Hash ("y",  0.0f,
		         	           "x", 0.0f, 
		                   	   "time", 0.3f, 
		                 	   "islocal", true,
		                  	   "easetype", iTween.EaseType.easeInOutBounce,
		                  	   "oncomplete", new Action<Vector3>( ( v ) => {
			       }
		       )));
	}

	/// <summary>
	/// Destroys the row objects created by CreateRankingRewardList. Entries whose objects are
	/// already destroyed compare equal to null in Unity and are skipped.
	/// </summary>
	public void DestroyRankingListItem() {

		m_GuildRankingListItems.ForEach( x => {
			if (x != null) {
				GameObject.Destroy( x.gameObject );
			}
		});
		m_GuildRankingListItems.Clear();
	}

	private IEnumerator CreateRankingRewardList() {

		DestroyRankingListItem();

		int rewardIndex = 0;
		// rewardsPoints is matched to rewards by position. Rewards past its length get the generic
		// message with no point value.
		foreach (QuestCompleteModel.RewardInfo reward in m_GuildRankingReward.totalGuildRankingRewards) {

			var message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.REWARD_GUILD_RANKING_TOTAL);
			if (rewardIndex < m_GuildRankingReward.rewardsPoints.Count) {
				var rewardPoint = m_GuildRankingReward.rewardsPoints[rewardIndex];
				message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.REWARD_GUILD_RANKING_TOTAL_POINT), rewardPoint);
			}

			// Waiting on each reward in turn keeps rows in reward order, including rows added
			// after an ornament load.
			yield return StartCoroutine( addListItemData( reward, message ) );

			rewardIndex++;
		}

		int index = 0;
		
		foreach(ListItemData listItemData in m_ListItemDataList) {
			var itemObject = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_ResultGuildRankingListItem")) as GameObject;
			itemObject.transform.parent = m_RankingRewardList.transform;
			itemObject.transform.localScale = Vector3.one;
			// Rows start at y 130 and step 170 units down, so the first three sit at 130, -40 and
			// -210.
			itemObject.transform.localPosition = Vector3.up * (65f * 2) + Vector3.down * (85f * 2) * index;

			var item = itemObject.GetComponent<UI_ResultGuildRankingListItem>();
			item.SetItem(listItemData);
			m_GuildRankingListItems.Add(item);
			index++;
		}

		yield break;
	}
	
	private IEnumerator addListItemData (QuestCompleteModel.RewardInfo rewardInfo, string message) 
	{
		// The order of these loops sets the row order within a reward: cards, weapons, items,
		// accessories, ornaments, then gold, crystal and aether.
		foreach (var getCard in rewardInfo.getCards) {
			var data = new ListItemData();
			data.iconInfo = UI_PresentIcon.ToIconInfo (getCard);
			data.message = message;
			m_ListItemDataList.Add (data);
		}
		foreach (var getWeapon in rewardInfo.getWeapons) {
			var data = new ListItemData();
			data.iconInfo = UI_PresentIcon.ToIconInfo (getWeapon);
			data.message = message;
			m_ListItemDataList.Add (data);
		}
		foreach (var getItem in rewardInfo.getItems) {
			var data = new ListItemData();
			data.iconInfo = UI_PresentIcon.ToIconInfo (getItem);
			data.message = message;
			data.num = getItem.num;
			m_ListItemDataList.Add (data);
		}
		foreach (var getAccessory in rewardInfo.getAccessories) {
			var data = new ListItemData();
			data.iconInfo = UI_PresentIcon.ToIconInfo (getAccessory);
			data.message = message;
			m_ListItemDataList.Add (data);
		}
		foreach (var getOrnament in rewardInfo.getOrnaments) {
			yield return StartCoroutine (addOrnamentListItemData (getOrnament.bId, message));
		}
		// Currency rows are added only for positive amounts.
		if (rewardInfo.getMoney > 0) {
			var data = new ListItemData();
			data.iconInfo = UI_PresentIcon.CreateGoldIconInfo ();
			data.message = message;
			data.num = rewardInfo.getMoney;
			m_ListItemDataList.Add (data);
		}
		if (rewardInfo.getCrystal > 0) {
			var data = new ListItemData();
			data.iconInfo = UI_PresentIcon.CreateCrystalIconInfo ();
			data.message = message;
			data.num = rewardInfo.getCrystal;
			m_ListItemDataList.Add (data);
		}
		if (rewardInfo.getAether > 0) {
			var data = new ListItemData();
			data.iconInfo = UI_PresentIcon.CreateSoulIconInfo (); 
			data.message = message;
			data.num = rewardInfo.getAether;
			m_ListItemDataList.Add (data);
		}
	}
	
	private IEnumerator addOrnamentListItemData (int bId, string message) 
	{
		// Town master data must be loaded before the lookup. The ornament is shown by the model id
		// of its level 1 entry.
		yield return StartCoroutine (TownManager.LoadTownMasterImpl (this)); 
		var buildingMaster = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find (o => o.bId == bId);
		var buildingInfo = buildingMaster.cityBuildlingLevelMasterArr.Find (o => o.bLevel == 1);
		
		var iconInfo = UI_PresentIcon.CreateBuildingIconInfo ();
		iconInfo.idString = buildingInfo.modelId;
		
		var data = new ListItemData();
		data.iconInfo = iconInfo;
		data.message = message;
		
		m_ListItemDataList.Add (data);
	}

	public void OnClickOkButton() {
		if (m_OnComplete != null) {
			m_OnComplete();
		}

		m_OnComplete = null;
	}
}
