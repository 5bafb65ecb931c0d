/*
 * Shows the list of purchasable items fetched from the server, then runs a purchase as a chain of
 * callbacks: a tapped row leads to an optional parental password prompt, then a server check that
 * buying is allowed, then a native store request. The native result comes back through the
 * ShopReceiver m_OnBuyItem event. On success, OnBuyItem credits crystals for the matching list
 * entry and closes the screen. FrontalCollider is switched on while a request is pending and off
 * when it answers. Close either hands the outcome to m_OnClose once or destroys the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_Purchase : MonoBehaviour
{
	/// <summary>
	/// Rows in creation order; the current count also sets the vertical offset of each new row.
	/// </summary>
	private List<UI_PurchaseListItem> m_PurchaseListItems = new List<UI_PurchaseListItem>();

	[SerializeField]
	private UIPanel m_PanelItemList;

	[SerializeField]
	private UILabel m_LabelNotFound;

	public const string currentUrl = "jp.brarovik.wcatus/purchase";

	public Action<bool> m_OnClose;

	/// <summary>
	/// Filled by RequestUserPurchaseItemList before Start builds the rows; OnBuyItem later looks up
	/// the bought product here.
	/// </summary>
	private UserPurchaseItemListModel.Param m_UserPurchaseItemList;

	/// <summary>
	/// Set only by OnBuyItem and reported to m_OnClose by Close.
	/// </summary>
	private bool m_Purchased;

	private bool IsNativePurchace
	{
		get
		{
			return true;
		}
	}

	private void Awake()
	{
		// Added in Awake and removed in OnDestroy, so the singleton stops calling this handler
		// once the screen is destroyed.
		Singleton<ShopReceiver>.I.m_OnBuyItem += OnBuyItem;
	}

	private void OnDestroy()
	{
		Singleton<ShopReceiver>.I.m_OnBuyItem -= OnBuyItem;
	}

	private IEnumerator Start()
	{
		this.m_LabelNotFound.gameObject.SetActive(false);
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		// Cleared by the completion callback, and the loop below waits frame by frame until then.
		// If the user declines the retry dialog, the callback never fires and the scene changes
		// instead.
		bool bRequest = true;
		this.RequestUserPurchaseItemList(delegate
		{
			bRequest = false;
		});
		while (bRequest)
		{
			yield return new WaitForEndOfFrame();
		}
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
		foreach (UserPurchaseItemListModel.Param.Info info in this.m_UserPurchaseItemList.shopList)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_PurchaseListItem")) as GameObject;
			gameObject.transform.parent = this.m_PanelItemList.transform;
			gameObject.transform.localScale = Vector3.one;
			// Each row sits 180 units below the previous one, so the third row (Count 2) goes to y
			// = -360.
			gameObject.transform.localPosition = Vector3.down * 180f * this.m_PurchaseListItems.Count;
			UI_PurchaseListItem item = gameObject.GetComponent<UI_PurchaseListItem>();
			item.Open(info);
			item.m_OnButton = this.OnSelectItem;
			this.m_PurchaseListItems.Add(item);
		}
		// Shown only when the server list had no entries.
		this.m_LabelNotFound.gameObject.SetActive(this.m_PurchaseListItems.Count == 0);
	}

	private void RequestUserPurchaseItemList(Action onComplete)
	{
		Singleton<PurchaseListManager>.I.RequestUserPurchaseItemList(delegate(UserPurchaseItemListModel.Param ret)
		{
			// A null result means the request failed. Yes retries with the same callback, and No
			// leaves for the fatal scene.
			if (ret != null)
			{
				this.m_UserPurchaseItemList = ret;
				if (onComplete != null)
				{
					onComplete();
				}
			}
			else
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, App.Network.Error.ERR_GET_PURCHASE_LIST_FAILED, delegate(Dialog.Result sel)
				{
					if (sel == Dialog.Result.Yes)
					{
						this.RequestUserPurchaseItemList(onComplete);
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
			}
		});
	}

	private void OnSelectItem(UI_PurchaseListItem item)
	{
		Action action = delegate
		{
			// The tapped row's product id is checked by the server first; a false answer closes
			// the screen without buying.
			UserCanPurchaseSendParam userCanPurchaseSendParam = new UserCanPurchaseSendParam();
			userCanPurchaseSendParam.productId = item.m_Info.productId;
			this.ValidateRequestPurchase(userCanPurchaseSendParam, delegate(bool bEnable)
			{
				if (bEnable)
				{
					this.RequestPurchase(item.m_Info);
				}
				else
				{
					this.Close();
				}
			});
		};
		action();
	}

	private void ValidateRequestPurchase(UserCanPurchaseSendParam sendParam, Action<bool> onComplete)
	{
		this.ValidateRequestPurchase_InputParentalPassword(sendParam, onComplete);
	}

	private void ValidateRequestPurchase_InputParentalPassword(UserCanPurchaseSendParam sendParam, Action<bool> onComplete)
	{
		// With a parent password set, the lock dialog must succeed first and its password goes
		// into the check request; a failure or cancel counts as not allowed.
		if (Singleton<GlobalDataManager>.I.m_Player.info.IsParentPassSet)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_ParentalLock")) as GameObject;
			gameObject.transform.parent = Singleton<UIManager>.I.CommonUI.m_ObjectLayer[5].transform;
			gameObject.transform.localScale = Vector3.one;
			gameObject.transform.localPosition = Vector3.zero;
			UI_ParentalLock component = gameObject.GetComponent<UI_ParentalLock>();
			component.Open(UI_ParentalLock.Type.Auth);
			component.m_OnClose = delegate(bool success, string password)
			{
				if (success)
				{
					sendParam.safetyLockPassword = password;
					this.ValidateRequestPurchase_Request(sendParam, onComplete);
				}
				else
				{
					onComplete(false);
				}
			};
		}
		else
		{
			this.ValidateRequestPurchase_Request(sendParam, onComplete);
		}
	}

	private void ValidateRequestPurchase_Request(UserCanPurchaseSendParam sendParam, Action<bool> onComplete)
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<UserCanPurchaseSendParam, UserCanPurchaseModel>(UserCanPurchaseModel.URL, sendParam, delegate(UserCanPurchaseModel ret)
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			// Password, charge-disabled and over-limit errors show an OK dialog and refuse. The
			// overuse warning lets the user go on by choosing Yes. Any other non-success error
			// offers a retry of this same request or leaves for the fatal scene.
			switch (ret.Error)
			{
			case App.Network.Error.ERR_GOLD_SAFETY_LOCK_PASSWORD_IS_NOT_VALID:
			case App.Network.Error.ERR_GOLD_CHARGE_IS_NOT_ENABLED:
			case App.Network.Error.ERR_GOLD_OVER_LIMIT_OF_CHARGE:
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, delegate(Dialog.Result s)
				{
					onComplete(false);
				});
				break;
			case App.Network.Error.ERR_GOLD_OVER_LIMITTER_OVERUSE:
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.OVERUSE_STOPPER_ACTION), delegate(Dialog.Result s)
				{
					onComplete(s == Dialog.Result.Yes);
				}, false);
				break;
			default:
				if (ret.Error != App.Network.Error.Success)
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result s)
					{
						if (s == Dialog.Result.Yes)
						{
							this.ValidateRequestPurchase_Request(sendParam, onComplete);
						}
						else
						{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
				}
				else
				{
					onComplete(true);
				}
				break;
			}
		}, string.Empty);
	}

	private void RequestPurchase(UserPurchaseItemListModel.Param.Info info)
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		// Only the part after the first '=' is kept, so "sid=abc" becomes "abc"; a token without
		// '=' passes unchanged.
		string m_Token = Singleton<NetworkManager>.I.m_Token;
		int num = m_Token.IndexOf('=');
		if (num >= 0)
		{
			m_Token = m_Token.Substring(num + 1);
		}
		NetworkNative.setSidToken(m_Token);
		// A host ending in '/' loses that one trailing character before it is handed to the native
		// side.
		string text = NetworkManager.APP_HOST;
		if (text.EndsWith("/"))
		{
			text = text.Substring(0, text.Length - 1);
		}
		NetworkNative.setHost(text);
		// The native side gets the token and host first, then starts the store purchase; the
		// result arrives later through OnBuyItem.
		Native.RequestPurchase(info.name, info.productId, "jp.brarovik.wcatus/purchase");
	}

	public void OnBuyItem(string productId)
	{
		// A non-empty id means success. Crystals are added locally only if the id matches an entry
		// in the fetched list, but the screen closes as purchased either way.
		if (!string.IsNullOrEmpty(productId))
		{
			UserPurchaseItemListModel.Param.Info info = this.m_UserPurchaseItemList.shopList.Find((UserPurchaseItemListModel.Param.Info i) => i.productId == productId);
			if (info != null)
			{
				Singleton<GlobalDataManager>.I.m_Player.status.crystal += info.crystalNum;
				// The top menu is refreshed only while the out-game manager exists.
				if (Singleton<OutGameManager>.IsValid())
				{
					Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
				}
				Native.TrackAdjustRevenueEvent(info.price, info.currencyCode);
			}
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			this.m_Purchased = true;
			this.Close();
		}
		else
		{
			// A null or empty id is treated as a failed or cancelled purchase.
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			this.m_Purchased = false;
			this.Close();
		}
	}

	public void Open()
	{
	}

	public void Close()
	{
		// When a close callback is set, it is called once and then cleared, and the object is left
		// for the caller. A later Close then destroys the object.
		if (this.m_OnClose != null)
		{
			this.m_OnClose(this.m_Purchased);
			this.m_OnClose = null;
		}
		else
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	/// <summary>
	/// Dispatches on the pressed GameObject's name; names not listed do nothing.
	/// </summary>
	private void OnButton(GameObject buttonObj)
	{
		string name;
		switch (name = buttonObj.name)
		{
		case "Button Close":
			this.Close();
			break;
		case "Terms1":
			Singleton<NotificationManager>.I.Open(GlobalDataManager.NotificationUrl_Agreement_Play, null);
			break;
		case "Terms2":
			break;
		case "Terms3":
			break;
		}
	}

	private IEnumerator CheckBirthdayCoroutine()
	{
		bool isOpening = true;
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
		// Shows the birthday input dialog and yields every frame until its close callback destroys
		// it.
		GameObject birthDayObj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_InputBirthday")) as GameObject;
		birthDayObj.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
		birthDayObj.transform.localScale = Vector3.one;
		birthDayObj.transform.localPosition = Vector3.zero;
		UI_InputBirthday purchase = birthDayObj.GetComponent<UI_InputBirthday>();
		purchase.Setup();
		purchase.m_OnClose = delegate(bool bRegister)
		{
			UnityEngine.Object.Destroy(purchase.gameObject);
			isOpening = false;
		};
		while (isOpening)
		{
			yield return new WaitForEndOfFrame();
		}
		yield break;
	}
}
