using System;
using System.Collections.Generic;
using UnityEngine;
using Message;

/// <summary>
/// 建 設。
/// </summary>
public class UI_BuildingCompose : MonoBehaviour
{
    /// <summary>
    /// 建物 素材 上限。
    /// </summary>
    private const int MAX_MATERIAL_BUILDING = 5;

    /// <summary>
    /// 必要素材 上限。
    /// </summary>
    private const int MAX_MATERIAL_ITEM = 5;

    /// <summary>
    /// 建 設。
    /// </summary>
    private Action<Building> m_CallbackDelegater;

    /// <summary>
    /// ウインドウ。パネル。
    /// </summary>
    private UIPanel m_Panel;

    /// <summary>
    /// 建 設。
    /// </summary>
    private UILabel[] m_CommonLabels = null;

    /// <summary>
    /// 建 設。
    /// </summary>
    private UITexture m_BuildingTexture;

    /// <summary>
    /// 建 設。
    /// </summary>
    private Building m_Target;

    /// <summary>
    /// 建 設。
    /// </summary>
    private TownMasterModel.UnionInfo m_UnionInfo;

    /// <summary>
    /// 建 設。
    /// </summary>
    private UIButton m_ComposeButton;

    /// <summary>
    /// 建 設。
    /// </summary>
    private UIButton m_DisableButton;

    /// <summary>
    /// 建 設。
    /// </summary>
    private UnityEngine.GameObject[] m_MatItemObjs = new UnityEngine.GameObject[MAX_MATERIAL_ITEM];

    /// <summary>
    /// 建 設。
    /// </summary>
    private UITexture[] m_MatItemTextures = new UITexture[MAX_MATERIAL_ITEM];

    /// <summary>
    /// 建 設。
    /// </summary>
    private UILabel[] m_MatItemNumLabels = new UILabel[MAX_MATERIAL_ITEM];

    /// <summary>
    /// 建 設。
    /// </summary>
    private UILabel[] m_ItemPossessionLabels = new UILabel[MAX_MATERIAL_ITEM];

    /// <summary>
    /// 建 設。
    /// </summary>
    private UILabel[] m_ItemPossessionValueLabels = new UILabel[MAX_MATERIAL_ITEM];

    /// <summary>
    /// 建 設。
    /// </summary>
    private UnityEngine.GameObject[] m_MatBuildObjs = new UnityEngine.GameObject[MAX_MATERIAL_BUILDING];

    /// <summary>
    /// 建 設。
    /// </summary>
    private UITexture[] m_MatBuildTextures = new UITexture[MAX_MATERIAL_BUILDING];

    /// <summary>
    /// 建 設。
    /// </summary>
    private UILabel[] m_MatBuildLevelLabel = new UILabel[MAX_MATERIAL_BUILDING];

    /// <summary>
    /// 建 設。
    /// </summary>
    private UI_BuildingConfirmParam m_BuildingParam = null;

    /// <summary>
    /// List of material building uids.
    /// </summary>
    private List<int> m_MaterialUbidList = new List<int>();

    /// <summary>
    /// List of material building candidates.
    /// </summary>
    private List<int> m_MaterialCandidateList = new List<int>();

    /// <summary>
    /// List of material keep building candidates.
    /// </summary>
    private List<TownModel.MaterialInfo> m_MaterialKeepList = new List<TownModel.MaterialInfo>();

    /// <summary>
    /// Enum of common labels.
    /// </summary>
    private enum eCommonLabel : int
    {
        BUILDING_NAME,
        BUILDING_DESCRIPT,
        AMOUNT_HEADER_MONEY,
        AMOUNT_MONEY,
        COMPOSE_MONEY,
        /// <summary>
        /// MAX must stay last. It is the count that sizes m_CommonLabels in Awake, and the entries
        /// above are its indices.
        /// </summary>
        MAX,
    }

    /// <summary>
    /// ウインドウのパネルの取得・設定。
    /// </summary>
    public UIPanel Panel
    {
        get { return m_Panel; }
        set { m_Panel = value; }
    }

    /// <summary>
    /// 生成時の処理。
    /// </summary>
    public void Awake()
    {
        // Every path below must exist under "Dialog". A missing child makes FindChild return null,
        // and the chained GetComponent then throws.
        Transform dialog = this.transform.FindChild("Dialog");

        // 共通ラベルを登録。
        m_CommonLabels = new UILabel[(int)eCommonLabel.MAX];
        m_CommonLabels[(int)eCommonLabel.BUILDING_NAME] = dialog.FindChild("1_1_Title/Label Title").GetComponent<UILabel>();
        m_CommonLabels[(int)eCommonLabel.BUILDING_DESCRIPT] = dialog.FindChild("1_2_Info/Info/Comment/Label").GetComponent<UILabel>();
        m_CommonLabels[(int)eCommonLabel.AMOUNT_HEADER_MONEY] = dialog.FindChild("2_2_Resource/Resources/1_Gold/ProcesseLabel").GetComponent<UILabel>();
        m_CommonLabels[(int)eCommonLabel.AMOUNT_MONEY] = dialog.FindChild("2_2_Resource/Resources/1_Gold/ProcesseValueLabel").GetComponent<UILabel>();
        m_CommonLabels[(int)eCommonLabel.COMPOSE_MONEY] = dialog.FindChild("2_2_Resource/Resources/1_Gold/Label").GetComponent<UILabel>();

        // タグにより、コンポーネントの取得。
        m_BuildingTexture = dialog.FindChild("1_2_Info/Info/Building/Texture").GetComponent<UITexture>();
        m_BuildingParam = dialog.FindChild("1_3_Param").GetComponent<UI_BuildingConfirmParam>();

        // アイテム 取得。
        for (int i = 0; i < MAX_MATERIAL_ITEM; ++i)
        {
            // Hierarchy slots are numbered from 1 while the arrays start at 0, so array slot 0 is
            // "1_Item".
            m_MatItemObjs[i] = dialog.FindChild("2_1_Item/Items/" + (i + 1).ToString() + "_Item").gameObject;
            m_MatItemTextures[i] = m_MatItemObjs[i].transform.FindChild("Texture").GetComponent<UITexture>();
            m_MatItemNumLabels[i] = m_MatItemObjs[i].transform.FindChild("NumLabel").GetComponent<UILabel>();
            m_ItemPossessionLabels[i] = m_MatItemObjs[i].transform.FindChild("PossessionLabel").GetComponent<UILabel>();
            m_ItemPossessionValueLabels[i] = m_MatItemObjs[i].transform.FindChild("PossessionValueLabel").GetComponent<UILabel>();
        }

        // 素材 建物 取得。
        for (int i = 0; i < MAX_MATERIAL_BUILDING; ++i)
        {
            // Same numbering: array slot 0 is "1_Building".
            m_MatBuildObjs[i] = dialog.FindChild("2_3_Buildings/Buildings/" + (i + 1).ToString() + "_Building").gameObject;
            m_MatBuildTextures[i] = m_MatBuildObjs[i].transform.FindChild("Building/Texture").GetComponent<UITexture>();
            m_MatBuildLevelLabel[i] = m_MatBuildObjs[i].transform.FindChild("Building/LevelLabel").GetComponent<UILabel>();
        }

        // 決定 取得。
        m_ComposeButton = dialog.FindChild("3_Button/BuildButton_Enable").GetComponent<UIButton>();
        m_DisableButton = dialog.FindChild("3_Button/BuildButton_Disable").GetComponent<UIButton>();
    }

    /// <summary>
    /// Called in order when this component is destroied.
    /// </summary>
    public void OnDestroy()
    {
        // Cached resource unloader.
        UnloadTextures();
    }

    /// <summary>
    /// Called in behaviour disabled.
    /// </summary>
    public void OnDisable()
    {
        // Cached resource unloader.
        UnloadTextures();

        // Execute garbage collecting.
        Util.GCCollect();
    }

    /// <summary>
    /// UI Manager managed resource unloader.
    /// </summary>
    public void UnloadTextures()
    {
        // OnDisable and OnDestroy both land here, and Unity calls OnDisable before OnDestroy for
        // an active object. This can therefore run twice in a row, and every step must be harmless
        // to repeat. Nothing is released while the ResourceManager singleton is invalid.
        if (Singleton<ResourceManager>.IsValid())
        {
            if (m_BuildingTexture != null)
            {
                m_BuildingTexture.mainTexture = null;
                Singleton<ResourceManager>.I.Unload(m_BuildingTexture);
            }

            // Relies on Awake having filled every slot of both arrays.
            for (int i = 0; i < MAX_MATERIAL_ITEM; ++i)
            {
                m_MatItemTextures[i].mainTexture = null;
                Singleton<ResourceManager>.I.Unload(m_MatItemTextures[i]);
            }
            for (int i = 0; i < MAX_MATERIAL_BUILDING; ++i)
            {
                m_MatBuildTextures[i].mainTexture = null;
                Singleton<ResourceManager>.I.Unload(m_MatBuildTextures[i]);
            }

            // Unload from UI Manager.
            Singleton<ResourceManager>.I.Unload(this);
        }
    }

    /// <summary>
    /// Get the list of material building uids.
    /// </summary>
    /// <returns>List of material building uids.</returns>
    public List<int> GetMaterialBuildingUidList()
    {
        // Returns the live list, not a copy. Every Open clears and refills it, so a caller that
        // keeps it sees the next dialog's ubIds.
        return m_MaterialUbidList;
    }

    /// <summary>
    /// Get the list of material keep building.
    /// </summary>
    /// <returns>List of material keep building.</returns>
    public List<int> GetMaterialKeepBuildingList()
    {
        // Gives each kept building id once and drops the per-id count: {bId 7, num 2} yields [7],
        // not [7, 7].
        List<int> _materialKeepList = new List<int>();
        foreach (var info in m_MaterialKeepList)
        {
            if (!_materialKeepList.Contains(info.bId))
            {
                _materialKeepList.Add(info.bId);
            }
        }

        return _materialKeepList;
    }

    /// <summary>
    /// 建 設。
    /// </summary>
    /// <param name="target">Target building.</param>
    /// <param name="onComplete">End callback.</param>
    public void Open(Building target, Action<Building> onComplete)
    {
        // ウインドウ有効に。
        gameObject.SetActive(true);

        // コールバック関数の指定。
        m_CallbackDelegater = onComplete;

        // 建設対象建物の指定。
        m_Target = target;

        // 合成用情報を取得。
        m_UnionInfo = target.UnionInfo;

        // 確定画面のセットアップ。
        SetupCommonInformations();

        // 必要アイテムの取得情報と、メニューの表示・セットアップ。
        SetupMaterialItems();

        // 素材建物情報の取得情報と、メニューの表示・セットアップ。
        SetupMaterialBuildings();

        // Check the composition enabling.
        SetupComposeEnable();
    }

    /// <summary>
    /// Check the composition enabling.
    /// </summary>
    private void SetupComposeEnable()
    {
        // Runs after SetupMaterialItems and SetupMaterialBuildings. Candidate i is the building
        // shown in slot i, and item labels are written into slots those calls already activated.
        bool isComposeEnable = true;
        // Both result lists are rebuilt on every call, so GetMaterialBuildingUidList and
        // GetMaterialKeepBuildingList report only the latest matches.
        m_MaterialUbidList.Clear();
        m_MaterialKeepList.Clear();

        // Check the composition enabling.
        int countOk = 0;
        // Keyed by index in the keep list, not by bId. It counts how many units each keep entry
        // has already supplied, so an entry with num 2 can cover at most two candidates.
        Dictionary<int, int> keepPossessions = new Dictionary<int, int>();
        for (int i = 0; i < m_MaterialCandidateList.Count; i++)
        {
            // Each candidate is matched first against placed buildings, then against kept ones,
            // with at most one match per candidate. countOk counts matched candidates, and compose
            // needs it to reach the candidate count. With no candidates the test is 0 <= 0, so
            // buildings never block.
            bool isMatch = false;

            // Setup material building information.
            List<TownModel.BuiltBuildingInfo> builtInfos = GlobalDataManager.I.m_Player.town.userCityBuildingArr;
            for (int j = 0; j < builtInfos.Count; j++)
            {
                // Exclude the unmatch building id.
                if (builtInfos[j].bId != m_MaterialCandidateList[i])
                {
                    continue;
                }

                // Exclude already using the same building.
                if (m_MaterialUbidList.Contains(builtInfos[j].ubId))
                {
                    // Each placed building (ubId) is used once. A recipe that needs the same bId
                    // twice needs two different placed buildings, or keep entries for the rest.
                    continue;
                }

                // Exclude the unfinished building.
                if (builtInfos[j].status != 1)
                {
                    // Only status 1 is accepted; any other status skips the building.
                    continue;
                }
                // Exclude the unmatch building level.
                BuildingModel.Param data = GlobalDataManager.I.townMaster.cityBuildingMasterArr.Find((o) => o.bId == builtInfos[j].bId);
                // Only a building at the top level of its master entry counts. A building whose
                // master entry is missing is rejected.
                if (data != null && builtInfos[j].bLevel == data.GetLastBuildingInfo().bLevel)
                {
                    // Found the material building.
                    isMatch = true;
                    m_MaterialUbidList.Add(builtInfos[j].ubId);
                    countOk++;
                    break;
                }
            }

            // Exclude if found in built buildings.
            if (! isMatch)
            {
                // Setup keep building information.
                List<TownModel.KeepInfo> keepInfos = TownManager.I.Data.keepList;
                for (int j = 0; j < keepInfos.Count; j++)
                {
                    // Exclude the unmatch building id.
                    if (keepInfos[j].bId != m_MaterialCandidateList[i])
                    {
                        continue;
                    }

                    // Exclude already using the same building.
                    if (keepPossessions.ContainsKey(j)
                     && keepPossessions[j] >= keepInfos[j].num)
                    {
                        // Skips a keep entry once it has supplied as many units as its num.
                        continue;
                    }

                    // Exclude the unmatch building level.
                    BuildingModel.Param data = GlobalDataManager.I.townMaster.cityBuildingMasterArr.Find((o) => o.bId == keepInfos[j].bId);
                    if (data != null && keepInfos[j].bLevel == data.GetLastBuildingInfo().bLevel)
                    {
                        // Found the material building.
                        isMatch = true;

                        // Update keep/possession building.
                        TownModel.MaterialInfo info = m_MaterialKeepList.Find((o) => o.bId == m_MaterialCandidateList[i]);     // Search existed material building.
                        // m_MaterialKeepList holds one entry per bId, and num counts the
                        // candidates that bId covered. Two candidates of bId 7 met from the keep
                        // list give {bId 7, num 2}.
                        if (info != null)   // In case of already existed.
                        {
                            info.num ++;
                            keepPossessions[j] = (keepPossessions.ContainsKey(j) ? keepPossessions[j] : 0) + 1;
                        }
                        else                // In case of new added.
                        {
                            info = new TownModel.MaterialInfo();
                            info.bId = m_MaterialCandidateList[i];
                            info.num = 1;
                            m_MaterialKeepList.Add(info);                   // Cached as material building.
                            keepPossessions.Add(j, 1);  // Keep possession number.
                        }

                        countOk++;
                        break;
                    }
                }
            }

            // Search gray sprite.
            UISprite sprite = m_MatBuildTextures[i].gameObject.transform.parent.GetComponent<UISprite>();
            // Slot i's parent sprite turns grey when candidate i found no match and white when it
            // did. The slot image picks this tint up when it loads.
            if (sprite != null)
            {
                // Setup OK or NG.
                if (! isMatch)
                {
                    sprite.color = Color.gray;
                }
                else
                {
                    sprite.color = Color.white;
                }
            }
        }

        // この時点で素材が足りていなかったら、建設はできないので、アイテムチェックのオフ。
        isComposeEnable = (m_MaterialCandidateList.Count <= countOk);

        // Check the enough material items.
        for (int i = 0; i < m_UnionInfo.item.Count; ++i)
        {
            bool isValid = true;
            ItemModel.Param info = GlobalDataManager.I.m_Player.stockItems.Find(o => o.iId == m_UnionInfo.item[i].id);
            // Holding exactly the required number is enough: need 3, hold 3 passes, and holding
            // none counts as short. Items are still checked when buildings are short, so every
            // item label is refreshed.
            if (info == null || m_UnionInfo.item[i].num > info.num)
            {
                isComposeEnable = isValid = false;
            }

            // Displays item num info.
            SetupMaterialItemLabels(i, info, isValid);
        }

        // Check the enough gold.
        if (m_UnionInfo.money > GlobalDataManager.I.m_Player.status.money)
        {
            // Reached only when the cost exceeds the player's money; equal money passes.
            isComposeEnable = false;
        }

        // Displays decide buttons.
        m_ComposeButton.gameObject.SetActive(isComposeEnable);
        // Exactly one of the two buttons is active.
        m_DisableButton.gameObject.SetActive(! isComposeEnable);
    }

    /// <summary>
    /// 確定画面のセットアップ。
    /// </summary>
    private void SetupCommonInformations()
    {
        // Get compose building info.
        BuildingModel.Param buildInfo = GlobalDataManager.I.townMaster.cityBuildingMasterArr.Find((o) => o.bId == m_UnionInfo.bId);

        // Escape invalid building information.
        if (buildInfo == null)
        {
            // With no master entry, the labels, image and param block keep what the previous
            // opening wrote.
            return;
        }

        // Setup building name.
        if (m_CommonLabels[0] != null)
        {
            // Indices 0 and 1 are BUILDING_NAME and BUILDING_DESCRIPT by enum order.
            m_CommonLabels[0].text = buildInfo.name;
        }

        // Setup building description.
        if (m_CommonLabels[1] != null)
        {
            m_CommonLabels[1].text = buildInfo.description;
        }

        // Calculate default amount number.
        if (m_CommonLabels[(int)eCommonLabel.COMPOSE_MONEY] != null)
        {
            // N0 adds group separators and no decimals; under an en-US culture 12500 shows as
            // "12,500".
            m_CommonLabels[(int)eCommonLabel.COMPOSE_MONEY].text = string.Format("{0:N0}", m_UnionInfo.money);
        }
        var tweenColor = m_CommonLabels[(int)eCommonLabel.COMPOSE_MONEY].GetComponent<TweenColor>();
        // Money equal to the cost counts as affordable, as in SetupComposeEnable. Affordable gets
        // a fixed dark brown with the tween stopped; otherwise the enabled tween drives the
        // colour.
        if (GlobalDataManager.I.m_Player.status.money >= m_UnionInfo.money)
        {
            m_CommonLabels[(int)eCommonLabel.COMPOSE_MONEY].color = new Color(0.29f, 0.21f, 0f);
            if (null != tweenColor)
            {
                tweenColor.enabled = false;
            }
        }
        else
        {
            if (null != tweenColor)
            {
                tweenColor.enabled = true;
            }
        }

        // Setup menu title.
        if (m_CommonLabels[(int)eCommonLabel.AMOUNT_HEADER_MONEY] != null)
        {
            m_CommonLabels[(int)eCommonLabel.AMOUNT_HEADER_MONEY].text = Singleton<MessageManager>.I.GetMessage(Common_msg.CMN_POCESSION);
        }

        // Setup possession amount number.
        if (m_CommonLabels[(int)eCommonLabel.AMOUNT_MONEY] != null)
        {
            m_CommonLabels[(int)eCommonLabel.AMOUNT_MONEY].text = string.Format("{0:N0}", GlobalDataManager.I.m_Player.status.money);
        }

        // Get the first level building info.
        BuildingModel.BuildingInfo firstBuildInfo = buildInfo.cityBuildlingLevelMasterArr.Find((o) => o.bLevel == 1);

        // Escape invalid building image path.
        if (firstBuildInfo == null)
        {
            // The image and the param block always show level 1 of the composed building. Without
            // a level 1 entry neither is refreshed.
            return;
        }

        // Load building image path.
        string imagePath = firstBuildInfo.GetImagePath();
        // Requested with m_BuildingTexture as owner, which UnloadTextures releases separately. A
        // failed load hides the texture object.
        ResourceManager.I.LoadAsyncRequest(imagePath, m_BuildingTexture, (AssetModel asset) =>
        {
            if (asset == null)
            {
                m_BuildingTexture.gameObject.SetActive(false);
                return;
            }

            // Setup texture.
            m_BuildingTexture.gameObject.SetActive(true);
            m_BuildingTexture.mainTexture = (UnityEngine.Texture)asset.asset;
        }, true, false, true);

        // Setup may move top by ref; the result is not used afterwards.
        float top = m_BuildingParam.transform.localPosition.y;
        m_BuildingParam.Setup(ref top, buildInfo, firstBuildInfo);
    }

    /// <summary>
    /// 必要アイテムの取得情報。
    /// </summary>
    private void SetupMaterialItems()
    {
        // Hides all five slots first, so slots from a longer previous recipe do not stay visible.
        for (int i = 0; i < MAX_MATERIAL_ITEM; ++i)
        {
            m_MatItemObjs[i].SetActive(false);
        }

        for (int i = 0; i < m_UnionInfo.item.Count; ++i)
        {
            // アイテム ポップアップ。
            m_MatItemObjs[i].SetActive(true);
            // Slot x is 120 * (i - count / 2): with 3 items the slots sit at -180, -60 and 60. The
            // recipe must list at most MAX_MATERIAL_ITEM items, one slot each.
            m_MatItemObjs[i].transform.localPosition = new Vector3(120.0f * (i - m_UnionInfo.item.Count / 2.0f), 0.0f, 0.0f);

            // アイテム イメージ。
            string path = ItemModel.GetImagePath(m_UnionInfo.item[i].id);

            int index = i;  // Copy for closured in block.
            ResourceManager.I.LoadAsyncRequest(path, this, (AssetModel asset) =>
            {
                // A failed load only hides the slot; the item still counts in SetupComposeEnable.
                if (asset == null)
                {
                    // Deactivate object when fault load.
                    m_MatItemObjs[index].SetActive(false);
                    return;
                }

                // Setup texture.
                m_MatItemTextures[index].mainTexture = (UnityEngine.Texture)asset.asset;
            }, true, false, true);
        }
    }

    /// <summary>
    /// 素材建物情報の取得情報。
    /// </summary>
    private void SetupMaterialBuildings()
    {
        //　建物リストを作成。
        for (int i = 0; i < MAX_MATERIAL_BUILDING; ++i)
        {
            m_MatBuildObjs[i].SetActive(false);
        }

        // 素材候補用の変数をクリア。
        m_MaterialCandidateList.Clear();

        // 素材建物を表示する数を計算。
        int removeNum = 0;
        // removeNum is the total of required building units, including entries skipped below, and
        // it centres the row. The formula 117.6 * (index - total / 2) + 58.8 puts 2 units at -58.8
        // and 58.8, and 3 units at -117.6, 0 and 117.6.
        for (int i = 0; i < m_UnionInfo.build.Count; i++)
        {
            removeNum += m_UnionInfo.build[i].num;
        }

        // 素材建物を表示。
        int index = 0;
        for (int i = 0; i < m_UnionInfo.build.Count; ++i)
        {
            BuildingModel.Param data = GlobalDataManager.I.townMaster.cityBuildingMasterArr.Find(o => o.bId == m_UnionInfo.build[i].id);
            if (data == null)
            {
                // Entries without master data or top-level info get no slot and no candidate, so
                // they never count against compose enabling.
                continue;
            }

            BuildingModel.BuildingInfo info = data.GetLastBuildingInfo();
            if (info == null)
            {
                continue;
            }

            // Adds one slot and one candidate per required unit, in slot order: {id 4, num 2}
            // fills two slots and adds 4 twice. The total must not exceed MAX_MATERIAL_BUILDING.
            for (int j = 0; j < m_UnionInfo.build[i].num; ++j)
            {
                m_MatBuildObjs[index].SetActive(true);
                m_MatBuildObjs[index].transform.localPosition = new Vector3(
                    117.6f * (index - removeNum / 2.0f) + 58.8f,
                    0.0f,
                    0.0f);

                // RequestResource
                string path = info.GetImagePath();

                int index_ = index;  // Copy for closured in block.
                ResourceManager.I.LoadAsyncRequest(path, this, (AssetModel asset) =>
                {
                    if (asset == null)
                    {
                        // Deactivate object when fault load.
                        m_MatBuildObjs[index_].SetActive(false);
                        return;
                    }

                    // Setup texture.
                    m_MatBuildTextures[index_].mainTexture = (UnityEngine.Texture)asset.asset;

                    // Setup color.
                    UISprite sprite = m_MatBuildTextures[index_].gameObject.transform.parent.GetComponent<UISprite>();
                    if (sprite != null)
                    {
                        // Copies the tint set by SetupComposeEnable onto the loaded image. A
                        // callback that runs before SetupComposeEnable copies the tint left from
                        // the previous opening.
                        m_MatBuildTextures[index_].color = sprite.color;
                    }
                }, true, false, true);

                // Shows the top level, the only level accepted as material.
                m_MatBuildLevelLabel[index].text = Singleton<MessageManager>.I.GetMessage(Common_msg.CMN_LV) + info.bLevel.ToString();
                m_MaterialCandidateList.Add(m_UnionInfo.build[i].id);

                index++;
            }
        }
    }

    // UIを閉じる。
    private void Close(Building building)
    {
        // Hidden before the callback runs. m_CallbackDelegater is invoked without a check, so Open
        // must be given a non-null onComplete.
        gameObject.SetActive(false);

        // コールバック関数を実行。
        m_CallbackDelegater(building);
    }

    /// <summary>
    /// 戻るボタンが押されたとき。
    /// </summary>
    private void OnButtonCancel()
    {
        // Null tells the callback nothing was composed.
        Close(null);
    }

    /// <summary>
    /// 決定ボタンが押されたとき。
    /// </summary>
    private void OnButtonOK()
    {
        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.BUILDING_COMPOSE_CONFIRM),
            (sel) =>
            {
                // Only Yes closes with the target; No leaves the dialog open.
                if (sel == Dialog.Result.Yes)
                    Close(m_Target);
            });

    }

    /// <summary>
    ///	Called when warning button pushed.
    /// </summary>
    private void OnButtonWarning()
    {
        // Open information dialog.
        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.BUILDING_COMPOSE_NO_ITEMS));
    }

    /// <summary>
    ///	Setup each material item labels.
    /// </summary>
    /// <param name="index">Material item index.</param>
    /// <param name="itemInfo">Item info.</param>
    /// <param name="isValid">Whether the possessed items are enough.</param>
    private void SetupMaterialItemLabels(int index, ItemModel.Param itemInfo, bool isValid)
    {
        // Set nums.
        m_MatItemNumLabels[index].text = "x" + m_UnionInfo.item[index].num.ToString();

        // Setup menu title.
        m_ItemPossessionLabels[index].text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_POCESSION);

        // Setup possession amount number.
        m_ItemPossessionValueLabels[index].text = (itemInfo != null ? itemInfo.num : 0).ToString();

        TweenColor tweenColorLabel = m_ItemPossessionLabels[index].gameObject.GetComponent<TweenColor>();
        TweenColor tweenColorValueLabel = m_ItemPossessionValueLabels[index].gameObject.GetComponent<TweenColor>();

        // 74/255, 55/255, 0 is about 0.29, 0.22, 0, the same brown used for an affordable gold
        // cost.
        var color = new Color(74f / 255, 55f / 255, 0f / 255, 1f);
        if (isValid == true)
        {
            if (tweenColorValueLabel != null)
            {
                // Enough items: the flashing tweens are removed and the fixed brown and white icon
                // are restored.
                Destroy(tweenColorValueLabel);
            }
            m_ItemPossessionValueLabels[index].color = color;

            if (tweenColorLabel != null)
            {
                Destroy(tweenColorLabel);
            }
            m_ItemPossessionLabels[index].color = color;

            m_MatItemTextures[index].color = Color.white;
        }
        else
        {
            if (tweenColorLabel == null)
            {
                tweenColorLabel = m_ItemPossessionLabels[index].gameObject.AddComponent<TweenColor>();
            }
            // Not enough items: the labels ping-pong between brown and red, one second per leg,
            // and the icon is greyed.
            tweenColorLabel.from = color;
            tweenColorLabel.to = Color.red;
            tweenColorLabel.style = UITweener.Style.PingPong;
            tweenColorLabel.duration = 1f;

            if (tweenColorValueLabel == null)
            {
                tweenColorValueLabel = m_ItemPossessionValueLabels[index].gameObject.AddComponent<TweenColor>();
            }
            tweenColorValueLabel.from = color;
            tweenColorValueLabel.to = Color.red;
            tweenColorValueLabel.style = UITweener.Style.PingPong;
            tweenColorValueLabel.duration = 1f;

            m_MatItemTextures[index].color = Color.gray;
        }
    }
}
