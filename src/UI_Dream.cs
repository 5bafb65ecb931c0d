/*
 * Runs the dream intro: it loads its assets, makes sure an account, a dream quest and a generated
 * quest exist, and then plays a short chain of screen states. Open loads the assets first and then
 * calls RequestNext. RequestNext calls itself again after each missing prerequisite is fetched,
 * until the current generated quest has a token, and only then starts the Prologue state. Each
 * state is held in m_StateContext and moves the screen on by assigning the next state through its
 * owner, in the order Prologue, CutScene, Exit. Every request reports an error with a Yes/No
 * dialog. Yes retries the same request and No moves to the Fatal out-game scene, so the completion
 * callbacks only run after a success. Results are shared through the GlobalDataManager singleton.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// ドリーム
/// </summary>
public class UI_Dream : UIController
{
	/// <summary>
	/// Both asset paths are loaded together in RequestAssets and later instantiated by
	/// State_CutScene and State_Prologue through ResourceManager.Load.
	/// </summary>
	private const string pathCutScene = "CutScene/Prefabs/CutScene_9999.prefab";					// カットシーン

	private const string pathPrologue = "OutGame/Opening/Opening.prefab";					// プロローグ

    /// <summary>
    /// Holds the active state and stays empty until RequestNext sets the Prologue state. States
    /// change screens by assigning CurrentState on their owner.
    /// </summary>
    private UIStateContext<State_Base> m_StateContext = new UIStateContext<State_Base>();
	
	#region ステートベース
	/// <summary>
	/// Nested states get their owner from CreateState. The default OnButton does nothing, so states
	/// that ignore taps need no override.
	/// </summary>
	public abstract class State_Base : UIStateBase<UI_Dream>
	{
        public virtual void OnButton(GameObject buttonObj) { }
	}
	#endregion

	#region ステートインデックス
	/// <summary>
	/// CreateState builds each state's type name from these names as "UI_Dream+State_&lt;name&gt;".
	/// A value with no matching nested class makes CreateState return null.
	/// </summary>
	public enum StateIndex : int
	{
		Prologue,
		Story,
		CutScene,
		Exit,
	}
	#endregion

    #region Update
    /// <summary>
    /// Forwards the Unity per-frame tick to the state context.
    /// </summary>
    void Update()
    {
        m_StateContext.Update();
    }
    #endregion

    #region ステート生成
    /// <summary>
    /// For example, StateIndex.CutScene gives "UI_Dream+State_CutScene", where '+' is how
    /// reflection names a nested type. A type that cannot be found, a failed cast, or the owner
    /// assignment on a null result all throw and are caught here, so the caller receives null
    /// instead of an exception.
    /// </summary>
    public State_Base CreateState(StateIndex stateIndex)
    {
        State_Base ret = null;
        try
        {
            Type type = Type.GetType("UI_Dream+State_" + stateIndex.ToString());
            ret = System.Activator.CreateInstance(type) as State_Base;
            ret.owner = this;
        }
        catch (Exception)
        {
        }
        return ret;
    }
    #endregion

	#region 初期化
	public override void Open(Action<bool> onComplete)
	{	// 初期化
        // Clearing qt means RequestNext always takes the generation path on open rather than
        // reusing a quest left over from earlier.
        Singleton<GlobalDataManager>.I.SetSleepTimeOutEnable(false, 0);

        // フォースインゲームのため念のため前回のクエストトークンを削除
        Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.qt = string.Empty;
        // Assets are requested before any account or quest request, so a failed download stops the
        // flow before any server-side quest work starts.
        RequestAssets(() => {
            RequestNext(onComplete);
        });
	}
    #endregion

    #region ネクスト
    /// <summary>
    /// Keeps calling itself until a quest token exists. With no account token it registers and
    /// restarts. Otherwise it fetches default weapons, then the dream quest, then generates a
    /// quest, and restarts again. If the stored generated quest carries a token, the else branch
    /// runs. onComplete is only ever invoked with true, because failures end in the dialogs
    /// instead.
    /// </summary>
    public void RequestNext(Action<bool> onComplete)
    {
        if (string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.qt))
        {
            // ユーザー登録
            if (string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_Account.token))
            {
                RequestRegisterUser(() =>
                {
                    RequestNext(onComplete);
                });
                // Returning here makes the weapon and quest requests wait until registration has
                // produced a token.
                return;
            }

            // デフォルト武器リクエスト
            RequestDefaultWeapon(() =>
            {
                RequestDreamQuest(() =>
                {
                    // アクションゲッターの設定(オフライン固定)
                    Singleton<NetworkManager>.I.m_IsOnlineMode = false;

                    // クエストを生成
                    QuestGenerateModel.RequestSendForm questGenerateParam = new QuestGenerateModel.RequestSendForm();
                    // The same token object goes to every retry of RequestQuestGenerate, because
                    // the send form is built once here.
                    questGenerateParam.qt = QuestGenerateModel.CreateQuestToken();
                    questGenerateParam.qid = 9999999;
                    questGenerateParam.did = 0;
                    questGenerateParam.fid = Singleton<GlobalDataManager>.I.m_Player.info.id;
                    // These leader IDs are read after RequestDreamQuest has replaced the units of
                    // the current deck, so they come from that replaced deck.
                    questGenerateParam.fcid = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit.Card.cId;
                    questGenerateParam.fwid = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit.Weapon.wId;
                    RequestQuestGenerate(questGenerateParam, () =>
                    {
                        RequestNext(onComplete);
                    });

                });
            });
        }
        else
        {
            // Loading is started with false and no callback, so the Prologue begins without
            // waiting for it to finish.
            Singleton<ResourceManager>.I.LoadInGameGenerateQuestRequest(Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest, false, null);

            m_StateContext.CurrentState = CreateState(StateIndex.Prologue);
            onComplete?.Invoke(true);
        }
    }
    #endregion

    #region ボタンコールバック
    /// <summary>
    /// Only the background collider is forwarded to the state. The null check covers taps before
    /// RequestNext has set the first state.
    /// </summary>
    public void OnButton(GameObject buttonObj)
    {
        switch (buttonObj.name)
        {
            case "Collider BG":
                if (m_StateContext.CurrentState != null)
                    m_StateContext.CurrentState.OnButton(buttonObj);
                break;
        }
    }
    #endregion

    #region ユーザー登録リクエスト
    /// <summary>
    /// A null device id is sent as an empty string. Install-referrer fields are only filled when
    /// referrer data exists. On success the account is saved to disk, the cookie token is set, and
    /// the player data is replaced with the server's copy.
    /// </summary>
    void RequestRegisterUser(Action onComplete)
    {
        UserRegisterSendParam param = new UserRegisterSendParam();
        param.d = NetworkNative.getUniqueDeviceId() ?? string.Empty;
        UserFromAttributeData fromAttr = Native.GetInstallReferrer();
        if (fromAttr != null)
        {
            param.fromCode = fromAttr.fromCode;
            param.fromParam = fromAttr.fromParam;
            param.fromAffiliate = fromAttr.fromAffiliate;
        }

        Singleton<NetworkManager>.I.Request<UserRegisterSendParam, UserRegisterModel>(UserRegisterModel.URL, param,
            (UserRegisterModel ret) =>
            {
                if (ret.Error != App.Network.Error.NONE)
                {
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) =>
                    {
                        if (sel == Dialog.Result.Yes)
                        {
                            RequestRegisterUser(onComplete);
                        }
                        else
                        {
                            // Declining after an invalid-region error resets the stored region to
                            // 0 and saves it before leaving for the Fatal scene.
                            if (ret.Error == App.Network.Error.ERR_REGISTER_REGION_INVALID)
                            {
                                Singleton<GlobalDataManager>.I.m_Account.region = 0;
                                SaveData.SetData(SaveData.Key.Account, Singleton<GlobalDataManager>.I.m_Account);
                                SaveData.Save();
                            }
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                    return;
                }

                // The token comes from NetworkManager.m_TokenTemp rather than from the response
                // body, so it must be read inside this success callback.
                Singleton<GlobalDataManager>.I.m_Account.token = Singleton<NetworkManager>.I.m_TokenTemp;
                Singleton<GlobalDataManager>.I.m_Account.userHash = ret.result.uh;
                SaveData.SetData(SaveData.Key.Account, Singleton<GlobalDataManager>.I.m_Account);
                SaveData.Save();
                Cookie.setCookieToken(Singleton<GlobalDataManager>.I.m_Account.token);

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
                Singleton<GlobalDataManager>.I.isEnableFollowMatch = ret.result.IsEnableFollowMatch;
                // Clearing first keeps keys from earlier data out. Each entry is split on ':'.
                // Entries with fewer than two parts are skipped, and only the first two parts are
                // used, so "a:b:c" stores "a" with "b".
                Singleton<GlobalDataManager>.I.m_AppArgKeys.Clear();
                if (ret.result.lKeys != null)
                {
                    foreach (string key in ret.result.lKeys)
                    {
                        string[] lKey = key.Split(':');
                        if (lKey.Length < 2)
                            continue;
                        Singleton<GlobalDataManager>.I.m_AppArgKeys.Add(lKey[0], lKey[1]);
                    }
                }

                // Only reached on success. Error paths either call this method again or leave the
                // scene.
                onComplete();
            }
        );
    }
    #endregion

    #region デフォルト武器情報取得リクエスト
    /// <summary>
    /// Stores the server's default weapons and then calls RefreshDecks, so the later deck reads in
    /// RequestNext happen after that refresh.
    /// </summary>
    void RequestDefaultWeapon(Action onComplete)
    {
        Singleton<NetworkManager>.I.Request<DefaultWeaponModel>(DefaultWeaponModel.URL, (DefaultWeaponModel ret) =>
        {
            if (ret.Error != App.Network.Error.NONE)
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) =>
                {
                    if (sel == Dialog.Result.Yes)
                    {
                        RequestDefaultWeapon(onComplete);
                    }
                    else
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
                return;
            }

            Singleton<GlobalDataManager>.I.m_Environment.defaultWeapons = ret.result;
            Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

            onComplete();
        });
    }
    #endregion

    #region ドリーム情報取得リクエスト
    /// <summary>
    /// Saves the dream quest, then rewrites the current deck so that its only unit is the one
    /// returned by the server.
    /// </summary>
    void RequestDreamQuest(Action onComplete)
    {
        Singleton<NetworkManager>.I.Request<QuestGetDreamModel>(QuestGetDreamModel.URL, (QuestGetDreamModel ret) =>
        {
            if (ret.Error != App.Network.Error.NONE)
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) =>
                {
                    if (sel == Dialog.Result.Yes)
                    {
                        RequestDreamQuest(onComplete);
                    }
                    else
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
                return;
            }

            // クエスト保存
            Singleton<GlobalDataManager>.I.m_CurrentQuest = ret.result.quest;

            // ドリーム情報に書き換える
            UnitModel.Param unit = ret.result.unit;
            // The single unit is placed at order 0, the first position.
            unit.order = 0;
            DeckModel.Param param = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck;
            // A new list is assigned rather than cleared, so any earlier units of this deck are
            // dropped.
            param.units = new List<UnitModel.Param>();
            param.units.Add(unit);

            // Clearing the helper info keeps a helper chosen earlier out of this quest.
            Singleton<GlobalDataManager>.I.m_HelperInfo = null;

            onComplete();
        });
    }
    #endregion

    #region クエスト生成リクエスト
    /// <summary>
    /// A retry sends the identical form, including the same qt. On success it marks the quest as
    /// not an explore quest and stores the result as the current generated quest.
    /// </summary>
    void RequestQuestGenerate(QuestGenerateModel.RequestSendForm sendParam, Action onComplete)
    {// クエスト生成
        Singleton<NetworkManager>.I.Request<QuestGenerateModel.RequestSendForm, QuestGenerateModel>(QuestGenerateModel.addres, sendParam,
            (QuestGenerateModel ret) =>
            {
                if (ret.Error != App.Network.Error.NONE)
                {
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) =>
                    {
                        if (sel == Dialog.Result.Yes)
                        {
                            RequestQuestGenerate(sendParam, onComplete);
                        }
                        else
                        {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                    return;
                }

                Singleton<GlobalDataManager>.I.isExploreQuest = false;

                // 生成されたステージでは無くてイベントで実行する
                Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest = ret.result;
                // Overrides the first stage's event with a fixed event name. This requires the
                // result to have at least one stage.
                Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.stageDatas[0].ev = "Tutorial_Quest_1_Stage_1";

                onComplete();
            }
        );
    }
    #endregion

    #region アセットリクエスト
    /// <summary>
    /// Asks to unload the five paths for this owner, then loads them asynchronously. On success it
    /// sends tutorial step log 4 and continues once a response arrives, whatever that response's
    /// error value is.
    /// </summary>
    private void RequestAssets(Action onComplete)
    {
        List<string> pathAssets = new List<string>();
        pathAssets.Add(pathCutScene);
        pathAssets.Add(pathPrologue);

        pathAssets.Add(SoundManager.GetAssetPathBGM(SoundManager.BGM.Intro));
        pathAssets.Add(SoundManager.GetAssetVoicePath(SoundManager.VoiceExtraType.OpeningPrologue));
        pathAssets.Add(SoundManager.GetAssetPathBGM(SoundManager.BGM.Stg_Boss_S));

        Singleton<ResourceManager>.I.Unload(pathAssets, this);
        Singleton<ResourceManager>.I.LoadAsyncRequest(pathAssets, this,
            (AssetsModel assets) =>
            {
                if (assets.Error != App.Network.Error.NONE)
                {
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error, (Dialog.Result sel) =>
                    {
                        if (sel == Dialog.Result.Yes)
                        {
                            RequestAssets(onComplete);
                        }
                        else
                        {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                    return;
                }

                TutorialStepLogSendParam param = new TutorialStepLogSendParam();
                // Step 4 is logged once the assets load. State_Prologue later logs step 35 when it
                // starts.
                param.step = 4;
                Singleton<NetworkManager>.I.Request<TutorialStepLogSendParam, TutorialStepLogModel>(TutorialStepLogModel.URL, param,
                    (TutorialStepLogModel retlog) =>
                    {
                        onComplete.Invoke();
                    }
                );
            }, true, false, true
        );
    }

    #endregion

    #region プロローグ
    /// <summary>
    /// Moves through Loading, Exec and FadeOut. Taps are ignored while Loading, and Update only
    /// acts in Exec.
    /// </summary>
    public class State_Prologue : State_Base
	{
        private GameObject m_ObjPrologue = null;

        private enum State
        {
            Loading,
            Exec,
            FadeOut
        }

        private State m_State = State.Loading;

        #region 初期化
        /// <summary>
        /// The prologue setup waits for the step-35 log response, so the state stays in Loading
        /// until then.
        /// </summary>
        public override void OnEnter(IState prevState)
		{	// 初期化
            TutorialStepLogSendParam param = new TutorialStepLogSendParam();
            param.step = 35;
            Singleton<NetworkManager>.I.Request<TutorialStepLogSendParam, TutorialStepLogModel>(TutorialStepLogModel.URL, param,
                (TutorialStepLogModel ret) =>
                {
                    OnEnterProc(prevState);
                }
            );
		}
		#endregion

        /// <summary>
        /// The voice, the prefab and the Exec phase are only set up in the BGM callback, so
        /// m_ObjPrologue is set before Exec is reached.
        /// </summary>
        private void OnEnterProc(IState prevState)
        {
            m_State = State.Loading;

            // BGM再生
            Singleton<SoundManager>.I.Play(SoundManager.BGM.Intro, true, () =>
            {
                // 本編ボイス再生
                Singleton<SoundManager>.I.PlayVoice(SoundManager.VoiceExtraType.OpeningPrologue);

                m_ObjPrologue = UnityEngine.Object.Instantiate(Singleton<ResourceManager>.I.Load(UI_Dream.pathPrologue)) as GameObject;

                Singleton<UIManager>.I.CommonUI.VoiceIcon = true;

                m_State = State.Exec;
            }, false);
        }

        #region 更新
        /// <summary>
        /// Each frame in Exec it checks the first Animation among the prefab's children. When there
        /// is none, or it has stopped, it hides the voice icon and fades out, and the CutScene
        /// state is assigned once the fade finishes. Switching to FadeOut stops a second fade from
        /// starting on later frames. It always returns itself, because transitions happen through
        /// CurrentState.
        /// </summary>
        public override IState Update()
		{
            switch (m_State)
            {
                case State.Exec:
                    Animation animation = m_ObjPrologue.GetComponentInChildren<Animation>();
                    if (animation == null || animation.isPlaying != true)
                    {
                        TransitionManager.TransitionInfo transitionInfo = new TransitionManager.TransitionInfo();
                        Singleton<UIManager>.I.CommonUI.VoiceIcon = false;
                        transitionInfo.onComplete = () =>
                        {
                            owner.m_StateContext.CurrentState = owner.CreateState(StateIndex.CutScene);
                        };
                        Singleton<TransitionManager>.I.ColorOut(transitionInfo);
                        m_State = State.FadeOut;
                    }

                    break;

                case State.FadeOut:
                    break;
            }
			return this;
		}
		#endregion

		#region 終了
		/// <summary>
		/// Destroys the prefab and closes any dialog still open, such as an unanswered skip
		/// question, with No. It then stops the BGM and voice so nothing carries into the cut
		/// scene.
		/// </summary>
		public override void OnExit(IState nextState)
		{	// 終了
            if (m_ObjPrologue != null)
            {
                UnityEngine.Object.Destroy(m_ObjPrologue);
                m_ObjPrologue = null;
            }

            Singleton<UIManager>.I.CommonUI.CloseDialog(Dialog.Result.No);
            Singleton<SoundManager>.I.StopBGM(0f);
            Singleton<SoundManager>.I.StopVoice();

            Singleton<UIManager>.I.CommonUI.VoiceIcon = false;
		}
		#endregion

        #region ボタンコールバック
        /// <summary>
        /// Confirming the skip assigns the CutScene state at once, without the fade-out used when
        /// the animation ends.
        /// </summary>
        public override void OnButton(GameObject buttonObj)
        {
            if (m_State == State.Loading)
            {
                return;
            }

            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INTRO_SKIP_QUESTION),
                (Dialog.Result sel) =>
                {
                    if (sel == Dialog.Result.Yes)
                    {
                        owner.m_StateContext.CurrentState = owner.CreateState(StateIndex.CutScene);
                    }
                }, false
            );
        }
        #endregion
    }

    #endregion

    #region カットシーン
    /// <summary>
    /// Plays the boss BGM. In its callback it fades in, instantiates and plays the cut scene with a
    /// looping sound effect, and registers a completion handler that fades out and then assigns the
    /// Exit state.
    /// </summary>
    public class State_CutScene : State_Base
    {
        private GameObject m_ObjCutScene = null;

        private enum State
        {
            Loading,
            Exec,
            FadeOut
        }

        private State m_State = State.Loading;

        #region 初期化
        public override void OnEnter(IState prevState)
        {   // 初期化
            m_State = State.Loading;
            // BGM再生.
            Singleton<SoundManager>.I.Play(SoundManager.BGM.Stg_Boss_S,true, () => {
                // Exec is set inside the BGM callback, so skip taps are ignored until the cut
                // scene is about to play.
                m_State = State.Exec;
                Singleton<TransitionManager>.I.ColorIn(new TransitionManager.TransitionInfo());

                m_ObjCutScene = UnityEngine.Object.Instantiate(Singleton<ResourceManager>.I.Load(UI_Dream.pathCutScene)) as GameObject;
                // This effect loops until StopSELoop is called, which happens on completion, on
                // skip, and in OnExit.
                Singleton<SoundManager>.I.Play(SoundManager.SE.se_cutscene_9999,true,0f);
                Singleton<CutSceneManager>.I.Play(m_ObjCutScene, null, true);

                Singleton<UIManager>.I.CommonUI.VoiceIcon = true;

                // The handler is assigned after Play has been called.
                Singleton<CutSceneManager>.I.onComplete = () =>
                {
                    TransitionManager.TransitionInfo transitionInfo = new TransitionManager.TransitionInfo();

                    Singleton<UIManager>.I.CommonUI.VoiceIcon = false;
                    Singleton<SoundManager>.I.StopSELoop();

                    transitionInfo.onComplete = () =>
                    {
                        owner.m_StateContext.CurrentState = owner.CreateState(StateIndex.Exit);
                    };
                    Singleton<TransitionManager>.I.ColorOut(transitionInfo);
                };
                
            },false);
            
        }
        #endregion

        #region 更新
        /// <summary>
        /// Progress is driven entirely by the callbacks set in OnEnter, so nothing is polled here.
        /// </summary>
        public override IState Update()
        {
            return this;
        }
        #endregion

        #region 終了
        /// <summary>
        /// Destroys the cut scene object, closes any open skip dialog with No, and stops the
        /// looping effect.
        /// </summary>
        public override void OnExit(IState nextState)
        {   // 終了
            if (m_ObjCutScene != null)
            {
                UnityEngine.Object.Destroy(m_ObjCutScene);
                m_ObjCutScene = null;
            }

            Singleton<UIManager>.I.CommonUI.CloseDialog(Dialog.Result.No);
            Singleton<SoundManager>.I.StopSELoop();

            Singleton<UIManager>.I.CommonUI.VoiceIcon = false;
        }
        #endregion

        #region ボタンコールバック
        /// <summary>
        /// Unlike the prologue skip, confirming here does not assign a state itself. It stops the
        /// loop, fades out, and then calls SetPlayEnd(true) on the cut scene manager.
        /// </summary>
        public override void OnButton(GameObject buttonObj)
        {
            if (m_State == State.Loading)
            {
                return;
            }

            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INTRO_SKIP_QUESTION),
                (Dialog.Result sel) =>
                {
                    if (sel == Dialog.Result.Yes)
                    {
                        TransitionManager.TransitionInfo transitionInfo = new TransitionManager.TransitionInfo();
                        Singleton<SoundManager>.I.StopSELoop();

                        Singleton<UIManager>.I.CommonUI.VoiceIcon = false;
                        transitionInfo.onComplete = () =>
                        {
                            Singleton<CutSceneManager>.I.SetPlayEnd(true);
                        };
                        Singleton<TransitionManager>.I.ColorOut(transitionInfo);
                    }
                }, false
            );
        }
        #endregion
    }
    #endregion

	#region 終了
	/// <summary>
	/// Entering this state changes the out-game scene to GoToInGame with the flag true, and it
	/// defines nothing else.
	/// </summary>
	public class State_Exit : State_Base
	{
		public override void OnEnter(IState prevState)
		{
			Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.GoToInGame, true);
		}
	}
	#endregion
}
