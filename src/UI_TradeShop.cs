/*
 * Shows a building's trade shop and runs trades against the server. Open records the close
 * callback and the requirement container's starting position, then SetupTradeShopList clears the
 * view, blocks input with the frontal collider and requests the trade list. On success the result
 * goes into m_TradeShop and UpdateView builds one row per trade; pressing a row asks for
 * confirmation, then RequestItemTrade sends the trade with the player's current counts of the
 * required items. A successful trade replaces the player's status and stock, refreshes the top
 * menu and reloads the list, while failures offer a retry or lead to the fatal scene.
 */
using System;
using System.Collections.Generic;
using App.Network;
using UnityEngine;

public partial class UI_TradeShop : MonoBehaviour
{
	[SerializeField]
	private GameObject m_PanelItemList;

	[SerializeField]
	private UILabel m_LabelNotFound = null;

	[SerializeField]
	private UILabel m_RemainingTime = null;

	[SerializeField]
	private GameObject m_RemainingTimeObj = null;

	[SerializeField]
	private GameObject m_RequirementMyItemPosition;

	public TradeShopListModel.Param m_TradeShop;

	public Action m_OnClose;

	private int m_buildingId;

	private Vector3 m_defaultRequirementMyItemPosition;

	public void Open(int buildingId, Action onClose)
	{
		this.m_OnClose = onClose;
		base.gameObject.SetActive(true);
		// The position is captured here so ResetView can move the container back to it on every
		// reload; if SetupTradeShopList runs before Open, ResetView restores the default zero
		// vector instead.
		this.m_defaultRequirementMyItemPosition = this.m_RequirementMyItemPosition.transform.position;
		this.SetupTradeShopList(buildingId);
	}

	public void SetupTradeShopList(int buildingId)
	{
		// Input stays blocked from here until the list response arrives, when UpdateView or the
		// error branch lowers the collider again.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		this.m_buildingId = buildingId;
		this.ResetView();
		this.RequestTradeShopList(buildingId);
	}

	private void ResetView()
	{
		// Object.Destroy only takes effect after the current frame, so enumerating the children
		// while destroying them does not skip any.
		foreach (Transform transform in this.m_RequirementMyItemPosition.transform)
		{
			UnityEngine.Object.Destroy(transform.gameObject);
		}
		this.m_RequirementMyItemPosition.transform.position = this.m_defaultRequirementMyItemPosition;
		foreach (Transform itemTransform in this.m_PanelItemList.transform)
		{
			UnityEngine.Object.Destroy(itemTransform.gameObject);
		}
		UIGrid grid = this.m_PanelItemList.GetComponent<UIGrid>();
		grid.Reposition();
	}

	/// <summary>
	/// Shows the remaining time and one row a trade. A row can be pressed when the stock holds
	/// every item it asks for; the server judges the rest.
	/// </summary>
	private void UpdateView()
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
		this.m_RemainingTimeObj.SetActive(!string.IsNullOrEmpty(this.m_TradeShop.timeInfo));
		this.m_RemainingTime.text = this.m_TradeShop.timeInfo;
		this.m_LabelNotFound.gameObject.SetActive(this.m_TradeShop.tradeShopItem.Count == 0);
		foreach (TradeShopListItemModel.Param info in this.m_TradeShop.tradeShopItem)
		{
			GameObject itemObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_TradeShopListItem")) as GameObject;
			itemObject.transform.parent = this.m_PanelItemList.transform;
			itemObject.transform.localScale = Vector3.one;
			UI_TradeShopListItem item = itemObject.GetComponent<UI_TradeShopListItem>();
			// Non-item requirements always pass, and an item requirement passes only when a stock
			// entry with the same iId has at least the required num. A trade with no requirements
			// is enabled, since TrueForAll on an empty list returns true. Example: a requirement
			// of 5 against a stock of 3 gives a disabled row.
			bool isEnable = info.requirement.TrueForAll(delegate(TradeShopListModel.TradeItemInfo requirement)
			{
				if (requirement.iconType != TradeShopListModel.TradeItemInfo.IconType.Item)
				{
					return true;
				}
				ItemModel.Param stock = Singleton<GlobalDataManager>.I.m_Player.stockItems.Find((ItemModel.Param o) => o.iId == requirement.iId);
				return stock != null && stock.num >= requirement.num;
			});
			item.Open(info, isEnable);
			// Every row reports presses to OnSelectItem, which reads the trade from the row's
			// m_Info.
			item.m_OnButton = this.OnSelectItem;
		}
		this.m_PanelItemList.GetComponent<UIGrid>().Reposition();
	}

	private void RequestTradeShopList(int buildingId)
	{
		TradeListSendParam tradeListSendParam = new TradeListSendParam();
		tradeListSendParam.bId = buildingId;
		Singleton<NetworkManager>.I.Request<TradeListSendParam, TradeShopListModel>(TradeShopListModel.URL, tradeListSendParam, delegate(TradeShopListModel ret)
		{
			Error error = ret.Error;
			if (error == Error.None)
			{
				this.m_TradeShop = ret.result;
				this.UpdateView();
			}
			else
			{
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				// Yes calls SetupTradeShopList again with the same building id, which clears the
				// view and raises the collider again; any other answer leaves for the fatal scene.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result sel)
				{
					if (sel == Dialog.Result.Yes)
					{
						this.SetupTradeShopList(buildingId);
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
			}
		}, string.Empty);
	}

	private void RequestItemTrade(TradeShopListItemModel.Param info)
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		TradeCompleteSendParam tradeCompleteSendParam = new TradeCompleteSendParam();
		tradeCompleteSendParam.id = info.id;
		tradeCompleteSendParam.bId = this.m_buildingId;
		// One entry per requirement in the form "type:id:", and item requirements get the player's
		// current stock count appended, or 0 when no stock entry matches. Example: type 1, id 20
		// and a stock of 7 give "1:20:7", while a non-item requirement stays "1:20:".
		List<string> nowItems = new List<string>();
		foreach (TradeShopListModel.TradeItemInfo tradeItemInfo in info.requirement)
		{
			string requirementText = string.Empty;
			requirementText = requirementText + tradeItemInfo.type + ":";
			requirementText = requirementText + tradeItemInfo.id + ":";
			if (tradeItemInfo.iconType == TradeShopListModel.TradeItemInfo.IconType.Item)
			{
				ItemModel.Param stock = Singleton<GlobalDataManager>.I.m_Player.stockItems.Find((ItemModel.Param o) => o.iId == tradeItemInfo.iId);
				if (stock != null)
				{
					requirementText += stock.num;
				}
				else
				{
					requirementText += 0;
				}
			}
			nowItems.Add(requirementText);
		}
		tradeCompleteSendParam.nowItems = nowItems;
		Singleton<NetworkManager>.I.Request<TradeCompleteSendParam, TradeCompleteModel>(TradeCompleteModel.URL, tradeCompleteSendParam, delegate(TradeCompleteModel ret)
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			Error error = ret.Error;
			if (error != Error.None)
			{
				// These two errors are not retried: after OK the scene changes to the fatal one
				// and this shop is destroyed. Other errors let Yes resend the same trade, which
				// rebuilds nowItems from the stock at that moment.
				if (error == Error.ERR_TRADE_ITEM_NOT_ENOUGH || error == Error.ERR_TRADE_ITEM_LIMIT_BREAK_TIME_OVER)
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, delegate(Dialog.Result s)
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						UnityEngine.Object.Destroy(base.gameObject);
					});
				}
				else
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate(Dialog.Result s)
					{
						if (s == Dialog.Result.Yes)
						{
							this.RequestItemTrade(info);
						}
						else
						{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							UnityEngine.Object.Destroy(base.gameObject);
						}
					});
				}
			}
			else
			{
				// Status and stock are replaced wholesale by the response, so the enabled state
				// worked out in the next UpdateView uses the new counts.
				Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;
				Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
				Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ITEM_TRADE_EXECUTED), delegate(Dialog.Result s)
				{
					// Closing the success dialog reloads the list from the server for the same
					// building.
					this.SetupTradeShopList(this.m_buildingId);
				}, false);
			}
		}, string.Empty);
	}

	private void OnSelectItem(UI_TradeShopListItem item)
	{
		// The confirmation message is a format string that receives the trade title as {0}.
		string message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ITEM_TRADE_CONFIRM), item.m_Info.itemTitle);
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, delegate(Dialog.Result s)
		{
			if (s == Dialog.Result.Yes)
			{
				this.RequestItemTrade(item.m_Info);
			}
		}, false);
	}

	public void Close()
	{
		if (this.m_OnClose != null)
		{
			this.m_OnClose();
		}
	}

	public void OnButton(GameObject buttonObj)
	{
		string name = buttonObj.name;
		// Only a button named exactly "Button Close" reacts. Close runs m_OnClose when it is set
		// and does not deactivate this object itself.
		if (name != null && name == "Button Close")
		{
			this.Close();
		}
	}
}
