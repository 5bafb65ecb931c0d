/*
 * Draws one tile in an item tab. SetItem shows the item's texture, a shine animation matching its
 * display effect, and its count. A tap on the "Button Item" child passes the item to OnPushItem,
 * which the owning tab assigns.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI_ItemListItemButton : MonoBehaviour
{
    [SerializeField]
    private UILabel m_LabelNum;
    [SerializeField]
    private UITexture m_ItemTexture;
    [SerializeField]
    private UISpriteAnimation m_ItemShineAnim;

    private ItemModel.Param m_Item;
    /// <summary>
    /// Kept from SetItem so that RefreshItem can redraw with the same textures. A RefreshItem call
    /// made before any SetItem calls ContainsKey on null.
    /// </summary>
    private Dictionary<string, Texture2D> m_Textures;

    public System.Action<ItemModel.Param> OnPushItem;

    public void SetItem(ItemModel.Param item, Dictionary<string, Texture2D> textures)
    {
        this.m_Textures = textures;
        this.m_Item = item;
        // When the image path is not a key in the dictionary, the texture object keeps whatever
        // active state and texture it already had.
        if (textures.ContainsKey(this.m_Item.GetImagePath()))
        {
            this.m_ItemTexture.gameObject.SetActive(true);
            this.m_ItemTexture.mainTexture = textures[this.m_Item.GetImagePath()];
        }

        // アイテムの大きさごとにプレハブを変えているので光るプレハブのみのON/OFFをする
        switch (m_Item.ItemDisplayEffect_)
        {
        case ItemModel.Param.ItemDisplayEffect.Normal:
            m_ItemShineAnim.gameObject.SetActive(true);
            m_ItemShineAnim.namePrefix = "item_sweep01_";
            break;
        case ItemModel.Param.ItemDisplayEffect.High:
            m_ItemShineAnim.gameObject.SetActive(true);
            m_ItemShineAnim.namePrefix = "item_sweep02_";
            break;
        case ItemModel.Param.ItemDisplayEffect.Star:
            m_ItemShineAnim.gameObject.SetActive(true);
            m_ItemShineAnim.namePrefix = "item_sweep03_";
            break;
        // Any effect other than Normal, High or Star hides the shine object entirely.
        default:
            m_ItemShineAnim.gameObject.SetActive(false);
            break;
        }

		// Counts above 9999 are capped in the label, so 10000 shows as the OTHERITEM_CROSS message
		// followed by 9999+.
		m_LabelNum.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.OTHERITEM_CROSS) + (m_Item.num <= 9999 ? m_Item.num.ToString() : "9999+");
    }

    public ItemModel.Param GetItem()
    {
        return this.m_Item;
    }

    public void RefreshItem(ItemModel.Param item)
    {
        this.SetItem(item, this.m_Textures);
    }

    private void OnButton(GameObject buttonObj)
    {
        switch (buttonObj.name) {
        case "Button Item":
            // A tap before SetItem, or with no listener attached, does nothing.
            if (this.m_Item != null && OnPushItem != null) {
                OnPushItem(m_Item);
            }
            break;
        }
    }
}
