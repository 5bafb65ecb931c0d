/*
 * Fills one town-mission reward row with a target count label, an optional repeat line and item
 * icons placed into slot objects. Open picks between one combined box icon and one icon per item,
 * and makeIcon builds and sets up each icon from a prefab.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UI_RewardListItem : MonoBehaviour
{
	[SerializeField]
	private UILabel m_RewardNumLabel = null;
	[SerializeField]
	private UILabel m_EveryLabel = null;
	[SerializeField]
	private List<GameObject> m_ItemsObj = new List<GameObject>();

	public void Open(GlobalDataManager.RewardItem reward, string tag)
	{
		m_RewardNumLabel.text = reward.targetNum.ToString() + tag;
		// When loop is 1 the reward repeats; e.g. targetNum 10 and loopNum 5 give "10"+tag plus a
		// "more" line, and "every 5"+tag.
		if(reward.loop == 1)
		{
			m_EveryLabel.text = "every " + reward.loopNum + tag;
			m_RewardNumLabel.text = m_RewardNumLabel.text + "\nmore";
		}
		else
		{
			m_EveryLabel.text = string.Empty;
		}

		int icon_count = 0;
		// Over six items become one box icon in the first slot, holding the whole list and
		// boxRarity.
		if(reward.items.Count > 6)
		{
			makeIcon(m_ItemsObj[icon_count].transform, reward.items, reward.boxRarity);
		}
		else
		{
			foreach(GlobalDataManager.Item item in reward.items)
			{
				// A null slot gets no icon, but the counter still moves on, so items stay tied to
				// slot positions.
				if(m_ItemsObj[icon_count] != null)
				{
					var _item = new List<GlobalDataManager.Item>();
					_item.Add(item);
					makeIcon(m_ItemsObj[icon_count].transform, _item, 0);
				}
				icon_count++;
			}
		}
	}

	private void makeIcon(Transform parent, List<GlobalDataManager.Item> items, int rarity)
	{
		var item = Instantiate(Resources.Load("UI/Prefabs/UI_TownMissionIcon")) as GameObject;
		item.transform.parent = parent;
		item.transform.localPosition = Vector3.zero;
		item.transform.localScale = Vector3.one * 1.2f;
		var icon = item.GetComponent<UI_TownMissionIcon>();
		// A nonzero rarity gives the summary box icon; rarity 0 with exactly one item shows that
		// item; any other case leaves the icon as instantiated.
		if(rarity != 0)
		{
			icon.setSumIcon(rarity);
			icon.setDialogInfo(string.Empty, string.Empty, items, null);
		}
		else if(items.Count == 1)
		{
			icon.setIcon(items.First(), true);
		}
	}
}
