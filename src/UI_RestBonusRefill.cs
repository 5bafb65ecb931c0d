/*
 * Shop window for buying rest-bonus refills with crystals. Start blocks input, fetches the refill
 * list from the server, builds one list item per entry and wires each item's button to
 * OnSelectItem. Selecting an item checks crystals locally, confirms, then posts a purchase whose
 * reply either updates the player's crystal and rest-bonus status and closes the window, offers
 * the crystal shop, or retries and falls back to the Fatal scene. Every path that ends a request
 * clears the input blocker that RequestPurchase sets.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class UI_RestBonusRefill : MonoBehaviour {
	[SerializeField]
	private UIPanel m_PanelItemList;
	[SerializeField]
	private UILabel m_LabelNotFound;

	public Action<bool> m_OnClose;

	private List<UI_RestBonusRefillListItem>	m_PurchaseListItems = new List<UI_RestBonusRefillListItem>();
	private RestBonusRefillModel.Param m_UserPurchaseItemList;
	public	const string	currentUrl	= "jp.brarovik.wcatus/purchase";

	bool IsNativePurchace { get { return true; } }

	private IEnumerator Start()
	{
		// During the tutorial the window destroys itself before any request is made.
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial()) {
			// チュートリアル中は回復商品ショップは開けなくする
			Close();
			yield break;
		}

		m_LabelNotFound.gameObject.SetActive(false);

		//課金アイテムリストサーバー通信に入っているかどうか
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		// 課金アイテムリストを取得
		bool bRequest = true;
		RequestUserPurchaseItemList( () => bRequest = false  );
		// Waits one frame at a time for the list request's callback; if that request is abandoned
		// with No, Close destroys this object and ends this coroutine with it.
		while( bRequest ) {
			yield return new WaitForEndOfFrame();
		}

		//課金アイテムリストサーバー通信してかどうか
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

		// Starting at -1 places the first item 180 units above the panel origin, the second at 0
		// and the third 180 below.
		int index = -1;
		// 課金商品項目リスト作成
		foreach (var item in m_UserPurchaseItemList.refillMasterList) {
			GameObject purchaseListItemObj = Instantiate(Resources.Load("UI/Prefabs/UI_RestBonusRefillListItem")) as GameObject;
			purchaseListItemObj.transform.parent = m_PanelItemList.transform;
			purchaseListItemObj.transform.localScale = Vector3.one;
			purchaseListItemObj.transform.localPosition = Vector3.down * 180.0f * index;
			UI_RestBonusRefillListItem purchaseListItem		= purchaseListItemObj.GetComponent<UI_RestBonusRefillListItem>();
			purchaseListItem.Open( item );
			purchaseListItem.m_OnButton = OnSelectItem;

			m_PurchaseListItems.Add( purchaseListItem );
			index ++;
		}


		UIScrollView scroll = m_PanelItemList.GetComponent<UIScrollView>();
		// Fewer than 4 entries are taken to fit without scrolling, so dragging is turned off.
		if (m_UserPurchaseItemList.refillMasterList.Count() < 4) {
			scroll.enabled = false;
		}
		else {
			scroll.enabled = true;
		}

		m_LabelNotFound.gameObject.SetActive(m_PurchaseListItems.Count <= 0);
	}

	// ユーザー課金アイテムリスト作成
	private void RequestUserPurchaseItemList(System.Action onComplete) {
		Singleton<NetworkManager>.I.Request<RestBonusRefillModel>(RestBonusRefillModel.URL, (RestBonusRefillModel ret) => {
			// Any non-null reply counts as success here. A null reply offers a retry, and No
			// closes the window.
			if ( ret != null ) {
				m_UserPurchaseItemList = ret.result;
				if( null != onComplete ) {
					onComplete();
				}
				return;
			}

			Singleton<UIManager>.I.CommonUI.OpenDialog (
				Dialog.Type.YesNo,
				App.Network.Error.ERR_GET_PURCHASE_LIST_FAILED,
				(Dialog.Result sel) => {
					if (sel == Dialog.Result.Yes) {
						RequestUserPurchaseItemList( onComplete );
					}
					else {
						Close();
					}
				}
			);
		});
	}

	private void OnSelectItem( UI_RestBonusRefillListItem item ) {
		// A local pre-check: too few crystals offers the crystal shop instead of sending a request
		// that would fail.
		if (Singleton<GlobalDataManager>.I.m_Player.status.crystal < item.m_Info.crystalNum) {
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY), (Dialog.Result ret) => {
				if (ret == Dialog.Result.Yes) {
					OpenPurchaseDialog();
				}
			}, false);
			return;
		}
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.REST_BONUS_REFILL_CONFIRM), item.m_Info.crystalNum, item.m_Info.refillNum), (Dialog.Result sel) => {
			if (sel == Dialog.Result.Yes) {
				RequestPurchase(item.m_Info);
			}
		}, false);
	}

	private void RequestPurchase( RestBonusRefillMaster info ) {
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		RestBonusRefillPurchaseSendParam sendParam = new RestBonusRefillPurchaseSendParam();
		sendParam.id = info.id;
		// The client's current crystal count is sent along with the refill id.
		sendParam.nowCrystal = Singleton<GlobalDataManager>.I.m_Player.status.crystal;

		Singleton<NetworkManager>.I.Request<RestBonusRefillPurchaseSendParam, RestBonusRefillPurchaseModel>(
			RestBonusRefillPurchaseModel.URL,
			sendParam,
			(RestBonusRefillPurchaseModel ret) => {
				switch (ret.Error) {
					case App.Network.Error.None:
						Singleton<UIManager>.I.CommonUI.OpenDialog(
							Dialog.Type.OK,
							Singleton<MessageManager>.I.GetMessage(Message.Common_msg.REST_BONUS_REFILL_SUCCESS),
							(Dialog.Result s) => {
								// Applied only after the success dialog is dismissed; OnBuyItem
								// then closes this window.
								OnBuyItem(ret.result);
								Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
								Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
							}
							, false);
						break;
					case App.Network.Error.ERR_CRYSTAL_NOT_ENOUGH:
						Singleton<UIManager>.I.CommonUI.OpenDialog(
							Dialog.Type.YesNo,
							Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY),
							(Dialog.Result s) => {
								if (s == Dialog.Result.Yes) {
									OpenPurchaseDialog();
								}
								else {
									Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
									Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
								}
							}
							, false);
						break;
					default:
						Singleton<UIManager>.I.CommonUI.OpenDialog(
							Dialog.Type.YesNo,
							ret.Error,
							(Dialog.Result s) => {
								if (s == Dialog.Result.Yes) {
									RequestPurchase(info);
								}
								else {
									Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
									SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
								}
							}
						);
						break;
				}
			},
			string.Empty
		);
	}

	/// <summary>
	/// Opens the crystal shop over the system GUI camera; when it closes it is destroyed and input
	/// is unblocked, while this refill window stays open.
	/// </summary>
	private void OpenPurchaseDialog() {
		GameObject dialogObj 		= Instantiate(Resources.Load("UI/Prefabs/UI_Purchase")) as GameObject;
		dialogObj.transform.parent 	= Singleton<UIManager>.I.SystemGUICamera.transform;
		dialogObj.transform.localScale = Vector3.one;
		dialogObj.transform.localPosition = Vector3.zero;
		UI_Purchase purchase = dialogObj.GetComponent<UI_Purchase>();
		purchase.m_OnClose = delegate(bool bPurchased) {
			Destroy(purchase.gameObject);
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
		};
	}

	/// <summary>
	/// Overwrites the local crystal count and all three rest-bonus values with the server's figures
	/// instead of adjusting them.
	/// </summary>
	private void OnBuyItem(RestBonusRefillPurchaseModel.Param model) {
		Singleton<GlobalDataManager>.I.m_Player.status.crystal = model.crystal;
		Singleton<GlobalDataManager>.I.m_Player.status.restBonusMaxItem = model.restBonusStatus.maxItems;
		Singleton<GlobalDataManager>.I.m_Player.status.restBonusSecondsPerItem = model.restBonusStatus.secondsPerItem;
		Singleton<GlobalDataManager>.I.m_Player.status.restBonusPoints = model.restBonusStatus.points;

		Close();
	}

	public void Open() {
		// Open時にはなんもしねー
	}
	public void Close() {
		Destroy(gameObject);
	}

	/// <summary>
	/// Dispatches by the clicked object's name; any other name does nothing.
	/// </summary>
	void OnButton(GameObject buttonObj) {
		switch(buttonObj.name) {
			case "Button Close":
				Close();
				break;
		}
	}
}
