/*
 * Drives a 3D skill-tree board for one unit. Open creates the menu and starts an asset load; when
 * the assets arrive it builds the start gem and background circles, then asks the server for the
 * skill tree and spawns an item and a floating label for each shown skill, linking each item to
 * its predecessor. Learning goes through RequestLearnSkill, which replaces the cached skills,
 * player stock and unit, then checks again whether any item can be learned now. Update pulses the
 * items, feeds zoom and camera position to the labels, and aims the camera at the board or, during
 * the limit-break sequence, at the lead bullet. That sequence is a chain of iTween callbacks
 * guarded by isPlayingLimitBreak, which also blocks pinch zoom and scroll presses.
 */
using App.Network;
using UnityEngine;
using System.Collections.Generic;

public class UI_UnitEnhanceTree : UIController
{
    /// <summary>
    /// Parent of the menu and the camera handed to each label; it is not the camera that pinch zoom
    /// moves.
    /// </summary>
    [SerializeField] private UnityEngine.Camera m_2DCamera;
    [SerializeField] private UnityEngine.Camera m_CharaCamera;
    /// <summary>
    /// Container that scales in from zero in Open and parents the start gem, skill items and
    /// limit-break bullets; its UIScrollView is switched off while the limit-break sequence plays.
    /// </summary>
    [SerializeField] private UIPanel m_ItemList;
    /// <summary>
    /// Camera whose local z is the zoom distance, clamped by OnPinch to
    /// m_TestZoomMinZ..m_TestZoomMaxZ; it is also passed to every item's Setup and aimed at
    /// lookPosition each frame.
    /// </summary>
    [SerializeField] private UnityEngine.Camera m_Camera;
    [SerializeField] private GameObject m_StartGem;
    /// <summary>
    /// Anchor that root skills (prevNo 0) draw their link to.
    /// </summary>
    [SerializeField] private UISprite m_SpriteCenter;

    [HideInInspector]
    public UnitModel.Param m_Unit = new UnitModel.Param();
    /// <summary>
    /// Kept in server order minus filtered skills, and getAutoLevelUpItem scans in this order, so
    /// the earliest learnable entry wins.
    /// </summary>
    public List<UI_UnitEnhanceTreeItem> m_UnitEnhanceTreeItems = new List<UI_UnitEnhanceTreeItem>();
    /// <summary>
    /// One label per item, parented under labelRoot rather than the scrolling list.
    /// </summary>
    private List<UI_UnitEnhanceTreeItemLabel> m_UnitEnhanceTreeItemLabels = new List<UI_UnitEnhanceTreeItemLabel>();

    /// <summary>
    /// The four fields below are filled together by a successful RequestSkillTreeList; m_Skills and
    /// m_CardDetail are refreshed again after each learn.
    /// </summary>
    public List<SkillTreeListModel.Skill> m_Skills = new List<SkillTreeListModel.Skill>();
    public DeckUserCardDetailModel.CardDetail m_CardDetail = new DeckUserCardDetailModel.CardDetail();
    public List<SkillTreeListModel.ExceedCost> m_ExceedCosts = new List<SkillTreeListModel.ExceedCost>();
    public SkillTreeListModel.ExceedAddParam m_ExceedAddParam = new SkillTreeListModel.ExceedAddParam();

    public float m_TestPinchThreshold = 1.0f;
	
	/// <summary>
	/// Spread factor applied to circle scale, limit-break gem positions and skill positions. The
	/// first two are multiplied in place, so each pass compounds: two passes give 1.333 × 1.333 ≈
	/// 1.777.
	/// </summary>
	private float baseScale = 1.333f;
	
    public System.Action m_OnClose = null;
    public GameObject m_StartItem;
    public LimitBreakGem m_StartItemComponent;
    /// <summary>
    /// Four gem slots. UpdateLimitBreakGems marks the first exceedCnt as valid, and the limit-break
    /// sequence targets slot exceedCnt - 1.
    /// </summary>
    public LimitBreakGem[] limitBreakGems = new LimitBreakGem[4];
	public UITexture[] bgCircles=new UITexture[4];
	
	public Material[] closeMaterials=new Material[7];
	public Material[] openMaterials=new Material[7];

    public UI_UnitEnhanceTreeMenu m_Menu = null;
    public static Color stockStringColor = new Color(107.0f / 255.0f, 85.0f / 255.0f, 52.0f / 255.0f);
    public UIScrollView m_uiScrollView;
    public UIPanel m_uiScrollViewPanel;
    public GameObject labelRoot;

    void Awake()
    {
        // The pinch event is static, so this handler must be removed in OnDestroy or the event
        // would keep calling a destroyed component.
        Gesture.onPinchE += OnPinch;
    }
    void OnDestroy()
    {
        Gesture.onPinchE -= OnPinch;
        if (m_Menu != null)
        {
            Destroy(m_Menu.gameObject);
            m_Menu = null;
        }
        foreach(var uni in m_UnitEnhanceTreeItems)
        {
            Destroy(uni.gameObject);
        }
        m_UnitEnhanceTreeItems.Clear();
        DestroySimpleTalk();
        DestroyFinger(true);
        // The ResourceManager singleton may already be gone during shutdown, so the unload is
        // skipped rather than creating or touching a missing instance.
        if (Singleton<ResourceManager>.IsValid())
        {
            Singleton<ResourceManager>.I.Unload(this);
        }
        m_OnClose = null;
    }
    private UI_SimpleTalk m_SimpleTalk;
    private UI_Finger m_Finger;
    /// <summary>
    /// Drives the item pulse in Update; Open resets it to zero.
    /// </summary>
    private float timer = 0.0f;
    
    [SerializeField]
    private List<Texture2D> bgTextures;

    public void Open(Player chara, UnitModel.Param unit)
    {
		
        // Dragging stays off until the skill items exist; the skill-list callback switches it back
        // on.
        m_uiScrollView.enabled = false;
        
        // The menu is created now but kept inactive until the skill list arrives and Open is
        // called on it.
        m_Menu = ((GameObject)Instantiate(Resources.Load("UI/Prefabs/SoulBoard/UI_UnitEnhanceTreeMenu"))).GetComponent<UI_UnitEnhanceTreeMenu>();
        m_Menu.transform.parent = m_2DCamera.transform;
        m_Menu.transform.localPosition = Vector3.zero;
        m_Menu.transform.localRotation = Quaternion.identity;
        m_Menu.transform.localScale = Vector3.one;
        m_Menu.gameObject.SetActive(false);

        m_Unit = unit;
        iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one, "time", 0.5f));

        // The list starts at zero scale and grows over the same 0.5 s as the root.
        m_ItemList.transform.localScale = Vector3.zero;
        iTween.ScaleTo(m_ItemList.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.5f));

		
        // Every path here must finish loading before the callback runs, because the limit-break
        // effects are later taken synchronously from ResourceManager.Load. The unit's compose
        // voice is appended last.
        List<string> assetPaths = new List<string>();
        assetPaths.Add(AssetModel.SoulBoard.GetAssetPath("AgiGem_v2"));
        assetPaths.Add(AssetModel.SoulBoard.GetAssetPath("AtkGem_v2"));
        assetPaths.Add(AssetModel.SoulBoard.GetAssetPath("ComboGem_v2"));
        assetPaths.Add(AssetModel.SoulBoard.GetAssetPath("DefGem_v2"));
        assetPaths.Add(AssetModel.SoulBoard.GetAssetPath("gem"));
        assetPaths.Add(AssetModel.SoulBoard.GetAssetPath("HitGem_v2"));
        assetPaths.Add(AssetModel.SoulBoard.GetAssetPath("HPGem_v2"));
        assetPaths.Add(AssetModel.SoulBoard.GetAssetPath("LimitBreakBullet"));
        assetPaths.Add(AssetModel.SoulBoard.GetAssetPath("LimitBreakBurst"));
        assetPaths.Add(AssetModel.SoulBoard.GetAssetPath("LimitBreakGem"));
        assetPaths.Add(AssetModel.SoulBoard.GetAssetPath("SkillGem_v2"));
        assetPaths.Add(AssetModel.SoulBoard.GetAssetPath("SPGem_v2"));
		assetPaths.Add(SoundManager.GetAssetVoicePath(m_Unit.Card.cardId, SoundManager.VoiceType.Compose));

        // Loading is asynchronous, so the lines after this run first; UpdateLimitBreakGems
        // therefore sees the unit passed to Open before any server data arrives.
        LoadResources(assetPaths,chara,unit);

        timer = 0.0f;

        UpdateLimitBreakGems();
    }

    private void SetupBGCircles(CardModel.Param card)
    {
        // The circles are rescaled in place on every call, so calling this again enlarges them
        // again.
        foreach(var bgCircle in bgCircles)
        {
			bgCircle.transform.localScale*=baseScale;
        }

        if(bgTextures != null)
        {
            var bgtex = bgTextures[card.evolveStep];
            foreach(var bgCircle in bgCircles)
            {
				bgCircle.mainTexture = bgtex;
            }
        }

    }
    /// <summary>
    /// On a load error the dialog either retries with the same arguments (Yes) or leaves for the
    /// fatal scene (No); the board is built only after a load that reports no error.
    /// </summary>
    void LoadResources(List<string> paths, Player chara,UnitModel.Param unit)
    {
        Singleton<ResourceManager>.I.LoadAsyncRequest(paths, this, (assets) =>
		{
			if (assets.Error != App.Network.Error.None)
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error, (s) =>
				{
					if (s == Dialog.Result.Yes)
					{
						LoadResources(paths,chara,unit);
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}
		
            // 開始石
            m_StartItem = Instantiate(m_StartGem) as GameObject;
            m_StartItem.transform.parent = m_ItemList.transform;
            m_StartItem.transform.localScale = Vector3.zero;
            m_StartItem.transform.localPosition = Vector3.zero;
            // The start gem is handed this tree so it can reach the board; it pops in from zero
            // with an overshoot ease.
            m_StartItemComponent = m_StartItem.GetComponent<LimitBreakGem>();
            m_StartItemComponent.init(this);
            iTween.ScaleTo(m_StartItem.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.5f, "easetype", iTween.EaseType.easeOutBack));
            
            foreach (var item in limitBreakGems)
            {
                // Gem positions are pushed outward by the same factor as the circles so the gems
                // stay on the scaled rings.
                item.transform.localPosition *= baseScale;
            }
            
            SetupBGCircles(unit.Card);
            
            
            SkillTreeListSendParam sendParam = new SkillTreeListSendParam();
            // The skill tree is requested for the unit's ucId.
            sendParam.ucId = m_Unit.ucId;
            RequestSkillTreeList(sendParam, () =>
            {
	            // If this object was destroyed while the request was pending, Unity's overloaded
	            // null check is true and nothing is built.
	            if (m_ItemList == null)
	                return;
					
	            m_Menu.gameObject.SetActive(true);
	            m_Menu.Open(this,chara,unit, m_2DCamera);
	            foreach (var skill in m_Skills)
	            {
	                // 装備可能じゃないスキルは出さない
	                if (skill.learnStatus == 0 && m_Unit.Card.excludeFlag != 0)
	                    continue;
	                    var item = ((GameObject)Instantiate(Resources.Load("UI/Prefabs/SoulBoard/UI_UnitEnhanceTreeItem"))).GetComponent<UI_UnitEnhanceTreeItem>();
	                    item.transform.parent = m_ItemList.transform;

	                    item.transform.localScale = Vector3.zero;
	                    // Server positions are scaled by 0.9 × 1.333 ≈ 1.2, so pos (100, 0, 0)
	                    // lands at about (119.97, 0, 0).
	                    item.transform.localPosition = skill.pos * 0.9f  * baseScale;
	                    item.m_ParentTree = this;
	                    // Clicking an item opens its detail in the menu, passing false as the
	                    // second argument.
	                    item.m_OnClick = (_item) => {
	                        m_Menu.OpenDetail(_item, false);
	                    };
	                    item.Setup(skill,m_Camera);
	                    m_UnitEnhanceTreeItems.Add(item);

	                    var label = ((GameObject)Instantiate(Resources.Load("UI/Prefabs/SoulBoard/UI_UnitEnhanceTreeItemLabel"))).GetComponent<UI_UnitEnhanceTreeItemLabel>();
	                    // The label sits outside the scrolling list and follows its item through
	                    // the parent and parentCamera references set below.
	                    label.transform.parent = labelRoot.transform;
	                    label.transform.localPosition = Vector3.zero;
	                    label.transform.localScale = Vector3.one;
	                    item.m_Label = label;

	                    label.parentCamera = m_2DCamera;
	                    label.parent = item;
	                    label.text.text = skill.effectTypeName;
	                    m_UnitEnhanceTreeItemLabels.Add(label);
	            }

	                // Links are made only after every item exists, so a predecessor listed later
	                // is still found. prevNo 0 links to the centre sprite, a positive prevNo links
	                // to the item whose no matches, and a negative prevNo makes no link. If the
	                // predecessor was filtered out, no link is set.
	                foreach (var item in m_UnitEnhanceTreeItems)
	                {
	                    if (item.m_Skill.prevNo == 0)
	                    {
	                        item.SetPrevPoint(m_SpriteCenter.transform);
	                    }
	                    else if(item.m_Skill.prevNo >= 0)
	                    {
	                        var prev = m_UnitEnhanceTreeItems.Find(i => i.m_Skill.no == item.m_Skill.prevNo);
	                        if (prev != null)
	                        {
	                            item.SetPrevItem(prev);
	                        }
	                    }
	                }

	                // Staggered appear: item k starts after k × 0.01 s and takes 0.2 s, so the
	                // 50th item (k = 49) starts at 0.49 s. Each line is flattened to zero height
	                // first, and iTween calls OnCompleteAppear on the item when its scale
	                // finishes.
	                int idx = 0;
	                foreach (var item in m_UnitEnhanceTreeItems)
	                {
	                    item.transform.localScale = Vector3.zero;
	                    item.m_SimpleLine.transform.localScale = new Vector3(1.0f, 0.0f, 1.0f);
	                    iTween.ScaleTo(item.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.2f, "delay", idx * 0.01f, "oncomplete", "OnCompleteAppear"));
	                    ++idx;
	                }
					
	                m_uiScrollView.enabled = true;
					
	                // The start gem's state shows whether any item can be learned right now.
	                if(getAutoLevelUpItem()==null)
	                {
	                    m_StartItemComponent.ChangeState(false);
	                }
	                else
	                {
	                    m_StartItemComponent.ChangeState(true);
	                }
					
	                // 2回目(強化モード)
	                if (!Singleton<GlobalDataManager>.I.m_Tutorial.IsSoulBoradEnd()
	                   && Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("unit_soulboard_start")
	                   && !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("unit_soulboard_learn_start")
	                   )
	                {
	                    m_SimpleTalk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
	                    UI_SimpleTalk.OpenInfo info = new UI_SimpleTalk.OpenInfo();

	                    UI_SimpleTalk.PageInfo firstPage = new UI_SimpleTalk.PageInfo();
								
	                    firstPage.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_SOUL_ENHANCE_1);
	                    firstPage.SetCharacter(20600000);

	                    info.m_PageInfos.Add(firstPage);
						
	                    if(m_StartItemComponent.isValid)
	                    {
	                        var secondPage = new UI_SimpleTalk.PageInfo();
	                        secondPage.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_SOUL_ENHANCE_2);
	                        secondPage.SetCharacter(20600000);

	                        info.m_PageInfos.Add(secondPage);
	                    }


	                    m_SimpleTalk.Open(info, new System.Action(() => {
											
	                        if(m_StartItemComponent.isValid)
	                        {
	                            Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("unit_soulboard_learn_start");
	                        }
	                        DestroySimpleTalk();
	                        CreateFinger();
	                    }));
	                }
            });
        }, true, false, true);
    }

    /// <summary>
    /// Any existing talk is destroyed first, so at most one exists; the new one is stored in
    /// m_SimpleTalk and also returned.
    /// </summary>
    private UI_SimpleTalk CreateSimpleTalk(GameObject parent)
    {
        DestroySimpleTalk();

        var go = Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
        go.transform.parent = parent.transform;
        go.transform.localScale = Vector3.one;
        m_SimpleTalk = go.GetComponent<UI_SimpleTalk>();

        return m_SimpleTalk;
    }

    private void DestroySimpleTalk()
    {
        if (m_SimpleTalk != null)
        {
            Destroy(m_SimpleTalk.gameObject);
            m_SimpleTalk = null;
        }
    }

    /// <summary>
    /// Height is dropped and the clip offset is moved opposite to the root, so the visible region
    /// follows. Example: (120, 40, 5) sets localPosition (120, 0, 5) and clipOffset (-120, 0).
    /// </summary>
    public void FocusPosition(Vector3 position)
    {
        position.y = 0.0f;
        transform.localPosition = position;
        m_uiScrollViewPanel.clipOffset = new Vector2(-position.x, -position.y);
    }

    /// <summary>
    /// Refreshes every item, the gem validity and the unit's passive skills from the current
    /// m_Unit; call it after m_Unit or the skill states change.
    /// </summary>
    public void UpdateViewAll()
    {
        foreach(var item in m_UnitEnhanceTreeItems)
        {
            item.UpdateView();
        }
        UpdateLimitBreakGems();
        
        m_Unit.SetupPassiveSkill();
    }

    private void UpdateLimitBreakGems()
    {
        // A nonzero excludeFlag hides all four gems. Otherwise all are shown and the first
        // exceedCnt are valid: exceedCnt 2 makes slots 0 and 1 valid and 2 and 3 not, and any
        // count of 4 or more makes all valid.
        if(m_Unit.Card.excludeFlag!=0)
        {
            foreach(var item in limitBreakGems)
            {
                item.gameObject.SetActive(false);
            }
        }
        else
        {
            int gemIndex=0;
            foreach(var item in limitBreakGems)
            {
                item.gameObject.SetActive(true);
                if (gemIndex < m_Unit.Card.exceedCnt)
                {
                    item.isValid = true;
                }
                else
                {
                    item.isValid = false;
                    
                }
                ++gemIndex;
            }
        }

    }

    /// <summary>
    /// Closes the menu and then notifies the owner; this object itself is not destroyed here.
    /// </summary>
    public void Close()
    {
        m_Menu.Close();
        
        if (m_OnClose != null)
        {
            m_OnClose();
        }
        
    }

    // 抜けスキルリスト取得
    private void RequestSkillTreeList(SkillTreeListSendParam sendParam, System.Action onComplete)
    {
        Singleton<NetworkManager>.I.Request<SkillTreeListSendParam, SkillTreeListModel>(SkillTreeListModel.URL, sendParam, (ret) => {
            switch (ret.Error) {
            case Error.None:
                m_Skills = ret.result.skillTree;
                m_CardDetail = ret.result.cardDetail;
                m_ExceedCosts = ret.result.exceedCost;
                m_ExceedAddParam = ret.result.exceedAddParam;
                if (onComplete != null)
                { onComplete(); }
                break;
            default:
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (s) => {
                    if (s == Dialog.Result.Yes) {
                        RequestSkillTreeList(sendParam, onComplete);
                    }
                    else {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
                break;
            }
        }, string.Empty);
    }

    // スキルを習得するリクエスト
    public void RequestLearnSkill(SkillTreeLearnSkillSendParam sendParam, System.Action<bool> onComplete)
    {
        // The frontal collider blocks input while the request is open. It is cleared on success,
        // when an OK error dialog is dismissed, and after the purchase screen closes or purchase
        // is declined. A retry sets it again, and the fatal branch leaves the scene.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        Singleton<NetworkManager>.I.Request<SkillTreeLearnSkillSendParam, SkillTreeLearnSkillModel>(SkillTreeLearnSkillModel.URL, sendParam, (ret) => {
            switch (ret.Error) {
            case Error.None:
                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                m_Skills = ret.result.skillTree;
                Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
                Singleton<GlobalDataManager>.I.m_Player.stockCards = ret.result.cards;
                Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
                // The local deck number is saved before status is overwritten, then written back
                // if the server's value differs, so the deck number never changes through this
                // request.
                int newDeckNo = Singleton<GlobalDataManager>.I.m_Player.status.deckNo;
                Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;

                // 何故かサーバーから戻ってくるデッキ番号がたまにおかしくなる job制御側のバグ?
                if(newDeckNo != Singleton<GlobalDataManager>.I.m_Player.status.deckNo)
                {
                    Singleton<GlobalDataManager>.I.m_Player.status.deckNo = newDeckNo;
                }
								
                // The unit is looked up again after RefreshDecks so it carries the new server
                // state; if the unit is not in the current deck, Find yields null and m_Unit
                // becomes null.
                m_Unit = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units.Find(delegate(UnitModel.Param uni) {
                    return uni.UcId == m_Unit.UcId;
                });

                
                m_CardDetail = ret.result.cardDetail;
                if (Singleton<OutGameManager>.IsValid())
                {
                    Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
                }
				
                if(getAutoLevelUpItem()==null)
                {
                    m_StartItemComponent.ChangeState(false);
                }
                else
                {
                    m_StartItemComponent.ChangeState(true);
                }
				
                if (onComplete != null)
                { onComplete(true); }
                break;

            // These skill errors show an OK dialog and report false; the cached data stays
            // unchanged and nothing is retried.
            case Error.ERR_SKILL_NOT_FOUND_CARD:
            case Error.ERR_SKILL_UPDATE_ERROR:
            case Error.ERR_SKILL_LEARN_SKILL:
            case Error.ERR_SKILL_NOT_LEARN:
            case Error.ERR_SKILL_NOT_ENOUGH_SOUL:
            case Error.ERR_SKILL_NOT_ENOUGH_ITEM:
            case Error.ERR_SKILL_LEARN_USE_CRYSTAL:

                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (r) => {
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    if (onComplete != null)
                    { onComplete(false); }
                });
                break;
            // A crystal shortage offers a purchase. The purchase screen reports false when it
            // closes, whether or not anything was bought, so the caller must start the learn again
            // itself.
            case Error.ERR_CRYSTAL_NOT_ENOUGH:
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY), (s) =>
                {
                    if (s == Dialog.Result.Yes) {
                        var go = Instantiate(Resources.Load("UI/Prefabs/UI_Purchase")) as GameObject;
                        go.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
                        go.transform.localScale = Vector3.one;
                        go.transform.localPosition = Vector3.zero;
                        UI_Purchase purchase = go.GetComponent<UI_Purchase>();
                        purchase.m_OnClose = (bool bPurchased) => {
                            Destroy(purchase.gameObject);
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            if (onComplete != null)
                            { onComplete(false); }
                        };
                    }
                    else {
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        if (onComplete != null)
                        { onComplete(false); }
                    }
                }, false);
                break;

            default:
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (s) => {
                    if (s == Dialog.Result.Yes) {
                        RequestLearnSkill(sendParam, onComplete);
                    }
                    else {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
                break;
            }
        }, string.Empty);
    }

    // ピンチ処理
    private void OnPinch(PinchInfo info)
    {
        // Zoom is frozen while the limit-break camera is running.
        if (isPlayingLimitBreak)
        { return; }

        float magnitude = info.magnitude;
        float norm = magnitude / Screen.width;
        // The step is the pinch magnitude as a fraction of screen width times the full zoom range,
        // negated. Example: magnitude 100 on a 1000-pixel screen gives 0.1 × 1550 = 155, so z
        // moves from -800 to -955; the result is clamped to -1850..-300.
        float threshold = (m_TestZoomMaxZ - m_TestZoomMinZ) * norm * -1.0f;

        float preDistance = m_Camera.transform.localPosition.z;
        float nextDistance = Mathf.Clamp(preDistance + threshold, m_TestZoomMinZ, m_TestZoomMaxZ);
        Vector3 position = m_Camera.transform.localPosition;
        position.z = nextDistance;
        m_Camera.transform.localPosition = position;
    }
	
	/// <summary>
	/// Declared after OnPinch but read by it; a field's position in the class does not matter in
	/// C#.
	/// </summary>
	private float m_TestZoomMaxZ = -300.0f;
	private float m_TestZoomMinZ = -1850.0f;

    private Vector3 lookPosition = Vector3.zero;
    void Update()
    {
        timer += Singleton<TimeManager>.I.DeltaTime3D;

        // The pulse has a period of 5 s and an amplitude of 2048: at timer 1.25 s the angle is 90°
        // and a = 2048.
        float a = Mathf.Sin(Mathf.Deg2Rad * ((timer / 5.0f) * 360.0f)) * 512.0f * 4;
        foreach (var item in m_UnitEnhanceTreeItems)
        {
            item.SetDistancePalse(a);
        }

        float max = -300.0f;
        float min = -1400.0f;
        // Maps camera z to a label zoom rate, with -1400 giving 0 and -300 giving 1. The rate is
        // not clamped, so pinching out to -1850 gives (-450 / 1100) ≈ -0.41.
        float t = (m_Camera.transform.localPosition.z - min) / (max - min);
        foreach(var item in m_UnitEnhanceTreeItemLabels)
        {
            item.SetZoomRate(t);
            item.SetLookPos(m_Camera.transform.position);
        }

        // 特殊演出処理以外の場合は追従
        if (!isPlayingLimitBreak)
        {
            // During the limit-break sequence lookPosition is set by OnUpdateLimitBreakCamera1
            // instead.
            lookPosition = transform.position;
        }
        
        // カメラも追従させる
        m_Camera.transform.LookAt(lookPosition);
    }

    // 全部習得処理
    public void FullOpen()
    {
        // Sends one learn request for each item not yet learned, with no crystal use and the
        // crystal count read at send time. Each success marks only its own item as learned. The
        // lines after the loop run as soon as the requests are sent, not after their responses.
        foreach (var item in m_UnitEnhanceTreeItems)
        {
            if (item.m_Skill.LearnStatus == SkillTreeListModel.Skill.LearnStatusIndex.Learned)
                continue;

            SkillTreeLearnSkillSendParam param = new SkillTreeLearnSkillSendParam();
            param.no = item.m_Skill.no;
            param.ucId = m_Unit.ucId;
            param.useCrystalFlag = 0;
            param.nowCrystal = Singleton<GlobalDataManager>.I.m_Player.status.crystal;

            RequestLearnSkill(param, (bLearned) => {
                if (bLearned == false)
                    return;

                item.m_Skill.LearnStatus = SkillTreeListModel.Skill.LearnStatusIndex.Learned;
            });
        }

        m_Unit = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units.Find(delegate(UnitModel.Param uni) {
            return uni.UcId == m_Unit.UcId;
        });

        m_Menu.SetUnit(m_CardDetail,m_Unit);
        UpdateViewAll();
    }
    public void PreviewItem(UI_UnitEnhanceTreeItem item)
    {
        // Hands the item to the menu's preview.
        m_Menu.PreviewItem(item);
    }

    public void OpenLimitBreakDetail()
    { 
    }

    // 拡張ボタンが押された
    void OnPressScroll(GameObject buttonObj)
    {
        // While the board is pressed for dragging, details close and labels shrink; release
        // restores them. Both are ignored during the limit-break sequence.
        if (isPlayingLimitBreak)
        { return; }

        m_Menu.CloseDetails();
        HideLabels();
    }

    void OnReleaseScroll(GameObject buttonObj)
    {
        if (isPlayingLimitBreak)
        { return; }

        ShowLabels();
    }

	void HideLabels(){
        // Sets each label's target scale to 0; ShowLabels sets it back to 1.
        foreach (var item in m_UnitEnhanceTreeItemLabels)
        {
            item.scaleEnd = 0.0f;
        }
	}
	
	void ShowLabels(){
        foreach (var item in m_UnitEnhanceTreeItemLabels)
        {
            item.scaleEnd = 1.0f;
        }
	}
    //限界突破特殊演出関連パラメータ
    private bool isPlayingLimitBreak = false;
    private GameObject limitBreakBurst;
    private GameObject lookTarget;
    private List<GameObject> limitBreakBullets = new List<GameObject>();
    private Vector3 limitBreakEffectStartPos = Vector3.zero;
    private Vector3 limitBreakEffectEndPos = Vector3.zero;
    /// <summary>
    /// Field of view reached at the end of the limit-break zoom, from 60.
    /// </summary>
    private float limitBreakZoomOutStartFov = 16.0f;
    /// <summary>
    /// Counts bullets that have arrived. It is reset after the bullet tweens start, which is still
    /// before any arrives, since the first takes 1 s.
    /// </summary>
    private int bulletHitNum = 0;

    //限界突破演出を再生する
    public void PlayLimitBreakScene(System.Action onComplete)
    {
        // Requires exceedCnt to be at least 1 already, since the target gem is slot exceedCnt - 1:
        // exceedCnt 3 targets slot 2.
        isPlayingLimitBreak = true;
		
		HideLabels();
        m_Menu.gameObject.SetActive(false);
        // The board is recentred and dragging is switched off so the bullets' local paths match
        // what is shown.
        m_ItemList.gameObject.GetComponent<UIScrollView>().enabled = false;
        m_ItemList.transform.localPosition = Vector3.zero;

        limitBreakEffectStartPos = Vector3.zero;
        limitBreakEffectEndPos = limitBreakGems[m_Unit.Card.exceedCnt - 1].transform.localPosition;

        for (int i = 0; i < 5; ++i)
        {
            var bullet = (GameObject)Instantiate(Singleton<ResourceManager>.I.Load(AssetModel.SoulBoard.GetAssetPath("LimitBreakBullet")));
            bullet.transform.parent = m_ItemList.transform;
            bullet.transform.localPosition = Vector3.zero;
            bullet.transform.localScale = Vector3.one;

            Vector3 toEnd = limitBreakEffectEndPos - limitBreakEffectStartPos;
            // Bullet 0 uses angle 0; the others turn a 50-unit forward offset by a random angle of
            // -90..90° around the start-to-gem axis, so their curves fan out around the straight
            // route.
            Vector3 dir = Quaternion.AngleAxis((i == 0 ? 0.0f : UnityEngine.Random.Range(-90.0f, 90.0f)), toEnd.normalized) * (Vector3.forward * 50.0f);

            // Two bent waypoints at one third and two thirds of the way, then the gem itself.
            var points = new Vector3[] {
                limitBreakEffectStartPos + toEnd * 0.33f + dir,
                limitBreakEffectStartPos + toEnd * 0.66f + dir,
                limitBreakEffectEndPos
            };
            // Bullet i waits 0.3 × i s and flies for 1 s, so the fifth (i = 4) arrives at 2.2 s;
            // each arrival calls OnCompleteMoveBullet on this object with the bullet.
            iTween.MoveTo(bullet, iTween.Hash("path", points, "islocal", true, "delay", 0.3f*i, "time", 1.0f, "easetype", iTween.EaseType.easeInQuad, "oncomplete", "OnCompleteMoveBullet", "oncompleteparams", bullet, "oncompletetarget", this.gameObject));
            limitBreakBullets.Add(bullet);
        }

        // The camera tracks the first bullet; after it is destroyed, lookTarget compares equal to
        // null and lookPosition keeps its last value.
        lookTarget = limitBreakBullets[0];
        // The 5 s camera tween finishes the sequence on its own timer, independent of the bullets,
        // passing onComplete through to OnCompleteLimitBreak.
        iTween.ValueTo(gameObject, iTween.Hash(
            "name", "camera1",
            "from", 0.0f, "to", 1.0f, "time", 5.0f, // 時間はてきとーです
            "onupdate", "OnUpdateLimitBreakCamera1",
            "oncomplete", "OnCompleteLimitBreak",
            "oncompleteparams", onComplete));
        bulletHitNum = 0;
    }

    private void OnUpdateLimitBreakCamera1(float value)
    {
        if (lookTarget != null)
        {
            lookPosition = lookTarget.transform.position;
        }
		
        // Example: value 0.5 gives a field of view of (60 + 16) / 2 = 38.
        m_Camera.fieldOfView = Mathf.Lerp(60.0f, limitBreakZoomOutStartFov, value);
    }
	
	private void OnCompleteMoveBullet(GameObject bullet)
    {
        // The count below still advances when the bullet is already gone, so five calls always
        // trigger the burst.
        if(bullet != null)
        {
            Destroy(bullet);
            limitBreakBullets.Remove(bullet);
        }

        bulletHitNum++;
        // The fifth arrival spawns the burst on the target gem and refreshes all views so the new
        // gem shows as valid; earlier arrivals only play a small hit sound.
        if (bulletHitNum == 5)
        {
            limitBreakBurst = (GameObject)Instantiate(Singleton<ResourceManager>.I.Load(AssetModel.SoulBoard.GetAssetPath("LimitBreakBurst")));
            limitBreakBurst.transform.parent = limitBreakGems[m_Unit.Card.exceedCnt - 1].transform;
            limitBreakBurst.transform.localPosition = Vector3.zero;
            limitBreakBurst.transform.localRotation = Quaternion.identity;
            limitBreakBurst.transform.localScale = Vector3.one;
            Singleton<SoundManager>.I.Play(SoundManager.SE.charagacha_lowrare, false, 0f);
			
            UpdateViewAll();
        }
        else
        {	
            Singleton<SoundManager>.I.Play(SoundManager.SE.bow_hit_small, false, 0f);
        }
    }

    private void OnUpdateLimitBreakCamera2(float value)
    {
        // Reverse of the zoom-in: value 0 gives 16 and value 1 gives 60.
        m_Camera.fieldOfView = Mathf.Lerp(limitBreakZoomOutStartFov, 60.0f, value);
    }

    private void OnCompleteLimitBreak(System.Action onComplete)
    {
        // Clearing the flag first hands lookPosition back to Update and re-enables pinch and
        // scroll presses.
        isPlayingLimitBreak = false;
        
        ShowLabels();
        // The field of view is snapped back from 16 to 60 in one step.
        m_Camera.fieldOfView = 60.0f;
        Util.ClearPanelScroll(m_uiScrollViewPanel, Vector3.zero);

        m_ItemList.gameObject.GetComponent<UIScrollView>().enabled = true;
        m_Menu.gameObject.SetActive(true);

        if (onComplete != null)
        {
            onComplete();
        }
    }
	
	
	
    public void AutoLevelUp()
    {
        // Picks the first learnable item; if there is none, nothing happens.
        var item = getAutoLevelUpItem ();
        if(item!=null)
        {
			
            // During the learn stage of the tutorial the pointing finger is removed before the
            // detail opens.
            if (!Singleton<GlobalDataManager>.I.m_Tutorial.IsSoulBoradEnd()
			    && Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("unit_soulboard_learn_start")
			    )
            {
                DestroyFinger(true);
            }
				
            m_Menu.OpenDetail(item, false);
        }
    }
	
    /// <summary>
    /// Returns the first item, in list order, whose predecessor is learned, whose soul and item
    /// costs are covered and whose status is Learnable; the checks short-circuit left to right.
    /// Returns null when none qualify.
    /// </summary>
    public UI_UnitEnhanceTreeItem getAutoLevelUpItem()
    {
        foreach (var item in m_UnitEnhanceTreeItems)
        {
            bool HasAutoLevelUpItem = false;
            HasAutoLevelUpItem = IsPrevItemLearned(item) && IsEnoughSoul(item) && IsEnoughRune(item) && item.m_Skill.LearnStatus == SkillTreeListModel.Skill.LearnStatusIndex.Learnable;
            if(HasAutoLevelUpItem)
            {
                return item;
            }
        }
        return null;
    }

    public bool IsPrevItemLearned(UI_UnitEnhanceTreeItem item)
    {
        // Root items and items whose predecessor was not linked count as having a learned
        // predecessor.
        if (item.m_PrevItem == null) return true;
        // Compares the raw learnStatus field with 2 rather than the LearnStatus enum used
        // elsewhere.
        return item.m_PrevItem.m_Skill.learnStatus == 2;
    }
    public bool IsEnoughSoul(UI_UnitEnhanceTreeItem item)
    {
        int cost = item.m_Skill.learnCost.soul;
        int stock = Singleton<GlobalDataManager>.I.m_Player.status.soul;
        // An equal amount is enough: cost 100 with stock 100 passes.
        return stock >= cost;
    }
    public bool IsEnoughRune(UI_UnitEnhanceTreeItem item)
    {
        var items = item.m_Skill.learnCost.items;
        // Each cost entry is checked on its own against the stock with the same iId, and a missing
        // stock entry counts as 0. An empty cost list passes. Entries with the same iId are not
        // summed: two entries of 3 against a stock of 4 both pass.
        foreach (var i in items)
        {
            var cost = i;
            var stock = Singleton<GlobalDataManager>.I.m_Player.stockItems.Find(delegate(ItemModel.Param stockItem) {
                return stockItem.iId == cost.iId;
            });
            var heldCount = stock == null ? 0 : stock.num;
            if (heldCount < cost.num)
            {
                return false;
            }
        }
        return true;
    }
	
    public void CreateFinger()
    {
        // The finger appears only when the start gem is valid; otherwise nothing is shown.
        if (m_StartItemComponent.isValid)
            Singleton<OutGameManager>.I.Menu.UIFingerCreateFinger(m_StartItem.gameObject, true, true, false, 0, -60, "3DEffect");
    }
	
    public void DestoryFinger()
    {
        // Delegates to the out-game menu's finger removal.
        Singleton<OutGameManager>.I.Menu.UIFingerDestroyFinger();
    }
	
    public void createEndTalk()
    {
        // Replaces any open talk with a single closing page.
        m_SimpleTalk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
        UI_SimpleTalk.OpenInfo info = new UI_SimpleTalk.OpenInfo();

        UI_SimpleTalk.PageInfo page = new UI_SimpleTalk.PageInfo();

        page.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_SOUL_END);
        page.SetCharacter(20600000);
        info.m_PageInfos.Add(page);

        m_SimpleTalk.Open(info, new System.Action(() => {
            // The tutorial's end flags are stored when the last page closes; the learn end keeps the inn from
            // starting the soul board tutorial over.
            Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("unit_soulboard_end");
            Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("unit_soulboard_learn_end");
            DestroySimpleTalk();
        }));

    }
}
