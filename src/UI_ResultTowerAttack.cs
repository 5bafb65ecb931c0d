/*
 * Builds and shows the tower-attack result. Init must run before Open: it reads the tower rewards
 * from the quest result, resolves each card, weapon and accessory id against the player's stock to
 * get an icon path, and groups item ids into counted entries. Between the two, the caller reads
 * RewardItemInfos to load those paths into the AssetsModel it later passes to Open. Open fills the
 * labels, attaches any loaded textures and lays the icons out in a row; OK destroys the icons,
 * hides the screen and calls back once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 登城リザルト
/// Shows the floors cleared, the grade and the rewards of a tower attack. Init gathers the reward
/// icons (their texture paths are loaded with the result's assets); Open shows them and OK calls
/// back.
/// </summary>
public class UI_ResultTowerAttack : MonoBehaviour
{
	[SerializeField]
	private UILabel m_LabelFloor;
	[SerializeField]
	private UILabel m_LabelGrade;
	[SerializeField]
	private UILabel m_LabelMoney;
	[SerializeField]
	private UILabel m_LabelAether;
	[SerializeField]
	private GameObject m_RewardItemRoot;
	/// <summary>
	/// Icon i sits at i times this offset, e.g. the third icon (i = 2) at x = 160 with the default.
	/// </summary>
	[SerializeField]
	private Vector3 m_RewardItemMargin = Vector3.right * 80.0f;

	private List<UI_ResultDropItem.DropItemInfo> m_RewardItemInfos = new List<UI_ResultDropItem.DropItemInfo>();
	private List<UI_ResultDropItem> m_RewardItems = new List<UI_ResultDropItem>();
	private QuestCompleteModel.TowerAttackRewards m_TowerAttack;
	private Action m_OnClose;

	/// <summary>
	/// 報酬アイコン. Valid after Init.
	/// </summary>
	public List<UI_ResultDropItem.DropItemInfo> RewardItemInfos { get { return m_RewardItemInfos; } }

	public void Init(QuestCompleteModel.Param result)
	{
		m_TowerAttack = result.retRewards.towerAttackRewards;
		var rewards = m_TowerAttack.rewards;
		var player = Singleton<GlobalDataManager>.I.m_Player;
		// Cleared so a second Init does not append to the entries of the last one.
		m_RewardItemInfos.Clear();
		foreach (string ucId in rewards.getCards)
		{
			var card = player.stockCards.FirstOrDefault(c => c.ucId == ucId);
			// An id not found in the stock still gets an entry with an empty path, so it is
			// counted and Open leaves its texture unset.
			AddInfo(card == null ? string.Empty : card.GetImagePath(CardModel.Param.ImageKind.Icon), 1, UI_ResultDropItem.DropItemInfo.Type.Card);
		}
		foreach (string uwId in rewards.getWeapons)
		{
			var weapon = player.stockWeapons.FirstOrDefault(w => w.uwId == uwId);
			AddInfo(weapon == null ? string.Empty : weapon.GetImagePath(), 1, UI_ResultDropItem.DropItemInfo.Type.Weapon);
		}
		foreach (string uaId in rewards.getAccessories)
		{
			var accessory = player.stockAccessories.FirstOrDefault(a => a.uaId == uaId);
			AddInfo(accessory == null ? string.Empty : accessory.GetImagePath(), 1, UI_ResultDropItem.DropItemInfo.Type.Accessory);
		}
		// 同じアイテムはまとめる
		foreach (var group in rewards.getItems.GroupBy(iId => iId))
		{
			// Example: item ids [7, 7, 9] give two entries, item 7 with count 2 and item 9 with
			// count 1.
			AddInfo(ItemModel.GetImagePath(group.Key), group.Count(), UI_ResultDropItem.DropItemInfo.Type.Item);
		}
	}

	private void AddInfo(string path, int num, UI_ResultDropItem.DropItemInfo.Type type)
	{
		var info = new UI_ResultDropItem.DropItemInfo();
		info.texturePath = path;
		info.num = num;
		info.type = type;
		m_RewardItemInfos.Add(info);
	}

	public void Open(AssetsModel assets, Action onClose)
	{
		m_OnClose = onClose;
		gameObject.SetActive(true);

		m_LabelFloor.text = string.Format("{0}/{1}", m_TowerAttack.clearFloor, m_TowerAttack.totalFloor);
		// The grade integer is cast to the enum and shown by its member name; a value with no
		// member shows as the number itself.
		m_LabelGrade.text = ((QuestCompleteModel.TowerAttackRewards.GradeType)m_TowerAttack.grade).ToString();
		m_LabelMoney.text = m_TowerAttack.rewards.getMoney.ToString();
		m_LabelAether.text = m_TowerAttack.rewards.getAether.ToString();

		for (int i = 0; i < m_RewardItemInfos.Count; i++)
		{
			var info = m_RewardItemInfos[i];
			// A texture is attached only when the path is non-empty and is a key in the assets'
			// results.
			if (!string.IsNullOrEmpty(info.texturePath) && assets.results.ContainsKey(info.texturePath))
			{
				// The as-cast gives null when the loaded asset is not a Texture2D.
				info.texture = assets.results[info.texturePath].asset as Texture2D;
			}
			GameObject itemObject = Instantiate(Resources.Load("UI/Prefabs/UI_ResultDropItem")) as GameObject;
			itemObject.transform.parent = m_RewardItemRoot.transform;
			itemObject.transform.localPosition = m_RewardItemMargin * i;
			itemObject.transform.localScale = Vector3.one;
			UI_ResultDropItem item = itemObject.GetComponent<UI_ResultDropItem>();
			item.Open(info);
			m_RewardItems.Add(item);
		}
	}

	void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
		case "Button OK":
			// Icons are destroyed and the list cleared so a later Open starts its row empty;
			// m_RewardItemInfos stays until the next Init.
			foreach (var item in m_RewardItems)
			{
				Destroy(item.gameObject);
			}
			m_RewardItems.Clear();
			gameObject.SetActive(false);
			if (m_OnClose != null)
			{
				// Nulled before the call, so a callback that reopens the screen can set a new one
				// without it being wiped.
				var onClose = m_OnClose;
				m_OnClose = null;
				onClose();
			}
			break;
		}
	}
}
