/*
 * Coordinates a town scene's server requests for the shop list, adding a carpenter and building
 * composition, plus tutorial talk, cut scene, jukebox and suspend/resume handling. Each request
 * coroutine waits on WaitForRequest, raises SetWaitRequest(true), sends through NetworkManager and
 * lowers the flag inside the response callback; on an error the player is offered a retry or sent
 * to the Fatal scene. A successful composition hands its result to CoroutineBuildingCompose, which
 * locks input and the camera, runs the upgrade menu, and rewrites the player's buildings,
 * materials, keep list and stock items in GlobalDataManager. Suspend and Resume pair up to tear
 * down and rebuild the town while its GameObject is inactive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using App.Network;
using Message;

public partial class TownManager : Singleton<TownManager>
{
	//-------------------------------------------------------------------------------
	/*!
	 *
	 */
	private IEnumerator CoroutineRequestShopList(Action<TownShopModel.Param> onComplete)
	{
		// Input is locked before the wait; the OutRegulateUI in the response callback runs for
		// every response, success or error, so each attempt's lock is released before a retry can
		// start another.
		this.InRegulateUI();

		//	準備が整うまで待つ
		yield return StartCoroutine(WaitForRequest());

		//	リクエスト開始
		SetWaitRequest(true);

		Singleton<NetworkManager>.I.Request(TownShopModel.path,
			delegate(TownShopModel ret)
			{
				this.OutRegulateUI();

				// On any error no result is delivered; the wait flag stays raised while the dialog
				// is open and is lowered only once the player answers.
				if(ret.Error != Error.None)
				{
					//	エラー
					Singleton<UIManager>.I.CommonUI.OpenDialog(
						Dialog.Type.YesNo,
						ret.Error,
						(Dialog.Result sel) =>
						{
							SetWaitRequest(false);
							if(sel == Dialog.Result.Yes)
							{
								// Retrying starts a fresh attempt with the same callback; the flag
								// was lowered just above so it is not left set when the new
								// attempt begins.
								RequestShopList(onComplete);
							}
							else
							{
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							}
						}
					);
					return;
				}

				// A null callback is allowed; the result is simply dropped.
				if(onComplete != null)
				{
					onComplete(ret.result);
				}

				SetWaitRequest(false);
			}
		);
	}

	/*!
	 *
	 */
	public void RequestAddCarpenter(Action onComplete)
	{
		// Returns at once; the outcome arrives only through onComplete, which may run after a
		// dialog, after the purchase screen, or not at all when the player ends up in the Fatal
		// scene.
		StartCoroutine(CoroutineRequestAddCarpenter(onComplete));
	}

	private IEnumerator CoroutineRequestAddCarpenter(Action onComplete)
	{
		this.InRegulateUI();

		//	準備が整うまで待つ
		yield return StartCoroutine(WaitForRequest());

		//	送信データ
		TownCarpenterModel.RequestAddCarpenter requestData = new TownCarpenterModel.RequestAddCarpenter();
		// The current carpenter count and crystal total are read after the wait, so they reflect
		// the state at send time rather than at call time.
		requestData.nowCarpenterNum	= Singleton<GlobalDataManager>.I.m_Player.town.carpenterNum;
		requestData.nowCrystal		= Singleton<GlobalDataManager>.I.m_Player.status.crystal;

		//	リクエスト開始
		SetWaitRequest(true);
		Singleton<NetworkManager>.I.Request(TownCarpenterModel.RequestAddCarpenter.path, requestData,
			delegate(TownCarpenterModel ret)
			{
				this.OutRegulateUI();

				switch(ret.Error)
				{
					// ERR_CRYSTAL_USED_ERR falls through into the success branch, so for that code
					// the server's crystal, carpenter count and crystal cost are applied exactly
					// as for Error.None.
					case Error.None:
					case Error.ERR_CRYSTAL_USED_ERR:
						//	成功
						Singleton<GlobalDataManager>.I.m_Player.status.crystal			= ret.result.crystal;
						Singleton<GlobalDataManager>.I.m_Player.town.carpenterNum		= ret.result.carpenterNum;
						Singleton<GlobalDataManager>.I.m_Player.town.crystalForCarpenter = ret.result.crystalForCarpenter;

						Singleton<TownManager>.I.RefreshTownInfo();
						
						//	完了ダイアログ
						Singleton<UIManager>.I.CommonUI.OpenDialog(
							Dialog.Type.OK,
							Singleton<MessageManager>.I.GetMessage(Common_msg.TOWN_ADD_CARPENTER_CONFIRM),
							(Dialog.Result r) =>
							{
								if(onComplete != null)
								{
									onComplete();
								}
							},
							false
						);
						// On success the wait flag is lowered right after the dialog opens, not
						// when it is closed; onComplete still waits for the OK press.
						SetWaitRequest(false);
						break;
					// Both shortage codes share one branch: no local data changes, and the request
					// is never resent from here.
					case Error.ERR_CRYSTAL_NOT_ENOUGH:
					case Error.ERR_USER_CRYSTAL_EMPTY:
						// 宝石不足
						Singleton<UIManager>.I.CommonUI.OpenDialog(
							Dialog.Type.YesNo,
							Singleton<MessageManager>.I.GetMessage(Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY),
							(Dialog.Result result) =>
							{
								// The flag is lowered before either choice, so the purchase screen
								// opens with no request pending.
								SetWaitRequest(false);
								if(result == Dialog.Result.Yes)
								{
									//	購入画面へ
									GameObject prefab = (Instantiate(Resources.Load("UI/Prefabs/UI_Purchase")) as GameObject);
									prefab.transform.parent		= Singleton<UIManager>.I.SystemGUICamera.transform;
									prefab.transform.localScale = Vector3.one;
									prefab.transform.localPosition = Vector3.zero;
									UI_Purchase purchase = prefab.GetComponent<UI_Purchase>();
									// Whether or not something was bought, closing the purchase
									// screen destroys it and then calls onComplete; the carpenter
									// request is not retried.
									purchase.m_OnClose = (bool bPurchased)=>{
										
										Destroy(purchase.gameObject);

										if(onComplete != null)
										{
											onComplete();
										}
									};
								}
								else
								{
									if(onComplete != null)
									{
										onComplete();
									}
								}
							},
							false
						);
						break;
					default:
						// Any other error gets the generic retry dialog; Yes re-enters
						// RequestAddCarpenter from the start, including a new In/Out regulate
						// pair.
						Singleton<UIManager>.I.CommonUI.OpenDialog(
							Dialog.Type.YesNo,
							ret.Error,
							(Dialog.Result sel) =>
							{
								SetWaitRequest(false);
								if(sel == Dialog.Result.Yes)
								{
									RequestAddCarpenter(onComplete);
								}
								else
								{
									SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
								}
							}
						);
						break;
				}
			}
		);
	}

	// ビル合成
	//------------------------------------------------------------------------
	public void ComposeBuilding(Building target, Action oncomplete = null)
	{
		// Fire-and-forget; the composition effects, and not oncomplete, follow a successful
		// response.
		StartCoroutine(ComposeBuildingRequest(target, oncomplete));
	}

	/*!
	 * リクエスト通信(ビルドアップコンプリート)
	 */
	protected IEnumerator ComposeBuildingRequest(Building target, Action oncomplete)
	{
		//	送信データ
		BuildingComposeModel.RequestBuildingCompose requestData = new BuildingComposeModel.RequestBuildingCompose();
		// The request is built before waiting, so the material lists from BuildingComposeMenu are
		// captured when ComposeBuilding is called, not when the request is sent.
		requestData.baseId				= target.Info.ubId;
		requestData.buildingId			= target.UnionInfo.bId;
		requestData.useKeepBuildingIds	= BuildingComposeMenu.GetMaterialKeepBuildingList();
		requestData.materialIds			= BuildingComposeMenu.GetMaterialBuildingUidList();

		//	準備が整うまで待つ
		yield return StartCoroutine(WaitForRequest());

		//	リクエスト開始
		SetWaitRequest(true);
		
		// This request does not call InRegulateUI; input locking happens later inside
		// CoroutineBuildingCompose.
		NetworkManager.I.Request(BuildingComposeModel.path, requestData,
			delegate(BuildingComposeModel ret)
			{
				if(ret.Error != Error.None)
				{
					//	エラー
					Singleton<UIManager>.I.CommonUI.OpenDialog(
						Dialog.Type.YesNo,
						ret.Error,
						(Dialog.Result sel) =>
						{
							SetWaitRequest(false);
							if(sel == Dialog.Result.Yes)
							{
								// A retry re-reads the composition menu's material lists, since
								// ComposeBuilding rebuilds the request from scratch.
								ComposeBuilding(target, oncomplete);
							}
							else
							{
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							}
						}
					);
					return;
				}
				
				// The flag is lowered before the acting coroutine starts, so another request may
				// proceed while the composition animation plays.
				SetWaitRequest(false);
				StartBuildingComposeActing(ret);
			}
		);
	}


	// シンプルトークUI生成
	//----------------------------------------------------------------------
	UI_SimpleTalk CreateSimpleTalk(GameObject parent)
	{
		// Any existing simple talk is destroyed first, so m_SimpleTalk holds at most one instance.
		DestroySimpleTalk();
		
		var parentPrefab = Resources.Load("UI/Prefabs/UI_SimpleTalk");
		GameObject prefab = (Instantiate(parentPrefab) as GameObject);
		prefab.transform.parent = parent.transform;
		prefab.transform.localScale = Vector3.one;

		m_SimpleTalk = prefab.GetComponent<UI_SimpleTalk>();
		return m_SimpleTalk;
	}
	/// <summary>
	/// Safe to call repeatedly; it does nothing once m_SimpleTalk is null.
	/// </summary>
	void DestroySimpleTalk()
	{
		if(m_SimpleTalk != null)
		{
			Destroy(m_SimpleTalk.gameObject);
			m_SimpleTalk = null;
		}
	}

	// 指生成
	//----------------------------------------------------------------------
	UI_Finger CreateFinger(GameObject parent)
	{
		DestroyFinger();
		
		var parentPrefab = Resources.Load("UI/Prefabs/UI_Finger");
		GameObject prefab = (Instantiate(parentPrefab) as GameObject);
		prefab.transform.parent = parent.transform;
		prefab.transform.localScale = Vector3.one;
		// The finger is centred on its parent, unlike the simple talk, which keeps the prefab's
		// local position.
		prefab.transform.localPosition = Vector3.zero;
		
		m_Finger = prefab.GetComponent<UI_Finger>();
		return m_Finger;
	}
	void DestroyFinger()
	{
		if(m_Finger != null)
		{
			Destroy(m_Finger.gameObject);
			m_Finger = null;
		}
	}


	// ※ 一旦下記のチュートリアルを見る状態に戻す。
	//--------------
	private void TutorialProc()
	{
		// チュートリアル　B_010　のプロセス済みかどうか
		if(Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("town_build_complete") == false)
		{
			// Runs only while the "town_build_complete" tutorial flag is unset; once the talk
			// closes the flag is set, so it shows at most once per save.
			m_SimpleTalk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
			
			UI_SimpleTalk.OpenInfo	openInfo = new UI_SimpleTalk.OpenInfo();
			
			// Page 1 - Begin
			UI_SimpleTalk.PageInfo	pageInfo = new UI_SimpleTalk.PageInfo();
			pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Common_msg.TUTO_TALK_TOWN_END_0);
			// All three pages use the same character; the pages are shown in the order they are
			// added.
			pageInfo.SetCharacter( 20600000 );
			openInfo.m_PageInfos.Add( pageInfo );
			
			// Page 2
			pageInfo	= new UI_SimpleTalk.PageInfo();
			pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Common_msg.TUTO_TALK_TOWN_END_1);
			pageInfo.SetCharacter( 20600000 );
			openInfo.m_PageInfos.Add( pageInfo );
			
			// Page 3 - End
			pageInfo	= new UI_SimpleTalk.PageInfo();
			pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Common_msg.TUTO_TALK_TOWN_END_2);
			pageInfo.SetCharacter( 20600000 );
			openInfo.m_PageInfos.Add( pageInfo );
			
			m_SimpleTalk.Open( openInfo, () => {
				// The flag is saved first, then the talk is destroyed and the build buttons
				// re-enabled, all only after the last page is dismissed.
				Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("town_build_complete");

				Destroy( m_SimpleTalk.gameObject );
				m_SimpleTalk = null;

				// メインメニュー建設ボタンを有効化
				MainMenu.ChangeStatusBuildButtons(true);
			} );
		}
	}


	/// <summary>
	/// カットシーンの開始
	/// </summary>
	/// <param name="talk">今表示しているトーク</param>
	private void OpenCutScene(UI_Talk talk)
	{
		// The talk is kept in m_Talk and hidden, because the completion callback below needs it to
		// resume the conversation.
		Singleton<SoundManager>.I.Play(SoundManager.BGM.Title);

		this.m_Talk = talk;
		this.m_Talk.gameObject.SetActive(false);

		UnityEngine.Object prefab = Singleton<ResourceManager>.I.Load( pathCutScene );
		GameObject go = Instantiate( prefab ) as GameObject;

		// The cut scene is played first and moved down afterwards; the completion callback is
		// assigned after Play and replaces any onComplete set earlier on CutSceneManager.
		Singleton<CutSceneManager>.I.Play(go, null, true);
		go.transform.localPosition = Vector3.down * 1500;	// 移動制動をオフにしても上のパーツ自体は動いたので、仕方なくここで調整。

		// Screen sleep is disabled during the cut scene and restored with a 30-second timeout when
		// it finishes.
		Singleton<GlobalDataManager>.I.SetSleepTimeOutEnable(false, 0f);

		// 終了コールバック
		Singleton<CutSceneManager>.I.onComplete = ()=>
		{
			// The talk is re-shown, its background reset and advanced one step before the cut
			// scene resource is released.
			this.m_Talk.gameObject.SetActive(true);
			this.m_Talk.ResetBGSprite();
			this.m_Talk.Next();

			Singleton<GlobalDataManager>.I.SetSleepTimeOutEnable(true, 30.0f);

			Singleton<ResourceManager>.I.Unload( pathCutScene, this );
		};
	}

	/// <summary>
	/// アニメーション終了待ち
	/// </summary>
	/// <param name="anim">アニメーション</param>
	/// <param name="onComplete">Ons the complete.</param>
	private IEnumerator CheckAnimator(Animator anim, Action onComplete)
	{
		// Polls once per frame; if the Animator's GameObject has no legacy Animation component,
		// onComplete runs on the first step with no wait.
		while (anim.animation != null && anim.animation.isPlaying)
		{
			yield return new WaitForEndOfFrame();
		}
		
		// onComplete must not be null here; unlike the request methods there is no null check.
		onComplete();
	}

	/// <summary>
	/// アニメーション終了待ち
	/// </summary>
	/// <param name="anim">アニメーション</param>
	/// <param name="onComplete">Ons the complete.</param>
	private IEnumerator PlayAnimation(Animation anim, Action onComplete)
	{
		// Unlike CheckAnimator there is no null check on anim, and nothing is started here; the
		// caller must have already played the clip.
		while (anim.isPlaying == true)
		{
			yield return new WaitForEndOfFrame();
		}
		
		onComplete();
	}


	/*
	 * Suspend
	 */
	public TownManager Suspend(Action onComplete)
	{
		// IsSuspend is set at once, before the coroutine's fade and requests, so callers can see
		// the suspended state immediately; the method returns this for chaining.
		IsSuspend = true;
		StartCoroutine(SuspendImp(onComplete));
		return this;
	}

	/*
	 * SuspendImp
	 */
	private IEnumerator SuspendImp(Action onComplete)
	{

		// The fade runs to completion before any teardown, so the player never sees the town being
		// cleared.
		Singleton<TransitionManager>.I.FadeOut(0f, Singleton<OutGameManager>.I.FadeTimeSec);
		yield return new WaitForSeconds(Singleton<OutGameManager>.I.FadeTimeSec);

		//	お金回収リクエスト
		if(0 < queueRequestGetGoldValue.Count)
		{
			// Queued gold collection is flushed first, and each coroutine is awaited, so server
			// state is saved before Cleanup discards the local town.
			yield return StartCoroutine(CoroutineRequestQueueGetGoldValue());
		}
		
		//	仮設住民サーバ連携
		foreach(var building in buildings)
		{
			if(!building.IsUpdateDirectionType)
				continue;
			
			// Only buildings whose direction changed are sent, one request at a time, in list
			// order.
			yield return StartCoroutine(CoroutineRequestServerRotateBuilding(building, (int)building.DirectionType));
		}
		
		//	通知登録
		RegisterTownLocalNotification();
		
		// Teardown order: Cleanup, close all UI, reset UI position and the regulate counter, then
		// destroy any leftover logos.
		Cleanup();

		CloseUIAll();
		ScreenInUI(0f);

		ClearRegulateUI();
		
		if (null != completeLogo)
		{
			Destroy(completeLogo);
			completeLogo = null;
		}
		if (null != rankUpLogo)
		{
			Destroy(rankUpLogo);
			rankUpLogo = null;
		}

		Singleton<GraphicsManager>.I.SetupLightMapTexture(null, null);
		
		// onComplete runs before resources are unloaded and before the GameObject is deactivated.
		if(onComplete != null)
		{
			onComplete();
		}
		
		// Deactivating the GameObject is the last step; Resume reactivates it.
		Singleton<ResourceManager>.I.Unload(this);
		
		this.gameObject.SetActive(false);
	}

	/*
	 * Resume
	 */
	public void Resume()
	{
		// Resume mirrors Suspend: notifications cleared, object and TownPanel activated,
		// regulation reset, then a full MyHome setup coroutine rebuilds the town.
		IsSuspend = false;

		ClearTownLocalNotification();

		gameObject.SetActive(true);

		TownPanel.SetActive(true);
		
		ClearRegulateUI();

		//	セットアップ開始
		StartCoroutine(Setup(TownManager.PlayingMode.MyHome));
	}

	/*
	 * RegisterTownLocalNotification
	 */
	public void RegisterTownLocalNotification()
	{
	}

	/*
	 * ClearTownLocalNotification
	 */
	public void ClearTownLocalNotification()
	{
		// Passing a default DateTime (DateTime.MinValue) is how the construction notification time
		// is cleared.
		Singleton<GlobalDataManager>.I.SetTownConstructLocalNotification(new DateTime());
	}
	
	/*
	 * Walk使用時の建物タップ時の処理
	 */
	private void WalkingBuildingAction ( Vector2 screen_pos )
	{
		Building building = null;
		
		RaycastHit hitinfo ;
		// The StageObject layer is checked first; the collider may sit on a child, so the Building
		// is searched for up the parents.
		if ( Singleton<CameraManager>.I.GetHitInfoAtRayCastfromScreen( screen_pos, out hitinfo, 1 << LayerMask.NameToLayer("StageObject") ) )
		{
			building = hitinfo.collider.GetComponentInParent<Building>();
		}
		
		if (null == building)
		{
			Vector3 hitPos = Vector3.zero;
			
			// If no building collider was hit, the ground (Stage layer) is hit instead and the
			// building covering that point is searched for.
			if (Singleton<CameraManager>.I.Get3DHitPositionAtRayCastfromScreen(
				screen_pos,
				ref hitPos,
				1 << LayerMask.NameToLayer("Stage"))
			    )
			{
				// Ground x and z become the rect's x and y: a 1×1 area at the tap, for example hit
				// (12.3, 0, 4.7) gives Rect(12.3, 4.7, 1, 1).
				building = GetInsideBuilding(new Rect(hitPos.x, hitPos.z, 1.0f, 1.0f));
			}
		}
		
		if (null != building)
		{
			// Every category, including the default, currently starts the same jukebox routine;
			// nothing happens when no building was found.
			switch (building.Data.category)
			{
			case (int)Building.BuildType.BASE:
				//		建物タップ
				StartCoroutine("JukeBoxRoutine");
				break;
			case (int)Building.BuildType.UTILITY:
				//		施設タップ
				StartCoroutine("JukeBoxRoutine");
				break;
			default:
				StartCoroutine("JukeBoxRoutine");
				break;
			}
		}
		
	}

	/// <summary>
	/// Started by name through StartCoroutine(string), so renaming this method breaks the calls in
	/// WalkingBuildingAction without a compile error.
	/// </summary>
	private IEnumerator JukeBoxRoutine()
	{
		// This guard stops overlapping runs. The flag is cleared after the new BGM has
		// started, or at once when there is no BGM to play.
		if (isRunningJukeBox)
		{
			yield break;
		}

		isRunningJukeBox = true;
		// The player character is cast to TownUserController and Player; these casts throw if the
		// character uses another controller type.
		TownUserController controller = (TownUserController)Singleton<CharacterManager>.I.myChara.controller;

		Player p = controller.owner as Player;
		CharacterStateAction state = p.PlayEmotion(Refer.EmotionType.Banzai, true);

		// The emotion plays even when there is no BGM to switch to.
		SoundManager.BGM bgm = GetNextBGM();
		if (bgm == SoundManager.BGM.None)
		{
			isRunningJukeBox = false;
			yield break;
		}

		// The old BGM fades over one second, but the next one starts after half a second,
		// overlapping the fade's second half.
		Singleton<SoundManager>.I.StopBGM(1.0f);
		yield return new WaitForSeconds(0.5f);
		Singleton<SoundManager>.I.Play(bgm);
		isRunningJukeBox = false;
	}

	/// <summary>
	/// Advances before reading, so the first call returns index currentBGMIndex + 1; with three
	/// tracks and index 2, the index wraps to 0 and bgmList[0] is returned.
	/// </summary>
	private SoundManager.BGM GetNextBGM()
	{
		if (bgmList.Count == 0)
		{
			return SoundManager.BGM.None;
		}
		
		this.currentBGMIndex++;
		if (currentBGMIndex >= bgmList.Count)
		{
			currentBGMIndex = 0;
		}

		return bgmList[currentBGMIndex];
	}
	
	/// <summary>
	/// Retints the ship, field and sky models with the nightColor entries, swapping stock shaders
	/// for Custom/Town equivalents that take a _Color.
	/// </summary>
	private void ChangeColor()
	{
		Color[] colors = nightColor;

		// Inactive children are included, so hidden parts are retinted too.
		Renderer[] shipRenderers = shipModel.GetComponentsInChildren<Renderer>(true);
		foreach (Renderer r in shipRenderers)
		{
			for (int i = 0; i < r.materials.Length; i++)
			{
				// Matching is by substring and the first matching branch wins; a material whose
				// shader matches no branch is left untouched.
				if (r.materials[i].shader.name.Contains("Mobile/Unlit (Supports Lightmap)"))
				{
					r.materials[i].shader = Shader.Find("Custom/Town/Unlit (Supports Lightmap)");
					r.materials[i].SetColor("_Color", colors[(int)ColorIndex.Ship]);
				}
				else if (r.materials[i].shader.name.Contains("Unlit/Transparent"))
				{
					r.materials[i].shader = Shader.Find("Custom/Town/Transparent Color");
					r.materials[i].SetColor("_Color", colors[(int)ColorIndex.Ship]);
				}
				else if (r.materials[i].shader.name.Contains("Custom/Stage/Object/Cut"))
				{
					r.materials[i].shader = Shader.Find("Custom/Town/Object/Cut");
					r.materials[i].SetColor("_Color", colors[(int)ColorIndex.Ship]);
				}
			}
		}
		
		// The field has no Cut shader case, so such materials keep their shader and colour here.
		Renderer[] fieldModeRenderers = fieldMode.GetComponentsInChildren<Renderer>(true);
		foreach (Renderer r in fieldModeRenderers)
		{
			for (int i = 0; i < r.materials.Length; i++)
			{
				if (r.materials[i].shader.name.Contains("Mobile/Unlit (Supports Lightmap)"))
				{
					r.materials[i].shader = Shader.Find("Custom/Town/Unlit (Supports Lightmap)");
					r.materials[i].SetColor("_Color", colors[(int)ColorIndex.Field]);
				}
				else if (r.materials[i].shader.name.Contains("Unlit/Transparent"))
				{
					r.materials[i].shader = Shader.Find("Custom/Town/Transparent Color");
					r.materials[i].SetColor("_Color", colors[(int)ColorIndex.Field]);
				}
			}
		}

		// The sky also handles particle alpha-blended shaders, tinted with the Sky colour.
		Renderer[] skyRenderers = skyModel.GetComponentsInChildren<Renderer>(true);
		foreach (Renderer r in skyRenderers)
		{
			for (int i = 0; i < r.materials.Length; i++)
			{
				if (r.materials[i].shader.name.Contains("Mobile/Unlit (Supports Lightmap)"))
				{
					r.materials[i].shader = Shader.Find("Custom/Town/Unlit (Supports Lightmap)");
					r.materials[i].SetColor("_Color", colors[(int)ColorIndex.Sky]);
				}
				else if (r.materials[i].shader.name.Contains("Mobile/Particles/Alpha Blended"))
				{
					r.materials[i].shader = Shader.Find("Custom/Town/Alpha Blended");
					r.materials[i].SetColor("_Color", colors[(int)ColorIndex.Sky]);
				}
			}
		}
	}

	/*
	 * 
	 * 
	 */
	public void StartBuildingComposeActing(BuildingComposeModel info)
	{
		StartCoroutine(CoroutineBuildingCompose(info));
	}
	/// <summary>
	/// Waits out any construction-complete or rank-up sequence, then runs the composition
	/// presentation and applies the server result to local player data before restoring input.
	/// </summary>
	private IEnumerator CoroutineBuildingCompose(BuildingComposeModel ret)
	{
		//	条件が整うまで待機
		while(IsConstructComplete || IsConstructRankup)
		{
			yield return new WaitForEndOfFrame();
		}
		
		// タップハイライトを非表示にしておく
		this.CancelSelectBuilding(null);
		// The selection highlight is cleared and the UI hidden before the camera is reset to its
		// default rotation and distance and then locked.
		ScreenOutUI(1f);
		
		TownCamera camera = Singleton<CameraManager>.I.root3D.GetComponent<TownCamera>();
		camera.SetRotateH( TownCamera.defaultRotationH );
		camera.SetDistance( TownCamera.defaultDistance );
		SetRegulateCamera( true );

		//	タッチ不可
		this.InRegulateUI();
		
		// bActing is reused as a completion flag: each menu callback clears it, and the loop polls
		// it once per frame.
		bool bActing = true;
		regionUpgradeMenu.Open( ()=>{ bActing = false; } );
		while(bActing)
		{
			yield return new WaitForEndOfFrame();
		}
		
		// The whole userStatus object is replaced with the server's copy.
		Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;
		
		// Each consumed building adds one to its bId's material count (a new entry starts at 1),
		// is destroyed, and its entry is removed from userCityBuildingArr.
		List<int> ubIdList = ret.result.materialIds;
		foreach (int ubId in ubIdList)
		{
			Building building = buildings.Find((Building o)=>{ return o.Info.ubId == ubId; });
			if (building != null)
			{
				TownModel.MaterialInfo info = Singleton<GlobalDataManager>.I.m_Player.town.materialList.Find((TownModel.MaterialInfo o) =>{ return o.bId == building.Info.bId; });
				if (info != null)
				{
					info.num++;
				}
				else
				{
					TownModel.MaterialInfo tempInfo = new TownModel.MaterialInfo();
					tempInfo.bId = building.Info.bId;
					tempInfo.num = 1;
					
					Singleton<GlobalDataManager>.I.m_Player.town.materialList.Add(tempInfo);
				}
				DestroyBuilding(building);
			}

			// This removal runs even when no scene building had this ubId, so a material missing
			// from the scene still leaves the built list.
			List<TownModel.BuiltBuildingInfo> builtList = Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr;
			TownModel.BuiltBuildingInfo  builtInfo = builtList.Find((TownModel.BuiltBuildingInfo o) =>{ return o.ubId == ubId; } );
			if (builtInfo != null)
			{
				Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.Remove(builtInfo);
			}
		}
		
		List<TownModel.MaterialInfo> matlist = ret.result.subKeepBuildings;
		foreach (TownModel.MaterialInfo matInfo in matlist)
		{
			// Keep entries are reduced only when they are at the building's last level; only the
			// first matching entry is touched. For example keep num 3 minus material num 2 leaves
			// 1, while 3 minus 3 removes the entry.
			int i = 0;
			while(i < Singleton<GlobalDataManager>.I.m_Player.town.keepList.Count)
			{
				TownModel.KeepInfo keepInfo = Singleton<GlobalDataManager>.I.m_Player.town.keepList[i];
				if (matInfo.bId == keepInfo.bId)
				{
					//NOTE:ケアすべきが残っている倉庫アイテムと合成素材は数が違う場合がある
					BuildingModel.Param param = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find((BuildingModel.Param o) => { return o.bId == matInfo.bId; });
					if (param != null && keepInfo.bLevel == param.GetLastBuildingInfo().bLevel)
					{
						keepInfo.num -= matInfo.num;
						if (keepInfo.num <= 0)
						{
							Singleton<GlobalDataManager>.I.m_Player.town.keepList.Remove(keepInfo);
						}
						break;
					}
				}
				i++;
			}

			// 素材に足す
			TownModel.MaterialInfo info = Singleton<GlobalDataManager>.I.m_Player.town.materialList.Find((TownModel.MaterialInfo o) =>{ return o.bId == matInfo.bId; });
			if (info != null)
			{
				info.num += matInfo.num;
			}
			else
			{
				// When no material entry exists, the server's own MaterialInfo object is stored in
				// the list, not a copy.
				Singleton<GlobalDataManager>.I.m_Player.town.materialList.Add( matInfo );
			}
		}

		// 在庫アイテムの更新
		var items = ret.result.afterItems;
		// Stock items are set to the server's absolute counts, not incremented; unknown item ids
		// are appended.
		foreach( var item in items )
		{
			var tempItem = Singleton<GlobalDataManager>.I.m_Player.stockItems.Find( (ItemModel.Param o ) => { return o.iId == item.iId; } );
			if( tempItem == null )
			{
				Singleton<GlobalDataManager>.I.m_Player.stockItems.Add( item );
			}
			else
			{
				tempItem.num = item.num;
			}
		}

		// 出来たやつ
		List<TownModel.BuiltBuildingInfo> addBuilding = ret.result.addUserCityBuilding;
		foreach(TownModel.BuiltBuildingInfo info in addBuilding)
		{
			// Build coroutines are started but not awaited, so each new built entry is added to
			// userCityBuildingArr only when its building finishes, possibly after the refresh
			// below.
			StartCoroutine(Build(info, (Building building) => 
			                     {
				Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.Add(info);
			}));
		}
		
		//	ローカルデータ更新
		Data = Singleton<GlobalDataManager>.I.m_Player.town;
		
		//	チュートリアル
		Singleton<TownManager>.I.MainMenu.TutorialProc();

		//	一覧更新
		Singleton<TownManager>.I.RefreshTownInfo();
		
		// The path-finding scan runs after destroyed buildings are removed, so walking routes
		// reflect the new layout.
		Singleton<PathFindingManager>.I.Scan();

		bActing = true;
		regionUpgradeMenu.CloseNotInformation( ()=>{ bActing = false; } );
		while(bActing)
		{
			yield return new WaitForEndOfFrame();
		}
		// The UI and camera are released only after the upgrade menu has closed, and OutRegulateUI
		// balances the InRegulateUI above.
		ScreenInUI(1f);
		SetRegulateCamera( false );
		
		//	完全入力可
		OutRegulateUI();
	}
	
	/// <summary>
	/// Request to delete an object
	/// </summary>
	public class RequestObjectDelete
	{
		//	「故障した仮設住民を撤去する」のID
		public int id = 0;

		//!	URL
		public static string path = "ajax/city/delete";
	}

	/// <summary>
	/// Exploreへの入口かどうか調べる
	/// </summary>
	/// <param name="target">Target.</param>
	public void ExploreEntrance(Building target)
	{
		// Buildings that are not explore entrances are ignored with no feedback.
		if (target.IsExploreEntrance())
		{
			this.isExploreTransition = true;
			BuildingMenu.Close();
			SoundManager.I.PlaySE(SoundManager.SE.decide.ToString());
			
			TownStateExploreMove newState = null;
			newState = new TownStateExploreMove(this);
			newState.tapBuilding = target;
			state.SetState(newState, true);
			ScreenOutUI(1f);
			ClearTapTargetBuilding();
		}
	}

	/// <summary>
	/// 建設済み情報から建物を生成する
	/// </summary>
	/// <param name="builtInfos">建設済み情報</param>
	/// <param name="onComplete">生成した建物を受け取る</param>
	private IEnumerator CreateBuiltBuildings(List<TownModel.BuiltBuildingInfo> builtInfos, Action<List<Building>> onComplete)
	{
		// Validates every built info against the master data before creating anything; one missing
		// level row sends the game to the Fatal scene and onComplete is never called.
		Dictionary<TownModel.BuiltBuildingInfo, BuildingModel.Param> builtParams = new Dictionary<TownModel.BuiltBuildingInfo, BuildingModel.Param>();
		foreach (TownModel.BuiltBuildingInfo builtInfo in builtInfos)
		{
			BuildingModel.Param param = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find((BuildingModel.Param o) => { return o.bId == builtInfo.bId; });
			// A level of zero or below is raised to 1 on the caller's own info object, so the
			// normalised level persists in the list.
			if (0 >= builtInfo.bLevel)
			{
				builtInfo.bLevel = 1;
			}

			BuildingModel.BuildingInfo levelInfo = param.cityBuildlingLevelMasterArr.Find((BuildingModel.BuildingInfo o) => { return o.bLevel == builtInfo.bLevel; });
			if (levelInfo == null)
			{
				Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Fatal, true);
				yield break;
			}

			builtParams.Add(builtInfo, param);
		}

		Dictionary<int, Building> createdBuildings = null;
		// Buildings are created as a batch and returned keyed by ubId, which is then used to find
		// each one's built info again.
		yield return StartCoroutine(CreateBuildings(builtParams, (Dictionary<int, Building> ret) => { createdBuildings = ret; }));

		foreach (KeyValuePair<int, Building> pair in createdBuildings)
		{
			int ubId = pair.Key;
			Building building = pair.Value;
			TownModel.BuiltBuildingInfo info = builtInfos.Find((TownModel.BuiltBuildingInfo o) => { return o.ubId == ubId; });
			// The built info with bId 0 becomes CityBases; if several had bId 0, the last one
			// enumerated wins.
			if (info.bId == 0)
			{
				CityBases = building;
			}
			SetInfoToBuilding(building, info);
		}

		// The callback gets a new list of the created buildings, so changing it does not affect
		// the dictionary.
		if (onComplete != null)
		{
			onComplete(new List<Building>(createdBuildings.Values));
		}
	}
}
