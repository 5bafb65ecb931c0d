/*
 * Runs the sort and filter panel for the accessory list. Open copies the caller's current choices
 * and places the cursors by matching child button names such as "Button Sort X" to enum member
 * names. OnButton handles every click by the button's name: order and sort buttons move their
 * cursor, filter buttons toggle an entry in m_FilterTypes, and OK hands all three choices to the
 * close callback. Back only hides the panel without reporting. The button name suffixes must parse
 * as enum members, or Enum.Parse throws.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
///  ソートリスト
/// </summary>
public class UI_AccessorySortList : MonoBehaviour
{
    [SerializeField]
    UISprite m_SpriteCursorType;
    [SerializeField]
    UISprite m_SpriteCursorOrder;
    [SerializeField]
    UIButton m_ButtonOrderAsc;
    [SerializeField]
    UIButton m_ButtonOrderDesc;

    ConfigModel.Param.SortTypeAccessory m_SortType;
    ConfigModel.Param.SortOrderAccessory m_SortOrder;
    /// <summary>
    /// Filters switched off. A button is white when its type is absent from this list, and gray
    /// with "Label OFF" shown when it is present.
    /// </summary>
    List<ConfigModel.Param.FilterTypeAccessory> m_FilterTypes;

    /// <summary>
    /// Invoked only by the OK button; Back hides the panel without calling it.
    /// </summary>
    Action<ConfigModel.Param.SortTypeAccessory, ConfigModel.Param.SortOrderAccessory, List<ConfigModel.Param.FilterTypeAccessory>> m_OnClose = null;

    /// <summary>
    /// ソートリスト設定
    /// </summary>
    public void SetUp( List<AccessoryModel.Param> accessories )
    {
    }
    
    /// <summary>
    /// 開く
    /// </summary>
    public void Open(
        ConfigModel.Param.SortTypeAccessory defaultSortType, 
        ConfigModel.Param.SortOrderAccessory defaultSortOrder, 
        List<ConfigModel.Param.FilterTypeAccessory> defaultFilterTypes, 
        Action<ConfigModel.Param.SortTypeAccessory, ConfigModel.Param.SortOrderAccessory, 
        List<ConfigModel.Param.FilterTypeAccessory>> onClose )
    {
        m_SortType = defaultSortType;
        m_SortOrder = defaultSortOrder;
        // A copy, so toggling filters does not touch the caller's list until OK hands it back.
        m_FilterTypes = new List<ConfigModel.Param.FilterTypeAccessory>(defaultFilterTypes);
        m_OnClose = onClose;

        List<UIButtonMessage> buttonMessageList = new List<UIButtonMessage>(gameObject.GetComponentsInChildren<UIButtonMessage>());
        foreach (var buttonMessage in buttonMessageList)
        {
            // The enum value is turned into its name, so a sort type X matches a button named
            // "Button Sort X".
            if (buttonMessage.name == "Button Sort " + m_SortType)
            {
                m_SpriteCursorType.transform.localPosition = buttonMessage.transform.localPosition;
            }

            if (buttonMessage.name.Contains("Button Filter "))
            {
                var filterTypeString = buttonMessage.name.Replace("Button Filter ", string.Empty);
                // The text after the prefix must be an exact member name of FilterTypeAccessory,
                // or Enum.Parse throws ArgumentException.
                ConfigModel.Param.FilterTypeAccessory filterTypeAccessory = (ConfigModel.Param.FilterTypeAccessory)Enum.Parse(typeof(ConfigModel.Param.FilterTypeAccessory), filterTypeString);
                // A filter button is white when its type is not in the switched-off list.
                SetFilterButton(buttonMessage.gameObject, !m_FilterTypes.Contains(filterTypeAccessory));
                buttonMessage.gameObject.SetActive(true);
            }
        }

        // Any other order value leaves the order cursor where it was.
        switch (m_SortOrder)
        {
            case ConfigModel.Param.SortOrderAccessory.Asc:
                m_SpriteCursorOrder.transform.localPosition = m_ButtonOrderAsc.transform.localPosition;
                break;
            case ConfigModel.Param.SortOrderAccessory.Desc:
                m_SpriteCursorOrder.transform.localPosition = m_ButtonOrderDesc.transform.localPosition;
                break;
        }
    }

    /// <summary>
    /// 閉じる
    /// </summary>
    public void Close()
    {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// ボタンイベント
    /// </summary>
    public void OnButton( GameObject buttonObj )
    {
        switch ( buttonObj.name )
        {
        case "Button OK":
            // With three rarity filters switched off, a message is shown instead, and the panel
            // stays open without calling m_OnClose.
            if( CountRarityFilter() == 3 )
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.SORT_FILTER_SELECTED_ALL_RARITY ), ( Dialog.Result ret ) => { }, false );
                      break;
            }
            else
            {
                if (m_OnClose != null) m_OnClose(m_SortType, m_SortOrder, m_FilterTypes);
            }
            break;

        // Closes without calling m_OnClose, so any changes made since Open are dropped.
        case "Button Back": 
            Close(); 
            break;

        case "Button Order Asc":
            m_SortOrder = ConfigModel.Param.SortOrderAccessory.Asc;
            m_SpriteCursorOrder.transform.localPosition = m_ButtonOrderAsc.transform.localPosition;
            break;

        case "Button Order Desc":
            m_SortOrder = ConfigModel.Param.SortOrderAccessory.Desc;
            m_SpriteCursorOrder.transform.localPosition = m_ButtonOrderDesc.transform.localPosition;
            break;
        case "Button Reset Filter":
            // Switches every filter back on and turns all filter buttons white.
            m_FilterTypes.Clear();
            List<UIButtonMessage> buttonMessageList = new List<UIButtonMessage>(gameObject.GetComponentsInChildren<UIButtonMessage>());
            foreach (var buttonMessage in buttonMessageList)
            {
                if (buttonMessage.name.Contains("Button Filter "))
                {
                    SetFilterButton(buttonMessage.gameObject, true);
                }
            }
            break;
        }

        // These prefix checks run after the switch for every click. Names like "Button OK" or
        // "Button Order Asc" contain neither prefix, so only sort and filter buttons act here.
        if (buttonObj.name.Contains("Button Sort "))
        {
            var sortTypeString = buttonObj.name.Replace("Button Sort ", string.Empty);
            m_SortType = (ConfigModel.Param.SortTypeAccessory)Enum.Parse(typeof(ConfigModel.Param.SortTypeAccessory), sortTypeString);
            m_SpriteCursorType.transform.localPosition = buttonObj.transform.localPosition;
        }

        if (buttonObj.name.Contains("Button Filter "))
        {
            var filterTypeString = buttonObj.name.Replace("Button Filter ", string.Empty);
            ConfigModel.Param.FilterTypeAccessory filterTypeAccessory = (ConfigModel.Param.FilterTypeAccessory)Enum.Parse(typeof(ConfigModel.Param.FilterTypeAccessory), filterTypeString);
            // Toggles the type. Present means switched off, so it is removed and the button turns
            // white; otherwise it is added and turns gray.
            if (m_FilterTypes.Contains(filterTypeAccessory))
            {
                m_FilterTypes.Remove(filterTypeAccessory);
                SetFilterButton(buttonObj, true);
            }
            else
            {
                m_FilterTypes.Add(filterTypeAccessory);
                SetFilterButton(buttonObj, false);
            }
        }
    }

    /// <summary>
    /// Colours the button and its direct child sprites white when flag is true and gray when false.
    /// The child named "Label OFF" is shown only in the gray state.
    /// </summary>
    private void SetFilterButton(GameObject buttonObj, bool flag)
    {
        Color color = (flag ? Color.white : Color.gray);
        UISprite buttonSprite = buttonObj.GetComponent<UISprite>();
        buttonSprite.color = color;

        foreach (Transform childTransform in buttonObj.transform)
        {
            UISprite childSprite = childTransform.GetComponent<UISprite>();
            if( childSprite != null ) childSprite.color = color;

            if (childTransform.name == "Label OFF")
            {
                childTransform.gameObject.SetActive(!flag);
            }
        }
    }

    private int CountRarityFilter()
    {
        // Counts the switched-off entries that the ConfigModel predicate classes as rarity
        // filters.
        return m_FilterTypes.Where(w => ConfigModel.Param.IsRarityFilter_Of_FilterTypeAccessory(w)).Count();
    }
}
