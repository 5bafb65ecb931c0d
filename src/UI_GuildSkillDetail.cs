/*
 * Drives the detail panel for one guild skill-tree node, where the player chooses how many of each
 * required item to spend toward learning it. Setup builds one UseItemParameter per learn-cost item
 * and fills it from the skill's stocked list and the player's inventory. It then derives a
 * DisplayStatus, picks the first item whose stock falls short, fills the rune panels and shows or
 * hides widgets by status. The plus, minus and max buttons change the selected parameter's
 * useItemNum, and each one redraws through UpdateUseItemButtonView. Open and Close slide the panel
 * with iTween and track the result in isOpened, and apply hands the whole parameter list to
 * m_OnClick.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Message;

/// <summary>
/// ギルド　スキル　詳細画面
/// </summary>
public partial class UI_GuildSkillDetail : UIController
{
	/// <summary>
	/// 使用するアイテムパラメータ
	/// </summary>
	public class UseItemParameter
	{
		/// <summary>
		/// Filled by UpdateUseItemParameter from the learn-cost list at the same index; stockedItem
		/// is the stocked entry with the same iId, or null when none of that item is stocked.
		/// </summary>
		public ItemModel.Param itemCost;
		public ItemModel.Param stockedItem;

		/// <summary>
		/// 使用するアイテム数
		/// </summary>
		public int useItemNum = 0;
		/// <summary>
		/// 所持しているアイテム数
		/// </summary>
		public int ownItemNum = 0;
		/// <summary>
		/// ストックしているアイテム数
		/// </summary>
		public int stockedItemNum = 0;
		/// <summary>
		/// 使用できるアイテム数
		/// </summary>
		public int maxBetItemNum = 0;
	}

	/// <summary>
	/// 表示状況
	/// </summary>
	private enum DisplayStatus
	{
		/// <summary>
		/// GetDisplayStatus never returns Unknown; the other values come from the skill's
		/// learnStatus and the previous node's learnStatus.
		/// </summary>
		Unknown	= -1,
		CanOpen,			// 開けられる
		Opened,				// 開いている
		Locked,				// 開けられない
		NotOpenPrev,		// 開けられない（親の木を開いていない）
	}

	[SerializeField]
	UISprite m_NeedItemBg;									// 後ろにある必要アイテムの画面
	[SerializeField]
    UILabel m_LabelStatusMessage;							// ステータス用　メッセージ
	[SerializeField]
	GameObject m_UseItemNumObj;	
	[SerializeField]
	UILabel m_ItemQtyLabel = null;							// 所有アイテム数
	[SerializeField]
	UILabel m_UseItemLabel = null;							// 使用アイテム数	
    [SerializeField]
    UIButton m_UseItemPlusButton = null;					// 使用アイテムプラスボタン	
    [SerializeField]
    UIButton m_UseItemMinusButton = null;					// 使用アイテムマイナスボタン
	[SerializeField]
	UIButton m_UseItemMaxBetButton = null;					// 使用アイテム入れる最大数　使用できるアイテム数
    [SerializeField]
    UIButton m_ApplyButton;									// 適用ボタン
    [SerializeField]
    UIButtonMessage m_ButtonClose;

    /// <summary>
    /// UIPanel
    /// </summary>
    public UIPanel panel;
    /// <summary>
    /// データ
    /// </summary>
    public UI_GuildSkillTreeItem treeItem;
	/// <summary>
	/// ルーンパネル配列
	/// </summary>
	[SerializeField]
	List<UI_GuildSkillDetailRune> m_Runes = new List<UI_GuildSkillDetailRune>();
	/// <summary>
	/// 使用するアイテムリスト
	/// </summary>
	List<UseItemParameter> m_UseItemParams = new List<UseItemParameter>();
	/// <summary>
	/// 現在選択中の使用するアイテムパラメータ
	/// </summary>
	UseItemParameter m_CurrentUseItemParam;
	/// <summary>
	/// 表示ステータス
	/// </summary>
	DisplayStatus m_DisplayStatus;
	/// <summary>
	/// Becomes true only when the opening slide completes and false when the closing slide
	/// completes, so Close does nothing until an opening slide has finished.
	/// </summary>
	bool isOpened;

	public Action m_OnCloseButton;
	/// <summary>
	/// Receives this panel and every parameter, including items whose useItemNum is still zero.
	/// </summary>
	public Action<UI_GuildSkillDetail, List<UseItemParameter>> m_OnClick;

	/// <summary>
	/// 初期設定
	/// </summary>
	/// <param name="treeItem">ツリーの情報</param>
	public void Setup(UI_GuildSkillTreeItem treeItem)
    {
		// Stored first because every helper below reads treeItem.m_Skill.
		this.treeItem = treeItem;

		// 閉じるボタンの設定
		m_ButtonClose.enabled = true;
		// The close button's message goes to the parent tree's object, not to this panel.
		m_ButtonClose.target = treeItem.m_ParentTree.gameObject;

		//　スキルアイテムのパラメータ初期化
		m_UseItemParams.Clear();
		// One empty parameter per cost item, in the same order, so index i here matches index i of
		// learnCost.items; UpdateAllUseItemParameter relies on that pairing to fill them.
		foreach (var itemCost in treeItem.m_Skill.learnCost.items) {
			var param = new UseItemParameter();
			m_UseItemParams.Add(param);
		}
		// 使用するアイテムパラメータ初期化
		UpdateAllUseItemParameter();

		// 表示状態更新 
		m_DisplayStatus = GetDisplayStatus(treeItem.m_PrevItem);

		// 最初に押せるカーソル位置
		int selectableIndex = this.GetFirstSelectableItemIndex();
		// GetFirstSelectableItemIndex reads m_DisplayStatus set just above, so a node that is not
		// CanOpen, or whose items are all fully stocked, gets -1 and no parameter is selected; the
		// counts then display as zero.
		if (0 <= selectableIndex) {
			m_CurrentUseItemParam = m_UseItemParams[selectableIndex];
		}
		else {
			m_CurrentUseItemParam = null;
		}

		// スキルの必要アイテム（カケラ）表示初期化
		this.InitItemDetailView(selectableIndex);

		
        // ステータス表示初期化
        this.UpdateViewByStatus();
    }
	public void Open() {
		this.OpenNeedItemDialog();
	}
    /// <summary>
    /// Returns without moving while the soulboard tutorial is unfinished and its learn step has
    /// started but not ended, which keeps the panel up during that step.
    /// </summary>
    public void Close(Action onComplete) {
		if (isOpened == false) {
			return;
		}
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsSoulBoradEnd() == false) {
			if (Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial ("unit_soulboard_learn_start") == true) {
				if (Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial ("unit_soulboard_learn_end") == false) {
					return;
				}
			}
		}
        
		// Slides back to local y 0 over 0.5 seconds; onComplete runs before isOpened is cleared.
		iTween.MoveTo(base.gameObject, iTween.Hash("y", 0.0f, "islocal", true, "time", 0.5f, "oncomplete", new Action(()=>{
			if (onComplete != null) {
				onComplete();
			}
			isOpened = false;
		})));
	}

	/// <summary>
	/// 表示ステータス取得
	/// </summary>
	/// <returns>表示ステータス</returns>
	DisplayStatus GetDisplayStatus(UI_GuildSkillTreeItem prevItem) {		
		// learnStatus 2 means opened and 0 means locked; any other value falls through to the
		// parent check, which reads treeItem.m_PrevItem through IsPrevItemLearned. For example,
		// learnStatus 1 gives CanOpen when the previous node's status is 2, and NotOpenPrev
		// otherwise.
		if (treeItem.m_Skill.learnStatus == 2) {		// 開いている
			return DisplayStatus.Opened;
		}
		else if (treeItem.m_Skill.learnStatus == 0) {	// 開けられない
			return DisplayStatus.Locked;
		}
		// 親の木を開いているかチェック
		if (IsPrevItemLearned() == false) {
			return DisplayStatus.NotOpenPrev;
		}
		return DisplayStatus.CanOpen;
	}

	/// <summary>
	/// スキルアイテム詳細画面初期化
	/// </summary>
	/// <param name="selectItemIndex">初期状態で選択できるアイテムのインデックス</param>
	public void InitItemDetailView(int selectItemIndex) {
		List<ItemModel.Param> costItems = treeItem.m_Skill.learnCost.items;
		List<ItemModel.Param> stockedItems = treeItem.m_Skill.learnCost.stockedItemList;
		bool canOpen = m_DisplayStatus == DisplayStatus.CanOpen;

		// Viewの描画更新			
        foreach (var param in m_Runes.Select((v, i) => new { v, i })) {
            if (param.i < costItems.Count) {
				param.v.gameObject.SetActive(true);
				var itemCost = costItems[param.i];
				var stockedItem = stockedItems.Find(i => i.iId == itemCost.iId);
                param.v.UpdateView(itemCost, stockedItem, canOpen);
				param.v.m_OnSelect = OnSelectItem;
                // UpdateView clears each rune's highlight, so only the rune at selectItemIndex
                // ends up highlighted, and -1 leaves none highlighted.
                if (param.i == selectItemIndex) {
                    param.v.SetSelectImageActive(true);
                }
            }
            else {
				param.v.gameObject.SetActive(false);
            }
        }
	}

	/// <summary>
	/// 親のツリーのスキルがすべて開いているかチェック
	/// </summary>
	/// <returns>全て開いている→true</returns>
	public bool IsPrevItemLearned() {
		// A node with no previous node counts as learned.
		if (treeItem.m_PrevItem == null) {
			return true;
		}
		return treeItem.m_PrevItem.m_Skill.learnStatus == 2;
	}

	/// <summary>
	/// 必要アイテム画面を開く
	/// </summary>
	void OpenNeedItemDialog() {
		m_NeedItemBg.width = (int)panel.width;
		
		// The target y is the background height that UpdateViewByStatus set (500 for CanOpen,
		// otherwise 350), so the status view must be applied before opening.
		iTween.MoveTo(base.gameObject, iTween.Hash("y", m_NeedItemBg.height, "islocal", true, "time", 0.5f, "oncomplete", new Action(()=>{
			isOpened = true;
		})));
	}
	
	/// <summary>
	/// 最初に選択されるカーソル位置
	/// </summary>
	/// <returns>カーソル位置 -1でなし</returns>
	public int GetFirstSelectableItemIndex() {
		if (m_DisplayStatus != DisplayStatus.CanOpen) {
			return -1;
		}
		List<ItemModel.Param> costItems = treeItem.m_Skill.learnCost.items;
		List<ItemModel.Param> stockedItems = treeItem.m_Skill.learnCost.stockedItemList;
		// Returns the first item whose stock is below its cost. For example, costs {A:5, B:3} with
		// stock {A:5} skips A and returns 1.
		for (int i = 0; i < costItems.Count; i++) {
			var itemCost = costItems[i];
			// ストックしている正のルーンの個数取得
			int stockedItemNum = 0;
			foreach (var stockedItem in stockedItems) {
				if (stockedItem.iId == itemCost.iId) {
					stockedItemNum = stockedItem.num;
					break;
				}
			}
			if (stockedItemNum < itemCost.num) {			// ストックが足らないアイテムを選択
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// ステータスにより表示更新
	/// </summary>
    public void UpdateViewByStatus() {
        // Hides all three widgets first and then re-enables them by status; Unknown leaves all of
        // them hidden. The label text and color are set either way.
        this.m_LabelStatusMessage.gameObject.SetActive(false);
		this.m_UseItemNumObj.SetActive(false);
        this.m_ApplyButton.gameObject.SetActive(false);
		switch (m_DisplayStatus) {
		case DisplayStatus.CanOpen:
			m_ApplyButton.gameObject.SetActive(true);
			m_UseItemNumObj.SetActive(true);
			m_NeedItemBg.height = 500;
			this.UpdateUseItemButtonView();
			break;
        case DisplayStatus.Opened:
        case DisplayStatus.Locked:
        case DisplayStatus.NotOpenPrev:
            this.m_LabelStatusMessage.gameObject.SetActive(true);
			m_NeedItemBg.height = 350;
            break;
        }
		
        Color labelColor = new Color();
        this.m_LabelStatusMessage.text = GetStatusMessage(out labelColor);
        this.m_LabelStatusMessage.color = labelColor;
    }

	/// <summary>
	/// The message for the status, with the blue of a done skill or the brown of the others.
	/// </summary>
	string GetStatusMessage(out Color labelColor) {
		// Brown is the default; only Opened switches to blue, and CanOpen gets an empty message.
		labelColor = new Color(112f / 255f, 82f / 255f, 40f / 255f);
		switch (m_DisplayStatus) {
		case DisplayStatus.Opened:
			labelColor = new Color(0f, 150f / 255f, 240f / 255f);
			return Singleton<MessageManager>.I.GetMessage(Common_msg.SOULBOARD_OPEN_RELEASED_ALREADY);
		case DisplayStatus.Locked:
			return Singleton<MessageManager>.I.GetMessage(Common_msg.SOULBOARD_OPEN_NOT_YET);
		case DisplayStatus.NotOpenPrev:
			return Singleton<MessageManager>.I.GetMessage(Common_msg.SOULBOARD_OPEN_PREMISE_SKILL);
		}
		return string.Empty;
	}

	/// <summary>
	/// Selects the parameter whose cost item matches itemId; the first match wins, and with no
	/// match the previous selection stays. Only the tapped rune keeps its highlight.
	/// </summary>
	private void OnSelectItem(UI_GuildSkillDetailRune targetRune, int itemId) {
		List<ItemModel.Param> costItems = treeItem.m_Skill.learnCost.items;
		List<ItemModel.Param> stockedItems = treeItem.m_Skill.learnCost.stockedItemList;
		for (int i = 0; i < costItems.Count; i++) {
			var itemCost = costItems[i];
			if(itemId == itemCost.iId){
				m_CurrentUseItemParam = m_UseItemParams[i];
				break;
			}
		}
		foreach (var rune in m_Runes) {
			if (targetRune == rune) {
				rune.SetSelectImageActive(true);
			}else{
				rune.SetSelectImageActive(false);
			}
		}
		this.UpdateUseItemButtonView();
	}
	/// <summary>
	/// 使用するアイテムパラメータ全更新
	/// </summary>
	public void UpdateAllUseItemParameter() {
		int index = 0;
		foreach (var param in m_UseItemParams) {
			this.UpdateUseItemParameter(index);
			++index;
		}
	}

	/// <summary>
	/// 使用するアイテムパラメータ更新
	/// </summary>
	public void UpdateUseItemParameter(int index)
	{
		// Resets useItemNum to 0, so refreshing a parameter discards any pending choice for that
		// item.
		var param = m_UseItemParams[index];
		param.itemCost		= treeItem.m_Skill.learnCost.items[index];
		param.stockedItem	= treeItem.m_Skill.learnCost.stockedItemList.Find(i => i.iId == param.itemCost.iId);
		var ownItem			= Singleton<GlobalDataManager>.I.m_Player.stockItems.Find(i => i.iId == param.itemCost.iId);
		// An item missing from the player's stock counts as 0 owned.
		param.ownItemNum	= ownItem != null ? ownItem.num : 0;
		param.useItemNum	= 0;
		param.stockedItemNum= param.stockedItem != null ? param.stockedItem.num : 0;
		// Remaining amount still needed: a cost of 10 with 4 stocked gives 6. It is 0 or less once
		// the stock already covers the cost.
		param.maxBetItemNum	= param.itemCost.num - param.stockedItemNum;
	}

	/// <summary>
	/// 保有アイテム数表示情報
	/// </summary>
	void UpdateUseItemButtonView() {
		// With no selection, all three counts read 0, which disables the minus, plus and max
		// buttons.
		int ownItemNum	= this.m_CurrentUseItemParam != null ? this.m_CurrentUseItemParam.ownItemNum : 0;
		int useItemNum	= this.m_CurrentUseItemParam != null ? this.m_CurrentUseItemParam.useItemNum : 0;
		int maxBetItemNum = this.m_CurrentUseItemParam != null ? this.m_CurrentUseItemParam.maxBetItemNum : 0;

        this.m_ItemQtyLabel.text	= string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.CMN_HOLDER_NUM_RUNE), ownItemNum);
		this.m_UseItemLabel.text	= useItemNum.ToString();
		if (0 < useItemNum) {
			this.m_UseItemLabel.color = new Color(0f, 150f / 255f, 240f / 255f);
		}
		else {
			this.m_UseItemLabel.color = new Color(112f / 255f, 82f / 255f, 40f / 255f);
		}
		this.m_UseItemPlusButton.isEnabled = true;
		this.m_UseItemMinusButton.isEnabled = true;
		this.m_UseItemMaxBetButton.isEnabled = true;
		this.m_ApplyButton.isEnabled = true;

		// Apply is enabled when any parameter has a positive count, not only the selected one.
		bool canEntry = false;
		foreach(var param in m_UseItemParams){
			if ( 0 < param.useItemNum ) {
				canEntry = true;
				break;
			}
		}
		this.m_ApplyButton.isEnabled = canEntry;
		if (useItemNum <= 0) {
			this.m_UseItemMinusButton.isEnabled = false;
		}
		// Plus and max stop once the pending count reaches either the owned count or the remaining
		// need. For example, 3 owned, 6 needed and 3 pending disables both.
		if (ownItemNum <= useItemNum || maxBetItemNum <= useItemNum ) {
			this.m_UseItemPlusButton.isEnabled = false;
		}
		if (ownItemNum <= useItemNum || maxBetItemNum <= useItemNum ) {
			this.m_UseItemMaxBetButton.isEnabled = false;
		}
		
		// Pushes each parameter's pending count to the rune whose cost item has the same iId.
		foreach (var rune in m_Runes) {
			foreach (var param in m_UseItemParams) {
				if (rune.m_ItemCost.iId == param.itemCost.iId) {
					rune.UpdateItemNum(param.useItemNum);
					break;
				}
			}		
		}
	}

	/// <summary>
	/// 使います　プラスボタン
	/// </summary>
	/// <param name="buttonObj">ボタン</param>
	private void OnClickItemPlusButton(GameObject buttonObj) 
	{
		// The limits come from UpdateUseItemButtonView disabling this button at the bound; this
		// handler only increments.
		this.m_CurrentUseItemParam.useItemNum++;
		this.UpdateUseItemButtonView();
	}

	/// <summary>
	/// 使います　マイナスボタン
	/// </summary>
	/// <param name="buttonObj">ボタン</param>
	private void OnClickItemMinusButton(GameObject buttonObj)
	{
		this.m_CurrentUseItemParam.useItemNum--;
		this.UpdateUseItemButtonView();
	}
	
	/// <summary>
	/// 最大ボタン
	/// </summary>
	/// <param name="buttonObj">ボタン</param>
	void OnClickItemMaxBetButton(GameObject buttonObj) 
	{
		// Takes the smaller of the owned count and the remaining need: 4 owned with 6 needed gives
		// 4, and 9 owned gives 6.
		if (this.m_CurrentUseItemParam.ownItemNum <= this.m_CurrentUseItemParam.maxBetItemNum) { 
			this.m_CurrentUseItemParam.useItemNum = this.m_CurrentUseItemParam.ownItemNum;
		}
		else {
			this.m_CurrentUseItemParam.useItemNum = this.m_CurrentUseItemParam.maxBetItemNum;
		}
		this.UpdateUseItemButtonView();
	}


	/// <summary>
	/// 閉じるボタン
	/// </summary>
	/// <param name="buttonObj">ボタン</param>
	private void OnClickCloseButton(GameObject buttonObj) {
		if (m_OnCloseButton != null)
			m_OnCloseButton();
	}

    /// <summary>
    /// Applyボタン
    /// </summary>
    private void OnClickApplyButton(GameObject buttonObj) 
	{
		if (m_OnClick != null)
			m_OnClick(this, m_UseItemParams);
	}

	/// <summary>
	/// 詳細画面の閉じるボタンが押された
	/// </summary>
	private void OnCloseDetailButtonClick(){
		// Slides the panel again to the current background height.
		OpenNeedItemDialog();
	}

	/// <summary>
	/// 更新
	/// </summary>
	void Update () {
	}
}
