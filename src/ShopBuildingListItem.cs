/*
 * Shows one building entry in the shop list and reports clicks on it back to the list. One Setup
 * takes a building id and shows built count against limit and the required level, disabling the
 * build button when the limit is reached or the player's level is too low. The other takes a built
 * building and shows stock count and level, with the button always enabled. Update loads the icon
 * through ResourceManager while the entry's position is inside its panel band and unloads it once
 * the entry is far outside; two flags keep requests from repeating. The NEW badge follows read
 * state outside Storage and a saved owned count in Storage.
 */
using UnityEngine;

public class ShopBuildingListItem : MonoBehaviour
{
    // 建物ID
    private int buildingId;
    // 建物レベル
    private int buildingLevel;
    // 保有個数.
    private int buildingKeepNum;

    // 無効中のオブジェクト
    [SerializeField]
    private GameObject disableSprite;
    // ボタン
    [SerializeField]
    private UIButton buildButton;
    // NEW表示のオブジェクト
    [SerializeField]
    private GameObject newObject;
    // アイコン画像
    [SerializeField]
    private UITexture imageTexture;
    // タイトルラベル
    [SerializeField]
    private UILabel itemTitle;
    // 説明文ラベル
    [SerializeField]
    private UILabel itemDetail;
    // 建設数ラベル
    [SerializeField]
    private UILabel buildLabel;
    // 建設数表示
    [SerializeField]
    private UILabel buildNum;
    // レベル条件
    [SerializeField]
    private GameObject levelInfoObject;
    [SerializeField]
    private UILabel levelLabel;
    [SerializeField]
    private UILabel lavelValueLabel;
    [SerializeField]
    private UISprite spriteBG;

    // ボタン通知関数
    private System.Action<GameObject> onNotifyClick;

    /// <summary>
    /// Set only by the id-based Setup; OnButtonWarning uses it to tell a count-limit failure from a
    /// level failure.
    /// </summary>
    private bool isValidLevel;
    private BuildingModel.BuildingInfo buildingInfo = null;
    /// <summary>
    /// アイコンが表示済みか.
    /// True:アイコン表示済み
    /// </summary>
    private bool isDispTexture = false;
    /// <summary>
    /// アイコンをロード中か.
    /// True:アイコンをロード中
    /// </summary>
    private bool isDispTextureRequest = false;
    /// <summary>
    /// チュートリアルフラグ.
    /// True:チュートリアル中
    /// </summary>
    private bool isTutorial = false;

    //テクスチャを流用しているので、設置数が0のときも表示する必要があって下記に変更
    private float dispPosMax = 225;
    /// <summary>
    /// The defaults 225 and -675 are replaced by the list with its panel's clip top and bottom.
    /// </summary>
    public float DispPosMax
    {
        get
        {
            return this.dispPosMax;
        }
        set
        {
            this.dispPosMax = value;
        }
    }

    //テクスチャを流用しているので、設置数が0のときも表示する必要があって下記に変更
    private float dispPosMin = -675;
    public float DispPosMin
    {
        get
        {
            return this.dispPosMin;
        }
        set
        {
            this.dispPosMin = value;
        }
    }

    /// <summary> 
    /// 建物IDを取得する
    /// </summary>
    public int BuildingId
    {
        get{ return this.buildingId; }
    }

    /// <summary> 
    /// 建物レベルを取得する
    /// </summary>
    public int BuildingLevel
    {
        get{ return this.buildingLevel; }
    }

    /// <summary> 
    /// 建物詳細を取得する
    /// </summary>
    public TownModel.BuiltBuildingInfo BuiltBuilding
    {
        get; private set;
    }

    /// <summary> 
    /// どの建物メニューか
    /// </summary>
    public ShopMenu.Category Category
    {
        get; private set;
    }

    /// <summary> 
    ///　何の建物か（この値に基づいて色を変えてる)
    /// </summary>
    public Refer.BuildingCategory BuildingCategory
    {
        get; private set;
    }

    /// <summary>
    /// セットアップ
    /// </summary>
    /// <param name="id"></param>
    /// <param name="category"></param>
    /// <param name="onNotify"></param>
    public void Setup(int id, ShopMenu.Category category, System.Action<GameObject> onNotify)
    {
        // Used for shop categories: it reads the level-1 master info for the icon, then sets
        // labels and decides whether building is allowed.
        buildingId = id;
        Category = category;
        onNotifyClick = onNotify;

        // マスター
        BuildingModel.Param param = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find(o => o.bId == buildingId);
        buildingInfo = param.cityBuildlingLevelMasterArr.Find(o => o.bLevel == 1);

        // 城授信条件
        TownMasterModel.Buildable buildable = Singleton<TownManager>.I.GetActiveBuildableInfo(id);
        // buildable supplies the count limit bNum, while nextLevelBuildable supplies the level
        // shown as the requirement and compared with the player's level.
        TownMasterModel.Buildable nextLevelBuildable = Singleton<TownManager>.I.GetLowerBuildableInfo(id);

        // カテゴリー
        BuildingCategory = (Refer.BuildingCategory)param.category;

        // 所持数
        int buildCount = Singleton<TownManager>.I.GetBuildingCount(buildingId);

        // ユーザデータ
        // まずは表示を消す。
        newObject.SetActive(false);
        // Outside Storage this shows NEW when the building's save name exists and is not yet
        // marked read.
        UpdateNew();

        // 建設数
        itemTitle.text = param.name;
        itemDetail.text = param.description;
        buildLabel.gameObject.SetActive(true);
        buildNum.gameObject.SetActive(true);
        buildLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_BUILD_COUNT);
        // Shown as built/limit, for example "2/3".
        buildNum.text   = buildCount + "/" + buildable.bNum;
        
        // The icon stays hidden and empty until Update calls loadTexture for an entry inside the
        // visible band.
        imageTexture.gameObject.SetActive(false);
        imageTexture.mainTexture = null;

        // 建設条件を満たしているか.
        bool isValid = true;

        // 条件
        if(buildable.bNum <= buildCount)
        {
            // Reaching or passing the limit turns the count red and blocks building.
            buildNum.color = Color.red;
            isValid = false;
        }

        levelInfoObject.SetActive(true);
        levelLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_NEED_LEVEL);
        lavelValueLabel.text = nextLevelBuildable.level.ToString();

        // When the level is too low, the shown limit drops to bNum - 1, or "---" if that is 0 or
        // less. Example: bNum 3 with 1 built shows "1/2", while bNum 1 shows "---".
        if (nextLevelBuildable.level > Singleton<GlobalDataManager>.I.m_Player.status.level) {
            isValid = false;
            isValidLevel = false;
            levelLabel.color = Color.red;
            lavelValueLabel.color = Color.red;

            // 建設数や条件を変更する
            int rest = buildable.bNum - 1;
            if (rest <= 0)
            {
                buildNum.text   = "---";
            }
            else
            {
                buildNum.text   = buildCount + "/" + rest;
            }
        }
        else
        {
            isValidLevel = true;
            levelLabel.color = Color.white;
            lavelValueLabel.color = Color.white;
        }

        // An invalid entry shows the disable sprite and turns off both the button's collider and
        // the button component, so it cannot be clicked.
        if(isValid)
        {
            disableSprite.gameObject.SetActive(false);
            this.buildButton.collider.enabled = true;
            this.buildButton.enabled = true;
        }
        else
        {
            disableSprite.gameObject.SetActive(true);
            this.buildButton.collider.enabled = false;
            this.buildButton.enabled = false;
        }
    }

    /// <summary>
    /// Used for stored buildings: it sets BuiltBuilding, which the list's merge lookup requires,
    /// and reads master info for the given level.
    /// </summary>
    public void Setup(TownModel.BuiltBuildingInfo built, ShopMenu.Category category, System.Action<GameObject> onNotify)
    {
        buildingId = built.bId;
        buildingLevel = built.bLevel;
        BuiltBuilding = built;
        Category = category;
        onNotifyClick = onNotify;

        if (Category == ShopMenu.Category.Storage) {
            // Storage starts at 1 because the list then adds num - 1 per keep entry.
            buildingKeepNum = 1;
        } else {
            buildingKeepNum = 0;
        }

        // マスター
        BuildingModel.Param param = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find(o => o.bId == built.bId);
        buildingInfo = param.cityBuildlingLevelMasterArr.Find(o => o.bLevel == built.bLevel);

        // カテゴリー
        BuildingCategory = (Refer.BuildingCategory)param.category;

        // ユーザデータ
        // まずは表示を消す。
        newObject.SetActive(false);
        UpdateNew();

        // 建設数
        itemTitle.text = param.name;
        itemDetail.text = param.description;
        imageTexture.gameObject.SetActive(false);
        imageTexture.mainTexture = null;

        buildLabel.gameObject.SetActive(true);
        buildNum.gameObject.SetActive(true);
        buildLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_BUILD_STOCK);
        buildNum.text   = buildingKeepNum.ToString();

        // Decoration entries show no level row; all others show the built level in white.
        if (BuildingCategory == Refer.BuildingCategory.Decoration) {
            levelInfoObject.SetActive(false);
        }
        else {
            levelInfoObject.SetActive(true);
            levelLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV);
            lavelValueLabel.text = built.bLevel.ToString();
            lavelValueLabel.color = Color.white;
        }

        disableSprite.gameObject.SetActive(false);
        this.buildButton.collider.enabled = true;
        this.buildButton.enabled          = true;
    }

    /// <summary>
    // 画像ロード.
    /// </summary>
    private void loadTexture() {
        // Skips the request while one is in flight or the icon is already shown.
        if (isDispTextureRequest || isDispTexture) {
            return;
        }

        isDispTextureRequest = true;

        if (buildingInfo != null) {
            Singleton<ResourceManager>.I.Unload(buildingInfo.GetImagePath(0),this);
            StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(buildingInfo.GetImagePath(0),this,(AssetModel asset)=>
            {
                // The request flag is cleared on every callback. On a null asset isDispTexture
                // stays false, so Update requests again on a later frame while the entry is in
                // range.
                isDispTextureRequest = false;

                if (asset == null) {
                    return;
                }

                Texture2D icon = asset.asset as Texture2D;

                if (this.imageTexture != null) {
                    isDispTexture = true;
                    this.imageTexture.mainTexture = icon;
                    this.imageTexture.gameObject.SetActive(true);
                }
            },true,false,true));
        }
    }

    /// <summary>
    // 画像解放.
    /// </summary>
    private void unloadTexture() {
        if (this.imageTexture != null) {
            this.imageTexture.gameObject.SetActive(false);
            this.imageTexture.mainTexture = null;
        }
        
        // Unload is called only when a load finished; the label is cleared and hidden in any case.
        if (isDispTexture && buildingInfo != null) {
            Singleton<ResourceManager>.I.Unload(buildingInfo.GetImagePath(0),this);
        }
        
        isDispTexture = false;
    }

    /// <summary>
    // 建物設置数を加算.
    /// </summary>
    /// <param name="keepNumAdd"></param>
    public void AddKeepNum(int keepNumAdd) { 
        // Adds to the current stock and redraws the count label with the new total.
        buildingKeepNum += keepNumAdd;

        this.buildNum.text = buildingKeepNum.ToString();
    }

    // NEW表示を更新.
    public void UpdateNew() {
        // In Storage, NEW shows when the current built count exceeds the saved owned count, which
        // is then saved, so each increase shows it once. Example: saved 2, now 3, saves 3 and
        // shows NEW. A negative saved count counts as 0. This branch never hides the badge; Setup
        // hides it first.
        if (Category != ShopMenu.Category.Storage) {
            string name = UI_BuildingConfirm.GetBuildingItemSaveName(this.buildingId);
            if (string.IsNullOrEmpty(name)) {
                newObject.SetActive(false);
            } else if (!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTownBuilding(name)) {
                newObject.SetActive(true);
            } else {
                newObject.SetActive(false);
            }
        } else { 
            
            int buildCount = Singleton<TownManager>.I.GetBuildingCount(buildingId);
            int haveCount = Singleton<GlobalDataManager>.I.m_CommonSaveData.GetTownBuildingHaveNum(buildingId);


            if (haveCount < 0) {
                haveCount = 0;
            }

            if (buildCount > haveCount) {
                Singleton<GlobalDataManager>.I.m_CommonSaveData.SetTownBuildingHaveNum(buildingId,buildCount);

                newObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// パネル内の位置に応じて画像の読み込みと開放を行う.
    /// </summary>
    private void Update()
    {
        // With h = spriteBG.height, loading happens strictly between min and max + h, and
        // unloading beyond max + 3h or below min - 2h, so a band between keeps the icon from
        // flickering. Example: h 150, max 225, min -675 load between 375 and -675 and unload above
        // 675 or below -975.
        float dispPosAdjust2 = this.spriteBG.height * 2; // テクスチャ2個分(画面に1つと画面から外れるまで1個)
        float dispPosMax     = this.dispPosMax + this.spriteBG.height * 1; // 最初から表示しないように修正 モデルの高さ分余裕をもって表示する
        float dispPosMin     = this.dispPosMin - this.spriteBG.height * 0;
        
        // The position is the parent panel's local y plus the entry's own local y, so moving the
        // panel shifts every entry's tested position.
        float posy = base.transform.parent.localPosition.y + base.transform.localPosition.y;

        if (this.isDispTexture) {
            if ((posy > dispPosMax + dispPosAdjust2) ||
                (posy < dispPosMin - dispPosAdjust2)) {
                this.unloadTexture();
            }
        }
        else { 
            if ((posy < dispPosMax) &&
                (posy > dispPosMin)) {
                this.loadTexture();

            }
        }
    }

    /// <summary>
    // 有効かどうオプション.
    /// </summary>
    public bool isEnabled {
        get {
            // Wraps MonoBehaviour.enabled; a disabled entry skips Update, so its icon is neither
            // loaded nor unloaded.
            return base.enabled;
        }
        set {
            base.enabled = value;
        }
    }

    // =========================================================================
    /** @name ボタン操作.
    *  ボタン通知関数.
    */
    // =========================================================================
    /// <summary>
    // 建設ボタンが押された.
    /// </summary>
    private void OnButtonBuild()
    {
        if(this.onNotifyClick != null)
        {
            // Passes this entry's own GameObject, from which the receiver can read BuildingId,
            // Category and BuiltBuilding.
            this.onNotifyClick(this.gameObject);
        }
    }

    /// <summary>
    // 警告ボタンが押された.
    /// </summary>
    private void OnButtonWarning() {
        
        // The tutorial message takes priority; otherwise a true isValidLevel means the failure was
        // the count limit, and false means the level.
        if (isTutorial) {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.MENU_WARN_LOCKED), null,false);
        } else if (isValidLevel) {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_WARNING_BUILD_NUM_NOT_KEEP), null,false);
        }
        else {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_WARNING_BUILD_LEVEL), null,false);
        }
    }

    public void SetTutorialEnable(bool bEnable)
    {
        isTutorial = bEnable;
        // With tutorial on, id 18 gets a pointer finger on its build button while every other
        // entry is greyed out and made unclickable. Turning it off only removes the finger; greyed
        // entries change only when Setup runs again.
        if (bEnable) {
            if (buildingId == 18) {
                Singleton<OutGameManager>.I.Menu.UIFingerCreateFinger(this.buildButton.gameObject,true);
            }
            else { 
                newObject.SetActive(false);
                disableSprite.gameObject.SetActive(true);
                buildButton.collider.enabled = false;
                buildButton.enabled          = false;
            }
        } else {
            Singleton<OutGameManager>.I.Menu.UIFingerDestroyFinger();
        }
    }
}
