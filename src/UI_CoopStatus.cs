/*
 * Lists the other cooperative players while they load. Open builds one row for each occupied slot
 * except the local player, stacking the rows downward, and each row polls its own player's state.
 * A row reports back through RemoveItem when its player leaves, and the remaining rows then slide
 * up to close the gap. Close destroys all rows.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_CoopStatus : MonoBehaviour
{
	private const int ITEM_BASE_OFFSET = 235;
	private const int ITEM_HEIGHT = 95;

	[SerializeField]
	private List<UI_CoopStatusItem> m_CoopStatusItems = new List<UI_CoopStatusItem>();

	public void Init()
	{
		gameObject.SetActive(false);
	}

	public bool IsEnable()
	{
		return gameObject.activeInHierarchy;
	}

	public void Open()
	{
		gameObject.SetActive(true);
		CreateItem();
	}

	private void CreateItem()
	{
		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		if (!isCoop)
		{
			return;
		}

		int i = 0;
		// The row index counts only rows that are shown, so skipped empty slots and the local
		// player leave no gaps; the third shown row sits at y = -(235 + 95 * 2) = -425.
		foreach (var slotInfo in Singleton<CoopManager>.I.SlotList)
		{
			if (slotInfo.clientInfo == null)
			{
				continue;
			}
			var info = slotInfo.clientInfo;
			if (info.accessId == Singleton<CoopManager>.I.GetLocalAccessId())
			{
				continue;
			}

			GameObject go = Instantiate(Resources.Load("UI/Prefabs/UI_CoopStatusItem")) as GameObject;
			go.transform.parent = gameObject.transform;
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.down * (ITEM_BASE_OFFSET + ITEM_HEIGHT * i);

			var item = go.GetComponent<UI_CoopStatusItem>();
			item.Owner = this;
			item.Open(info);
			m_CoopStatusItems.Add(item);

			i++;
		}
	}

	public void Close()
	{
		foreach (var item in m_CoopStatusItems)
		{
			GameObject.Destroy(item.gameObject);
		}
		m_CoopStatusItems.Clear();
	}

	public void RemoveItem(UI_CoopStatusItem item)
	{
		GameObject.Destroy(item.gameObject);
		// The item is removed from the list before repositioning, so the later rows take the freed
		// positions.
		m_CoopStatusItems.Remove(item);
		UpdateItemPositions();
	}

	private void UpdateItemPositions()
	{
		int i = 0;
		foreach (var item in m_CoopStatusItems)
		{
			int currentY = -(ITEM_BASE_OFFSET + ITEM_HEIGHT * i);
			iTween.MoveTo(
				item.gameObject,
				iTween.Hash(
					"y", currentY,
					"islocal", true,
					"time", 0.5f,
					"easetype", iTween.EaseType.linear
					)
			);

			i++;
		}
	}
}
