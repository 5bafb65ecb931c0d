/*
 * Drives a sort-and-filter panel for a weapon list. Open seeds the sort type, the order and a
 * private copy of the switched-off filter types, then places the cursors and tints the filter
 * buttons to match. Presses arrive through OnButton, which dispatches on the GameObject name, so a
 * button's name decides both its action and the enum value it carries. Edited settings reach the
 * caller only through the close callback when OK passes its checks. SetFilterButton draws a filter
 * button white when on and gray when off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_WeaponSortList : MonoBehaviour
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
	private UIWidget m_ContainerTypeFilterButtons;
    [SerializeField]
    private GameObject m_ObjButtonFilterRiderLance;

	private ConfigModel.Param.SortTypeWeapon m_SortType;
	private ConfigModel.Param.SortOrder m_SortOrder;
	/// <summary>
	/// Holds the filter types currently switched off: a type in this list is drawn gray with its
	/// OFF label, and pressing its button adds or removes it.
	/// </summary>
	private List<ConfigModel.Param.FilterTypeWeapon> m_FilterTypes;

	/// <summary>
	/// Receives the edited settings on OK; the list passed is this panel's working copy, not the
	/// one given to Open.
	/// </summary>
	private Action<ConfigModel.Param.SortTypeWeapon, ConfigModel.Param.SortOrder, List<ConfigModel.Param.FilterTypeWeapon>> m_OnClose;

	// 全武器リスト用
	public void Open(ConfigModel.Param.SortTypeWeapon defaultSortType, ConfigModel.Param.SortOrder defaultSortOrder, List<ConfigModel.Param.FilterTypeWeapon> defaultFilterTypes, Action<ConfigModel.Param.SortTypeWeapon, ConfigModel.Param.SortOrder, List<ConfigModel.Param.FilterTypeWeapon>> onClose, bool enableWeaponTypeFilter = true)
	{
		m_SortType = defaultSortType;
		m_SortOrder = defaultSortOrder;
		// Copied so toggles made while the panel is open leave the caller's list untouched until
		// OK reports the copy.
		m_FilterTypes = new List<ConfigModel.Param.FilterTypeWeapon>(defaultFilterTypes);
		m_OnClose = onClose;

        // リダライド未解放ならリダライフィルターボタン消す
        if (GlobalDataManager.I.m_Player.status.IsUnlockedRiderLance)
        {
            m_ObjButtonFilterRiderLance.gameObject.SetActive( true);
        }
        else
        {
            m_ObjButtonFilterRiderLance.gameObject.SetActive( false);
        }

        List<UIButtonMessage> buttons = new List<UIButtonMessage>(gameObject.GetComponentsInChildren<UIButtonMessage>());
		foreach (UIButtonMessage button in buttons)
		{
			// Sort buttons are named after the enum member, so this finds the button for the
			// current sort type and moves the type cursor onto it.
			if (button.name == "Button Sort " + m_SortType)
			{
				m_SpriteCursorType.transform.localPosition = button.transform.localPosition;
			}
			if (button.name.Contains("Button Filter "))
			{
				string name = button.name.Replace("Button Filter ", string.Empty);
				// The name suffix must be an exact FilterTypeWeapon member name, or Enum.Parse
				// throws.
				ConfigModel.Param.FilterTypeWeapon type = (ConfigModel.Param.FilterTypeWeapon)Enum.Parse(typeof(ConfigModel.Param.FilterTypeWeapon), name);
				// A type already in the list starts drawn as switched off.
				SetFilterButton(button.gameObject, !m_FilterTypes.Contains(type));
				button.gameObject.SetActive(true);
				if (!enableWeaponTypeFilter && ConfigModel.Param.IsWeaponFilter_Of_FilterTypeWeapon(type))
					button.gameObject.SetActive(false);
			}
		}
		Vector3 pos;
		pos = m_ContainerTypeFilterButtons.transform.localPosition;
		// Without weapon-type filters the filter block sits at y 0; with them it moves to y 260. X
		// and z are kept.
		pos.y = 0;
		if (enableWeaponTypeFilter)
		{
			pos.y = 260;

            // リダライド未解放ならリダライフィルターボタン消す
            if(!GlobalDataManager.I.m_Player.status.IsUnlockedRiderLance)
            {
                // The loop above can re-activate filter buttons, so the rider-lance button is
                // hidden again here while it is locked.
                m_ObjButtonFilterRiderLance.gameObject.SetActive(false);
            }
        }
		m_ContainerTypeFilterButtons.transform.localPosition = pos;
		switch (m_SortOrder)
		{
		case ConfigModel.Param.SortOrder.Asc:
		// Any order value other than Desc is shown as ascending.
		default:
			m_SpriteCursorOrder.transform.localPosition = m_ButtonOrderAsc.transform.localPosition;
			break;

		case ConfigModel.Param.SortOrder.Desc:
			m_SpriteCursorOrder.transform.localPosition = m_ButtonOrderDesc.transform.localPosition;
			break;
		}
	}

	public void Close()
	{
		// Hides the panel without calling the close callback, so edits made since Open are not
		// reported.
		gameObject.SetActive(false);
	}

	public void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
		case "Button OK":
            {
                // The limit is the number of weapon-type filters: eight once rider lance is
                // unlocked, seven before.
                int tmp;
                if ( Singleton<GlobalDataManager>.I.m_Player.status.IsUnlockedRiderLance ){
                    // リダライドアンロック後は８回
                    tmp = 8;
                }else{
                    tmp = 7;
                }
				// Example: with rider lance locked and 7 weapon-type filters in the list, the
				// count equals 7, so the dialog opens and the callback is skipped.
				if (CountWeaponTypeFilter() == tmp)
				{
					// 項目選択数が上限に達している場合は対象なしと判断
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SORT_FILTER_SELECTED_ALL), (Dialog.Result ret) => { }, false);
				}
				else if (CountRarityFilter() == 5)
				{
					// レアリティの項目選択数が上限に達している場合は対象なしと判断
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SORT_FILTER_SELECTED_ALL_RARITY), (Dialog.Result ret) => { }, false);
				}
				else
				{
					if (m_OnClose != null)
						m_OnClose(m_SortType, m_SortOrder, m_FilterTypes);
				}
            }
			break;
		case "Button Back":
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
			// Clearing the list switches every filter back on, and each filter button found is
			// then redrawn white.
			m_FilterTypes.Clear();
			List<UIButtonMessage> buttons2 = new List<UIButtonMessage>(gameObject.GetComponentsInChildren<UIButtonMessage>());
			foreach (UIButtonMessage button in buttons2) {
				if(button.name.Contains("Button Filter ")){
					SetFilterButton(button.gameObject, true);
				}
			}
			break;
		}
		// These name checks run after the switch, because sort and filter button names match none
		// of its cases.
		if (buttonObj.name.Contains("Button Sort "))
		{
			string name = buttonObj.name.Replace("Button Sort ", string.Empty);
			m_SortType = (ConfigModel.Param.SortTypeWeapon)Enum.Parse(typeof(ConfigModel.Param.SortTypeWeapon), name);
			m_SpriteCursorType.transform.localPosition = buttonObj.transform.localPosition;
		}
		if (buttonObj.name.Contains("Button Filter "))
		{
			string name = buttonObj.name.Replace("Button Filter ", string.Empty);
			ConfigModel.Param.FilterTypeWeapon type = (ConfigModel.Param.FilterTypeWeapon)Enum.Parse(typeof(ConfigModel.Param.FilterTypeWeapon), name);
			// Toggle: a listed type is removed and drawn white, and an unlisted one is added and
			// drawn gray.
			if (m_FilterTypes.Contains(type))
			{
				m_FilterTypes.Remove(type);
				SetFilterButton(buttonObj, true);
			}
			else
			{
				m_FilterTypes.Add(type);
				SetFilterButton(buttonObj, false);
			}
		}
	}

	/// <summary>
	/// Tints the root UISprite and each direct child's sprite white when flag is true or gray when
	/// false. It shows a child named "Label OFF" only when flag is false, and the root must carry a
	/// UISprite.
	/// </summary>
	public static void SetFilterButton(GameObject buttonObj, bool flag)
	{
		Color color = flag ? Color.white : Color.gray;
		var widget = buttonObj.GetComponent<UISprite>();
		widget.color = color;
		foreach (Transform child in buttonObj.transform)
		{
			UISprite sprite = child.GetComponent<UISprite>();
			if (sprite != null)
			{
				sprite.color = color;
			}
			if (child.name == "Label OFF")
			{
				child.gameObject.SetActive( !flag);
			}
		}
	}

	// 選択武器種類数
	private int CountWeaponTypeFilter()
	{
		return m_FilterTypes.Where(w => ConfigModel.Param.IsWeaponFilter_Of_FilterTypeWeapon(w)).Count();
	}

	// 選択レアリティ数
	private int CountRarityFilter()
	{
		return m_FilterTypes.Where(w => ConfigModel.Param.IsRarityFilter_Of_FilterTypeWeapon(w)).Count();
	}
}
