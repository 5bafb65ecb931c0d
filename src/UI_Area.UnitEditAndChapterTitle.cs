/*
 * Drives parts of the quest-selection screen. It opens the unit-edit list over a blurred
 * background and, when the list closes, sends a deck update only if the hand units or the deck
 * number changed. It switches the active deck through the same deck-update request, and it loads a
 * location background either as a plain texture or as an instantiated prefab that renders into a
 * render texture. It shows guild-tutorial talk windows and pointer fingers gated on tutorial
 * flags, and it plays a one-time chapter title fade along the path OccurChapterTitle →
 * PrepareChapterTitle → ChapterTitleCoroutine → PickupChapterTitle. The network handlers share one
 * pattern: success copies the returned cards and decks into the player data and calls
 * RefreshDecks, while a Yes/No error dialog retries the same request on Yes and goes to the Fatal
 * scene on No.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System;

/// <summary>
/// クエスト選択画面.
/// </summary>
public partial class UI_Area : UIController
{
    // prefab
    [System.Serializable]
    public partial class ChapterTitleInfo
    {
        /// <summary>
        /// Root of the chapter title. PrepareChapterTitle activates it and PickupChapterTitle
        /// deactivates it, and every iTween fade in ChapterTitleCoroutine is attached to its
        /// GameObject.
        /// </summary>
        public GameObject m_ChapterTitle;   // 章タイトル
        /// <summary>
        /// Faded out last, by the third tween in ChapterTitleCoroutine, which waits until this
        /// sprite's alpha drops below 1.
        /// </summary>
        public UISprite m_SpriteBG;         // 章タイトルの背景
        /// <summary>
        /// Hidden until the title texture has loaded. After that its alpha is driven from 0 to 1
        /// and back to 0.
        /// </summary>
        public UITexture m_TexTitle;        // 章タイトルテクスチャ
        /// <summary>
        /// Optional: PrepareChapterTitle and PickupChapterTitle both null-check it, so a prefab
        /// without an event icon still works.
        /// </summary>
        public GameObject m_EventIcon;      // イベントアイコン
    }

    /// <summary>
    /// ユニット編成リスト.
    /// </summary>
    /// <param name="onCloseUnitEditList">閉じる時</param>
    public void OpenUnitEditList( Action onCloseUnitEditList )
    {
        // The prefab is parented under the UI camera. Its local scale and position are reset after
        // parenting so it sits at the camera's origin at unit size.
        GameObject created = Instantiate( Resources.Load( "UI/Prefabs/UI_UnitEditList" ) ) as GameObject;
        created.transform.parent = Singleton<UIManager>.I.UICamera.transform;           // UIカメラをセット
        created.transform.localScale = Vector3.one;
        created.transform.localPosition = Vector3.zero;
        // Kept in a field so the close callback can destroy the list's GameObject.
        m_UnitEditList = created.GetComponent<UI_UnitEditList>();

        // 透過背景を追加
        m_AreaBGCamera = Instantiate( Resources.Load( "UI/Prefabs/AreaBGCamera" ) ) as GameObject;
        // This camera is not parented; only its local scale and position are reset.
        m_AreaBGCamera.transform.localScale = Vector3.one;
        m_AreaBGCamera.transform.localPosition = Vector3.zero;

        // カメラが移動してもブラーが聞くように調整
        var camera = m_AreaBGCamera.GetComponent<Camera>();

        // The blurred render texture from the map info goes onto the quad's shared material, so
        // the translucent background shows the blurred map behind the list. Because sharedMaterial
        // is used, every renderer sharing that material gets the new texture.
        var meshRenderer = m_AreaBGCamera.transform.FindChild( "Quad" ).GetComponent<Renderer>();
        if ( meshRenderer != null )
        {
            meshRenderer.sharedMaterial.mainTexture = m_MapInfo.m_BlurRtRes;
        }

        // 元デッキ取得
        var deckNo = Singleton<GlobalDataManager>.I.m_Player.status.deckNo;
        
        // 各画面をOUT
        ScreenOut();

        // ユニット編成リストビューオープン
        m_UnitEditList.gameObject.SetActive( true );
        // The callback receives the edited unit array. deckNo, captured before opening, lets it
        // tell whether the deck number was changed while the list was open.
        m_UnitEditList.Open( Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units, true, ( UnitModel.Param based, UnitModel.Param[] units ) =>
        {
            // The current deck's hand units are the baseline that the returned array is compared
            // against.
            var currentUnits = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits;

            // An update is sent only when the returned array holds 1 to 4 units and differs from
            // the hand: a different length, any position holding a different unit, or a changed
            // deck number. Example: hand [A,B,C] and returned [A,C,B] mismatch at indices 1 and 2,
            // so needUpdate is true. Returned [A,B,C] with the same deck number gives false. A
            // null, empty or 5+ array always takes the no-update branch.
            bool needUpdate = ( units != null && // unitsがnullでないか
                                ( units != null && units.Length <= 4 ) && // ４以下か
                                ( units != null && units.Length > 0 ) ) && // 0じゃないか
                              ( currentUnits.Count != units.Length || // ユニット数が違う
                                currentUnits.Select( ( v, i ) => new { v = v, i = i } ).Where( ( u ) =>
                                {
                                    // Reached only when the counts are equal, so units[u.i] stays
                                    // in range. The comparison uses the != operator of
                                    // UnitModel.Param.
                                    return u.v != units[ u.i ];
                                } ).Count() > 0 ||
                                deckNo != Singleton<GlobalDataManager>.I.m_Player.status.deckNo );

            // Input is blocked while the request is in flight and unblocked in its callback before
            // the result is handled. The else branch restores the deck number captured before
            // opening, so a deck switch made inside the list is dropped when nothing is sent.
            if ( needUpdate )
            {
                // 入力を不可にする
                Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
                // 編成に変更がある
                RequestDeckUpdate( units, ( ret ) =>
                {
                    // 入力可にする
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    // ret is false only after the OK dialog for the equipment error. In that case
                    // the game moves to the Fatal scene instead of tearing down the list.
                    if ( ret )
                    {
                        // 各画面をIN
                        ScreenIn();
                        // 元に戻す
                        onCloseUnitEditList();
                        // UI　Destory
                        Destroy( m_UnitEditList.gameObject );
                        Destroy( m_AreaBGCamera );
                    }
                    else
                    {
                        SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
                    }
                } );
            }
            else
            {
                // デッキ数元に戻す
                Singleton<GlobalDataManager>.I.m_Player.status.deckNo = deckNo;
                // 各画面をIN
                ScreenIn();
                // 元に戻す
                onCloseUnitEditList();
                // UI　Destory
                Destroy( m_UnitEditList.gameObject );
                // Same teardown as the success branch. The screen is restored and the caller
                // notified before the list and background camera are destroyed.
                Destroy( m_AreaBGCamera );
            }
        }, false );
    }
    
    /// <summary>
    /// エリート表彰報酬リクエスト.
    /// </summary>
    private void RequestEliteRewards(int userId, Action onComplete)
    {
        // On success, m_EliteRankingRewards is set before onComplete runs, so the callback can
        // read the rewards.
        EliteRankingRewardSendParam send = new EliteRankingRewardSendParam();
        send.userId = userId;
        Singleton<NetworkManager>.I.Request<EliteRankingRewardSendParam,EliteRankingRewardModel>( EliteRankingRewardModel.URL, send,
        // 成功
        ( ret ) =>
        {
            // Any error other than None opens a Yes/No dialog. Yes re-sends the request with the
            // same userId and onComplete, and No moves to the Fatal scene. Retries have no count
            // limit.
            switch ( ret.Error )
            {
                case App.Network.Error.None:
                    {
                        m_EliteRankingRewards = ret.result;
                        onComplete();
                    }
                    break;
                default:
                    Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, ( s ) =>
                    {
                        if ( s == Dialog.Result.Yes )
            			{
                			RequestEliteRewards(userId, onComplete);
						}
                        else
                        {
                            SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
                        }
                    } );
                    break;
            }
        },
        // 通信していても返ってくること無いからエラー
        string.Empty );
    }

    /// <summary>
    /// デッキ編成更新リクエスト.
    /// </summary>
    /// <param name="onComplete">完了.</param>
    private void RequestDeckUpdate( UnitModel.Param[] units, Action<bool> onComplete )
    {
        // 送信
        DeckUpdateDeckSendParam send = new DeckUpdateDeckSendParam();

        // Sends whichever deck number is current in the player status at send time. From
        // OpenUnitEditList, that may be a deck selected inside the list.
        send.dn = Singleton<GlobalDataManager>.I.m_Player.status.deckNo;

        // ユニットUeidのみセット
        send.SetUeids( units );

        // 送信
        Singleton<NetworkManager>.I.Request<DeckUpdateDeckSendParam, DeckUpdateDeck>( DeckUpdateDeck.URL, send,
            // 成功
            ( ret ) =>
            {
                // Success replaces the stock cards and the deck list with the server's, and
                // rebuilds the deck data through RefreshDecks before reporting true.
                switch ( ret.Error )
                {
                    case App.Network.Error.None:
                        {
                            Singleton<GlobalDataManager>.I.m_Player.stockCards = ret.result.cards;
                            Singleton<GlobalDataManager>.I.m_Player.decks = ret.result.decks;
                            Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

                            if ( onComplete != null )
                            {
                                onComplete( true );
                            }
                        }
                        break;

                    // This error is not retried. After the OK dialog, onComplete gets false, which
                    // OpenUnitEditList turns into a move to the Fatal scene.
                    case App.Network.Error.ERR_DECK_NO_SET_EQUIPMENT:
                        Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, ret.Error, ( s ) =>
                        {
                            if ( onComplete != null )
                            {
                                onComplete( false );
                            }
                        } );
                        break;

                    default:
                        // Other errors: Yes retries with the same units and callback, and No goes
                        // to the Fatal scene without calling onComplete.
                        Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, ( s ) =>
                        {
                            if ( s == Dialog.Result.Yes )
                            {
                                RequestDeckUpdate( units, onComplete );
                            }
                            else
                            {
                                SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
                            }
                        } );
                        break;
                }
            },
            // 通信していても返ってくること無いからエラー
            string.Empty );
    }

    /// <summary>
    /// 各画面をOUT
    /// </summary>
    private void ScreenOut()
    {
        // Hides the top menu with zero duration, then the coop place, the map and the common
        // background, so the edit list is shown on its own. ScreenIn reverses each step.
        Singleton<OutGameManager>.I.Menu.ScreenOutTopMenu(0f);
        m_PlaceCoop.SetActive( false );
        m_PlaceMap.SetActive( false );
        m_CommonBG.SetActive( false );
		// 画面エフェクトを消す
        Singleton<UIManager>.I.UIEnvironmentScreenEffect.SetActive( false );
    }

    /// <summary>
    /// 各画面をIN.
    /// </summary>
    private void ScreenIn()
    {
        // Reverses ScreenOut. The screen parts and effect are reactivated first and the top menu
        // is shown last, also with zero duration.
        m_PlaceCoop.SetActive( true );
        m_PlaceMap.SetActive( true );
        m_CommonBG.SetActive( true );
		Singleton<UIManager>.I.UIEnvironmentScreenEffect.SetActive( true );
        Singleton<OutGameManager>.I.Menu.ScreenInTopMenu(0f);
    }

    /// <summary>
    /// クエスト詳細設定
    /// </summary>
    /// <param name="location">ロケーション</param>
    public void SetCoopLocation( LocationModel.Param location )
    {
        // イベント背景画像の場合
        if ( location.IsEventBgImage() )
        {
            // The static texture is hidden before the async load starts, so the previous
            // location's image is not shown while loading.
            if ( m_LocationInfo != null && m_LocationInfo.m_TextureImage != null )
            {
                m_LocationInfo.m_TextureImage.gameObject.SetActive( false );
            }

            // アセットロード
            Singleton<ResourceManager>.I.LoadAsyncRequest( location.GetImageAssetPath(), this,
            ( asset ) =>
            {
                // The callback runs after the load finishes, so m_LocationInfo and its texture
                // image are checked again at that point. The prefab object reference is set to
                // null before the loaded texture is shown.
                if ( m_LocationInfo != null && m_LocationInfo.m_TextureImage != null )
                {
                    m_LocationInfo.LocationPrefabObject = null;
                    m_LocationInfo.m_TextureImage.gameObject.SetActive( true );
                    m_LocationInfo.m_TextureImage.mainTexture = asset.asset as Texture2D;
                }
            }, true );
        }
        else
        {
            // アセットロード
            Singleton<ResourceManager>.I.LoadAsyncRequest( location.GetPrefabAssetPath(), this,
            ( asset ) =>
            {
                // The prefab is instantiated under the OutGameManager transform at its origin and
                // at unit scale.
                if ( m_LocationInfo != null )
                {
                    // インスタンス化
                    m_LocationInfo.LocationPrefabObject = Instantiate( asset.asset as GameObject ) as GameObject;
                    // 親を設定
                    m_LocationInfo.LocationPrefabObject.transform.parent = Singleton<OutGameManager>.I.transform;
                    m_LocationInfo.LocationPrefabObject.transform.localPosition = Vector3.zero;
                    m_LocationInfo.LocationPrefabObject.transform.localScale = Vector3.one;

                    // バックグラウンドカメラのRenderTextureを変更
                    var backgroundCameraTransform = m_LocationInfo.LocationPrefabObject.transform.FindChild("BGCamera");
                    // BGCamera is optional. When present, its output is redirected into the
                    // location's render texture. Its viewport rect is read before assigning
                    // targetTexture and written back afterwards, so the camera keeps the same
                    // viewport.
                    var backgroundCamera = (backgroundCameraTransform != null) ? backgroundCameraTransform.GetComponent<Camera>() : null;
                    if (backgroundCamera != null)
                    {
                        var rect = backgroundCamera.rect;
                        backgroundCamera.targetTexture = m_LocationInfo.m_RenderTexture;
                        backgroundCamera.rect = rect;
                    }

                    // 雲とか中身がBGのやつはこれがないと見えない
                    m_LocationInfo.m_TextureImage.mainTexture = m_LocationInfo.m_RenderTexture;
                    // The texture and shader are set whether or not a BGCamera was found.
                    m_LocationInfo.m_TextureImage.shader = m_LocationInfo.m_RenderShader;
                }
            }, true );
        }
    }
    /// <summary>
    /// デッキ切り替え.
    /// </summary>
    private void RequestDeckNoUpdate( Action<bool> onComplete )
    {
        // デッキが同じならリクエストしない
        if ( Singleton<GlobalDataManager>.I.m_Player.status.deckNo == m_DeckInfo.m_CurrentDeckNo )
        {
            // When the selected deck is already current, no request is sent. Input is unblocked
            // and onComplete(true) is called synchronously.
            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
            onComplete( true );
        }
        else
        {
            // 送信
            DeckUpdateDeckSendParam send = new DeckUpdateDeckSendParam();

            // The selected number is kept in a local so the success handler stores exactly the
            // deck that was sent.
            int deckNo = m_DeckInfo.m_CurrentDeckNo;
            send.dn = deckNo;

            // 現在ハンドにあるユニットのUeidを送信
            var handUnits = Singleton<GlobalDataManager>.I.m_Player.decks[deckNo].HandUnits;
            // The selected deck's hand units are re-sent unchanged; this request switches decks by
            // number rather than editing units.
            var units = handUnits.ToArray();

            // ユニットUeidのみセット
            send.SetUeids( units );

            // CommonUI停止
            Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

            // 送信
            Singleton<NetworkManager>.I.Request<DeckUpdateDeckSendParam, DeckUpdateDeck>( DeckUpdateDeck.URL, send,
                // 成功
                ( ret ) =>
                {
                    switch ( ret.Error )
                    {
                        // 編成更新必須
                        case App.Network.Error.ERR_DECK_NOT_UPDATE:
                        // Both errors show the quest-cost-over message and, after OK, go to the
                        // Inn scene instead of retrying. onComplete is not called on this path.
                        case App.Network.Error.ERR_DECK_NO_SET_EQUIPMENT:
                            {
                                var message = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ERR_QUEST_COST_OVER );
                                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, message, ( sel ) =>
                                {
                                    SceneManager.ChangeOutGame( OutGameManager.Scene.Inn );
                                }, false );
                            }
                            break;

                        // Player data is replaced as in RequestDeckUpdate, and only then is
                        // status.deckNo set to the new deck.
                        case App.Network.Error.None:
                            {
                                Singleton<GlobalDataManager>.I.m_Player.stockCards = ret.result.cards;
                                Singleton<GlobalDataManager>.I.m_Player.decks = ret.result.decks;
                                Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

                                // デッキ番号を更新
                                Singleton<GlobalDataManager>.I.m_Player.status.deckNo = deckNo;
                                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                if ( onComplete != null )
                                {
                                    onComplete( true );
                                }
                            }
                            break;
                            
                        default:
                            // Yes re-runs the whole method, which re-reads m_CurrentDeckNo and
                            // repeats the same-deck check. No unblocks input and goes to the Fatal
                            // scene.
                            Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, ( s ) =>
                            {
                                if ( s == Dialog.Result.Yes )
                                {
                                    RequestDeckNoUpdate( onComplete );
                                }
                                else
                                {
                                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                    SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
                                }
                            } );
                            break;
                    }
                },
                // 通信していても返ってくること無いからエラー
                string.Empty );
        }
    }
    /// <summary>
    /// 	ユーザ名入力紐づけがOKの場合の実行内容を記述しているメソッド.
    /// </summary>
    private void popInputUserName()
    {
        // Any existing name-entry UI is destroyed first, so at most one instance is kept in
        // m_InputUserName.
        if( m_InputUserName != null ) {
            Destroy( m_InputUserName.gameObject );
            m_InputUserName = null;
        }

        // Parented under SystemGUIParent. Unlike the edit list, the world position is zeroed here
        // rather than the local position.
        GameObject created = Instantiate( Resources.Load( "UI/Prefabs/UI_InputUserName" ) ) as GameObject;
        created.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;           // UIカメラをセット
        created.transform.localScale = Vector3.one;
        created.transform.position = Vector3.zero;
        m_InputUserName = created.GetComponent<UI_InputUserName>();
        // On close, the name-entry UI is destroyed and a single-page talk window is shown; when
        // that closes, the achievement UI is created. Because the field is nulled, a second close
        // does nothing.
        m_InputUserName.m_OnClose = () => {
            if( m_InputUserName != null ) {
                Destroy( m_InputUserName.gameObject );
                m_InputUserName = null;

                UI_SimpleTalk simpleTalk = CreateSimpleTalk( Singleton<UIManager>.I.SystemGUIParent );
                UI_SimpleTalk.OpenInfo info = new UI_SimpleTalk.OpenInfo();
                UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo();
                pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TUTO_TALK_ACHIEVEMENT );
                pageInfo.SetCharacter( 20600000 );
                info.m_PageInfos.Add( pageInfo );
                simpleTalk.Open( info, () => {
                    DestroySimpleTalk();
                    Singleton<OutGameManager>.I.Menu.createAchievement();
                });
            }
        };
    }
    /// <summary>
    /// Registers a guild-close callback that re-enables the guild button and sets the
    /// guild_quest_call flag. It then shows one talk page and, once the page closes, points a
    /// finger at the guild button. The flag set here later makes GuildQuestTutorial show its talk.
    /// </summary>
    private void GuildTutorial() {
        Singleton<OutGameManager>.I.Menu.m_GuildCloseCallBack = () => {
            Singleton<OutGameManager>.I.Menu.GuildButtonStatusChange( true );
            Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial( "guild_quest_call" );
        };

        UI_SimpleTalk simpleTalk = CreateSimpleTalk( Singleton<UIManager>.I.SystemGUIParent );
        UI_SimpleTalk.OpenInfo info = new UI_SimpleTalk.OpenInfo();
        UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo();
        pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TUTO_TALK_GUILD1 );
        pageInfo.SetCharacter( 10500150 );
        info.m_PageInfos.Add( pageInfo );
        simpleTalk.Open( info, () => {
            DestroySimpleTalk();
            Singleton<OutGameManager>.I.Menu.UIFingerCreateFinger( Singleton<OutGameManager>.I.Menu.GuildButton, true, true, true  );
        });
    }
    /// <summary>
    /// Shows the guild quest intro talk in two cases. The first is when the guild tutorial is done,
    /// the guild quest is not, and guild_quest_start is unset. The second is whenever
    /// guild_quest_call is set. Closing the talk sets guild_quest_start, which
    /// GuildTutorialLocationFinger requires.
    /// </summary>
    public void GuildQuestTutorial() {
        if( ( !Singleton<GlobalDataManager>.I.m_Tutorial.IsGuildQuestEnd() &&
              Singleton<GlobalDataManager>.I.m_Tutorial.IsGuildEnd() &&
              !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial( "guild_quest_start" ) ) ||
            Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial( "guild_quest_call" ) ) {
            CreateSimpleTalk( Singleton<UIManager>.I.SystemGUIParent.gameObject );
            UI_SimpleTalk.OpenInfo info = new UI_SimpleTalk.OpenInfo();
            UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo();
            pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TUTO_TALK_GUILD6 );
            pageInfo.SetCharacter( 10500150 );
            info.m_PageInfos.Add( pageInfo );
            m_SimpleTalk.Open( info, () => {
                DestroySimpleTalk();
                Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial( "guild_quest_start" );
            } );
        }
    }
    private void GuildTutorialMapFinger() {
    }
    /// <summary>
    /// Points a finger at the first quest list item, but only while the guild quest tutorial is
    /// pending, the guild tutorial is done and guild_quest_start is set. The previous finger is
    /// destroyed first, so repeated calls leave one finger.
    /// </summary>
    private void GuildTutorialLocationFinger() {
        // ギルドクエストチェック
        if( !Singleton<GlobalDataManager>.I.m_Tutorial.IsGuildQuestEnd() ) {
            if( Singleton<GlobalDataManager>.I.m_Tutorial.IsGuildEnd() ) {
                if( Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial( "guild_quest_start" ) ) {
                    if( m_FingerObjLocation != null ) {
                        Destroy( m_FingerObjLocation );
                        m_FingerObjLocation = null;
                    }
                    if( m_LocationInfo.m_QuestListItems.Count > 0 ) { m_FingerObjLocation = CreateFinger( m_LocationInfo.m_QuestListItems[ 0 ].gameObject , true , false, false ); }
                }
            }
        }
    }
    /// <summary>
    /// Runs only when the first quest of the current location, in m_Quests order, is the guild
    /// tutorial quest. It points at the first friend item and disables that item's button, then
    /// shows a talk. Closing the talk removes the menu finger, points at the second friend item and
    /// shows a second talk.
    /// </summary>
    private void GuildTutorialFriendFinger() {
        // ギルドクエストチェック
        if( !Singleton<GlobalDataManager>.I.m_Tutorial.IsGuildQuestEnd() ) {
            if( Singleton<GlobalDataManager>.I.m_Tutorial.IsGuildEnd() ) {
                if( m_LocationInfo.m_Quests == null ) { return; }
                var questQuery = m_LocationInfo.m_Quests.Where( ( q ) => { return q.locationId == Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId; } );
                var locationQuests = questQuery.ToList();
                if( locationQuests.Count > 0 && Singleton<GlobalDataManager>.I.m_Tutorial.GUILD_TUTO_QUEST_ID == locationQuests[ 0 ].questId ) {
                    if( m_FingerObjFriend != null ) {
                        Destroy( m_FingerObjFriend );
                        m_FingerObjFriend = null;
                    }
                    if( m_FriendInfo.m_FriendListItems.Count > 0 ) {
                        // i counts items so that only index 0 gets the finger. The close callback
                        // resets and reuses the same variable to pick index 1, and with a single
                        // friend it points at nothing there.
                        int i = 0;
                        foreach( var item in m_FriendInfo.m_FriendListItems ) {
                            if( i++ == 0 ) {
                                CreateFinger( item.gameObject, true, true, false );
                                item.ButtonRoot.enabled = false;
                            }
                        }

                        var simpleTalk = CreateSimpleTalk( Singleton<UIManager>.I.SystemGUIParent );
                        var info = new UI_SimpleTalk.OpenInfo();
                        var pageInfo = new UI_SimpleTalk.PageInfo();
                        // Negating y mirrors the page's default vertical window position about
                        // zero. The second talk below does the same.
                        pageInfo.m_WindowPos.y *= -1;
                        pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TUTO_TALK_GUILD7 );
                        pageInfo.SetCharacter( 10500150 );
                        info.m_PageInfos.Add( pageInfo );
                        simpleTalk.Open( info, () => {
                            DestroySimpleTalk();
                            Singleton<OutGameManager>.I.Menu.UIFingerDestroyFinger();

                            i = 0;
                            foreach( var item in m_FriendInfo.m_FriendListItems ) {
                                if( i++ == 1 ) {
                                    CreateFinger( item.gameObject, true, true, false  );
                                }
                            }

                            var nextSimpleTalk = CreateSimpleTalk( Singleton<UIManager>.I.SystemGUIParent );
                            var nextOpenInfo = new UI_SimpleTalk.OpenInfo();
                            var nextPageInfo = new UI_SimpleTalk.PageInfo();
                            nextPageInfo.m_WindowPos.y *= -1;
                            nextPageInfo.m_Body = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TUTO_TALK_GUILD8 );
                            nextPageInfo.SetCharacter( 10500150 );
                            nextOpenInfo.m_PageInfos.Add( nextPageInfo );
                            nextSimpleTalk.Open( nextOpenInfo, () => {
                                DestroySimpleTalk();
                            });
                        } );
                    }
                }
            }
        }
    }
    /// <summary>
    /// Uses the same gating as the friend finger, then points a finger at the deck OK button and
    /// replaces any finger already held in m_FingerObjDeck.
    /// </summary>
    private void GuildTutorialDeckFinger() {
        // ギルドクエストチェック
        if( !Singleton<GlobalDataManager>.I.m_Tutorial.IsGuildQuestEnd() ) {
            if( Singleton<GlobalDataManager>.I.m_Tutorial.IsGuildEnd() ) {
                if( m_LocationInfo.m_Quests == null ) { return; }
                var questQuery = m_LocationInfo.m_Quests.Where( ( q ) => { return q.locationId == Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId; } );
                var locationQuests = questQuery.ToList();
                if( locationQuests.Count > 0 && Singleton<GlobalDataManager>.I.m_Tutorial.GUILD_TUTO_QUEST_ID == locationQuests[ 0 ].questId ) {
                    if( m_FingerObjDeck != null ) {
                        Destroy( m_FingerObjDeck );
                        m_FingerObjDeck = null;
                    }
                    m_FingerObjDeck = CreateFinger( m_DeckInfo.m_ButtonOK.gameObject, true, true, false );
                }
            }
        }
    }
    /// <summary>
    /// Closes the top and bottom menus, hides the event icon and shows the chapter title root.
    /// PickupChapterTitle undoes each of these steps.
    /// </summary>
    private void PrepareChapterTitle()
    {
        Singleton<OutGameManager>.I.Menu.CloseTopMenu();                    // 上部の広場を閉じる
        Singleton<OutGameManager>.I.Menu.CloseBottomMenu();                 // 下部の広場を閉じる

        // イベントアイコンを見えなくする
        if ( m_ChapterTitleInfo.m_EventIcon != null )
        {
            m_ChapterTitleInfo.m_EventIcon.SetActive( false );
        }
        m_ChapterTitleInfo.m_ChapterTitle.SetActive( true );
    }

    private void PickupChapterTitle()
    {
        Singleton<OutGameManager>.I.Menu.OpenTopMenu();                     // 上部の広場を開く
        Singleton<OutGameManager>.I.Menu.OpenBottomMenu();                  // 下部の広場を開く

        // イベントアイコンを見えるようにする
        if ( m_ChapterTitleInfo.m_EventIcon != null )
        {
            m_ChapterTitleInfo.m_EventIcon.SetActive( true );
        }
        m_ChapterTitleInfo.m_ChapterTitle.SetActive( false );
    }

    /// <summary>
    /// When HaveToOccurChapterTitle says no, onComplete runs at once and nothing is shown.
    /// Otherwise onComplete runs at the end of the coroutine.
    /// </summary>
    private void OccurChapterTitle(Action onComplete = null)
    {
        if ( !HaveToOccurChapterTitle() )
        {
            if ( onComplete != null )
            {
                onComplete();
            }
            return;
        }

        PrepareChapterTitle();

        // 表示開始
        StartCoroutine( ChapterTitleCoroutine( onComplete ) );
    }

    /// <summary>
    /// Each of the three exits (empty path, texture not loaded, normal end) calls
    /// PickupChapterTitle and then onComplete, so the menus come back on every path.
    /// </summary>
    private IEnumerator ChapterTitleCoroutine(Action onComplete = null)
    {
        // チャプター名
        string pathTitle = GetChapterTitlePath();

        // 読み込めなかったら諦める
        if ( string.IsNullOrEmpty( pathTitle ) )
        {
            PickupChapterTitle();

            if ( onComplete != null )
            {
                onComplete();
            }
            yield break;
        }

        // タイトルを隠して背景を表示
        m_ChapterTitleInfo.m_TexTitle.gameObject.SetActive( false );
        m_ChapterTitleInfo.m_SpriteBG.gameObject.SetActive( true );

        // Waits for the async load, then fetches the asset synchronously. A missing asset or one
        // that is not a Texture2D is unloaded and the coroutine exits.
        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync( pathTitle, this ) );

        Texture2D textureTitle = Singleton<ResourceManager>.I.Load( pathTitle ) as Texture2D;
        if ( textureTitle == null )
        {
            Singleton<ResourceManager>.I.Unload( pathTitle, this );

            PickupChapterTitle();

            if ( onComplete != null )
            {
                onComplete();
            }
            yield break;
        }

        // タイトル画像を表示
        m_ChapterTitleInfo.m_TexTitle.gameObject.SetActive( true );
        m_ChapterTitleInfo.m_TexTitle.mainTexture = textureTitle;
        // Resizes the widget to the loaded texture's pixel size before the fade starts.
        m_ChapterTitleInfo.m_TexTitle.MakePixelPerfect();

        // アルファを０
        m_ChapterTitleInfo.m_TexTitle.alpha = 0f;

        // These flags are set only in the tween completion callbacks, which compare the final
        // alpha with 1. The while loops poll them once per frame, so the tweens run as sequential
        // steps. Example: the fade-in ends at alpha 1, which sets bVisibleTitle true and ends the
        // first loop; the fade-out ends at 0, which sets it false and ends the second loop.
        bool bVisibleTitle = false;
        bool bVisibleBG = true;
        Action<float> onUpdateTitleAlpha = ( val ) =>
        {
            m_ChapterTitleInfo.m_TexTitle.alpha = val;
        };
        Action onCompleteTitleAlpha = () =>
        {
            bVisibleTitle = ( m_ChapterTitleInfo.m_TexTitle.alpha < 1f ) ? false : true;
        };
        Action<float> onUpdateBGAlpha = ( val ) =>
        {
            m_ChapterTitleInfo.m_SpriteBG.alpha = val;
        };
        Action onCompleteBGAlpha = () =>
        {
            bVisibleBG = ( m_ChapterTitleInfo.m_SpriteBG.alpha < 1f ) ? false : true;
        };

        // アルファを１まで上げる
        iTween.ValueTo( m_ChapterTitleInfo.m_ChapterTitle.gameObject, iTween.Hash(
                                      "from", 0, "to", 1,
                                      "time", m_ChapterTitleInfo.m_EaseTimeTitleIn,
                                      "easeType", m_ChapterTitleInfo.m_EaseTypeTitleIn,
                                      "oncomplete", onCompleteTitleAlpha,
                                      "onupdate", onUpdateTitleAlpha ) );
        while ( !bVisibleTitle )
        {
            yield return new WaitForEndOfFrame();
        }

        // ちょっと待ってから
        yield return new WaitForSeconds( m_ChapterTitleInfo.m_KeepTime );

        // 消す
        iTween.ValueTo( m_ChapterTitleInfo.m_ChapterTitle.gameObject, iTween.Hash(
                                      "from", 1, "to", 0,
                                      "time", m_ChapterTitleInfo.m_EaseTimeTitleOut,
                                      "easeType", m_ChapterTitleInfo.m_EaseTypeTitleOut,
                                      "oncomplete", onCompleteTitleAlpha,
                                      "onupdate", onUpdateTitleAlpha ) );
        while ( bVisibleTitle )
        {
            yield return new WaitForEndOfFrame();
        }

        // Fades the background sprite from 1 to 0 after the title is gone. The tween runs on the
        // same GameObject as the title tweens.
        iTween.ValueTo( m_ChapterTitleInfo.m_ChapterTitle.gameObject, iTween.Hash(
                                      "from", 1, "to", 0,
                                      "time", m_ChapterTitleInfo.m_EaseTimeBGOut,
                                      "easeType", m_ChapterTitleInfo.m_EaseTypeBGOut,
                                      "oncomplete", onCompleteBGAlpha,
                                      "onupdate", onUpdateBGAlpha ) );
        while ( bVisibleBG )
        {
            yield return new WaitForEndOfFrame();
        }

        // 読んだ記録を残す
        Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetLocationTalk( GetTitleName() );

        // The read record is written before unloading. HaveToOccurChapterTitle checks that record,
        // so this area's title is not shown again.
        Singleton<ResourceManager>.I.Unload( pathTitle, this );

        PickupChapterTitle();

        if ( onComplete != null )
        {
            onComplete();
        }
    }

    /// <summary>
    /// True only when all of these hold: the area id is 2 or higher, the location has a quest list,
    /// the last quest difficulty was Normal, no quest is past New or has beforeRead or afterRead
    /// above 0, and no read record exists. Example: area 5 with every quest New, both counters 0
    /// and no chapter_title005 record returns true.
    /// </summary>
    private bool HaveToOccurChapterTitle()
    {
        if ( m_LocationInfo == null )
        {
            return false;
        }
        if (m_LocationInfo.m_Quests == null)
        {
            return false; // 探索クエストは表示を飛ばす。
        }
        if (Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty != AreaModel.Param.Difficulty.Normal)
        {
            return false; // イージークエクリア時は表示を飛ばす。
        }
        if (Singleton<GlobalDataManager>.I.m_CurrentArea.areaId < 2)
        {
            return false;
        }
        var hasFirstStep = false;
        // Every quest is visited. One quest that is not New, or that has a read counter above 0,
        // is enough to skip the title.
        m_LocationInfo.m_Quests.ForEach(quest =>
        {
            if (quest.QuestStatus != QuestModel.Param.Status.New)
            {
                hasFirstStep = true;
            }
            if (quest.beforeRead > 0 || quest.afterRead > 0)
            {
                hasFirstStep = true;
            }
        });

        if ( hasFirstStep )
        {
            return false;
        }

        hasFirstStep = Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLocationTalk(GetTitleName());

        return !hasFirstStep;
    }
    /// <summary>
    /// Area id 7 gives chapter_title007, since D3 pads to three digits; ids of 1000 or more get
    /// more digits. The result is the read-record key.
    /// </summary>
    private string GetTitleName()
    {
        if ( Singleton<GlobalDataManager>.I.m_CurrentArea.areaId < 2 )
        {
            return  string.Empty;
        }
        return string.Format( "chapter_title{0:D3}", Singleton<GlobalDataManager>.I.m_CurrentArea.areaId );
    }
    /// <summary>
    /// Area id 7 gives Area/007/chapter_title.png. Ids below 2 give an empty string, which the
    /// coroutine treats as nothing to load.
    /// </summary>
    private string GetChapterTitlePath()
    {
        if ( Singleton<GlobalDataManager>.I.m_CurrentArea.areaId < 2 )
        {
            return  string.Empty;
        }
        return string.Format( "Area/{0:D3}/chapter_title.png", Singleton<GlobalDataManager>.I.m_CurrentArea.areaId );
    }
}
