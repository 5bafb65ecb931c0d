/*
 * Runs the area screen's startup steps and builds its map: notices, graphics and update prompts,
 * area talk events, location and gacha icons with spawn animations, and tutorial talk pop-ups.
 * Most steps take an onComplete Action and pass control on only when their dialog, talk or tween
 * closes, so a caller can chain them one after another. AreaLocationEventUpdate rebuilds
 * m_AreaLocations and m_GachaLocations from the current area's quest list and queues new locations
 * in m_MapInfo.m_Events. AreaLocationSpawnStart then reveals the queued locations one by one and
 * clears the queue. Flags in the common save data stop each prompt, talk and animation from
 * repeating.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public partial class UI_Area : UIController
{
	/// <summary>
	/// お知らせ画面表示
	/// </summary>
	private void ShowNotification( Action onComplete )
	{
        // nextProc wraps the null check on onComplete so both exit paths below can call it the
        // same way.
        Action nextProc = () =>
        {
            if (onComplete != null) onComplete.Invoke();
        };

        // With no notice to show, a name-entry popup opens outside the tutorial when no name is
        // registered, but the chain carries on at once without waiting for that popup to close.
        if (!this.IsShowNotification())
        {
			if(!Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial() && !Singleton<GlobalDataManager>.I.IsNameRegistered()){
				popInputUserName();
			}
            nextProc.Invoke();
            return;
        }

		// The chain waits here until NotificationManager calls back; only then is m_NewsId stored
		// as lastNewsId in the save data and the next step started.
		Singleton<NotificationManager>.I.Open(GlobalDataManager.NotificationUrl_News, (string msg) => {
			Singleton<GlobalDataManager>.I.m_CommonSaveData.read.lastNewsId = m_NewsId;
			nextProc.Invoke();
		});
    }

	/// <summary>
	/// ボーナスの画面が閉じられた後のお知らせ画面表示
	/// </summary>
	private void ShowNotificationAfterDailyBonus ( Action onComplete )
	{
		// The notice step runs first; the menu and button restoring below happens in its callback,
		// before the caller's onComplete.
		this.ShowNotification(() =>
		  {
			  // タブメニューを開いているか
			  if (!OutGameManager.I.Menu.isInScreenTopMenu)
			  {
				  // Both menus slide in over one second, but only the top menu's on-screen flag is
				  // tested, so the bottom menu is assumed to follow the top one.
				  OutGameManager.I.Menu.ScreenInTopMenu(1f);
				  OutGameManager.I.Menu.ScreenInBottomMenu(1f);
			  }

			  //---------- ローカルイベント用バナー表示 ----------
			  if (m_MapInfo.m_EventBanner != null)
			  {
				  // The local event banner is re-enabled only when the map has one.
				  m_MapInfo.m_EventBanner.SetEnable(true);
			  }

			  //---------- 高難度ボタン表示 ----------
			  if (GlobalDataManager.I.IsSwitchBtnFlag)
			  {
				  // IsSwitchBtnFlag picks which of the two hard-mode buttons is used; either one
				  // is shown only when it exists and the current area has been cleared.
				  if (difficultBundleButton != null && GlobalDataManager.I.m_CurrentArea.hasAreaCleard)
				  {
					  difficultBundleButton.gameObject.SetActive(true);
				  }
			  }
			  else
			  {
				  if (difficultButton != null && GlobalDataManager.I.m_CurrentArea.hasAreaCleard)
				  {
					  difficultButton.gameObject.SetActive(true);
				  }
			  }

			  if (onComplete != null)
				  onComplete.Invoke();

			  return;
		  });
	}

	/// <summary>
	/// onComplete is invoked without a null check on both paths, so callers must pass one.
	/// </summary>
	private void ShowRecommendGraphicsSetting ( Action onComplete )
	{
        // 強制的に推奨設定を行なう
        if (GlobalDataManager.I.m_CommonSaveData.isGraphicsRecommended)
        {
            onComplete.Invoke();
            
        }
        else
        {
            UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.RECOMMEND_SETTING), (Dialog.Result sel) =>
            {
                if (sel == Dialog.Result.Yes)
                {
                    GraphicsManager.I.RecommendSetting();
                }

                // The flag is set whichever answer is given, so choosing No also stops the
                // question from being asked again.
                GlobalDataManager.I.m_CommonSaveData.isGraphicsRecommended = true;

                onComplete.Invoke();


            }, false);
        }
	}

	/// <summary>
	/// True only outside the tutorial, when a recommended version name is set, differs from the
	/// installed native version and differs from the last one prompted. For example, recommended A,
	/// installed B, last prompted empty gives true; after the prompt stores A, the next check
	/// returns false until a new name arrives.
	/// </summary>
	private bool IsShowRecommendUpdateVersion ()
	{
		if (GlobalDataManager.I.m_Tutorial.IsTutorial ()) return false;
		if (string.IsNullOrEmpty (m_RecommendUpdateVersionName)) return false;
		if (m_RecommendUpdateVersionName == NetworkNative.getNativeVersionName ()) return false;
		if (m_RecommendUpdateVersionName == GlobalDataManager.I.m_CommonSaveData.read.lastRecommendUpdateVersionName) return false;

		return true;
	}

	private void ShowRecommendUpdateVersion ( Action onComplete )
	{
        Action nextProc = () =>
        {
            if (onComplete != null) onComplete.Invoke();
        };
        if (!this.IsShowRecommendUpdateVersion())
        {
            nextProc.Invoke();
        }
        else
        {
            // Choosing Yes calls Native.launchMyselfMarket; either answer leads to the same
            // bookkeeping and continuation below.
            UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_RECOMEND_VERSION_UP), (Dialog.Result sel) =>
            {
                if (sel == Dialog.Result.Yes)
                {
                    Native.launchMyselfMarket();
                }

                // The version is recorded whatever the answer, so each recommended version is
                // asked about only once.
                GlobalDataManager.I.m_CommonSaveData.read.lastRecommendUpdateVersionName = m_RecommendUpdateVersionName;
                nextProc.Invoke();


            }, false);
        }

    }

	/// <summary>
	/// Passes control straight on to onComplete when one is given.
	/// </summary>
	private void ShowRecommendAdvancedRegister ( Action onComplete )
	{
		if (onComplete != null)
			onComplete.Invoke();
	}

	/// <summary>
	/// スタート地点演出
	/// </summary>
	private void ShowAreaTalkEvent ( Action onComplete )
	{
		// エリアクリア演出開始フラグOFF
		m_isClearActing = false;
		// When the area's clear talk is "talk_area_01_clear" and IsTownAppear holds, the scene
		// changes to Town and onComplete is never called, so the chain ends here.
		if (GlobalDataManager.I.m_CurrentArea.questList.areaClear != null &&
			GlobalDataManager.I.m_CurrentArea.questList.areaClear.areaTalkEventName == "talk_area_01_clear")
		{
			//---------- タウンワープ最終チュートリアル ----------
			if (GlobalDataManager.I.m_Tutorial.IsTownAppear())
			{
				SceneManager.ChangeOutGame(OutGameManager.Scene.Town);
				return;
			}
		}

		// Only areas with an AreaEndFlag quest among m_LocationInfo.m_Quests take part; without
		// one the chain continues right away.
		QuestModel.Param param = this.m_LocationInfo.m_Quests.Find (q => q.AreaEndFlag);
		if (param == null) {
			onComplete.Invoke ();
			return;
		}

		//----------　何も進行していないエリアに入った場合タイトル演出を突っ込む ----------
		if ( GlobalDataManager.I.m_CurrentArea.questList.areaClear != null &&
			param.IsComplete &&
			!string.IsNullOrEmpty( GlobalDataManager.I.m_CurrentArea.questList.areaClear.areaTalkEventName ) )
		{
			// The clear talk joins m_AreaTalkEvents only when the end quest is complete and a talk
			// name exists; whether it actually plays depends on the seen check in the indexed
			// overload.
			m_AreaTalkEvents.Add( GlobalDataManager.I.m_CurrentArea.questList.areaClear.areaTalkEventName );
		}

		// The walk over m_AreaTalkEvents starts at index 0.
		ShowAreaTalkEvent ( 0, onComplete );
	}

	/// <summary>
	/// スタート地点演出開始
	/// [イベントトークIDをランダムに取得し、トークイベントを開始する]
	/// </summary>
	/// <param name="no">引数テーブルのインデックス</param>
	/// <param name="onComplete">完了時に呼び出すleコールバック</param>
	private void ShowAreaTalkEvent ( int no, Action onComplete )
	{
		// An empty list finishes at once, skipping the area clear check in the final branch.
		if (0 >= m_AreaTalkEvents.Count) {
			if (onComplete != null)
				onComplete.Invoke ();
			return;
		}

		// Entries are visited by index; seen ones are skipped by direct recursion. With three
		// entries where the first is seen, talks 1 and 2 play in turn and index 3 reaches the
		// final branch.
		if ( no < m_AreaTalkEvents.Count )
		{
			//---------- 次のトークイベントを始める ----------
			string talkEventName = m_AreaTalkEvents[ no ];

			//----------　トークを見ていなかったら表示する ----------
			if ( !GlobalDataManager.I.m_CommonSaveData.read.IsLocationTalk( talkEventName ) )
			{
				if( GlobalDataManager.I.m_CurrentArea.questList.areaClear != null &&
					string.Compare( GlobalDataManager.I.m_CurrentArea.questList.areaClear.areaTalkEventName, talkEventName ) == 0 )
				{
					// m_isClearActing marks that the clear talk is being played this time; only
					// then does the final branch show the clear sequence.
					m_isClearActing = true;
				}
                // Each talk starts the next one from its close callback, so talks play one after
                // another and onComplete travels along to the end of the chain.
                // The talk played is recorded, so the next entry into the area neither plays it nor its clear again.
                UIManager.I.CommonUI.OpenTalk(talkEventName, gameObject, () =>
                {
                    GlobalDataManager.I.m_CommonSaveData.read.SetLocationTalk(talkEventName);
                    ShowAreaTalkEvent(no + 1, onComplete);
                });
			}
			//---------- 演出を見ていたら次へ送る ----------
			else
			{
				ShowAreaTalkEvent( no + 1, onComplete );
			}
		}
		else
		{                      
			// エリアクリア判定
            if ( GlobalDataManager.I.m_CurrentArea.questList.areaClear != null )
			{
				// At the end of the list, if the clear talk played and the clear has a card, the
				// clear screen is shown instead of calling onComplete; every other case calls
				// onComplete.
				if( m_isClearActing == true )
				{
					// エリアクリア演出開始
					if( GlobalDataManager.I.m_CurrentArea.questList.areaClear.card != null )
					{
						CardModel.Param card = GlobalDataManager.I.m_CurrentArea.questList.areaClear.card;
						// The clear card is wrapped in a UnitModel.Param with no weapon, which is
						// the form UI_AreaClear.Open takes.
						UnitModel.Param param = new UnitModel.Param();
						param.Card = card;
						param.Weapon = null;

						// The prefab is loaded from Resources, parented under the system GUI and
						// given an identity local transform so it sits at the parent's origin at
						// unit scale.
						GameObject kakushin_object = Instantiate( Resources.Load( "UI/Prefabs/UI_AreaClear" ) ) as GameObject;
						kakushin_object.transform.parent = UIManager.I.SystemGUIParent.transform;
						kakushin_object.transform.localPosition = Vector3.zero;
						kakushin_object.transform.localScale = Vector3.one;
						kakushin_object.transform.localRotation = Quaternion.identity;
						UI_AreaClear kakushin = kakushin_object.GetComponent<UI_AreaClear>();
						kakushin.Open( param, () =>
						{
							// After closing, the clear screen is destroyed and the scene changes
							// to World; the chain's onComplete is dropped on this path.
							Destroy( kakushin_object );
							OutGameManager.I.ChangeScene( OutGameManager.Scene.World, true );
						});
                    }
					else if( onComplete != null )
					{
						onComplete.Invoke();
					}
				}
				else if( onComplete != null )
				{
					onComplete.Invoke();
				}
			}
			else 
			if ( onComplete != null )
			{
				onComplete.Invoke();
			}

		}
	}

	/// <summary>
	/// 末尾アイコンの表示
	/// </summary>
	private void AreaLocationEventUpdate ()
	{
		// areaId is captured for the icon lookup below, which reads only assets already present in
		// m_Resources.results.
		AreaModel.Param area = Singleton<GlobalDataManager>.I.m_CurrentArea;
		int areaId = area.areaId;
		//ローカルのリソースを使うように変更
		System.Func<string, Texture2D> createAreaIcon = (iconName) =>
		{
			// createAreaIcon returns null for an empty icon name or for a path missing from
			// m_Resources.results; it never loads anything itself.
			Texture2D iconTexure = null;
			if ( !string.IsNullOrEmpty( iconName ) )
			{
				string modelPath = AreaModel.GetImageIconPath( areaId, iconName );
				if( this.m_Resources.results.ContainsKey( modelPath ) )
				{
					iconTexure = this.m_Resources.results[ modelPath ].asset as Texture2D;
				}
			}
			return iconTexure;
		};

		//--------------------------------------------------
		// 配置済みのアイコン削除
		//--------------------------------------------------
		m_AreaLocations.ForEach ( (location) =>
		{
			// Old location icons are destroyed except those flagged IsEventLocation, yet the list
			// is cleared completely, so event locations stay in the scene but leave
			// m_AreaLocations.
			if( !location.IsEventLocation)
			{
				Destroy( location.gameObject );
			}
		} );
		m_AreaLocations.Clear();

		m_GachaLocations.ForEach ( (location) =>
		{
			// エフェクト削除
			if (location.m_EffectLocator != null)
			{
				// Each gacha location is destroyed together with its effect locator, when it has
				// one.
				Destroy(location.m_EffectLocator.gameObject);
			}

			Destroy(location.gameObject);
		});
		m_GachaLocations.Clear ();

		//--------------------------------------------------
		// モンスター拠点ガシャを保持
		//--------------------------------------------------
		HashSet<int> locationGachaIds = new HashSet<int> ();

		//--------------------------------------------------
		// アイコン配置
		//--------------------------------------------------
		for ( int i = 0; i < area.questList.locations.Count; i++  )
		{
			// Each location in the area's quest list gets one icon; locationNo below is the index
			// it will take in m_AreaLocations, which queued MapEvents use to find it later.
			LocationModel.Param location = area.questList.locations[ i ];

			// アイコン画像
			Texture2D iconTexture = createAreaIcon ( location.iconName );

			// アイコン配置
			int locationNo = m_AreaLocations.Count;
			// questList holds the quests of this location; stockList those still in status New.
			List<QuestModel.Param> questList = area.questList.quests.FindAll( delegate( QuestModel.Param q ) { return ( q.locationId == location.locationId ); } );
			List<QuestModel.Param> stockList = questList.FindAll( delegate( QuestModel.Param q ) { return q.QuestStatus == QuestModel.Param.Status.New; } );

			// [クリア率計算]
			List<QuestModel.Param> clearedList = questList.FindAll( delegate( QuestModel.Param q ) { return q.IsCleared; } );
			List<QuestModel.Param> ClearedHalfway = questList.FindAll( delegate( QuestModel.Param q ) { return q.QuestStatus == QuestModel.Param.Status.ClearedHalfway; } );
			List<QuestModel.Param> completeCount = questList.FindAll( delegate ( QuestModel.Param q ) { return q.IsComplete == false; } );
			// Stock wins when any quest is New and the location is not epic; otherwise Cleared
			// needs all quests cleared and complete with none ClearedHalfway, Counted is the same
			// with some ClearedHalfway, and anything else is New. Example: three quests, none New,
			// all cleared and complete, one ClearedHalfway gives Counted. A location with no
			// quests gives Cleared, since every count is zero.
			QuestModel.Param.Status status = (QuestModel.Param.Status)( (questList.Count >= 0) ? (stockList.Count > 0 && !location.IsEpic())            ? UI_AreaLocation.Status.Stock :
									   														(clearedList.Count >= questList.Count && completeCount.Count <= 0) ? (ClearedHalfway.Count <= 0) ? UI_AreaLocation.Status.Cleared : UI_AreaLocation.Status.Counted : UI_AreaLocation.Status.New : UI_AreaLocation.Status.None );
			// [/クリア率計算]

			LocationGachaModel.Param locationGacha = null;
			// Only the first map gacha with a matching locationId is attached; its id is recorded
			// so the gacha loop can tell which gachas belong to a location.
			for (int m = 0; m < area.questList.mapGachas.Count; m++)
			{
				LocationGachaModel.Param locaGacha = area.questList.mapGachas[m];
				if (locaGacha.locationId.Equals(location.locationId))
				{
					locationGacha = locaGacha;

					// ロケーション拠点ガシャのリストに登録
					locationGachaIds.Add(locaGacha.id);
					break;
				}
			}

			// True when every quest has IsSubMissionComplete, which also holds for a location with
			// no quests.
			bool isClearedSubMission = (questList.FindAll(delegate (QuestModel.Param quest) {return quest.IsSubMissionComplete;}).Count == questList.Count);
			UI_AreaLocation areaLocation = CreateAreaLocation( location.Pos, locationNo, location,
							status, isClearedSubMission, location.IsSecret(), iconTexture, location.iconScale, false, locationGacha );

			// エピックボス
			if( location.IsEpic() && location.IsAvailable && m_Resources.results.ContainsKey( AssetModel.Monster.GetAssetPath( location.epic.monsterId ) ) )
			{
				// Only the monster asset is checked before use; the motion and effect paths are
				// read through the indexer, so they must also be in m_Resources.results or the
				// lookup throws.
				GameObject monsterObj = ( GameObject )( this.m_Resources.results[ AssetModel.Monster.GetAssetPath( location.epic.monsterId ) ].asset );
				AnimationClip motionClip = ( AnimationClip )( this.m_Resources.results[ AssetModel.Monster.GetMotionAssetPath( location.epic.monsterId, location.epic.motionName ) ].asset );
				GameObject effectObj = (GameObject)( this.m_Resources.results[ AssetModel.EpicMonster.GetMapEffectAssetPath( location.epic.epicId ) ].asset );

				GameObject monster = ( GameObject )Instantiate( monsterObj );
				GameObject effect = ( GameObject )Instantiate( effectObj );

				// MaterialDisposer - Rendererの色を元に戻す.
				monster.AddComponent<MaterialDisposer>();
				// The monster is parented to the icon first so its offset is set in the icon's
				// space, then moved under m_MonsterLocator; Unity's parent setter keeps world
				// position, so that offset survives the move.
				monster.transform.parent = areaLocation.transform;
				monster.transform.localPosition = new Vector3( location.epic.monsterPosX, location.epic.monsterPosY );
				monster.transform.parent = areaLocation.m_MonsterLocator;
				monster.transform.localScale = Vector3.one * location.epic.monsterScale;
				monster.transform.localRotation = Quaternion.Euler( new Vector3( 0.0f, location.epic.monsterRotation, 0.0f ) );
				GameObjectHelper.SetLayerRecursively( monster.gameObject, LayerMask.NameToLayer( "Default" ) );
				// The motion clip is added as "Idle" to the prefab's Animation component and
				// played from there.
				monster.animation.AddClip( motionClip, "Idle" );
				monster.animation.Play( "Idle" );
				// m_EpicBoss keeps the last epic monster placed in this loop.
				this.m_MapInfo.m_EpicBoss = monster;

				// エフェクト
				effect.transform.parent = areaLocation.m_EffectLocator;
				effect.transform.localPosition = Vector3.zero;
				effect.transform.localScale = Vector3.one;
				effect.transform.localRotation = Quaternion.identity;
				GameObjectHelper.SetLayerRecursively( effect.gameObject, LayerMask.NameToLayer( "Default" ) );
				ParticleScaler particleScaler = effect.AddComponent<ParticleScaler>();
				particleScaler.SetScale( 0.05f );
			}

			// The icon is added before the spawn checks so that locationNo matches its index; the
			// removal below only ever takes off this last item, leaving earlier indexes intact.
			m_AreaLocations.Add ( areaLocation );

			// 新規演出用の配置済みかをチェック
			bool needSpawn = false;
			// needSpawn reads the spawned flag for the difficulty of the last quest played; any
			// other difficulty value leaves it false.
			switch (GlobalDataManager.I.m_CommonSaveData.LastQuestDifficulty)
			{
			case AreaModel.Param.Difficulty.Normal:
				needSpawn = GlobalDataManager.I.m_CommonSaveData.read.IsLocationSpawn(location.locationId) == false;
				break;
			case AreaModel.Param.Difficulty.Hard:
				needSpawn = GlobalDataManager.I.m_CommonSaveData.read.IsLocationSpawnHard(location.locationId) == false;
				break;
			case AreaModel.Param.Difficulty.Nightmare:
				needSpawn = GlobalDataManager.I.m_CommonSaveData.read.IsLocationSpawnNightMare(location.locationId) == false;
				break;
			}

			// 新規演出
			if (i > 0 &&
				stockList.Count > 0 &&
				stockList.Count == questList.Count &&
				needSpawn &&
				!location.IsEpic())
			{
				// Spawn checks run only for locations after the first whose quests are all New,
				// that have not spawned at this difficulty and are not epic.
				bool hasAlived = false;
				bool isStoryUnlocked = false;
				questList.ForEach(q => {
					// どれか一つでも入手機会のあるクエストが見つかったらエリア解放演出無しの判定へ
					if (q.QuestStatus != QuestModel.Param.Status.New)
					{
						// Any quest not in status New sets hasAlived, which skips the parent
						// check.
						hasAlived = true;
					}
				});

				// 拠点が解放されているか
				if(!hasAlived)
				{
					// Each quest's appear id is matched against questId in the area; an existing
					// but incomplete parent quest sets isStoryUnlocked, which removes the location
					// instead of animating it.
					questList.ForEach(child => {
						var searchs = from q in area.questList.quests
							where q.questId == child.appear
							select q;
						var matchs = searchs.ToList();
						if (matchs.Count > 0) {
							var matchedQuest = ( from q in area.questList.quests where q.questId == child.appear select q ).First();

							// 親クエストを未クリアの場合エリア解放演出無し判定へ
							if (matchedQuest.IsComplete == false)
							{
								isStoryUnlocked = true;
							}
						}
					});
				}

				// With parents complete, the spawned flag is saved for the current difficulty, a
				// MapEvent with locationNo is queued, and the icon is hidden until
				// OnAreaLocationSpawnNext reveals it.
				if (!isStoryUnlocked)
				{
					// 配置差分演出・配置済み判定
					switch (GlobalDataManager.I.m_CommonSaveData.LastQuestDifficulty)
					{
					case AreaModel.Param.Difficulty.Normal:
						GlobalDataManager.I.m_CommonSaveData.read.SetLocationSpawn(location.locationId);
						break;
					case AreaModel.Param.Difficulty.Hard:
						GlobalDataManager.I.m_CommonSaveData.read.SetLocationSpawnHard(location.locationId);
						break;
					case AreaModel.Param.Difficulty.Nightmare:
						GlobalDataManager.I.m_CommonSaveData.read.SetLocationSpawnNightMare(location.locationId);
						break;
					}
					m_MapInfo.m_Events.Add ( new UI_Area.MapInfo.MapEvent ( locationNo ) );
					areaLocation.gameObject.SetActive(false);
				}
				else
				{
					// The icon is dropped and destroyed, so the location is not shown until its
					// parent quest is complete.
					m_AreaLocations.Remove(areaLocation);
					Destroy(areaLocation.gameObject);
				}
			}
		}

//-----------------------------------------------------------

		for ( int i = 0; i < area.questList.mapGachas.Count; i++ )
		{
			// Every map gacha gets an icon; the bool tells CreateAreaGachaLocation whether a
			// location above claimed this gacha.
			LocationGachaModel.Param locationGacha = area.questList.mapGachas[i];

			// アイコン配置
			UI_AreaGachaLocation areaLocation = CreateAreaGachaLocation(locationGacha, i, locationGachaIds.Contains(locationGacha.id));

			// ガシャオブジェクトのプレハブとパーティクルのプレハブを取得（アセットを取得できたか確認）
			string gachaPrefabString = locationGacha.getPrefabString();
			string gachaPPrefabString = locationGacha.getEffectPrefabString();
			// The 3D model and particle are added only when both assets are loaded; the icon
			// itself is always kept.
			if ( this.m_Resources.results.ContainsKey(gachaPrefabString) && 
				this.m_Resources.results.ContainsKey(gachaPPrefabString)		)
			{
				GameObject gachaModelPrefab = ( GameObject )( this.m_Resources.results[ gachaPrefabString ].asset );
				GameObject gachaModel = ( GameObject )Instantiate( gachaModelPrefab );

				// MaterialDisposer - Rendererの色を元に戻す.
				gachaModel.AddComponent<MaterialDisposer>();
				gachaModel.transform.parent = m_MapInfo.m_3DRoot.transform;
				gachaModel.transform.parent = areaLocation.m_Locator;
				gachaModel.transform.localPosition = new Vector3(0, 0, 0);
				gachaModel.transform.localScale = Vector3.one * locationGacha.scale;
				gachaModel.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 0.0f));
				GameObjectHelper.SetLayerRecursively( gachaModel.gameObject, LayerMask.NameToLayer( "Default" ) );

				// MapGachaModelの距離からXY軸の拡大率を変更する処理を追加する
				CameraDistanceScale cds = gachaModel.gameObject.AddComponent<CameraDistanceScale>();
				cds.m_Camera = m_MapInfo.m_3DCamera;
				cds.m_CameraDistanceMin = 0.5f;
				cds.m_CameraDistanceMax = 1.5f;
				cds.m_AxisIdentity = Vector3.up;
				cds.m_ScaleRateMin = 0.2f;

				// ガシャパーティクルのプレハブを取得
				GameObject gachaPPrefab = ((GameObject)this.m_Resources.results[gachaPPrefabString].asset);
				GameObject gachaParticle = ((GameObject)Instantiate(gachaPPrefab));

				// ガシャパーティクルの配置
				gachaParticle.transform.parent = areaLocation.m_EffectLocator;
				gachaParticle.transform.localPosition = Vector3.zero;
				gachaParticle.transform.localScale = Vector3.one;
				gachaParticle.transform.localRotation = Quaternion.identity;
				GameObjectHelper.SetLayerRecursively(gachaParticle.gameObject, LayerMask.NameToLayer("Default"));
				ParticleScaler particleScaler = gachaParticle.AddComponent<ParticleScaler>();
				particleScaler.SetScale(0.05f);
			}	
			
			// ロケーションガシャオブジェクトリストに登録
			m_GachaLocations.Add(areaLocation);
		}
	}

	/// <summary>
	/// 末尾アイコンの出現開始
	/// </summary>
	private void AreaLocationSpawnStart ( Action onComplete )
	{
		// With nothing queued, onComplete runs at once and the menus and buttons are left as they
		// are.
		if ( m_MapInfo.m_Events.Count <= 0 )
		{
			if ( onComplete != null )
				onComplete.Invoke();
			return;
		}

		// Menus close, the frontal collider is turned on and the map buttons off for the whole
		// animation; OnAreaLocationSpawnEnd reverses each of these.
		OutGameManager.I.Menu.CloseTopMenu();
		OutGameManager.I.Menu.CloseBottomMenu();
		m_MapInfo.m_FrontalCollider.gameObject.SetActive( true );
		m_MapInfo.m_Buttons.gameObject.SetActive( false );

		// Queued events play from index 0.
		OnAreaLocationSpawnNext ( 0, onComplete );
	} 

	/// <summary>
	/// 末尾アイコンの出現演出（次の拠点へ）
	/// </summary>
	private void OnAreaLocationSpawnNext ( int no, Action onComplete )
	{
		// For each event the camera move and the icon scale-up start together, and the next event
		// begins only when the scale tween completes.
		if ( no < m_MapInfo.m_Events.Count )
		{
			// 次の拠点情報を取得
			UI_Area.MapInfo.MapEvent mapEvent = m_MapInfo.m_Events[ no ];

			// 次の拠点表示開始
			UI_AreaLocation newLocation = m_AreaLocations[ mapEvent.m_LocationNo ];

			Action onUpdate = () =>
			{
				// clipOffset is set to the negated root position on every tween update and at the
				// end, so it follows the moving root.
				m_MapInfo.m_3DRoot.clipOffset = -m_MapInfo.m_3DRoot.transform.localPosition;
			};

			// 画面を移動
			Vector3 pos = ( newLocation.transform.localPosition - m_Ofs ) * -1;
			iTween.MoveTo( m_MapInfo.m_3DRoot.gameObject, iTween.Hash( "position", pos, "islocal", true, "time", m_CameraTime, "delay", m_CameraDelay,
																"onupdate", onUpdate, "oncomplete", onUpdate ) );

			// 拠点を出現させる
			Action onStart = () =>
			{
				Singleton<SoundManager>.I.Play( SoundManager.SE.result_star );
			};
			Action onSpawnComplete = () =>
			{
				// Recursion through the tween callback advances to the next queued event.
				OnAreaLocationSpawnNext ( no + 1, onComplete );
			};
            newLocation.gameObject.SetActive(true);
			// The icon grows from zero to its own m_iconScale with easeOutBack, and the sound
			// plays when that tween starts.
			newLocation.transform.localScale = Vector3.zero;
			iTween.ScaleTo( newLocation.gameObject, iTween.Hash( "scale", Vector3.one * newLocation.m_iconScale, "islocal", true, "time", m_IconTime, "delay", m_IconDelay,
															"easetype", iTween.EaseType.easeOutBack, "onstart", onStart, "oncomplete", onSpawnComplete ) );
		}
		else
		{
			// 拠点出現演出完了
			OnAreaLocationSpawnEnd( onComplete ); 
		}
	}

	/// <summary>
	/// 末尾アイコンの出現演出完了
	/// </summary>
	private void OnAreaLocationSpawnEnd ( Action onComplete )
	{
		// finishSpawn restores the menus, collider and buttons, and clears m_Events so a later
		// AreaLocationSpawnStart does not replay the same locations.
		Action finishSpawn = () =>
		{
			OutGameManager.I.Menu.OpenTopMenu();
			OutGameManager.I.Menu.OpenBottomMenu();
			m_MapInfo.m_FrontalCollider.gameObject.SetActive( false );
			m_MapInfo.m_Buttons.gameObject.SetActive( true );
			m_MapInfo.m_Events.Clear();


			if ( onComplete != null)
				onComplete.Invoke();
		};

		finishSpawn.Invoke();
	}

	/// <summary>
	/// マップへ戻る必要があるかどうか
	/// </summary>
	/// <returns></returns>
	private bool DoesNeedBackToMap ()
	{
		//---------- ガシャ（キャラ） ----------
		if ( GlobalDataManager.I.m_Tutorial.IsGachaCharaExecTutorial() && !GlobalDataManager.I.m_CommonSaveData.read.IsTutorial( "goto_gacha_chara" ) ) return true;

		//---------- ガシャ（武器） ----------
		if ( GlobalDataManager.I.m_Tutorial.IsGachaWeaponTutorial() && !GlobalDataManager.I.m_CommonSaveData.read.IsTutorial( "goto_gacha_weapon" ) ) return true;

		//---------- アイリス実装（パーティ参入）---------
		if ( GlobalDataManager.I.m_Tutorial.IsAirisFirstMeet() && !GlobalDataManager.I.m_CommonSaveData.read.IsTutorial( "join_airis" ) ) return true;

		//------------ チャプター演出 ---------
		if ( HaveToOccurChapterTitle () )return true;

		//---------- エリア演出再生完了 ----------
		QuestModel.Param param = this.m_LocationInfo.m_Quests.Find (q => q.AreaEndFlag);
		// Besides the tutorial and chapter checks above, true when the end quest is complete and
		// its clear talk exists but has not been seen, the same case in which ShowAreaTalkEvent
		// would play it.
		if (param != null) {
			if (param.IsComplete) {
				if (GlobalDataManager.I.m_CurrentArea.questList.areaClear != null) {
					string talkEventName = GlobalDataManager.I.m_CurrentArea.questList.areaClear.areaTalkEventName;
					if(!string.IsNullOrEmpty( talkEventName ))
					{
						if(!GlobalDataManager.I.m_CommonSaveData.read.IsLocationTalk( talkEventName ))
						{		
							return true;
						}
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// エリア最下層突入演出等が開始される予定なので、マップデータのリロードを行う予定かどうか
	/// </summary>
	/// <returns>The need reload event area info.</returns>
	private bool IsNeedReloadEventAreaInfo ()
	{
		//---------- 期間クエストではない ----------
		if ( !GlobalDataManager.I.m_CurrentArea.IsEvent ) return false;
		
		//---------- エリア自体がクリア ----------
		if ( GlobalDataManager.I.m_CurrentArea.AreaStatus == AreaModel.Param.Status.Cleared ) return false;


		//---------- エリア終了クエストクリア ----------
		QuestModel.Param param = this.m_LocationInfo.m_Quests.Find (q => q.AreaEndFlag);
		// Reached only for event areas not already Cleared; true when the end quest is complete
		// and the area has no clear talk name, false when a talk name exists.
		if (param != null) {
			if (param.IsComplete) {
				//---------- エリア演出をスルーしてタイトルへ ----------
				if (GlobalDataManager.I.m_CurrentArea.questList.areaClear != null) {
					string talkEventName = GlobalDataManager.I.m_CurrentArea.questList.areaClear.areaTalkEventName;
					if (!string.IsNullOrEmpty (talkEventName)) {
						return false;
					}
				}

				//---------- エリア演出再生完了 ----------
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// ワールドマップ内で分岐発生するトークイベント
	/// </summary>
	/// <remarks>
	/// トーク演出終了後は、DoesNeedBackToMap判定でマップに飛ばすようにする
	/// </remarks>
	private void TutorialMapTalkEvent ()
	{
		//---------- ガシャ（キャラ）誘導 ----------
		if ( GlobalDataManager.I.m_Tutorial.IsGachaCharaExecTutorial() && !GlobalDataManager.I.m_CommonSaveData.read.IsTutorial( "goto_gacha_chara" ) )
		{

			//---------- 拠点不可 ----------
			foreach ( UI_AreaLocation location in m_AreaLocations )
			{
				// All location buttons and tutorial fingers are turned off during this guidance
				// and are not turned back on in this method.
				location.SetButtonEnable( false );
				location.SetTutorialFingerEnable( false );
			}

			OutGameManager.I.Menu.OpenBottomMenu();
			UI_SimpleTalk simpleTalk = this.CreateSimpleTalk( UIManager.I.SystemGUIParent );
			UI_SimpleTalk.OpenInfo openInfo = new UI_SimpleTalk.OpenInfo();
			// The talk's background is black with alpha 0.01, nearly transparent.
			openInfo.m_ColorBG = new Color( 0.0f, 0.0f, 0.0f, 0.01f );
			UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo();
			pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TUTO_TALK_GACHA_GOTO_CHARA_GACHA_1 );
			pageInfo.SetCharacter( 10400010 );
			openInfo.m_PageInfos.Add( pageInfo );

			simpleTalk.Open( openInfo, () =>
			{
				// The flag is saved on close, so neither this talk nor DoesNeedBackToMap triggers
				// on it again; the finger on the gacha button appears only in the gacha tutorial,
				// outside the Gacha scene, after a quest clear.
				GlobalDataManager.I.m_CommonSaveData.read.SetTutorial( "goto_gacha_chara" );
				this.DestroySimpleTalk();

				// ガシャ誘導演出
				if ( GlobalDataManager.I.m_Tutorial.IsGachaTutorial() &&
					OutGameManager.I.GetCurrentScene() != OutGameManager.Scene.Gacha &&
					GlobalDataManager.I.m_Environment.isQuestClear )
				{
					this.CreateFinger( OutGameManager.I.Menu.ButtonButtomGacha );
				}
			} );
		}
		//---------- ガシャ（武器）誘導 ----------
		if ( GlobalDataManager.I.m_Tutorial.IsGachaWeaponTutorial() && !GlobalDataManager.I.m_CommonSaveData.read.IsTutorial( "goto_gacha_weapon" ) )
		{
			// The three blocks are separate ifs, so more than one talk can be started in a single
			// call.
			OutGameManager.I.Menu.OpenBottomMenu();
			UI_SimpleTalk simpleTalk = this.CreateSimpleTalk( UIManager.I.SystemGUIParent );
			UI_SimpleTalk.OpenInfo openInfo = new UI_SimpleTalk.OpenInfo();
			UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo();
			pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TUTO_TALK_GACHA_GOTO_WEAPON_GACHA );
			pageInfo.SetCharacter( 10400010 );
			openInfo.m_PageInfos.Add( pageInfo );

			simpleTalk.Open( openInfo, () =>
			{
				GlobalDataManager.I.m_CommonSaveData.read.SetTutorial( "goto_gacha_weapon" );
				this.DestroySimpleTalk();
				// ガシャ誘導演出
				if ( GlobalDataManager.I.m_Tutorial.IsGachaTutorial() &&
					OutGameManager.I.GetCurrentScene() != OutGameManager.Scene.Gacha &&
					GlobalDataManager.I.m_Environment.isQuestClear )
				{
					this.CreateFinger( OutGameManager.I.Menu.ButtonButtomGacha );
				}
			} );
		}
		//---------- アイリス実装 ----------
		if ( GlobalDataManager.I.m_Tutorial.IsAirisFirstMeet() && !GlobalDataManager.I.m_CommonSaveData.read.IsTutorial( "join_airis" ) )
		{
			// The party join logo plays first and the talk opens from its callback.
			this.PlayPartyJoinLogo_Airis( () =>
			{
				UI_SimpleTalk simpleTalk = this.CreateSimpleTalk( UIManager.I.SystemGUIParent );
				UI_SimpleTalk.OpenInfo openInfo = new UI_SimpleTalk.OpenInfo();
				UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo();
				pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TUTO_TALK_JOIN_AIRIS );
				pageInfo.SetCharacter( 20600000 );
				openInfo.m_PageInfos.Add( pageInfo );

				simpleTalk.Open( openInfo, () =>
				{
					GlobalDataManager.I.m_CommonSaveData.read.SetTutorial( "join_airis" );
					this.DestroySimpleTalk();
				} );
			} );
		}
	}

	/// <summary>
	/// アイリス参入演出ロゴ
	/// </summary>
	private void PlayPartyJoinLogo_Airis ( Action onComplete )
	{
		// The loop stops at the first stock card with cId 20600000, so the list holds at most one
		// card.
		List<CardModel.Param> cards = new List<CardModel.Param>();
		foreach ( CardModel.Param card in GlobalDataManager.I.m_Player.stockCards )
		{
			if ( card.cId == 20600000 )
			{
				cards.Add( card );
				break;
			}
		}

		if ( cards.Count > 0 )
		{
			OutGameManager.I.Menu.CloseTopMenu();
			OutGameManager.I.Menu.CloseBottomMenu();
			// Menus close and touch is suppressed until the logo's onComplete reopens them.
			this.SetOverAll( true ); // タッチ抑制処理開始

			// The card's models load in a coroutine; the logo is created only after loading calls
			// back.
			StartCoroutine ( Singleton<CharacterManager>.I.LoadJoinCardModels ( cards,() =>
			{
				GameObject prefab = Resources.Load( "Logo/Prefabs/logo_party_join" ) as GameObject;
				LogoPartyJoin logo = ( GameObject.Instantiate( prefab ) as GameObject ).GetComponent<LogoPartyJoin>();
				logo.transform.parent = UIManager.I.UILogoRoot.transform;
				logo.transform.localPosition = new Vector3( 0.0f, -400.0f, 0.0f );
				logo.transform.localRotation = Quaternion.identity;
				// The logo is placed under UILogoRoot at y -400 with a uniform scale of 800.
				logo.transform.localScale = Vector3.one * 800.0f;
				logo.card = cards[ 0 ];
				Singleton<SoundManager>.I.PlayVoice( 20600000, SoundManager.VoiceType.Join );
				logo.onComplete = () =>
				{
					OutGameManager.I.Menu.OpenTopMenu();
					OutGameManager.I.Menu.OpenBottomMenu();
					this.SetOverAll( false ); // タッチ抑制処理終了
					// On this path onComplete is invoked without a null check, unlike the else
					// branch, so callers must pass one.
					onComplete.Invoke();
				};
			} ) );
		}
		else if ( onComplete != null )
		{
			// Without that card, no logo is shown and the chain continues at once.
			onComplete.Invoke();
		}
	}

	/// <summary>
	/// 拠点内で分岐発生するトークイベント
	/// </summary>
	/// <remarks>
	/// トーク演出終了後は、DoesNeedBackToMap判定でマップに飛ばすようにする
	/// </remarks>
	private void TutorialLocationTalkEvent ()
	{
	}

}
