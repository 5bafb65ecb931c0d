/*
 * Shows a three-tab message board (global, guild and party) and keeps each tab's list, unread
 * badges and input state in step with the server. Open stores the top menu, draws the badges from
 * cached counts, then calls ChangeTab, which shows one panel and fetches that tab's messages. Each
 * list or post request replaces the tab's message list, rebuilds its item objects through the
 * matching Create method and pushes the server's unread counts into UpdateBoardTabBadge. Every
 * network call covers the screen with the frontal collider while it runs, and on failure offers a
 * retry of the same call or sends the player to the fatal scene. Party items also carry approval
 * and guild-join actions, and quest-join items lead to the portal or to a single-player quest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Network = App.Network;
using App;

/// <summary>
/// 総合掲示板画面処理
/// </summary>
public class UI_Board : MonoBehaviour
{
    /// <summary>
    /// タブの種類
    /// </summary>
    public enum TabType
    {
        /// <summary>
        /// The sentinel that Open writes into m_TabType, so that the first ChangeTab never matches
        /// the current tab and always builds a panel.
        /// </summary>
        None    = -1,
        Global  = 0,    // 全体
        Guild   = 1,    // ギルド
        Party   = 2,    // スカウト
    }

    /// <summary>
    /// 1メッセージあたりの最大文字数
    /// </summary>
    public static int MAX_MESSAGE_LENGTH = 300;

    /// <summary>
    /// 内部データ：全体のメッセージリスト
    /// </summary>
    List<BoardMessageModel.Param> m_GlobalBoardMessageLists = new List<BoardMessageModel.Param>();

    /// <summary>
    /// 内部データ：全体の掲示板メッセージリスト表示用オブジェクトリスト
    /// </summary>
    List<UI_BoardListItem> m_GlobalBoardItemList = new List<UI_BoardListItem>();

    /// <summary>
    /// 内部データ：ギルドのメッセージリスト
    /// </summary>
    List<BoardMessageModel.Param> m_GuildBoardMessageLists = new List<BoardMessageModel.Param>();

    /// <summary>
    /// 内部データ：ギルドの掲示板メッセージリスト表示用オブジェクトリスト
    /// </summary>
    List<UI_BoardListItem> m_GuildBoardItemList = new List<UI_BoardListItem>();

    /// <summary>
    /// 内部データ：スカウトのメッセージリスト
    /// </summary>
    List<BoardMessageModel.Param> m_PartyBoardMessageLists = new List<BoardMessageModel.Param>();

    /// <summary>
    /// 内部データ：スカウトの掲示板メッセージリスト表示用オブジェクトリスト
    /// </summary>
    List<UI_BoardListItem> m_PartyBoardItemList = new List<UI_BoardListItem>();

    /// <summary>
    /// Tab buttons. ChangeTab disables the active tab's button and its collider and re-enables the
    /// other two.
    /// </summary>
    [SerializeField]
    private UIButton m_GlobalTabButton;
    [SerializeField]
    private UIButton m_GuildTabButton;
    /// <summary>
    /// Badge sprite and count label. UpdateBoardTabBadge shows them only for a positive count.
    /// </summary>
    [SerializeField]
    private UISprite m_GuildBadgeImage;
    [SerializeField]
    private UILabel m_GuildBadgeLabel;
    [SerializeField]
    private UIButton m_PartyTabButton;
    [SerializeField]
    private UISprite m_PartyBadgeImage;
    [SerializeField]
    private UILabel m_PartyBadgeLabel;
    /// <summary>
    /// Root objects of the three tab panels. ChangeTab hides all three and then activates the one
    /// for the selected tab.
    /// </summary>
    [SerializeField]
    private GameObject m_GlobalObj;
    [SerializeField]
    private GameObject m_GuildObj;
    [SerializeField]
    private GameObject m_PartyObj;
    /// <summary>
    /// The send methods read the typed text from this label, not from the UIInput value.
    /// </summary>
    [SerializeField]
    private UIInput m_GlobalMessageInput;
    [SerializeField]
    private UILabel m_GlobalMessageInputLabel;
    [SerializeField]
    private UIButton m_GlobalMessageSendButton;
    [SerializeField]
    private UIPanel m_GlobalList;
    [SerializeField]
    private UILabel m_GlobalListLabel;
    [SerializeField]
    private UIInput m_GuildMessageInput;
    [SerializeField]
    private UILabel m_GuildMessageInputLabel;
    [SerializeField]
    private UIButton m_GuildMessageSendButton;
    [SerializeField]
    private UIPanel m_GuildList;
    [SerializeField]
    private UILabel m_GuildListLabel;
    /// <summary>
    /// Shown in place of the guild list when the server reports that the player is not in a guild.
    /// </summary>
    [SerializeField]
    private UILabel m_GuildListNotJoinLabel;
    [SerializeField]
    private UIPanel m_PartyList;
    [SerializeField]
    private UILabel m_PartyListLabel;

    /// <summary>
    /// Gap added below each list item's height when the next item's position is computed.
    /// </summary>
    [SerializeField]
    private float m_ListMargin = 0f;

    /// <summary>
    /// Filled by RequestFriendGuild just before its callback runs. OpenFriendGuild reads it to open
    /// the guild screen.
    /// </summary>
    private GuildShowModel.Param m_GuildShowInfo = null;
    /// <summary>
    /// Set from the guild list response on success.
    /// </summary>
    private int m_GuildId = 0;

    /// <summary>
    /// 処理：起動処理
    /// </summary>
    void Awake()
    {
    }

    /// <summary>
    /// 処理：初期化処理
    /// </summary>
    void Start()
    {
    }

    /// <summary>
    /// 処理：更新
    /// </summary>
    void Update()
    {
    }

    /// <summary>
    /// 処理：開く
    /// </summary>
    /// <param name="menuObj">メニュースクリプト</param>
    /// <param name="tabType">開くタブタイプ</param>
    public void Open(UI_TopMenu menuObj, TabType tabType)
    {
        // Must run before any request completes, because UpdateBoardTabBadge calls Refresh on this
        // menu. Resetting the tab to None makes ChangeTab's equality check fail, so the requested
        // tab is always loaded, even when it matches the one from an earlier Open.
        this.m_MenuObj = menuObj;
        this.m_TabType = TabType.None;
        this.UpdateBoardTabBadge(GlobalDataManager.I.m_Player.badgeStatus.chatUnreadCount.guild, GlobalDataManager.I.m_Player.badgeStatus.chatUnreadCount.party);
        // Guild posting stays off until RequestGuildBoardList succeeds and turns it back on. If
        // the player is not in a guild, it stays off.
        this.m_GuildMessageSendButton.isEnabled = false;
        this.m_GuildMessageInput.enabled = false;
        this.ChangeTab(tabType);
    }

    /// <summary>
    /// 処理：タブを変更
    /// </summary>
    /// <param name="tabType"></param>
    private void ChangeTab(TabType tabType)
    {
        // Tapping the tab that is already open sends no request and rebuilds nothing.
        if(this.m_TabType == tabType)
        {
            return;
        }

        this.m_TabType = tabType;

        // The assignment inside the expression sets collider.enabled to true, and the whole
        // expression is true, so the button and its collider are both re-enabled. The same form
        // with false is used below to disable both at once.
        this.m_GlobalTabButton.isEnabled = ((m_GlobalTabButton.collider.enabled = true) || true);
        this.m_GuildTabButton.isEnabled = ((m_GuildTabButton.collider.enabled = true) || true);
        this.m_PartyTabButton.isEnabled = ((m_PartyTabButton.collider.enabled = true) || true);

        // All panels are hidden first. For None or any other unmatched value, the switch does
        // nothing, so no panel stays visible and no request is sent.
        this.m_GlobalObj.SetActive(false);
        this.m_GuildObj.SetActive(false);
        this.m_PartyObj.SetActive(false);

        switch(tabType)
        {
            case TabType.Global:
                {
                    // The active tab cannot be tapped while it is showing.
                    this.m_GlobalTabButton.isEnabled = ((m_GlobalTabButton.collider.enabled = false) || false);
                    this.m_GlobalObj.gameObject.SetActive(true);
                    
                    // The fetch runs asynchronously, and its empty callback means nothing waits
                    // for the list before ChangeTab returns.
                    this.RequestGlobalBoardList(() => {});
                }
                break;

            case TabType.Guild:
                {
                    this.m_GuildTabButton.isEnabled = ((m_GuildTabButton.collider.enabled = false) || false);
                    this.m_GuildObj.gameObject.SetActive(true);

                    this.RequestGuildBoardList(() => {});
                }
                break;

            case TabType.Party:
                {
                    this.m_PartyTabButton.isEnabled = ((m_PartyTabButton.collider.enabled = false) || false);
                    this.m_PartyObj.gameObject.SetActive(true);

                    this.RequestPartyBoardList(() => {});
                }
                break;
        }
    }

    /// <summary>
    /// 処理：全体掲示板メッセージ一覧を作成
    /// </summary>
    /// <param name="boardMessageList">掲示板メッセージ一覧</param>
    private void CreateGlobalBoardList(List<BoardMessageModel.Param> boardMessageList)
    {
        // メモリリーク防止のためにUI更新前に手動しておく
        this.DestroyBoardListItem(this.m_GlobalBoardItemList);
        // Items of all three tabs are destroyed, not only the global ones, so only the list being
        // built has live objects.
        this.DestroyBoardListItem(this.m_GuildBoardItemList);
        this.DestroyBoardListItem(this.m_PartyBoardItemList);
        // Runs after DestroyImmediate, so the destroyed items are already gone when the collection
        // is forced.
        GC.Collect();

        // The scroll is reset to the origin so that the fixed start offset below lines up with the
        // top of the visible area.
        Util.ClearPanelScroll(this.m_GlobalList, Vector3.zero);
        // Running offset that grows downward as each item is placed.
        Vector3 createPos = Vector3.zero;

        foreach(BoardMessageModel.Param boardMessage in boardMessageList)
        {
            GameObject item = Instantiate(Resources.Load("UI/Prefabs/UI_BoardListItem")) as GameObject;
            item.transform.parent = this.m_GlobalList.transform;
            item.transform.localScale = Vector3.one;
            // Items start 250 units above the panel origin. For example, if the first item is 100
            // high and m_ListMargin is 10, it sits at y 250 and the second at y 140.
            item.transform.localPosition = Vector3.up * 250f + createPos;

            // レイヤー名SystemGUIに登録しています
            Transform[] transforms = item.GetComponentsInChildren<Transform>();
            // GetComponentsInChildren includes the item's own transform, so the root and every
            // descendant go onto the SystemGUI layer.
            foreach (Transform transform in transforms)
            {
                transform.gameObject.layer = LayerMask.NameToLayer("SystemGUI");
            }

            UI_BoardListItem itemObj = item.GetComponent<UI_BoardListItem>();
            BoardMessageModel.MessageType messageType = (BoardMessageModel.MessageType)boardMessage.type;
            // The height returned here is not stored. Layout uses the second GetListItemHeight
            // call after the item is set up.
            itemObj.GetListItemHeight(messageType);
            itemObj.CreateItem(boardMessage, this);
            // Global items get only the quest-join action. Party items also get the approval and
            // guild-join actions.
            itemObj.m_OnJoinQuest = this.OnSelectJoinQuestButton;
            this.m_GlobalBoardItemList.Add(itemObj);
            
            // Moves the next item down by this item's height for its message type plus the margin.
            createPos += Vector3.down * (itemObj.GetListItemHeight(messageType) + this.m_ListMargin);
        }

        // The "no messages" label appears exactly when the server returned an empty list.
        this.m_GlobalListLabel.gameObject.SetActive(this.m_GlobalBoardItemList.Count <= 0);
    }

    /// <summary>
    /// リクエスト：全体掲示板リストを一覧を取得
    /// </summary>
    /// <param name="onComplete">完了処理</param>
    private void RequestGlobalBoardList(Action onComplete)
    {
        // The room id and start time come from shared board state. The success branch overwrites
        // both with the server's room id and timestamp, so the next fetch and any post use the
        // latest values.
        BoardListSendParam sendParam = new BoardListSendParam();
        sendParam.roomType = 1;
        sendParam.roomId = GlobalDataManager.I.m_BoardParameter.globalRoomId;
        sendParam.fromTime = GlobalDataManager.I.m_BoardParameter.globalFromTime;
        // Blocks input until the response arrives. Both branches clear it at the end of the
        // callback, and a retry sets it again.
        UIManager.I.CommonUI.FrontalCollider = true;
        NetworkManager.I.Request<BoardListSendParam, BoardListModel>(BoardListModel.URL, sendParam, (ret) =>
        {
            if (ret.Error == Network.Error.None)
            {
                // Shows the global input and send button only once a list has been received.
                this.m_GlobalMessageInput.gameObject.SetActive(true);
                this.m_GlobalMessageSendButton.gameObject.SetActive(true);

                // Kept in GlobalDataManager, so the values survive this screen being destroyed and
                // reopened.
                GlobalDataManager.I.m_BoardParameter.globalRoomId = ret.result.roomId;
                GlobalDataManager.I.m_BoardParameter.globalFromTime = ret.result.timestamp;

                // The server's list replaces the local one completely. No merge with earlier
                // messages is done.
                this.m_GlobalBoardMessageLists = ret.result.messages;
                this.CreateGlobalBoardList(this.m_GlobalBoardMessageLists);

                this.UpdateBoardTabBadge(ret.result.guildUnreadCount, ret.result.partyUnreadCount);
                onComplete();
            }
            else
            {
                // On error, Yes retries the same request with the same callback, and No leaves for
                // the fatal scene. The other requests in this class follow the same pattern.
                UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
                {
                    if (sel == Dialog.Result.Yes)
                    {
                        this.RequestGlobalBoardList(onComplete);
                    }
                    else
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
            }
            UIManager.I.CommonUI.FrontalCollider = false;
        });
    }

    /// <summary>
    /// リクエスト：全体掲示板にメッセージ投稿
    /// </summary>
    /// <param name="message">投稿内容</param>
    /// <param name="onComplete">完了処理</param>
    private void RequestPostGlobalBoard(string message, Action onComplete)
    {
        // Posts to the global room id last stored in GlobalDataManager, which
        // RequestGlobalBoardList updates on each success.
        BoardPostSendParam sendParam = new BoardPostSendParam();
        sendParam.roomType = 1;
        sendParam.roomId = GlobalDataManager.I.m_BoardParameter.globalRoomId;
        sendParam.message = message;

        UIManager.I.CommonUI.FrontalCollider = true;
        NetworkManager.I.Request<BoardPostSendParam, BoardPostModel>(BoardPostModel.URL, sendParam, (ret) =>
        {
            if (ret.Error == Network.Error.None)
            {
                // The input is cleared only after a successful post. On error the text stays, and
                // a retry resends the message captured in this call.
                this.m_GlobalMessageInput.value = string.Empty;
               
                // The post response carries the updated message list, so the list is rebuilt
                // without a separate fetch.
                this.m_GlobalBoardMessageLists = ret.result.messages;
                this.CreateGlobalBoardList(this.m_GlobalBoardMessageLists);

                this.UpdateBoardTabBadge(ret.result.guildUnreadCount, ret.result.partyUnreadCount);
                onComplete();
            }
            else
            {
                UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
                {
                    if (sel == Dialog.Result.Yes)
                    {
                        this.RequestPostGlobalBoard(message, onComplete);
                    }
                    else
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
            }
            UIManager.I.CommonUI.FrontalCollider = false;
        });
    }

    /// <summary>
    /// 処理：ギルド掲示板メッセージ一覧を作成
    /// </summary>
    /// <param name="boardMessageList">掲示板メッセージ一覧</param>
    private void CreateGuildBoardList(List<BoardMessageModel.Param> boardMessageList)
    {
        // メモリリーク防止のためにUI更新前に手動しておく
        this.DestroyBoardListItem(this.m_GlobalBoardItemList);
        // Like the global list, this destroys all three tabs' items before building the guild
        // items.
        this.DestroyBoardListItem(this.m_GuildBoardItemList);
        this.DestroyBoardListItem(this.m_PartyBoardItemList);
        GC.Collect();

        Util.ClearPanelScroll(this.m_GuildList, Vector3.zero);
        Vector3 createPos = Vector3.zero;

        foreach (BoardMessageModel.Param boardMessage in boardMessageList)
        {
            GameObject item = Instantiate(Resources.Load("UI/Prefabs/UI_BoardListItem")) as GameObject;
            item.transform.parent = this.m_GuildList.transform;
            item.transform.localScale = Vector3.one;
            // Uses the same 250-unit start offset as the global list.
            item.transform.localPosition = Vector3.up * 250f + createPos;

            // レイヤー名SystemGUIに登録しています
            Transform[] transforms = item.GetComponentsInChildren<Transform>();
            foreach (Transform transform in transforms)
            {
                transform.gameObject.layer = LayerMask.NameToLayer("SystemGUI");
            }

            UI_BoardListItem itemObj = item.GetComponent<UI_BoardListItem>();
            // Here the height is read only once, after CreateItem, when the offset is advanced.
            itemObj.CreateItem(boardMessage, this);
            // Guild items get only the quest-join action.
            itemObj.m_OnJoinQuest = this.OnSelectJoinQuestButton;
            this.m_GuildBoardItemList.Add(itemObj);

            BoardMessageModel.MessageType messageType = (BoardMessageModel.MessageType)boardMessage.type;
            createPos += Vector3.down * (itemObj.GetListItemHeight(messageType) + this.m_ListMargin);
        }

        this.m_GuildListLabel.gameObject.SetActive(this.m_GuildBoardItemList.Count <= 0);
    }

    /// <summary>
    /// リクエスト：ギルド掲示板リスト一覧を取得
    /// </summary>
    /// <param name="onComplete">完了処理</param>
    private void RequestGuildBoardList(Action onComplete)
    {
        // No fields are set. The server decides which guild's board to return.
        BoardGuildListSendParam sendParam = new BoardGuildListSendParam();

        UIManager.I.CommonUI.FrontalCollider = true;
        NetworkManager.I.Request<BoardGuildListSendParam, BoardGuildListModel>(BoardGuildListModel.URL, sendParam, (ret) =>
        {
            switch(ret.Error)
            {
                case Network.Error.None:
                    {
                        // Activates the global input objects, not the guild ones. Guild input is
                        // enabled further down in this branch.
                        this.m_GlobalMessageInput.gameObject.SetActive(true);
                        this.m_GlobalMessageSendButton.gameObject.SetActive(true);

                        this.m_GuildBoardMessageLists = ret.result.messages;
                        this.CreateGuildBoardList(this.m_GuildBoardMessageLists);

                        this.UpdateBoardTabBadge(ret.result.guildUnreadCount, ret.result.partyUnreadCount);
                        this.m_GuildId = ret.result.guildId;
                        // Guild posting is enabled only here, after the server has confirmed the
                        // player belongs to a guild.
                        this.m_GuildMessageSendButton.isEnabled = true;
                        this.m_GuildMessageInput.enabled = true;
                        this.m_GuildList.gameObject.SetActive(true);
                        this.m_GuildListNotJoinLabel.gameObject.SetActive(false);

                        onComplete();
                    }
                    break;

                // Not being in a guild is treated as a normal state rather than an error. The list
                // is hidden, the notice is shown and the badges are still updated, but onComplete
                // is not called in this case.
                case Network.Error.ERR_BOARD_GUILD_NOT_JOIN:
                    {
                        this.m_GuildMessageSendButton.isEnabled = false;
                        this.m_GuildMessageInput.enabled = false;
                        this.m_GuildList.gameObject.SetActive(false);
                        this.m_GuildListNotJoinLabel.gameObject.SetActive(true);

                        this.UpdateBoardTabBadge(ret.result.guildUnreadCount, ret.result.partyUnreadCount);
                    }
                    break;

                // Any other error goes through the retry-or-fatal dialog.
                default:
                    {
                        UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
                        {
                            if (sel == Dialog.Result.Yes)
                            {
                                this.RequestGuildBoardList(onComplete);
                            }
                            else
                            {
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            }
                        });
                    }
                    break;
            }

            // Cleared for all three outcomes. In the default case this happens while the dialog is
            // open.
            UIManager.I.CommonUI.FrontalCollider = false;
        });
    }

    /// <summary>
    /// リクエスト：ギルド掲示板にメッセージ投稿
    /// </summary>
    /// <param name="message">投稿内容</param>
    /// <param name="onComplete">完了処理</param>
    private void RequestPostGuildBoard(string message, Action onComplete)
    {
        // Only the text is sent. The target guild is not part of the request.
        BoardGuildPostSendParam sendParam = new BoardGuildPostSendParam();
        sendParam.message = message;

        UIManager.I.CommonUI.FrontalCollider = true;
        NetworkManager.I.Request<BoardGuildPostSendParam, BoardGuildPostModel>(BoardGuildPostModel.URL, sendParam, (ret) =>
        {
            if (ret.Error == Network.Error.None)
            {
                // As with global posts, the input is cleared only on success, so a retry resends
                // the same text.
                this.m_GuildMessageInput.value = string.Empty;

                this.m_GuildBoardMessageLists = ret.result.messages;
                this.CreateGuildBoardList(this.m_GuildBoardMessageLists);

                this.UpdateBoardTabBadge(ret.result.guildUnreadCount, ret.result.partyUnreadCount);
                onComplete();
            }
            else
            {
                UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
                {
                    if (sel == Dialog.Result.Yes)
                    {
                        this.RequestPostGuildBoard(message, onComplete);
                    }
                    else
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
            }
            UIManager.I.CommonUI.FrontalCollider = false;
        });
    }

    /// <summary>
    /// 処理：スカウト掲示板メッセージ一覧を作成
    /// </summary>
    /// <param name="boardMessageList">掲示板メッセージ一覧</param>
    private void CreatePartyBoardList(List<BoardMessageModel.Param> boardMessageList)
    {
        // メモリリーク防止のためにUI更新前に手動しておく
        this.DestroyBoardListItem(this.m_GlobalBoardItemList);
        this.DestroyBoardListItem(this.m_GuildBoardItemList);
        this.DestroyBoardListItem(this.m_PartyBoardItemList);
        GC.Collect();

        Util.ClearPanelScroll(this.m_PartyList, Vector3.zero);
        Vector3 createPos = Vector3.zero;

        foreach (BoardMessageModel.Param boardMessage in boardMessageList)
        {
            GameObject item = Instantiate(Resources.Load("UI/Prefabs/UI_BoardListItem")) as GameObject;
            item.transform.parent = this.m_PartyList.transform;
            item.transform.localScale = Vector3.one;
            // Party items start 290 units above the origin, not 250 like the other two lists.
            item.transform.localPosition = Vector3.up * 290f + createPos;

            // レイヤー名SystemGUIに登録しています
            Transform[] transforms = item.GetComponentsInChildren<Transform>();
            foreach (Transform transform in transforms)
            {
                transform.gameObject.layer = LayerMask.NameToLayer("SystemGUI");
            }

            UI_BoardListItem itemObj = item.GetComponent<UI_BoardListItem>();
            itemObj.CreateItem(boardMessage, this);
            // Party items are the only ones that receive the approval and guild-join actions.
            itemObj.m_OnApproval = this.OnSelectApprovalButton;
            itemObj.m_OnJoinQuest = this.OnSelectJoinQuestButton;
            itemObj.m_OnJoinGuild = this.OnSelectJoinGuildButton;
            this.m_PartyBoardItemList.Add(itemObj);

            BoardMessageModel.MessageType messageType = (BoardMessageModel.MessageType)boardMessage.type;
            createPos += Vector3.down * (itemObj.GetListItemHeight(messageType) + this.m_ListMargin);
        }
        // Shows the empty-list label when the server returned no party messages.
        this.m_PartyListLabel.gameObject.SetActive((this.m_PartyBoardItemList.Count <= 0));
    }

    /// <summary>
    /// リクエスト: スカウト掲示板リストを一覧取得
    /// </summary>
    /// <param name="onComplete">完了処理</param>
    private void RequestPartyBoardList(Action onComplete)
    {
        // No fields are set. The server decides which party messages to return.
        BoardPartyListSendParam sendParam = new BoardPartyListSendParam();

        UIManager.I.CommonUI.FrontalCollider = true;
        NetworkManager.I.Request<BoardPartyListSendParam, BoardPartyListModel>(BoardPartyListModel.URL, sendParam, (ret) =>
        {
            if (ret.Error == Network.Error.None)
            {
                // Unlike the global and guild lists, the party list response does not toggle any
                // input objects.
                this.m_PartyBoardMessageLists = ret.result.messages;
                this.CreatePartyBoardList(m_PartyBoardMessageLists);
                this.UpdateBoardTabBadge(ret.result.guildUnreadCount, ret.result.partyUnreadCount);
                onComplete();
            }
            else
            {
                UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
                {
                    if (sel == Dialog.Result.Yes)
                    {
                        this.RequestPartyBoardList(onComplete);
                    }
                    else
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
            }
            UIManager.I.CommonUI.FrontalCollider = false;
        });
    }

    /// <summary>
    /// リクエスト: ギルドへの承諾
    /// </summary>
    /// <param name="guildId">ギルドID</param>
    /// <param name="targetUserId">承諾、もしくは拒否するユーザのID</param>
    /// <param name="isApproval">承諾か拒否</param>
    /// <param name="onComplete">完了処理</param>
    private void RequestGuildApprovalJoin(int guildId, int targetUserId, int isApproval, Action onComplete)
    {
        // isApprove receives the int chosen by the approval button, documented there as 0 for
        // refuse and 1 for accept.
        GuildApprovalJoinSendParam sendParam = new GuildApprovalJoinSendParam();
        sendParam.guildId = guildId;
        sendParam.targetUserId = targetUserId;
        sendParam.isApprove = isApproval;

        UIManager.I.CommonUI.FrontalCollider = true;
        NetworkManager.I.Request<GuildApprovalJoinSendParam, GuildApprovalJoinModel>(GuildApprovalJoinModel.URL, sendParam, (ret) =>
        {
            switch(ret.Error)
            {
                case Network.Error.None:
                    // Refreshes the party board and then calls onComplete at once, without waiting
                    // for the refresh to finish.
                    this.RequestPartyBoardList(() => {});
                    onComplete();
                    break;

                // These twelve codes go to the inner switch. Six of them show a fixed OK message.
                // The other six reach the inner default, which is the same retry dialog as the
                // outer default.
                case Network.Error.ERR_NEW_GAME_PREMISE_AREA_NOT_CLEAR:
                case Network.Error.ERR_NEW_GAME_LIMIT_OVER:
                case Network.Error.ERR_NEW_GAME_REQUIRE_ADVANCED_USER:
                case Network.Error.ERR_GUILD_PERMISSION_DENIED:
                case Network.Error.ERR_GUILD_MASTER_NOT_FOUND:
                case Network.Error.ERR_GUILD_ALREADY_MASTER:
                case Network.Error.ERR_GUILD_SUBMASTER_MAX_OVER:
                case Network.Error.ERR_GUILD_SUBMASTER_PARAM_INVALID:
                case Network.Error.ERR_GUILD_NEED_RANK_MAX_OVER:
                case Network.Error.ERR_GUILD_MEMBER_MAX_OVER:
                case Network.Error.ERR_GUILD_RANK_NOT_ENOUGH:
                case Network.Error.ERR_GUILD_NOT_APPROVAL:
                    {
                        string message = null;
                        switch(ret.Error)
                        {
                            // Shows the ERR_GUILD_NOT_EXIST message text. The OK dialog's callback
                            // is empty, so neither the party list nor onComplete runs after this
                            // or the other five OK-message cases.
                            case Network.Error.ERR_NEW_GAME_LIMIT_OVER:                  //ギルドが存在しない
                                message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_GUILD_NOT_EXIST);
                                UIManager.I.CommonUI.OpenDialog(
                                        Dialog.Type.OK,
                                        message, (_) =>
                                        {
                                        }
                                );
                                break;

                            // Shows the ERR_GUILD_NOT_APPROVAL message text in an OK dialog, with
                            // no retry and no refresh.
                            case Network.Error.ERR_GUILD_NOT_APPROVAL:      //ギルドが参加承諾を操作せずにギルドを脱退してしまった
                                message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_GUILD_NOT_APPROVAL);
                                UIManager.I.CommonUI.OpenDialog(
                                        Dialog.Type.OK,
                                        message, (_) =>
                                        {
                                        }
                                );
                                break;

                            // Shows the ERR_GUILD_RANK_NOT_ENOUGH message text in an OK dialog,
                            // with no retry and no refresh.
                            case Network.Error.ERR_GUILD_RANK_NOT_ENOUGH:   //参加承諾処理をしようしたが自分のランクが残留ランクに満たなかった
                                message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_GUILD_RANK_NOT_ENOUGH);
                                UIManager.I.CommonUI.OpenDialog(
                                        Dialog.Type.OK,
    message, (_) =>
    {
    }
                                );
                                break;

                            // Shows the ERR_GUILD_ALREADY_JOINED message text in an OK dialog,
                            // with no retry and no refresh.
                            case Network.Error.ERR_NEW_GAME_PREMISE_AREA_NOT_CLEAR:    //指定ユーザーが別のギルドに参加済みだった
                                message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_GUILD_ALREADY_JOINED);
                                UIManager.I.CommonUI.OpenDialog(
                                        Dialog.Type.OK,
                                        message, (_) =>
                                        {
                                        }
                                );
                                break;

                            // Shows the ERR_GUILD_MEMBER_MAX_OVER message text in an OK dialog,
                            // with no retry and no refresh.
                            case Network.Error.ERR_GUILD_MEMBER_MAX_OVER:   //ギルドの人数が上限に達していた
                                message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_GUILD_MEMBER_MAX_OVER);
                                UIManager.I.CommonUI.OpenDialog(
                                        Dialog.Type.OK,
                                        message, (_) =>
                                        {
                                        }
                                );
                                break;

                            // Shows the ERR_GUILD_PERMISSION_DENIED message text in an OK dialog,
                            // with no retry and no refresh.
                            case Network.Error.ERR_GUILD_PERMISSION_DENIED:     //権限がないギルドメンバーが承諾しようとした
                                message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_GUILD_PERMISSION_DENIED);
                                UIManager.I.CommonUI.OpenDialog(
                                        Dialog.Type.OK,
                                        message, (_) =>
                                        {
                                        }
                                );
                                break;

                            // Reached by the six listed codes that have no dedicated message. A
                            // retry resends the same guild id, user id and approval value.
                            default:                                        //想定外のエラー
                                {
                                    UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
                                    {
                                        if (sel == Dialog.Result.Yes)
                                        {
                                            this.RequestGuildApprovalJoin(guildId, targetUserId, isApproval, onComplete);
                                        }
                                        else
                                        {
                                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                                        }
                                    });
                                }
                                break;
                        }
                    }
                    break;

                // Reached by any code outside the twelve listed above, with the same
                // retry-or-fatal choice.
                default:
                    {
                        UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
                        {
                            if (sel == Dialog.Result.Yes)
                            {
                                this.RequestGuildApprovalJoin(guildId, targetUserId, isApproval, onComplete);
                            }
                            else
                            {
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            }
                        });
                    }
                    break;

            }

            // Cleared for every outcome, including while an OK or retry dialog is showing.
            UIManager.I.CommonUI.FrontalCollider = false;
        });
    }

    /// <summary>
    /// リクエスト: パーティ掲示板リストから指定ユーザーIDをクリアする
    /// </summary>
    /// <param name="userId"></param>
    /// <param name="targetUser">消すユーザーのID</param>
    /// <param name="onComplete"></param>
    private void RequestPartyBoardRemoveMessage(int userId, int targetUser, Action onComplete)
    {
        // The request carries this player's id and the id of the user whose party message is to be
        // removed.
        RemovePartyMessageSendParam sendParam = new RemovePartyMessageSendParam();
        sendParam.userId = userId;
        sendParam.targetUser = targetUser;

        UIManager.I.CommonUI.FrontalCollider = true;
        NetworkManager.I.Request<RemovePartyMessageSendParam, RemovePartyMessageModel>(RemovePartyMessageModel.URL, sendParam, (ret) =>
        {
            if(ret.Error == Network.Error.None)
            {
                // The response's party list replaces the local one. Only the party count comes
                // back, so the guild badge keeps the cached player value.
                this.m_PartyBoardMessageLists = ret.result.messages;
                this.CreatePartyBoardList(m_PartyBoardMessageLists);
                this.UpdateBoardTabBadge(GlobalDataManager.I.m_Player.badgeStatus.chatUnreadCount.guild, ret.result.partyUnreadCount);
                onComplete();
            }
            else
            {
                UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
                {
                    if (sel == Dialog.Result.Yes)
                    {
                        this.RequestPartyBoardRemoveMessage(userId, targetUser, onComplete);
                    }
                    else
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
            }
            
            UIManager.I.CommonUI.FrontalCollider = false;
        });
    }

    /// <summary>
    /// 処理: 当掲示板の画面に表示されているフレンド情報からギルドにジャンプする
    /// </summary>
    /// <param name="boardMessage"></param>
    public void OpenFriendGuild(BoardMessageModel.Param boardMessage)
    {
        // Kept in a local because the callbacks below run after this method returns and need the
        // board's object.
        GameObject board = this.gameObject;

        //ギルドに未加入
        if((boardMessage.userStatus.guildId <= 0))
        {
            string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_GUILD_NOT_MEMBER);

            UIManager.I.CommonUI.OpenDialog(
                    Dialog.Type.OK,
                    message, (_) =>
                    {
                    }
            );
            return;
        }


        //ギルドシーンに遷移
        this.RequestFriendGuild(boardMessage.userStatus.guildId, () =>
        {
            // Runs only after RequestFriendGuild has stored the guild details. The guild screen is
            // created as a child of this board.
            UnityEngine.Object bpUI_Guild = Resources.Load("UI/Prefabs/UI_Guild");
            GameObject guildGo = Instantiate(bpUI_Guild) as GameObject;
            guildGo.transform.parent = board.transform;
            guildGo.transform.localScale = Vector3.one;
            guildGo.transform.localPosition = Vector3.zero;
            UI_Guild uiGuild = guildGo.GetComponent<UI_Guild>();
            if (boardMessage != null)
            {
                // Passes the guild details fetched just before this callback.
                uiGuild.OpenGuild(this.m_GuildShowInfo, board.gameObject);
            }
            // When the guild screen closes, the board is toggled off and on and then closed.
            // Closing destroys the board and, with it, the child guild screen.
            uiGuild.m_OnClose = (isFinish) =>
            {
                board.SetActive(false);
                board.SetActive(true);
                this.Close();
            };
        });
    }

    /// <summary>
    /// リクエスト: ギルド情報表示
    /// </summary>
    /// <param name="guildId">ギルドID</param>
    /// <param name="onComplete"></param>
    private void RequestFriendGuild(int guildId, Action onComplete)
    {
        // Fetches the details for a guild id taken from a board message.
        GuildShowSendParam sendParam = new GuildShowSendParam();
        sendParam.guildId = guildId;

        UIManager.I.CommonUI.FrontalCollider = true;
        NetworkManager.I.Request<GuildShowSendParam, GuildShowModel>(GuildShowModel.URL, sendParam, (ret) =>
        {
            if(ret.Error == Network.Error.None)
            {
                // Stored before onComplete, because the OpenFriendGuild callback reads this field.
                this.m_GuildShowInfo = ret.result;
                onComplete();
            }
            else
            {
                UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
                {
                    if (sel == Dialog.Result.Yes)
                    {
                        this.RequestFriendGuild(guildId, onComplete);
                    }
                    else
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
            }
            UIManager.I.CommonUI.FrontalCollider = false;
        });
    }

    /// <summary>
    /// 表示処理：BOARDタブにBadgeを表示させる
    /// </summary>
    /// <param name="guildUnreadCount">ギルド未読チャット数</param>
    /// <param name="partyUnreadCount">パーティ申請数</param>
    private void UpdateBoardTabBadge(int guildUnreadCount, int partyUnreadCount)
    {
        // A positive count shows the badge with the number. Zero or a negative count hides it and
        // leaves the old label text in place.
        if(0 < guildUnreadCount)
        {
            this.m_GuildBadgeImage.gameObject.SetActive(true);
            this.m_GuildBadgeLabel.text = guildUnreadCount.ToString();
        }
        else
        {
            this.m_GuildBadgeImage.gameObject.SetActive(false);
        }

        if(0 < partyUnreadCount)
        {
            this.m_PartyBadgeImage.gameObject.SetActive(true);
            this.m_PartyBadgeLabel.text = partyUnreadCount.ToString();
        }
        else
        {
            this.m_PartyBadgeImage.gameObject.SetActive(false);
        }

        // Both counts are cached on the player, so the next Open draws the same badges. Refresh
        // then updates the top menu, which requires Open to have set m_MenuObj first.
        GlobalDataManager.I.m_Player.badgeStatus.chatUnreadCount.guild = guildUnreadCount;
        GlobalDataManager.I.m_Player.badgeStatus.chatUnreadCount.party = partyUnreadCount;
        this.m_MenuObj.Refresh();
    }

    /// <summary>
    /// 処理: 全体チャットボードメッセージ送信処理
    /// </summary>
    public void SendGlobalMessage()
    {
        //送信メッセージのバリデーション
        string message = this.m_GlobalMessageInputLabel.text.Trim();
        // Checks the trimmed label text, so a message of only spaces counts as empty. The
        // 300-character limit applies before escaping, so the escaped text that is sent may be
        // longer.
        if (message.Length == 0)
        {
            UIManager.I.CommonUI.OpenDialog(
                    Dialog.Type.OK,
                    Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FRIEND_WARN_INPUT_MESSAGE), (_) =>
                    {
                        // Closing either warning dialog wipes the typed text.
                        this.m_GlobalMessageInputLabel.text = string.Empty;
                    });
            return;
        }
        else if (message.Length > MAX_MESSAGE_LENGTH)
        {
            // Text longer than MAX_MESSAGE_LENGTH characters is rejected with a warning and is not
            // sent.
            UIManager.I.CommonUI.OpenDialog(
                    Dialog.Type.OK,
                    Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FRIEND_WARN_TOO_LONG_MESSAGE), (_) =>
                    {
                        this.m_GlobalMessageInputLabel.text = string.Empty;
                    });
            return;
        }

        //文字列中にあるエスケープ文字の処理
        string sendMsg = JsonEscape.escape(JsonEscape.removeSpecialChars(message));   

        // メッセージ送信
        this.RequestPostGlobalBoard(sendMsg, () =>{});
    }

    /// <summary>
    /// 処理: ギルドチャットボードメッセージ送信処理
    /// </summary>
    public void SendGuildMessage()
    {
        //送信メッセージのバリデーション
        string message = this.m_GuildMessageInputLabel.text.Trim();
        // Same validation as the global send: trimmed label text must be non-empty and no longer
        // than MAX_MESSAGE_LENGTH.
        if (message.Length == 0)
        {
            UIManager.I.CommonUI.OpenDialog(
                    Dialog.Type.OK,
                    Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FRIEND_WARN_INPUT_MESSAGE), (_) =>
                    {
                        // Closing either warning dialog wipes the typed guild text.
                        this.m_GuildMessageInputLabel.text = string.Empty;
                    });
            return;
        }
        else if (message.Length > MAX_MESSAGE_LENGTH)
        {
            UIManager.I.CommonUI.OpenDialog(
                    Dialog.Type.OK,
                    Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FRIEND_WARN_TOO_LONG_MESSAGE), (_) =>
                    {
                        this.m_GuildMessageInputLabel.text = string.Empty;
                    });
            return;
        }

        //文字列中にあるエスケープ文字の処理
        string sendMsg = JsonEscape.escape(JsonEscape.removeSpecialChars(message));

        // メッセージ送信
        this.RequestPostGuildBoard(sendMsg, () =>{});
    }

    /// <summary>
    /// イベント: 全体チャット[送信する]ボタンタップ
    /// </summary>
    public void OnClickGlobalSendButton()
    {
        // The send button and the input's submit both go through the same validation and send
        // path.
        this.SendGlobalMessage();
    }

    /// <summary>
    /// イベント: 全体チャット入力EnterButtonタップ
    /// </summary>
    public void OnGlobalInputSubmit()
    {
        this.SendGlobalMessage();
    }

    /// <summary>
    /// イベント: ギルドチャット[送信する]ボタンタップ
    /// </summary>
    public void OnClickGuildSendButton()
    {
        // The guild send button and submit share SendGuildMessage.
        this.SendGuildMessage();
    }

    /// <summary>
    /// イベント: ギルドチャット入力EnterButtonタップ
    /// </summary>
    public void OnGuildInputSubmit()
    {
        this.SendGuildMessage();
    }

    /// <summary>
    /// イベント: スカウトチャット[承諾する/拒否する]ボタンタップ
    /// </summary>
    /// <param name="boardMessageModel"></param>
    /// <param name="isAproval">0: NG/1: OK</param>
    public void OnSelectApprovalButton(BoardMessageModel.Param boardMessageModel, int isAproval)
    {
        // The guild comes from the message itself, and the target user is the message's poster.
        int guildId = boardMessageModel.guildId;
        int targetUserId = boardMessageModel.userInfo.id;
        int approvalId = isAproval;
        this.RequestGuildApprovalJoin(guildId, targetUserId, approvalId, () => { });
    }

    /// <summary>
    /// イベント: 掲示板に投稿されている自動参加用[参加する]ボタンタップ
    /// </summary>
    /// <param name="boardMessageModel"></param>
    public void OnSelectJoinQuestButton(BoardMessageModel.Param boardMessageModel)
    {
        // チャットメッセージ内のゲームモードを反映
        switch (boardMessageModel.gameType)
        {
            // Maps the message's game type to the co-op mode: 0 to Coop4, 1 to Coop2p and 2 to
            // Single2p. Any other value returns before any request is sent.
            case 0:
                Singleton<CoopManager>.I.gameType = CoopManager.GameType.Coop4;
                break;

            case 1:
                Singleton<CoopManager>.I.gameType = CoopManager.GameType.Coop2p;
                break;

            case 2:
                Singleton<CoopManager>.I.gameType = CoopManager.GameType.Single2p;
                break;

            default:
                return;
        }

        // The guild activity update for the poster's guild must succeed before any scene change.
        // Its retry dialog can loop until it does.
        this.ExecGuildActivityUpdate(boardMessageModel, () =>
        {
            if(boardMessageModel.gameType == 0 || boardMessageModel.gameType == 1)
            {   //4人協力か2人協力ならSelectに、1人プレイならSingeに飛ぶ
                // These static defaults tell the portal which place, difficulty, quest and lobby
                // to preselect. The mission is cleared so no earlier choice carries over.
                UI_Portal.m_DefaultPlace = UI_Portal.Place.Select;
                UI_Portal.m_DefaultSelectDifficult = boardMessageModel.questData.difficulty;
                UI_Portal.m_DefaultSelectQuest = boardMessageModel.questData;
                UI_Portal.m_DefaultUserLobbyId = boardMessageModel.lobbyId;
                UI_Portal.m_DefaultSelectMission = null;

                // クエスト選択
                SceneManager.ChangeOutGame(OutGameManager.Scene.Portal);
                // Closes the board after the scene change has been requested.
                this.Close();
            }
            else if(boardMessageModel.gameType == 2)
            {   //1人プレイの場合はSingle2Pのクエストを開始する
                // The quest's int flag is read as hard mode only when it equals 1.
                bool isHard = (boardMessageModel.questData.isHard == 1);

                SceneManager.GoSingle2p(
                      isHard
                    , boardMessageModel.questData.areaId
                    , boardMessageModel.questData.locationId
                    , boardMessageModel.questData.questId
                    , boardMessageModel.lobbyId
                );

                this.Close();
            }
        });
    }

    /// <summary>
    /// イベント: ギルド加入承諾中表示の[参加承諾を中止する]ボタンタップ
    /// </summary>
    /// <param name="boardMessage"></param>
    /// <param name="isJoining">参加承諾中か</param>
    public void OnSelectJoinGuildButton(BoardMessageModel.Param boardMessage, bool isJoining)
    {
        // ギルドに参加する
        if(isJoining)
        {
            // Starts the guild join, and the removal below is sent right away without waiting for
            // it. The join logo appears only when the join callback runs.
            UI_GuildShowInfo uiGuildShowInfo = new UI_GuildShowInfo();
            uiGuildShowInfo.RequestJoinGuild(boardMessage.userStatus.guildId, () =>
            {
                this.ShowJoinGuildLogo();
            });
        }

        //スカウト掲示板から除外する
        this.RequestPartyBoardRemoveMessage(GlobalDataManager.I.m_Player.info.id, boardMessage.userInfo.id, () =>
        {
            // The removal response already rebuilds the party list, and this callback fetches it
            // once more.
            this.RequestPartyBoardList(() => {});
        });
    }

    /// <summary>
    /// 処理: ギルド参加ロゴ初期化処理
    /// </summary>
    private void ShowJoinGuildLogo()
    {
        // The logo is placed under the overlay GUI camera at its origin with no rotation.
        GameObject logo = (GameObject)Instantiate(Resources.Load("Logo/Prefabs/logo_guildjoined"));
        Logo logoObj = logo.GetComponent<Logo>();
        logoObj.transform.parent = UIManager.I.OverlaySystemGUICamera.transform;
        logoObj.transform.localPosition = Vector3.zero;
        logoObj.transform.localRotation = Quaternion.identity;

        LogoTrigger logoTrigger = logo.GetComponent<LogoTrigger>();
        // When the logo finishes, a completion dialog opens, and closing it clears the frontal
        // collider.
        logoTrigger.onComplete = () => {
            var message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_JOIN_GUILD_COMPLETE);
            UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, message, (Dialog.Result sel) =>
            {
                UIManager.I.CommonUI.FrontalCollider = false;
            }, false);
        };
        // The jingle starts as soon as the logo is created, not when it finishes.
        Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Areaclear, false);
    }

    /// <summary>
    /// ギルドアクティビティ更新
    /// </summary>
    /// <param name="boardMessage">ギルド掲示板の投稿情報</param>
    /// <param name="onComplete">コールバック関数</param>
    public void ExecGuildActivityUpdate(BoardMessageModel.Param boardMessage, Action onComplete = null)
    {
        // The collider is set before the request. It is cleared in the success branch just before
        // onComplete, while the error branch leaves it set during the dialog.
        UIManager.I.CommonUI.FrontalCollider = true;

        GuildActivitySendParam sendParam = new GuildActivitySendParam();
        // The activity update uses the guild id of the message's poster.
        sendParam.guildId = boardMessage.userStatus.guildId;
        NetworkManager.I.Request<GuildActivitySendParam, GuildActivityModel>(GuildActivityModel.URL, sendParam, (ret) =>
        {
            if (ret.Error == Network.Error.None)
            {
                UIManager.I.CommonUI.FrontalCollider = false; 
                onComplete();
            }
            else
            {
                UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
                {
                    if (sel == Dialog.Result.Yes)
                    {
                        this.ExecGuildActivityUpdate(boardMessage, onComplete);
                    }
                    else
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
            }
        });
    }

    /// <summary>
    /// イベント: [全体]選択ボタンタップ
    /// </summary>
    public void OnClickGlobalTabButton()
    {
        // Each tab button calls ChangeTab, which ignores a tap on the tab already open.
        this.ChangeTab(TabType.Global);
    }

    /// <summary>
    /// イベント: [ギルド]選択ボタンタップ
    /// </summary>
    public void OnClickGuildTabButton()
    {
        this.ChangeTab(TabType.Guild);
    }

    /// <summary>
    /// イベント: [パーティ]選択ボタンタップ
    /// </summary>
    public void OnClickPartyTabButton()
    {
        this.ChangeTab(TabType.Party);
    }

    /// <summary>
    /// イベント: [X]終了ボタンタップ
    /// </summary>
    public void OnClickCloseButton()
    {
        Close();
    }

    /// <summary>
    /// 後処理：閉じる
    /// </summary>
    public void Close()
    {
        // Item objects are destroyed before the handler runs and before the board itself is
        // destroyed.
        this.DestroyBoardListItem(this.m_GlobalBoardItemList);
        this.DestroyBoardListItem(this.m_GuildBoardItemList);
        this.DestroyBoardListItem(this.m_PartyBoardItemList);

        // The close handler runs at most once, because it is cleared right after it is called.
        if (this.m_OnClose != null)
        {
            this.m_OnClose();
        }
        this.m_OnClose = null;

        // Resources are unloaded and the board is destroyed, which also destroys any child such as
        // an open guild screen. Garbage is collected last.
        Singleton<ResourceManager>.I.Unload(this);
        DestroyImmediate(this.gameObject);
        GC.Collect();
    }

    /// <summary>
    /// 処理: BoardListItemを削除
    /// </summary>
    /// <param name="list">削除するリスト</param>
    private int DestroyBoardListItem(List<UI_BoardListItem> list)
    {
        // Returns the count from before clearing. The callers in this class ignore it.
        int oldListCount = list.Count;

        list.ForEach(x => {
            // Unity's equality treats destroyed objects as null, so entries already destroyed
            // elsewhere are skipped.
            if (x != null)
            {
                x.UnloadResource();
                DestroyImmediate(x.gameObject);
            }
        });
        // The list is always emptied, so calling this twice in a row is harmless.
        list.Clear();

        return oldListCount;
    }

    /// <summary>
    /// 画面を閉じた時のハンドラ
    /// </summary>
    public System.Action m_OnClose;

    /// <summary>
    /// トップメニューへの参照
    /// </summary>
    UI_TopMenu m_MenuObj;

    /// <summary>
    /// 現在開かれているタブの種類
    /// </summary>
    TabType m_TabType;
}
