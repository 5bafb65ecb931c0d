/*
 * Runs an exploration menu. It loads exploration requests and the player's expedition decks from
 * the server and builds a sorted request list and a swipeable deck carousel from them. From there
 * the player can start, shorten, retire or collect an expedition. Each successful reply replaces
 * m_UserExplores, and usually the player's stock, then ApplyLatestUserExploreData relinks deck
 * units and redraws deck items, request items, buttons and the progress count. The selected deck
 * lives in the common save data as exploreDeckNo, and most lookups go through it. Requests raise a
 * frontal collider until the reply arrives, and other failures offer a retry or move to the fatal
 * scene.
 */
using System;
using System.Text;
using sys = System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using UnityEngine;
using App.Network;

public partial class UI_ExploreMenu : MonoBehaviour
{
    /// <summary>
    /// Inspector-set references for the deck carousel. The centering component's start event drives
    /// deck selection, and each page icon is lit by its list index.
    /// </summary>
    [Serializable]
    public class ExploreDeckInfo
    {
        /// <summary>
        /// Awake subscribes OnCenterOfChild to its onStart event and OnDestroy removes it.
        /// SetDeckListPosition centers it on the saved deck's item.
        /// </summary>
        public UICenterOnChild m_UICenterOfChild;
        /// <summary>
        /// Icon at index i is lit when i equals the page number worked out in OnCenterOfChild, so
        /// the order of this list must match the deck order.
        /// </summary>
        public List<UISprite> m_SpritePageIcons;
        public GameObject m_DeckListSubPartsObj;
    }

    /// <summary>
    /// Labels and panels for the selected request. The main and sub objects are shown one at a
    /// time, chosen by isShowDescription.
    /// </summary>
    [Serializable]
    public class ExploreRequestInfo
    {
        public UILabel difficultyLabel;
        public UILabel titleLabel;
        public UILabel recommendLabel;
        public UILabel durationLabel;
        public UILabel description;
        public UILabel requester;
        public GameObject main;
        public GameObject sub;
        public bool isShowDescription;

        /// <summary>
        /// Flips the flag and shows only one panel: main while the flag is false, sub while it is
        /// true. SetCurrentExploreInfo puts it back on main for each newly selected request.
        /// </summary>
        public void ToggleRequestInfo()
        {
            isShowDescription = !isShowDescription;
            main.gameObject.SetActive(!isShowDescription);
            sub.gameObject.SetActive(isShowDescription);
        }
    }

    [SerializeField]
    GameObject m_EditBtnObj;

    [SerializeField]
    public GameObject m_PanelExploreList;

    [SerializeField]
    public GameObject m_LabelNotFound;

    [SerializeField]
    UI_ExploreDeckEditList m_UI_ExploreDeckEditList;

    [SerializeField]
    public GameObject m_DeckRootObj;

    [SerializeField]
    public GameObject m_DeckArrowR;

    [SerializeField]
    public GameObject m_DeckArrowL;

    [SerializeField]
    public UIScrollView m_DeckScroll;

    [SerializeField]
    public GameObject m_ExploreListRootObj;

    [SerializeField]
    GameObject m_DeckSelectParentObj;

    [SerializeField]
    UIButton m_ButtonChallenge;

    [SerializeField]
    UIButton m_ButtonFasten;

    [SerializeField]
    GameObject m_ChallengeSweepObj;

    [SerializeField]
    UIButton m_ButtonRetire;

    [SerializeField]
    GameObject m_ResultRootObj;

    [SerializeField]
    GameObject m_TopBtnRoot;

    [SerializeField]
    UISprite m_BlackBg;

    [SerializeField]
    ExploreSkipMenu m_SkipMenu;

    [SerializeField]
    UILabel m_LabelProgressNum;

    [SerializeField]
    UI_ExploreComment m_UI_ExploreComment;

    [SerializeField]
    UIButton m_ButtonBackToTop;

    /// <summary>
    /// Set by Open and invoked only after a successful list load. After a failed load it runs when
    /// a retried load succeeds.
    /// </summary>
    System.Action m_OnOpenComplete;
    /// <summary>
    /// The map, result and cutscene objects below are instantiated from prefabs when needed and
    /// destroyed by the code that finishes with them.
    /// </summary>
    UI_ExploreMap m_UI_ExploreMap;
    UI_ExploreResult m_ExploreResult;
    ExploreCutScene m_ExploreCutScene;
    ExploreCutSceneDeparture m_ExploreCutSceneDeparture;
    bool m_IsSliding;
    /// <summary>
    /// Request definitions from the last list load, one list item is built per entry.
    /// </summary>
    private List<ExploreModel.Param> m_ExploreModelParams = new List<ExploreModel.Param>();
    /// <summary>
    /// The player's expeditions, one per deck. Every successful request reply replaces this whole
    /// list.
    /// </summary>
    private List<UserExploreModel.Param> m_UserExplores = new List<UserExploreModel.Param>();
    /// <summary>
    /// Carousel items in the same order as m_UserExplores at build time.
    /// </summary>
    private List<UI_ExploreDeckListItem> m_UI_ExploreDeckListItems = new List<UI_ExploreDeckListItem>();
    private List<UI_ExploreListItem> m_ExploreListItems = new List<UI_ExploreListItem>();
    private List<UnitModel.Param> m_ExploreCandidates = new List<UnitModel.Param>();
    /// <summary>
    /// While false, OnCenterOfChild ignores carousel centering and the saved deck number is left
    /// alone.
    /// </summary>
    bool m_CanChangeDeck = true;
    /// <summary>
    /// List-wide description mode. It is applied to new items in SetUpExploreInfo and flipped by
    /// ToggleShowMode.
    /// </summary>
    bool m_IsShowDescription;

    public ExploreDeckInfo m_ExploreDeckInfo = new ExploreDeckInfo();
    public ExploreRequestInfo m_ExploreRequestInfo = new ExploreRequestInfo();
    public UI_Explore Owner { get; set; }

    /// <summary>
    /// Stored on the global player rather than in this component, so the chosen request outlives
    /// this object. OnSelectExplore sets it, and the labels, the start request and comment updates
    /// read it.
    /// </summary>
    private ExploreModel.Param currentExplore
    {
        set { GlobalDataManager.I.m_Player.currentExplore = value; }
        get { return GlobalDataManager.I.m_Player.currentExplore; }
    }

    /// <summary>
    /// Returns the expedition whose deck number equals the saved exploreDeckNo, or null when no
    /// loaded expedition has it.
    /// </summary>
    UserExploreModel.Param GetCurrentUserExplore()
    {
        return m_UserExplores.Find(v => v.deckNo == GlobalDataManager.I.m_CommonSaveData.exploreDeckNo);
    }

    /// <summary>
    /// Same lookup over the carousel items. Callers such as SetDeckListPosition and
    /// UpdateDeckListItem dereference the result, so the saved deck number must match a built item
    /// first.
    /// </summary>
    UI_ExploreDeckListItem GetCurrentDeckItem()
    {
        return m_UI_ExploreDeckListItems.Find(v => v.deckNo == GlobalDataManager.I.m_CommonSaveData.exploreDeckNo);
    }

    /// <summary>
    /// The deck root is activated here, and Open hides it again until a request is selected.
    /// </summary>
    void Awake()
    {
        m_ExploreDeckInfo.m_UICenterOfChild.onStart += OnCenterOfChild;
        m_DeckRootObj.SetActive(true);
    }

    /// <summary>
    /// Loading is asynchronous, so the deck root is hidden right away while the list fills in when
    /// the reply arrives.
    /// </summary>
    public void Open(System.Action onOpenComp)
    {
        m_OnOpenComplete = onOpenComp;
        LoadExploreList();
        m_DeckRootObj.SetActive(false);
    }

    void LoadExploreList()
    {
        StartCoroutine(RequestExploreList());
    }

    /// <summary>
    /// Wraps the network request so its reply callback runs inside this coroutine. Only Error.None
    /// builds the menu, and every other error goes to the retry dialog.
    /// </summary>
    private IEnumerator RequestExploreList()
    {
        yield return StartCoroutine(NetworkManager.I.RequestCoroutine<ExploreListModel>(
            ExploreListModel.URL,
            (ret) => {
                Error err = ret.Error;
                switch (err)
                {
                    case Error.None:
                    {
                        // Weighting, crystal rate and weapon-edit flag come from the same reply
                        // and are kept globally for other screens.
                        GlobalDataManager.I.weightLv = ret.result.weightLv;
                        GlobalDataManager.I.weightRarity = ret.result.weightRarity;
                        GlobalDataManager.I.crystalPerSecondsExplore = ret.result.crystalPerSeconds;
                        GlobalDataManager.I.IsExploreWeaponEditOpen = ret.result.isWeaponEditOpen;


                        // Stock cards are replaced before RefreshDecks and RefreshExploreDeck,
                        // because both link units to cards in this list.
                        GlobalDataManager.I.m_Player.stockCards = ret.result.cards;
                        GlobalDataManager.I.m_Player.RefreshDecks();

                            m_ExploreModelParams = ret.result.explores;
                            m_UserExplores = ret.result.userExplores;

                            // Order matters: units are first linked to fresh stock, then
                            // candidates are read from the player decks, then items are built and
                            // the saved deck number is fixed, and the progress count comes last.
                            RefreshExploreDeck();
                            SetExploreCandidate();
                            SetUpExploreInfo();
                            UpdateProgressNum();

                            // The caller is notified before the top menu refreshes, and only on
                            // this success path.
                            m_OnOpenComplete();
                            OutGameManager.I.Menu.RefreshTopMenu();

                            // resumeExploreList is set on the result screen's close path before
                            // the scene reloads, so the reloaded menu reopens the request list
                            // once and then clears the flag.
                            if (GlobalDataManager.I.resumeExploreList)
                            {
                                ShowExploreList();
                                GlobalDataManager.I.resumeExploreList = false;
                            }
                            break;
                        }
                    default:
                        {
                            // Yes starts a fresh load coroutine, and No leaves for the fatal
                            // scene.
                            UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, err, (ret2) => {
                                if (ret2 == Dialog.Result.Yes) LoadExploreList();
                                else SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            });
                            break;
                        }
                }
            }, string.Empty)
        );
    }

    /// <summary>
    /// For every unit of every expedition deck, this attaches the first stock card with the same
    /// ucId, the weapon with the same uwId and the accessory with the same uaId. A unit gets null
    /// when nothing matches, so it must run after the stock lists are replaced.
    /// </summary>
    private void RefreshExploreDeck()
    {
        foreach (var userEx in m_UserExplores)
        {
            foreach (var unit in userEx.deck.units)
            {
                var cards = GlobalDataManager.I.m_Player.stockCards.Where(c => c.ucId == unit.ucId);
                unit.Card = cards.FirstOrDefault();
                var weapons = GlobalDataManager.I.m_Player.stockWeapons.Where(w => w.uwId == unit.UwId);
                unit.Weapon = weapons.FirstOrDefault();
                var accessory = GlobalDataManager.I.m_Player.stockAccessories.Where(a => a.uaId == unit.uaId);
                unit.Accessory = accessory.FirstOrDefault();

                unit.TownParam = unit.TownParam;
            }
        }
    }

    /// <summary>
    /// Orders request items by descending sort point and lays them out top to bottom.
    /// </summary>
    private void SortExploreList()
    {
        { 
            // OrderByDescending is a stable sort, so items with equal sort points keep their
            // previous relative order.
            IOrderedEnumerable<UI_ExploreListItem> query = (m_ExploreListItems).
            OrderByDescending(delegate(UI_ExploreListItem elm)
            {
                return elm.GetSortPoint();
            });
            m_ExploreListItems = query.ToList();
        }

      foreach (var v in m_ExploreListItems.Select((item, index) => new { v = item, i = index }).ToList())
        {
            // Item i sits at y = 280 - 170 * i, so the first is at 280, the second at 110 and the
            // third at -60.
            v.v.gameObject.transform.localPosition = Vector3.up * 280 + Vector3.down * 170 * v.i;
        }

    }

    /// <summary>
    /// Hides the deck view and slides the top menu out while the deck editor is open. The callback
    /// brings both back.
    /// </summary>
    private void OnDeckEditBtn()
    {
        m_DeckRootObj.SetActive(false);
        OutGameManager.I.Menu.ScreenOutTopMenu(1);

        Action<UnitModel.Param, UnitModel.Param[]> onSelect =
            (based, selectUnits) =>
            {
                // A null selection or fewer than four units closes the editor without a request,
                // so the server only gets decks of at least four units.
                if (selectUnits == null || selectUnits.Length < 4)
                {
                    m_UI_ExploreDeckEditList.gameObject.SetActive(false);
                    m_DeckRootObj.SetActive(true);
                    OutGameManager.I.Menu.ScreenInTopMenu(1);
                }
                else
                {
                    // The callback ignores its result, so the views are restored both after a
                    // successful update and after the equipment error dialog.
                    RequestDeckUpdate(selectUnits, (result) =>
                    {
                        m_DeckRootObj.SetActive(true);
                        m_UI_ExploreDeckEditList.gameObject.SetActive(false);
                        OutGameManager.I.Menu.ScreenInTopMenu(1);
                    });
                }
            };
        OpenExploreDeck(onSelect);
    }

    /// <summary>
    /// Replaces any existing map with a fresh one under the result root, then opens it for the
    /// given expedition.
    /// </summary>
    void OpenMapGet(UserExploreModel.Param userExplore)
    {
        if (m_UI_ExploreMap != null)
        {
            // The old map's opening work is stopped before its object is destroyed.
            m_UI_ExploreMap.stopOpenImp();
            if (m_UI_ExploreMap != null)
            {
                GameObject.Destroy(m_UI_ExploreMap.gameObject);
            }
        }

        m_ResultRootObj.gameObject.SetActive(true);
        GameObject mapObj = GameObject.Instantiate(Resources.Load("UI/Prefabs/Explore/UI_ExploreMap")) as GameObject;
        mapObj.transform.parent = m_ResultRootObj.transform;
        mapObj.transform.localScale = Vector3.one;
        mapObj.transform.localPosition = Vector3.zero;
        m_UI_ExploreMap = mapObj.GetComponent<UI_ExploreMap>();

        // Closing goes through BackFromResult, which also destroys any result screen and reopens
        // the menus.
        Action closeAction = () => BackFromResult();
        // Getting the map sends a completion with cancel set and no cutscene, so the reply opens
        // the result screen directly. The map is only hidden here, and BackFromResult destroys it.
        Action<int> getAction = (deckNo) =>
        {
            RequestExploreComplete(deckNo, true, false);
            m_UI_ExploreMap.gameObject.SetActive(false);
        };
        m_UI_ExploreMap.Open(userExplore, getAction, closeAction);
    }

    /// <summary>
    /// Needs a current deck item, so the saved deck number must be one of the loaded decks.
    /// </summary>
    void SetDeckListPosition()
    {
        m_ExploreDeckInfo.m_UICenterOfChild.CenterOnImmediate(GetCurrentDeckItem().transform);
    }

    /// <summary>
    /// Sets each request item's world x to 0 and keeps its y and z.
    /// </summary>
    void ResetExploreListPosition()
    {
        foreach (var elm in (
            from v in (m_ExploreListItems)
            let i = v
            select new { v, i }))
        {
            var pos = elm.v.transform.position;
            pos.x = 0;
            elm.v.transform.position = pos;
        }
    }

    /// <summary>
    /// Builds the request list from the explores and the deck list from the user expeditions,
    /// both from the last load. Decks sit 720 apart, as the area's deck list does.
    /// </summary>
    void SetUpExploreInfo()
    {
        // Old items are destroyed and the list cleared before rebuilding, so a reload does not
        // stack duplicates.
        foreach (var item in m_ExploreListItems)
        {
            Destroy(item.gameObject);
        }
        m_ExploreListItems.Clear();
        foreach (var explore in m_ExploreModelParams)
        {
            GameObject obj = Instantiate(Resources.Load("UI/Prefabs/Explore/UI_ExploreListItem")) as GameObject;
            obj.transform.parent = m_PanelExploreList.transform;
            obj.transform.localScale = Vector3.one;
            var item = obj.GetComponent<UI_ExploreListItem>();
            // Each item gets the expedition running its request, matched by exploreId, or null
            // when no deck is on it. OnSelectExplore handles its selection.
            item.Open(explore, m_UserExplores.Find(v => v.exploreId == explore.id), OnSelectExplore);
            item.ShowDescription(m_IsShowDescription);
            m_ExploreListItems.Add(item);
        }
        // The not-found label shows only when the load returned no requests.
        m_LabelNotFound.SetActive(m_ExploreListItems.Count == 0);
        // Sorting here also gives the new items their vertical positions.
        SortExploreList();

        foreach (var deckItem in m_UI_ExploreDeckListItems)
        {
            Destroy(deckItem.gameObject);
        }
        m_UI_ExploreDeckListItems.Clear();
        foreach (var userExplore in m_UserExplores.Select((v, i) => new { v, i }))
        {
            GameObject obj = Instantiate(Resources.Load("UI/Prefabs/Explore/UI_ExploreDeckListItem")) as GameObject;
            obj.transform.parent = m_DeckSelectParentObj.transform;
            obj.transform.localScale = Vector3.one;
            // Decks sit side by side by list index, so the fourth deck (index 3) is at x = 2160.
            obj.transform.localPosition = Vector3.right * 720 * userExplore.i;
            var deckItem = obj.GetComponent<UI_ExploreDeckListItem>();
            deckItem.Open(userExplore.v, UI_ExploreDeckListItem.ShowMode.List);
            m_UI_ExploreDeckListItems.Add(deckItem);
        }
        // The saved deck number falls back to the first deck when no deck has it.
        if (GetCurrentDeckItem() == null && m_UserExplores.Count > 0)
        {
            GlobalDataManager.I.m_CommonSaveData.exploreDeckNo = m_UserExplores[0].deckNo;
        }
    }

    /// <summary>
    /// A finished expedition is collected (Complete) or its kept map opened (MapKeep); any other
    /// request opens the deck view for it, on its own deck when it is under way.
    /// </summary>
    void OnSelectExplore(ExploreModel.Param explore, UserExploreModel.Param userExplore)
    {
        // Set before the status checks so that the completion and map paths also see the chosen
        // request.
        currentExplore = explore;
        if (userExplore != null)
        {
            // Picking a request that is already under way switches the saved deck to that
            // expedition's deck. With no expedition, the saved deck stays as it was.
            GlobalDataManager.I.m_CommonSaveData.exploreDeckNo = userExplore.deckNo;
            if (userExplore.CurrentStatus == UserExploreModel.Param.Status.Complete)
            {
                // Completion is sent without cancel and with the cutscene, which the reply handler
                // plays before showing the map or the result.
                RequestExploreComplete(userExplore.deckNo, false, true);
                return;
            }
            if (userExplore.CurrentStatus == UserExploreModel.Param.Status.MapKeep)
            {
                OpenMapGet(userExplore);
                return;
            }
        }
        // Both SetDeckListPosition and UpdateDeckListItem dereference the current deck item, so
        // the saved deck number must match a built item here.
        SetCurrentExploreInfo();
        m_ExploreListRootObj.SetActive(false);
        m_DeckRootObj.SetActive(true);
        SetDeckListPosition();
        UpdateDeckListItem();
        UpdateButtonStateBottom();
    }

    void SetCurrentExploreInfo()
    {
        // Insert with a count repeats the star, so difficulty 3 gives three stars and difficulty 0
        // gives an empty label.
        m_ExploreRequestInfo.difficultyLabel.text = new StringBuilder().Insert(0, "★", currentExplore.difficulty).ToString();
        m_ExploreRequestInfo.recommendLabel.text = currentExplore.recoText;
        m_ExploreRequestInfo.titleLabel.text = currentExplore.name;
        // The duration fills the message's first format slot.
        m_ExploreRequestInfo.durationLabel.text = string.Format(MessageManager.I.GetMessage(Message.Common_msg.EXPLORE_NEED_TIME), currentExplore.duration);
        m_ExploreRequestInfo.description.text = currentExplore.description;
        m_ExploreRequestInfo.requester.text = "by" + currentExplore.requester;
        // Each newly selected request starts on the summary panel, whatever was toggled for the
        // previous one.
        m_ExploreRequestInfo.isShowDescription = false;
        m_ExploreRequestInfo.main.gameObject.SetActive(true);
        m_ExploreRequestInfo.sub.gameObject.SetActive(false);
    }

    /// <summary>
    /// Recomputes candidates, then moves the editor under this object at the local origin with no
    /// rotation before it opens. The editor gets the expeditions before the candidate list and the
    /// close callback.
    /// </summary>
    public void OpenExploreDeck(Action<UnitModel.Param, UnitModel.Param[]> onClose)
    {
        SetExploreCandidate();
        m_UI_ExploreDeckEditList.gameObject.SetActive(true);
        m_UI_ExploreDeckEditList.transform.parent = transform;
        m_UI_ExploreDeckEditList.transform.localPosition = Vector3.zero;
        m_UI_ExploreDeckEditList.transform.localRotation = Quaternion.identity;
        m_UI_ExploreDeckEditList.SetUserExploreInfo(m_UserExplores);
        m_UI_ExploreDeckEditList.Open(m_ExploreCandidates, onClose);
    }

    /// <summary>
    /// Collects one unit per card cId across all player decks, keeping the first one found, so a
    /// card used in two decks appears once. It then flags which candidates are deck members.
    /// </summary>
    private void SetExploreCandidate()
    {
        var allUnits = new List<UnitModel.Param>();
        var existCards = new List<int>();
        foreach (var deck in GlobalDataManager.I.m_Player.decks)
        {
            foreach (var unit in deck.units)
            {
                // Assumes every deck unit has a card. A null card would throw here.
                if (!existCards.Contains(unit.Card.cId))
                {
                    allUnits.Add(unit);
                    existCards.Add(unit.Card.cId);
                }
            }
        }

        // Flags are cleared first so that marks from an earlier call don't linger. A candidate is
        // then flagged when its UcId matches a hand unit of any deck.
        allUnits.ForEach(u => { u.Card.IsInDeckMember = false; });
        foreach (var deck in GlobalDataManager.I.m_Player.decks)
        {
            foreach (var u in deck.HandUnits)
            {
                var units = allUnits.Where(unit => unit.Card.UcId == u.UcId);
                if (units != null) units.ToList().ForEach(i => i.Card.IsInDeckMember = true);
            }
        }

        m_ExploreCandidates.Clear();
        m_ExploreCandidates.AddRange(allUnits);
    }

    /// <summary>
    /// Dispatches on the clicked object's name, so renaming a button in the scene silently drops it
    /// into the empty default case.
    /// </summary>
    public void OnButton(GameObject obj)
    {
        switch (obj.name)
        {
            // Leaves the deck view and returns to the request list.
            case "Button (btn_back) Deck":
                {
                    m_DeckRootObj.SetActive(false);
                    m_ExploreListRootObj.SetActive(true);
                    break;
                }
            case "Button (btn_challenge) Deck":
                {
                    RequestExploreStart();
                    break;
                }
            // After the player confirms, retires the saved deck's expedition. Once the reply is
            // applied, an OK dialog returns to the request list.
            case "Button (btn_retire) Deck":
                {
                    string confirmMsg = MessageManager.I.GetMessage(Message.Common_msg.EXPLORE_RETIRE_CONFIRM);

                    UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, confirmMsg, (sel) => {
                        if (sel == Dialog.Result.Yes) {
                            Action onComp = () => {
                                UIManager.I.CommonUI.OpenDialog(
                                    Dialog.Type.OK,
                                    MessageManager.I.GetMessage(Message.Common_msg.EXPLORE_RETIRE_COMPLETE),
                                    (s) => {
                                        m_DeckRootObj.SetActive(false);
                                        m_ExploreListRootObj.SetActive(true);
                                    });
                            };
                            RequestExploreRetire(onComp, GlobalDataManager.I.m_CommonSaveData.exploreDeckNo);
                        }
                    });

                    break;
                }
            case "ButtonFromList":
                {
                    BackFromList();
                    break;
                }
            case "ButtonChangeMode":
                {
                    ToggleShowMode();
                    break;
                }
            case "ExploreInfo":
                {
                    m_ExploreRequestInfo.ToggleRequestInfo();
                    break;
                }
            case "TopBtn":
                {
                    ShowExploreList();
                    break;
                }
            case "Button (btn_fasten) Deck":
                {
                    ConfirmShorten();
                    break;
                }
            case "ButtonCardEdit":
                {
                    OnDeckEditBtn();
                    break;
                }
            case "Button Description":
                {
                    OpenDescription();
                    break;
                }
            default:
                {
                    break;
                }
        }
    }

    void OpenDescription()
    {
        string url = GlobalDataManager.NotificationUrl_ExploreHelp;
        NotificationManager.I.Open(url);
    }

    /// <summary>
    /// Does nothing without a skip menu. When the menu reports completion, the current deck number
    /// is read again at that moment and sent with the crystal amount the menu chose.
    /// </summary>
    void ConfirmShorten()
    {
        if (m_SkipMenu != null)
        {
            Action<bool, int> onFinish = (bComp, useCrystal) =>
            {
                if (bComp)
                {
                    RequestExploreShorten(GetCurrentUserExplore().deckNo, useCrystal);
                }
            };
            m_SkipMenu.Open(GetCurrentUserExplore(), onFinish);
        }
    }

    /// <summary>
    /// Sends the deck number, the crystal count the client holds and the amount to spend.
    /// </summary>
    void RequestExploreShorten(int deckNo, int useCrystal)
    {
        var param = new ExploreShortenSendParam();
        param.dn = deckNo;
        param.nowCrystal = GlobalDataManager.I.m_Player.status.crystal;
        param.useCrystal = useCrystal;

        UIManager.I.CommonUI.FrontalCollider = true;

        NetworkManager.I.Request<ExploreShortenSendParam, ExploreShortenModel>(
        ExploreShortenModel.URL, param,
        (ret) => {
            UIManager.I.CommonUI.FrontalCollider = false;
            switch (ret.Error)
            {
                case Error.None:
                    {
                        // Status is replaced before the top menu refresh so the new crystal count
                        // shows.
                        GlobalDataManager.I.m_Player.status = ret.result.userStatus;
                        OutGameManager.I.Menu.RefreshTopMenu();
                        m_UserExplores = ret.result.userExplores;
                        ApplyLatestUserExploreData();
                        UIManager.I.CommonUI.OpenDialog(
                            Dialog.Type.OK,
                            MessageManager.I.GetMessage(Message.Common_msg.EXPLORE_SKIP_COMP),
                            s => {
                                m_DeckRootObj.SetActive(false);
                                m_ExploreListRootObj.SetActive(true);
                            });
                        break;
                    }
                // An invalid crystal amount only shows a message, with no retry. The collider is
                // already lowered above.
                case Error.ERR_EXPLORE_CRYSTAL_INVALID:
                    {
                        UIManager.I.CommonUI.OpenDialog(
                            Dialog.Type.OK,
                            MessageManager.I.GetMessage(Message.Common_msg.ERR_EXPLORE_CRYSTAL_INVALID),
                            null);
                        break;
                    }
                default:
                    {
                        // Yes retries with the same deck and amount, and No leaves for the fatal
                        // scene.
                        UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, s => { if (s == Dialog.Result.Yes) RequestExploreShorten(deckNo, useCrystal); else SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal); });
                        break;
                    }
            }
        }, string.Empty);
    }

    /// <summary>
    /// The counter animation drives the background fade through OnFadeInBlackBG and reveals the
    /// list when it ends. The sort runs immediately, not after the animation.
    /// </summary>
    void ShowExploreList()
    {
        Action OpenExploreAfter = () => { m_ExploreListRootObj.SetActive(true); };

        m_TopBtnRoot.SetActive(false);
        Owner.ExploreCounter.Play(UI_ExploreCounter.Anim.Normal_In, OnFadeInBlackBG, OpenExploreAfter);
        SortExploreList();
    }

    /// <summary>
    /// Reverse of ShowExploreList: the list hides at once, and the top button returns after the
    /// fade-out animation.
    /// </summary>
    void BackFromList()
    {
        Action BackListAfter = () => { m_TopBtnRoot.SetActive(true); };

        m_ExploreListRootObj.SetActive(false);
        Owner.ExploreCounter.Play(UI_ExploreCounter.Anim.Normal_Out, OnFadeOutBlackBG, BackListAfter);
    }

    /// <summary>
    /// Scales the fade to half opacity at most: ratio 1 gives alpha 0.5 and ratio 0.5 gives 0.25.
    /// </summary>
    public void OnFadeInBlackBG(float ratio)
    {
        m_BlackBg.alpha = 0.5f * ratio;
    }

    /// <summary>
    /// Mirror of the fade-in: ratio 0 gives 0.5 and ratio 1 gives 0.
    /// </summary>
    public void OnFadeOutBlackBG(float ratio)
    {
        m_BlackBg.alpha = 0.5f * (1 - ratio);
    }

    /// <summary>
    /// Flips the mode and applies it to every request item. Items built later pick it up in
    /// SetUpExploreInfo.
    /// </summary>
    void ToggleShowMode()
    {
        m_IsShowDescription = !m_IsShowDescription;
        foreach (var exploreItem in m_ExploreListItems)
        {
            exploreItem.ShowDescription(m_IsShowDescription);
        }
    }

    /// <summary>
    /// Public entry to the completion request, with the same arguments.
    /// </summary>
    public void LoadExploreComplete(int deckNo, bool isCancel, bool playCutScene)
    {
        RequestExploreComplete(deckNo, isCancel, playCutScene);
    }

    /// <summary>
    /// Runs when the carousel centers an object. A centered deck item becomes the saved deck, and
    /// the buttons, comment, arrows and page icons follow it.
    /// </summary>
    void OnCenterOfChild(GameObject centeredObject)
    {
        if (!m_CanChangeDeck)
        {
            return;
        }

        // Matched by name containment because Unity appends (Clone) to the names of instantiated
        // prefabs.
        if (centeredObject.name.Contains("UI_ExploreDeckListItem"))
        {
            var deckListItem = centeredObject.GetComponent<UI_ExploreDeckListItem>();
            if (deckListItem != null)
            {
                GlobalDataManager.I.m_CommonSaveData.exploreDeckNo = deckListItem.deckNo;
                UpdateButtonStateBottom();

                var currentUserExplore = GetCurrentUserExplore();
                // The edit button shows only for a deck in End status. A centered deck with no
                // matching expedition would throw here.
                m_EditBtnObj.SetActive(currentUserExplore.CurrentStatus == UserExploreModel.Param.Status.End);
                m_UI_ExploreComment.UpdateComment(currentExplore, currentUserExplore);

                // The page is the deck number minus 100, so deck 100 is page 0 and deck 102 is
                // page 2.
                int pageNum = deckListItem.deckNo - 100;

                // The first page hides the left arrow and the last page hides the right arrow, and
                // each of those branches leaves the other arrow as it was. With a single deck only
                // the first-page branch runs.
                if (pageNum == 0)
                {
                    m_DeckArrowL.SetActive(false);
                }
                else if (pageNum == m_UI_ExploreDeckListItems.Count - 1)
                {
                    m_DeckArrowR.SetActive(false);
                }
                else
                {
                    m_DeckArrowL.SetActive(true);
                    m_DeckArrowR.SetActive(true);
                }

                foreach (var v in m_ExploreDeckInfo.m_SpritePageIcons.Select((sprite, index) => new { v = sprite, i = index }))
                {
                    // Only the icon whose index equals the page is lit, and all others are off.
                    v.v.spriteName = v.i != pageNum ? "quest_deck_off" : "quest_deck_on";
                }

                // The alert flag is stored on the item object, so it shows once per item until
                // SetUpExploreInfo rebuilds the carousel.
                if (deckListItem.HaveMainMember() && !deckListItem.alreadyShowAlert)
                {
                    UIManager.I.CommonUI.OpenLineDialog(MessageManager.I.GetMessage(Message.Common_msg.EXPLORE_ALERT_NORMAL_DECK), null);
                    deckListItem.alreadyShowAlert = true;
                }
            }
        }
    }

    /// <summary>
    /// Returns null when no expedition has that deck number.
    /// </summary>
    UserExploreModel.Param GetUserExploreByDeckNo(int deckNo)
    {
        return m_UserExplores.Find(v => v.deckNo == deckNo);
    }

    /// <summary>
    /// Callers must replace m_UserExplores, and the stock when the reply carries it, before
    /// calling. Units are relinked first so that every redraw after it reads linked cards and
    /// equipment.
    /// </summary>
    void ApplyLatestUserExploreData()
    {
        RefreshExploreDeck();

        UpdateDeckListItem();
        UpdateExploreItem();
        UpdateButtonStateBottom();
        UpdateButtonStateHead();
        UpdateProgressNum();
        SortExploreList();
    }

    /// <summary>
    /// Dereferences the current deck item without a null check, so the saved deck number must match
    /// a built item.
    /// </summary>
    void UpdateDeckListItem()
    {
        var deckItem = GetCurrentDeckItem();
        var userExplore = GetCurrentUserExplore();

        deckItem.SetUserExplore(userExplore);
        deckItem.UpdateDeckMember();
        m_UI_ExploreComment.UpdateComment(currentExplore, userExplore);
    }

    /// <summary>
    /// Counts decks not in End status over all decks, so four decks with one ended shows "3/4".
    /// </summary>
    void UpdateProgressNum()
    {
        int allCnt = m_UserExplores.Count();
        int currentCnt = m_UserExplores.FindAll(v => v.CurrentStatus != UserExploreModel.Param.Status.End).Count();
        m_LabelProgressNum.text = currentCnt + "/" + allCnt;
    }

    /// <summary>
    /// Challenge needs Standby status, at least one hand unit and no main-deck member. Retire shows
    /// only while in Progress. Nothing changes when the expedition or the item is missing.
    /// </summary>
    void UpdateButtonStateBottom()
    {
        var userExplore = GetCurrentUserExplore();
        var deckItem = GetCurrentDeckItem();
        if (userExplore != null && deckItem != null)
        {
            bool haveMainMember = deckItem.HaveMainMember();
            bool canChallenge = userExplore.CurrentStatus == UserExploreModel.Param.Status.Standby &&
                     userExplore.deck.HandUnits.Count > 0 &&
                     !haveMainMember;

            // The chained assignment sets the button's enabled state and its collider to the same
            // value.
            m_ButtonChallenge.collider.enabled = m_ButtonChallenge.isEnabled = canChallenge;
            m_ChallengeSweepObj.SetActive(canChallenge);

            m_ButtonRetire.gameObject.SetActive(userExplore.CurrentStatus == UserExploreModel.Param.Status.Progress);
        }
    }

    /// <summary>
    /// Hands every carousel item its own expedition by deck number and refreshes its buttons. Items
    /// with no match are skipped.
    /// </summary>
    void UpdateButtonStateHead()
    {
        foreach (var deckItem in m_UI_ExploreDeckListItems)
        {
            var userExplore = m_UserExplores.Find(e => e.deckNo == deckItem.deckNo);
            if (userExplore != null)
            {
                deckItem.SetUserExplore(userExplore);
                deckItem.UpdateBtn();
            }
        }
    }

    /// <summary>
    /// Items whose request no deck is running get null.
    /// </summary>
    void UpdateExploreItem()
    {
        foreach (var exploreItem in m_ExploreListItems)
        {
            var userExplore = m_UserExplores.Find(v => v.exploreId == exploreItem.exploreId);
            exploreItem.UpdateInfo(userExplore);
        }
    }

    /// <summary>
    /// Returns without a request when the saved deck has no expedition. Otherwise it sends the
    /// deck's hand units, the selected request id and the deck number.
    /// </summary>
    void RequestExploreStart()
    {
        var param = new ExploreStartSendParam();

        var userExplore = GetCurrentUserExplore();
        if (userExplore == null) return;

        param.SetUeids(userExplore.deck.HandUnits);
        param.exId = currentExplore.id;
        param.dn = userExplore.deckNo;

        Action<ExploreStartModel> onComp = (ret) =>
        {
            Action onSuccess = () =>
            {
                OutGameManager.I.Menu.RefreshTopMenu();
                UIManager.I.CommonUI.FrontalCollider = false;

                GlobalDataManager.I.m_Player.stockCards = ret.result.cards;
                GlobalDataManager.I.m_Player.RefreshDecks();
                m_UserExplores = ret.result.userExplores;

                ApplyLatestUserExploreData();

                // Passes the expedition captured before the request, not the entry from the reply.
                PlayDepatureCutScene(userExplore);
            };

            Action onError = () =>
            {
                UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, s =>
                {
                    if (s == Dialog.Result.Yes)
                    {
                        RequestExploreStart();
                    }
                    else
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
            };

            switch (ret.Error)
            {
                case Error.None:
                    {
                        onSuccess();
                        break;
                    }
                default:
                    {
                        onError();
                        break;
                    }
            }
        };

        UIManager.I.CommonUI.FrontalCollider = true;
        NetworkManager.I.Request<ExploreStartSendParam, ExploreStartModel>(ExploreStartModel.URL, param, onComp, string.Empty);
    }

    /// <summary>
    /// Hides the deck view and both menus, then sets the cutscene up with two callbacks. The start
    /// callback fades in and plays, and the end callback restores the list, menus and background
    /// before announcing the start.
    /// </summary>
    void PlayDepatureCutScene(UserExploreModel.Param userExplore)
    {
        m_DeckRootObj.gameObject.SetActive(false);
        var cutsceneObj = GameObject.Instantiate(Resources.Load("UI/Prefabs/Explore/ExploreCutSceneDeparture")) as GameObject;
        // Position is set before parenting. Assigning transform.parent keeps the world position,
        // so the cutscene stays at the world origin.
        cutsceneObj.transform.position = Vector3.zero;
        cutsceneObj.transform.parent = transform;
        m_ExploreCutSceneDeparture = cutsceneObj.GetComponent<ExploreCutSceneDeparture>();
        OutGameManager.I.Menu.CloseBottomMenu();
        OutGameManager.I.Menu.CloseTopMenu();
        Action onAnimStart = () =>
        {
            TransitionManager.I.FadeIn(0, 0.5f);
            m_BlackBg.gameObject.SetActive(false);
            m_ExploreCutSceneDeparture.Play();
        };
        Action onAnimEnd = () =>
        {
            m_ExploreListRootObj.gameObject.SetActive(true);
            m_BlackBg.gameObject.SetActive(true);
            GameObject.Destroy(m_ExploreCutSceneDeparture.gameObject);
            OutGameManager.I.Menu.OpenBottomMenu();
            OutGameManager.I.Menu.OpenTopMenu();

            string msg = MessageManager.I.GetMessage(Message.Common_msg.EXPLORE_START_COMPLETE);
            UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, null);
        };
        m_ExploreCutSceneDeparture.Setup(userExplore, onAnimStart, onAnimEnd);
    }

    /// <summary>
    /// Cancel is sent as 1 or 0. The screen fades out before the request, and the fade back in
    /// happens at cutscene start or when the result opens.
    /// </summary>
    void RequestExploreComplete(int deckNo, bool isCancel, bool playCutScene)
    {
        var param = new ExploreCompleteSendParam();
        param.dn = deckNo;
        param.cancel = isCancel ? 1 : 0;

        UIManager.I.CommonUI.FrontalCollider = true;
        TransitionManager.I.FadeOut(0, 0.5f);

        NetworkManager.I.Request<ExploreCompleteSendParam, ExploreCompleteModel>(
            ExploreCompleteModel.URL, param,
            (ret) =>
            {
                Action<Dialog.Result> onResultDialog = (s) =>
                {
                    if (s == Dialog.Result.Yes)
                    {
                        // A retry reruns with the same arguments, fading out and raising the
                        // collider again.
                        RequestExploreComplete(deckNo, isCancel, playCutScene);
                    }
                    else
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                };

                switch (ret.Error)
                {
                    case Error.None:
                    {
                        UIManager.I.CommonUI.FrontalCollider = false;
                        OutGameManager.I.Menu.CloseBottomMenu();
                        OutGameManager.I.Menu.CloseTopMenu();
                        GlobalDataManager.I.m_Player.stockWeapons = ret.result.weapons;
                        GlobalDataManager.I.m_Player.stockItems = ret.result.items;
                        GlobalDataManager.I.m_Player.stockCards = ret.result.cards;
                        // The expedition list is replaced before RefreshDecks and
                        // ApplyLatestUserExploreData. The status is replaced afterwards, just
                        // before the top menu refresh.
                        m_UserExplores = ret.result.userExplores;
                        GlobalDataManager.I.m_Player.RefreshDecks();
                        ApplyLatestUserExploreData();
                        GlobalDataManager.I.m_Player.status = ret.result.userStatus;
                        OutGameManager.I.Menu.RefreshTopMenu();

                        // Builds the result screen under the result root. When it is ready it
                        // fades in and opens, and closing it sets the resume flag and reloads the
                        // Explore scene, so the request list reopens.
                        Action OpenResult = () =>
                        {
                            m_ResultRootObj.gameObject.SetActive(true);
                            GameObject resultObj = GameObject.Instantiate(Resources.Load("UI/Prefabs/Explore/UI_ExploreResult")) as GameObject;
                            resultObj.transform.parent = m_ResultRootObj.transform;
                            resultObj.transform.localPosition = Vector3.zero;
                            resultObj.transform.localScale = Vector3.one;
                            m_ExploreResult = resultObj.GetComponent<UI_ExploreResult>();

                            m_ExploreResult.Setup(
                                ret.result.retReward,
                                ret.result.userCards,
                                () =>
                                {
                                    TransitionManager.I.FadeIn(0, 0.5f);
                                    m_ExploreResult.Open();
                                },
                                () =>
                                {
                                    GlobalDataManager.I.resumeExploreList = true;
                                    OutGameManager.I.ChangeScene(OutGameManager.Scene.Explore, true);
                                },
                                null);
                        };

                        // The cutscene plays only for a non-cancel completion that asked for it.
                        // The map's get action and cancelled completions open the result directly.
                        if (isCancel == false &&
                            playCutScene)
                        {
                            m_ExploreListRootObj.gameObject.SetActive(false);
                            GameObject cutsceneObj = GameObject.Instantiate(Resources.Load("UI/Prefabs/Explore/ExploreCutScene")) as GameObject;
                            cutsceneObj.transform.position = Vector3.zero;
                            cutsceneObj.transform.parent = transform;
                            m_ExploreCutScene = cutsceneObj.GetComponent<ExploreCutScene>();

                            Action onAnimStart = () =>
                            {
                                TransitionManager.I.FadeIn(0, 0.5f);
                                m_BlackBg.gameObject.SetActive(false);
                                m_ExploreCutScene.Play();
                            };
                            Action onAnimEnd = () =>
                            {
                                m_ExploreListRootObj.gameObject.SetActive(true);
                                m_BlackBg.gameObject.SetActive(true);

                                // A reward with a quest opens the map for that deck's fresh
                                // expedition instead of the result screen.
                                if (ret.result.retReward.HasQuest)
                                {

                                    OpenMapGet(GetUserExploreByDeckNo(deckNo));
                                }
                                else
                                {
                                    OpenResult();
                                }
                                // The cutscene is destroyed after the next view has been opened.
                                GameObject.Destroy(m_ExploreCutScene.gameObject);
                            };
                            m_ExploreCutScene.Setup(ret.result, GetUserExploreByDeckNo(deckNo), onAnimStart, onAnimEnd);
                        }
                        else
                        {
                            OpenResult();
                        }
                        break;
                    }
                    default:
                    {
                        UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, onResultDialog);
                        break;
                    }
                }
            }, string.Empty);
    }

    /// <summary>
    /// Destroys whichever of the result and map exist, hides their root and brings both menus back
    /// on screen.
    /// </summary>
    void BackFromResult()
    {
        if (m_ExploreResult != null)
        {
            GameObject.Destroy(m_ExploreResult.gameObject);
        }
        if (m_UI_ExploreMap != null)
        {
            GameObject.Destroy(m_UI_ExploreMap.gameObject);
        }
        m_ResultRootObj.gameObject.SetActive(false);

        OutGameManager.I.Menu.OpenBottomMenu();
        OutGameManager.I.Menu.OpenTopMenu();
        OutGameManager.I.Menu.ScreenInBottomMenu(1);
        OutGameManager.I.Menu.ScreenInTopMenu(1);
    }

    /// <summary>
    /// On success, the expedition list and stock cards are replaced and applied before the optional
    /// callback runs. On failure, Yes retries with the same callback and deck, and No leaves for
    /// the fatal scene.
    /// </summary>
    void RequestExploreRetire(Action onComp, int deckNo)
    {
        ExploreRetireSendParam param = new ExploreRetireSendParam();
        param.dn = deckNo;
        UIManager.I.CommonUI.FrontalCollider = true;
        NetworkManager.I.Request<ExploreRetireSendParam, ExploreRetireModel>(
            ExploreRetireModel.URL,
            param,
            (ret) => {
                switch (ret.Error)
                {
                    case Error.None:
                        {
                            UIManager.I.CommonUI.FrontalCollider = false;
                            m_UserExplores = ret.result.userExplores;

                            GlobalDataManager.I.m_Player.stockCards = ret.result.cards;
                            GlobalDataManager.I.m_Player.RefreshDecks();

                            ApplyLatestUserExploreData();
                            if (onComp != null) onComp();
                            break;
                        }
                    default:
                        {
                            UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (s) => { if (s == Dialog.Result.Yes) RequestExploreRetire(onComp, deckNo); else SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal); });
                            break;
                        }
                }
            }, string.Empty);
    }

    /// <summary>
    /// Sends the selected units for the saved deck. Success applies the reply and reports true, an
    /// unequipped deck reports false after its dialog with no data change, and any other error
    /// offers a retry.
    /// </summary>
    void RequestDeckUpdate(UnitModel.Param[] units, Action<bool> onComplete)
    {
        UIManager.I.CommonUI.FrontalCollider = true;

        var param     = new UpdateExploreDeckSendParam();
        param.dn      = GlobalDataManager.I.m_CommonSaveData.exploreDeckNo;
        param.SetUeids(units);
        NetworkManager.I.Request<UpdateExploreDeckSendParam, UpdateExploreDeck>(UpdateExploreDeck.URL, param,
            (ret) =>
            {
                switch (ret.Error)
                {
                    case Error.None:
                    {
                        UIManager.I.CommonUI.FrontalCollider = false;

                        m_UserExplores = ret.result.userExplores;
                        GlobalDataManager.I.m_Player.stockCards = ret.result.cards;
                        GlobalDataManager.I.m_Player.RefreshDecks();
                        ApplyLatestUserExploreData();
                        if (onComplete != null) onComplete(true);
                        break;
                    }
                    case Error.ERR_DECK_NO_SET_EQUIPMENT:
                    {
                        UIManager.I.CommonUI.FrontalCollider = false;
                        UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, s =>
                        {
                            if (onComplete != null) onComplete(false);
                        });
                        break;
                    }
                    default:
                    {
                        UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, s =>
                        {
                            if (s == Dialog.Result.Yes)
                            {
                                RequestDeckUpdate(units, onComplete);
                            }
                            else
                            {
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            }
                        });
                        break;
                    }
                }
            }, string.Empty);
    }

    /// <summary>
    /// Removes the handler added in Awake.
    /// </summary>
    private void OnDestroy()
    {
        m_ExploreDeckInfo.m_UICenterOfChild.onStart -= OnCenterOfChild;
    }
}
