/*
 * Configures the shared unit select list for picking a single unit. Awake fills every slot with a
 * list item. Open clears all selections, puts the given unit in slot 0 and reports back only the
 * first selected unit, or null. Units are hidden by the saved weapon-type and rarity filters and
 * by the current quest's restriction, and units in an explore cannot be chosen. Deck switching
 * does nothing, and the sort and filter settings use the same saved fields as the other unit
 * lists.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UI_UnitCoopList : UI_UnitSelectList
{
	protected override void Awake ()
	{
		base.Awake();

		// Pairs each slot with its index so the new item is stored in m_SelectUnitListItems at the
		// same position as its slot; every slot gets the same prefab.
		foreach (var n in m_SlotUnits.Select((v, i) => new { i = i, v = v })) {
			string path = "UI/Prefabs/UI_UnitListItemMP";
			GameObject objItem = Instantiate (Resources.Load (path)) as GameObject;
			objItem.transform.parent = m_SlotUnits [n.i].transform;
			objItem.transform.localScale = Vector3.one;
			// Vector3.back offsets the item one unit along negative z inside the slot.
			objItem.transform.localPosition = Vector3.back;

			UI_UnitListItem item = objItem.GetComponent<UI_UnitListItem>();
			m_SelectUnitListItems[n.i] = item;
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

    public void Open(UnitModel.Param unit, System.Action<UnitModel.Param> onClose)
    {
		// Every slot is emptied first so no earlier selection survives; only slot 0 is then set,
		// and SetSelectUnitToSlot also writes only slot 0.
		foreach (var n in m_SelectUnits.Select((v, i) => new { i = i, v = v })) {
			m_SelectUnits [n.i] = null;
		}
        m_SelectUnits[0] = unit;

        // A null selectUnits array is passed on as null; otherwise only element 0 reaches onClose,
        // so any other slot is ignored.
        Open(GlobalDataManager.I.m_Player.CurrentDeck.units, (based, selectUnits) =>
            {
                if (onClose != null)
                {
                    if (selectUnits == null)
                    {
                        onClose(null);
                    }
                    else
                    {
                        onClose(selectUnits[0]);
                    }
                }
            });
    }

    /// <summary>
    /// Returns true when a unit should be listed. res becomes true for every unit under
    /// WEAPON_UNIQUE_ONLY. Under any other restriction type above NONE, it becomes true when
    /// IsUnitRestricted accepts the unit against a new, empty deck.
    /// </summary>
    protected override bool FilterUnit(UnitModel.Param u)
    {
        bool res = false;

        QuestModel.Param quest = GlobalDataManager.I.m_CurrentQuest;
        if (quest.restrict != null
            && quest.restrict.MainType > QuestRestrict.RestrictMainType.NONE)
        {
            switch (quest.restrict.MainType)
            {
                case QuestRestrict.RestrictMainType.WEAPON_UNIQUE_ONLY:
                    res = true;
                    break;
                default:
					DeckModel.Param dpm = new DeckModel.Param ();
					if (quest.restrict.IsUnitRestricted (u, dpm)) {
						res = true;
					}
                    break;
            }
        }

		// A unit is listed only if FilterTypes holds neither its weapon type nor its rarity and
		// res is false. Rarity r is checked as filter value r + 10, so rarity 1 tests value 11.
		return !(FilterTypes.Contains((ConfigModel.Param.FilterTypeCharacter)u.Card.WeaponType)
				|| FilterTypes.Contains((ConfigModel.Param.FilterTypeCharacter)(u.Card.rarity + 11 - 1)) || res);
    }

	protected override float GetPlayerScale()
	{
		return 2f;
	}

	/// <summary>
	/// Ignores index and returns one fixed position for every slot.
	/// </summary>
	public override Vector3 GetDeckCharaPos(int index)
	{
		return new Vector3 (-1f, -0.5f, -18f);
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

	protected override UI_UnitSelectList.Error IsSelectableItem(UI_UnitListItem item)
	{
		if (item.m_Unit.Card.IsInExplore)
		{
			return Error.IsInExplore;
		}
		return Error.None;		
	}

    /// <summary>
    /// These properties read and write the same saved unitEdit sort and filter fields as the other
    /// lists, so a change made in one list shows in the others.
    /// </summary>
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

	protected override void SetSelectUnitToSlot (UI_UnitListItem item)
	{
		SetSelectUnit(0, item);
	}
}
