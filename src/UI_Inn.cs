/*
 * Runs the inn screen and its weapon shop. Opening waits until both background flags are set, then
 * rebuilds the menu, unit, weapon and accessory list prefabs under fixed anchor objects. It then
 * points the camera and light at the inn, loads the hand-unit characters, and picks a starting
 * state from one-shot environment flags. Button clicks from the menu prefabs come into OnButton,
 * which maps button object names to changes on the shared StateContext and then passes the click
 * on to the current state. Close undoes Open, so every open builds its UI fresh.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;


public partial class UI_Inn : UIController
{
    #region Member Variables

    const string WEAPON_NORMAL_COLOR = "[78523A]";
    const string WEAPON_RARE_COLOR = "[ff0000]";

    /// <summary>
    /// Holds the current screen state. Awake points its owner back at this controller, OpenProc
    /// clears it before choosing a start state, and button, press, release and drag-out events are
    /// all routed to whatever state it holds.
    /// </summary>
    private StateContext m_StateContext = new StateContext();
    public UnitModel.Param m_TradeUnit = null;

    /// <summary>
    /// Root of the inn side. OpenProc shows it and Close hides it, and InitWeaponUI switches it on
    /// only while it rebuilds the weapon lists.
    /// </summary>
    [SerializeField]
    private GameObject m_PlaceInn = null;

    /// <summary>
    /// Parent for the instantiated inn top menu.
    /// </summary>
    [SerializeField]
    private GameObject m_PlaceInnTop = null;
    [SerializeField]
    private GameObject m_PlaceInnTopUserInfo = null;

    /// <summary>
    /// Parent for the unit edit list.
    /// </summary>
    [SerializeField]
    private GameObject m_PlaceInnCardEdit = null;
    /// <summary>
    /// Shared parent for the weapon equip list and the accessory equip list.
    /// </summary>
    [SerializeField]
    private GameObject m_PlaceInnWeaponEdit = null;

    /// <summary>
    /// Like m_PlaceInn, this is switched on only while InitWeaponUI runs and ends inactive.
    /// </summary>
    [SerializeField]
    private GameObject m_PlaceWeapon = null;

    [SerializeField]
    private GameObject m_PlaceWeaponTop = null;

    /// <summary>
    /// The enhance and evolution lists are both parented here.
    /// </summary>
    [SerializeField]
    private GameObject m_PlaceWeaponCreate = null;
    /// <summary>
    /// The weapon sell list and the accessory edit list are both parented here.
    /// </summary>
    [SerializeField]
    private GameObject m_PlaceWeaponSell = null;

    [SerializeField]
    private GameObject m_OverAll = null;

    /// <summary>
    /// Parent for the weapon trade list.
    /// </summary>
    [SerializeField]
    private GameObject m_PlaceWeaponTrade = null;

    /// <summary>
    /// The card-trade prize list and material list are both parented here.
    /// </summary>
    [SerializeField]
    private GameObject m_PlaceCardTrade = null;
    [SerializeField]
    private GameObject m_PlaceCardTradeExec = null;


    public State initialState = State.InnEnter;

    /// <summary>
    /// OpenProc moves each entry's m_CharacterParent to the top-screen position, and Close destroys
    /// each entry's m_Character if one exists.
    /// </summary>
    [SerializeField]
    private List<CharacterInfo> m_InnCharacterInfos = new List<CharacterInfo>();
    /// <summary>
    /// Must be assigned before OpenProc runs, because OpenProc and Close reach its gameObject
    /// without a null check.
    /// </summary>
    private GameObject m_InnBG = null;
    /// <summary>
    /// OpenProc makes this the CameraManager's 3D root.
    /// </summary>
    private UnityEngine.Camera m_InnBGCamera = null;

    /// <summary>
    /// InitWeaponUI sets its alpha to zero on every rebuild.
    /// </summary>
    [SerializeField]
    public UISprite m_InnSpriteBG;

    public float m_InnSpriteBGAlpha = 0.5f;
    /// <summary>
    /// The weapon and accessory equip lists copy this reference when they are created, so they get
    /// whatever value it holds when InitUIPrefab runs.
    /// </summary>
    private UnityEngine.Camera m_InnPlayerCamera = null;
    private Animation m_InnBGAnimation = null;
    /// <summary>
    /// The key that m_InnCurrentUnit matches against each hand unit's ueId.
    /// </summary>
    private string m_InnCurrentUnitUeId = null;

    [SerializeField]
    private GameObject m_InnUnitBarParent = null;

    [SerializeField]
    private List<UIButton> m_InnButtonChangeDecks = null;

    private UI_UnitBar m_InnUnitBar = null;
    private UI_UnitEditList m_InnUnitEditList = null;
    /// <summary>
    /// This list and the material list below share the m_PlaceCardTrade parent; CreateUnitUI
    /// creates both hidden.
    /// </summary>
    private UI_CardTradePrizeList m_CardTradePrizeList = null;
    private UI_CardTradeMaterialList m_CardTradeMaterialList = null;
    private UI_WeaponEditList m_InnWeaponEditList = null;

    /// <summary>
    /// Close destroys it and sets it back to null.
    /// </summary>
    private UI_UnitEnhanceTree m_UnitEnhanceTree = null;

    /// <summary>
    /// Shown in OpenProc and hidden in Close with no null check, so it must be assigned before
    /// opening.
    /// </summary>
    private UI_WeaponShop m_WeaponShop = null;

    private UI_WeaponEditList m_WeaponEnhanceList = null;

    /// <summary>
    /// Cache for weapon enhancing, keyed by string. CreateWeaponUI creates it the first time and
    /// clears it on each later rebuild, so entries never survive a reopen.
    /// </summary>
    private Dictionary<string, DeckGetCompoWeaponDataListModel.Param> m_CacheLeveledUpData = null;

    private UI_WeaponEditList m_WeaponEvolutionList = null;
    private UI_WeaponEditList m_WeaponSellList = null;
    private UI_WeaponEditList m_WeaponTradeList = null;
    private Action m_WeaponCreateExecAction = null;

    // アクセサリー編
    private UI_AccessoryEditList m_AccessoryEditList = null;
    private UI_AccessoryEquipList m_AccessoryEquipList = null;

    [SerializeField]
    private UILabel m_InnLabelLeaderSkillName = null;
    [SerializeField]
    private UILabel m_InnLabelLeaderSkillDescription = null;

    /// <summary>
    /// Created by CreateMenuUI with its button callback wired to OnButton. OpenProc calls Setup on
    /// it only when it exists.
    /// </summary>
    public UI_InnTopMenu MenuInnTop;
    public UI_InnWeaponTop MenuWeaponTop;


    /// <summary>
    /// Both this flag and m_bShopLoaded must be true before OpenProc goes past its wait loop.
    /// </summary>
    private bool m_bRoomLoaded = false;
    private bool m_bShopLoaded = false;

    public float m_TestCharacterWalkSpeed = 20.0f;


    public bool DidCalledChangeScene;

    private Renderer[] m_InnBGRenderers = null;

    // 最終的な表示確認用コルーチン
    private Coroutine m_CoroutineOpen = null;
    private List<string> m_LastHandUnitUeIds = new List<string>();
    private UI_SimpleTalk m_SimpleTalk = null;
    #endregion

    #region Properties
    public GameObject InnBG
    {
        get { return m_InnBG; }
    }

    public UnityEngine.Camera InnPlayerCamera
    {
        get { return m_InnPlayerCamera; }
    }

    /// <summary>
    /// Searches the current deck's hand units on every read, so it follows deck changes instead of
    /// holding a stale reference. It yields null when no hand unit's ueId matches
    /// m_InnCurrentUnitUeId.
    /// </summary>
    private UnitModel.Param m_InnCurrentUnit
    {
        get
        {
            var handUnits = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits;
            var matchUnit =
                handUnits
                .Where(u => u.ueId == m_InnCurrentUnitUeId);
            return matchUnit.FirstOrDefault();
        }
    }


    /// <summary>
    /// The non-short-circuit &amp; gives the same result as &amp;&amp; for two bools. It is true
    /// only when both loads are done.
    /// </summary>
    private bool m_BGLoaded
    {
        get { return m_bRoomLoaded & m_bShopLoaded; }
    }

    #endregion

    #region UnityMethods
    /// <summary>
    /// Sets the owner before any state change can happen, since states reach the controller through
    /// the context.
    /// </summary>
    void Awake()
    {
        m_StateContext.owner = this;
    }

    /// <summary>
    /// Frees the background material first. Resource unloading is skipped when the ResourceManager
    /// singleton reports itself invalid, so teardown does not depend on that manager still
    /// existing.
    /// </summary>
    void OnDestroy()
    {
        this.CleanUpBGMaterial();
        if (Singleton<ResourceManager>.IsValid())
        {
            Singleton<ResourceManager>.I.Unload(this);
        }
    }
    #endregion

    #region PublicMethods
    /// <summary>
    /// The order is menu, unit, weapon, accessory. Each step destroys its old objects before
    /// creating new ones, so calling this again replaces the UI rather than stacking copies.
    /// </summary>
    public void InitUIPrefab()
    {
        this.InitMenuUI();
        this.InitUnitUI();
        this.InitWeaponUI();
        this.InitAccessoryUI();
    }

    /// <summary>
    /// The mirror of InitUIPrefab; each step null-checks, so calling it when nothing was built does
    /// nothing.
    /// </summary>
    public void DestroyUIPrefab()
    {
        this.DestroyMenuUI();
        this.DestroyUnitUI();
        this.DestroyWeaponUI();
        this.DestroyAccessoryUI();
    }
    #endregion

    #region PrivateMethods
    /// <summary>
    /// Destroying first means a second open replaces both menus instead of adding duplicates.
    /// </summary>
    public void InitMenuUI()
    {
        this.DestroyMenuUI();
        this.CreateMenuUI();
    }
    /// <summary>
    /// Loads the two menu prefabs and places each under its anchor. Each menu's button callback is
    /// wired to OnButton, which is the only route by which menu clicks reach the state machine.
    /// </summary>
    private void CreateMenuUI()
    {
        // ENCYTPIONDISABLE
        GameObject objInnTop = Instantiate(Resources.Load("UI/Prefabs/UI_InnTopMenu")) as GameObject;
        if (objInnTop != null)
        {
            // Setting transform.parent keeps the world transform, which changes the local scale
            // and position. The next two lines reset them so the prefab sits at the anchor's
            // origin at unit scale.
            objInnTop.transform.parent = this.m_PlaceInnTop.transform;
            objInnTop.transform.localScale = Vector3.one;
            objInnTop.transform.localPosition = Vector3.zero;
            this.MenuInnTop = objInnTop.GetComponent<UI_InnTopMenu>();
            // The lambda forwards every top-menu click into OnButton, where the object name
            // decides the action.
            this.MenuInnTop.m_OnButton = (obj) => { this.OnButton(obj); };
            // -ENCYTPIONDISABLE
        }

        // ENCYTPIONDISABLE
        GameObject objInnWeaponTop = Instantiate(Resources.Load("UI/Prefabs/UI_InnWeaponTopMenu")) as GameObject;
        // -ENCYTPIONDISABLE
        if (objInnWeaponTop != null)
        {
            // The same reparent-then-reset pattern as the inn top menu, under the weapon top
            // anchor.
            objInnWeaponTop.transform.parent = this.m_PlaceWeaponTop.transform;
            objInnWeaponTop.transform.localScale = Vector3.one;
            objInnWeaponTop.transform.localPosition = Vector3.zero;
            this.MenuWeaponTop = objInnWeaponTop.GetComponent<UI_InnWeaponTop>();
            this.MenuWeaponTop.m_OnButton = (obj) => { this.OnButton(obj); };
        }
    }
    /// <summary>
    /// Object.Destroy takes effect later in the frame. The fields are set to null right away, so
    /// later null checks treat the menus as gone at once.
    /// </summary>
    private void DestroyMenuUI()
    {
        if (this.MenuInnTop != null)
        {
            UnityEngine.Object.Destroy(this.MenuInnTop.gameObject);
            this.MenuInnTop = null;
        }
        if (this.MenuWeaponTop != null)
        {
            UnityEngine.Object.Destroy(this.MenuWeaponTop.gameObject);
            this.MenuWeaponTop = null;
        }
    }


    public void InitUnitUI()
    {
        this.DestroyUnitUI();
        this.CreateUnitUI();
    }
    /// <summary>
    /// Creates four objects. The edit list and both card-trade lists start hidden; the unit bar is
    /// left active under its own parent.
    /// </summary>
    private void CreateUnitUI()
    {
        // ENCYTPIONDISABLE
        GameObject objInnCardEdit = Instantiate(Resources.Load("UI/Prefabs/UI_UnitEditList")) as GameObject;
        // -ENCYTPIONDISABLE
        objInnCardEdit.transform.parent = this.m_PlaceInnCardEdit.transform;
        objInnCardEdit.transform.localScale = Vector3.one;
        objInnCardEdit.transform.localPosition = Vector3.zero;
        this.m_InnUnitEditList = objInnCardEdit.GetComponent<UI_UnitEditList>();
        this.m_InnUnitEditList.gameObject.SetActive(false);

        // ENCYTPIONDISABLE
        GameObject objCardTradeBefore = Instantiate(Resources.Load("UI/Prefabs/UI_CardTradePrizeList")) as GameObject;
        // -ENCYTPIONDISABLE
        objCardTradeBefore.transform.parent = this.m_PlaceCardTrade.transform;
        objCardTradeBefore.transform.localScale = Vector3.one;
        objCardTradeBefore.transform.localPosition = Vector3.zero;
        this.m_CardTradePrizeList = objCardTradeBefore.GetComponent<UI_CardTradePrizeList>();
        this.m_CardTradePrizeList.gameObject.SetActive(false);

        // ENCYTPIONDISABLE
        GameObject objCardTradeMaterial = Instantiate(Resources.Load("UI/Prefabs/UI_CardTradeMaterialList")) as GameObject;
        // -ENCYTPIONDISABLE
        objCardTradeMaterial.transform.parent = this.m_PlaceCardTrade.transform;
        objCardTradeMaterial.transform.localScale = Vector3.one;
        objCardTradeMaterial.transform.localPosition = Vector3.zero;
        this.m_CardTradeMaterialList = objCardTradeMaterial.GetComponent<UI_CardTradeMaterialList>();
        this.m_CardTradeMaterialList.gameObject.SetActive(false);



        // ENCYTPIONDISABLE
        GameObject objInnUnitBar = Instantiate(Resources.Load("UI/Prefabs/UI_UnitBar")) as GameObject;
        // -ENCYTPIONDISABLE
        objInnUnitBar.transform.parent = this.m_InnUnitBarParent.transform;
        objInnUnitBar.transform.localScale = Vector3.one;
        objInnUnitBar.transform.localPosition = Vector3.zero;
        this.m_InnUnitBar = objInnUnitBar.GetComponent<UI_UnitBar>();
    }
    /// <summary>
    /// Each field is destroyed and set to null independently, so a partly built unit UI still tears
    /// down cleanly.
    /// </summary>
    private void DestroyUnitUI()
    {
        if (this.m_InnUnitEditList != null)
        {
            UnityEngine.Object.Destroy(this.m_InnUnitEditList.gameObject);
            this.m_InnUnitEditList = null;
        }
        if (this.m_CardTradePrizeList != null)
        {
            UnityEngine.Object.Destroy(this.m_CardTradePrizeList.gameObject);
            this.m_CardTradePrizeList = null;
        }
        if (this.m_CardTradeMaterialList != null)
        {
            UnityEngine.Object.Destroy(this.m_CardTradeMaterialList.gameObject);
            this.m_CardTradeMaterialList = null;
        }
        if (this.m_InnUnitBar != null)
        {
            UnityEngine.Object.Destroy(this.m_InnUnitBar.gameObject);
            this.m_InnUnitBar = null;
        }
    }


    /// <summary>
    /// Both place roots are switched on around the rebuild and switched off afterwards, so they end
    /// inactive whatever state they had before. OpenProc reactivates m_PlaceInn after InitUIPrefab
    /// returns.
    /// </summary>
    public void InitWeaponUI()
    {
        this.m_PlaceInn.SetActive(true);
        this.m_PlaceWeapon.SetActive(true);

        this.DestroyWeaponUI();
        this.CreateWeaponUI();

        this.m_InnSpriteBG.alpha = 0.0f;

        this.m_PlaceInn.SetActive(false);
        this.m_PlaceWeapon.SetActive(false);
    }
    /// <summary>
    /// Picks prefab paths from player flags, then builds one equip list and four shop lists. The
    /// four shop lists all come from the same strPathWeapon prefab and differ only in the mMode set
    /// on each.
    /// </summary>
    private void CreateWeaponUI()
    {
        bool isWeaponSkillEnabled = Singleton<GlobalDataManager>.I.m_Player.IsEnableWeaponSkill;

        // ENCYTPIONENABLE
        string strPathWeaponEQ = isWeaponSkillEnabled ? "UI/Prefabs/UI_WeaponEditListEq_v2" : "UI/Prefabs/UI_WeaponEditListEq";
        // With the weapon-skill flag on, both paths use the _v2 variants; with it off, they use
        // the base prefabs.
        string strPathWeapon = isWeaponSkillEnabled ? "UI/Prefabs/UI_WeaponEditList_v2" : "UI/Prefabs/UI_WeaponEditList";

        // アクセサリー有効化していたら新規UIを使う
        if (Singleton<GlobalDataManager>.I.m_Player.IsEnableAccessory)
        {
            strPathWeaponEQ = "UI/Prefabs/UI_WeaponEditListEq_v3";
            strPathWeapon = "UI/Prefabs/UI_WeaponEditList_v4";
        }

        GameObject objInnWeaponEditList = Instantiate(Resources.Load(strPathWeaponEQ)) as GameObject;
        // ENCYTPIONENABLE

        objInnWeaponEditList.transform.parent = this.m_PlaceInnWeaponEdit.transform;
        objInnWeaponEditList.transform.localScale = Vector3.one;
        objInnWeaponEditList.transform.localPosition = Vector3.zero;
        this.m_InnWeaponEditList = objInnWeaponEditList.GetComponent<UI_WeaponEditList>();
        this.m_InnWeaponEditList.mMode = UI_WeaponEditList.MODE.EQUIPMENT;
        this.m_InnWeaponEditList.gameObject.SetActive(false);
        // The camera reference is copied here, at creation time, so the list does not see later
        // changes to m_InnPlayerCamera.
        this.m_InnWeaponEditList.cameraPlayer = InnPlayerCamera;

        // 個別ウィンドウ共通初期化
        GameObject objWeaponEnhanceList = Instantiate(Resources.Load(strPathWeapon)) as GameObject;
        objWeaponEnhanceList.transform.parent = this.m_PlaceWeaponCreate.transform;
        objWeaponEnhanceList.transform.localScale = Vector3.one;
        objWeaponEnhanceList.transform.localPosition = Vector3.zero;

        this.m_WeaponEnhanceList = objWeaponEnhanceList.GetComponent<UI_WeaponEditList>();
        this.m_WeaponEnhanceList.mMode = UI_WeaponEditList.MODE.ENHANCE;
        this.m_WeaponEnhanceList.gameObject.SetActive(false);

        // 武器強化用のキャッシュ領域を確保しておく
        if (this.m_CacheLeveledUpData == null)
        {
            this.m_CacheLeveledUpData = new Dictionary<string, DeckGetCompoWeaponDataListModel.Param>();
        }
        else
        {
            this.m_CacheLeveledUpData.Clear();
        }


        // Shares m_PlaceWeaponCreate with the enhance list; only mMode tells the two apart.
        GameObject objWeaponEvolutionList = Instantiate(Resources.Load(strPathWeapon)) as GameObject;
        objWeaponEvolutionList.transform.parent = this.m_PlaceWeaponCreate.transform;
        objWeaponEvolutionList.transform.localScale = Vector3.one;
        objWeaponEvolutionList.transform.localPosition = Vector3.zero;
        this.m_WeaponEvolutionList = objWeaponEvolutionList.GetComponent<UI_WeaponEditList>();
        this.m_WeaponEvolutionList.mMode = UI_WeaponEditList.MODE.EVOL;
        this.m_WeaponEvolutionList.gameObject.SetActive(false);

        // Sell mode, under the sell anchor that the accessory edit list also uses.
        GameObject objWeaponSellList = Instantiate(Resources.Load(strPathWeapon)) as GameObject;
        objWeaponSellList.transform.parent = this.m_PlaceWeaponSell.transform;
        objWeaponSellList.transform.localScale = Vector3.one;
        objWeaponSellList.transform.localPosition = Vector3.zero;
        this.m_WeaponSellList = objWeaponSellList.GetComponent<UI_WeaponEditList>();
        this.m_WeaponSellList.mMode = UI_WeaponEditList.MODE.SELL;
        this.m_WeaponSellList.gameObject.SetActive(false);

        // Trade mode, under its own trade anchor.
        GameObject objWeaponTradeList = Instantiate(Resources.Load(strPathWeapon)) as GameObject;
        objWeaponTradeList.transform.parent = this.m_PlaceWeaponTrade.transform;
        objWeaponTradeList.transform.localScale = Vector3.one;
        objWeaponTradeList.transform.localPosition = Vector3.zero;
        this.m_WeaponTradeList = objWeaponTradeList.GetComponent<UI_WeaponEditList>();
        this.m_WeaponTradeList.mMode = UI_WeaponEditList.MODE.TRADE_PRIZE;
        this.m_WeaponTradeList.gameObject.SetActive(false);
    }
    /// <summary>
    /// Clears only the five list objects. m_CacheLeveledUpData is kept until the next
    /// CreateWeaponUI clears it.
    /// </summary>
    private void DestroyWeaponUI()
    {
        if (this.m_InnWeaponEditList != null)
        {
            UnityEngine.Object.Destroy(this.m_InnWeaponEditList.gameObject);
            this.m_InnWeaponEditList = null;
        }
        if (this.m_WeaponEnhanceList != null)
        {
            UnityEngine.Object.Destroy(this.m_WeaponEnhanceList.gameObject);
            this.m_WeaponEnhanceList = null;
        }
        if (this.m_WeaponEvolutionList != null)
        {
            UnityEngine.Object.Destroy(this.m_WeaponEvolutionList.gameObject);
            this.m_WeaponEvolutionList = null;
        }
        if (this.m_WeaponSellList != null)
        {
            UnityEngine.Object.Destroy(this.m_WeaponSellList.gameObject);
            this.m_WeaponSellList = null;
        }
        if (this.m_WeaponTradeList != null)
        {
            UnityEngine.Object.Destroy(this.m_WeaponTradeList.gameObject);
            this.m_WeaponTradeList = null;
        }
    }

    // アクセサリー編

    public void InitAccessoryUI()
    {
        // Destroying before creating keeps exactly one pair of accessory lists.
        this.DestroyAccessoryUI();
        this.CreateAccessoryUI();
    }
    /// <summary>
    /// Both accessory lists are built whatever the IsEnableAccessory flag says. The equip list
    /// shares the weapon equip anchor, the edit list shares the sell anchor, and both start hidden.
    /// </summary>
    private void CreateAccessoryUI()
    {
        // ENCYTPIONENABLE
        string strAccessoryEquip = "UI/Prefabs/UI_AccessoryEquipList";
        // ENCYTPIONENABLE
        GameObject objAccessoryEquipList = Instantiate(Resources.Load(strAccessoryEquip)) as GameObject;
        objAccessoryEquipList.transform.parent = this.m_PlaceInnWeaponEdit.transform;
        objAccessoryEquipList.transform.localScale = Vector3.one;
        objAccessoryEquipList.transform.localPosition = Vector3.zero;
        this.m_AccessoryEquipList = objAccessoryEquipList.GetComponent<UI_AccessoryEquipList>();
        this.m_AccessoryEquipList.gameObject.SetActive(false);
        // As with the weapon equip list, this takes the camera reference as it is at creation.
        this.m_AccessoryEquipList.m_CameraPlayer = InnPlayerCamera;

        // ENCYTPIONENABLE
        string strAccessoryEditList = "UI/Prefabs/UI_AccessoryEditList";
        // ENCYTPIONENABLE
        GameObject objAccessoryEditList = Instantiate(Resources.Load(strAccessoryEditList)) as GameObject;
        objAccessoryEditList.transform.parent = this.m_PlaceWeaponSell.transform;
        objAccessoryEditList.transform.localScale = Vector3.one;
        objAccessoryEditList.transform.localPosition = Vector3.zero;
        this.m_AccessoryEditList = objAccessoryEditList.GetComponent<UI_AccessoryEditList>();
        this.m_AccessoryEditList.gameObject.SetActive(false);
    }
    /// <summary>
    /// Each list is destroyed and cleared independently, so repeated calls are harmless.
    /// </summary>
    private void DestroyAccessoryUI()
    {
        if (this.m_AccessoryEquipList != null)
        {
            UnityEngine.Object.Destroy(this.m_AccessoryEquipList.gameObject);
            this.m_AccessoryEquipList = null;
        }
        if (this.m_AccessoryEditList != null)
        {
            UnityEngine.Object.Destroy(this.m_AccessoryEditList.gameObject);
            this.m_AccessoryEditList = null;
        }
    }

    /// <summary>
    /// The coroutine runs on OutGameManager rather than on this component, so it can run while this
    /// object is still inactive; OpenProc activates it only after the background has loaded. The
    /// handle is kept in m_CoroutineOpen.
    /// </summary>
    public override void Open(Action<bool> onComplete)
    {
        m_CoroutineOpen = Singleton<OutGameManager>.I.StartCoroutine(this.OpenProc(onComplete));
    }

    /// <summary>
    /// Waits for the background, rebuilds the UI and activates the roots, then sets up camera and
    /// characters. It chooses the start state only inside the character-load callback.
    /// </summary>
    IEnumerator OpenProc(Action<bool> onComplete)
    {
        // A null state makes OnButton skip its forward until a start state is chosen further down.
        m_StateContext.State = null;

        // Polls once per frame until both room and shop loads are done.
        while (m_BGLoaded == false)
        {
            yield return null;
        }

        // Close destroyed the list prefabs, so each open builds them again here.
        this.InitUIPrefab();

        this.gameObject.SetActive(true);

        m_PlaceInn.SetActive(true);
        m_InnBG.gameObject.SetActive(true);

        m_WeaponShop.gameObject.SetActive(true);

        if (MenuInnTop != null)
        {
            MenuInnTop.Setup();
        }

        // Points the 3D camera root at the inn background camera.
        Singleton<CameraManager>.I.root3D = m_InnBGCamera;

        // These outline settings are used on the next lines: once the characters have loaded,
        // CameraDist is set to outlineMaxDistance, which is 1.0 here.
        Singleton<CameraManager>.I.outlineMinDistanceSize = 0.003f;
        Singleton<CameraManager>.I.outlineMaxDistanceSize = 0.001f;
        Singleton<CameraManager>.I.outlineMinDistance = 0.0f;
        Singleton<CameraManager>.I.outlineMaxDistance = 1.0f;

        // キャラクターの表示位置を変化させる
        foreach (CharacterInfo info in m_InnCharacterInfos)
        {
            info.m_CharacterParent.transform.localPosition = CharacterInfo.PosTopCharaIn;
        }


        // キャッシュをチェックして違ったら更新している
        // ENCYTPIONDISABLE
        List<UnitModel.Param> tempHandUnits = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits;
        // Everything that follows runs only when character loading calls back. SetupLight, on the
        // line after this call, is outside the callback.
        LoadAsyncCharacter(tempHandUnits, () =>
        // -ENCYTPIONDISABLE
        {
            // Uses the outlineMaxDistance set above, so the camera distance becomes 1.0.
            Singleton<CameraManager>.I.CameraDist = Singleton<CameraManager>.I.outlineMaxDistance;

            // The top and bottom menus open only after the characters are ready.
            Singleton<OutGameManager>.I.Menu.OpenTopMenu();
            Singleton<OutGameManager>.I.Menu.OpenBottomMenu();

            // ENCYTPIONDISABLE
            Singleton<SoundManager>.I.Play(SoundManager.BGM.Menu, true);
            // -ENCYTPIONDISABLE

            // シーン側で武器屋を一階層開いている指定がある時の遷移
            // ENCYTPIONDISABLE
            if (Singleton<GlobalDataManager>.I.m_Environment.autoOpenWeaponShop == true)
            {
                // -ENCYTPIONDISABLE
                if (Singleton<GlobalDataManager>.I.m_Environment.autoOpenWeaponShopEnhance == true)
                {
                    // The checks run in priority order: enhance, then upgrade, then change, then
                    // plain entry. For example, with both upgrade and change set, the result is
                    // WeaponEvolution.
                    this.m_StateContext.ChangeState(State.WeaponEnhance);
                }
                else if (Singleton<GlobalDataManager>.I.m_Environment.autoOpenWeaponShopUpgrade == true)
                {
                    this.m_StateContext.ChangeState(State.WeaponEvolution);
                }
                else if (Singleton<GlobalDataManager>.I.m_Environment.autoOpenWeaponShopChange == true)
                {
                    this.m_StateContext.ChangeState(State.WeaponTrade);
                }
                else
                {
                    this.m_StateContext.ChangeState(State.WeaponEnter);
                }

                // All four flags are cleared after one jump, so the next open starts at the inn
                // unless they are set again.
                Singleton<GlobalDataManager>.I.m_Environment.autoOpenWeaponShop = false;
                Singleton<GlobalDataManager>.I.m_Environment.autoOpenWeaponShopEnhance = false;
                Singleton<GlobalDataManager>.I.m_Environment.autoOpenWeaponShopUpgrade = false;
                Singleton<GlobalDataManager>.I.m_Environment.autoOpenWeaponShopChange = false;
            }
            else if (Singleton<GlobalDataManager>.I.m_Environment.autoOpenInnLeaderSoul == true)
            {
                // The flag is cleared before the tree opens, so this jump happens only once.
                Singleton<GlobalDataManager>.I.m_Environment.autoOpenInnLeaderSoul = false;
                // Opens the enhance tree for the current leader. The state becomes InnEnter only
                // when the tree calls back.
                this.ShowEnhanceTree(Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit, () =>
                {
                    this.m_StateContext.ChangeState(State.InnEnter);
                });
            }
            else
            {
                // The default start when no environment flag asks for a jump.
                m_StateContext.ChangeState(State.InnEnter);
            }

            // Called right after the branch above. In the leader-soul case this happens when
            // ShowEnhanceTree returns, not from its callback.
            if (onComplete != null)
            {
                onComplete(true);
            }
        });

        SetupLight();
    }

    /// <summary>
    /// Sets one fixed light direction for the inn scene each time it opens.
    /// </summary>
    void SetupLight()
    {
        Singleton<GraphicsManager>.I.lightDirection = new Vector4(-0.4f, 0.0f, 1.0f, 0.0f);
    }

    /// <summary>
    /// Reverses Open: screens the menus in with zero duration, then sets the state to None before
    /// hiding anything. After that it destroys the enhance tree, characters and list prefabs,
    /// refreshes the panel and unloads the inn atlas material.
    /// </summary>
    public override void Close()
    {
        Singleton<OutGameManager>.I.Menu.ScreenInTopMenu(0.0f);
        Singleton<OutGameManager>.I.Menu.ScreenInBottomMenu(0.0f);

        // The state changes while the roots are still active, before they are deactivated below.
        this.m_StateContext.ChangeState(State.None);

        this.gameObject.SetActive(false);
        m_PlaceInn.SetActive(false);
        m_InnBG.gameObject.SetActive(false);

        m_WeaponShop.gameObject.SetActive(false);

        if (m_UnitEnhanceTree != null)
        {
            UnityEngine.Object.Destroy(m_UnitEnhanceTree.gameObject);
            m_UnitEnhanceTree = null;
        }

        // Only characters that exist are destroyed; entries without one are skipped.
        foreach (CharacterInfo info in m_InnCharacterInfos)
        {
            if (info.m_Character != null)
            {
                UnityEngine.Object.Destroy(info.m_Character.gameObject);
            }
        }

        // Tears down everything InitUIPrefab built, so the next OpenProc starts from nothing.
        DestroyUIPrefab();

        // Refreshes the panel after its widgets have been hidden and destroyed.
        GetComponent<UIPanel>().Refresh();

        Util.UnloadAtlasMaterial("Inn Atlas");
    }

    /// <summary>
    /// Matches the clicked object's exact name to a state change; names with no case fall through
    /// with no transition. State is read after the switch, so a transition made above takes place
    /// before the click is forwarded.
    /// </summary>
    private void OnButton(GameObject buttonObj)
    {
        string msg = null;
        switch (buttonObj.name)
        {
            // Leaves the inn for the area scene instead of changing inn state.
            case "Button Top Back":
                {
                    SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
                    break;
                }
            case "Button (btn_town_buki)":
                {
                    this.m_StateContext.ChangeState(State.WeaponEnter);
                    break;
                }
            case "Button (CardEdit) Inn":
                {
                    // ロングタップ回避
                    this.SetOverAll(true);
                    this.m_StateContext.ChangeState(State.InnCardEdit);
                    break;
                }
            case "Button (btn_back) Inn":
                {
                    // ロングタップ回避
                    this.SetOverAll(true);
                    this.m_StateContext.ChangeState(State.InnExit);
                    break;
                }
            case "Button (btn_back) WeaponEnhance":
                {
                    this.m_StateContext.ChangeState(State.WeaponTop);
                    break;
                }
            case "Button (Enhance) WeaponTop":
                {
                    this.m_StateContext.ChangeState(State.WeaponEnhance);
                    break;
                }
            case "Button (Evolution) WeaponTop":
                {
                    this.m_StateContext.ChangeState(State.WeaponEvolution);
                    break;
                }
            case "Button (Sell) WeaponTop":
                {
                    // Selling opens only when the tutorial allows it. Otherwise an OK dialog shows
                    // the locked-menu message and the state stays as it was.
                    if (Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableSellWeapon() == true)
                    {
                        this.m_StateContext.ChangeState(State.WeaponSell);
                    }
                    else
                    {
                        msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.MENU_WARN_LOCKED);
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, null);
                    }
                    break;
                }
            case "Button (btn_back) WeaponTop":
                {
                    this.m_StateContext.ChangeState(State.WeaponExit);
                    break;
                }
            case "Button (Trade) WeaponTop":
                {
                    this.m_StateContext.ChangeState(State.WeaponTrade);
                    break;
                }
            case "Button (CharaTrade) Inn":
                {
                    // ロングタップ回避
                    this.SetOverAll(true);
                    this.m_StateContext.ChangeState(State.CardTrade);
                    break;
                }
        }
        // The null check covers the stretch between OpenProc clearing the state and the start
        // state being chosen.
        if (this.m_StateContext.State != null)
        {
            this.m_StateContext.State.OnButton(buttonObj);
        }
    }

    /// <summary>
    /// Unlike OnButton, this and the two handlers below forward without checking State, so they
    /// rely on a state already having been entered.
    /// </summary>
    private void OnButtonPress(GameObject buttonObj)
    {
        this.m_StateContext.State.OnButtonPress(buttonObj);
    }

    /// <summary>
    /// Forwards the release to the current state in the same way as press.
    /// </summary>
    private void OnButtonRelease(GameObject buttonObj)
    {
        this.m_StateContext.State.OnButtonRelease(buttonObj);
    }

    /// <summary>
    /// Forwards drag-out to the current state in the same way as press and release.
    /// </summary>
    private void OnButtonDragOut(GameObject buttonObj)
    {
        this.m_StateContext.State.OnButtonDragOut(buttonObj);
    }
    #endregion
}
