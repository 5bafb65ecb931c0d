/*
 * Runs the normal deck edit screen on the shared unit select list, with slot 0 getting its own
 * item prefab. Switching decks and leaving the screen both compare the slots with the current
 * deck's hand units through IsDeckChanged, and ask before dropping edits. Leaving also warns first
 * when the total cost exceeds the player's max cost or no unit is selected. UpdateSelectItems adds
 * SP and cost totals to the base redraw and keeps OK disabled while the cost is over the limit.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UI_UnitEditList : UI_UnitSelectList
{
	[SerializeField]
	protected UILabel m_LabelParty;
	[SerializeField]
	protected UILabel m_LabelTotalSP;
	[SerializeField]
	protected UILabel m_LabelTotalCost;
	[SerializeField]
	protected UILabel m_LabelMaxCost;
	// 背景の半透明 (hidden when the list closes)
	[SerializeField]
	protected GameObject m_ObjAlphaBack;

	protected override void Awake ()
	{
		base.Awake();

		foreach (var n in m_SlotUnits.Select((v, i) => new { i = i, v = v })) {
			// Slot 0 uses the MM prefab; every other slot uses the M prefab.
			string path = n.i != 0 ? "UI/Prefabs/UI_UnitListItemM" : "UI/Prefabs/UI_UnitListItemMM";
			GameObject objItem = Instantiate (Resources.Load (path)) as GameObject;
			objItem.transform.parent = m_SlotUnits [n.i].transform;
			objItem.transform.localScale = Vector3.one;
			objItem.transform.localPosition = Vector3.back;

			UI_UnitListItem item = objItem.GetComponent<UI_UnitListItem>();
			m_SelectUnitListItems[n.i] = item;
		}
	}

	protected override void SetDeckNo(int deckNo)
	{
		base.SetDeckNo(deckNo);
		// Shows the player's stored deck number plus one, read after base.SetDeckNo, so deck 0
		// shows as 1; deckNo itself is not read here.
		m_LabelParty.text = (GlobalDataManager.I.m_Player.status.deckNo + 1).ToString();
	}

	protected override void ChangeDeck(int deckNo)
	{
		// With unsaved edits the switch happens only after Yes; otherwise it happens at once.
		bool isChanged = IsDeckChanged();
		if (isChanged)
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, 
                    Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INN_DECK_SWITCH_CHANGE_CONFIRM),
			        (Dialog.Result sel) => {
						if(sel == Dialog.Result.Yes)
						{
							base.ChangeDeck(deckNo);
						}
				},false);
		}
		else
		{
			base.ChangeDeck(deckNo);
		}
	}

	protected override void UpdateSelectItems ()
	{
		base.UpdateSelectItems();

		int totalSP = 0;
		int totalCost = 0;
        int maxCost = GlobalDataManager.I.m_Player.status.maxCost;
        foreach (UnitModel.Param unit in m_SelectUnits)
        {
            if (unit != null)
            {
                totalSP += unit.Card.sp;
                totalCost += unit.Card.cost;
            }
        }
		m_LabelTotalSP.text = totalSP.ToString();
		m_LabelTotalCost.text = totalCost.ToString();
        m_LabelMaxCost.text = maxCost.ToString();
		var isOverMaxCost = totalCost <= maxCost;
		m_LabelTotalCost.color = isOverMaxCost ? Color.white : Color.red;

		// OK stays enabled only if the base redraw left it enabled and totalCost <= maxCost; the
		// collider is set to the same value.
		m_ButtonOK.collider.enabled = m_ButtonOK.isEnabled = m_ButtonOK.isEnabled && isOverMaxCost;
	}

	/// <summary>
	/// Uses the same sum as UpdateSelectItems without touching any labels. Empty slots add nothing,
	/// so an empty party always passes.
	/// </summary>
	protected bool IsValidCost()
	{
		int totalCost = 0;
        int maxCost = GlobalDataManager.I.m_Player.status.maxCost;
        foreach (UnitModel.Param unit in m_SelectUnits)
        {
            if (unit != null)
            {
                totalCost += unit.Card.cost;
            }
        }
		return totalCost <= maxCost;
	}

	/// <summary>
	/// A unit already in a slot is rejected before its explore state is checked, so such a unit
	/// reports AlreadySelected.
	/// </summary>
	protected override Error IsSelectableItem(UI_UnitListItem item)
	{
		if (IsSelectedUnitItem(item))
		{
			return Error.AlreadySelected;
		}

		if (item.m_Unit.Card.IsInExplore)
		{
			return Error.IsInExplore;
		}
		return Error.None;
	}

	/// <summary>
	/// Compares slot i with hand unit i by ucId. An empty slot past the end of the hand list is no
	/// change; an empty slot inside it, or a filled slot past it, is a change. Example: with 3 hand
	/// units and 5 slots, matching slots 0 to 2 and empty slots 3 and 4 give false. With no slots
	/// it returns false.
	/// </summary>
	private bool IsDeckChanged()
	{
		bool isChanged = false;
		if (m_SelectUnits.Length > 0)
		{
            List<UnitModel.Param> cacheUnits = GlobalDataManager.I.m_Player.CurrentDeck.HandUnits;
			foreach (var n in m_SelectUnits.Select((v, i) => new { i = i, v = v }))
			{
				if (n.v == null)
				{
					if (n.i >= cacheUnits.Count)
					{
						continue;
					}
					isChanged = true;
					break;
				}
				if (n.i >= cacheUnits.Count)
				{
					isChanged = true;
					break;
				}
				if (n.v.ucId != cacheUnits[n.i].ucId)
				{
					isChanged = true;
					break;
				}
			}
		}
		return isChanged;
	}

	/// <summary>
	/// Checks run in this order: over cost, then empty, then changed; only the first that applies
	/// shows its dialog. In the first two cases Yes leaves without deciding and No stays on the
	/// screen.
	/// </summary>
	public void OnCancelEvent()
	{
		if (!IsValidCost())
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, 
                                                       Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INN_DECK_COSTOVER_BACK),
                    (Dialog.Result sel) => {
                        if(sel == Dialog.Result.Yes)
                        {
                            Close(false);
                        }
                },false);
		}
		else if (IsEmptySelectUnits())
		{
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, 
                                                       Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INN_DECK_EMPTY_BACK),
                    (Dialog.Result sel) => {
                        if(sel == Dialog.Result.Yes)
                        {
                            Close(false);
                        }
                },false);
		}
		else
		{
			bool isChanged = IsDeckChanged();
			if (isChanged)
			{
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, 
                                                           Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INN_DECK_CHANGE_CONFIRM),
                        (Dialog.Result sel) => {
                            // Yes closes and commits the edit, and No closes without it; the
                            // screen is left in both cases.
                            Close(sel == Dialog.Result.Yes);
                    },false);
            }
			else
			{
				Close(false);
			}
		}
	}

	public override void Close (bool isDecide)
	{
		// The translucent background is hidden before the base close runs.
		if (null != m_ObjAlphaBack) {
            m_ObjAlphaBack.gameObject.SetActive (false);
        }
		base.Close (isDecide);
	}

	public override void OnButtonEvent(string message)
	{
		switch(message)
		{
		// The cancel button goes through OnCancelEvent for its confirmation checks; every other
		// message goes to the base handler.
		case "Button Cancel": OnCancelEvent(); break;
		default: base.OnButtonEvent(message); break;
		}
	}

	/// <summary>
	/// m_DisableSoulAndWeapon is not set here before the menu opens, unlike in the coop and crusade
	/// lists.
	/// </summary>
	protected override void OnClickItem(UI_UnitListItem item)
	{
		ShowUnitMenu(item);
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
}
