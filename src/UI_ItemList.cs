/*
 * Hosts the item inventory screen: a row of tab buttons, one tab panel at a time instantiated from
 * a prefab under m_PlaceRuneList, and the sell and use windows. Open stores the item list, closes
 * both windows and shows the Rune tab by default. It also hooks the windows' completion callbacks
 * to RefreshView, so the current tab redraws with the updated list. Switching tabs destroys any
 * existing tab before loading the new prefab. Item taps go to the sell window in rune-style tabs
 * and to the use window in the consumption tab.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI_ItemList : MonoBehaviour
{
    [SerializeField]
    private UI_ItemSale m_ItemSale;
    [SerializeField]
    private UI_ItemUse m_ItemUse;

    // 管理対象タブ
    [SerializeField]
    private GameObject m_PlaceRuneList;
    [SerializeField]
    private UISprite m_SpriteButtonRune;
    [SerializeField]
    private UILabel m_SpriteButtonRuneTxt;
    [SerializeField]
    private UISprite m_SpriteButtonConsumption;
    [SerializeField]
    private UILabel m_SpriteButtonConsumptionTxt;
    [SerializeField]
    private UISprite m_SpriteButtonEvent;
    [SerializeField]
    private UISprite m_SpriteButtonSpecial;
    [SerializeField]
    private Color m_TabButtonDeactiveColor;

    /// <summary>
    /// Invoked by Close, which does not hide or destroy anything itself.
    /// </summary>
    public System.Action m_OnClose;

    /// <summary>
    /// Holds the tab for every category opened through OpenRuneTabImpl, including Event and
    /// Special, because each of them uses the same prefab.
    /// </summary>
    private UI_RuneTab m_RuneTab;
    private UI_ConsumptionItemTab m_ConsumptionItemTab;
    private UI_RuneTab m_EventTab;
    private UI_RuneTab m_SpecialTab;
    private UI_OtherItemTab m_OtherItemTab;

    /// <summary>
    /// Replaced as a whole by Open and RefreshView. Each tab receives this list when it is opened.
    /// </summary>
    private List<ItemModel.Param> m_Items = new List<ItemModel.Param>();

    // 一覧を開く
    public void Open(List<ItemModel.Param> items)
    {
        this.m_Items = items;

        this.CloseSellWindow();
        this.CloseUseWindow();
        this.OpenRuneTab();

        // The callbacks are set after the default tab is created, and they are reassigned on every
        // call of Open.
        this.m_ItemSale.OnCompleteSale = RefreshView;
        this.m_ItemUse.OnRefresh = RefreshView;
    }

    /// <summary>
    /// 売却したり使用したら一覧を更新する
    /// </summary>
    public void RefreshView(List<ItemModel.Param> items) {
        this.m_Items = items;
        if (this.m_RuneTab != null) {
            // Event and Special tabs opened through OpenRuneTabImpl are stored in m_RuneTab, so
            // they are refreshed here with the full list.
            this.m_RuneTab.RefreshItems(this.m_Items);
        }
        if (this.m_ConsumptionItemTab != null) {
            this.m_ConsumptionItemTab.RefreshItems(this.m_Items);
        }
        if (this.m_EventTab != null) {
            var items_temp = new List<ItemModel.Param>();
            this.m_EventTab.RefreshItems(items_temp);
        }
        if (this.m_SpecialTab != null) {
            var items_temp = new List<ItemModel.Param>();
            this.m_SpecialTab.RefreshItems(items_temp);
        }
    }

    public void Close()
    {
        if (this.m_OnClose != null) {
            this.m_OnClose();
        }
    }

    /// <summary>
    /// Destroys each existing tab object and nulls its field. At most one tab therefore exists, and
    /// RefreshView skips the fields that were cleared.
    /// </summary>
    private void ClearTabs()
    {
        if (this.m_RuneTab != null) {
            Destroy(this.m_RuneTab.gameObject);
            this.m_RuneTab = null;
        }
        if (this.m_ConsumptionItemTab != null) {
            Destroy(this.m_ConsumptionItemTab.gameObject);
            this.m_ConsumptionItemTab = null;
        }
        if (this.m_EventTab != null) {
            Destroy(this.m_EventTab.gameObject);
            this.m_EventTab = null;
        }
        if (this.m_SpecialTab != null) {
            Destroy(this.m_SpecialTab.gameObject);
            this.m_SpecialTab = null;
        }
        if (this.m_OtherItemTab != null) {
            Destroy(this.m_OtherItemTab.gameObject);
            this.m_OtherItemTab = null;
        }
    }

    private void OpenRuneTab()
    {
        this.OpenRuneTabImpl(ItemModel.Param.CategoryGroup.Rune);
    }

    private void OpenEventTab()
    {
        this.OpenRuneTabImpl(ItemModel.Param.CategoryGroup.Event);
    }

    private void OpenSpecialTab()
    {
        this.OpenRuneTabImpl(ItemModel.Param.CategoryGroup.Special);
    }

    private void OpenRuneTabImpl(ItemModel.Param.CategoryGroup category)
    {
        this.ClearTabs();

        GameObject origin = Resources.Load("UI/Prefabs/UI_RuneTab") as GameObject;
        GameObject obj = Instantiate(origin) as GameObject;
        // The new tab is parented under m_PlaceRuneList and reset to unit scale and zero local
        // position, so the prefab's saved transform does not offset it.
        obj.transform.parent = m_PlaceRuneList.transform;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = Vector3.zero;
        this.m_RuneTab = obj.GetComponent<UI_RuneTab>();

        // The category passed in decides which tab is built from the shared list, and tapping an
        // item there opens the sell window.
        this.m_RuneTab.Open(this.m_Items, category);
        this.m_RuneTab.OnPushItem = OpenSellWindow;

        // The button for the chosen category turns white and the others take
        // m_TabButtonDeactiveColor. No sprite for the Others button is referenced here, so it is
        // never recolored.
        this.m_SpriteButtonRune.color = category == ItemModel.Param.CategoryGroup.Rune ? Color.white : this.m_TabButtonDeactiveColor;
        this.m_SpriteButtonConsumption.color = category == ItemModel.Param.CategoryGroup.Consumption ? Color.white : this.m_TabButtonDeactiveColor;
        this.m_SpriteButtonEvent.color = category == ItemModel.Param.CategoryGroup.Event ? Color.white : this.m_TabButtonDeactiveColor;
        this.m_SpriteButtonSpecial.color = category == ItemModel.Param.CategoryGroup.Special ? Color.white : this.m_TabButtonDeactiveColor;
    }

    private void OpenOtherItemTab()
    {
        this.ClearTabs();

        GameObject origin = Resources.Load("UI/Prefabs/UI_OtherItemTab") as GameObject;
        GameObject obj = Instantiate(origin) as GameObject;
        obj.transform.parent = this.m_PlaceRuneList.transform;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = Vector3.zero;
        this.m_OtherItemTab = obj.GetComponent<UI_OtherItemTab>();

        this.m_OtherItemTab.Open(this.m_Items);
        // No tap handler is attached, so tapping items in the Others tab does nothing.
        this.m_OtherItemTab.OnPushItem = null;
    }

    private void OpenConsumptionItemTab()
    {
        this.ClearTabs();

		GameObject origin = Resources.Load("UI/Prefabs/UI_ConsumptionItemTab") as GameObject;
		GameObject obj = Instantiate(origin) as GameObject;
        obj.transform.parent = this.m_PlaceRuneList.transform;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = Vector3.zero;
        this.m_ConsumptionItemTab = obj.GetComponent<UI_ConsumptionItemTab>();

        this.m_ConsumptionItemTab.Open(this.m_Items);
        // Consumption items open the use window instead of the sell window.
        this.m_ConsumptionItemTab.OnPushItem = OpenUseWindow;

        this.m_SpriteButtonRune.color = this.m_TabButtonDeactiveColor;
        this.m_SpriteButtonConsumption.color = Color.white;
        this.m_SpriteButtonEvent.color = this.m_TabButtonDeactiveColor;
        this.m_SpriteButtonSpecial.color = this.m_TabButtonDeactiveColor;
    }

    private void OpenSellWindow(ItemModel.Param item)
    {
        this.m_ItemSale.Open(item);
    }
    private void CloseSellWindow()
    {
        this.m_ItemSale.Close();
    }
    private void OpenUseWindow(ItemModel.Param item)
    {
        this.m_ItemUse.Open(item);
    }

    private void CloseUseWindow()
    {
        this.m_ItemUse.Close();
    }

    private void RefreshSellWindow()
    {
    }

    private void OnButton(GameObject buttonObj)
    {
        // Dispatches on the GameObject name, so renaming a button in the scene or prefab stops its
        // case from matching. Unknown names are ignored.
        switch (buttonObj.name) {
        case "Button Back":
            this.Close();
            break;
        case "Button Rune":
            this.OpenRuneTab();
            break;
        case "Button Consumption":
            this.OpenConsumptionItemTab();
            break;
        case "Button Event":
            this.OpenEventTab();
            break;
        case "Button Special":
            this.OpenSpecialTab();
            break;
        case "Button Others":
            this.OpenOtherItemTab();
            break;
        }
    }
}
