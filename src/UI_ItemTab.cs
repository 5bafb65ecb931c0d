/*
 * Shows a grid of item buttons for the items returned by getDisplayItems, a hook that subclasses
 * override because the base version returns an empty list. Open stores the list, removes the old
 * buttons, loads every item image through LoadResouces, and builds one button per item only after
 * loading finishes. Each button's push is passed on through OnPushItem. RefreshItems later updates
 * the existing buttons in place from a new list, without loading anything or rebuilding the grid.
 */
using UnityEngine;
using System;
using System.Linq;
using App;
using System.Collections.Generic;
using Message;

/// <summary>
/// Item list tab.
/// </summary>
public class UI_ItemTab : MonoBehaviour
{
	[SerializeField] private UIPanel	m_PanelItemList;
	[SerializeField] private UILabel	m_LabelItemNotFound;	//!< アイテムが存在しない場合

	public Action<ItemModel.Param> OnPushItem;
	
	protected List<ItemModel.Param> m_Items = new List<ItemModel.Param>();
	protected List<UI_ItemListItemButton> m_ListItems = new List<UI_ItemListItemButton>();
	/// <summary>
	/// The first button sits at this offset, and each column and each row adds one margin step.
	/// </summary>
	private Vector3 m_ItemPosOffset = new Vector3(-225f, 230f, 0f);
	private Vector3 m_ItemPosMarginX = Vector3.right * 150f;
	private Vector3 m_ItemPosMarginY = Vector3.down * 180f;
	private int m_ItemColNum = 4;
	
	public void Open(List<ItemModel.Param> items)
	{
		m_Items = items;
		
		foreach(var item in m_ListItems){
			UnityEngine.GameObject.Destroy(item.gameObject);
		}
		m_ListItems.Clear();

		// When there is nothing to show, the not-found label takes the place of the grid and no
		// image loading starts.
		if(getDisplayItems().Count == 0){
			m_LabelItemNotFound.gameObject.SetActive(true);
			return;
		}

		m_LabelItemNotFound.gameObject.SetActive(false);

		LoadResouces(delegate (Dictionary<string, Texture2D> textures) {

			// Textures arrive later, and a destroyed panel compares equal to null in Unity, so
			// this check stops buttons being built onto a tab that is gone.
			if(m_PanelItemList == null){
				return;
			}

			List<ItemModel.Param> items_ = getDisplayItems();
			int i = 0;
			foreach(ItemModel.Param item in items_){
				// With 4 columns, index 5 gives row 1 and column 1, so the position is (-225+150,
				// 230-180) = (-75, 50).
				int rowIndex = i / m_ItemColNum;
				int colIndex = i % m_ItemColNum;
				GameObject obj = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("UI/Prefabs/UI_ItemListItemButton")) as GameObject;
				obj.transform.parent = m_PanelItemList.transform;
				obj.transform.localScale = UnityEngine.Vector3.one;
				obj.transform.localPosition = m_ItemPosOffset 
					+ m_ItemPosMarginX * colIndex
					+ m_ItemPosMarginY * rowIndex;
				
				var ui = obj.GetComponent<UI_ItemListItemButton>();
				
				ui.SetItem(item, textures);
				ui.OnPushItem = delegate (ItemModel.Param _item) {
					if(OnPushItem != null) {
						OnPushItem(_item);
					}
				};
				m_ListItems.Add(ui);
				
				++i;
			}
		});
	}
	
	//!< リストを再表示させるが通信は行わない
	public void RefreshItems(List<ItemModel.Param> items)
	{
		m_Items = items;
		// Buttons are matched to the new list by iId. A button whose item is not in the new list
		// keeps its old data, and no buttons are added or removed.
		foreach (UI_ItemListItemButton button in m_ListItems) {
			ItemModel.Param itemData = button.GetItem();
			if(itemData == null){
				continue;
			}
			ItemModel.Param targetItem = items.Find(delegate (ItemModel.Param o){return o.iId == itemData.iId;});
			if(targetItem == null){
				continue;
			}
			button.RefreshItem(targetItem);
		}
	}
	
	public void Close()
	{
	}
	
	
	private void LoadResouces(Action<Dictionary<string, Texture2D>> onComplete)
	{
		List<ItemModel.Param> items = getDisplayItems();
		
		// There is one image path per displayed item, and the same paths are the keys of the
		// texture dictionary handed to each button.
		var paths = items.Select(w => w.GetImagePath()).ToList();
		Singleton<ResourceManager>.I.LoadAsyncRequest(paths, this, delegate (AssetsModel assets) {
			//通信エラーがあった場合
			if (assets.Error != App.Network.Error.None) {
				// On a load error the player can retry the whole load with the same callback;
				// otherwise the game goes to the fatal scene.
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error, delegate(Dialog.Result sel) {
					if (sel == Dialog.Result.Yes) {
						LoadResouces(onComplete);
					}
					else {
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				
				return;
			}
			
			var dic = new Dictionary<string, Texture2D>();
			foreach(var path in paths) {
				dic.Add(path, assets.results[path].asset as Texture2D);
			}
			
			onComplete(dic);
		}, true, false, true);
	}

	protected virtual List<ItemModel.Param> getDisplayItems(){
		return new List<ItemModel.Param>();
	}

}
