/*
 * Builds and tears down the town scene. SetupTownBase fills missing model and music names with
 * defaults, then instantiates the sky and ship. SetupFieldModel loads one region's field prefab
 * and collects the usable grid cells into RegionPosList and RoadPosList, which AddCitizen later
 * draws spawn points from, so it has to run before SetupCitizen. SetupData lays out buildings and
 * opens the menus. Walking and bath setups change camera outline sizes, character scale and walk
 * speed, and each has a cleanup that restores the edit-mode values. Update advances the state,
 * sends a delayed gold request, removes idle carpenters, aims the light and scrolls the water each
 * frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class TownManager : Singleton<TownManager> {

	public IEnumerator SetupTownBase()
	{
		// Empty or null names are replaced with the defaults, so the load paths built below always
		// name a prefab. An empty region list gets all eight default field models, which
		// SetupFieldModel later indexes by region id.
		if( string.IsNullOrEmpty( Data.shipModel ) ) {
			Data.shipModel = defaultShipModel;
		}
		if( string.IsNullOrEmpty( Data.skyModel ) ) {
			Data.skyModel = defaultSkyModel;
		}
		if( Data.regionModels.Count <= 0 ) {
			Data.regionModels.Add( defaultField1Model );
			Data.regionModels.Add( defaultField2Model );
			Data.regionModels.Add( defaultField3Model );
			Data.regionModels.Add( defaultField4Model );
			Data.regionModels.Add( defaultField5Model );
			Data.regionModels.Add( defaultField6Model );
			Data.regionModels.Add( defaultField7Model );
			Data.regionModels.Add( defaultField8Model );
		}
		if( string.IsNullOrEmpty( Data.bgmName ) ) {
			Data.bgmName = defaultBgm;
		}

		// キャッシュしない
		if (skyModel != null) GameObject.Destroy(skyModel);
		// Any sky and ship from an earlier call are destroyed, and the fields are cleared, so
		// repeated setups don't stack models under this transform.
		skyModel = null;

		if (shipModel != null) GameObject.Destroy(shipModel);
		shipModel = null;

		// The paths are kept in locals because the loaded results are looked up below by these
		// exact strings.
		var skyModelPath = "Town/Prefabs/" + Data.skyModel + ".prefab";
		var shipModelPath = "Town/Prefabs/" + Data.shipModel + ".prefab";

		List<string> paths = new List<string>();
		paths.Add(skyModelPath);
		paths.Add(shipModelPath);

		// The cutscene prefab joins the same batch only in these two tutorial states. It is loaded
		// here but not instantiated.
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsTownAppear() || Singleton<GlobalDataManager>.I.m_Tutorial.IsResetUserGoToWorldTutorial())
		{
			paths.Add(pathCutScene);
		}

		AssetsModel assets = null;
		// One LoadAsync call fetches every path. The callback is the only place assets is
		// assigned, and it is read only after this coroutine has finished.
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this,
		(AssetsModel a) => {
			assets = a;
		}, true, false));

		// スカイボックス生成
		skyModel = (GameObject)Instantiate(assets.results[skyModelPath].asset);
		// Both models are parented to this manager and given a MaterialDisposer. Only the ship is
		// moved to the Stage layer; the sky keeps its prefab layer.
		skyModel.transform.parent = transform;
		skyModel.AddComponent<MaterialDisposer>();

		// 船モデル
		shipModel = (GameObject)Instantiate(assets.results[shipModelPath].asset);
		shipModel.transform.parent = transform;
		shipModel.AddComponent<MaterialDisposer>();
		shipModel.layer = LayerMask.NameToLayer("Stage");
	}

	public IEnumerator SetupData()
	{
		// キャラクターデータ初期化
		Singleton<CharacterManager>.I.Init();

		// 矢印生成
		if( buildingMoveArrows == null ) {
			// The four arrows are created only while the array is null and are kept across calls.
			// Every call resets them through ResetArrows.
			buildingMoveArrows = new GameObject[ 4 ];
			for (int i = 0; i < buildingMoveArrows.Length; ++i)
			{
				buildingMoveArrows[ i ] = Instantiate( arrowPrefab ) as GameObject;
				buildingMoveArrows[ i ].transform.parent = this.transform;
				buildingMoveArrows[ i ].transform.position = Vector3.zero;
				buildingMoveArrows[ i ].SetActive(false);
			}
		}

		ResetArrows();

		// 建物達を並べる
		if (Singleton<GlobalDataManager>.I.m_Player.town.buildNum > 0) {
			// With a positive buildNum, finished buildings go to BulkBuild in batches of that
			// size, and the last batch shrinks to what remains. Example: 7 buildings and buildNum
			// 3 give batches starting at 0, 3 and 6 with counts 3, 3 and 1.
			List<TownModel.BuiltBuildingInfo> buildingList = Data.userCityBuildingArr.FindAll(o => o.status != Building.Status.Construction);
			int buildingCount = Singleton<GlobalDataManager>.I.m_Player.town.buildNum;
			for (int currentIndex = 0; currentIndex < buildingList.Count; currentIndex += buildingCount) {
				if (currentIndex + buildingCount > buildingList.Count) {
					buildingCount = buildingList.Count - currentIndex;
				}
				yield return StartCoroutine(BulkBuild(buildingList.GetRange(currentIndex, buildingCount), null));
			}
		} else {
			// With buildNum zero or less, each finished building is built on its own, waiting for
			// each Build coroutine in turn.
			foreach (TownModel.BuiltBuildingInfo building in Data.userCityBuildingArr) {
				if (building.status == Building.Status.Construction) {
					continue;
				}
				yield return StartCoroutine(Build(building, null));
			}
		}
		// Those under construction follow: SetInfoToBuilding resumes their construction or finishes it.
		foreach (TownModel.BuiltBuildingInfo building in Data.userCityBuildingArr.FindAll(o => o.status == Building.Status.Construction)) {
			yield return StartCoroutine(Build(building, null));
		}

		Singleton<OutGameManager>.I.Menu.OpenTopMenu();
		Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
		ScreenOutUI( 0.0f );
		MainCamera.SetDefault();
		MainCamera.SetupEditMode( Vector3.zero );
		// MyHome closes the visiting menu and shows the main menu. Any other mode opens the
		// visiting menu with OdekakeFriendInfo and closes the main menu.
		if ( this.NowPlayingMode == PlayingMode.MyHome )
		{
			odekakeMenu.Close();
			MainMenu.Open();
			MainMenu.ScreenOut( 0.0f);
		}
		else
		{
			odekakeMenu.Open( this.OdekakeFriendInfo );
			MainMenu.Close();
		}

		RefreshTownInfo();

		// Layer collision ignoring is a physics-wide setting, so Friend and StageObject stop
		// colliding everywhere, not only under this object.
		Physics.IgnoreLayerCollision( LayerMask.NameToLayer( "Friend" ), LayerMask.NameToLayer( "StageObject" ), true );
	}

	public void SetupPathFinding() {
		// The grid spans the town master's field extents, and Scan runs only after the grid has
		// been defined.
		Singleton<PathFindingManager>.I.SetupGridGraph(2,
			Singleton<GlobalDataManager>.I.townMaster.fieldXMax, Singleton<GlobalDataManager>.I.townMaster.fieldZMax,
			false, null);
		Singleton<PathFindingManager>.I.Scan();
	}

	public void RefreshTownInfo()
	{
		Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
		carpenterMenu.Refresh();
	}

	public void SyncCardInfo( CardModel.Param card )
	{
		// The updated card replaces the copy in the stock list, the first matching unit in each
		// deck and every walking character with the same UcId.
		var index = Singleton<GlobalDataManager>.I.m_Player.stockCards.FindIndex( o => o.UcId == card.UcId );
		if( index != -1 ) {
			Singleton<GlobalDataManager>.I.m_Player.stockCards[ index ] = card;
		}

		foreach( var deck in Singleton<GlobalDataManager>.I.m_Player.decks ) {
			index = deck.units.FindIndex( o => o.Card.UcId == card.UcId );
			if( index != -1 ) {
				deck.units[ index ].Card = card;
			}
		}

		foreach (var walker in walkCharas) {
			if (walker.Card.UcId == card.UcId) {
				walker.Card = card;
			}
		}
	}

	public IEnumerator SetupFieldModel( int regionId )
	{
		// A missing Data, or a regionId not below the region model count, sends the game to the
		// Fatal scene and ends the coroutine.
		if( this.Data == null ) {
			SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
			yield break;
		}
		if( Data.regionModels.Count <= regionId ) {
			SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
			yield break;
		}

		UnityEngine.Object fieldObject = null;
		string path = "Town/Prefabs/" + Data.regionModels[ regionId ] + ".prefab";
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync( path, this, asset =>
		{
			fieldObject = asset.asset;
		}, true, false ));

		// The previous field is destroyed only after the new prefab has loaded. A failed load
		// leaves the old field in place and goes to Fatal.
		if( fieldObject == null ) {
			SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
			yield break;
		}
		if (fieldMode != null)
		{
			GameObject.Destroy( fieldMode );
			fieldMode = null;
		}

		fieldMode = (GameObject)Instantiate( fieldObject );
		// Every transform whose name contains charahit_ moves to the StageCharaHit layer. The root
		// is included if its own name matches.
		foreach( var trans in fieldMode.GetComponentsInChildren<Transform>() ) {
			if( trans.gameObject.name.Contains( "charahit_" ) ) {
				trans.gameObject.layer = LayerMask.NameToLayer("StageCharaHit");
			}
		}
		fieldMode.AddComponent<MaterialDisposer>();
		fieldMode.transform.parent = this.transform;

		// The bounds start at -1 as unset markers, and the first kept cell replaces the minimums
		// because any value below 1 counts as unset. The scan skips the outermost row and column
		// on each side of the field.
		int minX = -1;
		int minZ = -1;
		int maxX = -1;
		int maxZ = -1;
		RoadPosList.Clear();
		RegionPosList.Clear();
		for( int x=1; x<Singleton<GlobalDataManager>.I.townMaster.fieldXMax-1; ++x ) {
			for( int z=1; z<Singleton<GlobalDataManager>.I.townMaster.fieldZMax-1; ++z ) {
				// A cell is kept if the master lists it and its region id is at most the requested
				// one, so all lower regions are included too. Kept cells with status 1 also go to
				// RoadPosList, which AddCitizen prefers.
				TownMasterModel.RegionPos pos = Singleton<GlobalDataManager>.I.townMaster.cityPosMasterArr.Find( o => o.posX == x && o.posZ == z );
				if (pos == null) {
					continue;
				}
				if (pos.regionId > regionId) {
					continue;
				}
				RegionPosList.Add(pos);
				if (pos.status == 1)
				{
					RoadPosList.Add(pos);
				}

				if(minX < 1 || minX > x)
				{
					minX = x;
				}
				if(maxX < x)
				{
					maxX = x;
				}

				if(minZ < 1 || minZ > z)
				{
					minZ = z;
				}
				if(maxZ < z)
				{
					maxZ = z;
				}
			}
		}

		// Example: kept cells spanning x 3 to 5 and z 2 to 4 give a rect at (3, 2) sized 2 by 2.
		// With no kept cell, the rect is the zero-size point (-1, -1).
		FieldValidRect = Rect.MinMaxRect(minX, minZ, maxX, maxZ);

		//波設定
		waterMaterials.Clear();

		// size_rect is passed to each water material as _StageRect. The global _FieldSizeInfo
		// vector is set once for all shaders.
		Vector4 size_rect = new Vector4( -25,-25,50,50 );

		Shader.SetGlobalVector( "_FieldSizeInfo", new Vector4( -250,-250,500,500 ) );

		foreach( var child in fieldMode.GetComponentsInChildren<Renderer>()) {
			// sharedMaterials are edited directly, so the water settings change the material that
			// every renderer sharing it uses. Matched materials are kept in waterMaterials for the
			// scrolling in Update.
			foreach( var mat in child.sharedMaterials ) {
				if( mat.name.Contains( "_wat" ) ) {
					mat.shader = Shader.Find( "Custom/Stage/WaterSurface" );
					mat.SetTextureScale( "_MainTex", new Vector2( 2.5f, 2.5f ) );
					mat.SetTexture( "_NormalTex", waterNormal );
					mat.SetTexture( "_ProjectionTex", waterProjector );
					mat.SetVector( "_HighColor", Color.white );
					mat.SetVector( "_LowColor", new Color( 0.0f, 0.75f, 1.0f, 1.0f ) );
					mat.SetVector( "_StageRect", size_rect );

					waterMaterials.Add( mat );
				} else {
					matList.Add(mat);
				}
			}
		}
	}

	public void SetupCitizen()
	{
		//キャラ設定
		DestroyAllCitizen();
		// Existing citizens are destroyed first. Then each walker card becomes at most one
		// citizen.
		foreach (var walker in Data.walkCardArr) {
			UnitModel.Param unit = null;
			// In MyHome mode, walkers whose card is not in any deck are skipped.
			if (NowPlayingMode == PlayingMode.MyHome) {
				// The first deck holding a unit with the walker's UcId supplies that unit, and
				// later decks are not searched.
				foreach (var deck in Singleton<GlobalDataManager>.I.m_Player.decks) {
					unit = deck.units.Find(o => o.Card.UcId == walker.UcId);
					if (unit != null) {
						break;
					}
				}
			} else {
				//投稿データの場合ucidが違ったりする為 UcId !=
				unit = new UnitModel.Param();
				unit.Card = walker.card;
				unit.UcId = walker.UcId;
			}
			if (unit == null) {
				continue;
			}

			// A null result from AddCitizen requests the Fatal scene, but the loop still continues
			// over the remaining walkers.
			if( null == AddCitizen(walker, unit) ){
				SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
			}
		}
	}

	public void SetupEditMode()
	{
		// Edit mode uses the edit outline distances, walkCharactorScale and a walk speed of 1.
		MainMenu.ShowShopButton(true);
		isWalkingMode = false;
		Singleton<CameraManager>.I.outlineMinDistanceSize = outlineEditMinDistanceSize;
		Singleton<CameraManager>.I.outlineMaxDistanceSize = outlineEditMaxDistanceSize;
		SetCharactorScale(walkCharactorScale);
		SetCharactorWalkSpeed(1.0f);

		Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>().isVerticalAvoidance = false;
	}

	public void SetupWalkingMode()
	{
		CancelSelectBuilding(null);
		MainMenu.ShowWalkButton(true, false);
		odekakeMenu.ShowWalkButton(true, false);

		TownCamera tc = Singleton<CameraManager>.I.root3D.GetComponent<TownCamera>();
		// The player spawns at the camera's look target, unless CityBases exists, in which case
		// its front position is used.
		Vector3 start = tc.lookPositionEnd;
		// 建物設置位置を探す
		if (CityBases != null) {
			start = CityBases.GetFrontPosition();
		}

		// キャラ生成
		Singleton<CharacterManager>.I.myChara = CreateUser(start, 0.0f);
		tc.SetupWalkMode(Singleton<CharacterManager>.I.myChara);
		((Player)Singleton<CharacterManager>.I.myChara).MainCamera = tc;

		// コントローラー設定
		TownUserController controller = (TownUserController)Singleton<CharacterManager>.I.myChara.controller;
		// バーチャルスティック
		GameObject go = (GameObject)Instantiate(Resources.Load("Common/Prefabs/VirtualJoyStick"));
		// The stick prefab is parented under TownPanel with its local transform reset, handed to
		// the controller and hidden at first.
		go.transform.parent = TownPanel.transform;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		controller.virtualStick = go.GetComponent<VirtualStick>();
		controller.virtualStick.SetVirtualStickDisp(false);
		controller.mainCamera = tc.camera;

		isWalkingMode = true;
		Singleton<CameraManager>.I.outlineMinDistanceSize = outlineWalkMinDistanceSize;
		Singleton<CameraManager>.I.outlineMaxDistanceSize = outlineWalkMaxDistanceSize;

		Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>().isVerticalAvoidance = false;
		Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>().obliqueness = new Vector2(0.0f, -0.2f);

		//原寸大に戻す
		SetCharactorScale(Vector3.one);
		// Walking shows characters at full scale and half the edit-mode walk speed.
		SetCharactorWalkSpeed(0.5f);

		//ちっこい建造モデルは戻す
		foreach (var building in buildings) {
			// ForceLOD(0) pins every LOD group to its most detailed level while walking.
			// CleanupWalkingMode passes -1 to return them to automatic selection.
			var funs = building.GetComponentsInChildren<LODGroup>();
			foreach (var f in funs) {
				f.ForceLOD(0);
			}
		}
	}

	public void CleanupWalkingMode()
	{
		MainMenu.ShowWalkButton(true, true);
		odekakeMenu.ShowWalkButton(true, true);

		Vector3 position = Vector3.zero;
		// キャラ削除
		if (Singleton<CharacterManager>.I.myChara != null)
		{
			// The player's position is read before the object is destroyed, so the edit camera
			// reopens there. Without a player, the camera centres on the origin.
			position = Singleton<CharacterManager>.I.myChara.transform.position;

			TownUserController controller = (TownUserController)Singleton<CharacterManager>.I.myChara.controller;
			Destroy(controller.virtualStick.gameObject);
			// The targeted object's default shader is restored and the target is dropped before
			// the player object goes.
			if( Singleton<CharacterManager>.I.myChara.TargetObject ) {
				Singleton<CharacterManager>.I.myChara.TargetObject.SetupDefaultShader();
			}
			Singleton<CharacterManager>.I.myChara.LostTarget();
			Destroy(Singleton<CharacterManager>.I.myChara.gameObject);
			Singleton<CharacterManager>.I.myChara = null;
		}

		TownCamera tc = Singleton<CameraManager>.I.root3D.GetComponent<TownCamera>();
		tc.SetupEditMode(position);
		isWalkingMode = false;

		Singleton<CameraManager>.I.outlineMinDistanceSize = outlineEditMinDistanceSize;
		Singleton<CameraManager>.I.outlineMaxDistanceSize = outlineEditMaxDistanceSize;
			
		Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>().isVerticalAvoidance = false;
		Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>().obliqueness = new Vector2(0.0f, 0.0f);

		SetCharactorScale(walkCharactorScale);
		SetCharactorWalkSpeed(1.0f);

		//ちっこい建造モデルは戻す
		foreach (var building in buildings) {
			var funs = building.GetComponentsInChildren<LODGroup>();
			foreach (var f in funs) {
				f.ForceLOD(-1);
			}
		}
	}

	public void SetupBath(Building building)
	{
		// Hand units are placed around a point offset from the building. One unit stands at that
		// point, two stand 0.8 to either side on X, and three or more are spread on a circle of
		// radius 0.8.
		List<UnitModel.Param> units = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits;
		int unitNum = units.Count;

		int unitIndex = 0;
		Vector3 position = building.ModelObject.transform.position + new Vector3(1.20f, 0.8f, -1.1f);
		if( unitNum == 1 )
		{
			bathCharas.Add(Singleton<CharacterManager>.I.PopTownCharacter(units[ 0 ], position, Quaternion.identity));
		}
		else if( unitNum == 2 )
		{
			bathCharas.Add(Singleton<CharacterManager>.I.PopTownCharacter(units[ 0 ], position + Vector3.right * 0.8f, Quaternion.identity));
			bathCharas.Add(Singleton<CharacterManager>.I.PopTownCharacter(units[ 1 ], position + Vector3.left * 0.8f, Quaternion.identity));
		}
		else
		{
			// Example: three units give a step of 120 degrees, placing them at -30, 90 and 210
			// degrees. An empty hand adds no character.
			float angle = (float)360/(float)unitNum;
			foreach( var unit in units )
			{
				TownCharacter character = Singleton<CharacterManager>.I.PopTownCharacter(unit, position + Quaternion.Euler(0, -30 + angle * (float)unitIndex, 0) * Vector3.forward * 0.8f, Quaternion.identity);
				bathCharas.Add(character);
				++unitIndex;
			}
		}

		// サークル専用カラー
		foreach( var character in bathCharas ) {
			// Renderer.materials returns per-renderer material instances, so the outline colour
			// changes only these characters. CleanupBath sets a different colour before destroying
			// them.
			foreach( var render in character.GetComponentsInChildren<Renderer>() ) {
				foreach( var mat in render.materials ) {
					mat.SetColor("_OutlineColor", new Color(20.0f / 255.0f, 163.0f / 255.0f, 169.0f / 255.0f, 1.0f ));
				}
			}
		}

		// The camera is aimed at the bath point with a fixed field of view, polar distance and
		// angles, then applied.
		MainCamera.endFovY = 60.0f;
		MainCamera.DragEndPos = position;
		MainCamera.endPolar.d = 5.0f;
		MainCamera.endPolar.h = 60;
		MainCamera.endPolar.v = 50;
		MainCamera.Apply();

		Singleton<CameraManager>.I.outlineMinDistanceSize = outlineWalkMinDistanceSize;
		Singleton<CameraManager>.I.outlineMaxDistanceSize = outlineWalkMaxDistanceSize;

		SetCharactorScale(Vector3.one);
		SetCharactorWalkSpeed(0.5f);
	}

	public void CleanupBath()
	{
		foreach( var character in bathCharas ) {
			foreach( var render in character.GetComponentsInChildren<Renderer>() ) {
				foreach( var mat in render.materials ) {
					mat.SetColor("_OutlineColor", new Color(64.0f / 255.0f, 34.0f / 255.0f, 17.0f / 255.0f, 1.0f ));
				}
			}
		}

		foreach (TownCharacter character in bathCharas)
		{
			Destroy(character.gameObject);
		}
		bathCharas.Clear();
		MainCamera.SetDefault();
		Singleton<CameraManager>.I.outlineMinDistanceSize = outlineEditMinDistanceSize;
		Singleton<CameraManager>.I.outlineMaxDistanceSize = outlineEditMaxDistanceSize;

		SetCharactorScale(walkCharactorScale);
		SetCharactorWalkSpeed(1.0f);
	}

	/// <summary>
	/// The scale goes to carpenters, bath characters, walkers and the player. It is also stored in
	/// CharactorScale, so AddCitizen gives new citizens the same scale.
	/// </summary>
	private void SetCharactorScale(Vector3 scale)
	{
		foreach (Character character in carpenterList)
		{
			character.transform.localScale = scale;
		}
		foreach (TownCharacter character in bathCharas)
		{
			character.transform.localScale = scale;
		}
		foreach (TownCharacter character in walkCharas)
		{
			character.transform.localScale = scale;
		}

		if (Singleton<CharacterManager>.I.myChara != null) {
			Singleton<CharacterManager>.I.myChara.transform.localScale = scale;
		}

		CharactorScale = scale;
	}

	private void SetCharactorWalkSpeed(float speed)
	{
		// Only walkers get the speed coefficient; carpenters, bath characters and the player are
		// not touched.
		foreach (TownCharacter character in walkCharas)
		{
			character.MoveSpeedCoefficient = speed;
		}
	}

	private void Update()
	{
		if (state != null) state.Update();

		// 更新予約のAPI飛ばし
		if (!bQueueGetGoldRequest) {
			if (queueRequestGetGoldValue.Count > 0) {
				queueRequestGetGoldRemainingTime -= Singleton<TimeManager>.I.DeltaTimeUI;
				if (queueRequestGetGoldRemainingTime <= 0.0f) {
					queueRequestGetGoldRemainingTime = 0.0f;
					RequestQueueGetGoldValue();
				}
			}
		}

		// Idle carpenters are collected first and removed afterwards, because removing from
		// carpenterList inside its own foreach would throw.
		List<Character> characterList = new List<Character>();

		//作成待ちのキャラ削除
		foreach (Character character in carpenterList)
		{
			TownCarpenterController carpenterController = (TownCarpenterController)character.controller;
			if (carpenterController.Step == TownCarpenterController.StepID.Idle)
			{
				Destroy(character.gameObject);
				characterList.Add(character);
			}
		}

		foreach (var c in characterList)
		{
			carpenterList.Remove(c);
		}

		// らいと！
		if( Singleton<CameraManager>.IsValid() && Singleton<CameraManager>.I.root3D != null ) {
			// The fixed direction is rotated by the camera root's rotation, so the light keeps the
			// same angle relative to the view.
			var direction = new Vector3( -0.45f, 0.25f, -1.0f );
			direction = Singleton<CameraManager>.I.root3D.transform.rotation * direction;
			Singleton<GraphicsManager>.I.lightDirection = new Vector4( direction.x, direction.y, direction.z, 0 );
		}

		//波の更新
		if (waterMaterials.Count > 0) {
			// The offset grows by 0.1 times DeltaTime3D and wraps by 5, a whole number of texture
			// repeats, so the wrap causes no visible jump. Null entries in the list are skipped.
			waterOffset.x += 0.1f * Singleton<TimeManager>.I.DeltaTime3D;
			if (waterOffset.x > 5.0f) {
				waterOffset.x -= 5.0f;
			}
			foreach (Material water in waterMaterials) {
				if (water != null) {
					water.SetTextureOffset("_MainTex", waterOffset);
					water.SetTextureOffset("_NormalTex", waterOffset);
				}
			}
		}
	}

	/// <summary>
	/// In the editor, this draws a 2 by 2 outline at height 0 for each master cell in the current
	/// region or a lower one. Cells with status 0 are blue and all others red, using the same inner
	/// scan as SetupFieldModel.
	/// </summary>
	void OnDrawGizmos()
	{
		if (!Singleton<GlobalDataManager>.IsValid()) {
			return;
		}

		if (this.Data == null) {
			return;
		}

		for (int x = 1; x < Singleton<GlobalDataManager>.I.townMaster.fieldXMax-1; ++x) {
			for (int z = 1; z < Singleton<GlobalDataManager>.I.townMaster.fieldZMax-1; ++z) {
				TownMasterModel.RegionPos pos = Singleton<GlobalDataManager>.I.townMaster.cityPosMasterArr.Find(o => o.posX == x && o.posZ == z);
				if (pos == null) {
					continue;
				}
				if (pos.regionId > this.Data.regionId) {
					continue;
				}

				if (pos.status == 0) {
					Gizmos.color = Color.blue;
				} else {
					Gizmos.color = Color.red;
				}
				Vector3 p = Building.GetFieldPosition(x, z);
				Rect r = new Rect(p.x, p.z, 2.0f, 2.0f);
				Gizmos.DrawLine(new Vector3(r.x, 0, r.y), new Vector3(r.x, 0, r.y + r.width));
				Gizmos.DrawLine(new Vector3(r.x, 0, r.y + r.height), new Vector3(r.x + r.width, 0, r.y + r.height));
				Gizmos.DrawLine(new Vector3(r.x + r.width, 0, r.y + r.height), new Vector3(r.x + r.width, 0, r.y));
				Gizmos.DrawLine(new Vector3(r.x + r.width, 0, r.y), new Vector3(r.x, 0, r.y));
			}
		}
	}

	public Player CreateUser(Vector3 position, float rotation_y)
	{
		// The hero spawns at the given X and Z with Y forced to 0 and the given yaw. It is put on
		// the Player layer and given a TownUserController before the emotion animation is
		// attached.
		TownCharacter character = Singleton<CharacterManager>.I.PopTownCharacter(Singleton<GlobalDataManager>.I.m_Player.GetHeroUnit(), new Vector3(position.x, 0.0f, position.z), Quaternion.Euler(0.0f, rotation_y, 0.0f));

		character.gameObject.layer = LayerMask.NameToLayer("Player");
		character.gameObject.AddComponent<TownUserController>();
		// 顔アニメXX.Playerが怪しいのでStart後
		Singleton<CharacterManager>.I.AttachPlayerEmotionAnime(character);

		// 色を特定のものに
		character.StatusColor = characterColor;
		return (Player)character;
	}

	public TownCharacter AddCitizen(TownModel.WalkCardInfo walker, UnitModel.Param unit, float rotation_y = 0.0f)
	{
		int targetRoad = 0;
		Vector3 position = Vector3.zero;
		// A random road cell is chosen when any exist; otherwise a random kept region cell is
		// used. TargetRoad stores the chosen index into whichever list supplied it.
		if (RoadPosList.Count > 0)
		{
			targetRoad = UnityEngine.Random.Range(0, RoadPosList.Count);
			position = Building.GetFieldPosition(RoadPosList[targetRoad].posX, RoadPosList[targetRoad].posZ);
		}
		else
		{
			targetRoad = UnityEngine.Random.Range(0, RegionPosList.Count);
			position = Building.GetFieldPosition(RegionPosList[targetRoad].posX, RegionPosList[targetRoad].posZ);
		}

		TownCharacter character = null;
		character = Singleton<CharacterManager>.I.PopTownCharacter(unit, position, Quaternion.Euler(0.0f, rotation_y, 0.0f));
		if (character == null)
		{
			return null;
		}

		character.Card = unit.Card;
		character.GreetFlag = walker.greetFlag;

		character.transform.localScale = this.CharactorScale;
		// Index is the walker count before adding, so citizens are numbered 0, 1, 2 and so on in
		// creation order.
		character.Index = walkCharas.Count;
		character.StatusColor = characterColor;
		TownCitizenController controller = character.gameObject.AddComponent<TownCitizenController>();
		controller.TargetRoad = targetRoad;

		//歩いて回る子のリスト
		walkCharas.Add(character);
		return character;
	}
}
