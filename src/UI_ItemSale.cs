/*
 * Open fills the window from one owned item, and Update keeps the price label at unit price times
 * the selected count. Sell sends the item id, the count to sell and the count owned. On an error
 * the player can retry or leave to the Fatal scene. On success the money and items of the player
 * are replaced, the top menu is refreshed and the window closes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// アイテム売却
/// Shows one item with a count selector (1 to the number owned) and the money it brings. Sell
/// sends the sale; the reply's money and items replace the player's, OnCompleteSale gets the new
/// item list and the window closes.
/// </summary>
public class UI_ItemSale : MonoBehaviour
{
	[SerializeField] private UILabel titleLabel;
	[SerializeField] private UILabel detailLabel;
	[SerializeField] private UILabel priceLabel;
	[SerializeField] private UI_NumSelector numSelector;
	[SerializeField] private UIButton sellButton;

	public Action<List<ItemModel.Param>> OnCompleteSale;

	private ItemModel.Param currentItem;

	public void Open(ItemModel.Param item)
	{
		gameObject.SetActive(true);
		currentItem = item;
		titleLabel.text = item.name;
		detailLabel.text = item.desc;
		// Mathf.Max keeps the range valid when nothing is owned: num 0 gives a range of 1 to 1,
		// and the next line then disables selling.
		numSelector.SetRange(1, Mathf.Max(1, item.num));
		numSelector.Value = 1;
		// The collider and the button state are both set from item.num > 0.
		sellButton.collider.enabled = sellButton.isEnabled = item.num > 0;
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}

	void Update()
	{
		if (currentItem != null)
		{
			// The price is recomputed every frame from the selector: a price of 30 with a count of
			// 4 shows 120.
			priceLabel.text = (currentItem.price * numSelector.Value).ToString();
		}
	}

	private void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
		case "Button Back":
			Close();
			break;
		case "Button Sell":
			RequestSellItem(numSelector.Value);
			break;
		}
	}

	private void RequestSellItem(int sellNum)
	{
		UIManager.I.CommonUI.FrontalCollider = true;
		var req = new ItemSellItemSendParam();
		req.iId = currentItem.iId;
		req.sellNum = sellNum;
		// The client's own count of the item is sent along with the count to sell.
		req.nowNum = currentItem.num;
		Singleton<NetworkManager>.I.Request<ItemSellItemSendParam, ItemSellItemModel>(ItemSellItemModel.URL, req, delegate (ItemSellItemModel ret) {
			UIManager.I.CommonUI.FrontalCollider = false;
			if (ret.Error != App.Network.Error.None) {
				// Yes sends the same count again through a fresh request; any other answer changes
				// the out-game scene to Fatal.
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result sel) {
					if (sel == Dialog.Result.Yes) {
						RequestSellItem(sellNum);
					}
					else {
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}
			Singleton<GlobalDataManager>.I.m_Player.status.gold = ret.result.money;
			Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
			// The top menu is refreshed only while OutGameManager is valid, while the stored money
			// and items are updated either way.
			if (OutGameManager.IsValid())
			{
				Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
			}
			if (OnCompleteSale != null)
			{
				OnCompleteSale(ret.result.items);
			}
			Close();
		});
	}
}
