/*
 * Runs the accessory sell-selection screen. The player taps stock accessories to build a selection
 * of up to MAX_BUY_NUM, and the screen keeps item highlights, the count label, the OK button and
 * the gold label in step with that list. Tapping an item moves the cursor, shows its skill info
 * and loads its icon asynchronously, releasing the previous icon. Decide asks for confirmation
 * when a gold-or-higher rarity is selected. Close then eases out, sends any pending favorite
 * changes and finally calls m_OnClose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_AccessoryEditList : UI_AccessoryListBase
{
	/// <summary>
	/// Upper bound on how many accessories can be selected at once; it is both shown in the count
	/// label and enforced when a selection is added.
	/// </summary>
	const int MAX_BUY_NUM = 10;
	
	UILabel m_SelectCountLabel;
	
	/// <summary>
	/// The current selection; GetSelectedList hands out this same instance, so callers see any
	/// later clear or edit.
	/// </summary>
	List<AccessoryModel.Param> m_SelectAccessoriesList = new List<AccessoryModel.Param>();
	
	UILabel m_GoldLabel;
	UITexture m_IconTexture;
	/// <summary>
	/// Path of the icon currently held for m_IconTexture; empty means nothing is loaded and nothing
	/// needs unloading.
	/// </summary>
	string m_LastIconPath = string.Empty;

	public override void Awake()
	{
		base.Awake();

		Transform anchorObject = gameObject.transform;
		
		m_SelectCountLabel = anchorObject.FindChild("Anchor AccessoryName/Sprite Name BG/Label Name").GetComponent<UILabel>();
		m_IconTexture = anchorObject.FindChild("Anchor Sprite/Accessory Sprite").GetComponent<UITexture>();
		m_GoldLabel = anchorObject.FindChild("Anchor Gold/Sprite Money/Sprite (fl_money)/Label Money").GetComponent<UILabel>();
	}

	public override void OnDestroy()
	{
		base.OnDestroy();

		UnloadIconTexture();
	}
	
	protected override void UpdateSelectIcons()
	{
		base.UpdateSelectIcons();
		
		if (m_AccessoryItemList != null)
		{
			//全アクセサリからクエストに選択されているアクセサリを選択
			foreach (UI_AccessoryListItem li in m_AccessoryItemList)
			{
				// すべて false にしてから
				li.OnSelect(false);

				// Items are matched to the selection with ==, so after a rebuild an item is
				// highlighted again only if its accessory compares equal to a selected entry.
				foreach (AccessoryModel.Param acs in m_SelectAccessoriesList)
				{
					if (li.m_Accessory == acs)
					{
						// 選択中は true に
						li.OnSelect(true);
						break;
					}
				}
			}
		}
	}

	public void Setup()
	{
		var accessories = Singleton<GlobalDataManager>.I.m_Player.stockAccessories;
		m_CurrentListPageNum = 0; //新規にページが開かれた時はページ番号は常に0
		// The list is built before ClearSelect, which walks m_AccessoryItemList to turn every
		// highlight off, so the reset covers the new items.
		Setup(accessories);
		ClearSelect();
		UpdateOKButton();
		UpdateSelectCountLabel();
		UpdateGoldLabel();
		UpdateAccessoryPriceLabels();
	}
	
	public List<AccessoryModel.Param> GetSelectedList()
	{
		return m_SelectAccessoriesList;
	}
	
	public void UpdateGoldLabel()
	{
		if (m_GoldLabel == null)
		{
			return;
		}
		
		// The "#,0" format groups thousands and drops decimals, e.g. 1234567 becomes 1,234,567
		// under a culture that groups with commas.
		m_GoldLabel.text = Singleton<GlobalDataManager>.I.m_Player.status.gold.ToString("#,0");
	}

	void UpdateSelectCountLabel()
	{
		// The message is filled with the selected count and the limit, e.g. 3 and 10.
		m_SelectCountLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCESSORY_DEFAULTMSG_SELL), m_SelectAccessoriesList.Count, MAX_BUY_NUM);
	}

	public void ClearSelect()
	{
		// The preview icon is dropped too, since no accessory is focused after a clear.
		UnloadIconTexture();
		m_SelectAccessoriesList.Clear();
		for (int i=0; i < m_AccessoryItemList.Count; i++)
		{
			UI_AccessoryListItem selectitem = m_AccessoryItemList[i];
			selectitem.OnSelect(false);
		}
		
		// 選択カーソルを消してしまう
		m_SelectCursor.SetActive(false);
		UpdatePassiveSkillInfo(null);
		UpdateSelectCountLabel();
	}
	
	void UpdateAccessoryIconSprite(AccessoryModel.Param accessory)
	{
		// アクセサリのアイコン未選択時は更新しない
		if (m_IconTexture != null)
		{
			var imagePath = accessory.GetImagePath();
			// Reloads only when the path changes, so tapping the same accessory again keeps the
			// loaded texture.
			if (m_LastIconPath != imagePath)
			{
				if (m_LastIconPath != string.Empty)
				{
					// The previous icon is released before the new one is requested, so each path
					// loaded for this owner is unloaded once.
					UnloadIconTexture();
				}
				Singleton<ResourceManager>.I.LoadAsyncRequest(imagePath, this, (AssetModel asset) => 
				{
					m_IconTexture.mainTexture = asset.asset as Texture2D;
				});
				// The path is recorded right away, before the load callback runs, so a later
				// change or UnloadIconTexture targets this request even while it is still loading.
				m_LastIconPath = imagePath;
			}
		}
	}
	
	public void UpdateOKButton()
	{
		SetButtonOKEnable(m_SelectAccessoriesList.Count > 0);
	}

	void UnloadIconTexture()
	{
		if (m_LastIconPath != string.Empty)
		{
			m_IconTexture.mainTexture = null;
			Singleton<ResourceManager>.I.Unload(m_LastIconPath, this);
			m_LastIconPath = string.Empty;
		}
	}

	public override void Resume()
	{
		base.Resume();
		
		// Forgets the focused accessory before the refresh below, including UpdateButtonFavorite.
		m_TempAccessory = null;
		UnloadIconTexture();
		ClearSelect();
		UpdateOKButton();
		UpdateSelectCountLabel();
		UpdateGoldLabel();
		UpdateAccessoryPriceLabels();
		UpdateButtonFavorite();
	}
	
	public void ReOpen()
	{
		// Clears the closing flag so Close works again; Setup runs only once the ease-in finishes.
		m_IsClosing = false;
		base.StartCoroutine(OpenEaseInRoutine((() =>
		{
			Setup();
		})));
	}

	public override void OnButton(GameObject buttonObj)
	{
		//ページがスライド中は操作できない
		if (m_IsMovingPage)
		{
			return;
		}
		
		base.OnButton(buttonObj);
		
		switch (buttonObj.name)
		{
			case "Button Cancel":
				// The selection is emptied before closing, so a caller reading GetSelectedList
				// after a cancel finds it empty.
				ClearSelect();
				Close();
				break;
			case "Button Decide":
				ProcessCheckRare();
				break;
			case "Button Favorite":
				var accessory = SetFavorite(true);
				// A favorited accessory cannot be sold, so the one SetFavorite returns is dropped
				// from the selection and its highlight, both matched by uaId.
				if (accessory != null)
				{
					// 選択リストから除去する
					foreach (var val in m_SelectAccessoriesList)
					{
						if (val.uaId == accessory.uaId)
						{
							m_SelectAccessoriesList.Remove(val);
							// Breaking right after Remove keeps the foreach from advancing over
							// the modified list.
							break;
						}
					}
					// リストボタンから解除
					foreach (UI_AccessoryListItem item in m_AccessoryItemList)
					{
						if (item.m_Accessory.uaId == accessory.uaId)
						{
							item.OnSelect(false);
							break;
						}
					}
					
					UpdateOKButton();
					UpdateSelectCountLabel();
				}
				break;
			case "Button UnFavorite":
				SetFavorite(false);
				break;
			case "Button Weapon":
				SwitchWeaponEvent();
				break;
		}
	}
	
	void Close()
	{
		// Guards against a second Close while the ease-out plays, e.g. Decide tapped twice.
		if (m_IsClosing)
		{
			return;
		}
		m_IsClosing = true;
		// Runs after the ease-out: pending favorite changes are sent first, and m_OnClose(null) is
		// called once that request ends, or at once if nothing changed.
		var close = new Action(() => {
			var end = new Action(() =>
			{
				// 処理終了
				m_OnClose(null);
			});
			if (m_HasUpdateFavorite)
			{
				RequestAccessoryUpdateFavorite(end);
			}
			else
			{
				end();
			}
		});
		StartCoroutine(CloseEaseOutRoutine(close));
	}

	void SwitchWeaponEvent()
	{
		if (m_HasUpdateFavorite)
		{
			// Favorite changes are flushed first, with m_OnSwitchWeapon passed as the completion.
			RequestAccessoryUpdateFavorite(m_OnSwitchWeapon);
		}
		else
		{
			m_OnSwitchWeapon();
		}
	}

	void ProcessCheckRare()
	{
		// サーバ上は、レアリティ3が固定値なのでここでの判定もそれと同じ3個のみ可能性がたかくなっている
		
		// リストが空、または最小ならば、何もせずもどる
		if (m_SelectAccessoriesList == null || m_SelectAccessoriesList.Count <= 0)
		{
			Close();
			return;
		}
		// その前に、ダイアログを表示しなければならない場合は、表示する
		var highRarityAccessoryList = m_SelectAccessoriesList.Where((x) => x.rar >= (int)Constant.AccessoryRarity.GOLD).ToList();
		if ( highRarityAccessoryList.Count <= 0)
		{
			Close();
			return;
		}
		
		// ダイアログ処理
		string strMessage = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCESSORY_WARN_SELL_RARE);
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, strMessage, (Dialog.Result res) => {
			// Answering No leaves the screen open with the selection intact.
			if (res == Dialog.Result.No )
			{
				return;
			}
			
			Close();
			
		}, false);
	}
	
	//アクセサリリスト更新された時
	protected override void OnSetupAccessoryList()
	{
		// Runs each time the list is rebuilt, so the rebuilt items get OnButtonListItem as their
		// tap handler.
		SetButtonItemCallback(OnButtonListItem);
		UpdateArrowCursor();
	}

	void OnButtonListItem(UI_AccessoryListItem item)
	{
		if (!m_SelectCursor.activeSelf)
		{
			m_SelectCursor.SetActive(true);
		}
		// Focus (cursor, skill info, icon, m_TempAccessory) moves to the tapped item even when a
		// dialog below refuses the selection.
		m_SelectCursor.transform.localPosition = item.transform.localPosition;
		UpdatePassiveSkillInfo(item.m_Accessory);
		UpdateAccessoryIconSprite(item.m_Accessory);
		m_TempAccessory = item.m_Accessory;
		
		UpdateButtonFavorite();
		// The deselect check comes before the limit checks, so with 10 selected the player can
		// still unselect an item.
		if (m_SelectAccessoriesList.Contains(item.m_Accessory))
		{ // 既に選択しているアクセサリーを選んだ場合選択解除
			m_SelectAccessoriesList.Remove(item.m_Accessory);
			item.OnSelect(false);
		}
		else
		{ // 新しいアクセサリーを選択
			// 装備キャラがいる場合は売却できない
			if (item.m_EquipedUnit != null)
			{
				string strMessage = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCESSORY_SELL_WARN_EQUIP), item.m_EquipedUnit.Name);
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, strMessage, null, false);
				return;
			}
			// 一度に売却できないリミットに達した場合
			if (m_SelectAccessoriesList.Count >= MAX_BUY_NUM)
			{
				
				string strMessage = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCESSORY_SELL_WARN_MULTI_LIMIT), MAX_BUY_NUM);
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, strMessage, null, false);
				return;
			}
			// お気に入り設定済みは売却できない
			if (item.m_Accessory.favorite)
			{
				string strMessage = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCESSORY_SELL_WARN_FAVARITE));
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, strMessage, null, false);
				return;
			}
			m_SelectAccessoriesList.Add(item.m_Accessory);
			item.OnSelect(true);
		}
		
		UpdateSelectCountLabel();
		
		UpdateOKButton();
	}
}
