/*
 * Runs the out-of-game screen flow as a singleton driven by a small state machine. Start enters an
 * init state, which passes through to an exec state that builds the shared menu and the reusable
 * inn UI and then requests the default scene. ChangeScene fades the screen out; when the fade
 * completes, a coroutine closes the previous screen, frees caches and memory, refreshes asset
 * bundle versions, waits for effects, and then builds and opens the new screen's UI and fades back
 * in. A non-None m_NextScene marks a transition in progress and blocks new requests until the
 * coroutine moves it into m_CurrentScene. A separate startup coroutine compares downloadable
 * bundle versions and shows a redownload dialog when any of them changed.
 */
using System.Collections;
using UnityEngine;

public class OutGameManager : Singleton<OutGameManager>
{
	/// <summary>
	/// Upper area id bounds for the world map pages: ids 1 to 8 map to Page1, ids 9 to 999999 map
	/// to Page2, and anything else, such as 0, a negative id or a larger id, maps to PageMax.
	/// </summary>
	public const int WORLD_MAP_AREA_MAX_PAGE_1 = 8;
	public const int WORLD_MAP_AREA_MAX_PAGE_2 = 999999;

	/// <summary>
	/// Common base that lets m_StateContext hold any of the out-game states, each bound to this
	/// manager.
	/// </summary>
	public abstract class State_Base : StateBase<OutGameManager>
	{
		public State_Base(OutGameManager owner) : base(owner) { }
	}

	/// <summary>
	/// 初期化状態
	/// </summary>
	public class State_Init : State_Base
	{
		public State_Init(OutGameManager owner) : base(owner) { }

		public override void OnEnter(IState prevState)
		{
			Native.CheckReferrerSendToAppBrowser();
			Singleton<UIManager>.I.CommonUI.OpenTouchEffect();
			Singleton<NetworkManager>.I.LeaveSession();
			//Fogは使わないのでRenderSettings.Fogで消す
			RenderSettings.fog = false;

			//古いキャッシュフォルダがある場合は削除
			if (NetworkManager.HasOldCacheDirectory && !GlobalDataManager.IsOldCacheRemoved)
			{
				// The static flag is set before the clear starts, so entering the init state again
				// never starts a second removal of the old cache directory.
				GlobalDataManager.IsOldCacheRemoved = true;

				Singleton<GlobalDataManager>.I.ClearOldCache();
			}
		}

		public override IState Update()
		{
			// Init lasts exactly one update before moving on.
			return new State_ServerSelect(owner);
		}
	}

	public class State_ServerSelect : State_Base
	{
		public State_ServerSelect(OutGameManager owner) : base(owner) { }

		public override void OnEnter(IState prevState)
		{
			// Does no work of its own and switches straight on to State_Exec.
			owner.m_StateContext.SetState(new State_Exec(owner));
		}
	}

	/// <summary>
	/// 実行状態
	/// </summary>
	public class State_Exec : State_Base
	{
		public State_Exec(OutGameManager owner) : base(owner) { }

		public override void OnEnter(IState prevState)
		{
			// The menu and the inn UI are built only on the first entry and reused afterwards. The
			// menu goes under the system GUI parent, and the inn goes under the ordinary UI
			// parent.
			if (owner.Menu == null)
			{
				GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_Menu")) as GameObject;
				obj.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
				obj.transform.localScale = Vector3.one;
				owner.Menu = obj.GetComponent<UI_Menu>();
			}

			if (owner.m_GroupInn == null)
			{
				GameObject innObj = Instantiate(Resources.Load("UI/Prefabs/UI_Inn")) as GameObject;
				innObj.transform.parent = Singleton<UIManager>.I.UIParent.transform;
				innObj.transform.localScale = Vector3.one;
				owner.m_GroupInn = innObj.GetComponent<UIController>();
				// Stays hidden until the Inn scene needs it. ChangeScene_Impl reuses this instance
				// and builds a new one only if this one is gone.
				owner.m_GroupInn.gameObject.SetActive(false);
			}

			// forceChange defaults to true, so the default scene is entered even when it equals
			// the current scene.
			owner.ChangeScene(m_DefaultScene);
		}
	}

	/// <summary>
	/// シーンタイプ
	/// </summary>
	public enum Scene
	{
		/// <summary>
		/// For every scene except Town, Inn and GoToInGame, the UI prefab is loaded by name as
		/// UI/Prefabs/UI_ plus the enum name, so renaming a value also changes which prefab loads.
		/// None, when held in m_NextScene, means no transition is pending.
		/// </summary>
		None = 0,				// なし

		Dream,					// 夢
		Intro,					// イントロ
		Title,					// タイトル → 多分タイトルが入ってこないはず
		World,					// 世界地図
		Area,					// エリア
		Inn,					// 酒場
		Portal,					// ポータル
		Gacha,					// ガチャ
		Friend,					// フレンド
		GoToInGame,				// インゲームへ行く
		Town,					// タウン（シャドウガーデン）
		CharaEvolu,				// キャラ進化
		CharaSecondEvolu,		// キャラ二次進化
		Explore,				// 探索（寄り道）
		Fatal,					// フェイタル
		StartupDownload,		// StartUpDownload
		Result,					// リザルト画面
	}

	/// <summary>
	/// 世界地図ページ
	/// </summary>
	public enum WorldMapPage
	{
		Page1 = 0,              // ページ1
		Page2,				    // ページ2

		/// <summary>
		/// Serves both as the page count and as the result for an area id that is on no page.
		/// </summary>
		PageMax
	}

	/// <summary>
	/// Static and public, so it must be set before State_Exec enters to take effect on the first
	/// transition.
	/// </summary>
	public static Scene m_DefaultScene = Scene.Title;

	/// <summary>
	/// シーンチェンジ中かどうかを取得
	/// </summary>
	/// <returns>シーンチェンジ中の場合はTrue</returns>
	public bool IsChangingScene()
	{
		// True from the moment the fade-out begins until ChangeScene_Impl, after closing the
		// previous screen, copies the next scene into the current one.
		return m_NextScene != Scene.None;
	}

	public UI_Menu Menu { get; private set; }
	public UI_Inn Inn
	{
		// The as-cast yields null while the inn UI has not been built.
		get { return m_GroupInn as UI_Inn; }
	}

	public float FadeTimeSec
	{
		get { return m_FadeTimeSec; }
	}

	/// <summary>
	/// Static hook called just before a newly built screen UI opens. It is not called for Town or
	/// GoToInGame, which return before that point.
	/// </summary>
	public static System.Action m_OnNewSceneUIOpening;

	protected override void Awake()
	{
		base.Awake();

		if (Singleton<TransitionManager>.IsValid())
		{
			// Runs a zero-duration fade-out when a TransitionManager exists, so the first scene is
			// revealed by the fade-in at the end of ChangeScene_Impl.
			Singleton<TransitionManager>.I.FadeOut(0.0f);
		}
		camera.backgroundColor = Color.black;
	}

	private void Start()
	{
		// The state machine starts at State_Init, and Update advances it once per frame.
		m_StateContext.SetState(new State_Init(this));
	}

	/// <summary>
	/// 更新処理
	/// </summary>
	private void Update()
	{
		m_StateContext.Update();
	}

	/// <summary>
	/// 破棄時の処理
	/// </summary>
	protected override void OnDestroy()
	{
		if (m_TownManager != null)
		{
			// The town manager is created as a child in ChangeScene_Impl and survives scene
			// changes, so it is removed here before the singleton tears down.
			DestroyImmediate(m_TownManager);
			m_TownManager = null;
		}

		base.OnDestroy();
	}

	public Scene GetCurrentScene()
	{
		return m_CurrentScene;
	}

	/// <summary>
	/// 酒場の武器一覧用の更新
	/// </summary>
	public void RefreshInnWeaponUI()
	{
		// Does nothing until the inn UI has been built.
		if (m_GroupInn == null) return;

		(m_GroupInn as UI_Inn).InitWeaponUI();
	}

	/// <summary>
	/// 酒場のアクセサリ一覧用の更新
	/// </summary>
	public void RefreshInnAccessoryUI()
	{
		if (m_GroupInn == null) return;

		(m_GroupInn as UI_Inn).InitAccessoryUI();
	}

	/// <summary>
	/// シーン遷移を開始する
	/// </summary>
	/// <param name="scene">遷移先のシーン</param>
	/// <param name="forceChange">シーンを強制、無条件に変更するか</param>
	public void ChangeScene(Scene scene, bool forceChange = true)
	{
		// The line dialog is hidden even when the request below is ignored.
		Singleton<UIManager>.I.CommonUI.SetActiveLineDialog(false);

		// Only one transition runs at a time. While m_NextScene is set, further requests are
		// dropped, not queued.
		if (m_NextScene != Scene.None) return;

		// With forceChange false, a request for the current scene is ignored; for example,
		// ChangeScene(Scene.Town, false) while in Town does nothing, whereas the default rebuilds
		// the scene.
		if (!forceChange)
		{
			if (m_CurrentScene == scene) return;
		}

		if (Singleton<GlobalDataManager>.IsValid())
		{
			// The crusade flag is cleared on every accepted request, before any m_OnChangeScene
			// hook runs.
			Singleton<GlobalDataManager>.I.isCrusade = false;
		}

		// The actual fade-out. It runs at once, or it is handed to m_OnChangeScene, which then
		// decides when to call it.
		System.Action action = () =>
			{
				//初期ストーリー中はAreaの表示にしない
				if (Singleton<GlobalDataManager>.I.m_Tutorial.IsInGameFirstQuestTutorial() == true && scene == Scene.Area)
				{
					// During the first in-game quest tutorial, an Area request is redirected to
					// Intro. Because scene is captured by the lambda, the redirect also changes
					// what is stored in m_NextScene.
					scene = Scene.Intro;
				}

				// The hook is cleared so it applies to one transition only and must be registered
				// again for the next.
				m_OnChangeScene = null;

				// From here IsChangingScene returns true, and later ChangeScene calls are dropped.
				m_NextScene = scene;

				TransitionManager.TransitionInfo info = new TransitionManager.TransitionInfo();
				info.time = m_FadeTimeSec;
				info.isShowHint = true;

				//初回OPはヒントなし		
				if (m_CurrentScene == Scene.None && SceneManager.OldScene == SceneManager.Scene.OPModel)
				{
					info.isShowHint = false;
				}

				if (m_NextScene == Scene.GoToInGame)
				{
					info.isShowHint = false;
				}
				
				// Runs once the screen is fully faded out, so the menu teardown and the scene swap
				// happen while nothing is visible.
				info.onComplete = () =>
				{
					// 入場に失敗した場合落ちないようにUIは早めにタッチ戻しておく.
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

					//フェードアウト時にメニューを削除
					if (Menu != null)
					{
						// The menus are slid in with zero duration and then closed while hidden.
						Menu.ScreenInTopMenu(0);
						Menu.ScreenInItemAndMenu(0);
						Menu.ScreenInBottomMenu(0);
						Menu.CloseAll();
					}

					StartCoroutine(ChangeScene_Impl());
				};

				Singleton<TransitionManager>.I.ColorOut(info);
			};

		// A registered outro hook receives the fade action and must call it, or the transition
		// never starts.
		if (m_OnChangeScene != null)
		{
			m_OnChangeScene(action);
		}
		else
		{
			action();
		}
	}

	private IEnumerator ChangeScene_Impl()
	{
		// The previous scene's close action. For Town it is asynchronous and keeps m_isCloseWait
		// true until the suspend callback clears it.
		if (m_CloseGroup != null)
		{
			m_CloseGroup();
			while(m_isCloseWait)
			{
				yield return new WaitForEndOfFrame();
			}
			// Cleared so the same close action never runs twice.
			m_CloseGroup = null;
			m_isCloseWait = false;
		}

		// ステートを切り替える
		m_CurrentScene = m_NextScene;

		// From this point new ChangeScene requests are accepted, even though the loading below is
		// still in progress.
		m_NextScene = Scene.None;

		// キャッシュに登録されているEffectを破棄する.
		Singleton<EffectManager>.I.ClearEffectCache();

		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		// While the tutorial runs, all menus are hidden; otherwise they are all shown again.
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial())
		{
			//メニューを消す
			Menu.CloseItemMenu();
			Menu.CloseGuildMenu();
			Menu.ClosePresentMenu();
			Menu.CloseMenu();
			Menu.CloseAchievementMenu();
			Menu.CloseChat();
		}
		else
		{
			Menu.ActiveGuildMenu();
			Menu.ActivePresentMenu();
			Menu.ActiveMenu();
			Menu.ActiveAchievementMenu();
			Menu.ActiveChat();
		}

		if (m_GroupInn != null)
		{
			Singleton<ResourceManager>.I.Unload(m_GroupInn);
		}

		if (Singleton<CharacterManager>.IsValid())
		{
			Singleton<ResourceManager>.I.Unload(Singleton<CharacterManager>.I);
		}

		if (Singleton<SoundManager>.IsValid())
		{
			Singleton<SoundManager>.I.ClearAudioCache();
			Singleton<SoundManager>.I.UnloadImmediate();
		}
		Singleton<EffectManager>.I.ClearEffectCache();
		Singleton<ResourceManager>.I.CheckRemoveAllAsset();

		// 未使用になっている引数付きエフェクトが使用しているアトラスを消す.
		Singleton<EffectManager>.I.CleanUpQuestEffects();

		//InnAtlasのみの消去を追加
		Util.UnloadAtlasMaterial("Inn Atlas");

		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		// Garbage collection is run between frame waits, after the unloads above.
		Util.GCCollect();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		// 使用できないならここでブロック
		switch (m_CurrentScene)
		{
			case Scene.Fatal:
			case Scene.Title:
			case Scene.GoToInGame:
				break;
			default:
				bool isSuccess = false;
				bool isExec = true;
				// The callback records success and the split-bundle setting, then releases the
				// wait loop below.
				Singleton<NetworkManager>.I.Request<AssetBundleVersionModel>(
					AssetBundleVersionModel.URL,
					(AssetBundleVersionModel ret) =>
					{
						isSuccess = (ret.Error == App.Network.Error.None);
						isExec = false;
						Singleton<GlobalDataManager>.I.UseSplitBundle = ret.useSplitBundle;
					}
				);

				while (isExec)
				{
					yield return new WaitForEndOfFrame();
				}

				if (isSuccess)
				{
					isExec = true;
					Singleton<GlobalDataManager>.I.UpdateAssetLanguageListRequest(() =>
					{
						// Nested so that the version refresh starts only after the language list
						// has finished.
						Singleton<GlobalDataManager>.I.UpdateAssetBundleVersionRequest(() =>
						{
							isExec = false;
						});
					});
					while (isExec)
					{
						yield return new WaitForEndOfFrame();
					}
				}
				break;
		}

		switch (m_CurrentScene)
		{
			// These scenes need effects. A load is requested only when effects are not ready, and
			// the loop then polls every frame until they are.
			case Scene.Inn:
			case Scene.Portal:
			case Scene.Intro:
			case Scene.Area:
			case Scene.Dream:
			case Scene.Town:
				if (!Singleton<EffectManager>.I.IsReady)
				{
					Singleton<EffectManager>.I.LoadRequest();
				}

				while (!Singleton<EffectManager>.I.IsReady)
				{
					yield return new WaitForEndOfFrame();
				}
				break;
		}
		switch (m_CurrentScene)
		{
			case Scene.Inn:
				if (m_GroupInn != null)
				{
					(m_GroupInn as UI_Inn).LoadAsyncBG();
				}
				break;
			// The inn UI is cleaned up before leaving for the in-game scene.
			case Scene.GoToInGame:
				if (m_GroupInn != null)
				{
					(m_GroupInn as UI_Inn).Cleanup();
				}
				break;
		}

		switch (m_CurrentScene)
		{
			// 実行時シーン変更
			case Scene.GoToInGame:
			{
				// Leaves the out-of-game flow entirely. No UI is opened and no fade-in happens
				// here.
				SceneManager.ChangeScene(SceneManager.Scene.InGame);
				yield break;
			}
			// TownManager 作成.
			case Scene.Town:
			{
				// The town manager is created once and kept. Later visits resume it rather than
				// building it again.
				if (m_TownManager == null)
				{
					// TownManager を生成.
					GameObject townManagerObject = Instantiate(Resources.Load("Town/Prefabs/TownManager")) as GameObject;
					m_TownManager = townManagerObject.GetComponent<TownManager>();
					m_TownManager.transform.parent = transform;
				}
				else
				{
					m_TownManager.Resume();
				}

				// Town opens no screen UI and returns early, so the fade-in below is not run from
				// here. Its close action suspends the town rather than destroying it.
				m_CloseGroup = () =>
				{
					m_isCloseWait = true;
					// m_TownManager is replaced by whatever Suspend returns.
					m_TownManager = m_TownManager.Suspend(()=>
					{
						m_isCloseWait = false;
						Singleton<UIManager>.I.RestoreButtonsEnable();
					});
				};
				yield break;
			}
			case Scene.Explore:
			{
				// 前回のシーンの後始末
				if (m_GroupInn != null)
				{
					// Explore destroys the reused inn UI. Destroyed Unity objects compare equal to
					// null, so a later Inn scene rebuilds it.
					DestroyImmediate(m_GroupInn.gameObject);
				}
				if(m_TownManager != null)
				{
					DestroyImmediate(m_TownManager);
				}

				// シーンの開始
				GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_" + m_CurrentScene)) as GameObject;
				m_CurrentGroup = obj.GetComponent<UIController>();
				m_CurrentGroup.transform.parent = Singleton<UIManager>.I.UIParent.transform;
				m_CurrentGroup.transform.localScale = Vector3.one;
				m_CloseGroup = () =>
				{
					m_CurrentGroup.Close();
					Destroy(m_CurrentGroup.gameObject);
					m_CurrentGroup = null;
				};
				break;
			}
			// 酒場は使い回す
			case Scene.Inn:
			{
				// The inn UI is reused. It is built only when missing, for example after Explore,
				// and its close action only hides it.
				if (m_GroupInn == null)
				{
					GameObject innObj = Instantiate(Resources.Load("UI/Prefabs/UI_Inn")) as GameObject;
					innObj.transform.parent = Singleton<UIManager>.I.UIParent.transform;
					innObj.transform.localScale = Vector3.one;
					m_GroupInn = innObj.GetComponent<UIController>();
					(m_GroupInn as UI_Inn).LoadAsyncBG();
				}

				m_CurrentGroup = m_GroupInn;
				m_CloseGroup = () =>
				{
					m_CurrentGroup.Close();
					m_CurrentGroup.gameObject.SetActive(false);
					m_CurrentGroup = null;
				};
				break;
			}
			default:
			{
				// シーンの開始
				GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_" + m_CurrentScene)) as GameObject;
				m_CurrentGroup = obj.GetComponent<UIController>();
				m_CurrentGroup.transform.parent = Singleton<UIManager>.I.UIParent.transform;
				m_CurrentGroup.transform.localScale = Vector3.one;
				m_CloseGroup = () =>
				{
					m_CurrentGroup.Close();
					Destroy(m_CurrentGroup.gameObject);
					m_CurrentGroup = null;
				};
				break;
			}
		}

		if (m_CurrentGroup != null)
		{
			if( m_OnNewSceneUIOpening != null )
			{
				m_OnNewSceneUIOpening();
			}

			// If Open reports success, the screen fades in. On failure the flow goes to Fatal;
			// this is accepted because m_NextScene is already None.
			m_CurrentGroup.Open((bool ret) =>
				{
					if (ret)
					{
						TransitionManager.TransitionInfo info = new TransitionManager.TransitionInfo();
						info.time = m_FadeTimeSec;
						Singleton<TransitionManager>.I.ColorIn(info);
					}
					else
					{
						ChangeScene(Scene.Fatal);
					}
				}
			);
		}
	}

	/// <summary>
	/// ヘルパー情報を再リクエストする
	/// </summary>
	public void RequestUpdateHelperInfos(System.Action<App.Network.Error> onComplete)
	{
		StartCoroutine(RequestUpdateHelperInfosImpl(onComplete));
	}

	private IEnumerator RequestUpdateHelperInfosImpl(System.Action<App.Network.Error> onComplete)
	{
		// Sends the current world, area and difficulty. The difficulty is forced to 0 unless the
		// current area is cleared; for example, a last difficulty of 2 in an uncleared area sends
		// hard = 0.
		int areaId = Singleton<GlobalDataManager>.I.m_CurrentArea.areaId;

		QuestListSendParam sendParam = new QuestListSendParam();
		sendParam.wid = Singleton<GlobalDataManager>.I.m_CurrentWorld.worldId;
		sendParam.aid = areaId;
		int difficulty = Singleton<GlobalDataManager>.I.m_CommonSaveData.lastQuestDifficultyValue;
		if (Singleton<GlobalDataManager>.I.m_CurrentArea.AreaStatus != AreaModel.Param.Status.Cleared)
		{
			difficulty = 0;
		}

		sendParam.hard = difficulty;

		QuestListModel ret = null;
		// Waits for the request coroutine to finish. ret is filled in by its callback.
		yield return StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine<QuestListSendParam, QuestListModel>(
			QuestListModel.URL,
			sendParam,
			(QuestListModel r) => { ret = r; }));

		// On error the listener is not called and the old helper data stays. onComplete always
		// receives the error code, which is None on success.
		if (ret.Error != App.Network.Error.None)
		{
			// 失敗したら古い情報のまま継続.
		}
		else
		{
			// 成功したら更新.
			if (OnHelperInfoUpdated != null)
			{
				OnHelperInfoUpdated(ret.result.friends);
			}
		}

		onComplete(ret.Error);
	}

	/// <summary>
	/// Receives the friends list from a successful quest list request.
	/// </summary>
	public System.Action<System.Collections.Generic.List<HelperInfo>> OnHelperInfoUpdated;

	// バージョンとオブジェクトリストのあるAssetBundleのダウンロードを行う
	private void RequestAssetBundleVersionList(System.Action<bool> onComplete)
	{
		// On failure, shows a yes/no dialog with the error. Yes retries with the same callback, as
		// many times as the user chooses; No reports false.
		Singleton<NetworkManager>.I.Request<AssetBundleVersionModel>(
				AssetBundleVersionModel.URL,
				(AssetBundleVersionModel ret) =>
				{
					if (ret.Error == App.Network.Error.None)
					{
						Singleton<GlobalDataManager>.I.UseSplitBundle = ret.useSplitBundle;
						onComplete(true);
						return;
					}
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
						(Dialog.Result result) =>
						{
							if (result == Dialog.Result.Yes)
							{
								RequestAssetBundleVersionList(onComplete);
							}
							else
							{
								onComplete(false);
							}
						}
					);
				}
			);
	}

	// NOTE : 起動時確認ダウンロード
	public IEnumerator CheckVersionStartupDownloadBundles( Object owner, System.Action<bool> onComplete )
	{

		// The steps run in order: fetch the version list, and go to Fatal without calling
		// onComplete if that fails; refresh language and versions; check the startup list bundle
		// itself; load the list, check each named bundle, and check NeedReboot.
		bool isSuccess = false;
		bool isExec = true;

		RequestAssetBundleVersionList(
			(bool ret) =>
			{
				isSuccess = ret;
				isExec = false;
			}
		);
		while (isExec)
		{
			yield return new WaitForEndOfFrame();
		}
		if (!isSuccess)
		{
			Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Fatal);
			yield break;
		}

		isExec = true;
		Singleton<GlobalDataManager>.I.UpdateAssetLanguageListRequest(() =>
		{
			Singleton<GlobalDataManager>.I.UpdateAssetBundleVersionRequest(() =>
			{
				isExec = false;
			});
		});
		while (isExec)
		{
			yield return new WaitForEndOfFrame();
		}

		//バージョンアップが必要ならここでエラーで返し、ページを返る
		string listPath = AssetModel.List.BulkDownload.GetStartupAssetPath();
		if (IsChangeVersionAssetBundle(listPath))
		{
			// バージョン管理中の物はダイアログを出して戻す
			ShowAssetBundleVersionUpDialog();
			onComplete(false);
			yield break;
		}

		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(listPath, owner,
			(AssetModel asset) =>
			{
				if (asset.error != 0)
				{
					// リストが取れなかったらFatal
					Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Fatal);
					return;
				}
				var list = new System.Collections.Generic.List<string>();
				// The list is plain text with one bundle path per line. Blank lines are skipped.
				string[] assetNames = (asset.asset as TextAsset).text.Split('\n');
				foreach (var a in assetNames)
				{
					if (string.IsNullOrEmpty(a)) continue;

					// エフェクト
					if (a == "Effect")
					{
						// 分割が有効ならパス
						if (Singleton<GlobalDataManager>.I.UseSplitBundle) continue;
					}
					else
					// SE
					if (a == "Sound/SE")
					{
						// 設定でダウンロードするかどうか
						if (!Singleton<GlobalDataManager>.I.m_Config.IsSEAssetLoad) continue;
					}

					// リスト上のAssetを回して判定。
					list.Add(a);
				}

				// Stops at the first changed bundle, shows the dialog and reports false.
				if (list.Count > 0)
				{
					foreach (var addAsset in list)
					{
						// URLを取得して、バージョン口があるかチェック.
						if (IsChangeVersionAssetBundle(addAsset))
						{
							// バージョン管理中の物はダイアログを出して戻す
							ShowAssetBundleVersionUpDialog();
							onComplete(false);
							return;
						}
					}
				}
				// A pending reboot request also leads to the redownload dialog.
				if (Singleton<GlobalDataManager>.I.NeedReboot)
				{
					// バージョン管理中の物はダイアログを出して戻す
					ShowAssetBundleVersionUpDialog();
					onComplete(false);
					return;
				}
				onComplete(true);
			}
		));
	}

	// バージョンアップの旨をお伝えするダイアログを表示
	private void ShowAssetBundleVersionUpDialog()
	{
		// NeedReboot and the split-bundle flag are reset before the dialog opens.
		Singleton<GlobalDataManager>.I.NeedReboot = false;
		Singleton<GlobalDataManager>.I.ResetSplitBundleFlag();
		// The callback is created once and cached statically. It ignores the answer, so either
		// button leads to StartupDownload.
		if (btb == null)
		{
			btb = (Dialog.Result r) =>
			{
				Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.StartupDownload);
			};
		}
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, 
			Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DETECTION_STARTUPDOWNLOADDATA_VERSIONUP),
			btb
		, false);
	}

	/// <summary>
	/// 指定パスのAssetBundleのバージョンが更新されているか
	/// </summary>
	/// <param name="path"></param>
	/// <returns></returns>
	private bool IsChangeVersionAssetBundle(string path)
	{
		// True only when asset bundles are in use and the cache does not hold this bundle's URL at
		// the expected version. With bundles off, it is always false.
		string url = NetworkManager.GetRequestURL(path);
		int version = NetworkManager.GetAssetVersion(path);
		return NetworkManager.UseAssetBundle && !NetworkManager.IsVersionCached(url, version);
	}

	/// <summary>
	/// エリアIDからワールドマップのどのページに行くか取得
	/// </summary>
	/// <param name="areaId"></param>
	public WorldMapPage getWorldMapPageFromAreaID(int areaId)
	{
		// For example, 8 gives Page1, 9 gives Page2, and 0 gives PageMax.
		if (areaId > 0 && areaId <= WORLD_MAP_AREA_MAX_PAGE_1)
		{
			return WorldMapPage.Page1;
		}
		else if (areaId > WORLD_MAP_AREA_MAX_PAGE_1 && areaId <= WORLD_MAP_AREA_MAX_PAGE_2)
		{
			return WorldMapPage.Page2;
		}
		else
		{
			//ワールドマップに行って移動できるページ数
			return WorldMapPage.PageMax;
		}
	}

	/// <summary>
	/// 現在のエリアが移動できるワールドマップのページにあるかどうか
	/// </summary>
	/// <param name="areaId"></param>
	/// <returns></returns>
	public bool isAreaInCurrentWorldMapPage(int areaId)
	{
		WorldMapPage current_page = getWorldMapPageFromAreaID(Singleton<GlobalDataManager>.I.m_CurrentArea.areaId);

		// Both areas must be on a real page and on the same one. For example, a current area of 3
		// and an areaId of 5 are both on Page1, so the result is true; a current area of 3 and an
		// areaId of 12 give false.
		if (current_page <= WorldMapPage.Page2 && current_page == getWorldMapPageFromAreaID(areaId))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// ワールドマップ場所ごとにBGM変更
	/// </summary>
	public SoundManager.BGM getSoundMngIdxMapBGM()
	{
		// BGMはAreaとワールドが違う
		// 夢崩壊世界
		if (Singleton<GlobalDataManager>.I.m_CurrentArea != null && OutGameManager.I.getWorldMapPageFromAreaID(Singleton<GlobalDataManager>.I.m_CurrentArea.areaId) == OutGameManager.WorldMapPage.Page2)
		{
			return SoundManager.BGM.World02;
		}
		return SoundManager.BGM.Area;
	}

	#region [非公開]
	/// <summary>
	/// 現在のシーン
	/// </summary>
	private Scene m_CurrentScene = Scene.None;
	/// <summary>
	/// The requested scene. It is set during the fade-out and cleared in ChangeScene_Impl once the
	/// old screen is closed.
	/// </summary>
	private Scene m_NextScene = Scene.None;

	private UIStateContext<State_Base> m_StateContext = new UIStateContext<State_Base>();

	/// <summary>
	/// m_GroupInn survives across scenes; m_CurrentGroup is the screen that is open now and that
	/// m_CloseGroup acts on.
	/// </summary>
	private UIController m_GroupInn;
	private UIController m_CurrentGroup;

	[SerializeField]
	private float m_FadeTimeSec;

	private TownManager m_TownManager;
	
	/// <summary>
	/// Set when a scene opens and run at the start of the next transition. m_isCloseWait stays true
	/// while an asynchronous close is pending.
	/// </summary>
	private System.Action m_CloseGroup;
	private bool m_isCloseWait = false;

	#endregion
	#region [シーン遷移のアウトロで実行させたい処理を登録する]
	//-------------------------------------------------------------------
	// シーン遷移のアウトロで実行させたい処理を登録
	public System.Action<System.Action> m_OnChangeScene;
	#endregion

	#region [アッセートバージョン確認ダイアログ]
	//-------------------------------------------------------------------
	// アッセートバージョン確認ダイアログ

	// デリゲートを使うことにより、表示毎にnewが行われないため、GC.allocが起きなくなる
	static private System.Action<Dialog.Result> btb ;
	#endregion
}
