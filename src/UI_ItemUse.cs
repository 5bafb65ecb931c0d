/*
 * Shows one item's name, description and large image, and lets the player use it. Use first asks
 * for confirmation and, if the player's current boost would be overwritten by this item, asks a
 * second time before the use request is sent. A successful reply replaces the player's status and
 * stock items in the global data, refreshes the top menu, passes the new stock list to OnRefresh,
 * and closes the panel after a result dialog. Every later step reads currentItem, which Open sets.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Message;

public class UI_ItemUse : MonoBehaviour
{
	[SerializeField] private UILabel titleLabel;
	[SerializeField] private UILabel detailLabel;
	[SerializeField] private UITexture itemTexture;
	[SerializeField] private UIButton useButton;
	[SerializeField] private UILabel useButtonTxtLabel;
	
	public Action<List<ItemModel.Param>> OnRefresh;
	
	private ItemModel.Param currentItem;
	
	public void Open(ItemModel.Param item)
	{
		gameObject.SetActive(true);
		
		// Cache item
		this.currentItem = item;
		
		titleLabel.text = currentItem.name;
		detailLabel.text = currentItem.desc;
		
		// The use button works only while at least one of the item is owned. Both its collider and
		// its enabled state are switched, so at zero it neither takes touches nor looks active.
		var enable = currentItem.num > 0;
		useButton.collider.enabled = enable;
		useButton.isEnabled = enable;
		useButtonTxtLabel.color = currentItem.num > 0 ? Color.white : Color.gray;
		
		// The old image is cleared and hidden so the previous item's picture never shows while the
		// new one loads.
		itemTexture.mainTexture = null;
		itemTexture.gameObject.SetActive(false);
		StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(currentItem.GetLargeImagePath(), this, delegate(AssetModel asset) {
			// The panel may be destroyed before the load returns, which is why itemTexture is
			// checked for null.
			if (itemTexture != null) {
				itemTexture.mainTexture = asset.asset as Texture;
				itemTexture.gameObject.SetActive(true);
			}
		}, true, false, true));
	}
	
	public void Close()
	{
		this.gameObject.SetActive(false);
	}
	
	private void OnButton(GameObject buttonObj)
	{
		string str;
		
		// Buttons are told apart by their GameObject names, so renaming them in the scene breaks
		// this switch.
		switch (buttonObj.name)
		{
		case "Button Back":
			Close();
			break;
		case "Button Use":
			str = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ITEM_USE_CONFIRM), currentItem.name);
			UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, str, delegate(Dialog.Result sel) {
				if(sel == Dialog.Result.Yes){
					ConfirmAlreadyBoosted( () => {
						RequestUseItem();
					});
				}
			}, false);
			break;
		}
	}
	
	private bool AlreadyBoosted()
	{
		var playerStatus = Singleton<GlobalDataManager>.I.m_Player.status;
		return playerStatus.boostInfo.ValidateWithDateTime();
	}
	
	private bool IsOverWriteItemBoost()
	{
		var useItemId = currentItem.iId;
		var playerStatus = Singleton<GlobalDataManager>.I.m_Player.status;
		return playerStatus.boostInfo.IsOverwriteItemId(useItemId);
	}
	
	private void ConfirmAlreadyBoosted(Action yes)
	{
		var boostedMessage = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ITEM_USE_CONFIRM_OTHER);
		// The extra dialog appears only when a boost is still valid now and would also be
		// overwritten by this item; in every other case the use goes straight ahead.
		if(AlreadyBoosted() && IsOverWriteItemBoost())
		{
			UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, boostedMessage, delegate(Dialog.Result sel) {
				if(sel == Dialog.Result.Yes){
					yes();
				}
			}, false);
		}
		else
		{
			yes();
		}
	}

	private void RequestUseItem()
	{
		// Input is blocked while the request is in flight and unblocked as soon as any reply
		// arrives.
		UIManager.I.CommonUI.FrontalCollider = true;
			
		var req = new ItemUseModel.RequestUse();
		req.iId = currentItem.iId;
		Singleton<NetworkManager>.I.Request<ItemUseModel.RequestUse, ItemUseModel>(ItemUseModel.RequestUse.URL, req, delegate (ItemUseModel ret) {
			UIManager.I.CommonUI.FrontalCollider = false;
			if (ret.Error != App.Network.Error.None) {
				// An item that cannot be used only gets an OK notice. Any other error offers a
				// retry of the same request, or else leads to the fatal scene.
				if(ret.Error == App.Network.Error.ERR_ITEM_NOT_USE){
					UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
					return;
				}
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result sel) {
					if (sel == Dialog.Result.Yes) {
						RequestUseItem();
					}
					else {
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}
			string itemName = currentItem.name;
			// The global player data is replaced before OnRefresh runs, so listeners read the new
			// stock list.
			Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;
			Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
			if(OutGameManager.IsValid())
			{
				OutGameManager.I.Menu.RefreshTopMenu();
			}
			
			if(OnRefresh != null)
			{
				OnRefresh(Singleton<GlobalDataManager>.I.m_Player.stockItems);
			}
			Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Continue, false);

			string msg = string.Format (Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ITEM_USE_START), itemName);
			
			UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, delegate(Dialog.Result s){
				Close ();
			},false);
		}, string.Empty);
	}
}
