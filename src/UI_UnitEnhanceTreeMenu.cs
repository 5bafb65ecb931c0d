/*
 * Runs the soul-board side menu that sits beside a unit's skill tree, opened and driven by a
 * UI_UnitEnhanceTree parent. Open clones the unit's Player model for display and binds the unit to
 * a set of info windows, one per MenuType, of which only one is shown at a time. Swipes and the
 * arrow buttons slide one window out and the next in with iTween, and menuMove locks further
 * switching until the incoming slide completes. Tree items can be previewed, or opened in a detail
 * window that learns skills through the parent's request, while a separate limit-break detail
 * sends a deck-exceed request and copies the returned card into player data. Both paths end by
 * calling SetUnit and the parent's view refresh so that labels, windows and the limit-break button
 * show the new state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UI_UnitEnhanceTreeMenu : MonoBehaviour
{
    #region member variable.
    public Player               m_Character;
    public UIPanel              panel;
    public UITexture            headerBG;
    public UISprite             captionBG;
    public UIWidget             swipeArea;
    public UIAnchor             m_TopLeftAnchor;
    public UIAnchor             m_BottomAnchor;
    public UILabel              m_PlayerLevel;
    public UILabel              m_PlayerName;
    public UILabel              m_CrystalNum;
    public UILabel              m_SoulNum;
    public UILabel              m_Caption;
    public GameObject           m_ButtonFullOpen;
    public GameObject           m_ButtonBack;
    public Camera               m_Camera2D;
    /// <summary>
    /// Indexed by casting a MenuType to int, so element 0 must be the Parameter window, 1
    /// StatusBlock and 2 Skill; PreviewLimitBreak also addresses element 0 directly.
    /// </summary>
    public List<UI_UnitEnhanceTreeMenuWindowBase> menus = new List<UI_UnitEnhanceTreeMenuWindowBase>();
    public UI_UnitEnhanceTreeMenuLimitBreakButton   limitBreakButton;
    public UI_UnitEnhanceDetail                     m_UI_UnitEnhanceDetail;
    public UI_UnitEnhanceLimitBreakDetail           m_UI_UnitEnhanceLimitBreakDetail;

    /// <summary>
    /// Starts at the enum default, Parameter, which is the window SetUnit shows on first open.
    /// </summary>
    MenuType            menuType;
    /// <summary>
    /// Set to Moving by ChangeDispMenu and back to Idle only by the incoming window's tween
    /// callback; the arrow and swipe handlers do nothing while it is Moving.
    /// </summary>
    MenuMove            menuMove;
    /// <summary>
    /// Holds an empty Param until SetUnit replaces it, so Update can read Level before Open has
    /// run.
    /// </summary>
    UnitModel.Param     m_Unit = new UnitModel.Param();
    UI_UnitEnhanceTreeItem              m_Item;
    UI_UnitEnhanceTree                  m_ParentMenu;
    /// <summary>
    /// Records whether the last touch began on the swipe area, so swipes that start elsewhere are
    /// ignored.
    /// </summary>
    bool                isSwipeStart    = false;
    public GameObject   levelUpLogo;
    #endregion
    #region public method.
    /// <summary>
    /// Destroys both detail windows at once, skipping the closing animation that CloseDetail goes
    /// through.
    /// </summary>
    public void Close()
    {
        if (m_UI_UnitEnhanceDetail != null) 
        {
            Destroy(m_UI_UnitEnhanceDetail.gameObject);
            m_UI_UnitEnhanceDetail = null;
        }
        if (m_UI_UnitEnhanceLimitBreakDetail != null) 
        {
            Destroy(m_UI_UnitEnhanceLimitBreakDetail.gameObject);
            m_UI_UnitEnhanceLimitBreakDetail = null;
        }
    }
    void CloseDetail()
    {
        if (m_UI_UnitEnhanceDetail != null)
        {
            // The window is destroyed only when its own close finishes; the field is checked again
            // inside the callback because Close may already have destroyed it and set it to null.
            m_UI_UnitEnhanceDetail.Close(() =>
            {
                if (m_UI_UnitEnhanceDetail != null) 
                {
                    Destroy(m_UI_UnitEnhanceDetail.gameObject);
                    m_UI_UnitEnhanceDetail = null;
                }
            });
        }
    }
    /// <summary>
    /// The limit-break detail is only asked to close here; its field is not cleared.
    /// </summary>
    public void CloseDetails()
    {
        PreviewItem(null);
        CloseDetail();
        if (m_UI_UnitEnhanceLimitBreakDetail != null)
        {
            m_UI_UnitEnhanceLimitBreakDetail.Close();
        }
    }
    #endregion
    #region private method.
    void Awake()
    {
        // The same two handlers are removed in OnDestroy, which keeps the gesture events from
        // calling this component after it is gone.
        Gesture.onTouchDownE += OnTouchDown;
        Gesture.onSwipeE += OnSwipe;
    }
    void OnDestroy()
    {
        Gesture.onTouchDownE -= OnTouchDown;
        Gesture.onSwipeE -= OnSwipe;
        if (m_Character != null)
        {
            // This is the clone made in Open, so this menu owns it and destroys it along with
            // itself.
            Destroy(m_Character.gameObject);
            m_Character = null;
        }
    }
    void OnTouchDown(Vector2 pos)
    {
        // Compares against the collider UICamera last hit, so only a touch that lands on the swipe
        // area arms a swipe.
        if (UICamera.lastHit.collider == swipeArea.collider)
            isSwipeStart = true;
        else
            isSwipeStart = false;
    }
    void OnSwipe(SwipeInfo si)
    {
        if (!isSwipeStart) return;
        // Angles are in degrees. Angles in (135, 225] are treated like the left button and angles
        // below 45 or above 315 like the right button. For example, 180 goes left and 10 goes
        // right, while 90 and 270 do nothing.
        if (UICamera.lastHit.collider == swipeArea.collider)
        {
            if (135f < si.angle && si.angle <= 225f)
            {
                OnClickLeftButton(null);
            }
            else if ((si.angle < 45f) || (315f < si.angle))
            {
                OnClickRightButton(null);
            }
        }
    }
    float zoomRate = 1f;
    public float scaleEnd = 1f;
    float panelWidth = 600f;
    /// <summary>
    /// 魂の紋章UI開く
    /// </summary>
    public void Open(UI_UnitEnhanceTree parent, Player chara, UnitModel.Param unit, Camera camera)
    {
        m_ParentMenu = parent;
        m_Camera2D   = camera;

        // Works on a copy of the passed Player, so the caller's character is left untouched; only
        // EquipWeapon is carried over by hand.
        m_Character = ((GameObject)Instantiate(chara.gameObject)).GetComponent<Player>();
        m_Character.EquipWeapon = chara.EquipWeapon;
        m_Character.characterController.enabled = false;
        m_Character.transform.parent        = m_TopLeftAnchor.transform;
        m_Character.transform.localPosition = new Vector3(100, -320, -200);
        m_Character.TargetRotate = Quaternion.Euler(0f, 180f, 0f);
        m_Character.transform.localScale    = Vector3.one * 260f;
        // Every child transform is moved to the "Player" layer so the whole model is drawn by
        // whichever camera renders that layer.
        foreach (Transform t in m_Character.gameObject.GetComponentsInChildren<Transform>())
            t.gameObject.layer = LayerMask.NameToLayer("Player");

        Singleton<CharacterManager>.I.AttachPlayerAnimationForSoulBoard(m_Character);
        // AlwaysAnimate keeps the idle animation running even when Unity judges the model not
        // visible.
        m_Character.animation.cullingType = AnimationCullingType.AlwaysAnimate;
        m_Character.Idle();
        
        Singleton<GraphicsManager>.I.lightDirection = new Vector4(0.15f, 0.2f, -1.0f, 0);

        // Binds the unit and card detail to every window and shows the one for the current
        // menuType.
        SetUnit(parent.m_CardDetail, unit);

        m_Caption.text = GetMenuCaption(menuType);

        if (panel != null)
        {
            // Without a panel, panelWidth keeps its 600 default, and that value is used for slide
            // distances and background widths.
            panelWidth = panel.width;
        }
    }
    public void SetUnit(DeckUserCardDetailModel.CardDetail cardDetail, UnitModel.Param unit)
    {
        m_Unit              = unit;
        m_PlayerName.text   = m_Unit.Name;
        foreach (UI_UnitEnhanceTreeMenuWindowBase menu in menus)
        {
            menu.unit = m_Unit;
            menu.cardDetail = cardDetail;
            // Exactly one window is left active, the one at the current menuType's index.
            menu.gameObject.SetActive(menus[(int)menuType] == menu);
        }
        // The limit-break button is shown only when the card's excludeFlag is 0.
        limitBreakButton.gameObject.SetActive(unit.Card.excludeFlag == 0);
        // Calls SetupRainbow once for each rank below exceedCnt; with exceedCnt 3 it sets up ranks
        // 0, 1 and 2.
        for (int rank = 0; rank < unit.Card.exceedCnt; rank++) 
        {
            limitBreakButton.SetupRainbow(rank);
        }
    }
    void Update()
    {
        // Refreshed every frame from global player status; "#,0" groups thousands and drops
        // decimals, so 12345 shows as 12,345 with the current culture's separator.
        m_SoulNum.text      = Singleton<GlobalDataManager>.I.m_Player.status.soul.ToString("#,0");
        m_CrystalNum.text   = Singleton<GlobalDataManager>.I.m_Player.status.crystal.ToString("#,0");
        m_PlayerLevel.text  = m_Unit.Level.ToString();

        // Header, caption background and swipe area are stretched to the panel width each frame.
        headerBG.width      = (int)panelWidth;
        captionBG.width     = (int)panelWidth;
        swipeArea.width     = (int)panelWidth;

        UpdateLevelUpLogoPosition();
    }
    void OnButton(GameObject buttonObj)
    {
        // Dispatches on the clicked object's name, so renaming the buttons breaks these cases; any
        // other name is ignored.
        string n = buttonObj.name;
        switch (n)
        {
            case "Button Back":
                {
                    m_ParentMenu.Close();
                }
                break;

            case "Button Item":
                {
					if (Singleton<OutGameManager>.IsValid())
					{
						Singleton<OutGameManager>.I.Menu.OpenItemList();
					}
                }
                break;
        }
    }
    void OnClickLeftButton(GameObject buttonObj)
    {
        if (menuMove != MenuMove.Idle) return;

        // Wraps forward through the three types, but ChangeDispMenu redirects StatusBlock. From
        // Parameter, next is StatusBlock and becomes Skill; from Skill, next is (2+1)%3 = 0,
        // Parameter. Both moves set bRight.
        int next = (int)((int)(menuType + 1) % (int)MenuType.Max);
        ChangeDispMenu((MenuType)next);
    }
    void OnClickRightButton(GameObject buttonObj)
    {
        if (menuMove != MenuMove.Idle) return;

        // Steps backward with wrap: from Parameter, -1 wraps to Max-1 = Skill; from Skill, next is
        // StatusBlock, which ChangeDispMenu turns into Parameter. Neither move sets bRight.
        int next = (int)menuType;
        next--;
        if (next < 0)
        {
            next = (int)MenuType.Max - 1;
        }
        ChangeDispMenu((MenuType)next);
    }
    public void ChangeDispMenu(MenuType nextMenuType)
    {
        // The comparison uses the requested type before any StatusBlock redirect below.
        if (nextMenuType == menuType) return;

        // For each current type (by index) this gives the neighbour whose selection counts as
        // moving right: Parameter→StatusBlock, StatusBlock→Skill, Skill→Parameter.
        MenuType[] index = new MenuType[] {MenuType.StatusBlock, MenuType.Skill, MenuType.Parameter};
        bool bRight = false;
        if (index[(int)menuType] == nextMenuType) {
            bRight = true;
        }
        // StatusBlock is never shown by this method: it becomes Skill when Parameter is current
        // and Parameter otherwise, so menuType never becomes StatusBlock here.
        if (nextMenuType == MenuType.StatusBlock) {
            if (menuType == MenuType.Parameter) {
                nextMenuType = MenuType.Skill;
            } else {
                nextMenuType = MenuType.Parameter;
            }
        }

        Singleton<SoundManager>.I.Play(SoundManager.SE.off);
        // Idle->Moving
        float offsetX = (bRight) ? -panelWidth : panelWidth;
        
        // Old Remove.
        menus[(int)menuType].gameObject.transform.localPosition = Vector3.zero;
        iTween.MoveTo(menus[(int)menuType].gameObject
            , iTween.Hash("x"
                , offsetX
                , "islocal"
                , true
                , "time"
                , 0.5f
                , "easetype"
                , iTween.EaseType.easeOutQuad
                , "oncomplete"
                , "OnCompleteRemoveMenu"
                , "oncompleteparams"
                , menus[(int)menuType]
                , "oncompletetarget"
                , gameObject));
        // Squashes the caption to zero height in 0.25 s; its completion callback swaps the text
        // and scales it back up.
        iTween.ScaleTo(m_Caption.gameObject
            , iTween.Hash("y"
                , 0f
                , "time"
                , 0.25f
                , "oncomplete"
                , "OnCompleteCaptionRemove"
                , "oncompletetarget"
                , gameObject));

        // New Appear
        float offsetX2 = (!bRight) ? -panelWidth : panelWidth;
        // The incoming window is activated and placed off-screen before it slides to x = 0.
        menus[(int)nextMenuType].gameObject.SetActive(true);
        menus[(int)nextMenuType].gameObject.transform.localPosition = new Vector3(offsetX2, 0,0);
        iTween.MoveTo(menus[(int)nextMenuType].gameObject
            ,iTween.Hash("x"
                , 0f
                , "islocal"
                , true, "time"
                , 0.5f
                , "easetype"
                , iTween.EaseType.easeOutQuad
                , "oncomplete"
                , "OnCompleteAppearMenu"
                , "oncompletetarget"
                , gameObject));        

        // menuType is updated before either tween finishes, so the caption callback reads the new
        // type.
        menuType = nextMenuType;
        // Blocks the arrow and swipe handlers until OnCompleteAppearMenu runs.
        menuMove = MenuMove.Moving;
    }
    void OnCompleteCaptionRemove()
    {
        iTween.ScaleTo(m_Caption.gameObject
            , iTween.Hash("y"
                , 1f
                , "time"
                , 0.25f
                , "oncomplete"
                , "OnCompleteCaptionRemove"
                , "oncompletetarget"
                , gameObject));
        // Text changes while the caption is still flat, so the switch is hidden by the scale
        // animation.
        m_Caption.text = GetMenuCaption(menuType);
    }
    /// <summary>
    /// Max, Unknown or any other value yields an empty caption.
    /// </summary>
    string GetMenuCaption(MenuType mt)
    {
        switch(mt)
        {
            case MenuType.Parameter:
                return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SOULBOARD_MENU_STATUS);
            case MenuType.StatusBlock:
                return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SOULBOARD_MENU_ABNOMALSTATUS_DIFENCE);
            case MenuType.Skill:
                return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SOULBOARD_MENU_SKILL);

            default:
                return string.Empty;
        }
    }
    /// <summary>
    /// Called by iTween with the outgoing window passed as oncompleteparams, hiding it once it is
    /// off-screen.
    /// </summary>
    void OnCompleteRemoveMenu(UI_UnitEnhanceTreeMenuWindowBase window)
    {
        window.gameObject.SetActive(false);
    }
    void OnCompleteAppearMenu()
    {
        // Only the incoming slide clears the lock; the outgoing slide's completion does not touch
        // menuMove.
        menuMove = MenuMove.Idle;
    }
    void OnClickFullOpen()
    {
        m_ParentMenu.FullOpen();
    }
    /// <summary>
    /// Clears previews in every window, switches to the item's window, then previews the item and
    /// the items before it in its chain.
    /// </summary>
    public void PreviewItem(UI_UnitEnhanceTreeItem item)
    {
        // reset each preview.
        foreach (UI_UnitEnhanceTreeMenuWindowBase menu in menus)
        {
            menu.PreviewOff();
        }

        if (item != null)
        {
            MenuType nextMenuType = item.GetMenuType();
            
            // Items reporting Unknown keep the current window; their preview loop matches no
            // window index either, since -1 equals no index.
            if (nextMenuType != MenuType.Unknown)
                ChangeDispMenu(nextMenuType);
        }

        UI_UnitEnhanceTreeItem nowItem = item;

        // The starting item is always previewed. The walk stops after it if its learnStatus is 2,
        // otherwise it moves to m_PrevItem and stops before previewing any null item or item whose
        // learnStatus is 2.
        while (true)
        {
            if (nowItem == null) break;
            MenuType mt = nowItem.GetMenuType();
            
            int i = 0;
            foreach (UI_UnitEnhanceTreeMenuWindowBase menu in menus)
            {
                // The preview goes to the window matching the item's own type, even if
                // ChangeDispMenu redirected the displayed window.
                if (i == (int)mt)
                    menu.PreviewOn(nowItem);
                i++;
            }

            if (nowItem.m_Skill.learnStatus == 2) break;
            
            nowItem = nowItem.m_PrevItem;
            if (nowItem == null) break;
            if (nowItem.m_Skill.learnStatus == 2) break;
        }
    }
    /// <summary>
    /// Swaps the skill detail for a freshly loaded limit-break detail under the bottom anchor and
    /// wires its cancel and rune handlers.
    /// </summary>
    public void DispLimitBreakDetail() 
    {
        CloseDetail();

        GameObject objPrefab = Instantiate(Resources.Load("UI/Prefabs/SoulBoard/UI_UnitEnhanceLimitBreakDetail")) as GameObject;
        objPrefab.transform.parent = this.m_BottomAnchor.transform;
        objPrefab.transform.localScale = Vector3.one;
        objPrefab.transform.localPosition = Vector3.zero;
        m_UI_UnitEnhanceLimitBreakDetail = objPrefab.GetComponent<UI_UnitEnhanceLimitBreakDetail>();
        // Uses the parent's unit and exceed cost list, not this menu's m_Unit field.
        m_UI_UnitEnhanceLimitBreakDetail.Setup(m_ParentMenu.m_Unit, m_ParentMenu.m_ExceedCosts, m_ParentMenu);
        PreviewLimitBreak(true);
        // Cancel destroys the window at once, removes the stat preview and returns the model to
        // idle.
        m_UI_UnitEnhanceLimitBreakDetail.m_OnClickCancel = () => {
            if (m_UI_UnitEnhanceLimitBreakDetail != null)
            {
                Destroy(m_UI_UnitEnhanceLimitBreakDetail.gameObject);
                m_UI_UnitEnhanceLimitBreakDetail = null;
            }
            PreviewLimitBreak(false);
            m_Character.Idle();
        };
        m_UI_UnitEnhanceLimitBreakDetail.m_OnClickRune = (btn) => {
            // Compares the owned count of the cost item with the required number. With 3 owned and
            // 5 required, an OK dialog shows name, 5 and 3, and nothing is sent.
            int crystal = Singleton<GlobalDataManager>.I.m_Player.GetStockItemNum(btn.cost.iId);
            if (crystal < btn.cost.num)
            {
                string validMsg = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.LIMITBREAK_INVALID), btn.cost.name, btn.cost.num, crystal);
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, validMsg, (r) => {});
                return;
            }
            string question = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.LIMITBREAK_QUESTION), btn.cost.name, btn.cost.num, crystal);
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, question, (sel) => {
                if (sel == Dialog.Result.No) return;
                // Sent only after the player answers Yes, and identifies the unit card and the
                // chosen exceed type.
                DeckExceedSendParam param = new DeckExceedSendParam();
                param.ucId = m_Unit.ucId;
                param.exceedType = btn.cost.exceedType;
                Singleton<NetworkManager>.I.Request<DeckExceedSendParam, DeckExceedModel>(DeckExceedModel.URL, param, (result) =>
                {
                    switch (result.error)
                    {
                        case (int)App.Network.Error.None:
                            if (m_UI_UnitEnhanceLimitBreakDetail != null)
                            {
                                Destroy(m_UI_UnitEnhanceLimitBreakDetail.gameObject);
                                m_UI_UnitEnhanceLimitBreakDetail = null;
                            }
                            CardModel.Param card = result.result.card;
                            if (card != null)
                            {
                                // The returned card replaces the stock card with the same UcId,
                                // when one exists.
                                int stockCardIndex = Singleton<GlobalDataManager>.I.m_Player.stockCards.FindIndex((o) => { return o.UcId == card.UcId; });
                                if (stockCardIndex != -1)
                                {
                                    Singleton<GlobalDataManager>.I.m_Player.stockCards[stockCardIndex] = card;
                                }
                                // Every deck slot holding the same card is also updated, so all
                                // decks see the new exceed state.
                                foreach (DeckModel.Param e in Singleton<GlobalDataManager>.I.m_Player.decks)
                                {
                                    int unitIndex = e.units.FindIndex((o) => { return o.Card.UcId == card.UcId; });
                                    if (unitIndex != -1)
                                    {
                                        e.units[unitIndex].Card = card;
                                    }
                                }
                                m_ParentMenu.m_Unit.Card = card;
                            }
                            // The server's item list replaces the local stock outright, including
                            // the spent cost items.
                            Singleton<GlobalDataManager>.I.m_Player.stockItems = result.result.items;
                            // Reruns SetUnit so the windows and the limit-break rainbow ranks
                            // reflect the new exceedCnt.
                            SetUnit(m_ParentMenu.m_CardDetail, m_ParentMenu.m_Unit);
                            // Views, model, preview and sounds are restored only after the
                            // parent's limit-break scene completes.
                            m_ParentMenu.PlayLimitBreakScene(() =>
                            {
                                m_ParentMenu.UpdateViewAll();
                                m_Character.gameObject.SetActive(true);
                                m_Character.Idle();
                                PreviewLimitBreak(false);
                                Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Levelup);
                                Singleton<SoundManager>.I.PlayVoice(m_Unit.Card.cId, SoundManager.VoiceType.Compose);
                            });
                            break;

                        // This error only shows a message; the detail window stays open.
                        case (int)App.Network.Error.ERR_SKILL_LIMIT_BREAK_TIME_OVER:
                            string timeOverMsg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SOULBOARD_LIMIT_BREAK_TIME_OVER);
                            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, timeOverMsg, (r) => {});
                            break;

                        default:
                            // Any other error code shows its dialog and then moves the out-game
                            // flow to the Fatal scene.
                            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, (App.Network.Error)result.error, (r) => {
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            });
                            break;
                    }
                });
            });
        };
    }
    /// <summary>
    /// Asks the limit-break detail to close without destroying it or clearing the field.
    /// </summary>
    public void CloseLimitBreakDetail()
    {
        if (m_UI_UnitEnhanceLimitBreakDetail != null) 
        {
            m_UI_UnitEnhanceLimitBreakDetail.Close();
        }
    }
    public void PreviewLimitBreak(bool isDisp) 
    {
        if (isDisp) 
        {
            ChangeDispMenu(MenuType.Parameter);
            // Switches to the Parameter window and previews, in window 0, the parent's added
            // exceed parameters for the current exceedCnt.
            this.menus[0].PreviewOn((int)m_Unit.Card.exceedCnt, m_ParentMenu.m_ExceedAddParam);
        }
        else 
        {
            this.menus[0].PreviewOff();
        }
    }
    public void OpenDetail(UI_UnitEnhanceTreeItem item, bool isAutoLevelUp = false)
    {
        // Previews the item's chain first so its effects show while the detail is open.
        PreviewItem(item);
        if (m_UI_UnitEnhanceLimitBreakDetail != null)
        {
            m_UI_UnitEnhanceLimitBreakDetail.Close();
        }
        // The detail window is created once and reused. Opening the item it already shows does
        // nothing unless isAutoLevelUp is set; with isAutoLevelUp set, Setup is skipped.
        if ( m_UI_UnitEnhanceDetail == null )
        {
            GameObject objPrefab = Instantiate(Resources.Load("UI/Prefabs/SoulBoard/UI_UnitEnhanceDetail")) as GameObject;
            objPrefab.transform.parent = this.m_BottomAnchor.transform;
            objPrefab.transform.localScale = Vector3.one;
            objPrefab.transform.localPosition = Vector3.zero;
            m_UI_UnitEnhanceDetail = objPrefab.GetComponent<UI_UnitEnhanceDetail>();
            //疑似的にパネルを画面外に出さない様にする
            m_UI_UnitEnhanceDetail.panel = panel;
        }
        else if (m_UI_UnitEnhanceDetail.treeItem == item && !isAutoLevelUp) return;

        // With isAutoLevelUp these totals stay at 0 and empty, since only Setup fills them.
        int totalCostCrystal = 0;
        string totalEffectNames = string.Empty;
        if (!isAutoLevelUp)
        {
            m_UI_UnitEnhanceDetail.Setup(m_Unit, item, out totalCostCrystal, out totalEffectNames);
        }

        // Result types other than Normal and Crystal are ignored.
        m_UI_UnitEnhanceDetail.m_OnClick = (type, d, isTutorial) => {
            switch (type)
            {
            case UI_UnitEnhanceDetail.ResultType.Normal:
            case UI_UnitEnhanceDetail.ResultType.Crystal:
                // Learned and Lock skills only get an informational dialog and no request.
                if (item.m_Skill.LearnStatus == SkillTreeListModel.Skill.LearnStatusIndex.Learned)
                {
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SOULBOARD_OPEN_RELEASED_ALREADY));
                }
                else if (item.m_Skill.LearnStatus == SkillTreeListModel.Skill.LearnStatusIndex.Lock)
                {
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SOULBOARD_OPEN_NOT_YET));
                }
                else
                {
                    string msg;
                    // The crystal message includes the effect names, total crystal cost and the
                    // player's current crystals.
                    if (type == UI_UnitEnhanceDetail.ResultType.Crystal)
                    {
                        msg = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SOULBOARD_OPEN_JEWEL_USE_QUESTION), totalEffectNames, totalCostCrystal, Singleton<GlobalDataManager>.I.m_Player.status.crystal);
                    }
                    else
                    {
                        msg = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SOULBOARD_OPEN_QUESTION), totalEffectNames);
                    }
                    // Wraps the learn request so the Crystal path can run it after confirmation
                    // and the Normal path can run it at once.
                    Action Learn = () =>
                    {
                        SkillTreeLearnSkillSendParam param = new SkillTreeLearnSkillSendParam();
                        param.no        = item.m_Skill.no;
                        param.ucId      = m_Unit.ucId;
                        // useCrystalFlag is 1 only for the Crystal result type, and the current
                        // crystal count is sent with it.
                        param.useCrystalFlag = (type == UI_UnitEnhanceDetail.ResultType.Crystal) ? 1 : 0;
                        param.nowCrystal= Singleton<GlobalDataManager>.I.m_Player.status.crystal;
                        m_ParentMenu.RequestLearnSkill(param, (bLearned) => {
                            // Nothing in the UI changes unless the parent reports the skill as
                            // learned.
                            if (! bLearned) return;

                            Singleton<SoundManager>.I.Play(SoundManager.SE.soul_open);
                            Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Levelup);
                            Singleton<SoundManager>.I.PlayVoice(m_Unit.Card.cId, SoundManager.VoiceType.Compose);
                            CloseDetail();
                            PreviewItem(null);
                            UI_UnitEnhanceTreeItem wkItem = item;

                            // Marks the item Learned, then each previous item, stopping at a null
                            // link or at an item whose learnStatus is 2, which is left unchanged.
                            while (true)
                            {
                                if (wkItem == null) break;
                                wkItem.m_Skill.LearnStatus = SkillTreeListModel.Skill.LearnStatusIndex.Learned;
                                wkItem = wkItem.m_PrevItem;

                                if (wkItem == null) break;
                                if (wkItem.m_Skill.learnStatus == 2) break;
                            }

                            // levelup effect.
                            EffectController ec = Singleton<EffectManager>.I.Create(
                                EffectManager.Effect.LevelUp, item.transform);
                            // The effect's whole hierarchy is put on the "3DEffect" layer so it
                            // renders together with the tree.
                            foreach (Transform t in ec.GetComponentsInChildren<Transform>()) {
                                t.gameObject.layer = LayerMask.NameToLayer("3DEffect");
                            }
                            if (ec != null)
                            {
                                ec.Parent = item.transform;
                                ec.LocalPosition = Vector3.zero;
                                ec.LocalScale = Vector3.one;
                                ec.LocalRotation = Quaternion.identity;
                            }

                            // Rebinds the unit and refreshes the parent so costs and states
                            // reflect the newly learned skill.
                            SetUnit(m_ParentMenu.m_CardDetail, m_ParentMenu.m_Unit);
                            m_ParentMenu.UpdateViewAll();
                            // レベルアップロゴを表示
                            PlayLevelUpLogo(item);
                            //チュートリアル時
                            if (isTutorial)
                            {
                                m_ParentMenu.createEndTalk();
                            }
                        });
                    };
                    // Only crystal spending asks for Yes/No confirmation; Normal learns at once.
                    if (type == UI_UnitEnhanceDetail.ResultType.Crystal)
                    {
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, msg, (sel) =>
                        {
                            if (sel == Dialog.Result.No) return;
                            Learn();
                        });
                    }
                    else
                    {
                        Learn();
                    }
                }
                break;
            }
        };
        // Runs every time, including on reuse, so the handler set above is the one bound when the
        // window opens.
        m_UI_UnitEnhanceDetail.Open();
    }
    //レベルアップのロゴパネル
    public void PlayLevelUpLogo(UI_UnitEnhanceTreeItem item = null)
    {
        // Only one logo exists at a time; an older one is destroyed before the new one is made.
        if (levelUpLogo != null) 
        {
            Destroy(levelUpLogo);
            levelUpLogo = null;
        }
        this.m_Item = item;
        // ViewportでスキルツリーカメラからポジションScreenに変換
        Vector3 viewportPos = item.parentCamera.WorldToViewportPoint(item.transform.position);
        // The item's position is taken through its own camera's viewport into the 2D camera's
        // world space; matching viewport coordinates put the logo over the item on screen.
        Vector3 wp = m_Camera2D.ViewportToWorldPoint(viewportPos);
        wp.z = 0;
        
        levelUpLogo = ( GameObject )Instantiate(Resources.Load("Logo/Prefabs/logo_levelup"));
        levelUpLogo.transform.parent = m_TopLeftAnchor.transform;
        levelUpLogo.transform.position = wp;
        levelUpLogo.transform.localRotation = Quaternion.identity;
        levelUpLogo.transform.localScale = Vector3.one * 500;
        
        // The logo removes itself after 4 seconds; after that Unity's null comparison fails and
        // UpdateLevelUpLogoPosition stops moving it.
        Destroy(levelUpLogo, 4f);
    }
    private void UpdateLevelUpLogoPosition()
    {
        // Reprojects the logo every frame so it stays over the item if the tree camera moves.
        if (levelUpLogo != null && m_Item != null)
        {
            Vector3 viewportPos = m_Item.parentCamera.WorldToViewportPoint(m_Item.transform.position);
            Vector3 wp = m_Camera2D.ViewportToWorldPoint(viewportPos);
            wp.z = 0;
            levelUpLogo.transform.position = wp;
        }
    }
    #endregion

    /// <summary>
    /// Lock state for the window slide animation.
    /// </summary>
    enum MenuMove
    {
        Idle = 0,
        Moving = 1,
        Max = 2,
    }

    /// <summary>
    /// Values double as indices into menus and as keys for captions.
    /// </summary>
    public enum MenuType
    {
        Parameter = 0,
        StatusBlock = 1,
        Skill = 2,
        /// <summary>
        /// Count of real window types, used for wraparound in the arrow handlers.
        /// </summary>
        Max = 3,
        /// <summary>
        /// Returned by items that map to no window; PreviewItem skips switching for it.
        /// </summary>
        Unknown = -1,
    }
}
