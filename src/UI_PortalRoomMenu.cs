/*
 * Runs the co-op lobby room screen: it shows the room's quest, restriction, party slots and
 * buttons, and keeps them in step with the shared CoopManager state. Open resets local flags,
 * subscribes OnInvokeMatch, fills the labels and slots, broadcasts the local client status and
 * starts the periodic room refresh. Close undoes this and cancels the room unless a match start
 * arrived first. Each frame Update calls UpdateUIInfo, which the host uses to gate the start
 * button and guests use to toggle READY and WAIT. The equipment, character and card editors hide
 * the lobby with ScreenOut, send the change to the server, reload room info, then return with
 * ScreenIn, and a failed reload switches to the Fatal scene.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using App;
using App.Network;
using Message;

public class UI_PortalRoomMenu : UI_PortalRoomBase
{
    /// <summary>
    /// Compared with lobbyLifeTime in UpdateUIInfo. At 0.0, and with lobbyLifeTime starting at 0
    /// and only growing, the time test is true for every applied slot from the first frame, so that
    /// loop never clears do_decide_ok whatever the guests' ready status.
    /// </summary>
    private const float GUEST_WATING_TIME_LIMIT = 0.0f;   // ゲスト側の人数集めの時間

    [SerializeField]
    private UILabel missionLabel;                //<! クエスト名のラベル
    /// <summary>
    /// Filled in Open with the selected quest's teamBp, formatted through the QUEST_BATTLE_POINT
    /// message.
    /// </summary>
    [SerializeField]
    private UILabel m_LabelBattlePoint;
    [SerializeField]
    private UILabel titleLabel;                  //<! エリア名のラベル
    [SerializeField]
    private UILabel clearConditionLabel;         //<! クリア条件のラベル
    [SerializeField]
    private UILabel restrictLabel;               //<! 使用制限のラベル
    /// <summary>
    /// Open uses this colour, and enables the label's TweenAlpha, when the current deck breaks the
    /// quest restriction. Otherwise it uses m_DefaultLabelColor and disables the tween.
    /// </summary>
    [SerializeField]
    public Color m_RestrictedLabelColor;
    [SerializeField]
    public Color m_DefaultLabelColor;
    [SerializeField]
    private UILabel partyNumberLabel;            //<! パーティナンバー
    [SerializeField]
    private GameObject slotObjectsHost;          //<! 参加枠プレハブをぶら下げておくゲームオブジェクト
    [SerializeField]
    private UI_PortalPlayer[] slotObjects;       //<! 参加枠プレハブのゲームオブジェクト達
    [SerializeField]
    private GameObject partySlotObjectsHost;     //<! パーティ枠プレハブをぶら下げておくゲームオブジェクト
    [SerializeField]
    private UI_PortalPlayer[] partySlotObjects;  //<! パーティ枠プレハブのゲームオブジェクト達
    [SerializeField]
    private UIButton decideButton;               //<! 決定ボタン
    [SerializeField]
    private UILabel hostDecideLabel;             //<! 決定ボタンのラベル（ホスト用）
    [SerializeField]
    private UIButton inviteButton;               //<! 招待ボタン
    [SerializeField]
    private UILabel clientDecideLabel;           //<! 決定ボタンのラベル（ゲスト用）
    [SerializeField]
    private UILabel leavingLabel;                //<! 離脱ボタンのラベル
    [SerializeField]
    private UILabel quitLabel;                   //<! 取消ボタンのラベル
    [SerializeField]
    private UIButton cancelButton;               //<! 離脱or取消ボタン
    [SerializeField]
    private GameObject buttonSweep;              //<! 決定ボタンをスウィープする物
    [SerializeField]
    private UI_EmotionMenu emotionMenu;          //<! エモーションメニュー
    [SerializeField]
    private UIButton changeCharacterButton;      //<! ユニット変更ボタン
    /// <summary>
    /// Each restricted twin is shown in place of its normal button whenever IsEnableChangeButton is
    /// false. Open, UpdateUIInfo and LeaveRoomMenu always switch the two as a pair.
    /// </summary>
    [SerializeField]
    private UIButton changeCharacterButtonRestricted;//! ユニット変更ボタン(使用不可)
    [SerializeField]
    private UIButton changeWeaponButton;         //<! 武器変更ボタン
    [SerializeField]
    private UIButton changeWeaponButtonRestricted;//! 武器変更ボタン(使用不可)
    [SerializeField]
    private UIButton changePartyButton;          //<! カード変更ボタン
    [SerializeField]
    private UIButton changePartyButtonRestricted;//! カード変更ボタン(使用不可)

    /// <summary>
    /// Open activates exactly one of these two groups, chosen by CoopManager.IsCoop2p.
    /// </summary>
    [SerializeField]
    private GameObject coop4ChangeButtons;
    [SerializeField]
    private GameObject coop2pChangeButtons;
    /// <summary>
    /// OpenOnline switches these sprites between the normal open sprite and the green follow
    /// sprite. Open resets them to the normal one only when auto matching is open.
    /// </summary>
    [SerializeField]
    private UISprite coop4OnlineButtonSprite;
    [SerializeField]
    private UIButton coop4OnlineButtons;
    [SerializeField]
    private UISprite coop2pOnlineButtonSprite;
    [SerializeField]
    private UIButton coop2pOnlineButtons;

    /// <summary>
    /// Optional. Every use is null-checked. UpdateUIInfo opens it with the unit of slot 0's lobby
    /// player, and the emotion menu hooks set in Start hide it while that menu is open.
    /// </summary>
    [SerializeField]
    UI_PortalLeaderSkill  m_UILeaderSkill;

    /// <summary>
    /// Hidden in Open and opened by OpenOnline to pick RANDOM or FOLLOW recruiting. Its callback
    /// receives the chosen OpenSlotType.
    /// </summary>
    [SerializeField]
    UI_PortalOpenOnlineDialog  openOnlineDialog;

    public UI_Portal            Owner { get; set; }          //<! タウン画面のやつ
    /// <summary>
    /// Reset in Open. Update advances it by Time.deltaTime only while IsCoop is set and a local
    /// client info exists.
    /// </summary>
    private float               lobbyLifeTime = 0.0f;        //<! 画面に滞在している時間
    /// <summary>
    /// Stays true after the first OnInvokeMatch, so later calls before the next Open skip the
    /// button-disabling work.
    /// </summary>
    private bool                bStartWait = false;          //<! ゲーム開始呼び出し待ち中
    /// <summary>
    /// Set by LeaveRoomMenu. While true, Update stops calling UpdateUIInfo, which would otherwise
    /// re-enable the buttons that leaving has just disabled.
    /// </summary>
    private bool                bCalcelWait = false;         //<! 出発キャンセル呼び出し待ち中
    /// <summary>
    /// Set by OnInvokeMatch. When true, Close leaves IsCoop set and skips CancelRoom, so the room
    /// survives into the match.
    /// </summary>
    private bool                bPositiveClose = false;      //<! ゲーム開始呼び出しによる終了
    /// <summary>
    /// Close and the editor close callbacks destroy these dialog objects and reset them to null, so
    /// a non-null value means that dialog is still alive.
    /// </summary>
    private GameObject          weaponEditObject = null;     //<! 武器変更ダイアログ
    private GameObject          accessoryEquipObject = null;
    private GameObject          charaSelectObject = null;    //<! キャラ変更ダイアログ
    private UI_UnitEditList     unitEditList = null;         //<! カード変更ダイアログ
    private UI_InviteToMulti    inviteToMulti = null;
    /// <summary>
    /// Cooldown in seconds after any recruiting change. OpenOnline loads it into onlineButtonTimer,
    /// and Update counts that down with TimeManager's DeltaTime3D. UpdateUIInfo re-enables the
    /// host's online buttons only once the timer is at or below zero.
    /// </summary>
    private float onlineButtonRefreshTime = 5f;
    private float onlineButtonTimer = 0f;

    /// <summary>
    /// UpdateSlotMessage indexes the four-slot arrays 0 to 3 and the 2p arrays 0 to 1, so the
    /// inspector must fill every entry.
    /// </summary>
    [SerializeField]
    private GameObject[] privateMessage= new GameObject[4];
    [SerializeField]
    private GameObject[] publishMessage= new GameObject[4];
    [SerializeField]
    private UILabel[] publishMessageLabel= new UILabel[4];
    [SerializeField]
    private GameObject[] privateMessage2p= new GameObject[2];
    [SerializeField]
    private GameObject[] publishMessage2p= new GameObject[2];
    [SerializeField]
    private UILabel[] publishMessage2pLabel= new UILabel[2];

    /// <summary>
    /// Tutorial-read key checked by OnButtonOpenOnline. Once it is stored, the first-time online
    /// matching confirmation no longer appears.
    /// </summary>
    private static string READ_FLG_ONLINE_MATCHING =  "online_match_first";

    /// <summary>
    /// NONE means this screen has not opened recruiting. RANDOM and FOLLOW record the last mode
    /// sent to CoopManager.OpenOnline, and FOLLOW takes the implicit value 2. Open and Close both
    /// reset it to NONE.
    /// </summary>
    public enum OpenSlotType
    {
        NONE=0,
        RANDOM=1,
        FOLLOW
    }
    private OpenSlotType openSlotType = OpenSlotType.NONE;

    // 枠配列
    private UI_PortalPlayer[] Slots
    {
        // Picks the four-slot set for the COOP game type and the party set for any other type.
        // Every slot loop here indexes CoopManager.SlotList in parallel, so SlotList must have at
        // least as many entries as the chosen array.
        get { return Singleton<CoopManager>.I.gameType != CoopManager.GameType.COOP ? partySlotObjects : slotObjects; }
    }

    /// <summary>
    /// Hooks the emotion menu to OnEmotion. The pre-open and post-close callbacks hide the leader
    /// skill panel while the menu is up and show it again afterwards.
    /// </summary>
    void Start()
    {
        emotionMenu.EmotionCallBack = OnEmotion;
        emotionMenu.isAutoClose = false;
        emotionMenu.m_OnPreOpen = () => { if (m_UILeaderSkill != null) { m_UILeaderSkill.SetShow(false); } };
        emotionMenu.m_OnPostClose = () => { if (m_UILeaderSkill != null) { m_UILeaderSkill.SetShow(true); } };
    }

    /// <summary>
    /// Must be paired with Close, because each call adds OnInvokeMatch to CoopManager again and
    /// only Close removes it. The steps run in this order: reset flags and buttons, fill labels,
    /// reset slots, then RefreshRoomInfo, UpdateUIInfo, SendClientStatus and StartRefreshRoomInfo.
    /// The status broadcast therefore goes out after the local UI state is built.
    /// </summary>
    public void Open()
    {
        // オンラインボタンは無効に
        openSlotType = OpenSlotType.NONE;

        lobbyLifeTime = 0.0f;
        Singleton<CoopManager>.I.IsCoop = true;
        Singleton<CoopManager>.I.OnInvokeMatch += OnInvokeMatch;
        bStartWait = false;
        bCalcelWait = false;
        bPositiveClose = false;
        bShowRefreshRoomCallbackDialog = false;
        decideButton.isEnabled = decideButton.collider.enabled = true;
        inviteButton.isEnabled = inviteButton.collider.enabled = true;
        cancelButton.isEnabled = cancelButton.collider.enabled = true;
        // The invite button is shown only when the lobby has an invite link. If RoomInfo or
        // userLobby is null, the button keeps whatever active state it had before.
        if(Singleton<CoopManager>.I.RoomInfo!=null && Singleton<CoopManager>.I.RoomInfo.userLobby != null)
        {
            inviteButton.gameObject.SetActive(Singleton<CoopManager>.I.RoomInfo.userLobby.isExistInviteLink());
        }

        leavingLabel.gameObject.SetActive(true);
        quitLabel.gameObject.SetActive(false);

        openOnlineDialog.gameObject.SetActive(false);

        // Falls back to a quest built from the room's questInfo when the portal has no selected
        // quest, for example on a client that joined someone else's room.
        if(Owner.SelectQuest == null)
        {
            Owner.SetSelectQuest(createCoopQuestModel());
        }

        // Shows either the normal change buttons or their restricted twins, never both. Whichever
        // set is shown is also enabled.
        if (IsEnableChangeButton())
        {
            changeCharacterButton.gameObject.SetActive(true);
            changeWeaponButton.gameObject.SetActive(true);
            changePartyButton.gameObject.SetActive(true);
            changeCharacterButton.isEnabled = changeCharacterButton.collider.enabled = true;
            changeWeaponButton.isEnabled = changeWeaponButton.collider.enabled = true;
            changePartyButton.isEnabled = changePartyButton.collider.enabled = true;
            changeCharacterButtonRestricted.gameObject.SetActive(false);
            changeWeaponButtonRestricted.gameObject.SetActive(false);
            changePartyButtonRestricted.gameObject.SetActive(false);
        }
        else
        {
            changeCharacterButton.gameObject.SetActive(false);
            changeWeaponButton.gameObject.SetActive(false);
            changePartyButton.gameObject.SetActive(false);

            changeCharacterButtonRestricted.gameObject.SetActive(true);
            changeWeaponButtonRestricted.gameObject.SetActive(true);
            changePartyButtonRestricted.gameObject.SetActive(true);
            changeCharacterButtonRestricted.isEnabled = changeCharacterButtonRestricted.collider.enabled = true;
            changeWeaponButtonRestricted.isEnabled = changeWeaponButtonRestricted.collider.enabled = true;
            changePartyButtonRestricted.isEnabled = changePartyButtonRestricted.collider.enabled = true;
        }

        // Online recruiting buttons are enabled only for the room owner. Their visibility is set
        // again at the end of Open.
        if (Singleton<CoopManager>.I.isAutoMatchingOpen)
        {
            coop2pOnlineButtonSprite.spriteName = "btn_online_open";
            coop4OnlineButtonSprite.spriteName = "btn_online_open";
            coop2pOnlineButtons.gameObject.SetActive(Singleton<CoopManager>.I.IsRoomOwner());
            coop4OnlineButtons.gameObject.SetActive(Singleton<CoopManager>.I.IsRoomOwner());
            coop2pOnlineButtons.isEnabled = coop2pOnlineButtons.collider.enabled = Singleton<CoopManager>.I.IsRoomOwner();
            coop4OnlineButtons.isEnabled = coop4OnlineButtons.collider.enabled = Singleton<CoopManager>.I.IsRoomOwner();
        }
        else
        {
            coop2pOnlineButtons.gameObject.SetActive(false);
            coop4OnlineButtons.gameObject.SetActive(false);
        }

        buttonSweep.SetActive(true);

        // SelectMission takes priority over SelectEventMission. If both are null, missionLabel
        // keeps its text from the previous open.
        if (Owner.SelectMission != null)
        {
            missionLabel.text = Owner.SelectMission.name;
        }
        else if (Owner.SelectEventMission != null)
        {
            missionLabel.text = Owner.SelectEventMission.name;
        }

        m_LabelBattlePoint.text = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.QUEST_BATTLE_POINT), Owner.SelectQuest.teamBp.ToString());
        titleLabel.text = Owner.SelectQuest.name;
        clearConditionLabel.text = Owner.SelectQuest.clearRequirement;
        // Cleared first so a quest without restriction text shows nothing. In that case the
        // label's colour and TweenAlpha keep their state from the last open.
        restrictLabel.text = string.Empty;
        if (Owner.SelectQuest.restrict != null && !String.IsNullOrEmpty(Owner.SelectQuest.restrict.text))
        {
            restrictLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Common_msg.QUEST_RESTRICT_CONDITION), Owner.SelectQuest.restrict.text);
            bool bRestricted = false;
            if (Owner.SelectQuest.restrict != null)
            {
                // If the saved deckNo is outside the deck list, bRestricted stays false and the
                // default colour is used. Four-player co-op checks only the deck's hand leader
                // unit, while other modes check the whole deck.
                int deckNo = Singleton<GlobalDataManager>.I.m_Player.status.deckNo;
                if (deckNo < Singleton<GlobalDataManager>.I.m_Player.decks.Count)
                {
                    DeckModel.Param deck = Singleton<GlobalDataManager>.I.m_Player.decks [deckNo];
                    if (Singleton<CoopManager>.I.IsCoop4)
                    {
                        if (Owner.SelectQuest.restrict.IsUnitRestricted(deck.HandLeaderUnit, deck))
                        {
                            bRestricted = true;
                        }
                    }
                    else
                    {
                        if (Owner.SelectQuest.restrict.IsDeckRestricted(deck))
                        {
                            bRestricted = true;
                        }
                    }
                }
            }

            if (bRestricted)
            {
                restrictLabel.color = m_RestrictedLabelColor;
                restrictLabel.GetComponent<TweenAlpha>().enabled = true;
            }
            else
            {
                restrictLabel.color = m_DefaultLabelColor;
                restrictLabel.GetComponent<TweenAlpha>().enabled = false;
            }
        }
        partyNumberLabel.text = Singleton<CoopManager>.I.RoomInfo.userLobby.partyNumber;

        // 2Pか？
        partySlotObjectsHost.SetActive(Singleton<CoopManager>.I.IsCoop2p);
        slotObjectsHost.SetActive(!Singleton<CoopManager>.I.IsCoop2p);

        // 初期化
        for (int i = 0; i < Slots.Length; ++i)
        {
            Slots[i].Open();
            Slots[i].Setup(UI_PortalPlayer.Style.PublicSlot , null);
        }

        RefreshRoomInfo();
        UpdateUIInfo();
        SendClientStatus();
        // Plays the room info back-animation with an empty completion callback, so nothing waits
        // on it.
        Owner.m_RoomInfo.AnimateFromBackWard(() => {});
        StartRefreshRoomInfo();

        hostDecideLabel.gameObject.SetActive(Singleton<CoopManager>.I.IsRoomOwner());
        clientDecideLabel.gameObject.SetActive(!Singleton<CoopManager>.I.IsRoomOwner());

        // Uses the room's lobby BGM name when CoopManager provides a non-empty one, otherwise the
        // default portal BGM. Both loop.
        if(Singleton<CoopManager>.IsValid() && !string.IsNullOrEmpty(Singleton<CoopManager>.I.bgmNameLobby))
        {
            Singleton<SoundManager>.I.Play(Singleton<CoopManager>.I.bgmNameLobby, true);
        }
        else
        {
            Singleton<SoundManager>.I.Play(SoundManager.BGM.Portal, true);
        }

        if (Singleton<CoopManager>.I.IsCoop2p)
        {
            coop4ChangeButtons.SetActive(false);
            coop2pChangeButtons.SetActive(true);
        }
        else
        {
            coop4ChangeButtons.SetActive(true);
            coop2pChangeButtons.SetActive(false);
        }

        // This runs after the owner-only block above, so when auto matching is open the buttons
        // become active for guests as well. Their enabled state stays as set above, and the guest
        // branch of UpdateUIInfo sets their visibility back to IsRoomOwner on the next frame.
        if (Singleton<CoopManager>.I.isAutoMatchingOpen)
        {
            coop2pOnlineButtons.gameObject.SetActive(true);
            coop4OnlineButtons.gameObject.SetActive(true);
        }
        else
        {
            coop2pOnlineButtons.gameObject.SetActive(false);
            coop4OnlineButtons.gameObject.SetActive(false);
        }
    }

    // エリアモデル作成
    private CoopQuestModel.Quest createCoopQuestModel()
    {
        CoopQuestModel.Quest questModel = new CoopQuestModel.Quest();

        if(Singleton<CoopManager>.I.RoomInfo.questInfo == null)
        {
            return questModel;
        }

        QuestModel.Param questParam = Singleton<CoopManager>.I.RoomInfo.questInfo;

        questModel.questId            = questParam.questId;
        questModel.listId             = 0;       // 1鯖流用
        questModel.appear             = 0;       // 1鯖流用
        questModel.name               = questParam.name;
        questModel.teamExp            = 0;       // 1鯖流用
        questModel.teamBp             = questParam.teamBp;  // 1Pを表示
        questModel.talkEventName      = null;
        questModel.clearRequirement   = questParam.clearRequirement;
        questModel.difficulty         = 0;       // 1鯖流用
        questModel.questStatus        = questParam.questStatus;
        questModel.restrict           = questParam.restrict;

        return questModel;
    }

    /// <summary>
    /// Stops the refresh and destroys any open editor or invite dialog before closing the slots. It
    /// then ends the room unless a match start was received, and removes the OnInvokeMatch handler
    /// that Open added.
    /// </summary>
    public void Close()
    {
        // オンラインボタンはタイマー継続なので停止
        openSlotType = OpenSlotType.NONE;

        StopRefreshRoomInfo();
        if (null != weaponEditObject)
        {
            Destroy(weaponEditObject);
            weaponEditObject = null;
        }

        if (null != accessoryEquipObject)
        {
            Destroy(accessoryEquipObject);
            accessoryEquipObject = null;
        }

        if (null != charaSelectObject)
        {
            Destroy(charaSelectObject);
            charaSelectObject = null;
        }

        if (null != inviteToMulti)
        {
            Destroy(inviteToMulti.gameObject);
            inviteToMulti = null;
        }

        // Drops this client's invite code on every close, including the one that follows a match
        // start.
        Singleton<CoopManager>.I.DeleteInviteCodeMine();

        // 開いたダイアログを閉じる
        for (int i = 0; i < Slots.Length; ++i)
        {
            Slots[i].Close();
        }
        // Without a match start, leaving clears IsCoop, which also halts Update, and asks
        // CoopManager to cancel the room. A false result from the cancel request sends the game to
        // the Fatal scene.
        if (!bPositiveClose)
        {
            Singleton<CoopManager>.I.IsCoop = false;
            Singleton<CoopManager>.I.CancelRoom((ret) =>
            {
                if (!ret)
                {
                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                }
            });
        }
        Singleton<CoopManager>.I.OnInvokeMatch -= OnInvokeMatch;
    }

    // スロットIDの取得（ボタンイベント用
    public int getSlotIndex(UI_PortalPlayer player)
    {
        // Array.IndexOf gives -1 for a player object that is not in the currently active Slots
        // array, for example one from the other slot set.
        return Array.IndexOf(Slots, player);
    }

    /// <summary>
    /// Does nothing outside the co-op lobby. The cooldown timer still runs while the local client
    /// info is missing, but UI refresh and lobbyLifeTime wait until it exists.
    /// </summary>
    private void Update()
    {
        // マルチロビー以外では動作しない
        if (!Singleton<CoopManager>.I.IsCoop)
        {
            return;
        }

        if (onlineButtonTimer > 0)
        {
            onlineButtonTimer -= Singleton<TimeManager>.I.DeltaTime3D;
        }

        CoopManager.ClientInfo localInfo = Singleton<CoopManager>.I.GetLocalClientInfo();
        if (localInfo == null)
        {
            return;
        }

        // 待機中はUIを自動更新しない
        if (localInfo.status != CoopManager.ClientStatus.START && !bCalcelWait)
        {
            UpdateUIInfo();            
        }

        lobbyLifeTime += UnityEngine.Time.deltaTime;
    }

    // UIの状態を更新
    private void UpdateUIInfo()
    {
        // 自分がルームオーナーか
        if (Singleton<CoopManager>.I.IsRoomOwner())
        {
            bool do_decide_ok = true;
            int in_game_user_num = 0;

            foreach (CoopManager.SlotInfo slot in Singleton<CoopManager>.I.SlotList)
            {
                // ゲームにゲストがいる
                if (slot.status == RoomModel.SlotInfo.Status.APPLIED)
                {
                    in_game_user_num++;

                    // 時間制限オーバーか、レディになっている
                    if (lobbyLifeTime >= GUEST_WATING_TIME_LIMIT || slot.clientInfo.status == CoopManager.ClientStatus.READY)
                    {
                        continue;
                    }
                    else
                    {
                        // 時間制限オーバーもしくはレディじゃないユーザがいるのでゲーム開始できない
                        do_decide_ok = false;
                        break;
                    }
                }
            }

            // チェック
            do_decide_ok &= (1 < in_game_user_num);

            // 残り募集枠が表示されているときは、マルチ画面への招待ボタンは有効
            if(Singleton<CoopManager>.I.availableNum != 0)
            {
                if (onlineButtonTimer <= 0)
                {
                    coop2pOnlineButtons.isEnabled = coop2pOnlineButtons.collider.enabled = true;
                    coop4OnlineButtons.isEnabled = coop4OnlineButtons.collider.enabled = true;
                }
            }
            
            decideButton.isEnabled = decideButton.collider.enabled = do_decide_ok;
            buttonSweep.SetActive(do_decide_ok);
        }
        else
        {
            CoopManager.ClientInfo localInfo = Singleton<CoopManager>.I.GetLocalClientInfo();
            bool do_decide_ok = (localInfo != null && CoopManager.ClientStatus.WAIT == localInfo.status);

            if (Owner.SelectQuest == null)
            {
                Owner.SetSelectQuest(createCoopQuestModel());
            }

            decideButton.isEnabled = decideButton.collider.enabled = do_decide_ok;
            buttonSweep.SetActive(do_decide_ok);

            if (IsEnableChangeButton())
            {
                changeCharacterButton.gameObject.SetActive(true);
                changeWeaponButton.gameObject.SetActive(true);
                changePartyButton.gameObject.SetActive(true);

                changeCharacterButton.isEnabled = changeCharacterButton.collider.enabled = do_decide_ok;
                changeWeaponButton.isEnabled = changeWeaponButton.collider.enabled = do_decide_ok;
                changePartyButton.isEnabled = changePartyButton.collider.enabled = do_decide_ok;
                changeCharacterButtonRestricted.gameObject.SetActive(false);
                changeWeaponButtonRestricted.gameObject.SetActive(false);
                changePartyButtonRestricted.gameObject.SetActive(false);
            }
            else
            {
                changeCharacterButton.gameObject.SetActive(false);
                changeWeaponButton.gameObject.SetActive(false);
                changePartyButton.gameObject.SetActive(false);

                changeCharacterButtonRestricted.gameObject.SetActive(true);
                changeWeaponButtonRestricted.gameObject.SetActive(true);
                changePartyButtonRestricted.gameObject.SetActive(true);

                changeCharacterButtonRestricted.isEnabled = changeCharacterButtonRestricted.collider.enabled = do_decide_ok;
                changeWeaponButtonRestricted.isEnabled = changeWeaponButtonRestricted.collider.enabled = do_decide_ok;
                changePartyButtonRestricted.isEnabled = changePartyButtonRestricted.collider.enabled = do_decide_ok;
            }

            if (Singleton<CoopManager>.I.isAutoMatchingOpen)
            {
                coop2pOnlineButtons.gameObject.SetActive(Singleton<CoopManager>.I.IsRoomOwner());
                coop4OnlineButtons.gameObject.SetActive(Singleton<CoopManager>.I.IsRoomOwner());
                coop2pOnlineButtons.isEnabled = coop2pOnlineButtons.collider.enabled = do_decide_ok;
                coop4OnlineButtons.isEnabled = coop4OnlineButtons.collider.enabled = do_decide_ok;
            }
            else
            {
                coop2pOnlineButtons.gameObject.SetActive(false);
                coop4OnlineButtons.gameObject.SetActive(false);
            }

            leavingLabel.gameObject.SetActive(do_decide_ok);
            quitLabel.gameObject.SetActive(!do_decide_ok);


            // Re-applies the local client info to this player's own slot each frame so that its
            // ready state shows right away. This indexes Slots with localInfo.slotIndex.
            var slot = Slots[localInfo.slotIndex];
            slot.Setup(slot.StyleType, localInfo);
        }

        // The leader skill shown is that of the unit in SlotList[0]. When that slot or its lobby
        // player is missing the panel is hidden, and a null unit leaves the panel visible with its
        // previous content.
        if(m_UILeaderSkill != null )
        {
            // リーダーカードのリーダースキルを表示
            if( Singleton<CoopManager>.IsValid()
                && Singleton<CoopManager>.I.SlotList != null
                && Singleton<CoopManager>.I.SlotList.Length > 0
                && Singleton<CoopManager>.I.SlotList[0] != null
                && Singleton<CoopManager>.I.SlotList[0].lobbyPlayer != null
                )
            {
                m_UILeaderSkill.gameObject.SetActive(true);

                UnitModel.Param    unit =  Singleton<CoopManager>.I.SlotList[0].lobbyPlayer.unit;
                if( unit != null )
                {
                    m_UILeaderSkill.Open(unit);
                }
            }
            else
            {
                m_UILeaderSkill.gameObject.SetActive(false);
            }
        }

        UpdateSlotMessage();
    }

    // ゲーム開始延期要求
    private void OnInvokeMatch()
    {
        bPositiveClose = true;
        if (bStartWait)
        {
            return;
        }
        bStartWait = true;

        StopRefreshRoomInfo();

        // ボタン不能
        decideButton.isEnabled = decideButton.collider.enabled = false;
        inviteButton.isEnabled = inviteButton.collider.enabled = false;
        cancelButton.isEnabled = cancelButton.collider.enabled = false;
        buttonSweep.SetActive(false);
    }

    // 決定ボタン
    private void OnButtonDecide()
    {
        // 自分がRoomOwnerなら
        if (Singleton<CoopManager>.I.IsRoomOwner())
        {
            if (Singleton<CoopManager>.I.RoomInfo.userLobby.createPartyVersion >= 1)
            {
                CheckUsersReady(() => {
                    Singleton<CoopManager>.I.PrepareInvokeMatch();
                    UI_WaitStatusDialog.ShowConfirmWaitingMessage();
                });
            }
            else
            {
                Singleton<CoopManager>.I.InvokeMatchStart();
            }
        }
        else
        {
            CoopManager.ClientInfo localInfo = Singleton<CoopManager>.I.GetLocalClientInfo();
            localInfo.status = CoopManager.ClientStatus.READY;
            UpdateUIInfo();
            SendClientStatus();
        }
    }

    /// <summary>
    /// Counts APPLIED slots and APPLIED slots whose client is READY. For example, 3 applied with 2
    /// ready shows the Yes/No confirmation, and only Yes runs onComplete. With 3 of 3 ready,
    /// onComplete runs immediately with no dialog.
    /// </summary>
    private void CheckUsersReady(Action onComplete)
    {
        //募集中のスロット数から、見えていないスロット数（INITIALIZE中も含む）を計算 
        CoopManager.SlotInfo[] slotsApplied = Singleton<CoopManager>.I.SlotList;
        int numApplied = slotsApplied.Where((CoopManager.SlotInfo slot) => { return slot.status == RoomModel.SlotInfo.Status.APPLIED; }).Count();
        CoopManager.SlotInfo[] slotsReady = Singleton<CoopManager>.I.SlotList;
        int numReady = slotsReady.Where((CoopManager.SlotInfo slot) => { return slot.status == RoomModel.SlotInfo.Status.APPLIED && slot.clientInfo.status == CoopManager.ClientStatus.READY; }).Count();

        // 1人でもいなければポップアップ
        if (numReady < numApplied)
        {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Common_msg.COOP_CONFIRM_READY_START),
                (sel) =>
                {
                    if (sel == Dialog.Result.Yes)
                    {
                        onComplete();
                    }
                });
        }
        else
        {
            onComplete();
        }
    }

    // 情報ボタン
    private void OnButtonInvite()
    {
        OpenInviteToMulti();
    }

    /// <summary>
    /// Replaces any open invite dialog with a fresh instance of the Resources prefab, parented
    /// under this menu at zero position and unit scale. The dialog's close callback destroys it and
    /// clears the field, which Close also checks.
    /// </summary>
    private void OpenInviteToMulti()
    {
        if (null != inviteToMulti )
        {
            Destroy(inviteToMulti.gameObject);
        }
        var prefab = Resources.Load("UI/Prefabs/UI_InviteToMulti") as GameObject;
        var inviteToMultiObject = Instantiate(prefab) as GameObject;
        inviteToMultiObject.transform.parent = transform;
        inviteToMultiObject.transform.localPosition = Vector3.zero;
        inviteToMultiObject.transform.localScale = Vector3.one;

        this.inviteToMulti = inviteToMultiObject.GetComponent<UI_InviteToMulti>();
        this.inviteToMulti.Open(()=>
        {
            GameObject.Destroy(this.inviteToMulti.gameObject);
            this.inviteToMulti = null;
        });
    }

    // 取消ボタン
    private void OnButtonCancel()
    {
        CoopManager.ClientInfo localInfo = Singleton<CoopManager>.I.GetLocalClientInfo();
        if (!localInfo.isOwner && localInfo.status == CoopManager.ClientStatus.READY)
        {
            localInfo.status = CoopManager.ClientStatus.WAIT;
            UpdateUIInfo();
            SendClientStatus();
        }
        else
        {
            LeaveRoomMenu();
        }
    }

    /// <summary>
    /// Setting bCalcelWait first stops Update from overwriting the disabled buttons. The change
    /// buttons keep the same normal-or-restricted choice as elsewhere but are disabled. The portal
    /// counter then plays its out animation and returns to the co-op top when it finishes: event
    /// missions without a regular mission use the Take_0012 animation, and everything else uses
    /// Normal_Out.
    /// </summary>
    protected override void LeaveRoomMenu()
    {
        bCalcelWait = true;

        // ボタン不能
        decideButton.isEnabled = decideButton.collider.enabled = false;
        inviteButton.isEnabled = inviteButton.collider.enabled = false;
        cancelButton.isEnabled = cancelButton.collider.enabled = false;
        buttonSweep.SetActive(false);

        if (IsEnableChangeButton())
        {
            changeCharacterButton.gameObject.SetActive(true);
            changeWeaponButton.gameObject.SetActive(true);
            changePartyButton.gameObject.SetActive(true);

            changeCharacterButton.isEnabled = changeCharacterButton.collider.enabled = false;
            changeWeaponButton.isEnabled = changeWeaponButton.collider.enabled = false;
            changePartyButton.isEnabled = changePartyButton.collider.enabled = false;
            changeCharacterButtonRestricted.gameObject.SetActive(false);
            changeWeaponButtonRestricted.gameObject.SetActive(false);
            changePartyButtonRestricted.gameObject.SetActive(false);
        }
        else
        {
            changeCharacterButton.gameObject.SetActive(false);
            changeWeaponButton.gameObject.SetActive(false);
            changePartyButton.gameObject.SetActive(false);

            changeCharacterButtonRestricted.gameObject.SetActive(true);
            changeWeaponButtonRestricted.gameObject.SetActive(true);
            changePartyButtonRestricted.gameObject.SetActive(true);
            changeCharacterButtonRestricted.isEnabled = changeCharacterButtonRestricted.collider.enabled = false;
            changeWeaponButtonRestricted.isEnabled = changeWeaponButtonRestricted.collider.enabled = false;
            changePartyButtonRestricted.isEnabled = changePartyButtonRestricted.collider.enabled = false;
        }

        if (Singleton<CoopManager>.I.isAutoMatchingOpen)
        {
            coop2pOnlineButtons.gameObject.SetActive(Singleton<CoopManager>.I.IsRoomOwner());
            coop4OnlineButtons.gameObject.SetActive(Singleton<CoopManager>.I.IsRoomOwner());
            coop2pOnlineButtons.isEnabled = coop2pOnlineButtons.collider.enabled = false;
            coop4OnlineButtons.isEnabled = coop4OnlineButtons.collider.enabled = false;
        }
        else
        {
            coop2pOnlineButtons.gameObject.SetActive(false);
            coop4OnlineButtons.gameObject.SetActive(false);
        }

        {
            var anim = UI_PortalCounter.Anim.Normal_Out;
            if (Owner.SelectEventMission != null && Owner.SelectMission == null)
            {
                anim = UI_PortalCounter.Anim.Take_0012;
            }

            Owner.PortalCount.Play(anim, Owner.OnFadeOutBlackBG, () => {
                Owner.OnSelectCoopTop();
            });
        }
    }

    // 各枠の情報を更新
    protected override void RefreshRoomInfo()
    {
        for (int i = 0; i < Slots.Length; ++i)
        {
            RoomModel.SlotInfo.Status slotStatus = Singleton<CoopManager>.I.SlotList[i].status;
            switch (slotStatus)
            {
            case RoomModel.SlotInfo.Status.WAITING:
                Slots[i].Setup(UI_PortalPlayer.Style.PublicSlot , null);
                break;
            case RoomModel.SlotInfo.Status.APPLIED:
                CoopManager.ClientInfo info = Singleton<CoopManager>.I.SlotList[i].clientInfo;
                Slots[i].Setup(UI_PortalPlayer.Style.Join , info);
                break;
            default:
                break;
            }
        }
    }

    private void OnButtonPlayer1()
    {
    }

    private void OnButtonPlayer2()
    {
    }

    private void OnButtonPlayer3()
    {
    }

    private void OnButtonPlayer4()
    {
    }

    /// <summary>
    /// Emotions are dropped silently when the web socket singleton does not exist or is not
    /// connected. Otherwise the enum value is sent as an integer action id in a room-wide
    /// broadcast.
    /// </summary>
    private void OnEmotion(Refer.EmotionType emotionType)
    {
        // ソケット通信が有効でないとエモーションを送信しない
        if (!Singleton<ValnetixWebSocket>.IsValid())
        {
            return;
        }
        if (!Singleton<ValnetixWebSocket>.I.IsConnected())
        {
            return;
        }

        Coop_Model_ClientAction action = new Coop_Model_ClientAction();
        action.actionId = (int)emotionType;
        Singleton<CoopManager>.I.SendRoomPacketBroadcast<Coop_Model_ClientAction>(action, true, true);
    }

    // ユニット編集ボタンオブジェクト
    private void OnButtonEquip()
    {
        if (!IsEnableChangeButton())
        {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Common_msg.WARN_QUEST_RESTRICT_BUTTON_DISABLE), null);
            return;
        }

        var clientInfo = Singleton<CoopManager>.I.GetLocalClientInfo();
        if (clientInfo == null)
        {
            return;
        }
        var editUnit = clientInfo.UnitParam;
        ScreenOut();

        bool enableWeaponSkill = Singleton<GlobalDataManager>.I.m_Player.IsEnableWeaponSkill;
        // Selects the prefab by feature flag. The accessory flag overrides the weapon-skill
        // choice: weapon skill on with accessory off gives _v2, and accessory on gives _v3 either
        // way.
        string editListName = enableWeaponSkill == false ? "UI/Prefabs/UI_WeaponEditListEq" : "UI/Prefabs/UI_WeaponEditListEq_v2";

        if (Singleton<GlobalDataManager>.I.m_Player.IsEnableAccessory)
        {
            editListName = "UI/Prefabs/UI_WeaponEditListEq_v3";
        }

        weaponEditObject = Instantiate(Resources.Load(editListName)) as GameObject;
        weaponEditObject.transform.parent = Singleton<UIManager>.I.UICamera.transform;
        weaponEditObject.transform.localScale = Vector3.one;
        weaponEditObject.transform.localPosition = Vector3.zero;

        UI_WeaponEditList weaponEditList = weaponEditObject.GetComponent<UI_WeaponEditList>();
        weaponEditList.mMode = UI_WeaponEditList.MODE.EQUIPMENT;

        // Offers only stock weapons of the card's weapon type. The first default weapon of that
        // type, if one exists, is inserted at index 0.
        var tmpWeaponList = Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Where(w => w.WeaponType == clientInfo.card.WeaponType);
        var weaponList = tmpWeaponList.ToList();
        var tmpDefaultWeapons = Singleton<GlobalDataManager>.I.m_Environment.defaultWeapons.weapons.Where(w => w.WeaponType == clientInfo.card.WeaponType);
        var defaultWeapon = tmpDefaultWeapons.FirstOrDefault();
        if (defaultWeapon != null)
        {
            weaponList.Insert(0, defaultWeapon);
        }

        var equipments = new List<UnitModel.Param>();
        // Collects units from every deck whose weapon id is not the string "0". The list is passed
        // to the editor as the set of equipped units.
        Singleton<GlobalDataManager>.I.m_Player.decks.ForEach(deck =>
        {
            var units = deck.units.Where(u => u.UwId != "0");
            equipments.AddRange(units);
        });

        //  キャラ編集っぽくカメラ設定
        var cameraPos = Owner.cameraPlayer.transform.localPosition;

        // Lifts the player camera to y 2400 while editing. cameraPos keeps the earlier position,
        // and both close callbacks restore it.
        var originalCameraPos = Owner.cameraPlayer.transform.localPosition;
        originalCameraPos.y = 2400.0f;
        Owner.cameraPlayer.transform.localPosition = originalCameraPos;

        weaponEditList.cameraPlayer = Owner.cameraPlayer;

        string accessoryEquipListName = "UI/Prefabs/UI_AccessoryEquipList";
        accessoryEquipObject = Instantiate(Resources.Load(accessoryEquipListName)) as GameObject;
        accessoryEquipObject.transform.parent = Singleton<UIManager>.I.UICamera.transform;
        accessoryEquipObject.transform.localScale = Vector3.one;
        accessoryEquipObject.transform.localPosition = Vector3.zero;

        var accessoryEditList = accessoryEquipObject.GetComponent<UI_AccessoryEquipList>();
        accessoryEditList.m_CameraPlayer = Owner.cameraPlayer;
        accessoryEditList.Setup(editUnit);
        accessoryEquipObject.SetActive(false);

        weaponEditList.Open(weaponList, new Vector3(-0.1f, 0, 9), equipments, clientInfo.UnitParam);
        // A null weapon, or one with the current uwId, skips the server and returns straight to
        // the lobby. A different weapon is saved, then the room info is reloaded before ScreenIn.
        // ClearList and GCCollect run immediately, without waiting for those requests.
        weaponEditList.m_OnClose = (weapon) =>
        {
            Destroy(weaponEditObject);
            weaponEditObject = null;
            Destroy(accessoryEquipObject);
            accessoryEquipObject = null;
            Owner.cameraPlayer.transform.localPosition = cameraPos;

            if (weapon != null && clientInfo.UnitParam.Weapon.uwId != weapon.uwId)
            {
                Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
                var param = new DeckUpdateEquipmentSendParam();
                param.ueid = clientInfo.equipment.eid;
                param.uwid = weapon.uwId;
                RequestWeaponUpdate(param, () => {
                    editUnit.Weapon = weapon;
                    Singleton<CoopManager>.I.UpdateRoomInfo((updateRet) =>
                    {
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        if (updateRet)
                        {
                            ScreenIn();
                        }
                        else
                        {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                });
            }
            else
            {
                ScreenIn();
            }
            weaponEditList.ClearList();
            Util.GCCollect();
        };

        // Makes the accessory pane visible and hands it the weapon editor's player model at the
        // same offset before hiding the weapon pane.
        weaponEditList.m_OnSwitchAccessory = () =>
        {
            accessoryEquipObject.SetActive(true);
            accessoryEditList.SetModelParent(weaponEditList.Player, new Vector3(-0.1f, 0, 9));
            accessoryEditList.Resume();
            weaponEditObject.SetActive(false);
        };

        // A pending weapon change is committed, and the room info reloaded, before switching to
        // the accessory pane. An unchanged or null weapon switches at once.
        weaponEditList.m_OnUpdateWeapon = (weapon) =>
        {
            if (weapon != null && weapon.uwId != editUnit.Weapon.uwId)
            {
                var param = new DeckUpdateEquipmentSendParam();
                param.ueid = editUnit.ueId;
                param.uwid = weapon.uwId;
                RequestWeaponUpdate(param, () =>
                {
                    editUnit.Weapon = weapon;
                    Singleton<CoopManager>.I.UpdateRoomInfo((updateRet) =>
                    {
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        if (updateRet)
                        {
                            weaponEditList.m_OnSwitchAccessory();
                        }
                        else
                        {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                });
            }
            else
            {
                weaponEditList.m_OnSwitchAccessory();
            }
        };

        // Mirrors the weapon close: a changed accessory is saved and the room reloaded before
        // ScreenIn, and anything else returns directly. Both editor objects are already destroyed
        // at that point.
        accessoryEditList.m_OnClose = (accessory) =>
        {
            Destroy(weaponEditObject);
            weaponEditObject = null;
            Destroy(accessoryEquipObject);
            accessoryEquipObject = null;
            Owner.cameraPlayer.transform.localPosition = cameraPos;

            if (accessory != null && accessory.uaId != editUnit.Accessory.uaId)
            {
                var param = new DeckUpdateAttachmentSendParam();
                param.ueid = editUnit.ueId;
                param.uaid = accessory.uaId;
                var snatchedUnit = weaponEditList.GetSnatchedUnit();

                RequestAttachmentUpdate(param, () => {
                    editUnit.Accessory = accessory;
                    Singleton<CoopManager>.I.UpdateRoomInfo((updateRet) =>
                    {
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        if (updateRet)
                        {
                            ScreenIn();
                        }
                        else
                        {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                });
            }
            else
            {
                ScreenIn();
            }
        };

        // Re-applies editUnit before showing the weapon pane so that it reflects any accessory
        // just saved. The player model is taken over from the accessory pane.
        accessoryEditList.m_OnSwitchWeapon = () =>
        {
            weaponEditObject.SetActive(true);
            weaponEditList.SetUnit(editUnit);
            weaponEditList.SetModelParent(accessoryEditList.Player, new Vector3(-0.1f, 0, 9));
            weaponEditList.Resume();
            accessoryEquipObject.SetActive(false);
        };

        // Commits a changed accessory and reloads the room before switching back to the weapon
        // pane. This matches m_OnUpdateWeapon.
        accessoryEditList.m_OnUpdateAccessory = (accessory) =>
        {
            if (accessory != null && accessory.uaId != editUnit.Accessory.uaId)
            {
                var param = new DeckUpdateAttachmentSendParam();
                param.ueid = editUnit.ueId;
                param.uaid = accessory.uaId;
                RequestAttachmentUpdate(param, () => {
                    editUnit.Accessory = accessory;
                    Singleton<CoopManager>.I.UpdateRoomInfo((updateRet) =>
                    {
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        if (updateRet)
                        {
                            accessoryEditList.m_OnSwitchWeapon();
                        }
                        else
                        {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                });
            }
            else
            {
                accessoryEditList.m_OnSwitchWeapon();
            }
        };
    }

    /// <summary>
    /// FrontalCollider stays on from the first request through any retries. On success the player's
    /// decks are replaced with the server's and refreshed before onComplete runs. On error, Yes
    /// resends the same parameters recursively, while No clears the collider and goes to the Fatal
    /// scene without calling onComplete.
    /// </summary>
    void RequestWeaponUpdate(DeckUpdateEquipmentSendParam sendParam, Action onComplete)
    {
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        Singleton<NetworkManager>.I.Request<DeckUpdateEquipmentSendParam, DeckUpdateEquipmentModel>(
            DeckUpdateEquipmentModel.URL, sendParam, (ret) =>
            {
                var error = ret.Error;
                switch (error)
                {
                    case Error.None:
                        {
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            Singleton<GlobalDataManager>.I.m_Player.decks = ret.result.decks;
                            Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
                            if (onComplete != null)
                            {
                                onComplete();
                            }
                            break;
                        }
                    default:
                        {
                            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (s) =>
                            {
                                if (s == Dialog.Result.Yes)
                                {
                                    RequestWeaponUpdate(sendParam, onComplete);
                                }
                                else
                                {
                                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                                }
                            });
                            break;
                        }
                }
            }
        );
    }

    /// <summary>
    /// Same flow as RequestWeaponUpdate, for the accessory attachment endpoint. The deck list from
    /// the reply replaces the player's decks before onComplete.
    /// </summary>
    void RequestAttachmentUpdate(DeckUpdateAttachmentSendParam sendParam, Action onComplete)
    {
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        Singleton<NetworkManager>.I.Request<DeckUpdateAttachmentSendParam, DeckUpdateAttachmentModel>(
            DeckUpdateAttachmentModel.URL, sendParam, (ret) =>
            {
                var error = ret.Error;
                switch (error)
                {
                    case Error.None:
                        {
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            Singleton<GlobalDataManager>.I.m_Player.decks = ret.result.decks;
                            Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
                            if (onComplete != null)
                            {
                                onComplete();
                            }
                            break;
                        }
                    default:
                        {
                            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (s) =>
                            {
                                if (s == Dialog.Result.Yes)
                                {
                                    RequestAttachmentUpdate(sendParam, onComplete);
                                }
                                else
                                {
                                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                                }
                            });
                            break;
                        }
                }
            }
        );
    }


    // キャラ変更ボタンオブジェクト
    private void OnButtonCharaChange()
    {
        if (!IsEnableChangeButton())
        {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Common_msg.WARN_QUEST_RESTRICT_BUTTON_DISABLE), null);
            return;
        }

        CoopManager.ClientInfo clientInfo = Singleton<CoopManager>.I.GetLocalClientInfo();
        if (clientInfo == null)
        {
            return;
        }

        ScreenOut();

        charaSelectObject = Instantiate(Resources.Load("UI/Prefabs/UI_UnitCoopList")) as GameObject;
        charaSelectObject.transform.parent = Singleton<UIManager>.I.UICamera.transform;
        charaSelectObject.transform.localScale = Vector3.one;
        charaSelectObject.transform.localPosition = Vector3.zero;

        UI_UnitCoopList charaList = charaSelectObject.GetComponent<UI_UnitCoopList>();
        charaList.Open(clientInfo.UnitParam, (unit) =>
        {
            Destroy(charaSelectObject);
            charaSelectObject = null;

            // 状態が変わっていたら更新する
            if (unit != null && ulong.Parse(clientInfo.equipment.eid) != unit.UeId)
            {
                Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
                Singleton<CoopManager>.I.UpdateDeck(unit.UeId, (deckRet) =>
                {
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    if (deckRet)
                    {
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
                        Singleton<CoopManager>.I.UpdateRoomInfo((updateRet) =>
                        {
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            if (updateRet)
                            {
                                ScreenIn();
                            }
                            else
                            {
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            }
                        });
                    }
                    else
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
            }
            else
            {
                ScreenIn();
            }
        });
    }

    // カード編集ボタン
    private void OnButtonCardEdit()
    {
        if (!IsEnableChangeButton())
        {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Common_msg.WARN_QUEST_RESTRICT_BUTTON_DISABLE), null);
            return;
        }

        var prefab = Resources.Load("UI/Prefabs/UI_UnitEditList") as GameObject;
        var unitEditListObject = Instantiate(prefab) as GameObject;
        unitEditListObject.transform.parent = Singleton<UIManager>.I.UICamera.transform;
        unitEditListObject.transform.localScale = Vector3.one;
        unitEditListObject.transform.localPosition = Vector3.zero;
        this.unitEditList = unitEditListObject.GetComponent<UI_UnitEditList>();

        ScreenOut();
        unitEditList.gameObject.SetActive(true);
        Owner.cameraPlayer.gameObject.SetActive(false);

        // Keeps the deck number from when the editor opened, because the editor may change
        // status.deckNo and an unchanged result restores it.
        var deckNo = Singleton<GlobalDataManager>.I.m_Player.status.deckNo;

        unitEditList.Open(Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units, true, (based, units) =>
        {
            var prevUnits = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits;
            // Counts as changed only for 1 to 4 units and a difference in count, in any position,
            // or in deck number. For example, [A,B,C] becoming [A,C,B] differs at index 1. The
            // count test comes first, so units[u.i] is read only when both lengths match, and 0 or
            // 5 units count as unchanged.
            bool unitsChanged = units != null && units.Length <= 4 && units.Length > 0
                && (prevUnits.Count != units.Length || prevUnits.Select((v, i) => new { v, i }).Where(u => u.v != units[u.i]).Count() > 0 || deckNo != Singleton<GlobalDataManager>.I.m_Player.status.deckNo);

            if (unitsChanged)
            {
                Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
                RequestDeckUpdate(units, (ret) =>
                {
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    if (ret)
                    {
                        ScreenIn();
                        Owner.cameraPlayer.gameObject.SetActive(true);
                    }
                    else
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
            }
            else
            {
                Singleton<GlobalDataManager>.I.m_Player.status.deckNo = deckNo;
                ScreenIn();
                Owner.cameraPlayer.gameObject.SetActive(true);
            }


            Destroy(unitEditList.gameObject);
        }, false);
    }

    /// <summary>
    /// Sends the current status.deckNo with the unit ids. On success it replaces both stock cards
    /// and decks. ERR_DECK_NO_SET_EQUIPMENT shows an OK dialog and reports false. Any other error
    /// offers a retry, and declining goes to the Fatal scene without calling onComplete.
    /// </summary>
    void RequestDeckUpdate(UnitModel.Param[] units, Action<bool> onComplete)
    {
        var sendParam = new DeckUpdateDeckSendParam();
        sendParam.dn = Singleton<GlobalDataManager>.I.m_Player.status.deckNo;
        sendParam.SetUeids(units);

        Singleton<NetworkManager>.I.Request<DeckUpdateDeckSendParam, DeckUpdateDeck>(DeckUpdateDeck.URL, sendParam, (ret) =>
        {
            switch (ret.Error)
            {
                case Error.None:
                    Singleton<GlobalDataManager>.I.m_Player.stockCards = ret.result.cards;
                    Singleton<GlobalDataManager>.I.m_Player.decks = ret.result.decks;
                    Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

                    if (onComplete != null)
                        onComplete(true);
                    break;
                case Error.ERR_DECK_NO_SET_EQUIPMENT:
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, s =>
                    {
                        if (onComplete != null)
                            onComplete(false);
                    });
                    break;
                default:
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, s =>
                    {
                        if (s == Dialog.Result.Yes)
                            RequestDeckUpdate(units, onComplete);
                        else
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    });
                    break;
            }
        });
    }

    /// <summary>
    /// The refresh is stopped before the menu deactivates. ScreenIn reverses this, reactivating
    /// first and then restarting the refresh.
    /// </summary>
    private void ScreenOut()
    {
        StopRefreshRoomInfo();

        Singleton<OutGameManager>.I.Menu.ScreenOutTopMenu();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// After returning, every slot is set up again from SlotList's current client info, keeping its
    /// style, because edits and room reloads may have changed it. Lobby players are returned to
    /// their idle motion.
    /// </summary>
    private void ScreenIn()
    {
        gameObject.SetActive(true);
        Singleton<OutGameManager>.I.Menu.ScreenInTopMenu();
        StartRefreshRoomInfo();

        for (int i = 0; i < Slots.Length; ++i)
        {
            var slot = Slots[i];
            var filledSlot = Singleton<CoopManager>.I.SlotList[i];
            var info = filledSlot.clientInfo;
            slot.Setup(slot.StyleType, info);
            if (filledSlot.lobbyPlayer != null)
            {
                filledSlot.lobbyPlayer.PlayMotionIdle();
            }
        }
    }

    // ローカルプレイヤーのステータスを送信
    private void SendClientStatus()
    {
        Coop_Model_ClientStatus body = new Coop_Model_ClientStatus();
        body.status = (int)Singleton<CoopManager>.I.GetLocalClientInfo().status;
        Singleton<CoopManager>.I.SendRoomPacketBroadcast<Coop_Model_ClientStatus>(body, true, false);
    }

    /// <summary>
    /// Closes only the weapon editor and the character list, if they exist, through their own
    /// Close(false). Their close callbacks then handle cleanup.
    /// </summary>
    public void ForceCloseOverlayWindow()
    {
        if (weaponEditObject != null)
        {
            UI_WeaponEditList weaponEditList = weaponEditObject.GetComponent<UI_WeaponEditList>();
            weaponEditList.Close(false);
        }

        if (charaSelectObject != null)
        {
            UI_UnitCoopList charaList = charaSelectObject.GetComponent<UI_UnitCoopList>();
            charaList.Close(false);
        }
    }

    /**
        使用制限有無
    */
    private bool IsQuestRestrict()
    {
        if (Owner.SelectQuest.restrict != null && Owner.SelectQuest.restrict.MainType > QuestRestrict.RestrictMainType.NONE)
        {
            return true;
        }
        return false;
    }

    /*
     * 各ボタンの有効/無効を判定
     */
    private bool IsEnableChangeButton()
    {
        if (IsQuestRestrict())
        {
            //使用制限＋2Pコープ時のみ変更系ボタンは有効
            if (!Singleton<CoopManager>.I.isEnableChangeCharaInRestrictedQuest)
            {
                return false;
            }
            switch (Owner.SelectQuest.restrict.MainType)
            {
            case QuestRestrict.RestrictMainType.WEAPON_UNIQUE_ONLY:
                {
                    return false;
                }
            }
            if(!Singleton<CoopManager>.I.IsCoop4)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// On first use, a Yes/No explanation appears, and Yes stores the read flag and then opens
    /// recruiting. The second check runs right after the dialog is opened, so it opens recruiting
    /// directly only when the flag was already set.
    /// </summary>
    private void OnButtonOpenOnline()
    {
        if (!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial(READ_FLG_ONLINE_MATCHING))
        {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Common_msg.ONLINE_MATCH_FIRST),
                 (sel) =>
                 {
                     if (sel == Dialog.Result.Yes)
                     {
                         Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial(READ_FLG_ONLINE_MATCHING);
                         OpenOnline();
                     }
                     else
                     {
                         return ;
                     }
                 });
        }

        if (Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial(READ_FLG_ONLINE_MATCHING))
        {
            OpenOnline();
        }
    }

    /// <summary>
    /// The RANDOM-or-FOLLOW chooser appears only when follow matching is enabled, the config does
    /// not force random matching, and follow is not already active. Choosing FOLLOW keeps the
    /// buttons enabled and green, choosing RANDOM disables them, and choosing NONE does nothing.
    /// Once follow is active, pressing again asks to switch to random, and without the chooser
    /// random opens directly. Each change restarts the cooldown.
    /// </summary>
    private void OpenOnline()
    {
        if (Singleton<GlobalDataManager>.I.isEnableFollowMatch && ! Singleton<GlobalDataManager>.I.m_Config.isAlwaysRandomMatching
            && openSlotType != OpenSlotType.FOLLOW)
        {
            openOnlineDialog.Open((OpenSlotType type)=>
            {
                if( type== OpenSlotType.RANDOM || type == OpenSlotType.FOLLOW )
                {
                    openSlotType = type;

                    Singleton<CoopManager>.I.OpenOnline(Singleton<CoopManager>.I.RoomInfo.userLobby.id, OpenSlotType.FOLLOW== type);
                    if( type ==OpenSlotType.FOLLOW)
                    {
                        coop2pOnlineButtonSprite.spriteName = "btn_online_open_green";
                        coop4OnlineButtonSprite.spriteName = "btn_online_open_green";
                        coop2pOnlineButtons.isEnabled = coop2pOnlineButtons.collider.enabled = true;
                        coop4OnlineButtons.isEnabled = coop4OnlineButtons.collider.enabled = true;
                    }
                    else
                    {
                        coop2pOnlineButtons.isEnabled = coop2pOnlineButtons.collider.enabled = false;
                        coop4OnlineButtons.isEnabled = coop4OnlineButtons.collider.enabled = false;
                    }

                    onlineButtonTimer = onlineButtonRefreshTime;
                }
            });
        }
        else
        {
            if( openSlotType == OpenSlotType.FOLLOW)
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Common_msg.PORTAL_OPEN_RANDOMMATCHING_CONFIRM),
                     (sel) =>
                     {
                         if (sel == Dialog.Result.Yes)
                         {
                             openSlotType = OpenSlotType.RANDOM;
                             coop2pOnlineButtonSprite.spriteName = "btn_online_open";
                             coop4OnlineButtonSprite.spriteName = "btn_online_open";
                             Singleton<CoopManager>.I.OpenOnline(Singleton<CoopManager>.I.RoomInfo.userLobby.id, false);
                             coop2pOnlineButtons.isEnabled = coop2pOnlineButtons.collider.enabled = false;
                             coop4OnlineButtons.isEnabled = coop4OnlineButtons.collider.enabled = false;

                             onlineButtonTimer = onlineButtonRefreshTime;
                         }
                     });
            }
            else
            {
                openSlotType = OpenSlotType.RANDOM;
                coop2pOnlineButtonSprite.spriteName = "btn_online_open";
                coop4OnlineButtonSprite.spriteName = "btn_online_open";
                Singleton<CoopManager>.I.OpenOnline(Singleton<CoopManager>.I.RoomInfo.userLobby.id,false);
                coop2pOnlineButtons.isEnabled = coop2pOnlineButtons.collider.enabled = false;
                coop4OnlineButtons.isEnabled = coop4OnlineButtons.collider.enabled = false;

                onlineButtonTimer = onlineButtonRefreshTime;
            }

        }
    }

    /// <summary>
    /// A nonzero slotPublish entry means slot i is being recruited online. The slot shows the
    /// follower or online waiting text according to openSlotType, and otherwise it shows the
    /// private message. Only indices 0 and 1 update the 2p objects, and slotPublish must have at
    /// least four entries.
    /// </summary>
    private void UpdateSlotMessage()
    {
        // オンライン募集状態で自動切り替えになる
        for(int i=0;i < 4;i++)
        {
            if(Singleton<CoopManager>.I.slotPublish[i] != 0)
            {
                privateMessage[i].SetActive(false);
                publishMessage[i].SetActive(true);

                if( openSlotType == OpenSlotType.FOLLOW)
                {
                    publishMessageLabel[i].text = Singleton<MessageManager>.I.GetMessage(Common_msg.PORTAL_WAIT_FOLLOWER);
                }
                else
                {
                    publishMessageLabel[i].text = Singleton<MessageManager>.I.GetMessage(Common_msg.PORTAL_WAIT_ONLINE);
                }

                if( i< 2)
                {
                    privateMessage2p[i].SetActive(false);
                    publishMessage2p[i].SetActive(true);

                    if( openSlotType == OpenSlotType.FOLLOW)
                    {
                        publishMessage2pLabel[i].text = Singleton<MessageManager>.I.GetMessage(Common_msg.PORTAL_WAIT_FOLLOWER);
                    }
                    else
                    {
                        publishMessage2pLabel[i].text = Singleton<MessageManager>.I.GetMessage(Common_msg.PORTAL_WAIT_ONLINE);
                    }
                }
            }
            else
            {
                privateMessage[i].SetActive(true);
                publishMessage[i].SetActive(false);

                if (i < 2)
                {
                    privateMessage2p[i].SetActive(true);
                    publishMessage2p[i].SetActive(false);
                }
            }
        }
    }

}
