/*
 * Shows owned items of one category group as stacked rows, one per category id, split into pages
 * of up to CountPerPage rows. Open filters and sorts the items, sets the pager counts and page 0,
 * then builds the current page. CreateItems destroys the old rows, loads the page's textures
 * asynchronously and only then builds and stacks the new rows. PagerInfo holds the page index and
 * arrow states. The page-button handlers are set only once loading finishes, so presses during a
 * load do nothing. RefreshItems updates the current rows in place without reloading textures.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class UI_RuneTab : MonoBehaviour 
{
	[SerializeField]
	private UIPanel m_PanelItemList = null;
	[SerializeField]
	private UILabel m_LabelItemNotFound = null;

	// ページャー
	[Serializable]
	public class PagerInfo
	{
		public UILabel m_LabelPage	= null;
		public UILabel m_LabelPageTotal = null;
		public UIButton m_ButtonPageP = null;
		public UIButton m_ButtonPageM = null;
		public UILabel m_LabelCount = null;
		/// <summary>
		/// Counts rows (distinct category ids) per page, not items.
		/// </summary>
		public int CountPerPage = 10;
		private int m_CurrentPage;
		private int m_TotalCount;
		private int m_TotalRowCount;

		public System.Action<int> OnPageNext;
		public System.Action<int> OnPagePrev;

		public int CurrentPage
		{
			get { return this.m_CurrentPage; }
			set
			{
				// The setter does not clamp; it redraws the label and enables each arrow, its
				// collider and its TweenPosition only when a move that way exists.
				m_CurrentPage = value;
				SetPageLabel();
				var canPageNext = m_CurrentPage < PageMax - 1;
				var canPagePrev = m_CurrentPage > 0;
				m_ButtonPageP.collider.enabled = m_ButtonPageP.isEnabled = canPageNext;
				m_ButtonPageM.collider.enabled =  m_ButtonPageM.isEnabled = canPagePrev;

				// 動き
				m_ButtonPageP.GetComponent<TweenPosition>().enabled = canPageNext;
				m_ButtonPageM.GetComponent<TweenPosition>().enabled = canPagePrev;
			}
		}
		public void SetPageLabel()
		{
			m_LabelPage.text = string.Format("{0}/{1}", m_CurrentPage + 1, PageMax);
		}
		public int PageMax
		{
			// Example: 25 rows with 10 per page gives 24/10+1 = 3 pages; 0 rows still gives 1
			// page.
			get { return Mathf.Max(m_TotalRowCount-1, 0)/ CountPerPage + 1; }
		}
		public int TotalCount
		{
			get { return m_TotalCount; }
			set 
			{ 
				m_TotalCount = value;
				m_LabelCount.text = string.Format("{0}種", m_TotalCount);
			}
		}
		public int TotalRowCount
		{
			get { return m_TotalRowCount; }
			set
			{
				m_TotalRowCount = value;
				// A new row count changes PageMax, so the label is redrawn; arrow states change
				// only when CurrentPage is set.
				SetPageLabel();
			}
		}

		public void PageNext()
		{
			// The callback gets the page index after the move.
			if( m_CurrentPage < PageMax - 1 )
			{
				CurrentPage++;
				if(OnPageNext != null) OnPageNext(m_CurrentPage);
			}
		}

		public void PagePrev()
		{
			if( m_CurrentPage > 0)
			{
				CurrentPage--;
				if(OnPagePrev != null) OnPagePrev(m_CurrentPage);
			}
		}
	}
	public PagerInfo m_PagerInfo = new PagerInfo();

	// 行間の座標オフセット
	private Vector3 m_RowPositionOffset = Vector3.up * (210.0f);

	private List<ItemModel.Param> m_Items = new List<ItemModel.Param>();
	/// <summary>
	/// Keyed by category id, so each id gets at most one row; ResetLayout stacks rows in this
	/// dictionary's order.
	/// </summary>
	private Dictionary<int, UI_RuneListRow> m_RuneListRows = new Dictionary<int, UI_RuneListRow>();

	// タッチイベント
	public Action<ItemModel.Param> OnPushItem;
	private Action m_OnPushPageNext;
	private Action m_OnPushPagePrev;

	public void Open(List<ItemModel.Param> allItems, ItemModel.Param.CategoryGroup itemCategory)
	{
		m_Items = getDisplayItems(allItems, itemCategory);
		m_PagerInfo.TotalCount = m_Items.Count;
		m_PagerInfo.TotalRowCount = getRowCount(m_Items);
		// Set after TotalRowCount so the arrow states use the new PageMax.
		m_PagerInfo.CurrentPage = 0;
		// Both directions just rebuild the page; the page number is read from m_PagerInfo.
		m_PagerInfo.OnPageNext = (int page)=>{
			CreateItems();
		};
		m_PagerInfo.OnPagePrev = (int page)=> {
			CreateItems();
		};

		// With no items no rows are built, and the pager still reads 1/1.
		if(m_Items.Count > 0)
		{
			m_LabelItemNotFound.gameObject.SetActive(false);
			CreateItems();
		}
		else
		{
			m_LabelItemNotFound.gameObject.SetActive(true);
		}
	}

	private List<ItemModel.Param> getDisplayItems(List<ItemModel.Param> items, ItemModel.Param.CategoryGroup itemCategory)
	{
		// Sorting by cId keeps each category's items together, so the distinct ids come out in
		// page order.
		return items.Where(w => w.CategoryGroup_ == itemCategory).OrderBy(i => i.cId).ToList();
	}

	private int getRowCount(List<ItemModel.Param> items)
	{
		return items.Select(w => w.cId).Distinct().Count();
	}

	private List<ItemModel.Param> getRangeItems(PagerInfo pager, List<ItemModel.Param> items)
	{
		// 絞り込み用のアイテムを決める
		var row_cids = items.Select(w=>w.cId).Distinct().ToList();
		var totalCount = row_cids.Count;
		// Example: page 2 of 25 ids at 10 per page starts at 20 and takes Min(10, 5) = 5 ids;
		// startIndex never passes the total, so the count is never negative.
		var startIndex = Mathf.Min(pager.CurrentPage * pager.CountPerPage, totalCount);
		var outputCount = Mathf.Min(pager.CountPerPage, totalCount - startIndex);
		var cIdRange = row_cids.GetRange(startIndex, outputCount);
		return items.Where(w => cIdRange.Contains(w.cId)).ToList();
	}

	private void CreateItems()
	{
		// リセット
		foreach(var row in m_RuneListRows)
		{
			Destroy(row.Value.gameObject);
		}
		m_RuneListRows.Clear();
		// Clearing the page handlers makes page buttons do nothing until the new textures arrive.
		m_OnPushPageNext = null;
		m_OnPushPagePrev = null;
		// パネルを初期化
		Util.ClearPanelScroll(m_PanelItemList, Vector3.zero);

		var items = getRangeItems(m_PagerInfo, m_Items);
		LoadResouces(items, (textures)=>{
			// The panel may be destroyed before the async load finishes; then nothing is built.
			if(m_PanelItemList == null) return;

			// 行を生成してリストをセット
			foreach(var item in items)
			{
				var id = item.cId;
				// Each row filters the page's items by its own id, so one row per id is enough.
				if(m_RuneListRows.ContainsKey(id)) continue;

				var itemRow = Instantiate(Resources.Load("UI/Prefabs/UI_RuneListRow")) as GameObject;
				itemRow.transform.parent = m_PanelItemList.transform;
				itemRow.transform.localScale = Vector3.one;
				var runeRow = itemRow.GetComponent<UI_RuneListRow>();
				runeRow.SetItems(id, items, textures);
				runeRow.OnPushItem = OnPushItemInRow;
				m_RuneListRows.Add(id, runeRow);
			}

			//レイアウト調整
			ResetLayout();
			
			// タッチイベントを付ける
			m_OnPushPageNext = () => { m_PagerInfo.PageNext(); };
			m_OnPushPagePrev = () => { m_PagerInfo.PagePrev(); };
		});
	}

	public void ResetLayout()
	{
		// レイアウト調整
		var itemRowPos = Vector3.zero;
		foreach(var row in m_RuneListRows)
		{
			// 座標指定
			row.Value.transform.localPosition = m_RowPositionOffset + itemRowPos;

			// 次の座標をスライド
			itemRowPos = itemRowPos + (Vector3.down * row.Value.getHeight());
		}
	}

	// アイテムの情報更新のみ行う
	public void RefreshItems(List<ItemModel.Param> items)
	{
		// Filters by the Rune group and keeps the current rows and textures; the pager counts are
		// left as they were.
		m_Items = getDisplayItems(items, ItemModel.Param.CategoryGroup.Rune);
		foreach(var row in m_RuneListRows)
		{
			row.Value.RefreshItems(m_Items);
		}
		ResetLayout();
	}

	// 行内でタッチされたイベント
	private void OnPushItemInRow(ItemModel.Param item)
	{
		if ( OnPushItem != null ) OnPushItem( item );
	}

	public void Close()
	{

	}

	// load resource
	private void LoadResouces(List<ItemModel.Param> items, Action<Dictionary<string, Texture2D>> onComplete)
	{
		var paths = items.Select(w => w.GetImagePath()).ToList();

		Singleton<ResourceManager>.I.LoadAsyncRequest(paths, this, ((AssetsModel assets) => {
			// On error, Yes retries the whole load with the same paths and callback; No goes to
			// the fatal scene.
			if(assets.Error != App.Network.Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(
					Dialog.Type.YesNo,
					assets.Error,
					((Dialog.Result sel) => {
					if(sel == Dialog.Result.Yes)
					{
						LoadResouces(items, onComplete);
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				}));
			}
			else
			{
				// リソースを生成してセット
				var textures = new Dictionary<string, Texture2D>();
				foreach(var path in paths)
				{
					// Textures are keyed by image path, the key each row checks before building a
					// button.
					textures.Add(path, assets.results[path].asset as Texture2D);
				}
				onComplete(textures);
			}
		}), true);
	}

	private void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
			case "Button Page +":
			// Any button name other than "Button Page -" also goes to the next page.
			default:
				if (m_OnPushPageNext != null)
					m_OnPushPageNext();
				break;

			case "Button Page -":
				if (m_OnPushPagePrev != null)
					m_OnPushPagePrev();
				break;
		}
	}
}
