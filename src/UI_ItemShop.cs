/*
 * Start hides the row template and requests the shop list; an error opens a dialog that destroys
 * the shop. SetupList clones the template once per item, names each clone by its list index and
 * routes its buy button to OnClickBuy. OnClickBuy finds the clicked row, maps its name back to the
 * shop item, checks the crystal cost locally and then sends the purchase. A successful reply
 * replaces the player's crystals and, if present, items, and the shop stays open.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// アイテムショップ
/// Lists the items sold for crystals, one row each with name, text and price; a row's count
/// selector and buy button buy it. The bought items go to m_OnRequestBuyComplete. Close destroys
/// the shop.
/// </summary>
public class UI_ItemShop : MonoBehaviour
{
	[SerializeField]
	private UIGrid m_Grid;
	[SerializeField]
	private UIScrollView m_ScrollView;
	// 1行のひな形: labels for name, text and price (in that child order), a UI_NumSelector and
	// a UIButtonMessage on the buy button.
	[SerializeField]
	private GameObject m_ItemTemplate;

	public Action<List<ItemModel.Param>> m_OnRequestBuyComplete;

	private List<ItemShopListModel.Param> m_ShopItems = new List<ItemShopListModel.Param>();
	private List<GameObject> m_Items = new List<GameObject>();

	void Start()
	{
		// The template is hidden so that only its clones show; each clone is activated after it is
		// placed.
		m_ItemTemplate.SetActive(false);
		RequestShopList();
	}

	private void RequestShopList()
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<ItemShopListModel>(ItemShopListModel.URL, (ItemShopListModel ret) =>
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			if (ret.Error != App.Network.Error.None)
			{
				// The dialog's callback closes the shop whatever the answer.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (sel) => Close());
				return;
			}
			SetupList(ret.result);
		});
	}

	private void SetupList(List<ItemShopListModel.Param> shopItems)
	{
		// m_ShopItems keeps the reply list because each row's name is its index in it: the third
		// row is named "2", and OnClickBuy parses that back.
		m_ShopItems = shopItems;
		for (int i = 0; i < shopItems.Count; i++)
		{
			var shopItem = shopItems[i];
			GameObject obj = Instantiate(m_ItemTemplate) as GameObject;
			obj.name = i.ToString();
			obj.transform.parent = m_Grid.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			obj.SetActive(true);
			UILabel[] labels = obj.GetComponentsInChildren<UILabel>();
			labels[0].text = shopItem.iName;
			labels[1].text = shopItem.itext;
			labels[2].text = shopItem.crystal.ToString();
			// Each row's count can be set from 1 to 99.
			obj.GetComponentInChildren<UI_NumSelector>().SetRange(1, 99);
			UIButtonMessage message = obj.GetComponentInChildren<UIButtonMessage>();
			// The buy button sends OnClickBuy to this object with the button itself as the
			// argument.
			message.target = this.gameObject;
			message.functionName = "OnClickBuy";
			m_Items.Add(obj);
		}
		m_Grid.Reposition();
		m_ScrollView.ResetPosition();
	}

	void OnClickBuy(GameObject buttonObj)
	{
		// ボタンの行
		Transform row = buttonObj.transform;
		// The loop climbs from the button to the direct child of the grid, which is the row,
		// however deep the button sits inside it.
		while (row.parent != m_Grid.transform)
		{
			row = row.parent;
		}
		var shopItem = m_ShopItems[int.Parse(row.name)];
		int quantity = row.GetComponentInChildren<UI_NumSelector>().Value;
		// The total is checked before any request: 50 crystals times 3 is 150, and with 120 owned
		// the shortage dialog opens and nothing is sent.
		if (shopItem.crystal * quantity > Singleton<GlobalDataManager>.I.m_Player.status.crystal)
		{
			UIController.OpenCrystalShortageDialog();
			return;
		}
		RequestBuy(shopItem, quantity);
	}

	private void RequestBuy(ItemShopListModel.Param shopItem, int quantity)
	{
		var req = new ItemShopBuyModel.RequestItemBuy();
		req.sId = shopItem.sId;
		req.num = quantity;
		// The client's current crystal count goes along with the purchase.
		req.nowCrystal = Singleton<GlobalDataManager>.I.m_Player.status.crystal;
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<ItemShopBuyModel.RequestItemBuy, ItemShopBuyModel>(ItemShopBuyModel.RequestItemBuy.URL, req, (ItemShopBuyModel ret) =>
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			if (ret.Error != App.Network.Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
				return;
			}
			Singleton<GlobalDataManager>.I.m_Player.status.crystal = ret.result.crystal;
			// Items are replaced only when the reply carries them, but the callback gets
			// ret.result.items either way.
			if (ret.result.items != null)
			{
				Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
			}
			if (OutGameManager.IsValid())
			{
				Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
			}
			if (m_OnRequestBuyComplete != null)
			{
				// The shop is not closed here, so further purchases can follow.
				m_OnRequestBuyComplete(ret.result.items);
			}
		});
	}

	private void Close()
	{
		Destroy(gameObject);
	}

	void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
		case "Button Back":
			Close();
			break;
		}
	}
}
