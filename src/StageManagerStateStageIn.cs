/*
 * Runs the stage-entry state, taking each stage from its opening camera work and fades into play
 * or a start talk. Start resets characters and stage systems, then branches three ways. A boss map
 * plays a boss entrance camera. A first stage either fades straight in for scenarios or plays a
 * map-in camera with a start logo. A later stage cross-fades in. Update walks the Step machine: it
 * waits for the camera to end or a tap, shows the boss logo and names, then starts a white fade
 * whose callback removes the camera and fades back in. The paths converge on OnCompleteColorIn,
 * which switches to the Playing, Talking or TalkWaiting state.
 */
using UnityEngine;
using System.Collections.Generic;
using Message;

/// <summary>
/// Stage manager state stage in.
/// Stage Manager State Stage in.
/// </summary>
public class StageManagerStateStageIn : StageManagerStateBase
{
	/// <summary>
	/// Update goes through these steps in order. FadeWait is idle, because fade callbacks carry the
	/// state on from there.
	/// </summary>
	private enum Step
	{
        CameraAnime,        // カメラアニメ再生中
        BossApperLogo,      // ボス演出中
        FadeOut,            // フェードアウト開始
        FadeWait            // 完了待ち
	}
	
	
	/// <summary>
	/// An unassigned enum field starts at CameraAnime. With cam_anim null, that step does nothing,
	/// which is what the scenario and cross-fade paths rely on.
	/// </summary>
	private Step step;
	/// <summary>
	/// The component is added to the 3D camera root and removed by DestroyCamera or OnExit.
	/// </summary>
	private CameraAnimePlayer cam_anim;
    /// <summary>
    /// When true, the CameraAnime step handles the boss camera: it waits for completion, then the
    /// logo. When false, it handles the map-in camera, which ends on finish or a tap.
    /// </summary>
    private bool	isBossCameraPlayed;
    private bool    isInputEnable;
    /// <summary>
    /// This is set by a tap, by the animation ending, or by any caller of the public
    /// CompleteBossCamera. PlayBossEnterScene resets it each time a boss camera starts.
    /// </summary>
    private bool    isCompleteBossCamera = false;

    //追加：2016/6/29 ボスの名前をエリア名の右に表示
    private GameObject bossAppearLogRoot;

    /// <summary>
    /// This holds the sorted copy made in PlayBossEnterScene, with bosses first and then the
    /// highest Hp. Update reuses it to order the boss name logs.
    /// </summary>
    private List<Character> enemies = new List<Character>();

    /// <summary>
    /// Initializes a new instance of the <see cref="StageManagerStateStageIn"/> class.
    /// Initializes a new instance of the <see cref="StageManagerStateStageIn"/> class.
    /// </summary>
    public StageManagerStateStageIn(StageManager sm) : base(sm) {}

    /// <summary>
    /// Gets the ID.
    /// Gets the ID.
    /// </summary>
    public override int GetID() {
        return 2;
    }

    /// <summary>
    /// Raises the enter event.
    /// Raises the enter event.
    /// </summary>
    /// <param name='prev_state'>
    /// Prev_state.
    /// Prev_state.
    /// </param>
    public override void OnEnter( IState prev_state )
    {
        bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
        if (isCoop) {
            // Coop play marks every valid player as in-game and closes the coop status dialog.
            Singleton<CoopManager>.I.SetValidPlayersStatus(CoopManager.ClientStatus.PLAY_INGAME);
            Singleton<UIManager> .I.CommonUI.CloseCoopStatusDialog();
        }
    }

    /// <summary>
    /// Start this instance.
    /// Start this instance.
    /// </summary>
    public override void Start()
    {
		if ( Singleton<CharacterManager>.I.myChara != null ) {
			UserController controller = Singleton<CharacterManager>.I.myChara.controller as UserController;
			if ( null != controller ) {
				controller.ResetCharge();
			}
		}

        Singleton<GlobalDataManager>.I.SaveApplicationData();

        Singleton<InGameManager>.I.InGameUI.ResetSkillCutIn();
        Singleton<InGameManager>.I.ResetSpawnCheck();
        owner.PreCreateAllMonsters();
        owner.UpdateEventTrigger( true );
        owner.StageEventListener.gameObject.SetActive( true );
        Singleton<InGameManager>.I.CleanupEventLogs();

        //ステージ開始時にサブで撃つボール（ストラクド用）に残弾が残らないようにする
        Singleton<InGameManager>.I.ClearSubBullet();
        // Gravity is switched on for every non-null character, dead ones included, but only living
        // ones are put into idle.
        foreach ( Character chara in Singleton<CharacterManager>.I.GetCharas() ) {
			if ( chara == null ) {
				continue;
			}

            chara.IsGravity = true;

            if (chara.IsDead()) {
                continue;
            }
            
            chara.Idle( false );
        }

        Util.GCCollect();

        //ボスは最初から
        if (Singleton<StageManager>.I.Map.IsBoss) {
            PlayBossEnterScene();
            owner.PlayBGM( 0 );
        }
        //それ以外の場合
        else if ( owner.IsFirstStage ) {
            if (Singleton<InGameManager>.I.IsScenario) {
                // With a start talk pending, the stick is hidden, input stays off and music waits
                // for the talk's completion callback. Without a talk, input and music start now.
                if (IsStartTalkValid()) {
                    Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp( false );
                    Singleton<InGameManager>.I.virtualStick.HideMoveCircleForced();

                    isInputEnable = false;
                } else {
                    Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp( true );

                    isInputEnable = true;
                    owner.PlayBGM( 0 );
                }

                Singleton<TransitionManager>.I.ColorIn(Color.black, 0, 1, null, null);
                // OnCompleteColorIn is called right away instead of as the fade's callback, so the
                // state changes while the black fade is still running.
                OnCompleteColorIn();
            }
            else {
                // ファーストステージ開始時
                Singleton<InGameManager>.I.InGameUI.gameObject.SetActive( false );
                if (Singleton<InGameManager>.I.IsCrusade) {
                    Singleton<InGameManager>.I.SetupLogo( InGameManager.LogoType.Crusade );
                } else {
                    Singleton<InGameManager>.I.SetupLogo( InGameManager.LogoType.MissionStart );
                }
                // The start voice plays only when this white fade completes.
                Singleton<TransitionManager>.I.ColorIn(Color.white, 0, 1, null, OnCompleteFirstStageColorIn);

                // カメラアニメ準備
                cam_anim = Singleton<CameraManager>.I.root3D.gameObject.AddComponent<CameraAnimePlayer>();
                GameObject anim_prefab = Object.Instantiate(
                        Resources.Load("CameraAnime/anim_cam_mapin")
                ) as GameObject;
                if ( anim_prefab != null ) {
                    anim_prefab.transform.parent = Singleton<CharacterManager>.I.myChara.myTransform;
                    cam_anim.IsAutoDestroy = false;
                    cam_anim.Play( anim_prefab );
                    step = Step.CameraAnime;
                }
                else {
                    step = Step.FadeWait;
                }

                owner.PlayBGM( 0 );
            }
        }
        //2回目移行の場合
        else {
            if (Singleton<StageManager>.I.Map.IsBoss)
            {
                PlayBossEnterScene();
                owner.PlayBGM(0);
            }
            else
            {
                if (IsStartTalkValid()) {
                    Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp( false );
                    Singleton<InGameManager>.I.virtualStick.HideMoveCircleForced();

                    isInputEnable = false;
                } else {
                    Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp( true );

                    isInputEnable = true;
                    owner.PlayBGM( 0 );

                    // The tower-attack stage caption only shows when no start talk is pending.
                    PlayStageCaption();
                }

                Singleton<TransitionManager>.I.CrossFadeIn(0, 0.5f, null, null);
                OnCompleteColorIn();
            }
        }

        // This runs after every branch above, including those that have already switched state in
        // OnCompleteColorIn.
        Singleton<InGameManager>.I.RemoveRuleForceAllPlayer();
    }

    private void OnCompleteFirstStageColorIn()
    {
        Singleton<CharacterManager>.I.myChara.PlayVoice( SoundManager.VoiceType.Start );
    }

	private void PlayBossEnterScene()
	{
		//ボスのHPバー非表示
		Singleton<UIManager>.I.UIHpBars.SetActive( false );

        Singleton<InGameManager>.I.InGameUI.gameObject.SetActive(false);

        Singleton<TransitionManager>.I.ColorIn(Color.black, 0, 1, null, null);

		//画面遷移なくその場でボス演出
			enemies = new List<Character>( Singleton<CharacterManager>.I.GetEnemies() );

			if (enemies.Count > 0 && enemies.Count > 1) {
				//Boss>max HP>else の順で並べ、先頭のボスを探します
				enemies.Sort(
					(a, b) => {
						if (a.stageEnemyData.data.IsBoss() && b.stageEnemyData.data.IsBoss() == false) {
							return -1;
						}
						
						if (a.stageEnemyData.data.IsBoss() == false && b.stageEnemyData.data.IsBoss()) {
							return 1;
						}
						
						if (a.Hp > b.Hp) {
							return -1;
						}
						else if (a.Hp < b.Hp) {
							return 1;
						}
						
						return 0;
					}
				);
			}

			if (enemies.Count > 0 ) {
				//カメラアニメ準備
				cam_anim = Singleton<CameraManager>.I.root3D.gameObject.AddComponent<CameraAnimePlayer>();
				cam_anim.IsAutoDestroy = false;
				

				Monster firstBoss = null;
				// The first Monster, in sorted order, that shows its name on appearing picks the
				// camera and becomes the camera's parent.
				foreach(var enemy in enemies)
				{
					var m = enemy as Monster;

					if (null == m) {
						continue;
					}

					if (!m.IsShowNameBossAppear()) {
						continue;
					}

					firstBoss = m;
					break;
				}

				Object prefab = null;

				if (null != firstBoss)
				{
					int MonsterType = firstBoss.MonsterType;

					var resourceNameC = string.Empty;
					var resourceNameP = string.Empty;
					// Size selects a shared camera and a specific one named from MonsterType
					// padded to four digits. Middle with MonsterType 42 gives
					// CameraAnime/mns_10000420_appear_cam. Any other size leaves both names empty,
					// so no prefab loads.
					switch (firstBoss.sizeType)
					{
						case Monster.SizeType.Small:
							{
								resourceNameC = "CameraAnime/mns_low_appear_cam";
								resourceNameP = "CameraAnime/mns_000"+MonsterType.ToString("0000")+"0_appear_cam";
							}
							break;
						case Monster.SizeType.Middle:
							{
								resourceNameC = "CameraAnime/mns_middle_appear_cam";
								resourceNameP = "CameraAnime/mns_100"+MonsterType.ToString("0000")+"0_appear_cam";
							}
							break;

						case Monster.SizeType.Large:
							{
								resourceNameC = "CameraAnime/mns_boss_appear_cam";
								resourceNameP = "CameraAnime/mns_200"+MonsterType.ToString("0000")+"0_appear_cam";
							}
							break;

						default:
							{
							}
							break;
					}

					if (false == string.IsNullOrEmpty(resourceNameC))
					{
						// 特定敵
						prefab = Resources.Load(resourceNameP);

						if (null == prefab) {
							// サイズ別共通
							prefab = Resources.Load(resourceNameC);
						}
					}
				}
				else
				{
					// When no monster shows its name, the map-in camera plays and is attached to
					// the top enemy of the sorted list.
					prefab = Resources.Load("CameraAnime/anim_cam_mapin");
				}

				GameObject anim_prefab = null;
				if ( null != prefab ) {
					anim_prefab = Object.Instantiate(
							prefab
					) as GameObject;
				}

				if (null != anim_prefab ) {
					if (null != firstBoss) {
						anim_prefab.transform.parent = firstBoss.myTransform;
					} else {
						anim_prefab.transform.parent = enemies[ 0 ].myTransform;
					}
					cam_anim.Play( anim_prefab );

					step = Step.CameraAnime;

					isBossCameraPlayed = true;
                    // The reset makes Update wait for a tap or the end of this camera, even when
                    // an earlier camera already completed.
                    isCompleteBossCamera = false;
					// カメラアニメ 再生タイミングでジングルを鳴らす
					Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Bossbattle, false);
				}
				else {
					// Without a camera prefab the cinematic is skipped: input is enabled and the
					// fade-in's callback goes straight to OnCompleteColorIn.
					Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp( true );
			
					isInputEnable = true;

					Singleton<TransitionManager>.I.FadeIn( 0, 2, null, OnCompleteColorIn );

					step = Step.FadeWait;
				}
			}
			else {
				Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp( true );
			
				isInputEnable = true;

				Singleton<TransitionManager>.I.FadeIn( 0, 2, null, OnCompleteColorIn );

				step = Step.FadeWait;
			}
	}


    public void CompleteBossCamera()
    {
        isCompleteBossCamera = true;
    }
	// 状態の更新
	public override IState Update()
	{
        // The state is only changed from fade and talk callbacks, so Update always returns this.
        switch ( step )
        {
        case Step.CameraAnime:
		    if ( null != cam_anim ) {
                if (isBossCameraPlayed) {
                    if (isCompleteBossCamera) {
                        // Crusades always show the BossApper logo. Other boss maps show
                        // EpicMonsterAppear at an epic location and BossApper otherwise.
                        if (Singleton<StageManager>.I.Map.IsBoss) {
                            if (Singleton<InGameManager>.I.IsCrusade) {
                                Singleton<InGameManager>.I.SetupLogo( InGameManager.LogoType.BossApper );
                            } else {
                                InGameManager.LogoType logoType = (Singleton<GlobalDataManager>.I.m_CurrentLocation.IsEpic()) ? InGameManager.LogoType.EpicMonsterAppear : InGameManager.LogoType.BossApper;
                                Singleton<InGameManager>.I.SetupLogo(logoType);
                            }

                            //追加：2016/6/29 ボスの名前をエリア名の右に表示
                            bossAppearLogRoot = new GameObject("BossAppearLogRoot");
                            bossAppearLogRoot.transform.parent = Singleton<UIManager>.I.UILogoRoot.transform;
                            bossAppearLogRoot.transform.localPosition = new Vector3(0, -300.0f, 0);
                            bossAppearLogRoot.transform.localScale = Vector3.one;

                            //追加：2016/6/29 Behaviorのレイキャスト無効化＋バーが溜まっていなかったら裏に隠れているステータスがおかしくなるため、HPバー溜めを開始させる
                            List<Character> charas = Singleton<CharacterManager>.I.GetEnemies();
                            foreach (Character c in charas)
                                c.BossHpBarStart();

                            //カメラから見た時左から順番にエリア名の右に表示
                            int count = 0;
                            foreach (Character ch in enemies) {

                                if (!ch.IsShowNameBossAppear()) {
                                    continue;
                                }

                                Singleton<InGameManager>.I.AddBossAppearLog(bossAppearLogRoot.transform, count, ch, 0.5f);
                                count++;
                            }

                            step = Step.BossApperLogo;
                        } else {
                            step = Step.FadeOut;
                        }
                    }
                    else if (cam_anim.IsPlaying()) {
                        bool isHost = true;
                        bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
                        if (isCoop) {
                            // Solo players may always skip. In coop only the host or a single
                            // player may, and the broadcast lets the others end the camera too.
                            isHost = Singleton<CoopManager>.I.IsHostPlayer() || Singleton<CoopManager>.I.IsSinglePlayer();
                        }

                        if (isHost && Input.GetMouseButtonDown(0)) {
                            CompleteBossCamera();
                            if (isCoop) {
                                Coop_Model_StageInBossCamera model = new Coop_Model_StageInBossCamera();
                                model.dest_object_id = 1001;
                                Singleton<CoopManager>.I.SendInGameStatePacketBroadcast<Coop_Model_StageInBossCamera>(model);
                            }
                        }
                    }
                    else {
                        // The camera finished without a tap, so it completes the same way a skip
                        // does.
                        CompleteBossCamera();
                    }
                } else {
                    // A map-in camera ends when it stops playing or on a tap, then fades out to
                    // white and runs OnCompleteStageInFade.
                    if (!(cam_anim.IsPlaying()) || (cam_anim.IsPlaying() && Input.GetMouseButtonDown(0))) {
                        step = Step.FadeWait;
                        Singleton<TransitionManager>.I.ColorOut(Color.white, 0, 0.5f, null, OnCompleteStageInFade);
                    }
                }
            }
            break;

        case Step.BossApperLogo:
            if (!Singleton<InGameManager>.I.IsPlayingLogo()) {
                step = Step.FadeOut;
            }
            break;

        case Step.FadeOut:
            // The step is moved to FadeWait before starting the fade, so the fade starts only once
            // and not on every frame.
            step = Step.FadeWait;
            Singleton<TransitionManager>.I.ColorOut(Color.white, 0, 0.5f, null, OnCompleteFadeOut);
            break;

        case Step.FadeWait:
            break;
        }

		return this;
	}

    private void DestroyCamera()
    {
        if (cam_anim != null) {
            // The camera transform is restored before the animation component is removed.
            cam_anim.ReturnBackCameraTransform();
            GameObject.Destroy( cam_anim );
            cam_anim = null;
        }
    }

    private void PlayStageCaption()
    {
        if (Singleton<InGameManager>.I.IsTowerAttack) {
            Singleton<InGameManager>.I.InGameUI.SetupStageCaption(owner.CurrentStage.data.sCaption);
        }
    }

    private void OnCompleteStageInFade()
    {
        DestroyCamera();

        Singleton<InGameManager>.I.CleanupLogo();

        if ( Singleton<StageManager>.I.Map.IsBoss ) {
            // A boss map starts the boss entrance here, which adds a new camera player after the
            // old one was removed above.
            PlayBossEnterScene( );
        }
        else {
			Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp( true );
			Singleton<InGameManager>.I.virtualStick.HideMoveCircleForced();
			Singleton<InGameManager>.I.virtualStick.StickDirection = Vector2.zero;

            Singleton<TransitionManager>.I.ColorIn(Color.white, 0, 1, null, null);
            OnCompleteColorIn();
		}
    }

    private void OnCompleteFadeOut()
    {
		DestroyCamera();

		Singleton<InGameManager>.I.CleanupLogo();


		Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp( true );
		Singleton<InGameManager>.I.virtualStick.HideMoveCircleForced();
		Singleton<InGameManager>.I.virtualStick.StickDirection = Vector2.zero;

        Singleton<TransitionManager>.I.ColorIn(Color.white, 0, 1, null, null);
        OnCompleteColorIn();
    }

	/// <summary>
	/// シーン開始時のトークを再生するかチェック.
	/// </summary>
	/// <returns><c>true</c>, if start talk valid was ised, <c>false</c> otherwise.</returns>
	private bool	IsStartTalkValid()
	{
		// The start talk plays only if the stage names a talk, the quest is not yet cleared and
		// the talk has not been called. The third check makes it play once per stage.
		if ( string.IsNullOrEmpty( owner.CurrentStage.data.sTalk ) ) {
			return false;
		}

		if ( Singleton<GlobalDataManager>.I.m_CurrentQuest.IsCleared ) {
			return false;
		}

		if ( owner.CurrentStage.isStartTalkCalled ) {
			return false;
		}

		return true;
	}

    private void OnCompleteColorIn()
    {
        // The first-stage flag is saved before clearing so the adventure button appears only on
        // the first stage, including from the later talk callback.
        bool isFirstStageTemporarily = owner.IsFirstStage;
        owner.IsFirstStage = false;
        // HP bars come back except on non-boss scenario stages.
        if (!Singleton<InGameManager>.I.IsScenario || Singleton<StageManager>.I.Map.IsBoss) {
            Singleton<UIManager>.I.UIHpBars.SetActive( true );
        }

        Singleton<InGameManager>.I.InGameUI.gameObject.SetActive( true );
        Singleton<InGameManager>.I.InGameUI.MiniMap.ApplyAllCursorCurrentVisible();

        if ( !IsStartTalkValid() ) {
            // カウントダウンは廃止
            isInputEnable = true;
            // Without a talk, play starts at once and the input flag is set first.
            owner.StateContext.SetState(new StageManagerStatePlaying(owner), false);

            //ScenarioなしのときにAdventureBtnを表示だとチュートリアル文字と被ってダメなのでStateが切り替わってから表示させる
            if (isFirstStageTemporarily) {
                Singleton<InGameManager>.I.InGameUI.AppearAdventureBtn();
            }
        }
        else {
            // In a GTSingle2p room, a player who is not the lobby host waits rather than running
            // the talk.
            if (Singleton<CoopManager>.I.IsGTSingle2p &&
                Singleton<CoopManager>.I.RoomInfo.userLobby.hostUserId != Singleton<GlobalDataManager>.I.m_Player.info.id) {

                StageManagerStateTalkWaiting state = new StageManagerStateTalkWaiting(owner);
                // The talk is marked as called before the state changes, so IsStartTalkValid will
                // not start it again.
                owner.CurrentStage.isStartTalkCalled = true;
                owner.StateContext.SetState(state, false);

            } else {

                StageManagerStateTalking talking_state = new StageManagerStateTalking( owner );
                talking_state.talkName = owner.CurrentStage.data.sTalk;
                // After the talk, the music starts and play begins. This SetState call passes
                // true, while the other calls in this file pass false.
                talking_state.OnTalkComplete = delegate {
                    owner.PlayBGM( 0 );
                    // カウントダウンは廃止
                    owner.StateContext.SetState(new StageManagerStatePlaying(owner), true);
                    //ScenarioなしのときにAdventureBtnを表示だとチュートリアル文字と被ってダメなのでStateが切り替わってから表示させる
                    if (isFirstStageTemporarily) {
                        Singleton<InGameManager>.I.InGameUI.AppearAdventureBtn();
                    }
                };
                owner.CurrentStage.isStartTalkCalled = true;
                owner.StateContext.SetState( talking_state, false );
            }
        }
    }

    /// <summary>
    /// Raises the exit event.
    /// Raises the exit event.
    /// </summary>
    /// <param name='next_scene'>
    /// Next_scene.
    /// Next_scene.
    /// </param>
    public override void OnExit( IState next_scene )
    {
		// Unlike DestroyCamera, this removes the camera player without restoring the camera
		// transform, and it also drops the boss name log root.
		if ( null != cam_anim ) {
			GameObject.Destroy( cam_anim );
			cam_anim = null;
		}

        if (bossAppearLogRoot != null) {
            GameObject.Destroy(bossAppearLogRoot);
            bossAppearLogRoot = null;
        }
    }

	public override	bool	IsInputEnable()
	{
		// The flag is off while a start talk is pending and turns on once play, or the fade into
		// it, begins.
		return isInputEnable;
	}
}
