/*
 * Shows the details of one character card, and lets the player zoom and swap its art. Open hides
 * the menus and resets the UI. It works out ownership and evolved state, builds the card icon and
 * sends one of two detail requests. The reply merges into the unit, and OpenImmediate then fills
 * the labels and sub-windows, starts the LoadUnitImage coroutine and plays a join voice. Owned
 * cards get two swipeable pages: the centering component's onStart event drives OnCenterOfChild,
 * which slides the full-art and evol-art anchors. Taps on either art zoom it with iTween while the
 * page UI hides, and both tap handlers share the m_isShowedPageObj toggle. The yes and back
 * buttons restore the menus and report to the caller's callback.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using Network = App.Network;

public class UI_UnitDetail : MonoBehaviour {

    /// <summary>
    /// Each name must match the suffix of a centered child's name ("Page Param", "Page Skill"),
    /// which Enum.Parse reads. The integer value also indexes m_SpritePageIcons and decides which
    /// arrows show.
    /// </summary>
    private enum Page {
        Param = 0,
        Skill
    }

    [SerializeField]
    private UIPanel panel;
    [SerializeField]
    private UILabel m_LabelLevel;
    [SerializeField]
    private UILabel m_LabelCost;
    [SerializeField]
    private UILabel m_LabelLove;
    [SerializeField]
    private UILabel m_LabelRare;
    [SerializeField]
    private UILabel m_LabelExp;
    [SerializeField]
    private UILabel m_LabelExpNext;
    [SerializeField]
    private UISlider m_SliderExp;

    [SerializeField]
    private UILabel m_LabelWeapomName;
    [SerializeField]
    private UILabel m_LabelWeapomLevel;
    [SerializeField]
    private UILabel m_LabelWeapomDescription;
    [SerializeField]
    private UIButton buttonWeaponSkillDetail;
    [SerializeField]
    private UILabel weaponSkillName;

    [SerializeField]
    private UITexture  m_TextureFullChara;
    [SerializeField]
    private UITexture m_TextureSpecialChara;
    [SerializeField]
    private UITexture m_TextureSpecialChara2;
    [SerializeField]
    private UITexture m_TextureSpecialFrame;
    [SerializeField]
    private UIButton m_ButtonChageEvolImage;

    [SerializeField]
    private GameObject m_CharacterParent;
    [SerializeField]
    private GameObject m_UnitIconParent;

    /// <summary>
    /// These defaults are used until Start reads the real panel size; UpdateImagePosture uses them
    /// on every frame.
    /// </summary>
    private float panelWidth = 600.0f;
    private float panelHeight = 800.0f;

    private UI_UnitListItem m_UnitListItem;

    [SerializeField]
    private GameObject m_AnchorImageFull;
    [SerializeField]
    private GameObject m_AnchorImageSpecial;
    [SerializeField]
    private UILabel m_LabelShowTypePageParam;
    [SerializeField]
    private GameObject m_PageDescriptionView;
    [SerializeField]
    private UICenterOnChild m_UICenterOfChild;
    [SerializeField]
    private UISprite m_SpriteArrowL;
    [SerializeField]
    private UISprite m_SpriteArrowR;
    [SerializeField]
    private List<UISprite> m_SpritePageIcons;

    // enhance
    [SerializeField]
    private UIButton m_ButtonEnhance;

    [SerializeField]
    private GameObject m_RootButtonMemory6;
    [SerializeField]
    private List<UIButton> m_ButtonMemorys6;
    [SerializeField]
    private List<UISprite> m_SpriteButtonMemories6;

    [SerializeField]
    private GameObject m_RootButtonMemory8;
    [SerializeField]
    private List<UIButton> m_ButtonMemorys8;
    [SerializeField]
    private List<UISprite> m_SpriteButtonMemories8;

    [SerializeField]
    private GameObject m_AnchorPageObj;
    [SerializeField]
    private UIPanel m_UIPanelPage;
    [SerializeField]
    private Vector3 m_PosUIPanelPageDefault;

    [SerializeField]
    private GameObject m_OverAllObj;

    [SerializeField]
    private Texture2D frameTexRare123;
    [SerializeField]
    private Texture2D frameTexRare45;

    [SerializeField]
    private GameObject pageSubPartsRoot;

    /// <summary>
    /// Index into the card's talkEvents; when that entry's status is EventEnd, Open marks an owned
    /// card as evolved, which selects the evol art and the Compose voice.
    /// </summary>
    private int m_EvolvedTalkIndex = 5; 

    /// <summary>
    /// Captured in Open before the menus are closed, so RestoreHUD reopens only the menus that were
    /// open.
    /// </summary>
    private bool m_IsActiveTopMenuOnOpen;
    private bool m_IsActiveBottomMenuOnOpen;

    /// <summary>
    /// Saved in OnDisable for owned cards only, and read by OnCenterOfChildImmediate to pick the
    /// page.
    /// </summary>
    private GameObject lastCenterdObject;

    /// <summary>
    /// Set only in OpenImmediate after a successful server reply, so SetupWeapon and LoadUnitObject
    /// return early until then.
    /// </summary>
    private UnitModel.Param m_Unit;
    /// <summary>
    /// Called with true for the yes button and false for back; OnBackButton clears it so a second
    /// back press reports nothing.
    /// </summary>
    private Action<UI_UnitDetail, bool> m_OnButton;

    private bool m_isEvolved;
    private bool m_IsMine;
    private bool m_IsSpecialCharacter;

    [SerializeField]
    private UI_UnitDetailParameterWindow parameterWindow;
    [SerializeField]
    private UI_UnitDetailSkillWindow skillWindow;
    [SerializeField]
    private UI_UnitDetailDescriptionWindow descriptionWindow;

    /// <summary>
    /// These bases are recomputed on every frame by UpdateImagePosture, and every zoom-out tween
    /// returns the images to them.
    /// </summary>
    private Vector3 baseLocalPosCharaFullImage = Vector3.zero;
    private Vector3 baseLocalPosCharaSpecialImage;
    private Vector3 baseLocalScaleCharaFullImage = Vector3.one;
    private Vector3 baseLocalScaleCharaSpecialImage;

    /// <summary>
    /// Subscribes before any centering can fire; OnDestroy removes the same handler.
    /// </summary>
    void Awake()
    {
        m_UICenterOfChild.onStart += OnCenterOfChild;
        this.gameObject.AddComponent<MaterialDisposer>();
    }

    /// <summary>
    /// Computes the bases from the real panel size first, then snaps all four textures to them so
    /// they start at the unzoomed pose.
    /// </summary>
    void Start()
    {
		if (panel != null)
		{
            panelWidth = panel.width;
            panelHeight = panel.height;
		}
        UpdateImagePosture();

        m_TextureFullChara.transform.localPosition = baseLocalPosCharaFullImage;
        m_TextureFullChara.transform.localScale = baseLocalScaleCharaFullImage;
        m_TextureSpecialChara.transform.localPosition = baseLocalPosCharaSpecialImage;
        m_TextureSpecialChara.transform.localScale = baseLocalScaleCharaSpecialImage;
        m_TextureSpecialChara2.transform.localPosition = baseLocalPosCharaSpecialImage;
        m_TextureSpecialChara2.transform.localScale = baseLocalScaleCharaSpecialImage;
        m_TextureSpecialFrame.transform.localPosition = baseLocalPosCharaSpecialImage;
        m_TextureSpecialFrame.transform.localScale = baseLocalScaleCharaSpecialImage;
    }

    void Update()
    {
        UpdateImagePosture();
    }
    /// <summary>
    /// Keeps the textures at a 3:4 ratio fitted to the panel. For example, a 1200x800 panel takes
    /// the landscape branch: height 800, width 600. A 600x800 panel takes the other branch: width
    /// 600, height (int)(600*4/3)=800. With an 800 high texture in an 800 high panel, the full
    /// image sits at scale 0.8 and y=(800-640)*0.5-10=70. The special image's scale is
    /// (800-80)/800*0.5=0.45, and its y is (800-360)*0.5-40=180.
    /// </summary>
    private void UpdateImagePosture()
    {
        // Widgetのサイズに応じたテクスチャ、トランスフォームへの変更
        if (panelWidth > panelHeight)
        {
            m_TextureFullChara.height = (int)panelHeight;
            m_TextureFullChara.width = (int)(m_TextureFullChara.height * 0.75f);

            m_TextureSpecialChara.height = (int)panelHeight;
            m_TextureSpecialChara.width = (int)(m_TextureSpecialChara.height * 0.75f);

            m_TextureSpecialChara2.height = (int)panelHeight;
            m_TextureSpecialChara2.width = (int)(m_TextureSpecialChara.height * 0.75f);

            m_TextureSpecialFrame.height = (int)panelHeight;
            m_TextureSpecialFrame.width = (int)(m_TextureSpecialFrame.height * 0.75f);
        }
        else
        {
            m_TextureFullChara.width = (int)panelWidth;
            m_TextureFullChara.height = (int)(m_TextureFullChara.width * 4f / 3f);

            m_TextureSpecialChara.width = (int)panelWidth;
            m_TextureSpecialChara.height = (int)(m_TextureSpecialChara.width * 4f / 3f);

            m_TextureSpecialChara2.width = (int)panelWidth;
            m_TextureSpecialChara2.height = (int)(m_TextureSpecialChara.width * 4f / 3f);

            m_TextureSpecialFrame.width = (int)panelWidth;
            m_TextureSpecialFrame.height = (int)(m_TextureSpecialFrame.width * 4f / 3f);
        }

        // 位置・拡大率補正
        baseLocalScaleCharaFullImage = Vector3.one * 0.8f;
        baseLocalPosCharaFullImage = new Vector3(0, (panel.height - m_TextureFullChara.height * 0.8f) * 0.5f  - 10.0f, 0);

        float Margin = 40.0f;
        float scaleValue = (panel.height - (Margin + Margin)) / m_TextureSpecialChara.height * 0.5f;
        baseLocalScaleCharaSpecialImage = Vector3.one * scaleValue;

        baseLocalPosCharaSpecialImage = new Vector3(0, (panel.height - m_TextureSpecialChara.height * scaleValue) * 0.5f - Margin, 0);
    }

    /// <summary>
    /// The coroutine is stopped by its string name, which only works because it was started by that
    /// same string.
    /// </summary>
    void OnDisable()
    {
        if (m_IsMine)
        {
            lastCenterdObject = m_UICenterOfChild.centeredObject;
        }
        StopCoroutine(LOAD_UNIT_IMAGE_COROUTINE_NAME);
    }

    /// <summary>
    /// Resources loaded for this screen are registered under this component. Unload runs only if
    /// the manager still exists, since it may already be gone during teardown.
    /// </summary>
    void OnDestroy()
    {
        m_UICenterOfChild.onStart -= OnCenterOfChild;
        StopCoroutine(LOAD_UNIT_IMAGE_COROUTINE_NAME);
        if (Singleton<ResourceManager>.IsValid())
        {
            Singleton<ResourceManager>.I.Unload(this);
        }
    }

    public void Open(UnitModel.Param unit, Dialog.Type type, Action<UI_UnitDetail, bool> onButton)
    {
        // The passed unit's TownParam is dropped here, and again on the deck copy below, so
        // neither carries it into the detail view.
        unit.TownParam = null;
        m_IsActiveTopMenuOnOpen = Singleton<OutGameManager>.I.Menu.IsActiveTopMenu();
        m_IsActiveBottomMenuOnOpen = Singleton<OutGameManager>.I.Menu.IsActiveBottomMenu();
        Singleton<OutGameManager>.I.Menu.CloseTopMenu();
        Singleton<OutGameManager>.I.Menu.CloseBottomMenu();

        // Clears the previous card's labels and page position before the request, so stale values
        // don't show while the reply is pending.
        InitParam();
        InitPage();

        // The card counts as owned when any stock card has the same ucId.
        bool isMine = Singleton<GlobalDataManager>.I.m_Player.stockCards.Where(c => c.ucId == unit.Card.ucId).Count() > 0;

        m_IsMine = isMine;
        if (isMine)
        {
            // For owned cards, the current deck's entry with the same ueId replaces the passed
            // object, so the view shows the deck's equipped data.
            var deckUnitData = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units.Find(u => u.ueId == unit.ueId);
            if (deckUnitData != null)
            {
                unit = deckUnitData;
                unit.TownParam = null;
            }
        }

        // 特別キャラに関する情報判定
        m_IsSpecialCharacter = (unit.Card.excludeFlag == 1);
        if (!m_IsSpecialCharacter)
        {
            // 属性立ち絵の有無保持
            if (isMine)
            {
                var talkEvents = unit.Card.talkEvents;
                m_isEvolved = (talkEvents[m_EvolvedTalkIndex].status == CardModel.Param.TalkEventStatus.EventEnd);
            }
        }
        else
        {
            m_isEvolved = false;
        }

        // The textures stay hidden until LoadUnitImage has assigned them.
        SetActiveCharacter(false);

        // Destroys the icon from a previous Open so reopening doesn't stack icons under the
        // parent.
        if (m_UnitListItem != null)
        {
            UnityEngine.Object.Destroy(m_UnitListItem.gameObject);
            m_UnitListItem = null;
        }

        GameObject iconObject =  Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
        iconObject.transform.parent = m_UnitIconParent.transform;
        iconObject.transform.localScale = Vector3.one;
        iconObject.transform.localPosition = Vector3.zero;
        m_UnitListItem = iconObject.GetComponent<UI_UnitListItem>();
        m_UnitListItem.Open(unit, UI_UnitListItem.ParamShowType.None, false, false, 0);
        m_UnitListItem.SetTouchEnable(false);

        // Runs after the icon is parented, so the new icon also gets the SystemGUI layer.
        GameObjectHelper.SetLayerRecursively(gameObject, LayerMask.NameToLayer("SystemGUI"));

        // Blocks input while the request is pending. The reply callback turns it off on success,
        // or on a failed request when the player picks No.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        // Picks the request variant; the skill variant also sends weapon and accessory ids and
        // gets weapon details back.
        if (Singleton<GlobalDataManager>.I.m_Player.IsEnableWeaponSkill)
        {
            SendRequestWithSkill(unit, type, onButton);
        }
        else
        {
            SendRequest(unit, type, onButton);
        }

        Singleton<OutGameManager>.I.Menu.InitWeaponSkillDetail(Singleton<GlobalDataManager>.I.m_Player.IsEnableAccessory);

        // The sub-windows stay hidden until OpenImmediate enables the ones that fit ownership.
        parameterWindow.gameObject.SetActive(false);
        skillWindow.gameObject.SetActive(false);
        descriptionWindow.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sends the card's ucId and an npc flag (1 for NPC units, 0 otherwise). On error, a Yes/No
    /// dialog either reruns the whole Open (Yes) or goes to the Fatal out-game scene. On success,
    /// the card detail is combined into unit.Card through the card type's + operator before the
    /// screen is filled.
    /// </summary>
    private void SendRequest(UnitModel.Param unit, Dialog.Type type, Action<UI_UnitDetail, bool> onButton)
    {
        var send = new DeckUserCardDetailSendParam();
        send.ucId = unit.Card.ucId;
        send.npc = unit.isNpc ? 1 : 0;
        Singleton<NetworkManager>.I.Request<DeckUserCardDetailSendParam, DeckUserCardDetailModel>(DeckUserCardDetailModel.URL, send, (ret) =>
        {
            var error = ret.Error;
            if (error != Network.Error.None)
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) => {
                    if (sel == Dialog.Result.Yes)
                    {
                        bool isActiveTop = m_IsActiveTopMenuOnOpen;
                        bool isActiveBottom = m_IsActiveBottomMenuOnOpen;
                        Open(unit, type, onButton);
                        m_IsActiveTopMenuOnOpen = isActiveTop;
                        m_IsActiveBottomMenuOnOpen = isActiveBottom;
                    }
                    else
                    {
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
                return;
            }

            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

            unit.Card += ret.result.cardDetail;

            OpenImmediate(unit, type, onButton, m_IsMine);
        }, string.Empty);
    }

    /// <summary>
    /// Same flow as SendRequest, but it also sends the weapon wId and accessory aId. The reply's
    /// weapon detail is merged by WeaponModel.AddDetails, and the result replaces unit.Weapon.
    /// </summary>
    private void SendRequestWithSkill(UnitModel.Param unit, Dialog.Type type, Action<UI_UnitDetail, bool> onButton)
    {
        var send = new DeckUserCardDetailWeaponSkillSendParam();
        send.ucId = unit.Card.ucId;
        send.npc = unit.isNpc ? 1 : 0;
        send.wId = unit.Weapon.wId;
        send.aId = unit.Accessory.aId;

        Singleton<NetworkManager>.I.Request<DeckUserCardDetailWeaponSkillSendParam, DeckUserCardDetailWeaponSkillModel>(DeckUserCardDetailWeaponSkillModel.URL, send, (ret) =>
        {
            var error = ret.Error;
            if (error != Network.Error.None)
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) => {
                    if (sel == Dialog.Result.Yes)
                    {
                        bool isActiveTop = m_IsActiveTopMenuOnOpen;
                        bool isActiveBottom = m_IsActiveBottomMenuOnOpen;
                        Open(unit, type, onButton);
                        m_IsActiveTopMenuOnOpen = isActiveTop;
                        m_IsActiveBottomMenuOnOpen = isActiveBottom;
                    }
                    else
                    {
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
                return;
            }

            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

            unit.Card += ret.result.cardDetail;
            unit.Weapon = WeaponModel.AddDetails(unit.Weapon, ret.result.weaponDetail);

            OpenImmediate(unit, type, onButton, m_IsMine);
        }, string.Empty);

    }

    /// <summary>
    /// Fills the screen from the merged unit. Owned cards get cost, affection, the skill window,
    /// page dots, dragging and arrows. Other cards have all of these hidden and dragging disabled,
    /// which leaves only the parameter page reachable.
    /// </summary>
    private void OpenImmediate(UnitModel.Param unit, Dialog.Type type, Action<UI_UnitDetail, bool> onButton, bool isMine)
    {
        m_Unit = unit;
        // Passive skills are set up before the parameter window reads the unit.
        m_Unit.SetupPassiveSkill();
        m_OnButton = onButton;

        parameterWindow.gameObject.SetActive(true);
        parameterWindow.Setup(m_Unit, isMine, m_IsSpecialCharacter);

        m_LabelLevel.text = string.Format("{0}", m_Unit.Card.lv);

        if (isMine)
        {
            m_LabelCost.text = m_Unit.Card.cost.ToString();
            m_LabelLove.text = string.Format("{0}/{1}", m_Unit.Card.love, m_Unit.Card.loveMax);
            SetupWeapon();

            skillWindow.gameObject.SetActive(true);
            skillWindow.Setup(unit);

            // パーツの表示
            foreach (UISprite view in m_SpritePageIcons)
            {
                view.gameObject.SetActive(true);
            }
            parameterWindow.GetComponent<UIDragScrollView>().enabled = true;
            m_SpriteArrowL.gameObject.SetActive(true);
            m_SpriteArrowR.gameObject.SetActive(true);

            // 元々立っていたパーツの再表示
            pageSubPartsRoot.SetActive(true);
        }
        else
        {
            SetupWeapon();

            skillWindow.gameObject.SetActive(false);
            descriptionWindow.gameObject.SetActive(false);

            // パーツを非表示にする
            foreach (UISprite view in m_SpritePageIcons)
            {
                view.gameObject.SetActive(false);
            }
            parameterWindow.GetComponent<UIDragScrollView>().enabled = false;
            m_SpriteArrowL.gameObject.SetActive(false);
            m_SpriteArrowR.gameObject.SetActive(false);

            pageSubPartsRoot.SetActive(false);
        }

        m_OverAllObj.SetActive(false);

        // LoadUnitObject
        LoadUnitObject(isMine);

        // The art-swap button only makes sense when an owned card has a previous card whose evol
        // art was also loaded.
        if (isMine && m_Unit.Card.HasPrevCardId)
        {
            ReqShowChangeEvolImageBtn();
        }
        else
        {
            HideChangeEvolImageBtn();
        }

        // The join voice plays only after its asset has finished loading.
        StartCoroutine(Singleton<SoundManager>.I.LoadAsyncVoice(unit.Card.cardId, SoundManager.VoiceType.Join, (AssetModel a) =>
        {
            Singleton<SoundManager>.I.PlayVoice(unit.Card.cardId, SoundManager.VoiceType.Join);
        }));

        // Syncs the arrows and dots with whichever page is already centered; it runs only for
        // owned cards because the others hide them.
        if (isMine)
        {
            OnCenterOfChild();
        }
    }
    
    /// <summary>
    /// The skill button shows when the weapon has a skill, or when accessories are enabled and an
    /// accessory with a uaId other than "0" is equipped. For example, a weapon without a skill plus
    /// accessory "12" with accessories enabled shows the button and leaves the name label empty.
    /// Without either, the label shows the no-skill message.
    /// </summary>
    public void SetupWeapon()
    {
        var unit = m_Unit;
        if (unit == null)
        {
            return;
        }

        var weapon = unit.Weapon;
        var accessory = unit.Accessory;

        var noSkillMessage = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HUD_NOSKILL_L);
        var passiveSkillMessage = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_PASSIVE_SKILL);
        m_LabelWeapomName.text = weapon.name;
        m_LabelWeapomLevel.text = string.Format("Lv.{0}", weapon.level);
        m_LabelWeapomDescription.text = "-";

        var hasWeaponSkill = weapon != null ? weapon.HasWewponSkill : false;
        hasWeaponSkill |= Singleton<GlobalDataManager>.I.m_Player.IsEnableAccessory && accessory != null && accessory.uaId != "0";
        if (!hasWeaponSkill)
        {
            if (buttonWeaponSkillDetail != null)
            {
                buttonWeaponSkillDetail.gameObject.SetActive(false);
            }
            if (weaponSkillName != null)
            {
                weaponSkillName.text = noSkillMessage;
            }
        }
        else
        {
            if (buttonWeaponSkillDetail != null)
            {
                buttonWeaponSkillDetail.gameObject.SetActive(true);
            }
            if (weaponSkillName != null)
            {
                weaponSkillName.text = string.Empty;
            }
        }
    }


    /// <summary>
    /// Also resets the page panel's x to 0, so the next card opens on the first page.
    /// </summary>
    private void InitParam()
    {
        m_LabelLevel.text = "";
        m_LabelExpNext.text = "";
        m_LabelCost.text = "";

        m_LabelWeapomName.text = "";
        m_LabelWeapomDescription.text = "";

        m_SliderExp.value = 0;

        parameterWindow.InitParam();
        skillWindow.InitParam();

        Vector3 pos = m_UIPanelPage.transform.localPosition;
        pos.x = 0;
        m_UIPanelPage.transform.localPosition = pos;
    }

    /// <summary>
    /// If a zoom left the page UI hidden, it is shown again, along with the bottom menu. Running
    /// anchor tweens are stopped so they can't override the snapped positions: full art at the
    /// center, special art 1000 units to the right, which matches the Param page.
    /// </summary>
    private void InitPage()
    {
        if (!m_isShowedPageObj)
        {
            ShowUIObj();
        }

        iTween.Stop(m_AnchorImageFull);
        m_AnchorImageFull.transform.localPosition = Vector3.zero;
        iTween.Stop(m_AnchorImageSpecial);
        m_AnchorImageSpecial.transform.localPosition = Vector3.right * 1000;

        Util.ClearPanelScroll(m_UIPanelPage, m_PosUIPanelPageDefault);
    }

    /// <summary>
    /// The second special texture always starts hidden; only OnClickChangeEvolImage makes it
    /// active.
    /// </summary>
    private void SetActiveCharacter(bool active)
    {
        m_TextureFullChara.gameObject.SetActive(active);
        m_TextureSpecialChara.gameObject.SetActive(active);
        m_TextureSpecialChara2.gameObject.SetActive(false);
        m_TextureSpecialFrame.gameObject.SetActive(active);
    }

    /// <summary>
    /// Stopping before starting keeps only one image load running at a time.
    /// </summary>
    private void LoadUnitObject(bool isMine)
    {
        if (m_Unit == null) return;

        StopCoroutine(LOAD_UNIT_IMAGE_COROUTINE_NAME);
        StartCoroutine(LOAD_UNIT_IMAGE_COROUTINE_NAME);
    }

    /// <summary>
    /// Must match the coroutine method's name, because Start and StopCoroutine are called with this
    /// string.
    /// </summary>
    private string LOAD_UNIT_IMAGE_COROUTINE_NAME = "LoadUnitImage";
    /// <summary>
    /// Collects the paths: the full art, then the evol art, or a fixed evol path when the card
    /// isn't evolved or isn't owned. An owned, evolved card with a previous card adds that card's
    /// evol art, giving three paths. The coroutine waits a frame at a time until the load callback
    /// fires. A null asset or result map ends it with the textures still hidden.
    /// </summary>
    IEnumerator LoadUnitImage()
    {
        List<string> paths = new List<string>();
        string imageFullPath = m_Unit.Card.GetImagePath(CardModel.Param.ImageKind.Full);

        string imageEvolPath = string.Empty;
        string imageLegacyEvolPath = string.Empty;
        if(m_isEvolved)
        {
            if (m_IsMine) 
            {
                imageEvolPath = m_Unit.Card.GetImagePath(CardModel.Param.ImageKind.Evol);
                if (m_Unit.Card.HasPrevCardId)
                {
                    imageLegacyEvolPath = CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Evol, m_Unit.Card.prevCardId);
                }
            }
            else
            {
                imageEvolPath = "Card/3_evol/framebg_kakusei_q.png";
            }
        }
        else
        {
            imageEvolPath = "Card/3_evol/framebg_kakusei_q.png";
        }

        paths.Add(imageFullPath);
        paths.Add(imageEvolPath);
        if (m_IsMine && m_Unit.Card.HasPrevCardId && !string.IsNullOrEmpty(imageLegacyEvolPath))
        {
            paths.Add(imageLegacyEvolPath);
        }

        var isLoadComplete = false;
        AssetsModel asset = null;
        Singleton<ResourceManager>.I.LoadAsyncRequest(paths, this, (AssetsModel a) =>
        {
            isLoadComplete = true;
            asset = a;
        }, true, false, true);


        while(!isLoadComplete)
        {
            yield return new WaitForEndOfFrame();
        }

        if (asset == null)
        {
            yield break;
        }
        if (asset.results == null)
        {
            yield break;
        }

        SetActiveCharacter(true);

        // Each texture is assigned only when its path is in the result map, so a missing asset
        // leaves the widget's existing texture.
        var fullImage = asset.results.ContainsKey(imageFullPath) ? asset.results[imageFullPath].asset as Texture2D : null;
        if (m_TextureFullChara != null && fullImage != null)
            m_TextureFullChara.mainTexture = fullImage;

        // Only owned cards get their evol art, legacy art and frame assigned here.
        if (m_IsMine)
        {
            if(m_TextureSpecialChara != null && asset.results.ContainsKey(imageEvolPath))
                m_TextureSpecialChara.mainTexture = asset.results[imageEvolPath].asset as Texture2D;

            if(m_TextureSpecialChara2!= null && m_Unit.Card.HasPrevCardId && asset.results.ContainsKey(imageLegacyEvolPath))
                m_TextureSpecialChara2.mainTexture = asset.results[imageLegacyEvolPath].asset as Texture2D;

            // Rarity below 4 uses frameTexRare123; every other rarity uses frameTexRare45.
            if (m_TextureSpecialFrame != null && m_Unit.Card.rarity < 4)
                m_TextureSpecialFrame.mainTexture = frameTexRare123;
            else
                m_TextureSpecialFrame.mainTexture = frameTexRare45;

            // 全身を立たせつつ、トランスフォームの状態変更
            if (m_TextureFullChara != null)
            {
                // Snaps the full art to its unzoomed base, since the texture becomes visible only
                // now.
                m_TextureFullChara.transform.localPosition = baseLocalPosCharaFullImage;
                m_TextureFullChara.transform.localScale = baseLocalScaleCharaFullImage;
            }
        }
    }

    /// <summary>
    /// Reopens only the menus that were open when Open ran, then resets the page scroll.
    /// </summary>
    private void RestoreHUD()
    {
        if (m_IsActiveTopMenuOnOpen)
        {
            Singleton<OutGameManager>.I.Menu.OpenTopMenu();
        }
        if (m_IsActiveBottomMenuOnOpen)
        {
            Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
        }

       Util.ClearPanelScroll(m_UIPanelPage, m_PosUIPanelPageDefault);
    }

    private void OpenWeaponSkillDetail()
    {
        // Needs both the unit and its weapon, since the detail view is built from the weapon.
        if (m_Unit != null && m_Unit.Weapon != null)
		{
			Singleton<OutGameManager>.I.Menu.OpenWeaponSkillDetail(m_Unit.Weapon, m_Unit, false, null, true);
		}
    }

    /// <summary>
    /// Buttons are told apart by their GameObject names, so renaming a button in the prefab
    /// silently breaks its case. The switch cases return, so only other names reach the story check
    /// below.
    /// </summary>
    void OnButton(GameObject buttonObj)
    {
        switch (buttonObj.name)
        {
        case "Button WeaponSkillDetail":
            OpenWeaponSkillDetail();
            return;
        case "Button (btn_yes)":
            // The HUD is restored only when a callback is set; the callback receives true.
            if (m_OnButton != null) {
                RestoreHUD();
                m_OnButton(this, true);
            }
            return;
        case "Button (btn_no)":
            {
                OnBackButton();
                return;
            }
        case "Button Enhance":
            {
                // The enhancement tree is parented to this screen at zero scale and 1500 units
                // below. Its close callback destroys it.
                var treeObject = Instantiate(Resources.Load("UI/Prefabs/SoulBoard/UI_UnitEnhanceTree")) as GameObject;
                treeObject.transform.parent = transform;
                treeObject.transform.localScale = Vector3.zero;
                treeObject.transform.localPosition = new Vector3(0, -1500, 0);
                var tree = treeObject.GetComponent<UI_UnitEnhanceTree>();
                tree.m_OnClose = () =>
                {
                    Destroy(tree.gameObject);
                };
                return;
            }
        }

        // "Button Story N" opens talk event N by name, but only when N parses as an integer and is
        // below the event count.
        if (buttonObj.name.Contains("Button Story "))
        {
            int index = 0;
            string indexText = buttonObj.name.Replace("Button Story ", "");
            if (Int32.TryParse(indexText, out index))
            {
                var talkEvents = m_Unit.Card.talkEvents;
                if (index < talkEvents.Count)
                {
                    Singleton<UIManager>.I.CommonUI.OpenTalk(talkEvents[index].name, this.gameObject, (Action)null);
                }
            }
        }
    }

    /// <summary>
    /// Reports false to the callback and unloads this screen's resources. The callback is then
    /// cleared, so the HUD is restored and the callback fires once per open.
    /// </summary>
    public void OnBackButton()
    {
        if (m_OnButton != null) {
            RestoreHUD();
            m_OnButton(this, false);
        }
        if (Singleton<ResourceManager>.IsValid())
        {
            Singleton<ResourceManager>.I.Unload(this);
        }
        m_OnButton = null;
    }

    /// <summary>
    /// True while the page UI is visible. Both image tap handlers flip it, so zooming one image and
    /// tapping the other zooms that one out.
    /// </summary>
    private bool m_isShowedPageObj = true;
    /// <summary>
    /// Zoom-in hides the page UI and tweens the full art to the origin at scale 1 over 0.5 s;
    /// zoom-out tweens it back to the base pose.
    /// </summary>
    private void OnClickFullImage(GameObject buttonObj)
    {
        if (m_isShowedPageObj)
        {
            HidePageObj();

            // 位置
            iTween.MoveTo(m_TextureFullChara.gameObject, iTween.Hash("position", Vector3.zero, "islocal", true, "time", 0.5f));
            // 拡大
            iTween.ScaleTo(m_TextureFullChara.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.5f));
        }
        else
        {
            ShowPageObj();

            // 位置
            iTween.MoveTo(m_TextureFullChara.gameObject, iTween.Hash("position", baseLocalPosCharaFullImage, "islocal", true, "time", 0.5f));
            // 拡大
            iTween.ScaleTo(m_TextureFullChara.gameObject, iTween.Hash("scale", baseLocalScaleCharaFullImage, "time", 0.5f));
        }
    }

    /// <summary>
    /// The swap button hides on every tap and reappears only when the zoom-out finishes, so it
    /// can't be used while zoomed in. Zoom-in plays the Compose voice for evolved cards. Only the
    /// special texture that is currently active gets tweened. The frame moves with the art and
    /// fades through an added TweenAlpha, from 1 to 0 in and from 0 to 1 out.
    /// </summary>
    private void OnClickEvolImage(GameObject buttonObj)
    {
        TweenAlpha tweenAlpha = null;

        HideChangeEvolImageBtn();

        if (m_isShowedPageObj)
        {
            // ボイス再生
            if (m_isEvolved)
            {
                StartCoroutine(Singleton<SoundManager>.I.LoadAsyncVoice(m_Unit.Card.cardId, SoundManager.VoiceType.Compose,
                (AssetModel a) =>
                {
                    Singleton<SoundManager>.I.PlayVoice(m_Unit.Card.cardId, SoundManager.VoiceType.Compose);
                }));
            }

            HidePageObj();

            if (m_TextureSpecialChara.isActiveAndEnabled)
            {
                // 位置
                iTween.MoveTo(m_TextureSpecialChara.gameObject, iTween.Hash("position", Vector3.zero, "islocal", true, "time", 0.5f));
                // 拡大
                iTween.ScaleTo(m_TextureSpecialChara.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.5f));
            }
            if (m_TextureSpecialChara2.isActiveAndEnabled)
            {
                // 位置
                iTween.MoveTo(m_TextureSpecialChara2.gameObject, iTween.Hash("position", Vector3.zero, "islocal", true, "time", 0.5f));
                // 拡大
                iTween.ScaleTo(m_TextureSpecialChara2.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.5f));
            }

            // 位置
            iTween.MoveTo(m_TextureSpecialFrame.gameObject, iTween.Hash("position", Vector3.zero, "islocal", true, "time", 0.5f, "oncomplete", "OnCompleteFrameZoomIn", "oncompletetarget", this.gameObject));
            // 拡大
            iTween.ScaleTo(m_TextureSpecialFrame.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.5f));

            // 透明化
            tweenAlpha = m_TextureSpecialFrame.gameObject.AddComponent<TweenAlpha>();
            tweenAlpha.from = 1.0f;
            tweenAlpha.to = 0.0f;
            tweenAlpha.duration = 0.5f;
        }
        else
        {
            ShowPageObj();

            if (m_TextureSpecialChara.isActiveAndEnabled)
            {
                // 位置
                iTween.MoveTo(m_TextureSpecialChara.gameObject, iTween.Hash("position", baseLocalPosCharaSpecialImage, "islocal", true, "time", 0.5f));
                // 拡大
                iTween.ScaleTo(m_TextureSpecialChara.gameObject, iTween.Hash("scale", baseLocalScaleCharaSpecialImage, "time", 0.5f));
            }
            if (m_TextureSpecialChara2.isActiveAndEnabled)
            {
                // 位置
                iTween.MoveTo(m_TextureSpecialChara2.gameObject, iTween.Hash("position", baseLocalPosCharaSpecialImage, "islocal", true, "time", 0.5f));
                // 拡大
                iTween.ScaleTo(m_TextureSpecialChara2.gameObject, iTween.Hash("scale", baseLocalScaleCharaSpecialImage, "time", 0.5f));
            }

            // 位置
            iTween.MoveTo(m_TextureSpecialFrame.gameObject, iTween.Hash("position", baseLocalPosCharaSpecialImage, "islocal", true, "time", 0.5f, "oncomplete", "OnCompleteFrameZoomOut", "oncompletetarget", this.gameObject));
            // 拡大
            iTween.ScaleTo(m_TextureSpecialFrame.gameObject, iTween.Hash("scale", baseLocalScaleCharaSpecialImage, "time", 0.5f));

            // 透明化
            tweenAlpha = m_TextureSpecialFrame.gameObject.AddComponent<TweenAlpha>();
            tweenAlpha.from = 0.0f;
            tweenAlpha.to = 1.0f;
            tweenAlpha.duration = 0.5f;
        }
    }

    /// <summary>
    /// Pins the final alpha and removes the added TweenAlpha, so the next tap adds a fresh one.
    /// </summary>
    private void OnCompleteFrameZoomIn()
    {
        m_TextureSpecialFrame.alpha = 0.0f;
        Destroy(m_TextureSpecialFrame.gameObject.GetComponent<TweenAlpha>());
    }

    /// <summary>
    /// Also brings back the swap button that OnClickEvolImage hid.
    /// </summary>
    private void OnCompleteFrameZoomOut()
    {
        m_TextureSpecialFrame.alpha = 1.0f;
        Destroy(m_TextureSpecialFrame.gameObject.GetComponent<TweenAlpha>());

        ReqShowChangeEvolImageBtn();
    }

    /// <summary>
    /// Swaps which of the two special textures is active. It copies the visible one's position and
    /// scale first, so the swap keeps the current zoom state.
    /// </summary>
    private void OnClickChangeEvolImage(GameObject buttonObj)
    {
        if (!m_Unit.Card.HasPrevCardId)
        {
            return;
        }

        bool isSpecialCharaDisplayed = m_TextureSpecialChara.isActiveAndEnabled;
        if (isSpecialCharaDisplayed)
        {
            m_TextureSpecialChara2.transform.localPosition = m_TextureSpecialChara.transform.localPosition;
            m_TextureSpecialChara2.transform.localScale = m_TextureSpecialChara.transform.localScale;

            m_TextureSpecialChara.gameObject.SetActive(false);
            m_TextureSpecialChara2.gameObject.SetActive(true);
        }
        else
        {
            m_TextureSpecialChara.transform.localPosition = m_TextureSpecialChara2.transform.localPosition;
            m_TextureSpecialChara.transform.localScale = m_TextureSpecialChara2.transform.localScale;

            m_TextureSpecialChara.gameObject.SetActive(true);
            m_TextureSpecialChara2.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the button only when an evolved card has a previous card, which is when two evol
    /// images can exist.
    /// </summary>
    private void ReqShowChangeEvolImageBtn()
    {
        // 2つあるときに切り替えボタンを表示
        if (m_isEvolved && m_Unit.Card.HasPrevCardId)
        {
            m_ButtonChageEvolImage.gameObject.SetActive(true);
        }
    }

    private void HideChangeEvolImageBtn()
    {
        m_ButtonChageEvolImage.gameObject.SetActive(false);
    }

    void OnDrag(UIButtonDragMessage button)
    {
        // A drag across the full screen width maps to 360 degrees; for example, 270 px on a 1080
        // px wide screen gives 90.
        float angle = 360 * (button.Direction.x / Singleton<UIManager>.I.ScreenWidth);
        CharacterRotate(angle);
    }

    private void CharacterRotate(float angle)//-360<=angle<=360)
    {
    }

    private void OnShortTap(UIButtonShortTapMessage button)
    {
        CharacterEmotion();
    }

    private void CharacterEmotion()
    {
    }

    /// <summary>
    /// The parameterless overload is the one subscribed to onStart; it reads the currently centered
    /// child.
    /// </summary>
    void OnCenterOfChild()
    {
        OnCenterOfChild(m_UICenterOfChild.centeredObject);
    }

    /// <summary>
    /// For example, "Page Skill" parses to Skill: the full art tweens to x=-1000 and the special
    /// art to the center over 1 s. The left arrow shows when the index is above 0, and the right
    /// arrow when it is below the icon count minus 1. With two icons, Param shows only the right
    /// arrow and Skill only the left. A name whose suffix isn't a Page name makes Enum.Parse throw.
    /// </summary>
    void OnCenterOfChild(GameObject centeredObject)
    {
        if (centeredObject.name.Contains("Page "))
        {
            string typeText = centeredObject.name.Replace("Page ", "");
            Page pageType = (Page)Enum.Parse(typeof(Page), typeText);
            switch (pageType)
            {
            case Page.Param:
                iTween.MoveTo(m_AnchorImageFull, iTween.Hash("position", Vector3.zero, "islocal", true, "time", 1));
                iTween.MoveTo(m_AnchorImageSpecial, iTween.Hash("position", Vector3.right * 1000, "islocal", true, "time", 1));
                break;
            case Page.Skill:
                iTween.MoveTo(m_AnchorImageFull, iTween.Hash("position", Vector3.left * 1000, "islocal", true, "time", 1));
                iTween.MoveTo(m_AnchorImageSpecial, iTween.Hash("position", Vector3.zero, "islocal", true, "time", 1));
                break;
            }
            m_SpriteArrowL.gameObject.SetActive((int)pageType > 0);
            m_SpriteArrowR.gameObject.SetActive((int)pageType < m_SpritePageIcons.Count - 1);

            foreach (var view in m_SpritePageIcons.Select((v, i) => new { v, i }))
            {
                view.v.spriteName = view.i == (int)pageType ? "img_dot_on" : "img_dot_off";
            }
        }
    }

    /// <summary>
    /// Snaps instead of tweening, and stops running anchor tweens first. The argument only has to
    /// be a page object; the page itself comes from lastCenterdObject, saved in OnDisable.
    /// </summary>
    void OnCenterOfChildImmediate(GameObject centeredObject)
    {
        if (centeredObject.name.Contains("Page "))
        {
            iTween.Stop(m_AnchorImageFull);
            iTween.Stop(m_AnchorImageSpecial);
            string typeText = lastCenterdObject.name.Replace("Page ", "");
            Page pageType = (Page)Enum.Parse(typeof(Page), typeText);
            switch (pageType)
            {
            case Page.Param:
                m_AnchorImageFull.transform.localPosition = Vector3.zero;
                m_AnchorImageSpecial.transform.localPosition = Vector3.right * 1000;
                break;
            case Page.Skill:
                m_AnchorImageFull.transform.localPosition = Vector3.left * 1000;
                m_AnchorImageSpecial.transform.localPosition = Vector3.zero;
                break;
            }
            m_SpriteArrowL.gameObject.SetActive((int)pageType > 0);
            m_SpriteArrowR.gameObject.SetActive((int)pageType < m_SpritePageIcons.Count - 1);

            foreach (var view in m_SpritePageIcons.Select((v, i) => new { v, i }))
            {
                view.v.spriteName = view.i == (int)pageType ? "img_dot_on" : "img_dot_off";
            }
        }
    }

    void OnClickChara(string imgTypeName)
    {

    }

    /// <summary>
    /// Hide and show keep m_isShowedPageObj in step with the page anchor, which the zoom handlers
    /// rely on.
    /// </summary>
    void HidePageObj()
    {
        m_isShowedPageObj = false;
        m_AnchorPageObj.SetActive(false);
    }
    void ShowPageObj()
    {
        m_isShowedPageObj = true;
        m_AnchorPageObj.SetActive(true);
    }

    /// <summary>
    /// Same as the page toggles, but also closes or opens the bottom menu.
    /// </summary>
    private void HideUIObj()
    {
        HidePageObj();
        Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
    }
    private void ShowUIObj()
    {
        ShowPageObj();
        Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
    }
}
