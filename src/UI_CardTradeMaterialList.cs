/*
 * Runs a selection screen where the player fills four material slots from a stock grid of items
 * and cards, then hands the chosen materials back to the caller. Open loads the stock, subscribes
 * to touch gestures and animates the panels in. Drops and swaps change the shared
 * m_SelectMaterials array; every change compacts it, then redraws the stock grid and the slots
 * from that array, so the array is the single source of truth for what the screen shows. Close
 * reports the slots, or null on cancel, and clears them.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class UI_CardTradeMaterialList :UI_UnitSelectList
{
	/// <summary>
	/// Callback given to Open; Close invokes it with the slot list on confirm or with null on
	/// cancel.
	/// </summary>
	private System.Action<List<CardTradeMaterial>> m_OnSelected = null;
	private List<ItemModel.Param> m_StockItems = null;

	/// <summary>
	/// Exact number of filled slots required before the OK button enables; since there are four
	/// slots, a value above 4 can never be met.
	/// </summary>
	public int MaterialCount { get; set; }

	
	[SerializeField] private UILabel m_LabelHeadLine = null;
	[SerializeField] private UILabel m_LabelHeadLineNum = null;
	[SerializeField] private UILabel m_LabelHeadLineMax = null;

	/// <summary>
	/// Sized to match the four slot drop targets Empty0 to Empty3.
	/// </summary>
	private ItemModel.Param[] m_SelectItems = new ItemModel.Param[4];
	/// <summary>
	/// Selected materials per slot; kept packed to the front by SortSelectUnit, with null marking
	/// an empty slot.
	/// </summary>
	private CardTradeMaterial[] m_SelectMaterials = new CardTradeMaterial[4];


	protected override void Awake()
	{
		// Builds one pooled stock cell per grid position; UpdateStockItems later reuses these
		// cells for every page instead of creating new ones.
		for( int index = 0; index < UnitNumParLine * UnitNumParColumn; ++index )
		{
			GameObject item = Object.Instantiate( Resources.Load("UI/Prefabs/UI_TradeListItem") ) as GameObject;
			item.transform.parent = m_StockUnitParent.transform;
			// Centres the grid with integer division; with 5 cells per line and 3 lines, index 7
			// is column 2 and row 1, so x = (2-2)*135 = 0 and y = (1-1)*-140 = 0, the middle cell.
			float x =	( (index%UnitNumParLine) - UnitNumParLine/2 ) * 135.0f;
			float y =	( (index/UnitNumParLine) - UnitNumParColumn/2) * -140.0f;
			item.transform.localPosition = new Vector3(x,y,-1.0f);
			item.transform.localScale = Vector3.one;
			UI_UnitListItem script = item.GetComponent<UI_UnitListItem>();
			m_StockUnitListItems.Add(script);
		}

		string prefabName = "UI/Prefabs/UI_UnitSortList";
		GameObject slItem = Object.Instantiate( Resources.Load(prefabName) ) as GameObject;
		slItem.transform.parent = this.transform;
		slItem.transform.localScale = Vector3.one;
		slItem.transform.localPosition = Vector3.zero;
		m_UnitSortList = slItem.GetComponent<UI_UnitSortList>();
		// The sort list starts hidden and is only parented here so it exists before any sort
		// button is used.
		m_UnitSortList.gameObject.SetActive(false);

		m_LabelSort.text = SortTypeToMessage(SortType);


		// Each slot anchor gets its own list item, and the item is stored at the same index so
		// slot i always maps to m_SelectUnitListItems[i].
		foreach(var tuple in m_SlotUnits.Select((v,i) => new{v,i}))
		{

			string prefabFileName = "UI/Prefabs/UI_UnitListItemMaterial";


			GameObject slotUnit = Object.Instantiate( Resources.Load(prefabFileName) ) as GameObject;
			slotUnit.transform.parent = m_SlotUnits[tuple.i].transform;
			slotUnit.transform.localScale = Vector3.one;
			slotUnit.transform.localPosition = Vector3.back;
			UI_UnitListItem script = slotUnit.GetComponent<UI_UnitListItem>();
			m_SelectUnitListItems[tuple.i] = script;
			
		}
	}

	private void UpdateHeadLine(){
		if( null != m_LabelHeadLine ){
			m_LabelHeadLine.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.AGENCY_HUD_MAT);
		}
		if( null != m_LabelHeadLineNum ){
			m_LabelHeadLineNum.text = CountMaterials().ToString();
		}
		if( null != m_LabelHeadLineMax ){
			m_LabelHeadLineMax.text = MaterialCount.ToString();
		}
	}

	protected override void SetDeckNo(int deckNo){
	}
	protected override void ChangeDeck(int deckNo)
	{
	}
	protected override bool CanChangeDeck(int deckNo)
	{
		return false;
	}
	/// <summary>
	/// Redraws each slot from m_SelectMaterials: a card or item entry shows its list item and hides
	/// the empty placeholder, anything else shows the placeholder. Handlers are reattached on every
	/// redraw so a filled slot can be dragged out or pressed again.
	/// </summary>
	protected override void UpdateSelectItems()
	{
		foreach( var data in m_SlotUnits.Select((v,i) => new{v,i} ) )
		{
			if( null != m_SelectMaterials[data.i] && m_SelectMaterials[data.i].type == CardTradeMaterial.TypeIndex.Card )
			{
				data.v.gameObject.SetActive(true);
				// The placeholder list may hold fewer entries than there are slots, so the index
				// is bounds-checked before use.
				if( data.i < m_SelectEmptyItems.Count ){
					m_SelectEmptyItems[data.i].gameObject.SetActive(false);
				}

				UnitModel.Param unit = m_SelectMaterials[data.i].Unit;
				UI_UnitListItem unitItem = m_SelectUnitListItems[data.i];
				if( unit != null && m_SelectItems != null )
				{
					unitItem.gameObject.SetActive(true);


					unitItem.Open(unit, SelectItemShowType, false );

					unitItem.m_OnRelease = OnRelease;
					unitItem.m_OnDragOut = OnDragOut;
					unitItem.m_OnPress = OnPress;
				}
			}else if( null != m_SelectMaterials[data.i] && m_SelectMaterials[data.i].type == CardTradeMaterial.TypeIndex.Item ){
				data.v.gameObject.SetActive(true);
				if( data.i < m_SelectEmptyItems.Count ){
					m_SelectEmptyItems[data.i].gameObject.SetActive(false);
				}
				
				ItemModel.Param item = m_SelectMaterials[data.i].Item;
				UI_UnitListItem unitItem = m_SelectUnitListItems[data.i];
				if( item != null && m_SelectItems != null )
				{
					unitItem.gameObject.SetActive(true);

					unitItem.Open(item, SelectItemShowType);

					
					unitItem.m_OnRelease = OnRelease;
					unitItem.m_OnDragOut = OnDragOut;
					unitItem.m_OnPress = OnPress;
				}
			}else{
				data.v.gameObject.SetActive(false);
				if( data.i < m_SelectEmptyItems.Count ){
					m_SelectEmptyItems[data.i].gameObject.SetActive(true);
				}
				UI_UnitListItem unitItem = m_SelectUnitListItems[data.i];
				if( null != unitItem ){
					unitItem.gameObject.SetActive(false);
				}
			}
		}


		UpdateHeadLine();

		//決定ボタン
		{
			// OK is enabled only while the filled count equals MaterialCount exactly, so both too
			// few and too many keep it off.
			bool enable = IsValidSelectUnits();
			m_ButtonOK.collider.enabled = enable;
			m_ButtonOK.isEnabled = enable;
		}
	}

	protected override void OnDropItem(UI_UnitListItem item, GameObject target)
	{
		
		//ドロップ開始したい場合のタッチが入らないように ステータスウィンドウドラッグ中はドロップさせない
		if( null != m_StartDraggingObject && m_StartDraggingObject.name.Contains("UI_UnitListItem") )
		{
			return;
		}

		// The slot is chosen from the drop target's name; because SetSelectUnit compacts
		// afterwards, dropping on Empty3 while only slot 0 is filled ends up in slot 1.
		if( target.name == "Empty0" ){
			// スロットにドロップ
			Error error = SetSelectUnit(0, item);
			ShowErrorDialog(error);
		}else if( target.name == "Empty1" ){
			// スロットにドロップ
			Error error = SetSelectUnit(1, item);
			ShowErrorDialog(error);
		}else if( target.name == "Empty2" ){
			// スロットにドロップ
			Error error = SetSelectUnit(2, item);
			ShowErrorDialog(error);
		}else if( target.name == "Empty3" ){
			// スロットにドロップ
			Error error = SetSelectUnit(3, item);
			ShowErrorDialog(error);
		}else if( target.name == "StockUnitWindow" ){
			//ドロップ失敗
		}else{
			//相手がUnitItemだったら移動 →同じ要素ならドラック開始地点に戻す
			if( null != m_StartDraggingObject ){
				// Any other target is looked up among the slot list items; if it is one, the
				// dragged item swaps into that filled slot.
				var targetItems = (from i in m_SelectUnitListItems where i.gameObject == target select i );
				UI_UnitListItem targetSelectUnit = targetItems.FirstOrDefault();
				if( targetSelectUnit != null ){
					Error error = ExchangeSelectUnit(item, targetSelectUnit);
					ShowErrorDialog(error);
				}
			}
		}

	}

	//リストをソートする
	protected override void SortSelectUnit()
	{
		// Compacts the slots while keeping their order, so that [A, null, B, null] becomes [A, B,
		// null, null].
		List<CardTradeMaterial> units = new List<CardTradeMaterial>();
		for( int index = 0; index < m_SelectMaterials.Length; ++index )
		{
			if( null != m_SelectMaterials[index] )
			{
				units.Add(m_SelectMaterials[index]);
			}
			m_SelectMaterials[index] = null;
		}

		foreach( var data in units.Select((v,i) => new{v,i}) )
		{
			m_SelectMaterials[data.i] = data.v;
			m_SelectMaterials[data.i].type = data.v.type;
		}

	}

	/// <summary>
	/// Validates the item, writes a new material into the slot (replacing whatever was there),
	/// compacts, redraws both lists, plays the set sound and notifies m_OnSetSelectUnit. Returns
	/// the first check that failed without changing anything.
	/// </summary>
	protected override Error SetSelectUnit(int index, UI_UnitListItem item)
	{
		Error check = IsSelectableItem(item);
		if( Error.None != check )
		{
			return check;
		}
		if( IsSelectedUnitItem(item) )
		{
			return Error.AlreadySelected;
		}

		if( item.Type == UI_UnitListItem.UnitType.Unit ){
			CardTradeMaterial card = new CardTradeMaterial();
			card.type = CardTradeMaterial.TypeIndex.Card;
			card.Item = null;
			card.Unit = item.m_Unit;
			m_SelectMaterials[index] = card;

			// The return voice for the card plays only after its asset finishes loading
			// asynchronously.
			StartCoroutine(Singleton<SoundManager>.I.LoadAsyncVoice(item.m_Unit.Card.cardId, SoundManager.VoiceType.Return, (AssetModel a) => {
				Singleton<SoundManager>.I.PlayVoice(item.m_Unit.Card.cardId, SoundManager.VoiceType.Return);
			}));
		}
		else if( item.Type == UI_UnitListItem.UnitType.ItemAsUnit ){
			CardTradeMaterial card = new CardTradeMaterial();
			card.type = CardTradeMaterial.TypeIndex.Item;
			card.Item = item.m_Item;
			card.Unit = null;
			m_SelectMaterials[index] = card;
		}

		SortSelectUnit();
		UpdateStockItems(false);
		UpdateSelectItems();
		Singleton<SoundManager>.I.Play(SoundManager.SE.set);
		if( null != m_OnSetSelectUnit )
		{
			m_OnSetSelectUnit(item);
		}
		return Error.None;
	}

	/// <summary>
	/// Tells each item cell on the stock page how many of its copies are already in slots; the same
	/// item id in two slots gives 2.
	/// </summary>
	private void UpdateItemStockNum()
	{
		IEnumerable<UI_UnitListItem> itemUnits = from x in m_StockUnitListItems where x.Type == UI_UnitListItem.UnitType.ItemAsUnit select x;
		foreach( UI_UnitListItem itemUnit in itemUnits )
		{
			int itemIid = itemUnit.m_Item.iId;
			// Items are matched by iId, so several slots holding the same item all count towards
			// its cell.
			int count = m_SelectMaterials.Count(mat => mat != null && mat.type == CardTradeMaterial.TypeIndex.Item && mat.Item.iId == itemIid);
			itemUnit.ItemStockMinusNum = count;
			itemUnit.UpdateItemNumLabel();
		}
	}

	/// <summary>
	/// Finds the slot holding the released item, empties it, compacts, and then runs the removal
	/// animation; onComplete(false) reports that nothing was removed.
	/// </summary>
	protected override void RemoveSelectUnit(UI_UnitListItem item, System.Action<bool> onComplete)
	{

		if( null == item )
		{
			if( onComplete != null )
			{
				onComplete(false);
			}
			return;
		}

		int index = -1;
		switch(item.Type){
		case UI_UnitListItem.UnitType.Unit:
			// Cards are matched by their unique UeId, while items are matched by iId and remove
			// only the first slot holding that item.
			index = System.Array.FindIndex(m_SelectMaterials, mat => mat != null && mat.type == CardTradeMaterial.TypeIndex.Card && mat.Unit.UeId == item.m_Unit.UeId);
			break;
		case UI_UnitListItem.UnitType.ItemAsUnit:
			index = System.Array.FindIndex(m_SelectMaterials, mat => mat != null && mat.type == CardTradeMaterial.TypeIndex.Item && mat.Item.iId == item.m_Item.iId);
			break;
		}

		if( index < 0 )
		{
			if( onComplete != null )
			{
				onComplete(false);
			}
			return;
		}

		m_SelectMaterials[index].type = CardTradeMaterial.TypeIndex.None;
		m_SelectMaterials[index] = null;
		SortSelectUnit();
		UpdateItemStockNum();
		// The stock counts are refreshed immediately, but the full redraw waits for the animation
		// in RemoveSelectUnitAction.
		StartCoroutine(RemoveSelectUnitAction(item, onComplete));
	}

	protected override IEnumerator RemoveSelectUnitAction(UI_UnitListItem item, System.Action<bool> onComplete)
	{
		// Waits only if the item actually started its 0.2 s change animation, so the redraw does
		// not cut it short.
		if( item.PlayChangUnitActing( 0.2f ) )
		{
			yield return new WaitForSeconds(0.2f);
		}
		UpdateStockItems(false);
		UpdateSelectItems();
		Singleton<SoundManager>.I.Play(SoundManager.SE.off);

		if( onComplete != null )
		{
			onComplete(true);
		}
	}

	protected void SortSelectItem()
	{
	}
	

	/// <summary>
	/// Puts src into the slot currently holding dst. dst must already be in a slot or the result is
	/// Unknown, and src passes the same checks as a fresh selection.
	/// </summary>
	protected override Error ExchangeSelectUnit(UI_UnitListItem src, UI_UnitListItem dst)
	{
		if( null == src || null == dst )
		{
			return Error.Unknown;
		}

		Error check = IsSelectableItem(src);
		if( Error.None != check )
		{
			return check;
		}
		if( IsSelectedUnitItem(src) )
		{
			return Error.AlreadySelected;
		}

		int srcIndex = -1;
		switch( src.Type ){
		case UI_UnitListItem.UnitType.Unit:
			srcIndex = System.Array.FindIndex(m_SelectMaterials, mat => mat != null && mat.type == CardTradeMaterial.TypeIndex.Card && mat.Unit.UeId == src.m_Unit.UeId);
			break;
		case UI_UnitListItem.UnitType.ItemAsUnit:
			srcIndex = System.Array.FindIndex(m_SelectMaterials, mat => mat != null && mat.type == CardTradeMaterial.TypeIndex.Item && mat.Item.iId == src.m_Item.iId);
			break;
		}
		int dstIndex = -1;
		switch( dst.Type ){
		case UI_UnitListItem.UnitType.Unit:
			dstIndex = System.Array.FindIndex(m_SelectMaterials, mat => mat != null && mat.type == CardTradeMaterial.TypeIndex.Card && mat.Unit.UeId == dst.m_Unit.UeId);
			break;
		case UI_UnitListItem.UnitType.ItemAsUnit:
			dstIndex = System.Array.FindIndex(m_SelectMaterials, mat => mat != null && mat.type == CardTradeMaterial.TypeIndex.Item && mat.Item.iId == dst.m_Item.iId);
			break;
		}
		if( dstIndex < 0 )
		{
			return Error.Unknown;
		}

		// A copy of the slot's previous contents, taken before the following lines overwrite it.
		CardTradeMaterial srcMat = new CardTradeMaterial();
		srcMat.type = m_SelectMaterials[dstIndex].type;
		srcMat.Unit = m_SelectMaterials[dstIndex].Unit;
		srcMat.Item = m_SelectMaterials[dstIndex].Item;
		CardTradeMaterial.TypeIndex type = CardTradeMaterial.TypeIndex.None;
		if( src.Type == UI_UnitListItem.UnitType.Unit ){
			type = CardTradeMaterial.TypeIndex.Card;
		}
		if( src.Type == UI_UnitListItem.UnitType.ItemAsUnit ){
			type = CardTradeMaterial.TypeIndex.Item;
		}
		// Both payload fields are copied from src, so the field that does not match the new type
		// carries src's null, or whatever src holds there.
		m_SelectMaterials[dstIndex].type = type;
		m_SelectMaterials[dstIndex].Unit = src.m_Unit;
		m_SelectMaterials[dstIndex].Item = src.m_Item;

		if( srcIndex >= 0 ){
			m_SelectMaterials[srcIndex].type = srcMat.type;
			m_SelectMaterials[srcIndex].Unit = srcMat.Unit;
			m_SelectMaterials[srcIndex].Item = srcMat.Item;
		}
		
		UpdateStockItems(false);
		UpdateSelectItems();

		// The voice cue is keyed on the slot's previous card, dst, rather than on src.
		if( dst.Type == UI_UnitListItem.UnitType.Unit ){
			if(dst.m_Unit != null){
			StartCoroutine(Singleton<SoundManager>.I.LoadAsyncVoice(dst.m_Unit.Card.cardId, SoundManager.VoiceType.Return, (AssetModel a) => {
				Singleton<SoundManager>.I.PlayVoice(dst.m_Unit.Card.cardId, SoundManager.VoiceType.Return);
			}));
			}
		}
		Singleton<SoundManager>.I.Play(SoundManager.SE.set);

		return Error.None;
	}

	protected bool IsValidCost()
	{
		return true;
	}

	//既に選択した要素かチェック
	protected override bool IsSelectedUnitItem(UI_UnitListItem item)
	{
		if( null == item )
		{
			return false;
		}
		for( int index = 0; index < m_SelectMaterials.Length; ++index )
		{
			var mat = m_SelectMaterials[index];
			if( mat == null ){
				continue;
			}
			if(item.Type == UI_UnitListItem.UnitType.Unit && mat.type == CardTradeMaterial.TypeIndex.Card){
				if( item.m_Unit.Card.cId == mat.Unit.Card.cId )
				{
					return true;
				}
			}
		}
		return false;
	}
	//選択できるアイテムかチェック
	protected override Error IsSelectableItem(UI_UnitListItem item)
	{
		if( item.Type == UI_UnitListItem.UnitType.Unit ){
			//選択済み
			if( IsSelectedUnitItem(item) )
			{
				return Error.AlreadySelected;
			}
			// 編成中
			if( item.m_Unit.Card.IsInDeckMember )
			{
				return Error.IsInDeckMember;
			}

			// 探索PTのメンバー
			if( item.m_Unit.Card.IsInExplore )
			{
				return Error.IsInExplore;
			}

			switch(item.m_Unit.Card.GetTradeState())
			{
			case CardModel.Param.TradeState.Deny:
				return Error.IsExclusive;
			case CardModel.Param.TradeState.Exchanged:
				return Error.IsExchanged;
			case CardModel.Param.TradeState.Allow:
			// Unlisted trade states are treated as tradable.
			default:
				return Error.None;
			}


		} else if (item.Type == UI_UnitListItem.UnitType.ItemAsUnit) {
			ItemModel.Param itemParam = item.m_Item;
			// An item is blocked only when its displayed stock has reached exactly zero.
			if(item.ItemStockNum == 0) {
				return Error.StockShortage;
			}

			return Error.None;
		}

		return Error.Unknown;
	}

	private bool IsDeckChanged()
	{
		return false;
	}


	/// <summary>
	/// Entry point for the screen. It clears earlier slots, creates one character parent per slot
	/// under OutGameManager, blocks input with the overall overlay, subscribes to gestures and
	/// stores the stock lists before the first draw.
	/// </summary>
	public void Open(List<UnitModel.Param> units, List<ItemModel.Param> items, System.Action<List<CardTradeMaterial>> onClose ){

		Clear();

		//キャラクター用親、つくる
		foreach( var tuple in m_SlotItems.Select((v,i) => new{v,i}))
		{
			UI_UnitSelectList.CharacterInfo t = new UI_UnitSelectList.CharacterInfo();
			GameObject characterParent = new GameObject();
			characterParent.transform.parent = Singleton<OutGameManager>.I.transform;
			characterParent.transform.localScale = Vector3.one;
			characterParent.transform.localPosition = Vector3.zero;
			characterParent.name = "CharacterParent" + tuple.i;
			t.m_CharacterParent = characterParent;
			m_CharacterInfos.Add(t);
		}

		EnableOverAll(true);

		Gesture.onDraggingE += OnDragging;
		Gesture.onTouchDownE += OnTouchDown;
		Gesture.onTouchUpE += OnTouchUp;

		m_OnSelected = onClose;
		m_StockItems = items;
		m_StockUnits = units;

		foreach( UnitModel.Param unit in m_StockUnits )
		{
			// Passive skills are set up on every stock unit before drawing, because the skilled
			// stats are used by some sort keys.
			unit.SetupPassiveSkill();
		}

		m_Page = 0;
		m_PrevPage = 0;
		foreach( var item in m_StockUnitListItems )
		{
			// All cells start hidden so that cells left unused on the first page do not show stale
			// content before the slide-in.
			item.gameObject.SetActive(false);
		}
		// The 0.5 s delay makes the cell slide-in start as the panel move-in below finishes.
		UpdateStockItems(true, 0.5f);
		UpdateSelectItems();

		StartCoroutine(OpenImp());
	}

	protected override IEnumerator OpenImp()
	{
		// The stock panel rises from below while the slots drop from above, each slot 0.1 s after
		// the previous one; input is released after 0.5 s, when the stock panel has arrived.
		m_UnitsStock.transform.localPosition = new Vector3(0.0f, -1280.0f);
		iTween.MoveTo(m_UnitsStock, iTween.Hash("y", 0.0f, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuart));

		for( int i = 0; i < m_SlotItems.Count; ++i )
		{
			m_SlotItems[i].transform.localPosition = new Vector3(0.0f, 1280.0f);

			iTween.MoveTo(m_SlotItems[i], iTween.Hash("y", 0.0f, "islocal", true, "time", 0.5f, "delay", i * 0.1f, "easetype", iTween.EaseType.easeInOutQuart));
		}
		yield return new WaitForSeconds(0.5f);

		EnableOverAll(false);
	}

	/// <summary>
	/// Fills the pooled cells for the current page: all items come first, then a page of filtered
	/// and sorted units. It then refreshes the page label, OK button, arrows and stock counts.
	/// </summary>
	protected override void UpdateStockItems(bool bChange, float delay = 0.0f)
	{
		//クエストカード並び順を決める
		System.Func<ConfigModel.Param.SortTypeCharacter, System.Func<UnitModel.Param,int>> GetSortFunc = (s)=>{
			switch(s)
			{
			case ConfigModel.Param.SortTypeCharacter.Date:
				return u=>(int)u.UcId;

			case ConfigModel.Param.SortTypeCharacter.Level:
				return u=>u.Level;
			case ConfigModel.Param.SortTypeCharacter.HP:
				return u=>u.SkilledHP;
			case ConfigModel.Param.SortTypeCharacter.SP:
				return u=>u.SkilledSP;
			case ConfigModel.Param.SortTypeCharacter.ATK:
				return u=>u.SkilledAtk;
			case ConfigModel.Param.SortTypeCharacter.DEF:
				return u=>u.SkilledDef;
			case ConfigModel.Param.SortTypeCharacter.HIT:
				return u=>u.SkilledHit;
			case ConfigModel.Param.SortTypeCharacter.Cost:
				return u=>u.Card.cost;
			case ConfigModel.Param.SortTypeCharacter.Total:
				return u=>u.SkilledTotalParam;
			case ConfigModel.Param.SortTypeCharacter.Rare:
				return u=>u.Card.rar;
			case ConfigModel.Param.SortTypeCharacter.Exceed:
				return u=>(int)u.Card.exceedCnt;
			case ConfigModel.Param.SortTypeCharacter.Love:
				return u=>(int)u.Card.love;
			case ConfigModel.Param.SortTypeCharacter.Style:
				return u=>(int)u.Card.WeaponType;
			case ConfigModel.Param.SortTypeCharacter.Tribe:
				return u=>u.Card.tribeType1;
			default:
				return u=>(int)u.UcId;
			}
		};
		var sortFunc = GetSortFunc(SortType);

		// LINQ ordering is stable, so units with equal keys keep their order in m_StockUnits.
		var pu = SortOrder==ConfigModel.Param.SortOrder.ASC
			?m_StockUnits.Where(u=>FilterUnit(u)).OrderBy(u=>sortFunc(u))
				:m_StockUnits.Where(u=>FilterUnit(u)).OrderByDescending(u=>sortFunc(u));

		// Paging applies only to units; items are added in full on every page and occupy the first
		// cells.
		var units = pu.Skip(m_Page*UnitNumParPage).Take(UnitNumParPage).ToList();



		var items = new List<ItemModel.Param>();
		items.AddRange(m_StockItems);

		foreach( var data in m_StockUnitListItems.Select((v,i) => new{v,i}) )
		{
			// Cells beyond items plus units are hidden; with 3 items, 8 units and 15 cells, cells
			// 0-2 show items, 3-10 show units and 11-14 are hidden.
			int numList = items.Count + units.Count;
			if( data.i < numList )
			{
				if( data.i < items.Count )
				{
					ItemModel.Param item = items[data.i];
					
					data.v.gameObject.SetActive(true);

					data.v.Open(item, StockItemShowType );

					data.v.m_OnRelease = OnRelease;
					data.v.m_OnDragOut = OnDragOut;
					data.v.m_OnPress = OnPress;
					data.v.m_OnLongPress = OnLongPress;

					// A stock entry that is not selectable stays in the list but is drawn with its
					// enabled colour off.
					data.v.SetColorEnable(IsSelectableItem(data.v) == Error.None);
				}else
				{
					int unitIndex = data.i - items.Count;
					UnitModel.Param unit = units[unitIndex];
					
					data.v.gameObject.SetActive(true);

					data.v.Open(unit, StockItemShowType, true, m_SelectUnits);
					

					data.v.m_OnRelease = OnRelease;
					data.v.m_OnDragOut = OnDragOut;
					data.v.m_OnPress = OnPress;
					data.v.m_OnLongPress = OnLongPress;


					data.v.SetColorEnable(IsSelectableItem(data.v) == Error.None);
				}

				if( bChange )
				{
					// Stops any running slide so that paging quickly does not stack tweens on the
					// same cell.
					iTween.StopByName(data.v.m_Root, "UnitItem");
					int columnIndex = data.i % UnitNumParLine;

					// Moving forward slides cells in from the right, with the left column first;
					// moving back slides them in from the left, with the right column first.
					if( m_PrevPage <= m_Page )
					{
						data.v.m_Root.transform.localPosition = new Vector3( 960, 0.0f );
						iTween.MoveTo(data.v.m_Root, iTween.Hash("name", "UnitItem", "x", 0.0f, "islocal", true, "time", 0.5f, "delay", (0.01f + delay) + columnIndex * 0.1f));
					}else{
						data.v.m_Root.transform.localPosition = new Vector3( -960, 0.0f );
						iTween.MoveTo(data.v.m_Root, iTween.Hash("name", "UnitItem", "x", 0.0f, "islocal", true, "time", 0.5f, "delay", (0.01f + delay) + (UnitNumParLine-columnIndex) * 0.1f));
					}
				}
			}else{
				data.v.gameObject.SetActive(false);
			}
		}

		// Page count rounds up using integer division: 25 units at 10 per page gives 24/10+1 = 3
		// pages, and 0 units gives (-1)/10+1 = 1, showing 1/1.
		m_LabelPage.text = string.Format("{0}/{1}", m_Page + 1 , (CountDisplayUnits()-1)/UnitNumParPage + 1);
		m_LabelUnitNum.text = string.Format("{0}", m_StockUnits.Count );



		UpdateHeadLine();

		//決定ボタン
		{
		
			bool enable = IsValidSelectUnits();
			m_ButtonOK.collider.enabled = enable;
			m_ButtonOK.isEnabled = enable;
		}

		//ページ送りボタン表示
		if( m_Page > 0 )
		{
			m_ButtonArrowL.gameObject.SetActive(true);
			Vector3[] paths = new Vector3[2];
			paths[0] = new Vector3(10.0f, 0.0f);
			paths[1] = Vector3.zero;
			// The arrow nudges 10 units outward and back every 2 s in a loop, as a hint that
			// another page exists.
			iTween.MoveTo(m_ButtonArrowL.gameObject, iTween.Hash("path", paths, "islocal", true, "time", 2.0f, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.loop));
			
		}else{
			m_ButtonArrowL.gameObject.SetActive(false);
		}
		// The right arrow shows only while units remain beyond the current page.
		if( CountDisplayUnits() > (m_Page + 1 ) * UnitNumParPage )
		{
			m_ButtonArrowR.gameObject.SetActive(true);
			Vector3[] paths = new Vector3[2];
			paths[0] = new Vector3(-10.0f, 0.0f);
			paths[1] = Vector3.zero;
			iTween.MoveTo(m_ButtonArrowR.gameObject, iTween.Hash("path", paths, "islocal", true, "time", 2.0f, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.loop));
		}
		else
		{
			m_ButtonArrowR.gameObject.SetActive(false);
		}
		if( null != m_LabelNoUnits ){
			m_LabelNoUnits.gameObject.SetActive(CountDisplayUnits() == 0);
		}

		// Runs last, after the cells have been reopened, so the counts are applied to the item
		// cells now on screen.
		UpdateItemStockNum();
	}

	/// <summary>
	/// A slot counts only if its payload matches its type, so an entry typed Card with a null Unit
	/// is not counted.
	/// </summary>
	private int CountMaterials()
	{
		return m_SelectMaterials.Count(mat => mat != null && 
		                               (
		 								(mat.type == CardTradeMaterial.TypeIndex.Card && mat.Unit != null)
		                                ||
		                                (mat.type == CardTradeMaterial.TypeIndex.Item && mat.Item != null)
		                                )
		                               );
	}

	protected override bool IsValidSelectUnits()
	{
		int count = CountMaterials();
		return count == MaterialCount;
	}

	protected override bool IsEmptySelectUnits()
	{
		int count = m_SelectMaterials.Count(mat => mat != null && 
				                               (
				                                (mat.type == CardTradeMaterial.TypeIndex.Card && mat.Unit != null)
				                                ||
				                                (mat.type == CardTradeMaterial.TypeIndex.Item && mat.Item != null)
				                                )
				                               );
		return count == 0;
	}

	public void OnCancelEvent()
	{
		Close(false);
	}

	public override void Clear()
	{
		base.Clear();
		for(int index = 0; index < m_SelectMaterials.Length; ++index)
		{
			m_SelectMaterials[index] = null;
		}
	}

	/// <summary>
	/// Closes the sort list first, then reports the result before clearing. The filled slots are
	/// copied, so Clear does not empty the list the caller receives.
	/// </summary>
	public override void Close(bool isDecide)
	{
		CloseSortListForce();
		if( isDecide )
		{
			if( m_OnSelected != null )
			{
				List<CardTradeMaterial> materials = m_SelectMaterials.Where(mat => mat != null).ToList();
				m_OnSelected(materials);
			}
		}else{
			if( m_OnSelected != null )
			{
				m_OnSelected(null);
			}
		}
		foreach( var item in m_StockUnitListItems )
		{
			item.gameObject.SetActive(false);
		}
		Clear();
	}


	/// <summary>
	/// Cancel is handled here as a close without a decision; every other button message goes to the
	/// base class.
	/// </summary>
	public override void OnButtonEvent(string message)
	{
		switch (message) {
		case "Button Cancel":
		{
			OnCancelEvent();
			break;
		}
		default:
			base.OnButtonEvent(message);
			break;
		}
	}

	protected override void OnClickItem(UI_UnitListItem item)
	{
	}

	//設定ファイルに保存された入り方をつかう
	protected override ConfigModel.Param.SortTypeCharacter SortType
	{
		get{
			return Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditType;
		}
		set{
			Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditType = value;
		}
	}
	protected override ConfigModel.Param.SortOrder SortOrder
	{
		get{
			return Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditOrder;
		}
		set{
			Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditOrder = value;
		}
	}
	protected override List<ConfigModel.Param.FilterTypeCharacter> FilterTypes
	{
		get{
			return Singleton<GlobalDataManager>.I.m_CommonSaveData.filter.unitEditFilterTypes;
		}
		set{
			Singleton<GlobalDataManager>.I.m_CommonSaveData.filter.unitEditFilterTypes = value;
		}
	}
	/// <summary>
	/// Slots always show all parameters, whatever the stock cells show.
	/// </summary>
	protected override UI_UnitListItem.ParamShowType SelectItemShowType
	{
		get{
			return UI_UnitListItem.ParamShowType.ALL;
		}
	}
}
