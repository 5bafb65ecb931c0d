/*
 * Builds, animates and filters a scrollable shop list of building entries inside an NGUI panel.
 * CreateShopBuildingList first destroys the previous entries. For the Storage category it then
 * groups the player's stored buildings by id and level, skipping categories in the saved filter.
 * For the other categories it lists master buildings that pass the shop and buildable checks,
 * stacking each new entry listItemHeight below the previous one. Open collapses the frame, scales
 * it back in and slides each entry in with a staggered delay. The filter panel's close callback
 * saves the new filter, rebuilds the list from the arguments remembered by the last build, replays
 * the open animation and reapplies the tutorial state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShopBuildingList : MonoBehaviour
{
    [SerializeField]
    protected GameObject frameObject;
    [SerializeField]
    protected GameObject listItemPrefab;
    [SerializeField]
    protected UIPanel listPanel;
    [SerializeField]
    protected int listItemHeight;     //!< リストアイテムの高さ
    [SerializeField]
    protected UILabel labelInfo = null;
    [SerializeField]
    protected GameObject objBtnFilter;     //!< フィルター開閉ボタン
    [SerializeField]
    protected UILabel labelFilter;         //!< フィルター開閉ボタンラベル

    [SerializeField]
    protected UILabel titleLabel;
    // アイテムリスト
    protected List<ShopBuildingListItem> itemList = new List<ShopBuildingListItem>();
    public List<ShopBuildingListItem> ItemList
    {
        get
        {
            return this.itemList;
        }
    }

    // アウトゲームから渡されるユーザーの建物情報
    public List<BuildingModel.Param> shopBuildingParamList = null;

    // コールバック送信オブジェクト
    protected GameObject callbackObject = null;

    /// <summary>
    /// Arguments of the last CreateShopBuildingList call, saved at its end so the filter close
    /// callback can rebuild the same list without its caller.
    /// </summary>
    private ShopMenu.Category FilterCategory;
    private System.Action<GameObject> FilterOnNotify;

    // コールバック定義
    protected System.Action<List<Refer.BuildingCategory>> m_OnFilterClose = null; //!< フィルター:閉じた通知

    // UI
    protected UI_ShopBuildingListFilter m_FilterUI = null;    //!< フィルター

    // リスト
    protected List<Refer.BuildingCategory> FilterTypes {
        get {
            return Singleton<GlobalDataManager>.I.m_CommonSaveData.filter.buildingStorageFilterTypes;
        }
        set {
            Singleton<GlobalDataManager>.I.m_CommonSaveData.filter.buildingStorageFilterTypes = value;
        }
    }

    /// <summary>
    // リストを作成する.
    // shopBuildingParamList -> userData.building が入ることを期待
    /// </summary>
    public void CreateShopBuildingList(GameObject obj, ShopMenu.Category category, List<BuildingModel.Param> buildingParamList, System.Action<GameObject> onNotify)
    {
        // リストを作成する前に、リストを削除
        this.DestroyShopBuildingList();

        // Stored even for Storage, where the items come from the keep list instead, so the filter
        // callback can pass the same list back on rebuild.
        shopBuildingParamList = buildingParamList;

        // 倉庫を選択する場合と、その他で処理を分ける
        if (category == ShopMenu.Category.Storage) {
            // Records whether the filter hid at least one stored building, so an empty list can
            // show "no matching building" rather than "storage empty".
            bool isFiltering = false;

            titleLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_CATEGORY_STORAGE);
            objBtnFilter.SetActive(true);

            // ショップ建設での倉庫リストを作成する
            foreach (TownModel.KeepInfo keepInfo in Singleton<GlobalDataManager>.I.m_Player.town.keepList) {
                if (FilteringBlock(keepInfo.bId)
                    ) { 
                    isFiltering = true;
                    continue;
                }

                // A stand-alone BuiltBuildingInfo with ubId 0 is made for each keep entry; it
                // carries only id and level for the item's stock-style Setup.
                TownModel.BuiltBuildingInfo building = new TownModel.BuiltBuildingInfo();
                building.ubId = 0;
                building.bId = keepInfo.bId;
                building.bLevel = keepInfo.bLevel;

                // Keep entries with the same bId and bLevel merge into one item. Example: entries
                // (bId 5, level 2, num 3) then (5, 2, num 1) give one item showing 4. Only items
                // built from a BuiltBuildingInfo have a non-null BuiltBuilding, which is what this
                // match requires.
                var item = itemList.Find(o => o.BuildingId == building.bId && o.BuildingLevel == building.bLevel && null != o.BuiltBuilding);
                if (null != item) {
                    item.AddKeepNum(keepInfo.num);
                }
                else {
                    // インスタンス生成
                    var itemCount = itemList.Count;
                    var itemObj = (GameObject)Instantiate(listItemPrefab, this.transform.position, this.transform.rotation);

                    // リストパネル以下に生成
                    ShopBuildingListItem shopBuildingSetItem = itemObj.GetComponent<ShopBuildingListItem>();
                    // After parenting, y = panel.height / 2 + clip center y - listItemHeight *
                    // index, so index 0 sits at the clip top. Example: height 900, clip y -225,
                    // item height 150 put item 0 at 225 and item 2 at -75.
                    shopBuildingSetItem.transform.parent = listPanel.transform;

                    // 配置場所
                    shopBuildingSetItem.transform.localPosition = new Vector3(0.0f, listPanel.height / 2f + listPanel.baseClipRegion.y - (listItemHeight * itemCount), 0.0f);
                    // Every item gets the same clip top and bottom in panel space (with the
                    // example above, 225 and -675); ShopBuildingListItem.Update uses them to
                    // decide when to load or unload its icon.
                    shopBuildingSetItem.DispPosMax = +(listPanel.height / 2f + listPanel.baseClipRegion.y);
                    shopBuildingSetItem.DispPosMin = shopBuildingSetItem.DispPosMax - listPanel.height;

                    // スケール調整
                    shopBuildingSetItem.transform.localScale = Vector3.one;

                    // 情報セット
                    shopBuildingSetItem.Setup(building, category, onNotify);
                    // Setup starts a Storage item's count at 1, so adding num - 1 leaves it
                    // showing exactly keepInfo.num.
                    shopBuildingSetItem.AddKeepNum(keepInfo.num - 1);

                    // リストに追加
                    itemList.Add(shopBuildingSetItem);
                }
            }

            // 倉庫にアイテムが一つもなかった場合は、倉庫が空である旨を示したい
            if (itemList.Count <= 0)
            {
                // An empty Storage list is possible either because nothing is stored or because
                // the filter hid everything; isFiltering picks the message.
                labelInfo.gameObject.SetActive(true);

                if (isFiltering) {
                    labelInfo.text   = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_SHOP_NO_BUILDING);
                } else { 
                    labelInfo.text   = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_SHOP_STORAGE_EMPTY);
                }
            }
            else
            {
                labelInfo.gameObject.SetActive(false);
            }
        }
        else
        {
            // Only Storage uses the filter, so the filter button is hidden for every other
            // category.
            labelInfo.gameObject.SetActive(false);
            objBtnFilter.SetActive(false);

            // Only House, Training and Decoration set a title here; any other category keeps
            // whatever title text the label already had.
            switch (category) {
            case ShopMenu.Category.House:
                titleLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_CATEGORY_FACILITY);
                break;

            case ShopMenu.Category.Training:
                titleLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_CATEGORY_TRAINING);
                break;

            case ShopMenu.Category.Decoration:
                titleLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_CATEGORY_DECO);
                break;
            }

        	if (shopBuildingParamList != null) {
	            // param.category is an int, so the shop category is mapped through
	            // GetBuildingCategory and cast before comparing.
	            List<BuildingModel.Param> filterList = shopBuildingParamList.FindAll(o => o.category == (int)GetBuildingCategory(category));
	            foreach (BuildingModel.Param param in filterList) {
	                // When the town data's enableShopList is 0, params whose shop field is 0 are
	                // skipped; with any other enableShopList value this check lets every param
	                // through.
	                if (
	                    Singleton<TownManager>.I.Data.enableShopList == 0 &&
	                    param.shop == 0)
	                {
	                    continue;
	                }

	                // 城授信条件
	                { 
	                    // A building is listed only if its bId appears in the buildable master
	                    // array; FindIndex returns -1 otherwise and the param is skipped.
	                    int index = Singleton<GlobalDataManager>.I.townMaster.cityBuildableMasterArr.FindIndex(o => (o.bId == param.bId));

	                    // 城授信条件を満たしていない
	                    if (index == -1) {
	                        continue;
	                    }
	                }

	                // インスタンス生成
	                var itemCount = itemList.Count;
	                var itemObj = (GameObject)Instantiate(listItemPrefab, this.transform.position, this.transform.rotation);
	                ShopBuildingListItem shopBuildingSetItem = itemObj.GetComponent<ShopBuildingListItem>();

	                // listPanel以下に生成
	                shopBuildingSetItem.transform.parent = listPanel.transform;

	                // 配置場所
	                shopBuildingSetItem.transform.localPosition = new Vector3(0.0f, listPanel.height / 2f + listPanel.baseClipRegion.y - (listItemHeight * (itemCount)), 0.0f);
	                shopBuildingSetItem.DispPosMax = +(listPanel.height / 2f + listPanel.baseClipRegion.y);
	                shopBuildingSetItem.DispPosMin = shopBuildingSetItem.DispPosMax - listPanel.height;

	                // スケール調整
	                shopBuildingSetItem.transform.localScale = Vector3.one;

	                // 情報セット
	                shopBuildingSetItem.name = param.bId.ToString();
	                // The GameObject was renamed to the bId text just above; Setup then looks up
	                // master data and counts by this id.
	                shopBuildingSetItem.Setup(param.bId, category, onNotify);

	                // リストに追加
	                itemList.Add(shopBuildingSetItem);
	            }
			}

			// アイテムが一つもなかった場合は、建物がない旨を示したい
			if (itemList.Count <= 0)
			{
	            labelInfo.gameObject.SetActive(true);
	            labelInfo.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_SHOP_BUILDING_EMPTY);
			}
			else
			{
			    labelInfo.gameObject.SetActive(false);
			}
        }

        // スクロール位置調整

        ResetScrollView();

        // Saved only after a build has run, so before the first call they hold default values.
        FilterCategory = category;
        FilterOnNotify = onNotify;
        callbackObject = obj;
    }

    /// <summary>
    /// Zeros the panel's scroll offset, then clamps and resets the UIScrollView so a rebuilt list
    /// starts at its top; listPanel must carry a UIScrollView component.
    /// </summary>
    private void ResetScrollView() {
        Util.ClearPanelScroll(listPanel, Vector3.zero);

        UIScrollView scrollView = listPanel.GetComponent<UIScrollView>();

        scrollView.RestrictWithinBounds(true);
        scrollView.ResetPosition();
    }

    /// <summary>
    // リストを削除する.
    /// </summary>
    public void DestroyShopBuildingList()
    {
        foreach (ShopBuildingListItem listItem in itemList) {
            // Unity defers Destroy to the end of the frame, so old entries can still sit under
            // listPanel this frame; clearing itemList at once lets new entries index from 0.
            GameObject.Destroy(listItem.gameObject);
        }
        itemList.Clear();

        ResetScrollView();
    }

    /// <summary>
    // リストを開く
    /// </summary>
    public void Open()
    {
        // The frame is collapsed to zero height before activation so it grows from nothing when
        // OpenImp scales it.
        this.frameObject.transform.localScale = new Vector3(1.0f, 0);
        this.gameObject.SetActive(true);

        // Runs on every Open; the filter panel is created only the first time, but the close
        // callback is rebuilt each time.
        SetupFilterUI();

        base.StartCoroutine(OpenImp());
    }

    /// <summary>
    /// 開くエフェクト処理
    /// </summary>
    /// <returns></returns>
    private IEnumerator OpenImp()
    {
        yield return new WaitForEndOfFrame();

        // Cancels any running "open" tweens on the frame and entries, then moves each entry 960
        // units right so MoveToInItem can slide it back to x 0.
        iTween.StopByName(this.frameObject, "open");
        this.frameObject.transform.localScale = new Vector3(1.0f, 0);

        for (int i = 0; i < this.itemList.Count; ++i)
        {
            iTween.StopByName(this.itemList[i].gameObject, "open");
            this.itemList[i].transform.localPosition += Vector3.right * 1920f / 2f;
        }

        // Scales the frame's y from 0 to 1 over 0.2 seconds, then refreshes every UIPanel under
        // the frame.
        iTween.ScaleTo(this.frameObject, iTween.Hash("name", "open",
                                                     "y", 1.0f,
                                                     "islocal", true,
                                                     "time", 0.2f,
                                                     "easetype", iTween.EaseType.linear,
                                                         "oncomplete",
                                                         new System.Action(() => {
                                                                foreach(UIPanel panel in frameObject.GetComponentsInChildren<UIPanel>())
                                                                {
                                                                    panel.Refresh();
                                                                }
                                                            })
                                         ));

        for (int i = 0; i < this.itemList.Count; ++i)
        {
            this.MoveToInItem(this.itemList[i].gameObject, i);
        }
    }

    /// <summary>
    /// Tweens local x to 0 over 0.2 seconds after a delay of 0.2 + 0.1 * i, so the first entry
    /// starts as the frame finishes growing; entry 3, for example, moves from 0.5 to 0.7 seconds.
    /// The tween name "open" lets StopByName cancel it.
    /// </summary>
    private void MoveToInItem(GameObject obj, int i)
    {
        iTween.MoveTo(obj, iTween.Hash("name", "open",
                                            "x", 0.0f,
                                            "islocal", true,
                                            "time", 0.2f,
                                            "delay", 0.2f + 0.1f * i,
                                            "easetype", iTween.EaseType.linear,
                                                         "oncomplete",
                                                         new System.Action(() => {
                                                                foreach(UIPanel panel in obj.gameObject.GetComponentsInChildren<UIPanel>())
                                                                {
                                                                    panel.Refresh();
                                                                }
                                                            })
                              )
                     );
    }

    /// <summary>
    // リストを閉じる.
    /// </summary>
    public void Close()
    {
        // Only deactivates the object; entries and the filter panel stay in place for the next
        // Open.
        this.gameObject.SetActive(false);
    }

    /// <summary>
    // カテゴリと建物カテゴリを混合に使用しないように対応.
    /// </summary>
    /// <param name="category"></param>
    /// <returns></returns>
    private Refer.BuildingCategory GetBuildingCategory(ShopMenu.Category category)
    {
        // Decoration is also the result for any category with no case below, such as Storage.
        Refer.BuildingCategory buildingCategory = Refer.BuildingCategory.Decoration;
        
        switch(category)
        {
        case ShopMenu.Category.Decoration: buildingCategory = Refer.BuildingCategory.Decoration; break;
        case ShopMenu.Category.House: buildingCategory = Refer.BuildingCategory.House; break;
        case ShopMenu.Category.Laboratory: buildingCategory = Refer.BuildingCategory.Laboratory; break;
        case ShopMenu.Category.Resource: buildingCategory = Refer.BuildingCategory.Resource; break;
        case ShopMenu.Category.Training: buildingCategory = Refer.BuildingCategory.TrainingField; break;
        }

        return buildingCategory;
    }


    /* ----------------------------------------------------------------------------------- */
    /* チュートリアル処理                                                                  */
    /* ----------------------------------------------------------------------------------- */

    /// <summary>
    /// チュートリアルフラグ.
    /// True:チュートリアル中
    /// </summary>
    private bool IsTutorialEnable { set; get; }


    /// <summary>
    // チュートリアルを設定する
    /// </summary>
    public void SetTutorial(bool isTutorialEnable)
    { 
        // Kept so the filter callback can reapply the same state to the entries it recreates.
        IsTutorialEnable = isTutorialEnable;
        foreach(ShopBuildingListItem item in itemList) {
            item.SetTutorialEnable(IsTutorialEnable);
        }
    }

    // =========================================================================
    /** @name ボタン通知.
    *  ボタン通知
    */
    // =========================================================================
    /// <summary>
    // ボタン通知.
    /// </summary>
    /// <param name="buttonObj"></param>
    public void OnButton(GameObject buttonObj)
    {
        // Buttons are told apart only by GameObject name; any other name does nothing.
        switch(buttonObj.name)
        {
        case "Button Back": if (null != callbackObject) callbackObject.SendMessage("OnShopListClose"); break;
        case "Button Filter":
            // フィルターを表示
            m_FilterUI.gameObject.SetActive(true);
            m_FilterUI.Open(FilterTypes, m_OnFilterClose);

            break;
        }
    }

    // =========================================================================
    /** @name フィルター処理.
    *  フィルターを操作する
    */
    // =========================================================================
    /// <summary>
    /// フィルター外のアイテムか.
    // true:フィルター外
    /// </summary>
    /// <param name="bId"></param>
    protected bool FilteringBlock(int bId)
    {
        bool isBlock = false;

        // A bId missing from the building master is never filtered out.
        BuildingModel.Param param = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find(o => o.bId == bId);

        if (param != null) {
            
            isBlock = FilterTypes.Contains((Refer.BuildingCategory)param.category);
        }

        return isBlock;
    }

    /// <summary>
    // フィルターを生成
    /// </summary>
    protected void SetupFilterUI()
    {
        // Loaded from Resources only once, parented under this list with unit scale at the origin,
        // and hidden until the filter button is pressed.
        if (m_FilterUI == null) {
            // オブジェクト生成
            var filterObj = Instantiate(Resources.Load("UI/Prefabs/Town/UI_ShopBuildingListFilter")) as GameObject;
            filterObj.transform.parent = this.transform;
            filterObj.transform.localScale = Vector3.one;
            filterObj.transform.localPosition = Vector3.zero;

            m_FilterUI = filterObj.GetComponent<UI_ShopBuildingListFilter>();
            m_FilterUI.gameObject.SetActive(false);
        }

        // フィルター確定通知
        m_OnFilterClose = (filters) => {
            
            if (m_FilterUI == null) {
                return;
            }

            m_FilterUI.gameObject.SetActive(false);

            // フィルターを更新
            FilterTypes = filters;

            // 再生成
            CreateShopBuildingList(callbackObject,FilterCategory,shopBuildingParamList,FilterOnNotify);

            // After the rebuild, the same open animation as OpenImp is replayed at once, without
            // waiting for the end of the frame.
            iTween.StopByName(this.frameObject, "open");
            this.frameObject.transform.localScale = new Vector3(1.0f, 0);

            for (int i = 0; i < this.itemList.Count; ++i)
            {
                iTween.StopByName(this.itemList[i].gameObject, "open");
                this.itemList[i].transform.localPosition += Vector3.right * 1920f / 2f;
            }

            iTween.ScaleTo(this.frameObject, iTween.Hash("name", "open",
                                                         "y", 1.0f,
                                                         "islocal", true,
                                                         "time", 0.2f,
                                                         "easetype", iTween.EaseType.linear,
                                                             "oncomplete",
                                                             new System.Action(() => {
                                                                    foreach(UIPanel panel in frameObject.GetComponentsInChildren<UIPanel>())
                                                                    {
                                                                        panel.Refresh();
                                                                    }
                                                                })
                                             ));

            for (int i = 0; i < this.itemList.Count; ++i)
            {
                this.MoveToInItem(this.itemList[i].gameObject, i);
            }


            // Entries from the rebuild start without tutorial state, so the saved flag is applied
            // to them again.
            SetTutorial(IsTutorialEnable);
            
        };
    }
}
