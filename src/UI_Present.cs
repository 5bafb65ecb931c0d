/*
 * Shows the player's presents one server page at a time and lets them be received singly or all at
 * once. Open stores the close callback and requests page 0. Each successful list response replaces
 * m_Presents and the page count, and UpdateView rebuilds the rows from them. Receiving sends the
 * chosen ids, copies the returned status and new items into GlobalDataManager and removes the
 * entries locally. After the result dialog it reloads the full deck list and then the current
 * page. Network failures offer a retry or switch to the Fatal out-game scene. FrontalCollider is
 * raised for each request and lowered on the success path.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

/// <summary>
/// プレゼント画面
/// </summary>
public class UI_Present : MonoBehaviour {
	[SerializeField] UIPanel m_PresentList;
	[SerializeField] UILabel m_LabelConnecting;
	[SerializeField] UILabel m_LabelNotFound;
	[SerializeField] UILabel m_LabelPage;
	[SerializeField] UILabel m_LabelPageTotal;
	[SerializeField] UIButton m_ButtonPageP;
	[SerializeField] UIButton m_ButtonPageM;
	[SerializeField] UIButton m_ButtonReceiveAll;
	[SerializeField] UISprite m_SpriteReceiveAll;
	[SerializeField] UILabel m_LabelCount;

	/// <summary>
	/// Presents on the current page as last returned by the server, minus any removed after a
	/// receive.
	/// </summary>
	List<PresentModel.Param>	m_Presents = new List<PresentModel.Param>();
	/// <summary>
	/// One row per entry in m_Presents, in the same order; destroyed and rebuilt on every view
	/// update.
	/// </summary>
	List<UI_PresentListItem>	m_PresentListItems = new List<UI_PresentListItem>();
	Action	m_OnClose;

	/// <summary>
	/// Raw page count from the server; may be 0 when there are no presents.
	/// </summary>
	int m_PageMaxImpl;
	/// <summary>
	/// Never below 1, so clamping to m_PageMax-1 yields page 0 for an empty list.
	/// </summary>
	int m_PageMax { get { return Mathf.Max(m_PageMaxImpl, 1); } }
	/// <summary>
	/// Zero-based; the page label shows it plus one.
	/// </summary>
	int m_PageNow;

	/// <summary>
	/// 開く.
	/// </summary>
	public void Open(Action onClose) {
		m_OnClose = onClose;
		Open_Impl();
	}

	/// <summary>
	/// 開く：Implementation.
	/// </summary>
	void Open_Impl() {
		// Removes rows left from an earlier opening; Open_Impl is also the retry path after a list
		// error.
		foreach(var i in m_PresentListItems) {
			Destroy(i.gameObject);
		}
		m_PresentListItems.Clear();

		m_LabelConnecting.gameObject.SetActive(false);
		m_LabelNotFound.gameObject.SetActive(false);

		// Clears any collider left by a failed request; RequestPresentList raises it again at
		// once.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
		RequestPresentList(0);
	}

	/// <summary>
	/// 表示を更新.
	/// </summary>
	/// <param name="bReposition">Panel の状態をリセットするかどうか.</param>
	void UpdateView(bool bReposition) {
		// True resets the scroll position. False keeps it and removes any SpringPanel still
		// animating, so the rebuilt rows do not drift.
		if(bReposition) {
			Util.ClearPanelScroll(m_PresentList);
		} else {
			foreach(var i in new List<SpringPanel>(m_PresentList.GetComponents<SpringPanel>())) {
				Destroy(i);
			}
		}

		foreach(var i in m_PresentListItems) {
			Destroy(i.gameObject);
		}
		m_PresentListItems.Clear();

		m_LabelConnecting.gameObject.SetActive(false);
		// The not-found label shows only when the page is empty.
		m_LabelNotFound.gameObject.SetActive(m_Presents.Count <= 0);

		// Receive All is disabled and greyed out while the page has no presents.
		var bEnableBatch = m_Presents.Count > 0;
		m_ButtonReceiveAll.collider.enabled  =
		m_ButtonReceiveAll.isEnabled         = bEnableBatch;
		m_SpriteReceiveAll.spriteName        = bEnableBatch ? "btn_common_yes" : "btn_common2_disable";

		foreach(var i in m_Presents.Select((v, i) => { return new { v=v, i=i }; })) {
			var itemObject	= Instantiate(Resources.Load("UI/Prefabs/UI_PresentListItem")) as GameObject;
			itemObject.transform.parent = m_PresentList.transform;
			itemObject.transform.localScale = Vector3.one;
			// Rows stack downward 160 units apart from y=240: index 0 sits at 240, index 2 at -80.
			itemObject.transform.localPosition = Vector3.up*240 + Vector3.down*160*i.i;
			var item = itemObject.GetComponent<UI_PresentListItem>();
			m_PresentListItems.Add(item);
			// Hands each row its present and the receive handler, which leads into the single-item
			// overloads below.
			item.Open(i.v, RequestReceivePresent);
		}

		// Shows the player's total present count from the status, not this page's rows; the format
		// adds separators, so 1234 becomes 1,234.
		m_LabelCount.text      = string.Format("{0:#,0}", Singleton<GlobalDataManager>.I.m_Player.status.presentNum);
		// Trim drops the trailing space in the format; m_PageNow 0 shows as 1.
		m_LabelPage.text       = string.Format("{0:#,0} ", m_PageNow+1).Trim();
		m_LabelPageTotal.text  = string.Format("{0:#,0}", m_PageMax);

		// Next is enabled only before the last page: with m_PageMax 3, pages 0 and 1 allow it and
		// page 2 does not. Previous is enabled only after page 0.
		m_ButtonPageP.collider.enabled  =
		m_ButtonPageP.isEnabled         = m_PageNow < m_PageMax-1;
		m_ButtonPageM.collider.enabled  =
		m_ButtonPageM.isEnabled         = m_PageNow > 0;
	}

	/// <summary>
	/// プレゼントリストを読み込む.
	/// </summary>
	/// <param name="page">リストのページ番号.</param>
	void RequestPresentList(int page) {
		// Clamped against the previous response's page count, so the page buttons cannot go out of
		// range. On first open m_PageMaxImpl is 0, which gives page 0.
		m_PageNow = Mathf.Clamp(page, 0, m_PageMax-1);
		m_LabelConnecting.gameObject.SetActive(true);
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		var sendParam = new PresentListSendParam();
		sendParam.page = m_PageNow;
		Singleton<NetworkManager>.I.Request(PresentListModel.URL, sendParam, (PresentListModel ret) => {
			switch(ret.Error) {
				case App.Network.Error.SUCCESS: {
					// Stores the page, the total count and the page count before redrawing with
					// the scroll reset.
					m_Presents = ret.result.presents;
					Singleton<GlobalDataManager>.I.m_Player.status.presentNum = ret.result.userPresentNum;
					m_PageMaxImpl = ret.result.pageNumMax;
					// The top menu is refreshed only when an OutGameManager exists, so it reflects
					// the new present count.
					if(Singleton<OutGameManager>.IsValid()) {
						Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
					}
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					UpdateView(true);
				}
					break;
				default: {
					// Retry goes through Open_Impl, which requests page 0 rather than the page
					// that failed.
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) => {
						if(sel == Dialog.Result.Yes) {
							Open_Impl();
						} else {
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
				}
					break;
			}
		});
	}

	/// <summary>
	/// プレゼント受け取りリクエスト.
	/// </summary>
	void RequestReceivePresent(UI_PresentListItem item) {
		RequestReceivePresent(item.m_Present);
	}

	/// <summary>
	/// プレゼント受け取りリクエスト.
	/// </summary>
	void RequestReceivePresent(PresentModel.Param present) {
		// Wraps a single present so that single and batch receiving share one request path.
		var presents = new List<PresentModel.Param>();
		presents.Add(present);
		RequestReceivePresent(presents);
	}

	/// <summary>
	/// プレゼント受け取りリクエスト.
	/// </summary>
	void RequestReceivePresent(List<PresentModel.Param> presents) {
		var sendParam = new PresentReceiveSendParam();
		// Collects the id of every chosen present, in list order.
		foreach(var i in presents.Select((v, i) => { return new { v=v, i=i }; })) {
			sendParam.ids.Add(i.v.id);
		}

		System.Action<PresentReceiveModel> success = (PresentReceiveModel ret) => {
			System.Action OnSuccess = () => {
				// Status is replaced outright, while new cards, weapons and accessories are
				// appended to the local stock.
				Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;
				Singleton<GlobalDataManager>.I.m_Player.stockCards.AddRange(ret.result.userCards);
				Singleton<GlobalDataManager>.I.m_Player.stockWeapons.AddRange(ret.result.userWeapons);
				Singleton<GlobalDataManager>.I.m_Player.stockAccessories.AddRange(ret.result.userAccessories);
				// Returned units are appended to every deck before RefreshDecks runs.
				foreach(var i in Singleton<GlobalDataManager>.I.m_Player.decks)
				{
					i.units.AddRange(ret.result.units);
				}
				Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

				if(Singleton<OutGameManager>.IsValid())
				{
					Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
				}

				// Town info is updated only when a TownManager exists and its object is active.
				if(Singleton<TownManager>.IsValid() && Singleton<TownManager>.I.gameObject.activeSelf)
				{
					Singleton<TownManager>.I.UpdateTownInfo();
				}

				var title = string.Empty;
				int presentsCount = ret.result.receivePresentNum;
				// A count of 0 or less shows the nothing-received warning; otherwise the count is
				// formatted into the result message.
				if(presentsCount <= 0) {
					title = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_PRESENT_WARN_NORECEIVE);
				} else
				if(presentsCount >= 1) {
					title = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PRESENT_RESULT_RECEIVE), presentsCount);
				}
				Singleton<SoundManager>.I.Play(SoundManager.SE.get2);

				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, title, (Dialog.Result sel) => {
					// Once the dialog closes, the inventory and decks are reloaded from the server
					// before the page is fetched again.
					RequestDeckAllList(() => {
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						// Rows are still the old page here. If the receive emptied the page and it
						// is not page 0, the view steps back one page: with 3 rows and 3 received
						// on page 2, page 1 is loaded.
						if(m_PresentListItems.Count <= presentsCount && m_PageNow > 0) {
							--m_PageNow;
						}
						RequestPresentList(m_PageNow);						
					});
				}, false);

				// Runs right after the dialog opens, before it is dismissed, so m_Presents no
				// longer holds the received entries.
				RemovePresents(sendParam.ids);
			};
			System.Action OnFailed = () => {
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) => {
					if(sel == Dialog.Result.Yes) {
						// Retry resends the same list of presents.
						RequestReceivePresent(presents);
					} else {
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
			};
			switch(ret.Error) {
				case App.Network.Error.SUCCESS: {
					OnSuccess();
				} break;
				default: {
					OnFailed();
				} break;
			}
		};

		// Stays on through the result dialog until the deck reload completes.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request(PresentReceiveModel.URL, sendParam, success);
	}

	/// <summary>
	/// ID指定でプレゼントリストから削除.
	/// </summary>
	void RemovePresents(List<string> ids) {
		foreach(var id in ids) {
			// Removes only the first match for each id; ids not on this page are skipped.
			var where = m_Presents.Where((p) => { return p.id == id; });
			if(where.Count() <= 0) {
				continue;
			}
			m_Presents.Remove(where.First());
		}
	}

	/// <summary>
	/// 報酬カード、持ってるカードのスキルレベルを同期する
	/// </summary>
	void RequestDeckAllList(System.Action onComplete)
	{
		// On success the stock lists and decks are replaced wholesale with the server's lists,
		// overwriting the appends made on receive. onComplete runs only then, and a retry passes
		// it on.
		Singleton<NetworkManager>.I.Request(DeckAllListModel.URL, (DeckAllListModel ret) => 
		{
			switch (ret.Error)
			{
			case App.Network.Error.SUCCESS:
				{
					Singleton<GlobalDataManager>.I.m_Player.stockCards = ret.result.cards;
					Singleton<GlobalDataManager>.I.m_Player.stockWeapons = ret.result.weapons;
					Singleton<GlobalDataManager>.I.m_Player.stockAccessories = ret.result.accessories;
					Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
					Singleton<GlobalDataManager>.I.m_Player.decks = ret.result.decks;
					Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
					onComplete();
				}
				break;
			default:
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) =>
					{
						if (sel == Dialog.Result.Yes)
						{
							RequestDeckAllList(onComplete);
						}
						else
						{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
				}
				break;
			}
		});
	}

	/// <summary>
	/// ボタン.
	/// </summary>
	/// <param name="buttonObj">ボタンオブジェクト。</param>
	void OnButton(GameObject buttonObj) {
		switch(buttonObj.name) {
			// Only invokes the callback; this component does not destroy itself here.
			case "Button Close": {
				if(m_OnClose != null) {
					m_OnClose();
				}
			} break;
			case "Button Receive All": {
				// Captures the current page's list, so Receive All covers only presents on this
				// page and the confirmation shows that count.
				var presents       = m_Presents;
				if(presents.Count > 0) {
					var title      = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PRESENT_CONFIRM_RECEIVE_BATCH), presents.Count);
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, title, (Dialog.Result sel) => {
						if(sel == Dialog.Result.Yes) {
							RequestReceivePresent(presents);
						}
					}, false);
				}
			} break;
			// The page buttons rely on RequestPresentList's clamping to stay in range.
			case "Button Page +": {
				RequestPresentList(m_PageNow+1);
			} break;
			case "Button Page -": {
				RequestPresentList(m_PageNow-1);
			} break;
			// Opens the present agreement notification.
			case "Label Warn": {
				Singleton<NotificationManager>.I.Open(GlobalDataManager.NotificationUrl_Agreement_Present, null);
			} break;
		}
	}
}
