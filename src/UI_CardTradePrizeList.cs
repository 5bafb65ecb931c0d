/*
 * Runs a one-slot picker for choosing the trade prize character, built on the shared unit select
 * list. Awake puts a prize item prefab into each select slot. Open fills the headline, builds
 * character holders, subscribes to gestures and loads the stock units. A click or a drop both lead
 * to SetSelectUnit, which checks the unit, stores it in slot 0, refreshes both lists and plays the
 * card's voice. Close passes slot 0, or null on cancel, to the callback given to Open, then resets
 * the slots. Sort and filter settings are read from and written to the common save data.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UI_CardTradePrizeList : UI_UnitSelectList {
	/// <summary>
	/// Stored by Open and called exactly once per Close: with the chosen unit when deciding, with
	/// null when cancelling.
	/// </summary>
	private System.Action<UnitModel.Param> m_OnSelected = null;

	[SerializeField]
	private UILabel m_LabelHeadLine = null;

	public System.Action m_OnClickDescription = null;

	/// <summary>
	/// Fills the {0} placeholder of TradeDescription in the headline, so set both before calling
	/// Open; for example "Need {0}" with a count of 3 shows "Need 3".
	/// </summary>
	public int TradeMaterialCount { get; set; }

	public string TradeDescription { get; set; }

	protected override void Awake() {
		base.Awake();

		// Each select slot gets its own prize item prefab, stored at the same index in
		// m_SelectUnitListItems so that later updates can find it by slot number. The item sits
		// one unit along negative z inside its slot.
		foreach(var v in m_SlotUnits.Select((v, i) => new { v, i })) {
			var path = "UI/Prefabs/UI_UnitListItemTradePrize";
			var obj = Instantiate(Resources.Load(path)) as GameObject;
			obj.transform.parent = m_SlotUnits[v.i].transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.back;
			var item = obj.GetComponent<UI_UnitListItem>();
			m_SelectUnitListItems[v.i] = item;
		}

		if(m_ButtonSort != null) {
			m_ButtonSort.gameObject.SetActive(false);
		}
	}

	#region UI_UnitSelectBaseで使うもののオーバーライド

	/// <summary>
	/// This picker has no decks, so both deck hooks are left empty on purpose.
	/// </summary>
	protected override void SetDeckNo(int deckNo) {}
	protected override void ChangeDeck(int deckNo) {}

	/// <summary>
	/// An empty slot hides its item and shows its placeholder, when a placeholder exists for that
	/// index. A filled slot reopens its item with every stat shown and rewires the press, drag-out
	/// and release handlers. OK is only usable while slot 0 holds a unit.
	/// </summary>
	protected override void UpdateSelectItems() {
		foreach(var v in m_SlotUnits.Select((v, i) => new { v, i })) {
			if(m_SelectUnits[v.i] == null) {
				v.v.gameObject.SetActive(false);
				if(v.i < m_SelectEmptyItems.Count) {
					m_SelectEmptyItems[v.i].gameObject.SetActive(true);
				}
				
				var selectItem = m_SelectUnitListItems[v.i];
				if(null != selectItem) {
					selectItem.gameObject.SetActive(false);
				}
			} else {
				v.v.gameObject.SetActive(true);
				
				if(v.i < m_SelectEmptyItems.Count) {
					m_SelectEmptyItems[v.i].gameObject.SetActive(false);
				}
				
				var param = m_SelectUnits[v.i];
				
				var selectItem = m_SelectUnitListItems[v.i];
				selectItem.gameObject.SetActive(true);
				selectItem.Open(param, SelectItemShowType, false, false, 0);
				selectItem.m_OnRelease = OnRelease;
				selectItem.m_OnDragOut = OnDragOut;
				selectItem.m_OnPress = OnPress;
			}
		}
		
		m_ButtonOK.isEnabled = m_ButtonOK.collider.enabled = m_SelectUnits[0] != null;
	}

	/// <summary>
	/// A drop on the empty placeholder "Empty0" and a drop on an existing prize item both go to
	/// slot 0, so a new drop replaces the current choice.
	/// </summary>
	protected override void OnDropItem(UI_UnitListItem item, GameObject target) {
		// ドラッグリリース、DropTriggerに乗らなければここへ
		if(null != m_StartDraggingObject 
		   && m_StartDraggingObject.name.Contains("UI_UnitListItem")) {
			return;
		}

		UI_UnitSelectList.Error error;
		if(target.name == "Empty0") {
			error = SetSelectUnit(0, item);
			ShowErrorDialog(error);
		} else if(target.name.Contains("UI_UnitListItemTradePrize")) {
			error = SetSelectUnit(0, item);
			ShowErrorDialog(error);
		}
	}

	/// <summary>
	/// Checks come first and return early, so a refused item leaves the slots unchanged. After the
	/// store, the stock list and then the select items are refreshed. The Appear voice loads
	/// asynchronously and plays once loaded, after the character update finishes, while the set
	/// sound plays at once.
	/// </summary>
	protected override UI_UnitSelectList.Error SetSelectUnit(int index, UI_UnitListItem item) {
		var status = IsSelectableItem(item);
		if(status != UI_UnitSelectList.Error.None) {
			return status;
		}
		
		if(IsSelectedUnitItem(item) == true) {
			return UI_UnitSelectList.Error.AlreadySelected;
		}
		
		m_SelectUnits[index] = item.m_Unit;
		SortSelectUnit();
		
		UpdateStockItems(false);
		UpdateSelectItems();
		UpdateCharacter(() => {
			StartCoroutine(
				Singleton<SoundManager>.I.LoadAsyncVoice(item.m_Unit.Card.cardId, SoundManager.VoiceType.Appear, 
				                                         a => { 
					Singleton<SoundManager>.I.PlayVoice(item.m_Unit.Card.cardId, SoundManager.VoiceType.Appear); 
				}));
		});
		Singleton<SoundManager>.I.Play(SoundManager.SE.set);
		
		if(m_OnSetSelectUnit != null) {
			m_OnSetSelectUnit(item);
		}
		                
		return UI_UnitSelectList.Error.None;
	}

	protected bool IsValidCost() {
		return true;
	}

	/// <summary>
	/// Only one slot exists, so every index gets the same fixed position.
	/// </summary>
	public override Vector3 GetDeckCharaPos( int index ) {
		return new Vector3( -3.5f, 3.5f, -18 );
	}

	/// <summary>
	/// Two items match when their Card.cId values are equal, not when they are the same item
	/// object.
	/// </summary>
	protected override bool IsSelectedUnitItem(UI_UnitListItem item) {
		if(null == item) {
			return false;
		}

		if(m_SelectUnits[0] == null) {
			return false;
		}

		return m_SelectUnits[0].Card.cId == item.m_Unit.Card.cId;
	}
	/// <summary>
	/// The joined check runs first, so a card that is both joined and selected reports
	/// AlreadyJoined.
	/// </summary>
	protected override UI_UnitSelectList.Error IsSelectableItem(UI_UnitListItem item) {
		var param = item.m_Unit;
		
		// すでに参加済み
		if(param.Card.HasAlreadyJoined) {
			return UI_UnitSelectList.Error.AlreadyJoined;
		}
		
		// すでに選択済み
		if(IsSelectedUnitItem(item) == true) {
			return UI_UnitSelectList.Error.AlreadySelected;
		}
		
		return UI_UnitSelectList.Error.None;
	}
	private bool IsDeckChanged() {
		return false;
	}
	

	//----------------------------------------------

	public void Open(List<UnitModel.Param> units, System.Action<UnitModel.Param> onClose) {

		m_OnSelected = onClose;
		if(m_LabelHeadLine != null) {
			// An empty or null description gives an empty headline, and string.Format is skipped.
			var desc = (!string.IsNullOrEmpty(TradeDescription)) ? string.Format(TradeDescription, TradeMaterialCount) : string.Empty;
			m_LabelHeadLine.text = desc;
		}
		Clear();

		// One holder per slot item, named CharacterParent0, CharacterParent1 and so on, parented
		// under the OutGameManager and later moved to PosDeckIn.
		foreach(var v in m_SlotItems.Select((v, i) => new { v, i })) {
			var chara = new CharacterInfo();
			var obj = new GameObject();
			obj.transform.parent = Singleton<OutGameManager>.I.transform;//ダイアログの真後ろ
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			obj.name = "CharacterParent" + v.i;
			chara.m_CharacterParent = obj;
			m_CharacterInfos.Add(chara);
		}

		EnableOverAll(true);
		Gesture.onDraggingE += OnDragging;
		Gesture.onTouchDownE += OnTouchDown;
		Gesture.onTouchUpE += OnTouchUp;
		
		m_StockUnits = units;
		// Passive skills are set up on every stock unit before the stock list is built from them.
		foreach(var param in m_StockUnits) param.SetupPassiveSkill();
		m_Page = 0;
		m_PrevPage = 0;
		
		foreach(var item in m_StockUnitListItems) {
			item.gameObject.SetActive(false);
		}
		
		UpdateStockItems(true, 0.5f);
		UpdateSelectItems();
		
		foreach(var chara in m_CharacterInfos) {
			chara.m_CharacterParent.transform.localPosition = CharacterInfo.PosDeckIn;
		}
		
		StartCoroutine(OpenImp());
	}

	public void OnCancelEvent() {
		Close(false);
	}

	public override void Clear() {
		base.Clear();
	
		for(int i = 0; i < m_SelectUnits.Length; ++i) {
			m_SelectUnits[i] = null;
		}
	}
	
	/// <summary>
	/// The callback runs before Clear, so slot 0 still holds the chosen unit when it is passed on.
	/// The sort list is force-closed first.
	/// </summary>
	public override void Close(bool isDecide) {
		
		CloseSortListForce();

		if(isDecide) {
			if(m_OnSelected != null) {
				m_OnSelected(m_SelectUnits[0]);
			}
		} else {
			if(m_OnSelected != null) {
				m_OnSelected(null);
			}
		}

		m_SelectUnits.ToList().Clear();
		
		foreach(var item in m_StockUnitListItems) {
			item.gameObject.SetActive(false);
		}
		
		Clear();
	}

	#endregion
	private void OpenDescription() {
		if(m_OnClickDescription != null) {
			m_OnClickDescription();
		}
	}

	#region ボタンイベント
	/// <summary>
	/// Only cancel and description are handled here; every other message goes to the base class.
	/// </summary>
	public override void OnButtonEvent(string message) {
		switch(message) {
		case "Button Cancel":
			OnCancelEvent();
			break;
		case "Button Description":
			OpenDescription();
			break;

		default:
			base.OnButtonEvent(message);
			break;
		}
	}

	/// <summary>
	/// A click takes the same path as a drop into slot 0, including the error dialog.
	/// </summary>
	protected override void OnClickItem(UI_UnitListItem item) {
		var error = SetSelectUnit(0, item);
		ShowErrorDialog(error);
	}
	#endregion
	protected override UI_UnitListItem.ParamShowType StockItemShowType {
		get { return UI_UnitListItem.ParamShowType.None; }
	}
	
	/// <summary>
	/// The sort type, order and filters are kept under the unit-edit fields of the common save
	/// data, so changes here persist there.
	/// </summary>
	protected override ConfigModel.Param.SortTypeCharacter SortType {
		get {
			return Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditType;
		}
		
		set {
			Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditType = value;
		}
	}
	
	protected override ConfigModel.Param.SortOrder SortOrder {
		get {
			return Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditOrder;
		}
		
		set {
			Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditOrder = value;
		}
	}
	protected override List<ConfigModel.Param.FilterTypeCharacter> FilterTypes {
		get {
			return Singleton<GlobalDataManager>.I.m_CommonSaveData.filter.unitEditFilterTypes;
		}
		
		set {
			Singleton<GlobalDataManager>.I.m_CommonSaveData.filter.unitEditFilterTypes = value;
		}
	}
	protected override UI_UnitListItem.ParamShowType SelectItemShowType {
		get { return UI_UnitListItem.ParamShowType.ALL; }
	}
}
