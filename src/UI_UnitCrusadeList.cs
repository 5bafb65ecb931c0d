/*
 * Runs the crusade party screen on top of the shared unit select list. Open gives each unit its
 * crusade weapon through setWeapon, places units from the saved crusade deck into their slots by
 * order number, swaps the OK button for a crusade start button and opens the list.
 * UpdateSelectItems redraws the slots with HP/SP bars, sums SP and cost, and enables the start
 * button only when the total cost fits the player's max cost. OnButtonCrusadeStart saves the party
 * as the crusade deck and hands card and weapon id lists to the callback given to Open, asking
 * first when a listed weapon id is in use.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;


public class UI_UnitCrusadeList : UI_UnitSelectList
{
	/// <summary>
	/// Set in Open and called by OnButtonCrusadeStart with card ids first, then weapon ids.
	/// </summary>
	protected System.Action<List<string>,List<string>> m_OnStartCrusade;
	
	[SerializeField] public UIButton m_ButtonCrusadeStart;
	[SerializeField]
	protected UILabel m_LabelParty;
	[SerializeField]
	protected UILabel m_LabelTotalSP;
	[SerializeField]
	protected UILabel m_LabelTotalCost;
	[SerializeField]
	protected UILabel m_LabelMaxCost;

	/// <summary>
	/// Positions for slots 0 to 3; GetDeckCharaPos indexes this array directly.
	/// </summary>
	public static Vector3[] PosDeckCharaCrusade = new Vector3[]{
		new Vector3 (3.3f, 3f, -18f),
		new Vector3 (0.3f, 3f, -28f),
		new Vector3 (-2.2f, 3f, -38f),
		new Vector3 (-4.8f, 3f, -48f) };

	protected override void Awake ()
	{
		base.Awake();

		m_LabelParty.text = Singleton<MessageManager> .I.GetMessage (Message.Common_msg.CRUSADE_PARTY ); 

		foreach (var n in m_SlotUnits.Select((v, i) => new { i = i, v = v })) {
			// Slot 0 gets the leader prefab; every other slot gets the regular crusade prefab.
			string path = n.i != 0 ? "UI/Prefabs/UI_UnitListItemCrusade" : "UI/Prefabs/UI_UnitListItemCrusadeLeader";
			GameObject objItem = Instantiate (Resources.Load (path)) as GameObject;
			objItem.transform.parent = m_SlotUnits [n.i].transform;
			objItem.transform.localScale = Vector3.one;
			objItem.transform.localPosition = Vector3.back;

			UI_UnitListItem item = objItem.GetComponent<UI_UnitListItem>();
			m_SelectUnitListItems[n.i] = item;
		}
	}

	public void Open(List<UnitModel.Param> units, System.Action<List<string>,List<string>> startCrusade, System.Action<UnitModel.Param, UnitModel.Param[]> onClose)
	{
		// クルセードにとって装備されていない武器は、基礎武器
		var defaultWeaponUnits = new List<UnitModel.Param>();

		foreach(UnitModel.Param un in units)
		{
			defaultWeaponUnits.Add(setWeapon(un));
		}

		// orderNo is used as the slot index. A deck entry whose unit is not in units is skipped,
		// which leaves that slot unchanged.
		foreach (var cd in Singleton<GlobalDataManager>.I.m_Player.crusadeDeck)
		{
			UnitModel.Param un = defaultWeaponUnits.Find(u => u.ucId == cd.userCardId);
			if(un != null) // クルセードに挑戦できないユニットの場合がある
			{
				m_SelectUnits [cd.orderNo] = un;
			}
		}

		// Stored before the list opens because the start button reads it. OK and the unit arrow
		// buttons are hidden and the crusade start button is shown instead.
		m_OnStartCrusade = startCrusade;
		m_ButtonOK.gameObject.SetActive (false);
		m_ButtonCrusadeStart.gameObject.SetActive (true);
		m_ButtonUnitArrowL.gameObject.SetActive (false);
		m_ButtonUnitArrowR.gameObject.SetActive (false);
		m_IsCrusade = true;
		Open (units, false, onClose, true);
	}

	protected override float GetPlayerScale()
	{
		return 5f;
	}

	public override Vector3 GetDeckCharaPos(int index)
	{
		// An index outside 0 to 3 throws IndexOutOfRangeException.
		return PosDeckCharaCrusade[index];
	}
	
	protected override bool IsValidSelectUnits()
	{
		return !IsEmptySelectUnits ();
	}

	protected override void SetDeckNo(int deckNo)
	{
		// Do nothing
	}

	protected override void ChangeDeck(int deckNo)
	{
		// Do nothing
	}

	protected override void OnClickItem(UI_UnitListItem item)
	{
		m_DisableSoulAndWeapon = true;
		ShowUnitMenu(item);
	}

	/// <summary>
	/// Rejects only a unit that is already in a slot; explore state is not checked here.
	/// </summary>
	protected override UI_UnitSelectList.Error IsSelectableItem(UI_UnitListItem item)
	{
		if (IsSelectedUnitItem(item))
		{
			return Error.AlreadySelected;
		}
		return Error.None;
	}

	/// <summary>
	/// Replaces the base redraw entirely. An empty slot hides its slot object and list item and
	/// shows its empty marker, if one exists for that index. A filled slot reopens its item,
	/// rebinds the press, release and drag-out handlers, and shows the HP/SP bar only if
	/// crusadeCards has an entry for the unit.
	/// </summary>
	protected override void UpdateSelectItems ()
	{
		foreach (var n in m_SlotUnits.Select((v, i) => new { i = i, v = v })) {
			if (m_SelectUnits [n.i] == null) {
				n.v.gameObject.SetActive (false);
				if (n.i < m_SelectEmptyItems.Count) {
					m_SelectEmptyItems [n.i].gameObject.SetActive (true);
				}
				UI_UnitListItem listItem = m_SelectUnitListItems [n.i];
				if (null != listItem) {
					listItem.gameObject.SetActive (false);
				}
			} else {
				n.v.gameObject.SetActive (true);
				if (n.i < m_SelectEmptyItems.Count) {
					m_SelectEmptyItems [n.i].gameObject.SetActive (false);
				}
				UnitModel.Param selectUnit = m_SelectUnits [n.i];
				UI_UnitListItem item = m_SelectUnitListItems [n.i];
				item.gameObject.SetActive (true);
				item.Open (selectUnit, SelectItemShowType, false);
				item.m_OnRelease = OnRelease;
				item.m_OnDragOut = OnDragOut;
				item.m_OnPress = OnPress;
				CrusadeCardModel cardModel = GlobalDataManager.I.m_Player.crusadeCards.Find (c => c.userCardId == selectUnit.ucId);
				if (cardModel != null) {
					item.setHPSPBar (cardModel);
				}
			}
		}
	
		int totalSP = 0;
		int totalCost = 0;
		int maxCost = GlobalDataManager.I.m_Player.status.maxCost;
		foreach( UnitModel.Param unit in m_SelectUnits )
		{
			if( unit != null )
			{
				totalSP += unit.Card.sp;
				totalCost += unit.Card.cost;
			}
		}
		m_LabelTotalSP.text = totalSP.ToString();
		m_LabelTotalCost.text = totalCost.ToString();
		m_LabelMaxCost.text = maxCost.ToString();
		// isOverMaxCost holds totalCost <= maxCost. For example, costs 10 and 15 against a max of
		// 20 give 25, so the label turns red and the start button is disabled.
		var isOverMaxCost = totalCost <= maxCost;
		m_LabelTotalCost.color = isOverMaxCost ? Color.white : Color.red;

		// This ignores the button's previous state and depends on cost alone.
		m_ButtonCrusadeStart.collider.enabled = m_ButtonCrusadeStart.isEnabled = isOverMaxCost;
	}

	/// <summary>
	/// The result of the base call is dropped, so callers always get Error.None.
	/// </summary>
	protected override Error SetSelectUnit (int index, UI_UnitListItem item)
	{
		base.SetSelectUnit(index, item);

		return Error.None;
	}

	protected override ConfigModel.Param.SortTypeCharacter SortType
	{
		get
		{
			return GlobalDataManager.I.m_CommonSaveData.sort_v2.unitEditType;
		}
		set
		{
			GlobalDataManager.I.m_CommonSaveData.sort_v2.unitEditType = value;
		}
	}
	protected override ConfigModel.Param.SortOrder SortOrder
	{
		get
		{
			return GlobalDataManager.I.m_CommonSaveData.sort_v2.unitEditOrder;
		}
		set
		{
			GlobalDataManager.I.m_CommonSaveData.sort_v2.unitEditOrder = value;
		}
	}

	protected override List<ConfigModel.Param.FilterTypeCharacter> FilterTypes
	{
		get
		{
			return GlobalDataManager.I.m_CommonSaveData.filter.unitEditFilterTypes;
		}
		set
		{
			GlobalDataManager.I.m_CommonSaveData.filter.unitEditFilterTypes = value;
		}
	}

	protected override UI_UnitListItem.ParamShowType SelectItemShowType { get { return UI_UnitListItem.ParamShowType.ALL; } }

	public void OnButtonCrusadeStart ()
	{
		if (m_OnStartCrusade != null) {
			int nonSelectCount = 0;
			List<CrusadeDeckModel> crusadeDeck = new List<CrusadeDeckModel> ();
			// Any selected weapon whose wId is in this list sets includeWoodWeapon, which brings
			// up a confirmation dialog further down.
			int[] badWeaponIDS = new int[]{10000, 20000,30000,40000,50000,60000,70000,80000}; // exclude<because it is default>
			bool includeWoodWeapon = false;
			for (int i = 0; i < m_SelectUnits.Length; ++i) {
				CrusadeDeckModel cd = new CrusadeDeckModel ();
				CrusadeWeaponModel cp = new CrusadeWeaponModel ();
				if (m_SelectUnits [i] == null) {
					cd.UserCardId = 0;
					cd.CardId = 0;
					cp.UserCardId = 0;
					cp.UserWeaponId = 0;
					cp.weaponId = 0;
					nonSelectCount++;
				} else {
					cd.UserCardId = m_SelectUnits [i].UcId;
					cd.cardId = "" + m_SelectUnits [i].Card.cId;
					cp.UserCardId = m_SelectUnits [i].UcId;
					cp.UserWeaponId = m_SelectUnits [i].Weapon.UwId;
					cp.weaponId = m_SelectUnits [i].Weapon.wId;
					if (badWeaponIDS.Contains (cp.weaponId)) {
						includeWoodWeapon = true;
					}
				}
				// orderNo records the slot index, which Open later uses to put each unit back in
				// its slot.
				cd.orderNo = i;
				crusadeDeck.Add (cd);
			}

			// When all four slots are empty, nothing starts and the saved deck is left unchanged.
			if (nonSelectCount == 4) {
				return;
			}

			//クルセードデッキ情報
			GlobalDataManager.I.m_Player.crusadeDeck = crusadeDeck;

			// The crusade deck is already saved above, before any dialog, so it is kept even if
			// the player later answers No.
			var weaponIds = new List<string>();
			var cardIds = new List<string>();
			for(int i=0;i< m_SelectUnits.Length;++i)
			{
				
				// 選択されていない場合は、Unitも0だがweaponも0
				weaponIds.Add (m_SelectUnits [i] == null ? "0" : m_SelectUnits [i].Weapon.uwId);
				cardIds.Add (m_SelectUnits [i] == null ? "0" : m_SelectUnits [i].ucId);
			}

			// When a listed weapon is present the callback runs only on Yes; otherwise it runs at
			// once.
			if (includeWoodWeapon){
				string message = string.Format (Singleton<MessageManager>.I.GetMessage (Message.Common_msg.CRUSADE_WOOD_WARN));
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, 
					message,
					(Dialog.Result sel) => {
						if (sel == Dialog.Result.Yes) {
							m_OnStartCrusade(cardIds, weaponIds);
						}
				},false);
			}
			else
			{
				m_OnStartCrusade(cardIds, weaponIds);
			}
		}
	}

	/// <summary>
	/// If the unit has an entry in crusadeWeapons, its weapon is looked up in stockWeapons by user
	/// weapon id; List.Find yields null when no stock weapon matches. A unit without an entry gets
	/// UwId "0" and the default weapon for its weapon type.
	/// </summary>
	private UnitModel.Param setWeapon(UnitModel.Param unit)
	{
		var defaultWeaponUnit = unit;
		// クルセード経験者だったらもとの武器を着せる
		var finds = GlobalDataManager.I.m_Player.crusadeWeapons;
		var cuw = finds.Find(cw=>cw.userCardId == unit.ucId);
		if(cuw != null)
		{
			defaultWeaponUnit.UwId = cuw.userWeaponId;

			var stockWeapon = GlobalDataManager.I.m_Player.stockWeapons.Find(sw=>sw.uwId == cuw.userWeaponId);
			defaultWeaponUnit.Weapon = stockWeapon;
		}
		else 
		{
			// 未経験者の場合は、デフォルトの武器をつける
			defaultWeaponUnit.UwId = "0"; // 装備しているモノがないので、0
			defaultWeaponUnit.Weapon = WeaponModel.GetDefaultWeapon(defaultWeaponUnit.Card.WeaponType);
		}
		return defaultWeaponUnit;
	}
}
