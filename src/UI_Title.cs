/*
 * Runs the startup sequence behind the title screen. Open hides the widgets, picks a path from the
 * saved token and first-quest state, and signs in to Game Center under a 30-second timeout. It
 * then reconciles the Game Center player with the local cookie account on the server and asks the
 * server whether the account is registered. That answer feeds OpenProc, which either skips
 * straight to GotoArea or shows the animated title and waits for a tap. GotoArea fetches default
 * weapons and changes to the StartupDownload scene, while server errors loop back through retry
 * dialogs, end in the Fatal scene, or, for a banned account, stop at an overlay.
 */
using UnityEngine;
using App.Network;

/// <summary>
/// タイトル画面
/// </summary>
public class UI_Title : UIController
{
    #region メンバ変数

    // pathリソース
    private const string pathTitleBack = "OutGame/Titleback/Titleback";

    /// <summary>
    /// "TAP TO START"画像オブジェクト
    /// </summary>
    [SerializeField]
    private UITexture		m_SpriteButtonStart;

	/// <summary>
	/// 詳細設定ボタンオブジェクト
	/// </summary>
	[SerializeField]
	private UIButton		m_ButtonAdvanced;

	/// <summary>
	/// キャッシュクリアボタンオブジェクト
	/// </summary>
	[SerializeField]
	private UIButton		m_ButtonCacheClear;

	/// <summary>
	/// Versionオブジェクト
	/// </summary>
	[SerializeField]
    private UILabel			m_LabelVersion;

    /// <summary>
    /// ビルドバージョンオブジェクト
    /// </summary>
    [SerializeField]
    private UILabel m_LabelBuild;

    /// <summary>
    /// 接続サーバーオブジェクト
    /// </summary>
    [SerializeField]
    private UILabel m_LabelServer;

	/// <summary>
	/// すでに登録済みか
	/// </summary>
	private bool m_IsAlreadyRegister;
	
	/// <summary>
	/// すでにボタンが押下されたか
	/// </summary>
	private bool m_IsAlreadyButtonDown;
    
    /// <summary>
    /// タイトルの背景エフェクト
    /// </summary>
    private UI_TitleBack m_TitleBack;
	
	/// <summary>
	/// BAN画面
	/// </summary>
	private UI_BAN m_BAN;

#endregion

    // "TAP TO START"の表示時間
    public float m_TestButtonInTime = 1f;

    // 点滅の周期
    public float m_TestButtonPingPongTime = 0.5f;

    // 点滅する範囲
    public float m_TestButtonPingPongAlpha = 0.5f;

    //: タイムアウト
    private float m_Timeout;

    //: タイムアウト処理を保留する
    private System.Action m_onTimeOut;

    /// <summary>
    /// 破棄
    /// </summary>
    void OnDestroy()
    {
        // Both objects live outside this object's hierarchy: the background is instantiated
        // without a parent, and the BAN screen is parented to the common overlay layer. They are
        // therefore destroyed explicitly here. The null checks cover a title that was skipped and
        // a user who was never banned.
        if (this.m_TitleBack != null)
        {
            GameObject.Destroy(this.m_TitleBack.gameObject);
            this.m_TitleBack = null;
        }
        
        if (this.m_BAN != null)
        {
            GameObject.Destroy(this.m_BAN.gameObject);
            this.m_BAN = null;
        }
    }

    /// <summary>
    /// 開く.
    /// </summary>
    public override void Open(System.Action<bool> onComplete)
    {
        // OFFにしておく
        this.m_SpriteButtonStart.gameObject.SetActive(false);
        // OpenProc's animation-end callback later turns the start, cache-clear, advanced and
        // version widgets back on once the title animation has finished.
        this.m_ButtonCacheClear.gameObject.SetActive(false);
        this.m_ButtonAdvanced.gameObject.SetActive(false);
        this.m_LabelVersion.gameObject.SetActive(false);
        this.m_LabelBuild.gameObject.SetActive(false);
        this.m_LabelServer.gameObject.SetActive(false);

        Singleton<OutGameManager>.I.Menu.CloseTopMenu();
        Singleton<OutGameManager>.I.Menu.CloseBottomMenu();

        // A user counts as new when no token is stored or the first quest is not cleared yet, so a
        // user who has a token but has not cleared the first quest also takes the new-user path.
        // Both paths begin with the timed Game Center sign-in.
        if (string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_Account.token) == true || Singleton<GlobalDataManager>.I.m_Tutorial.IsQuest1stCleared() == false) // Tokenが無い 新規ユーザー
        {
            // 起動フェイズ移行 gamecenter
            this.PhaseGameCenterConnectNewUser(onComplete);
        }
        else
        {
            // 起動フェイズ移行 advancesetup ユーザー
            this.PhaseGameCenterConnectNormalUser(onComplete);
        }
    }
    /// <summary>
    /// タイムアウトチェック開始
    /// </summary>
    /// <param name="second">タイムアウト秒数</param>
    /// <param name="callback">タイムアウト時に呼ばれるコールバック</param>
    void StartCheckTimeOut(float second, System.Action callback)
    {
        // Arms the single timeout slot. A later call replaces both the remaining seconds and the
        // pending callback, so only one timeout can be pending at a time.
        this.m_Timeout = second;
        this.m_onTimeOut = callback;
    }

    /// <summary>
    /// タイムアウト処理をキャンセルする
    /// </summary>
    void CancelCheckTimeOut()
    {
        // Cancelling means clearing the callback. m_Timeout keeps counting down in Update, but
        // when it passes zero there is nothing left to call.
        lock (this.gameObject)
        {
            this.m_onTimeOut = null;
        }
    }

    /// <summary>
    /// すでにタイムアウトしたか
    /// </summary>
    /// <returns></returns>
    bool IsAlreadyTimeout()
    {
        // True both after the timeout has fired and after CancelCheckTimeOut, because each path
        // leaves the callback null. A sign-in result that arrives after the timeout is therefore
        // dropped by RequestLocalSigninToGameCenterWrap.
        return this.m_onTimeOut == null;
    }

    /// <summary>
    /// 更新
    /// </summary>
    void Update()
    {
        // Counts down by frame time only while the value is positive. Example: with 30 seconds at
        // 60 frames per second, about 1800 frames pass before the value goes negative. The
        // callback then runs once and is cleared, and because the value stays negative the
        // countdown stops.
        if (this.m_Timeout > 0f)
        {
            this.m_Timeout -= Time.deltaTime;
            if (this.m_Timeout < 0f)
            {
                lock (this.gameObject)
                {
                    if (this.m_onTimeOut != null)
                    {
                        this.m_onTimeOut();
                        this.m_onTimeOut = null;
                    }
                }
            }
        }
    }

    /// <summary>
    /// GameCenterのサインイン要求 タイムアウト処理付き
    /// </summary>
    /// <param name="onComplete">The onComplete.</param>
    public void RequestLocalSigninToGameCenterWrap(System.Action<bool, RegistAuthGameCenterModelSendParam> onComplete)
    {
        // If sign-in has not answered within 30 seconds, the user gets an OK dialog. When it is
        // closed, a fresh sign-in request is made if Game Center already reports a login, and its
        // result is forwarded as is; otherwise the caller gets a failure with no parameters.
        this.StartCheckTimeOut(30f, () =>
        {
            // コールバックが設定されている場合
            if (onComplete != null)
            {
                   Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, 
                    Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PRESS_OK_STARTUP), (Dialog.Result result) =>
                    {
                        // 失敗扱いで戻す ※本当はここには到達しない
                        if (GameCenterHelper.IsGameCenterLogin() == true)
                        {
                            // This second request is not covered by the timeout, so its callback
                            // always forwards to onComplete.
                            GameCenterHelper.RequestLocalSigninToGameCenter((success, sendParam) => { onComplete(success, sendParam); });
                        }
                        else
                        {
                            onComplete(false, null);
                        }
                    }, false);
            }
        });

        // The sign-in request is started after the timeout is armed. Its result is forwarded only
        // while the timeout is still pending, and cancelling first keeps Update from also firing
        // the timeout dialog for the same request.
        GameCenterHelper.RequestLocalSigninToGameCenter((success, sendParam) =>
        {
            if (this.IsAlreadyTimeout() != true)
            {
                this.CancelCheckTimeOut();
                onComplete(success, sendParam);
            }
        });
    }

    /**
     * ゲームセンターへの接続フェイズ 新規ユーザー
     */
    void PhaseGameCenterConnectNewUser(System.Action<bool> onComplete)
    {
        // After a successful sign-in, a new user is switched to the Game Center account straight
        // away. On failure, the registration check runs with forceMakeRelate false, so no Game
        // Center link is created.
        this.RequestLocalSigninToGameCenterWrap((success, sendParam) =>
        {
            if (success == true)
            {
                // 正常にGameCenterの認証が出来た場合
                this.PhaseSwitchGameCenterAccount(onComplete, sendParam);
            }
            else
            {
                // GameCenterの認証が出来なかった場合
                this.PhaseRequestCheckRegister(onComplete, false);
            }
        });
    }

    /**
    * ゲームセンターへの接続フェイズ 通常ユーザー
    */
    void PhaseGameCenterConnectNormalUser(System.Action<bool> onComplete)
    {
        this.RequestLocalSigninToGameCenterWrap((success, sendParam) =>
        {
            if (success == true)
            {
                // 正常にGameCenterの認証が出来た場合
                RegistCheckGameCenterAccountSendParam param = new RegistCheckGameCenterAccountSendParam();
                param.playerId = sendParam.playerId; // GameCenterの認証に成功した場合はセットされるようにしておく

                // Asks the server how the signed-in Game Center player relates to the account in
                // the local client cookie. The answer chooses between three outcomes: keeping the
                // local account and linking it, keeping it without linking, or switching to the
                // Game Center account.
                Singleton<NetworkManager>.I.Request(RegistCheckGameCenterAccountModel.URL, param,
                    (RegistCheckGameCenterAccountModel ret) =>
                    {
                        switch (ret.Error)
                        {
                            case Error.None:
                                {
                                    // GameCenterから取得したユーザー情報に応じて処理を分ける
                                    if (ret.result.gameCenterUserId <= 0) // GameCenter未登録ユーザー
                                    {
                                        // ローカルClientCookieのユーザーと同じか
                                        // ※アカウント引継ぎ警告表示防止 GameCenterユーザーとClientCookieのユーザーが同じであるとみなし遷移
                                        //   GameCenterのアカウント IDが未登録でClientCookieのユーザーは登録情報がある場合のみ発生するケース
                                        this.PhaseRequestCheckRegister(onComplete, true);
                                    }
                                    else if (ret.result.gameCenterUserId == ret.result.localCookieUserId) // local cookieユーザーとGameCenterの一致
                                    {
                                        // Both ids name the same account, so nothing needs linking
                                        // and forceMakeRelate is false.
                                        this.PhaseRequestCheckRegister(onComplete, false);
                                    }
                                    else if (!string.IsNullOrEmpty(ret.result.localCookieGameCenterId)) // local cookieユーザーにgamecenter認証がある場合
                                    {
                                        // アカウンドの引継ぎを行う
                                        this.PhaseSwitchGameCenterAccount(onComplete, sendParam);
                                    }
                                    else // local cookieユーザーに gamecenter認証がない場合
                                    {
                                        // GameCenter登録済みユーザー ローカルClientCookieのユーザーと異なる
                                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo,
                                            Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SELECT_ACCOUNT_GAMECENTER), (Dialog.Result r) =>
                                            {
                                                // Yes keeps the local account and lets
                                                // PhaseRequestCheckRegister link it to Game Center.
                                                // Any other result, No included, switches to the
                                                // Game Center account.
                                                if (r == Dialog.Result.Yes)
                                                {
                                                    // ※ローカルClientCookieのアカウントで新規登録してしまう
                                                    this.PhaseRequestCheckRegister(onComplete, true);
                                                }
                                                else
                                                {
                                                    // アカウンドの引継ぎを行う
                                                    this.PhaseSwitchGameCenterAccount(onComplete, sendParam);
                                                }
                                            },
                                            false
                                        );
                                    }
                                }
                                break;
                            // Any server error falls back to the local account without linking,
                            // the same as a failed sign-in.
                            default:
                                // GameCenterの認証が出来なかった場合
                                this.PhaseRequestCheckRegister(onComplete, false);
                                break;
                        }
                    });
            }
            else
            {
                // GameCenterの認証が出来なかった場合
                this.PhaseRequestCheckRegister(onComplete, false);
            }
        });
    }

    /**
    * ゲームセンターアカウントの切り替えフェイズ
    */
    void PhaseSwitchGameCenterAccount(System.Action<bool> onComplete, RegistAuthGameCenterModelSendParam sendParam)
    {
        // GameCenterのアカウントに切り替えないといけない
        GameCenterHelper.RequestAuthGameCenter(sendParam, ret =>
        {
			// After a successful switch, the OK dialog gates the registration check. The check
			// runs with the default forceMakeRelate of true, so a registered user with a cleared
			// first quest and a Game Center login goes through RequestCreateGameCenterAccount.
			if (ret == true)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
					Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SWITCH_ACCOUNT_ANDROID), (Dialog.Result retDialog) =>
					{
						// 引継ぎが完了したらタイトルにもどって再スタンバイ
						this.PhaseRequestCheckRegister(onComplete);
					}, false);
			}
			else
			{
				// サーバーエラー
				this.PhaseRequestCheckRegister(onComplete, false);
			}
        });
    }

    /**
    * アカウント認証チェックのリクエストフェイズ
    */
    void PhaseRequestCheckRegister(System.Action<bool> onComplete, bool forceMakeRelate = true)
    {
        // アカウント認証状態を問い合わせる
        this.RequestCheckRegister(isAlreadyRegisterd =>
        {
            // すでに登録されているか
            if (isAlreadyRegisterd == true)
            {
                // チュートリアル未消化はGameCenterに認証情報を紐づける必要はない
                if (Singleton<GlobalDataManager>.I.m_Tutorial.IsQuest1stCleared() != true)
                {
                    // A registered user with an uncleared first quest is opened as unregistered.
                    // The title then shows the advanced button unless the user is a reset user,
                    // and a tap on start goes to StartupDownload directly instead of through
                    // GotoArea.
                    this.OpenProc(false, onComplete);
                }
                // GameCenterのログインに成功しているかつリレート不要フラグがfalseのとき
                else if (GameCenterHelper.IsGameCenterLogin() == true && forceMakeRelate != false)
                {
                    // GameCenterにアカウントを紐づける
                    GameCenterHelper.RequestCreateGameCenterAccount((accountret) =>
                    {
                        // OpenProc(true) follows the link request whatever accountret holds, so a
                        // failed link still opens the title as registered.
                        this.OpenProc(true, onComplete);
                    });
                }
                else
                {
                    // そのままオープンする
                    this.OpenProc(true, onComplete);
                }
            }
            else
            {
                // カーソースクオリティ推奨設定
                Singleton<GraphicsManager>.I.RecommendSetting();

                // 詳細設定ボタンを表示する
                this.OpenProc(false, onComplete);
            }
        });
    }

    /**
     * アカウント認証チェックのリクエスト
     */
    void RequestCheckRegister(System.Action<bool> onComplete)
    {
        CheckRegisterParam param = new CheckRegisterParam();
        // Only the stored region is set on the parameter. A region the server rejects lands in the
        // default branch below, which can reset it to 0.
        param.region = Singleton<GlobalDataManager>.I.m_Account.region;

        // アカウントのチェックあるいは新規作成を試みる
        Singleton<NetworkManager>.I.Request(CheckRegisterModel.URL, param, (CheckRegisterModel ret) =>
        {
            // onComplete is called only in two cases: ERR_AUTH_FAILED with no stored token (false)
            // and Error.None (true). Every other branch either retries through this method with
            // the same onComplete, stops at the BAN screen, or leaves for the Fatal scene.
            switch (ret.Error)
            {
                // 認証エラー
                case Error.ERR_AUTH_FAILED:
                    // With no token, this attempt ends as a failure, after an optional store visit
                    // when an update is recommended. With a token, the error is shown and the
                    // check is retried after the dialog.
                    if (string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_Account.token) == true)			// アカウント作成(リトライ)
                    {
                        // アプリがアップデートしています /user/check_registend
                        if (ret.result.recommendUpdate == true)
                        {
                            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_RECOMEND_VERSION_UP), (Dialog.Result sel) =>
                            {
                                if (sel == Dialog.Result.Yes)
                                {
                                    Native.launchMyselfMarket();
                                }
                                // onComplete(false) runs whichever button is pressed; on Yes the
                                // store has already been launched.
                                onComplete(false);
                            }, false);
                        }
                        else
                        {
                            onComplete(false);                                                  // 失敗を戻して終了
                        }
                    }
                    else
                    {
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (Dialog.Result sel) =>
                        {
                            this.RequestCheckRegister(onComplete);                              // リトライ
                        });
                    }
                    break;

                // 起動中にメンテナンスになった
                case Error.ERR_MAINTENANCE:
                    // Once the maintenance error is acknowledged, the news notification opens. The
                    // check is retried only when NotificationManager calls back.
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (Dialog.Result sel) =>
                    {
                        Singleton<NotificationManager>.I.Open(GlobalDataManager.NotificationUrl_News, v =>
                        {
                            this.RequestCheckRegister(onComplete);                              // リトライ
                        });
                    });
                    break;

                // アップデート強制 /user/check_registend
                case Error.ERR_UPDATE_FORCE:
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (Dialog.Result sel) =>
                    {
                        // The store is launched and the check is retried at once. Nothing here
                        // waits for the user to return from the store.
                        Native.launchMyselfMarket();
                        this.RequestCheckRegister(onComplete);                              // リトライ
                    });
                    break;

				// Banされているユーザ
				case Error.ERR_BAN_USER:
					// とりあえず保持だけしておく
					Singleton<GlobalDataManager>.I.m_Player.info = ret.result.userInfo;
					Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;
					
					// すでにあるなら消すとか
					if (this.m_BAN != null)
					{
						GameObject.Destroy(this.m_BAN.gameObject);
						this.m_BAN = null;
					}
					// インスタンスしてUIに張り付ける
					GameObject banObject = Instantiate(Resources.Load("UI/Prefabs/UI_BAN")) as GameObject;
					// The BAN screen is placed on the common overlay layer with unit scale and
					// zero local position. onComplete is not called in this branch, so the startup
					// sequence stays at this screen.
					banObject.transform.parent = Singleton<UIManager>.I.CommonUI.m_ObjectLayer[(int)UI_Common.Layer.Overlay].transform;
					banObject.transform.localScale = Vector3.one;
					banObject.transform.localPosition = Vector3.zero;
					this.m_BAN = banObject.GetComponent<UI_BAN>();
                    this.m_BAN.m_UserId = ret.result.userId;

					break;

				// 退会しているユーザ
				case Error.ERR_RESIGNED_USER:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (Dialog.Result sel) =>
					{
						this.RequestCheckRegister(onComplete);                              // リトライ
					});
					break;

				case Error.None:
                    // On success, the server payload is copied into GlobalDataManager before
                    // onComplete runs. Everything after this, including OpenProc's reset-user
                    // check and GotoArea, reads the fresh values.
                    Singleton<GlobalDataManager>.I.m_Player.info = ret.result.userInfo;
                    Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;
                    Singleton<GlobalDataManager>.I.m_Player.addParameter = ret.result.addParameter;
                    Singleton<GlobalDataManager>.I.m_Player.guildAddParam = ret.result.guildAddParam;
                    Singleton<GlobalDataManager>.I.m_Player.guildAddQuestBonus = ret.result.guildAddQuestBonus;
                    Singleton<GlobalDataManager>.I.m_Player.stockCards = ret.result.cards;
                    Singleton<GlobalDataManager>.I.m_Player.stockWeapons = ret.result.weapons;
                    Singleton<GlobalDataManager>.I.m_Player.stockAccessories = ret.result.accessories;
                    Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
					Singleton<GlobalDataManager>.I.m_Player.decks = ret.result.decks;
					Singleton<GlobalDataManager>.I.m_IsResetUser = ret.result.IsResetUser;
                    Singleton<GlobalDataManager>.I.isExploreOpen = ret.result.isExploreOpen;
                    Singleton<GlobalDataManager>.I.exploreTutorial = ret.result.exploreTutorial;
                    Singleton<GlobalDataManager>.I.m_Config.SE_VOICES = ret.result.SE_VOICES;

                    // 追従マッチングが開放されているか.
                    Singleton<GlobalDataManager>.I.isEnableFollowMatch = ret.result.IsEnableFollowMatch;

                    // ユーザが関連付けられたアプリ引数
                    Singleton<GlobalDataManager>.I.m_AppArgKeys.Clear();
                    // The collection was cleared just above, so a null list leaves it empty.
                    if (ret.result.lKeys != null)
                    {
                        foreach (string key in ret.result.lKeys)
                        {
                            string[] sp = key.Split(new char[] { ':' });
                            // Each key is split on colons, and only the first two parts are used.
                            // Example: "a:b" maps a to b, "a" has one part and is skipped, and
                            // "a:b:c" maps a to b and drops c.
                            if (2 > sp.Length)
                            {
                                // 対象外
                            }
                            else
                            {
                                Singleton<GlobalDataManager>.I.m_AppArgKeys.Add(sp[0], sp[1]);
                            }
                        }
                    }

                    // The recommended-update dialog does not turn the result into a failure:
                    // either answer ends with onComplete(true). The achievement unlock after this
                    // block runs after onComplete, or while the dialog is still open.
                    if (ret.result.recommendUpdate == true)
                    {
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_RECOMEND_VERSION_UP), (Dialog.Result sel) =>
                        {
                            if (sel == Dialog.Result.Yes)
                            {
                                Native.launchMyselfMarket();
                            }
                            onComplete(true);                                                       // 成功扱いで終了
                        }, false);
                    }
                    else
                    {
                        onComplete(true);                                                       // 成功扱いで終了
                    }
                    // アチーブメント
                    NetworkNative.unlockAchievements(ret.result.achievements);
                    break;

                default:
                    // サーバー接続エラー
                    // アプリケーション終了かリトライか
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) =>
                    {
                        // Yes retries the same request, and No leaves for the Fatal scene.
                        if (sel == Dialog.Result.Yes)
                        {
                            this.RequestCheckRegister(onComplete);                                  // リトライ
                        }
                        else
                        {
                            // The region is reset to 0 and written with SetData followed by Save
                            // before the scene change, so the reset is persisted even though the
                            // game leaves for Fatal right after.
                            if (ret.Error == Error.ERR_REGISTER_REGION_INVALID)         // リージョンエラー .......... 次回から強制選択に戻す
                            {
                                Singleton<GlobalDataManager>.I.m_Account.region = 0;
                                
                                SaveData.SetData(SaveData.Key.Account, Singleton<GlobalDataManager>.I.m_Account);
                                SaveData.Save();
                            }
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);             // Fatalシーンに行く
                        }
                    });
                    break;
            }
        });
    }
    /**
     * デフォルト武器のリクエスト
     */
    void RequestDefaultWeapon(System.Action onComplete)
    {
        // Requests the default weapons with no parameters and gives them to onComplete only on
        // success.
        Singleton<NetworkManager>.I.Request<DefaultWeaponModel>(DefaultWeaponModel.URL, (ret) =>
        {
            switch (ret.Error)
            {
                case Error.None:
                    // The new defaults are stored before RefreshDecks runs, and onComplete is
                    // called only after both steps.
                    Singleton<GlobalDataManager>.I.m_Environment.defaultWeapons = ret.result;
                    Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
                    onComplete();					// 成功扱いで終了
                    break;

                default:
                    // サーバー接続エラー
                    // アプリケーション終了かリトライか
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) =>
                    {
                        // This is the same retry-or-Fatal choice as RequestCheckRegister's default
                        // branch. A retry reuses onComplete, so GotoArea's continuation runs once
                        // the request finally succeeds.
                        if (sel == Dialog.Result.Yes)
                        {
                            this.RequestDefaultWeapon(onComplete);	// リトライ
                        }
                        else
                        {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);	// Fatalシーンに行く
                        }
                    });
                    break;
            }
        });
    }

    /// <summary>
    /// Decides between skipping the title and showing it, and keeps isAlreadyRegister in
    /// m_IsAlreadyRegister for OnClick. Example: a registered user whose saved titleSkipVersionName
    /// equals the running native version goes straight to GotoArea with the map BGM, and onComplete
    /// is not called. On a launch where the names differ, the title is shown and the current
    /// version name is recorded.
    /// </summary>
    void OpenProc(bool isAlreadyRegister, System.Action<bool> onComplete)
    {
        // 登録済みフラグを保持
        this.m_IsAlreadyRegister = isAlreadyRegister;

        // 2回目以降の起動はタイトル画面をスキップする
        if(this.m_IsAlreadyRegister == true && Singleton<GlobalDataManager>.I.m_CommonSaveData.read.titleSkipVersionName == NetworkNative.getNativeVersionName())
        {
            // BGMを鳴らす
            Singleton<SoundManager>.I.Play(Singleton<OutGameManager>.I.getSoundMngIdxMapBGM(), true);
            
            // 次の画面へ
            this.GotoArea(false, false);
        }
        else
        {
            // あとあとのために更新しとく
            Singleton<GlobalDataManager>.I.m_CommonSaveData.read.titleSkipVersionName = NetworkNative.getNativeVersionName();
            
            // BGMを鳴らす
            Singleton<SoundManager>.I.Play(SoundManager.BGM.Title, true);
            
            // The background prefab is instantiated without a parent. Its end callback is assigned
            // right after, and UI_TitleBack calls it once from its own Update when no animation is
            // playing.
            GameObject backObject = Instantiate(Resources.Load(pathTitleBack)) as GameObject;
            this.m_TitleBack = backObject.GetComponent<UI_TitleBack>();
            this.m_TitleBack.m_OnAnimationEnd = () =>
            {
                // FrontalCollider is turned off only after the background animation is over. The
                // callback then shows the buttons and starts the start-button blink.
                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

                // アニメーション終わったのでボタンのOnにする
                System.Action onSetButtonState = () =>
                {
                    this.m_SpriteButtonStart.gameObject.SetActive(true);                         // ボタンを表示状態にしたり止めたり
                    this.m_ButtonCacheClear.gameObject.SetActive(true);                         // ボタンを表示状態にしたり止めたり
                    // The advanced button appears only for an unregistered user who is not a reset
                    // user.
                    this.m_ButtonAdvanced.gameObject.SetActive(isAlreadyRegister == false && Singleton<GlobalDataManager>.I.m_IsResetUser == false);
                    this.m_LabelVersion.text = string.Format("Version {0}", NetworkNative.getNativeVersionName());
                    this.m_LabelVersion.gameObject.SetActive(true);
                };

                // ボタンの点滅アニメーション
                System.Action onTitleButtonAnim = () =>
                {
                    // Both tweens write through this one callback into the start sprite's alpha.
                    System.Action<float> onupdate = (float v) =>
                    {
                        this.m_SpriteButtonStart.alpha = v;
                    };

                    // After the fade-in completes, the alpha loops between 1 and
                    // m_TestButtonPingPongAlpha. With the defaults, it goes from 1 to 0.5 over 0.5
                    // seconds and back, indefinitely.
                    System.Action onPingPong = () =>
                    {
                        // ピンポンする
                        iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", m_TestButtonPingPongAlpha,
                                                              "time", m_TestButtonPingPongTime,
                                                              "looptype", iTween.LoopType.pingPong,
                                                              "onupdate", onupdate
                        ));
                    };

                    // アラファぬわせる
                    iTween.ValueTo(this.gameObject, iTween.Hash("from", 0, "to", 1,
                                                          "time", m_TestButtonInTime,
                                                          "onupdate", onupdate,
                                                          "oncomplete", onPingPong));
                    // Sets the alpha to 0 at once, so the freshly activated sprite starts
                    // transparent rather than opaque until the fade-in's first update.
                    onupdate(0f);
                };
                // The widgets are activated before the tweens start, so the sprite is already
                // visible when its alpha begins to change.
                onSetButtonState();
                onTitleButtonAnim();
            };            
            
            // Open完了を通知する
            if (onComplete != null)
            {
                // Success is reported as soon as the title is set up, without waiting for the
                // background animation or a tap.
                onComplete(true);
            }
        }
    }

    /**
     * 次の機動エリアに行く
     */
    void GotoArea(bool isSkipUpdate = false, bool isShowNews = true)
    {
        // FrontalCollider stays on for the whole transition and is turned off again only once the
        // default weapons have been received.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        // The product ids are passed as a fixed list. Any UnityException from this promotion check
        // is swallowed, so startup continues without it.
        try
        {
            string[] pIDs = {
                "jp.brarovik.wcatus.fcrystal25",
                "jp.brarovik.wcatus.fcrystal_gc3000",
                "jp.brarovik.wcatus.fcrystal_gc5000",
                "jp.brarovik.wcatus.fcrystal_gc10000",
                "jp.brarovik.wcatus.fcrystal_gc15000",
                "jp.brarovik.wcatus.fcrystal_gc20000"
            };
            Native.checkAndGivePromotionItems(pIDs);
        }
        catch (UnityException)
        {
        }
        
            // The continuation is built first and started last. onGetDefaultWeapon requests
            // default weapons and passes onComplete along. onComplete then refreshes the unit
            // detail and the inn weapon and accessory UIs, resets the login bonus clock and
            // changes to StartupDownload.
            System.Action onComplete = () =>
            {
                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

                System.Action fnOnComplete = () =>
                {
                    // 	初回フレームの延滞
                    Singleton<OutGameManager>.I.Menu.InitUnitDetail();
                    // 	初回フレームの延滞
                    Singleton<OutGameManager>.I.RefreshInnWeaponUI();
                    Singleton<OutGameManager>.I.RefreshInnAccessoryUI();

                    Singleton<GlobalDataManager>.I.m_CommonSaveData.ResetLoginBonusClock();
                    Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.StartupDownload, true);
                };

                fnOnComplete();
            };

            System.Action onGetDefaultWeapon = () =>
            {
                this.RequestDefaultWeapon(onComplete);
            };

            onGetDefaultWeapon();
    }
		
	/// <summary>
	/// ボタンが押されたとき.
	/// </summary>
	/// <param name="buttonObj">Button object.</param>
	public void OnClick(GameObject buttonObj)
	{
		// Dispatch is by GameObject name, and any name that matches no case falls through default
		// into the start branch. The advanced branch first empties the temporary network token,
		// the account token and the user hash in one chained assignment, and then opens the login
		// prefab under this title object.
		switch(buttonObj.name)
		{
			// アカウント引継ぎ
			case "Button (btn_advanced)":
				// ユーザAPI利用のために、retokeする
				Singleton<NetworkManager>.I.m_TokenTemp = Singleton<GlobalDataManager>.I.m_Account.token = Singleton<GlobalDataManager>.I.m_Account.userHash = string.Empty;
				
				// インスタンスしてUIに張り付ける
				GameObject accountObject = Instantiate(Resources.Load("UI/Prefabs/UI_AccountLogin")) as GameObject;
				accountObject.transform.parent = this.transform;
				accountObject.transform.localScale = Vector3.one;
				accountObject.transform.position = Vector3.zero;

				// ログイン画面
				UI_AccountLogin accountLogin = accountObject.GetComponent<UI_AccountLogin>();
				// Only a successful login changes state. The title is marked registered, the
				// advanced button is hidden, a registration id is created, and GotoArea runs
				// without waiting for the start tap.
				accountLogin.Open((isSuccess) => {
					// ログインが成功した
					if (isSuccess == true)
					{
						// １回だけしかしない
						this.m_IsAlreadyRegister = true;
						this.m_ButtonAdvanced.gameObject.SetActive(false);
						// 登録フラグが立った
						NetworkNative.createRegistrationId();	// 登録ボタン
						this.GotoArea(true);
					}
				});
				break;
				
			// キャッシュクリア
			case "Button Cache Clear":
				// Only Yes clears the cache; any other answer returns without doing anything.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CACHE_CLEAR_QUESTION), (Dialog.Result sel) => {
					if(sel != Dialog.Result.Yes)
					{
						return;
					}
					Singleton<GlobalDataManager>.I.ClearCache();
				}, false);
				break;
				
			case "Button (btn_start)":
			default:
				// m_IsAlreadyButtonDown is set on the first tap and never reset in this class.
				// Later taps do nothing, even while GotoArea is still waiting for the server.
				if (this.m_IsAlreadyButtonDown == true) {
					break;
				}

				this.m_IsAlreadyButtonDown = true;
				// ボタンが押された
				if (this.m_IsAlreadyRegister == true) {
					NetworkNative.createRegistrationId();	// 登録の戻しボタン
					this.GotoArea();
				}
				else {
					// Unregistered users, including registered users with an uncleared first
					// quest, change to StartupDownload directly without fetching default weapons.
					Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.StartupDownload, true);
				}
				break;
		}
	}

    private void OnButton(GameObject buttonObj)
    {
        // なにがおされたか
        switch (buttonObj.name)
        {
            // Only a button named Button Back is handled, and it quits the application.
            case "Button Back":
                {
                    Native.applicationQuit();
                }
                break;
        }
    }
}
