/*
 * Lays out one category's items as a grid of button prefabs under a row transform, labels the row
 * with the category name, and reports its height so a parent can stack rows. SetItems rebuilds
 * everything and keeps the category and textures so RefreshItems can replay it with new data, and
 * button presses are passed up through OnPushItem.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class UI_RuneListRow : MonoBehaviour
{
	[SerializeField]
	private UILabel m_LabelRuneType = null;
	[SerializeField]
	private Transform m_RowsTrans = null;

	// 座標オフセットをセット
	private Vector3 m_ItemPosOffset = new Vector3(0, 0, 0);
	// 1アイテムのサイズ
	private Vector3 m_ItemPosMarginX = Vector3.right * 150.0f;
	private Vector3 m_ItemPosMarginY = Vector3.down * 180.0f;
	// ラベルのYずらし
	private Vector3 m_ItemPosMarginLabel = Vector3.up * 45.0f;
	/// <summary>
	/// Columns per grid row; both the position math and getHeight divide by it.
	/// </summary>
	private int m_ItemColNum = 4;

	private Dictionary<string, Texture2D> m_Textures;
	private int m_CategoryId;

	private List<UI_ItemListItemButton> m_UIListItems = new List<UI_ItemListItemButton>();

	// タッチイベント
	public Action<ItemModel.Param> OnPushItem;

	public void SetItems(int categoryId, List<ItemModel.Param> items, Dictionary<string, Texture2D> textures)
	{
		m_CategoryId = categoryId;
		m_Textures = textures;

		// 初期化
		foreach(var item in m_UIListItems)
		{
			Destroy(item.gameObject);
		}
		m_UIListItems.Clear();

		// 表示するアイテムに絞り込み
		var displayItems = items.Where(w => w.cId == m_CategoryId);
		m_LabelRuneType.text = displayItems.Select(w => w.cName).FirstOrDefault();
		var index = 0;
		foreach(var item in displayItems)
		{
			// 持ってるリソースの絞込み
			if(!textures.ContainsKey(item.GetImagePath())) continue;
			// 座標計算
			var y = index / m_ItemColNum;
			// Example: index 5 with 4 columns is row 1, column 1, placed at (150, -180, 0) from
			// the offset.
			var x = index % m_ItemColNum;
			// 生成
			var itemObj = Instantiate(Resources.Load("UI/Prefabs/UI_ItemListItemButton")) as GameObject;
			itemObj.transform.parent = m_RowsTrans;
			itemObj.transform.localScale = Vector3.one;
			itemObj.transform.localPosition = m_ItemPosOffset + m_ItemPosMarginX * x + m_ItemPosMarginY * y;
			var button = itemObj.GetComponent<UI_ItemListItemButton>();
			button.SetItem(item, textures);
			// OnPushItem is read when the button fires, so a handler attached to this row after
			// SetItems is still reached.
			button.OnPushItem = (_item) => {
				if ( OnPushItem != null ) {
					OnPushItem( _item );
				}
			};
			m_UIListItems.Add(button);
			index++;
		}
	}

	public void RefreshItems(List<ItemModel.Param> items)
	{
		SetItems(m_CategoryId, items, m_Textures);
	}

	// 表示ボタン数からサイズを計算
	public float getHeight()
	{
		// Rows are counted from the last index; e.g. 5 buttons gives 4/4+1 = 2 rows, so 2*180+45 =
		// 405. With no buttons it still counts one row, 225.
		var maxIndex = m_UIListItems.Count <= 0 ? 0 : m_UIListItems.Count - 1;
		return (maxIndex / m_ItemColNum + 1) * Mathf.Abs(m_ItemPosMarginY.y) + m_ItemPosMarginLabel.y;
	}
}
