/*
 * Runs the guild skill tree's menu panel: a header with flag, level, name and the player's soul
 * and crystal counts, and a strip of windows held in menus in MenuType order. Open fills the
 * header and pushes guild data into the windows. OnClickLeftButton, OnClickRightButton and swipes
 * on swipeArea lead to ChangeDispMenu, which tweens one window out and the next in and blocks
 * clicks through menuMove until the slide ends. PreviewItem and OpenDetail take a tree item. The
 * detail's confirm sends the learn request through the parent UI_GuildSkillTree, and on success
 * plays sounds, an effect and a level-up logo that Update keeps over the item.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UI_GuildSkillTreeMenu : MonoBehaviour
{
    /// <summary>
    /// Source of panelWidth in Open, and handed to the detail panel when it is created.
    /// </summary>
    public UIPanel panel;

    public UITexture headerBG = null;
    public UISprite captionBG = null;
    /// <summary>
    /// Swipes change the menu only when both the touch start and the swipe hit this widget's
    /// collider; its width follows panelWidth every frame.
    /// </summary>
    public UIWidget swipeArea;

    public UIAnchor             m_TopLeftAnchor           = null;
    public UIAnchor             m_BottomAnchor            = null;
    public UILabel              m_PlayerName              = null;
    public UILabel              m_CrystalNum              = null;
    public UILabel              m_SoulNum                 = null;
    public UILabel              m_Caption                 = null;
    public GameObject           m_GuildFlagImageObj       = null;
    public UILabel              m_GuildLevelLabel         = null;
    public GameObject           m_ButtonBack              = null;
    /// <summary>
    /// Replaced in Open by the camera passed in; it turns the item's viewport position into a world
    /// point for the level-up logo.
    /// </summary>
    public Camera               m_Camera2D                = null;

    /// <summary>
    /// Created lazily by OpenDetail under m_BottomAnchor and set back to null by Close when
    /// destroyed, so null means no detail panel exists.
    /// </summary>
    public UI_GuildSkillDetail  m_UI_GuildSkillDetail     = null;

    /// <summary>
    /// Instantiated on the first Open and reused by later calls.
    /// </summary>
    private UI_GuildFlag        m_GuildFlag               = null;
    /// <summary>
    /// Must be ordered like MenuType, with the Parameter window first and the Skill window second,
    /// because every lookup indexes it by (int)menuType.
    /// </summary>
    public List<UI_GuildSkillTreeMenuWindowBase> menus = new List<UI_GuildSkillTreeMenuWindowBase>();

    /// <summary>
    /// Index of the window shown now; ChangeDispMenu switches it as soon as the slide starts, not
    /// when it ends.
    /// </summary>
    private MenuType menuType = MenuType.Parameter;
    /// <summary>
    /// Moving while a slide runs; the click handlers ignore input until OnCompleteAppearMenu sets
    /// it back to Idle.
    /// </summary>
    private MenuMove menuMove = MenuMove.Idle;
    /// <summary>
    /// Item the level-up logo follows each frame.
    /// </summary>
    private UI_GuildSkillTreeItem m_Item = null;
    private GuildInfoModel.Param m_GuildBaseInfo = null;

    private UI_GuildSkillTree m_ParentMenu = null;

    /// <summary>
    /// Max is the window count used for wrap-around in ChangeDispMenu; Unknown (-1) marks items
    /// that belong to no window, so no list index matches it in PreviewItem.
    /// </summary>
    public enum MenuType
    {
        Parameter = 0,
        Skill,
        Max,

        Unknown = -1,
    }

    private enum MenuMove
    {
        Idle = 0,
        Moving,

        Max,
    }

    /// <summary>
    /// Default width until Open reads panel.width; it is also the slide distance for the window
    /// tweens.
    /// </summary>
    private float panelWidth = 600f;

    private float zoomRate = 1f;
    public float scaleEnd = 1f;

    //タッチ中にスワイプが始まったか
    bool isSwipeStart = false;

    /// <summary>
    /// Subscribed here and removed in OnDestroy, which also drops the parent reference.
    /// </summary>
    void Awake()
    {
        Gesture.onTouchDownE += OnTouchDown;
        Gesture.onSwipeE += OnSwipe;
    }

    /// <summary>
    /// Destroys the detail panel at once with no close animation; CloseDetail uses it as the final
    /// step after the detail's own Close.
    /// </summary>
    public void Close()
    {
        if (m_UI_GuildSkillDetail != null)
        {
            Destroy(m_UI_GuildSkillDetail.gameObject);
            m_UI_GuildSkillDetail = null;
        }
    }

    /// <summary>
    /// Lets the detail panel run its Close with a callback that destroys it; does nothing when no
    /// detail exists.
    /// </summary>
    void CloseDetail()
    {
        if (m_UI_GuildSkillDetail != null)
        {
            m_UI_GuildSkillDetail.Close(() =>
            {
                Close();
            });
        }
    }

    /// <summary>
    /// Clears previews on all windows before closing the detail.
    /// </summary>
    public void CloseDetails()
    {
        PreviewItem(null);
        CloseDetail();
    }

    void OnDestroy()
    {
        Gesture.onTouchDownE -= OnTouchDown;
        Gesture.onSwipeE -= OnSwipe;

        m_ParentMenu = null;
    }

    /// <summary>
    /// Records whether the touch began on swipeArea, so OnSwipe ignores swipes that started
    /// elsewhere.
    /// </summary>
    void OnTouchDown(Vector2 pos)
    {
        if (UICamera.lastHit.collider == swipeArea.collider)
        {
            isSwipeStart = true;
        }
        else
        {
            isSwipeStart = false;
        }
    }

    /// <summary>
    /// Maps the swipe angle to a handler: angles from 135 to 225 degrees go to OnClickLeftButton,
    /// angles under 45 or over 315 go to OnClickRightButton, and any other angle does nothing.
    /// Because it routes through the click handlers, their menuMove guard also applies to swipes.
    /// </summary>
    void OnSwipe(SwipeInfo si)
    {
        if (!isSwipeStart)
        {
            return;
        }

        if (UICamera.lastHit.collider == swipeArea.collider)
        {
            if (135f < si.angle && si.angle <= 225f)
            {
                OnClickLeftButton(null);
            }
            else if (si.angle < 45f || 315f < si.angle)
            {
                OnClickRightButton(null);
            }
        }
    }


    /// <summary>
    /// Needs a non-null guildBaseInfo. UpdateGuildData runs here, so every window receives the
    /// guild data and only the window at menuType stays active.
    /// </summary>
    public void Open(UI_GuildSkillTree parent, Camera camera, GuildInfoModel.Param guildBaseInfo)
    {
        //旗の設定
        if (m_GuildFlag == null)
        {
            // The flag prefab is loaded from Resources and scaled 1.3 on x and y under
            // m_GuildFlagImageObj.
            GameObject go = Instantiate(Resources.Load("UI/Prefabs/UI_GuildFlag")) as GameObject;

            go.transform.parent = m_GuildFlagImageObj.transform;
            go.transform.localScale = new Vector3(1.3f, 1.3f, 1.0f);
            go.transform.localPosition = Vector3.zero;

            m_GuildFlag = go.GetComponent<UI_GuildFlag>();
        }

        m_ParentMenu = parent;
        m_Camera2D = camera;

        m_GuildFlag.SetData(guildBaseInfo.flagAccessory,
                guildBaseInfo.flagDesign,
                guildBaseInfo.flagColor);

        m_GuildLevelLabel.text = guildBaseInfo.level.ToString();

        UpdateGuildData(guildBaseInfo);

        m_PlayerName.text = guildBaseInfo.name;

        // The #,0 format gives group separators and no decimals, e.g. 1234567 shows as 1,234,567
        // in a culture that uses commas.
        m_SoulNum.text = Singleton<GlobalDataManager>.I.m_Player.status.soul.ToString("#,0"); 
        m_CrystalNum.text = Singleton<GlobalDataManager>.I.m_Player.status.crystal.ToString("#,0");

        //ライト方向固定
        Singleton<GraphicsManager>.I.lightDirection = new Vector4(0.15f, 0.2f, -1f, 0f);


        // キャプション設定
        m_Caption.text = GetMenuCaption(menuType);


        // panelWidth keeps its previous value when panel is null.
        if (panel != null)
        {
            //無駄な処理かもしれませんが、consoleの一番最初と周囲でエラーが出たので、
            //値の読み込み順が変わるかもしれないので、ここに書いてみました。
            panelWidth = panel.width;
        }
    }

    /// <summary>
    /// Each frame the header, caption background and swipe area take panelWidth truncated to int,
    /// and the level-up logo is placed over its item again.
    /// </summary>
    void Update()
    {
        headerBG.width = (int)panelWidth;
        captionBG.width = (int)panelWidth;
        swipeArea.width = (int)panelWidth;

        UpdateLevelUpLogoPosition();
    }

    /// <summary>
    /// Can be called again after Open to refresh. It also copies the player's guild parameter and
    /// quest bonus values into every window and leaves only menus[(int)menuType] active.
    /// </summary>
    public void UpdateGuildData(GuildInfoModel.Param guildBaseInfo)
    {
        m_GuildBaseInfo = guildBaseInfo;
        m_GuildLevelLabel.text = guildBaseInfo.level.ToString();

        foreach (UI_GuildSkillTreeMenuWindowBase menu in menus)
        {
            menu.m_GuildBaseInfo = m_GuildBaseInfo;
            menu.m_GuildAddParam = Singleton<GlobalDataManager>.I.m_Player.guildAddParam;
            menu.m_GuildAddQuestBonus = Singleton<GlobalDataManager>.I.m_Player.guildAddQuestBonus;
            menu.gameObject.SetActive(menus[(int)menuType] == menu);
        }
    }

    // ボタンが押されたらこちらに飛んでくる
    void OnButton(GameObject buttonObj)
    {
        // Dispatches on the button GameObject's name; it ignores any other name.
        switch (buttonObj.name)
        {
            case "Button Back":
                m_ParentMenu.Close();
                break;

            case "Button Item":
                // The item list opens only when an OutGameManager instance is valid.
                if (Singleton<OutGameManager>.IsValid())
                {
                    Singleton<OutGameManager>.I.Menu.OpenItemList();
                }
                break;
        }
    }

    /// <summary>
    /// Moves to the next index (menuType + 1), wrapping past the last window; it is ignored while a
    /// slide runs, and OnSwipe calls it with null.
    /// </summary>
    void OnClickLeftButton(GameObject buttonObj)
    {
        if (menuMove != 0)
        {
            return;
        }

        ChangeDispMenu((int)menuType + 1);
    }
    /// <summary>
    /// Moves to the previous index (menuType - 1), wrapping below zero; it is ignored while a slide
    /// runs.
    /// </summary>
    void OnClickRightButton(GameObject buttonObj)
    {
        if (menuMove != 0)
        {
            return;
        }

        ChangeDispMenu((int)menuType - 1);
    }

    /// <summary>
    /// Unlike the click handlers, this method does not check menuMove, and asking for the window
    /// already shown does nothing.
    /// </summary>
    public void ChangeDispMenu(int next)
    {
        if (next == (int)menuType)
        {
            //一緒なので何もしない
            return;
        }

        MenuType appearType;
        bool       bSlideLeft = false;

        // Out-of-range indices wrap. From Skill (1), next 2 becomes Parameter sliding left; from
        // Parameter (0), next -1 becomes Skill sliding right. In range, a larger next slides left
        // and a smaller one slides right, e.g. 0 to 1 slides left.
        if ((int)MenuType.Max <= next)
        {
            bSlideLeft = true;
            appearType = MenuType.Parameter;
        }
        else if (next < 0)
        {
            bSlideLeft = false;
            appearType = MenuType.Skill;
        }
        else
        {
            //次に表示されるメニュータイプによって、移動方向が違う
            //順に並んでいる前提で前か後かで判断
            bSlideLeft  = !(((int)menuType >= next) ? true : false);
            appearType = (MenuType)next;
        }

        // The sound plays on every switch that passes the equality check.
        Singleton<SoundManager>.I.Play(SoundManager.SE.off, false, 0);

        //非表示にするメニューのスライドアウト
        float outTarget = (bSlideLeft == false) ? panelWidth : -panelWidth;
        // The leaving window is snapped to x=0 and then tweened for 0.5 s to panelWidth on a right
        // slide or to -panelWidth on a left slide. With width 600 and a left slide it ends at
        // x=-600, and OnCompleteRemoveMenu then deactivates it.
        menus[(int)menuType].gameObject.transform.localPosition = Vector3.zero;
        iTween.MoveTo(menus[(int)menuType].gameObject,
            iTween.Hash("x", outTarget,
                "islocal", true,
                "time", 0.5f,
                "easetype", iTween.EaseType.easeOutQuad,
                "oncomplete", "OnCompleteRemoveMenu",
                "oncompleteparams", menus[(int)menuType],
                "oncompletetarget", this.gameObject));
        //キャプションをスライドアウト
        iTween.ScaleTo(m_Caption.gameObject,
            iTween.Hash("y", 0f,
                "time", 0.25f,
                "oncomplete", "OnCompleteCaptionRemove",
                "oncompletetarget", this.gameObject));


        //表示するメニューのスライドイン
        float inStartX = (bSlideLeft == false) ? (-panelWidth) : panelWidth;
        // The entering window is activated and placed on the opposite side (-panelWidth for a
        // right slide, +panelWidth for a left one) before tweening to x=0, so both windows move in
        // the same direction.
        menus[(int)appearType].gameObject.SetActive(true);
        menus[(int)appearType].gameObject.transform.localPosition = new Vector3(inStartX, 0f, 0f);
        iTween.MoveTo(menus[(int)appearType].gameObject,
            iTween.Hash("x", 0f,
                "islocal", true,
                "time", 0.5f,
                "easetype", iTween.EaseType.easeOutQuad,
                "oncomplete", "OnCompleteAppearMenu",
                "oncompletetarget", this.gameObject));

        //メニュー番号更新
        menuType = appearType;
        // menuType already names the new window here, so the caption text set when the caption
        // shrink finishes uses the new type.
        menuMove = MenuMove.Moving;
    }
    /// <summary>
    /// Runs after the caption has scaled to 0 on y in 0.25 s; it starts scaling the caption back to
    /// 1 and swaps the text while it is flat, which hides the change.
    /// </summary>
    void OnCompleteCaptionRemove()
    {
        // キャプション開始位置に戻す
        iTween.ScaleTo(m_Caption.gameObject,
            iTween.Hash("y", 1f,
                "time", 0.25f,
                "oncomplete", "OnCompleteCaptionRemove",
                "oncompletetarget", this.gameObject));

        // 表示閉じたらキャプション文字設定
        m_Caption.text = GetMenuCaption(menuType);
    }

    /// <summary>
    /// Returns an empty string for Max and Unknown.
    /// </summary>
    string GetMenuCaption(MenuType mt)
    {
        switch (mt)
        {
            case MenuType.Parameter:
                return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_SOULBOARD_MENU_STATUS_UP);
            case MenuType.Skill:
                return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_SOULBOARD_MENU_QUEST_BONUS);
        }

        return string.Empty;
    }

    /// <summary>
    /// Receives the leaving window through oncompleteparams.
    /// </summary>
    void OnCompleteRemoveMenu(UI_GuildSkillTreeMenuWindowBase window)
    {
        //非アクティベートにして、スワイプ判定を抑制
        window.gameObject.SetActive(false);
    }

    /// <summary>
    /// Only the entering window's tween clears the move, so input unlocks after its 0.5 s.
    /// </summary>
    void OnCompleteAppearMenu()
    {
        menuMove = MenuMove.Idle;
    }

    /// <summary>
    /// A null item clears the preview on every window. Otherwise ChangeDispMenu brings the item's
    /// window into view, and only the window whose list index equals the item's MenuType gets
    /// PreviewOn. Every other window gets PreviewOff, and for Unknown all windows do.
    /// </summary>
    public void PreviewItem(UI_GuildSkillTreeItem item)
    {
        if (item == null)
        {
            //プレビュー解除
            foreach (UI_GuildSkillTreeMenuWindowBase window in menus)
            {
                window.PreviewOff();
            }
            return;
        }

        // 表示中のentryのタブをクリックさせる
        var itemMenuType = item.GetMenuType();
        if (itemMenuType != MenuType.Unknown)
        {
            ChangeDispMenu((int)itemMenuType);
        }

        int i = 0;
        //プレビュー開始
        foreach (UI_GuildSkillTreeMenuWindowBase window in menus)
        {
            if (i == (int)itemMenuType)
            {
                window.PreviewOn(item);
            }
            else
            {
                window.PreviewOff();
            }

            i++;
        }
    }

    //詳細画面を開く
    public void OpenDetail(UI_GuildSkillTreeItem item, bool isAutoLevelUp = false)
    {
        // 該当の項目をプレビュー
        PreviewItem(item);

        // The detail panel is built on first use under m_BottomAnchor and shares this panel. If it
        // already shows this same item and this is not an auto level-up, the call stops after the
        // preview.
        if (m_UI_GuildSkillDetail == null)
        {
            var go = Instantiate(Resources.Load("UI/Prefabs/GuildSkillTree/UI_GuildSkillDetail")) as GameObject;
            go.transform.parent = m_BottomAnchor.transform;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            m_UI_GuildSkillDetail = go.GetComponent<UI_GuildSkillDetail>();
            m_UI_GuildSkillDetail.panel = this.panel;
        }
        // 表示中のアイテムは詳細画面を開かない
        else if (m_UI_GuildSkillDetail.treeItem == item && isAutoLevelUp == false)
        {
            return;
        }

        // An auto level-up keeps the detail's current setup instead of rebuilding it for the item.
        if (isAutoLevelUp == false)
        {
            m_UI_GuildSkillDetail.Setup(item);
        }

        // The handler is replaced on every call and captures item, so the confirm acts on the last
        // item opened. The checks run in order: already learned, prerequisite not learned, then
        // locked. Each failed check shows an OK dialog and stops, and only an item that passes all
        // three reaches the Yes/No confirmation.
        m_UI_GuildSkillDetail.m_OnClick = (UI_GuildSkillDetail detailObj, List<UI_GuildSkillDetail.UseItemParameter> useItemParams) =>
        {
            if (item.m_Skill.LearnStatus == GuildSkillTreeListModel.Skill.LearnStatusIndex.Learned)
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SOULBOARD_OPEN_RELEASED_ALREADY), null, false);
                return;
            }

            if (item.m_PrevItem != null && !item.m_PrevItem.m_Skill.IsLearned())
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SOULBOARD_OPEN_PREMISE_SKILL), null, false);
                return;
            }

            if (item.m_Skill.LearnStatus == GuildSkillTreeListModel.Skill.LearnStatusIndex.Lock)
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SOULBOARD_OPEN_NOT_YET), null, false);
                return;
            }

            System.Action Learn = () =>
            {
                // Learn builds the request and runs only after the player answers Yes.
                GuildSkillTreeApplySendParam sendParam = new GuildSkillTreeApplySendParam();
                sendParam.boardNo = 1; //現在仕様ではメインメニューにしか置かれていない
                sendParam.no = item.m_Skill.no;

                // Only items with a positive use count are sent, each as 'iId:count'; e.g. iId 12
                // with 3 used becomes '12:3'. An empty list is sent when no item is used.
                List<string> buyItemIds = new List<string>();
                foreach (var param in useItemParams)
                {
                    if (0 < param.useItemNum)
                    {
                        string use = param.itemCost.iId + ":" + param.useItemNum;
                        buyItemIds.Add(use);
                    }
                }

                sendParam.itemIds = buyItemIds;

                // The callback rebuilds the tree items from the result whether or not the skill
                // was learned, then branches on bLearned.
                m_ParentMenu.RequestGuildSkillTreeApply(sendParam, (bool bLearned) =>
                    {
                        //メニューの状況を、取得したスキルIDを元に再生成
                        m_ParentMenu.SetUpTreeItems();

                        // Both branches close the detail and clear the previews. A learned skill
                        // also gets sounds, an effect parented to the item, a full view refresh
                        // and the level-up logo.
                        if (bLearned)
                        {
                            Singleton<SoundManager>.I.Play(SoundManager.SE.soul_open, false,0f);
                            Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Levelup, false );

                            //詳細を閉じる
                            CloseDetail();
                            PreviewItem(null);

                            //演出作る
                            EffectController effect = Singleton<EffectManager>.I.Create(291, item.transform);
                            Transform[] effects = effect.GetComponentsInChildren<Transform>();
                            foreach(Transform child in effects)
                            {
                                // Every transform in the effect, including its root, moves to the
                                // 3DEffect layer.
                                child.gameObject.layer = LayerMask.NameToLayer("3DEffect");
                            }
                            if (effect != null)
                            {
                                effect.Parent = item.transform;
                                effect.LocalPosition = Vector3.zero;
                                effect.LocalScale = Vector3.one;
                                effect.LocalRotation = Quaternion.identity;
                            }

                            m_ParentMenu.UpdateViewAll();

                            PlayLevelUpLogo(item);
                        }
                        else
                        {
                            //詳細を閉じる
                            CloseDetail();
                            PreviewItem(null);

                            //演出は再生しない
                            string doneMessage = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_SOULBOARD_APPLY_DONE);
                            // When nothing was learned, the view refresh waits until the player
                            // dismisses the done dialog.
                            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, doneMessage, (Dialog.Result sel) =>
                            {
                                m_ParentMenu.UpdateViewAll();
                            }, false);
                        }
                    });
            };

            string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_SOULBOARD_APPLY_QUESTION);
            // Choosing No leaves the detail open and sends nothing.
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, (Dialog.Result sel) =>
                {
                    if (sel == Dialog.Result.No)
                    {
                        return;
                    }

                    Learn();
                }, false);
        };

        // The detail opens last, after its click handler is in place.
        m_UI_GuildSkillDetail.Open();
    }

    /// <summary>
    /// Only one logo exists at a time, so any earlier logo is destroyed first. The item's world
    /// position goes through its own camera to viewport coordinates, then through m_Camera2D back
    /// to a world point with z forced to 0, which puts the logo over the item on the 2D layer. The
    /// logo is scaled 500 and destroyed 4 seconds later.
    /// </summary>
    public void PlayLevelUpLogo(UI_GuildSkillTreeItem item = null)
    {
        //まずは掃除
        if (levelUpLogo != null)
        {
            Destroy(levelUpLogo);
            levelUpLogo = null;
        }

        m_Item = item;

        Vector3 view2d = item.parentCamera.WorldToViewportPoint(item.transform.position);
        Vector3 world2d = m_Camera2D.ViewportToWorldPoint(view2d);
        world2d.z = 0.0f;

        //スプライトを生成
        levelUpLogo = (GameObject)Instantiate(Resources.Load("Logo/Prefabs/logo_levelup"));
        levelUpLogo.transform.parent = m_TopLeftAnchor.transform;
        levelUpLogo.transform.position = world2d;
        levelUpLogo.transform.localRotation = Quaternion.identity;
        levelUpLogo.transform.localScale = Vector3.one * 500.0f;

        //アニメーション終了時に消すように
        Destroy(levelUpLogo, 4.0f);
    }
    /// <summary>
    /// Compares equal to null under Unity's rules once the timed Destroy has run, which stops
    /// UpdateLevelUpLogoPosition.
    /// </summary>
    public GameObject levelUpLogo = null;

    /// <summary>
    /// Repeats the projection from PlayLevelUpLogo each frame, so the logo follows the item if the
    /// item or its camera moves.
    /// </summary>
    void UpdateLevelUpLogoPosition()
    {
        if (levelUpLogo != null &&
            m_Item != null)
        {
            Vector3 view2d = m_Item.parentCamera.WorldToViewportPoint(m_Item.transform.position);
            Vector3 world2d = m_Camera2D.ViewportToWorldPoint(view2d);
            world2d.z = 0.0f;

            levelUpLogo.transform.position = world2d;
        }
    }
}
