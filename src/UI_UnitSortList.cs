/*
 * Edits the unit list's sort type, sort order and the filter types that are switched off, and
 * hands them back. Open copies the incoming filter list, places both cursors and sets each filter
 * button's look from that copy; presses change only this state until OK. Buttons are recognised by
 * name: the text after "Button Sort " or "Button Filter " is parsed as the enum member of that
 * name. OK checks the weapon-kind and rarity ranges before calling back, and leaves closing to the
 * caller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ユニットの並び替えと絞り込み
/// Sort type, order and the types to hide, edited on a copy; OK hands them to the callback unless
/// every weapon kind or every rarity would be hidden, Back only closes.
/// </summary>
public class UI_UnitSortList : MonoBehaviour
{
	[SerializeField]
	private UISprite m_SpriteCursorType;
	[SerializeField]
	private UISprite m_SpriteCursorOrder;
	[SerializeField]
	private UIButton m_ButtonOrderAsc;
	[SerializeField]
	private UIButton m_ButtonOrderDesc;
	[SerializeField]
	private GameObject m_ObjButtonFilterRiderLance;

	private ConfigModel.Param.SortTypeCharacter m_SortType;
	private ConfigModel.Param.SortOrder m_SortOrder;
	/// <summary>
	/// Types in this list are the hidden ones; a filter button shows on when its type is absent.
	/// </summary>
	private List<ConfigModel.Param.FilterTypeCharacter> m_FilterTypes;

	private Action<ConfigModel.Param.SortTypeCharacter, ConfigModel.Param.SortOrder, List<ConfigModel.Param.FilterTypeCharacter>> m_OnClose;

	public void Open(ConfigModel.Param.SortTypeCharacter defaultSortType, ConfigModel.Param.SortOrder defaultSortOrder, List<ConfigModel.Param.FilterTypeCharacter> defaultFilterTypes, Action<ConfigModel.Param.SortTypeCharacter, ConfigModel.Param.SortOrder, List<ConfigModel.Param.FilterTypeCharacter>> onClose)
	{
		m_SortType = defaultSortType;
		m_SortOrder = defaultSortOrder;
		// Copied so edits are dropped when the dialog is left with Back.
		m_FilterTypes = new List<ConfigModel.Param.FilterTypeCharacter>(defaultFilterTypes);
		m_OnClose = onClose;

		// リダライド未解放ならリダライフィルターボタン消す
		m_ObjButtonFilterRiderLance.SetActive(GlobalDataManager.I.m_Player.status.IsUnlockedRiderLance);

		foreach (UIButtonMessage button in gameObject.GetComponentsInChildren<UIButtonMessage>())
		{
			// The sort button is found by appending the enum value's ToString to "Button Sort ".
			if (button.name == "Button Sort " + m_SortType)
			{
				m_SpriteCursorType.transform.localPosition = button.transform.localPosition;
			}
			if (button.name.Contains("Button Filter "))
			{
				UI_WeaponSortList.SetFilterButton(button.gameObject, !m_FilterTypes.Contains(ParseFilter(button.name)));
			}
		}
		// Desc puts the cursor on the Desc button; any other order puts it on Asc.
		m_SpriteCursorOrder.transform.localPosition = m_SortOrder == ConfigModel.Param.SortOrder.Desc ?
			m_ButtonOrderDesc.transform.localPosition : m_ButtonOrderAsc.transform.localPosition;
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}

	public void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
		case "Button OK":
			{
				// The weapon range is Sword to RiderLance by enum value; the target drops to 7
				// while the rider lance is locked and its button hidden.
				int weaponKinds = GlobalDataManager.I.m_Player.status.IsUnlockedRiderLance ? 8 : 7;
				if (CountFilter(ConfigModel.Param.FilterTypeCharacter.Sword, ConfigModel.Param.FilterTypeCharacter.RiderLance) == weaponKinds)
				{
					// 全部外すと対象なし
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SORT_FILTER_SELECTED_ALL), (Dialog.Result ret) => { }, false);
				}
				else if (CountFilter(ConfigModel.Param.FilterTypeCharacter.Rare1, ConfigModel.Param.FilterTypeCharacter.Rare6) == 6)
				{
					// Rare1 to Rare6 are six values, so 6 means every rarity is hidden; as with
					// weapons, only a message shows and the dialog stays open.
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SORT_FILTER_SELECTED_ALL_RARITY), (Dialog.Result ret) => { }, false);
				}
				else if (m_OnClose != null)
				{
					// The dialog is not closed here, and the callback gets the working list
					// itself, not a copy.
					m_OnClose(m_SortType, m_SortOrder, m_FilterTypes);
				}
			}
			break;
		case "Button Back":
			// Back calls no callback, so the edited copies are discarded.
			Close();
			break;
		case "Button Order Asc":
			m_SortOrder = ConfigModel.Param.SortOrder.Asc;
			m_SpriteCursorOrder.transform.localPosition = m_ButtonOrderAsc.transform.localPosition;
			break;
		case "Button Order Desc":
			m_SortOrder = ConfigModel.Param.SortOrder.Desc;
			m_SpriteCursorOrder.transform.localPosition = m_ButtonOrderDesc.transform.localPosition;
			break;
		case "Button Reset Filter":
			// Emptying the list turns every filter back on, matching the buttons set below.
			m_FilterTypes.Clear();
			foreach (UIButtonMessage button in gameObject.GetComponentsInChildren<UIButtonMessage>())
			{
				if (button.name.Contains("Button Filter "))
				{
					UI_WeaponSortList.SetFilterButton(button.gameObject, true);
				}
			}
			break;
		}
		// Checked after the switch and by prefix, so sort and filter buttons need no case of their
		// own; a suffix that is not an enum member makes Enum.Parse throw.
		if (buttonObj.name.Contains("Button Sort "))
		{
			string name = buttonObj.name.Replace("Button Sort ", string.Empty);
			m_SortType = (ConfigModel.Param.SortTypeCharacter)Enum.Parse(typeof(ConfigModel.Param.SortTypeCharacter), name);
			m_SpriteCursorType.transform.localPosition = buttonObj.transform.localPosition;
		}
		if (buttonObj.name.Contains("Button Filter "))
		{
			ConfigModel.Param.FilterTypeCharacter type = ParseFilter(buttonObj.name);
			// true when the type was hidden: it is removed and the button set on; otherwise it is
			// added and set off.
			bool isShow = m_FilterTypes.Contains(type);
			if (isShow)
			{
				m_FilterTypes.Remove(type);
			}
			else
			{
				m_FilterTypes.Add(type);
			}
			UI_WeaponSortList.SetFilterButton(buttonObj, isShow);
		}
	}

	private static ConfigModel.Param.FilterTypeCharacter ParseFilter(string buttonName)
	{
		string name = buttonName.Replace("Button Filter ", string.Empty);
		return (ConfigModel.Param.FilterTypeCharacter)Enum.Parse(typeof(ConfigModel.Param.FilterTypeCharacter), name);
	}

	private int CountFilter(ConfigModel.Param.FilterTypeCharacter min, ConfigModel.Param.FilterTypeCharacter max)
	{
		// Counts hidden types whose enum value lies between min and max inclusive, so it depends
		// on the enum's declared order.
		return m_FilterTypes.FindAll(f => min <= f && f <= max).Count;
	}
}
