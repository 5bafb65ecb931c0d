/*
 * Decides where buildings may be placed on the town grid, counts and levels owned buildings from
 * master and player data, and runs the town's timed sequences: construction complete, talk events,
 * rank-up, region upgrade and card evolution, plus the server requests for building and upgrading.
 * Screen locking is shared through regulateUICount, so each InRegulateUI must be matched by one
 * OutRegulateUI before the overlay and frontal collider are released. Network calls are serialized
 * by WaitForRequest, which waits on bNetworkRequest and the NetworkManager's connecting state
 * before a new request is sent. The IsConstructComplete and IsConstructRankup flags order the
 * sequences: rank-up waits for the completion dialog, and region upgrade waits for both.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public partial class TownManager : Singleton<TownManager> {

	/// <summary>
	/// 配置可能なエリアを矩形で取得
	/// </summary>
	public bool GetPieceValidRengeZ(int posX, out int min, out int max)
	{
		// Both bounds start at -1 to mean "no placeable row found"; the return value is built from
		// this.
		min = -1;
		max = -1;

		// Only rows 1 through fieldZMax inclusive are scanned, so row 0 is never a result; for
		// unlocked cells at z=3,4,7 the result is min=3, max=7, and rows between them are not
		// checked.
		for(int z=1 ; z<Singleton<GlobalDataManager>.I.townMaster.fieldZMax+1 ; z++) {
			TownMasterModel.RegionPos pos = Singleton<GlobalDataManager>.I.townMaster.cityPosMasterArr.Find(o=>( o.posX == posX && o.posZ == z ));
			if(pos == null) {
				continue;
			}
			// A cell whose region id is higher than the town's current region is still locked and
			// is skipped.
			if(pos.regionId > Data.regionId) {
				continue;
			}

			// Since z starts at 1, min is below 1 only while it is still -1, so the first usable
			// row sets min and later rows only raise max.
			if(min < 1) {
				min = z;
			}
			if(max < z) {
				max = z;
			}
		}

		// min and max are set together, so this is true exactly when the column has at least one
		// unlocked cell.
		return !( min==-1 || -1==max );
	}

	/// <summary>
	/// 指定した区画に建物が置けるかどうか判定 建物がなければ家づくりなのでそこに置けるかを判定
	/// </summary>
	public bool IsEnablePlacement(int x, int z, int size_x, int size_z)
	{
		// The grid x and z become the rectangle origin (z is stored in Rect.y), and no building is
		// excluded from the overlap test.
		return IsEnablePlacement( new Rect(x, z, size_x, size_z), null );
	}
	/// <summary>
	/// 指定した領域に建物が置けるかどうか判定
	/// </summary>
	public bool IsEnablePlacement(Rect rect, Building ignore_building)
	{
		// First pass rejects any overlap with an existing building; the ignored building is
		// skipped so a building being moved does not collide with its own old spot.
		foreach(Building building in buildings)
		{
			if(building == null) {
				continue;
			}
			if(ignore_building!=null && building==ignore_building) {
				continue;
			}

			// IsInside is tested in both argument orders, so the result does not depend on which
			// rectangle is passed first.
			if( IsInside(building.GetRect(), rect) || IsInside(rect, building.GetRect()) ) {
				return false;
			}
		}

		// Second pass checks every cell of the rectangle: width and height are truncated to int,
		// so a rect (2,3,2,2) checks cells (2,3), (2,4), (3,3) and (3,4).
		for(int x=0 ; x<(int)rect.width ; x++) {
			for(int z=0 ; z<(int)rect.height ; z++)
			{
				// Each cell must exist in the city position master, lie in an unlocked region and
				// have status 0; any failure rejects the whole rectangle.
				TownMasterModel.RegionPos cityPos = Singleton<GlobalDataManager>.I.townMaster.cityPosMasterArr.Find(o=>( o.posX == rect.x+x && o.posZ == rect.y+z));

				if(cityPos == null) {
					return false;
				}

				if(cityPos.regionId > Data.regionId) {
					return false;
				}

				if(cityPos.status != 0) {
					return false;
				}
			}
		}

		return true;
	}

	/// <summary>
	/// 指定の矩形内にある建物を取得
	/// </summary>
	public Building GetInsideBuilding(Rect rect)
	{
		// Uses GetFieldRect instead of GetRect and returns the first overlapping building in list
		// order, or null if none.
		foreach(Building building in buildings) {
			if(null == building) {
				continue;
			}
			if( IsInside(building.GetFieldRect(), rect) || IsInside(rect, building.GetFieldRect()) ) {
				return building;	
			}
		}
		return null;
	}

	/// <summary>
	/// 現在ストックしてある建物の数を取得する
	/// </summary>
	public int GetBuildingCount(int id)
	{
		// Sums three sources: one per placed building with this id, plus the num of each matching
		// stored entry, plus the num of each matching material entry; 2 placed, storage num 1 and
		// material num 3 give 6.
		int ret = 0;
		// 街にある建物の数
		ret += Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.FindAll(o=>(o.bId == id)).Count;
		// 保管してある建物の数
		foreach (var keepData in Singleton<GlobalDataManager>.I.m_Player.town.keepList.FindAll(o=>(o.bId == id))) {
			ret += keepData.num;
		}

		// 建築フラグ
		foreach (var materialData in Singleton<GlobalDataManager>.I.m_Player.town.materialList.FindAll(o=>(o.bId == id))) {
			ret += materialData.num;
		}

		return ret;
	}
	/// <summary>
	/// Counts only buildings placed in the town, without storage or material entries.
	/// </summary>
	public int GetBuildingCountOutsideStorage(int id)
	{
		// 街にある建物の数
		return Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.FindAll(o=>(o.bId == id)).Count;
	}
	/// <summary>
	/// IDから建設が可能な情報のうち、もっともレベルの低いものを返す
	/// 建設できるものがない場合はnullを返す
	/// </summary>
	public TownMasterModel.Buildable GetLowerBuildableInfo(int id)
	{
		// Returns the lowest-level entry for the id regardless of the player's level.
		List<TownMasterModel.Buildable> info = Singleton<GlobalDataManager>.I.townMaster.cityBuildableMasterArr.FindAll(o=> (o.bId == id));

		if(info.Count == 0) {
			return null;
		}
		// Sorts ascending by level; entries with equal level have no guaranteed order.
		info.Sort((a,b)=>(a.level - b.level));

		return info[0];
	}

	/// <summary>
	/// IDから建設が可能な情報のうち、もっとも現在建設が可能なものを返す.
	/// 建設できるものがない場合はnullを返す
	/// </summary>
	public TownMasterModel.Buildable GetActiveBuildableInfo(int id)
	{
		// No empty check is needed here: with no entries the loop never runs and null is returned.
		List<TownMasterModel.Buildable> info = Singleton<GlobalDataManager>.I.townMaster.cityBuildableMasterArr.FindAll(o=> (o.bId == id));

		info.Sort((a,b)=>(a.level - b.level));

		TownMasterModel.Buildable prev = null;
		foreach(TownMasterModel.Buildable buildable in info){
			// The first entry is always accepted even above the player's level; after that the
			// loop stops at the first level above it. For levels 1, 5, 10 and player level 7 the
			// result is level 5; for player level 0 it is level 1.
			if(prev != null && buildable.level > Singleton<GlobalDataManager>.I.m_Player.status.level) {
				break;
			}
			prev = buildable;
		}

		return prev;
	}

	/// <summary>
	/// IDから建設が可能な情報のうち、次に控えているものを返す
	/// 建設できるものがない場合はnullを返す
	/// </summary>
	public TownMasterModel.Buildable GetNextBuildableInfo(int id)
	{
		List<TownMasterModel.Buildable> info = Singleton<GlobalDataManager>.I.townMaster.cityBuildableMasterArr.FindAll(o=> (o.bId == id));

		info.Sort((a,b)=>(a.level - b.level));

		TownMasterModel.Buildable ret = null;
		// Returns the first entry above the player's level, or the last entry when none is above.
		// For levels 1, 5, 10, player level 7 gives 10 and player level 12 also gives 10; an empty
		// list gives null.
		foreach(TownMasterModel.Buildable buildable in info) {
			ret = buildable;
			if(buildable.level > Singleton<GlobalDataManager>.I.m_Player.status.level) {
				break;
			}
		}
		return ret;
	}
	#region LoadPrefab
	/// <summary>
	/// Prefab読み込みコルーチン ModelObject
	/// </summary>
	public IEnumerator LoadAsyncPrefab (string file, System.Action<GameObject> onComplete) {
		// The load runs as a nested coroutine on this component, and the callback casts the asset
		// to GameObject, which passes null when the asset is not a GameObject.
		yield return StartCoroutine (Singleton<ResourceManager>.I.LoadAsync(GetPrefabPath(file), this, delegate(AssetModel asset) {
			if(onComplete != null) {
				onComplete(asset.asset as GameObject);
			}
		}, true, false, true));
	}

	/// <summary>
	/// アセットのPath取得
	/// </summary>
	public string GetPrefabPath (string id) {
		return BuildingModel.BuildingInfo.GetModelPath(id);
	}
	#endregion
	#region Regulate
	/// <summary>
	/// 演出中に移行(UI共通)
	/// </summary>
	public void InRegulateUI()
	{
		// Each call raises the nesting count and shows the overlay; the frontal collider blocks
		// input while its sprite is hidden.
		regulateUICount ++;

		OverAllObject.SetActive(true);

		IsRegulateUI = true;

		Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
	}
	/// <summary>
	/// 演出中から離脱(UI共通)
	/// </summary>
	public void OutRegulateUI()
	{
		regulateUICount --;
		// Only when every nested caller has left does the lock lift; the less-or-equal test also
		// releases when Out was called more times than In.
		if(0 >= regulateUICount) { // 終了
			OverAllObject.SetActive(false);
			IsRegulateUI = false;
			Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = true;
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
		}
	}
	/// <summary>
	/// Forces the count to zero and hides the overlay and the waiting indicator without matching
	/// Out calls; the frontal collider settings are left as they are.
	/// </summary>
	public void ClearRegulateUI()
	{
		regulateUICount = 0;
		OverAllObject.SetActive(false);
		IsRegulateUI = false;
		Singleton<UIManager>.I.CommonUI.IsShowWaiting = false;
	}

	/// <summary>
	/// 演出カメラに切り替え/解除
	/// </summary>
	public void SetRegulateCamera(bool isEnable)
	{
		IsRegulateCamera = isEnable;
	}
	#endregion

	/// <summary>
	/// Polls once per frame until this manager has no request in flight and the NetworkManager is
	/// not connecting; every request below waits on this first.
	/// </summary>
	IEnumerator WaitForRequest()
	{
		while(bNetworkRequest || Singleton<NetworkManager>.I.IsConnecting()) {
			yield return new WaitForEndOfFrame();
		}
	}
	
	/// <summary>
	/// Set to true just before a request is sent and cleared in its callback; on error it stays set
	/// until the player answers the retry dialog.
	/// </summary>
	void SetWaitRequest(bool bEnable)
	{
		bNetworkRequest = bEnable;
	}

	/// <summary>
	/// 建築完了演出
	/// </summary>
	private IEnumerator CoroutineProcessConstructCompleteActing(Building target) {
		// Cleared only when the completion dialog is answered, so rank-up and region-upgrade
		// sequences queued behind it wait for the player.
		IsConstructComplete = true;

		SetRegulateCamera(true);
		InRegulateUI();

		Singleton<SoundManager>.I.StopBGM();

		MainCamera.SetupCompleteMode(target);


		// 演出
		completeLogo = Instantiate(Resources.Load("UI/Prefabs/Town/UI_CompleteLogo")) as GameObject;

		CompleteLogo logo = completeLogo.GetComponent<CompleteLogo>();
		logo.transform.parent = TownPanel.transform;
		logo.transform.localPosition = Vector3.zero;
		logo.transform.localScale = Vector3.one;
		logo.transform.localRotation = Quaternion.identity;

		// The camera and sound are restored only after the logo animation has finished.
		yield return StartCoroutine(logo.PlayLogo(target));

		if(null != completeLogo) {
			Destroy(completeLogo);
			completeLogo = null;
		}

		MainCamera.SetupEditMode(MainCamera.lookPositionEnd);

		Singleton<SoundManager>.I.ResumeBGM();

		SetRegulateCamera(false);
		// Camera and UI are released before the dialog opens so the player can press OK, while
		// IsConstructComplete stays set until then.
		OutRegulateUI();

		string msg = target.Data.name;
		// Category 4 buildings get no level suffix in the message.
		if(target.Data.category != 4) {
			msg += " " + MessageManager.I.GetMessage(Message.Common_msg.CMN_LV) + target.Level.ToString();
		}
		msg += "\n\n";
		msg += target.Data.description;

		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg,
		                                            delegate(Dialog.Result s)
	                                              	{
	                                              		IsConstructComplete = false;

														// When the level's assetCategory is 1, assetName is
														// a comma-separated list and the first item
														// containing "[ta]", with that marker removed, names
														// the talk; for "a,[ta]b" the talk file is "b".
														string talkFile = string.Empty;
														BuildingModel.BuildingInfo info = target.Data.cityBuildlingLevelMasterArr.Find(o=>(o.bLevel == target.Level));
														if(info != null && info.assetCategory == 1) {
															if(!string.IsNullOrEmpty(info.assetName)) {
																string[] assetNames = info.assetName.Split(new char[]{','});
														        for(int i = 0; i < assetNames.Length; ++i){
														            if(assetNames[i].Contains("[ta]")) {
														                talkFile = assetNames[i].Replace("[ta]", string.Empty);
														                break;
														            }
														        }
															}
														}

														// Priority: a level-1 trade shop that is open now
														// and has an asset name plays its talk first, then
														// the level's own talk, and only if neither exists
														// the tutorial step runs.
														if(target.trade_shop_info != null && target.Level == 1 && target.trade_shop_info.EnableOpenTrade(GetNowDateTime()) 
															&& !string.IsNullOrEmpty(target.trade_shop_info.assetName) )
														{
															// The building is passed on so that, after the talk,
															// the shop's help web view can be opened.
															StartTalkEventAssetNameActing(target.trade_shop_info.assetName, target);
														}else if(!string.IsNullOrEmpty(talkFile)) {
															StartTalkEventAssetNameActing(talkFile);
														}else{
															TutorialProc();
														}
				                                	});

		yield break;
	}
	public void StartTalkEventAssetNameActing(string talkFileName)
	{
		StartCoroutine(CoroutineProcessTalkEventAssetName(talkFileName, null));
	}
	public void StartTalkEventAssetNameActing(string talkFileName, Building target)
	{
		StartCoroutine(CoroutineProcessTalkEventAssetName(talkFileName, target));
	}

	/// <summary>
	/// トークチェック
	/// </summary>
	private IEnumerator CoroutineProcessTalkEventAssetName(string talkFileName, Building target = null)
	{
		// The lock taken here is released at the start of the response callback, for both success
		// and error.
		Singleton<TownManager>.I.InRegulateUI();

		yield return StartCoroutine(WaitForRequest());

		// リクエストデータ作成
		TownTalkAssetNameModel.Request requestData = new TownTalkAssetNameModel.Request();
		requestData.assetName = talkFileName;

		SetWaitRequest(true);
		Singleton<NetworkManager>.I.Request<TownTalkAssetNameModel.Request, TownTalkAssetNameModel>(TownTalkAssetNameModel.Request.path, requestData,
			delegate(TownTalkAssetNameModel result) {
				Singleton<TownManager>.I.OutRegulateUI();

				if(result.Error == App.Network.Error.None)
				{
					SetWaitRequest(false);

					// An enable value of 1 plays the talk with the camera and UI locked until it
					// closes; any other value skips straight to the tutorial step.
					if(result.result.enable == 1) {
						Singleton<TownManager>.I.SetRegulateCamera(true);
						Singleton<TownManager>.I.InRegulateUI();
						Singleton<UIManager>.I.CommonUI.OpenTalk(result.result.assetName, this.gameObject, delegate(){
							Singleton<TownManager>.I.OutRegulateUI();
							Singleton<TownManager>.I.SetRegulateCamera(false);

							// The trade-shop conditions are checked again with the time at which
							// the talk closes.
							if(target != null && target.trade_shop_info != null && target.Level == 1 && target.trade_shop_info.EnableOpenTrade(GetNowDateTime()) && !string.IsNullOrEmpty(target.trade_shop_info.helpWebView))
							{
								Singleton<NotificationManager>.I.Open(target.trade_shop_info.GetHelpWebViewUrl(),null);
							}
							
							// チュートリアル
							TutorialProc();
						});
					}else{
						TutorialProc();
					}
				}
				else
				{
					// On error, Yes restarts the whole talk coroutine with the same file and
					// building and No leaves for the fatal scene; the wait flag is cleared only
					// after the choice.
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, result.Error,  delegate(Dialog.Result sel) {
						SetWaitRequest(false);

						if(sel == Dialog.Result.Yes) {
							StartTalkEventAssetNameActing(talkFileName, target);
				        } else {
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				        }
					});
				}
			}, string.Empty);
	}

	/// <summary>
	/// ランクアップ演出
	/// </summary>
	private IEnumerator CoroutineProcessRankupActing(string message, List<BuildingCompleteModel.OpenBuilding> buildingList)
	{
		// Set before waiting, so a region upgrade started now queues behind this rank-up as well.
		IsConstructRankup = true;

		// Waits for the construction-complete dialog to be dismissed before the rank-up starts.
		while(IsConstructComplete) {
			yield return new WaitForEndOfFrame();
		}

		Singleton<SoundManager>.I.StopBGM();

		rankUpLogo = Instantiate(Resources.Load("UI/Prefabs/UI_RankUp")) as GameObject;
		UI_RankUp rankup = rankUpLogo.GetComponent<UI_RankUp>();
		rankup.transform.parent = TownPanel.transform;
		rankup.transform.localPosition = Vector3.zero;
		rankup.transform.localScale = Vector3.one;
		rankup.transform.localRotation = Quaternion.identity;

		// The coroutine ends right after opening; BGM resume, logo destruction and clearing the
		// flag all happen in the m_OnComplete handler.
		rankup.Open(message, buildingList, false);

		rankup.m_OnComplete += () => {
			
			Singleton<SoundManager>.I.ResumeBGM();

			if(null != rankUpLogo) {
				Destroy(rankUpLogo);
				rankUpLogo = null;
			}
			IsConstructRankup = false;
		};

		yield break;
	}

	/// <summary>
	/// リージョンアップ演出
	/// </summary>
	public void StartRegionUpgradeActing()
	{
		StartCoroutine(CoroutineProcessRegionUpgrade());
	}

	/// <summary>
	/// リージョンアップ演出主処理
	/// </summary>
	private IEnumerator CoroutineProcessRegionUpgrade()
	{
		// Starts only after both the completion dialog and any rank-up have finished.
		while(IsConstructComplete || IsConstructRankup) {
			yield return new WaitForEndOfFrame();
		}

		CancelSelectBuilding();
		ScreenOutUI(1f);

		// リージョン情報取得
		TownMasterModel.RegionInfo regionInfo = Singleton<GlobalDataManager>.I.townMaster.cityRegionMasterArr.Find(o=> (o.id == Singleton<GlobalDataManager>.I.m_Player.town.regionId));

		// カメラ演出開始
		TownCamera camera = (TownCamera)Singleton<CameraManager>.I.root3D.GetComponent<TownCamera>();

		SetRegulateCamera(true);
		InRegulateUI();

		Vector3 centerPos = CityBases.ModelObject.transform.position;
		Quaternion centerRot = CityBases.ModelObject.transform.rotation;

		List<Character> regionCarpenter = new List<Character>();

		// One carpenter per carpenterNum is spawned at the city base position on the ground plane,
		// each with its own target cell from the region data.
		for(int count=0 ; count<regionInfo.carpenterNum ; count ++)
		{
			// 移動先の座標をリージョンコンテンツから取ってくる
			int posX; int posZ;
			regionInfo.GetCarpenterPos(count, out posX, out posZ);


			// 大工作成
			Character chara = Singleton<CharacterManager>.I.PopTownCarpenter(new Vector3(centerPos.x, 0, centerPos.z), centerRot);
			// Run speed is 8 and walk speed 3 times the character's move coefficient.
			chara.RunSpeed = chara.MoveSpeedCoefficient * 8f;
			chara.WalkSpeed = chara.MoveSpeedCoefficient * 3f;

			chara.transform.localScale = CharactorScale;
			chara.StatusColor = characterColor;
			chara.gameObject.layer = LayerMask.NameToLayer("StageObject");

			// 大工を目的地まで歩かせる挙動クラス
			TownRegionCarpenterController carpenterController = chara.gameObject.AddComponent<TownRegionCarpenterController>();
			carpenterController.TargetPosition = Building.GetFieldPosition(posX, posZ);

			// 壁のColliderを無視するように
			Transform wall = fieldMode.transform.FindChild("WallCollider");
			if(null != wall) {
				foreach(BoxCollider collider in wall.GetComponentsInChildren<BoxCollider>()) {
					Physics.IgnoreCollision(collider, chara.transform.collider);
				}
			}

			// 建物のColliderを無視するように
			if(null != buildingRoot) {
				foreach(BoxCollider collider in buildingRoot.GetComponentsInChildren<BoxCollider>()) {
					Physics.IgnoreCollision(collider, chara.transform.collider);
				}
				foreach(CapsuleCollider collider in buildingRoot.GetComponentsInChildren<CapsuleCollider>()) {
					Physics.IgnoreCollision(collider, chara.transform.collider);
				}
			}
			regionCarpenter.Add(chara);

			// カメラターゲット
			if(0 == count) {
				camera.TargetCharacter = chara;
			}
		}
		// カメラ
		camera.SetRotateH(TownCamera.defaultRotationH);
		camera.SetDistance(TownCamera.defaultDistance);

		// 大工が配置場所まで移動完了する待機
		{
			bool bMoveEnd = false;
			// The wait is capped at 30 seconds of UI time so the sequence continues even if a
			// carpenter never reaches its working step.
			float fMoveLimitTime = 30f;			// 強制的に次のシーケンスに移行する期間

			// Ends when every controller reports Working; with no carpenters the check passes at
			// once but one frame still passes before the loop exits.
			while(!bMoveEnd) {
				bMoveEnd = true;
				foreach(Character chara in regionCarpenter) {
					TownRegionCarpenterController controller = chara.GetComponent<TownRegionCarpenterController>();
					if(controller.Step != TownRegionCarpenterController.StepID.Working) {
						bMoveEnd = false;
						break;
					}
				}

				fMoveLimitTime -= Singleton<TimeManager>.I.DeltaTimeUI;
				if(fMoveLimitTime <= 0) {
					break;
				}

				yield return new WaitForEndOfFrame();
			}
		}
		// カメラ固定
		camera.TargetCharacter = null;
		camera.zoomLerpTime = 0.02f;
		camera.SetRotateH(TownCamera.maxRotationH);
		// Fixes the camera at the maximum horizontal rotation and half the maximum distance with a
		// short zoom lerp.
		camera.SetDistance(TownCamera.kMaxDistance/2);

		// 演出待ち
		bool bActing = true;
		// The menu's open callback clears the flag; the coroutine polls it each frame.
		regionUpgradeMenu.Open(delegate{
			bActing = false;
		});
		while(bActing) {
			yield return new WaitForEndOfFrame();
		}

		// 編集カメラ復元
		camera.TargetCharacter = null;

		// Carpenters are removed before the field model is rebuilt for the player's region.
		foreach(Character chara in regionCarpenter) {
			Singleton<CharacterManager>.I.DePopCharacter(chara);
		}

		// フィールドモデル再生成
		yield return StartCoroutine(Singleton<TownManager>.I.SetupFieldModel(Singleton<GlobalDataManager>.I.m_Player.town.regionId));

		// 北の大陸に建築した場合、真を北の大陸のテーマカラーに変更
		if (Data.shipThemeOrder == 1) {
			ChangeColor();
		}

		bActing = true;
		// Waits for the menu to finish closing before restoring the camera and releasing the lock
		// taken at the start.
		regionUpgradeMenu.Close(delegate {
			bActing = false;
		});
		while(bActing) {
			yield return new WaitForEndOfFrame();
		}

		camera.zoomLerpTime = FieldCamera.defaultZoomLerpTime;

		camera.SetRotateH(TownCamera.defaultRotationH);
		camera.SetDistance(TownCamera.defaultDistance);

		ScreenInUI(1f);

		Singleton<SoundManager>.I.StopBGM();
		Singleton<SoundManager>.I.ResumeBGM();

		SetRegulateCamera(false);
		OutRegulateUI();
	}


	/// <summary>
	/// ごーん
	/// </summary>
	public void StartCharaEvolu(int cid, int rarity)
	{
		// Stores the card id and rarity for the evolution scene; IsEvolu and the card id are reset
		// only when the end dialog is answered.
		IsEvolu = true;
		EvoluCardId = cid;
		EvoluRarity = rarity;
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.CharaEvolu);
	}

	/// <summary>
	/// 二次覚醒演出用に新しいレアリティのカード情報を保管しておく
	/// </summary>
	public CardModel.Param EvolutionCardBefore { get; protected set; }
	public CardModel.Param EvolutionCardAfter { get; protected set; }
	public bool IsSecondEvolu { get; protected set; }
	/// <summary>
	/// リクエストはOutGameManageでやっているのでここに来たときは必ず実行される
	/// </summary>
	public void StartCharaSecondEvolu(CardModel.Param card)
	{
		// The card passed in is kept as the before state, and the after state is the stock card
		// with the same ucId at this moment.
		IsSecondEvolu = true;

		// カード確保
		EvolutionCardBefore = card;
		EvolutionCardAfter = Singleton<GlobalDataManager>.I.m_Player.stockCards.Find(o => { return (o.ucId == card.ucId); });

		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.CharaSecondEvolu);
	}

	/// <summary>
	/// ごーん
	/// </summary>
	public void StartCharaEvoluEnd()
	{
		// Looks up the first stock card with the stored card id to put its name in the message.
		CardModel.Param card = Singleton<GlobalDataManager>.I.m_Player.stockCards.Find(o=>(o.cId == EvoluCardId ));
		string msg = string.Format(MessageManager.I.GetMessage(Message.Common_msg.TOWN_EVOLU_GET), card.name);
		
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg,
		                                           delegate(Dialog.Result result)
		                                           {
		                                           		IsEvolu = false;
		                                           		EvoluCardId = 0;
		                                           	});
	}

	/// <summary>
	/// 二次覚醒演出の終了
	/// </summary>
	public void StartCharaSecondEvoluEnd()
	{
		// Uses the after card saved when the sequence started; both cards and the flag are cleared
		// only when the dialog is answered.
		CardModel.Param card = EvolutionCardAfter;
		string msg = string.Format(MessageManager.I.GetMessage(Message.Common_msg.TOWN_EVO2_GET), card.name);

		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg,
			delegate (Dialog.Result result) {
				IsSecondEvolu = false;
			    EvolutionCardAfter = null;
				EvolutionCardBefore = null;
			});
	}

	
	/// <summary>
	/// サーバー建設処理
	/// </summary>
	public void RequestServerConstructBuilding(Building target)
	{
		StartCoroutine(CoroutineRequestServerConstructBuilding(target));
	}

	/// <summary>
	/// 演出部分含む建築処理
	/// </summary>
	private IEnumerator CoroutineRequestServerConstructBuilding(Building target)
	{
		// The building enters its construction state before waiting, so it shows as under
		// construction while earlier requests finish.
		InRegulateUI();

		target.OnConstruction();

		yield return StartCoroutine(WaitForRequest());

		// リクエストデータ作成
		BuiltBuildingModel.RequestBuiltBuilding requestData = new BuiltBuildingModel.RequestBuiltBuilding();
		requestData.bId = target.Data.bId;
		requestData.posX = target.PosX;
		requestData.posZ = target.PosZ;

		SetWaitRequest(true);
		Singleton<NetworkManager>.I.Request<BuiltBuildingModel.RequestBuiltBuilding, BuiltBuildingModel>(BuiltBuildingModel.RequestBuiltBuilding.path, requestData,
			delegate(BuiltBuildingModel result) {
				
				// The lock taken at the start is released here for both success and error.
				OutRegulateUI();

				if(result.Error == App.Network.Error.None)
				{
					// **データ更新
					target.ConstructStartTime = result.result.updatedTime;
					target.ProductionStartTime = GetNowDateTime();
					target.ProductionValue = 0;
					target.Info = result.result;

					// ステータス
					Singleton<GlobalDataManager>.I.m_Player.status = result.result.userStatus;

					Singleton<GlobalDataManager>.I.SaveTownMissionAccessToken();

					// アイテム
					Singleton<GlobalDataManager>.I.m_Player.stockItems = result.result.items;


					//街づくりデータをリストに追加登録
					Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.Add(target.Info);

					//街づくりデータ≒建物データをセーブにも反映
					int townBuildingCount = Singleton<TownManager>.I.GetBuildingCount(target.Info.bId);
					Singleton<GlobalDataManager>.I.m_CommonSaveData.SetTownBuildingHaveNum(target.Info.bId, townBuildingCount);

					// チュートリアル
					Singleton<TownManager>.I.MainMenu.TutorialProc();

					// 建物リスト更新
					Singleton<TownManager>.I.RefreshTownInfo();

					// AStar Recalculate
					Singleton<PathFindingManager>.I.Scan();

					//通信データから　実績情報　渡して報酬取得する
					NetworkNative.unlockAchievements(result.result.achievements);

					SetWaitRequest(false);
				}
				else
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, result.Error,
						                                             delegate(Dialog.Result sel) {
						SetWaitRequest(false);

						if(sel == Dialog.Result.Yes) {
							// Retry runs the full sequence again, including OnConstruction and a
							// new request.
							RequestServerConstructBuilding(target);
						} else {
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
				}
			}, string.Empty);
	}

	/// <summary>
	/// サーバー強化処理
	/// </summary>
	public void RequestServerLevelupBuilding(Building target)
	{
		StartCoroutine(CoroutineRequestServerLevelupBuilding(target));
	}

	/// <summary>
	/// 演出部分含む強化処理
	/// </summary>
	private IEnumerator CoroutineRequestServerLevelupBuilding(Building target)
	{
		InRegulateUI();

		yield return StartCoroutine(WaitForRequest());

		// The info for the current level is read before Level is raised; its crystal cost chooses
		// the instant or the timed upgrade path.
		BuildingModel.BuildingInfo info = target.Data.cityBuildlingLevelMasterArr.Find(o=> o.bLevel == target.Level);
		target.Level ++;
		target.UpdateBuildingActionInfo();

		if( info.crystal > 0 ) {
			// リクエストデータ作成
			BuiltBUildingCrystalModel.RequestLevelupComplete requestData = new BuiltBUildingCrystalModel.RequestLevelupComplete();
			requestData.ubId = target.Info.ubId;
			requestData.nowCrystal = Singleton<GlobalDataManager>.I.m_Player.status.crystal;
			
			SetWaitRequest(true);
			Singleton<NetworkManager>.I.Request<BuiltBUildingCrystalModel.RequestLevelupComplete, BuiltBUildingCrystalModel>(BuiltBUildingCrystalModel.RequestLevelupComplete.path, requestData,
				delegate(BuiltBUildingCrystalModel result) {
					OutRegulateUI();

	                switch(result.Error)
	                {
	                case App.Network.Error.None:
	                // ERR_CRYSTAL_USED_ERR is handled exactly like success.
	                case App.Network.Error.ERR_CRYSTAL_USED_ERR:
	                    // The model for the new level is chosen by the ship theme; idle state,
	                    // effect and completion handling run only after it has loaded.
	                    BuildingModel.BuildingInfo buildInfo = target.Data.cityBuildlingLevelMasterArr.Find(o=> o.bLevel == target.Level);
						target.CreateModelObjectAsync(buildInfo.GetModelId(Data.shipThemeOrder), true, delegate(GameObject retObj) {
							target.OnIdle();
							target.PlayCompleteEffect();
							Singleton<TownManager>.I.OnCompleteCristalConstruct(target, result.result);
						});

						// AStar Recalculate
						Singleton<PathFindingManager>.I.Scan();

						SetWaitRequest(false);
						break;
					default:
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, result.Error,
							delegate(Dialog.Result sel) {
								SetWaitRequest(false);

								if(sel == Dialog.Result.Yes) {
									// Level was raised before the request, so it is lowered first
									// because the retry raises it again: level 3 went to 4,
									// returns to 3, and the retry makes it 4.
									target.Level --;
									RequestServerLevelupBuilding(target);
								} else {
									SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
								}
							});
						break;
					}
				}, string.Empty);
		}else{

			//強化時間
			target.isStartup = true;

			target.Info.buildRestTime = string.Empty;
			target.Info.status = Building.Status.Construction;

			// リクエストデータ作成
			BuiltBuildingModel.RequestLevelupBuilding requestData = new BuiltBuildingModel.RequestLevelupBuilding();
			requestData.ubId = target.Info.ubId;

			Singleton<NetworkManager>.I.Request<BuiltBuildingModel.RequestLevelupBuilding, BuiltBuildingModel>(BuiltBuildingModel.RequestLevelupBuilding.path, requestData, 
				delegate(BuiltBuildingModel result) {
					OutRegulateUI();

					if(result.Error == App.Network.Error.None)
					{
						// **データ更新
						target.OnConstruction(false);
						target.ConstructStartTime = result.result.updatedTime;
						target.Info = result.result;
						Singleton<GlobalDataManager>.I.m_Player.status = result.result.userStatus;
						Singleton<GlobalDataManager>.I.m_Player.stockItems = result.result.items;

						Singleton<GlobalDataManager>.I.SaveTownMissionAccessToken();

						// 生産テーブルサーバーデータは、時間を計算しなおして取得するので一度クリアしておく｡
						target.ProductionStartTime = GetNowDateTime();
						target.ProductionValue = 0;
						target.Info.spendTime = new System.TimeSpan().ToString();

						//強化されて生産力上がった情報を反映しないと期間限定中に取れる素材数が変わらない
						Singleton<TownManager>.I.RefreshTownInfo();

						// The player's stored entry with the same ubId receives a copy of the new
						// info so the town list matches the building.
						int findIndex = Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.FindIndex(o=>(o.ubId == target.Info.ubId));
						Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr[findIndex].Copy(target.Info);
					}
					else
					{
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, result.Error,
					    	                                         delegate(Dialog.Result sel) {
							if(sel == Dialog.Result.Yes) {
								// Same level rollback as the crystal path before retrying.
								target.Level --;
								RequestServerLevelupBuilding(target);
							} else {
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							}
						});
					}
				}, string.Empty);
		}
	}
}
