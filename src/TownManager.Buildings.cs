/*
 * Handles the town's buildings on the TownManager singleton: it turns touches into building
 * selection, collects finished production and opens the mission board. It also creates building
 * objects from master data and saved placement info, applies construction timers, pools carpenter
 * characters and tears the town down. Some state is shared between methods. tapTarget carries the
 * building found at touch-down to the touch-up handler, which selects only when both hit the same
 * building. The current selection lives in BuildingMenu.targetBuilding, so SelectBuilding,
 * CancelSelectBuilding and GetTargetBuilding all read and write that one field. The buildings and
 * carpenterList collections are the pools that the create and destroy methods add to and clear.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public partial class TownManager : Singleton<TownManager>
{
    public bool IsValidMoveRoad(int posX, int posZ)
    {
        // A cell counts as movable only when it exists in RoadPosList and no walking citizen has
        // picked that same cell as its next target. The method returns false as soon as either
        // check fails.
        var data = RoadPosList.Find(o => o.posX == posX && o.posZ == posZ);

        if (data == null)
        {
            return false;
        }

        foreach (var chara in walkCharas)
        {
            var cit_cont = chara.gameObject.GetComponent<TownCitizenController>();
            
            // Characters without a TownCitizenController, or without a chosen target yet, cannot
            // block a cell, so they are skipped.
            if (null == cit_cont || cit_cont.TargetRoadPos == null)
            {
                continue;
            }
            
            if (cit_cont.TargetRoadPos.posX == posX && cit_cont.TargetRoadPos.posZ == posZ)
            {
                // 道がかぶっている
                return false;
            }
        }

        return true;   
    }

    // 街の住人を破棄
    public void DestroyAllCitizen()
    {
        foreach (var data in walkCharas)
        {
            // The IsValid guard lets this run even after the CharacterManager singleton is gone,
            // as can happen during OnDestroy. The list is cleared either way.
            if(Singleton<CharacterManager>.IsValid())
            {
                Singleton<CharacterManager>.I.DePopCharacter(data, true);
            }
        }

        walkCharas.Clear();
    }

    // 建築家を破棄
    public void DestroyAllCarpenter()
    {
        foreach (var data in carpenterList)
        {
            Singleton<CharacterManager>.I.DePopCharacter(data, true);
        }

        // The carpenter pool is emptied after every member has been handed back to
        // CharacterManager, so later calls to GetCarpenter will create new characters.
        carpenterList.Clear();
    }

    // 建築家を取得
    public Character GetCarpenter(Building target_building)
    {
        // The base building's model supplies the spawn point and facing for new carpenters, so
        // CityBases must already be set before this is called.
        var base_pos = CityBases.ModelObject.transform.position;
        var rot = CityBases.ModelObject.transform.rotation;        

        // プールから破棄待ちのモノを取得
        foreach(var carpenter in carpenterList)
        {                        
            var controller = (TownCarpenterController)carpenter.controller;

            // A carpenter that is walking home has no work, so it is reused for the new building
            // instead of spawning another character. The first such carpenter in list order wins.
            if (controller.Step == TownCarpenterController.StepID.ReturnToAjito ||
                controller.Step == TownCarpenterController.StepID.ReturnToCenter)
            {
                controller.StartBuilding(target_building);
                return carpenter;
            }
        }

        // 建造中のおでかけキャラがいない場合は新規で作成

        var chara = Singleton<CharacterManager>.I.PopTownCarpenter(new Vector3(base_pos.x, 0f, base_pos.z), rot);
        // New carpenters run at three times their move-speed coefficient. For example, a
        // coefficient of 1.2 gives a run speed of 3.6.
        chara.RunSpeed = chara.MoveSpeedCoefficient * 3f;
        // The character is spawned with y forced to 0 and then moved to the base model's exact
        // position, which includes its height.
        chara.transform.position = CityBases.ModelObject.transform.position;
        chara.StatusColor = characterColor;

        var carpenterController = chara.gameObject.AddComponent<TownCarpenterController>();
        carpenterController.StartBuilding(target_building);

        carpenterList.Add(chara);

        // キャラ同士の当たり判定を不可とする
        var friend_transform = chara.transform.FindChild("HitForOtherChara");

        // The character-to-character hit child is turned off, if present, so carpenters never push
        // or block other characters.
        if (null != friend_transform)
        {
            friend_transform.gameObject.SetActive(false);
        }

        // スケールを書き換え
        chara.transform.localScale = CharactorScale;

        return chara;
    }

    void OnEnable()
    {
        // Touch handlers are subscribed here and removed in OnDisable with the same three events,
        // so a disabled manager receives no gesture callbacks.
        Gesture.onTouchDownE += this.OnTouchDown;
        Gesture.onTouchUpE += this.OnTouchUp;
        Gesture.onShortTapE += this.OnShortTap;
    }

    void OnDisable()
    {
        Gesture.onTouchDownE -= this.OnTouchDown;
        Gesture.onTouchUpE -= this.OnTouchUp;
        Gesture.onShortTapE -= this.OnShortTap;

        // Leaving the component also drops screenshot and full-screen mode, so re-enabling it
        // starts in the normal view.
        isScreenShotMode = false;
        isFullScreenMode = false;
    }

    public void ClearTapTargetBuilding()
    {
        // tapTarget is the only link between a touch-down and its touch-up. Clearing it makes the
        // following touch-up unable to select anything.
        tapTarget = null;
    }

    #region Touch Event

    void OnTouchDown(Vector2 screen_pos)
    {
        // Every guard returns before tapTarget is touched. A blocked touch-down therefore leaves
        // the previous tapTarget in place.
        if (IsRegulateUI)
        {
            return;
        }
        
        if (PlayingMode.MyHome != NowPlayingMode)
        {
            return;
        }

        if (null != UICamera.hoveredObject)
        {
            return;
        }

        if (null != UICamera.lastHit.collider)
        {
            return;
        }

        if (1 < Input.touchCount)
        {// マルチタッチは無効
            return;
        }

        if (isWalkingMode)
        {
            return;
        }

        if (isExploreTransition)
        {
            return;
        }
        if ( isScreenShotMode )
        {
            return;
        }
        // 街以外の状態の時
        if (null != state.CurrentState && (int)StateID.Idle != state.CurrentState.GetID())
        {
            return;
        }

        ClearTapTargetBuilding();
        {
            RaycastHit hitInfo;

            // The first try is a precise raycast against the StageObject layer.
            // GetComponentInParent lets a hit on any child collider resolve to its Building.
            if (Singleton<CameraManager>.I.GetHitInfoAtRayCastfromScreen(screen_pos, out hitInfo, 1 << LayerMask.NameToLayer("StageObject")))
            {
                tapTarget = hitInfo.collider.GetComponentInParent<Building>();
            }
        }

        if (null == tapTarget)
        {
            //ヒット判定が小さい場合タッチ判定を広げて再判定する
            var pos = Vector3.zero;

            // As a fallback, the ground point on the Stage layer becomes a 1x1 rect starting at
            // (pos.x, pos.z), and any building overlapping it is used. This makes small or thin
            // models easier to tap.
            if (Singleton<CameraManager>.I.Get3DHitPositionAtRayCastfromScreen(screen_pos, ref pos, 1 << LayerMask.NameToLayer("Stage")))
            {
                tapTarget = this.GetInsideBuilding(new Rect(pos.x, pos.z, 1f, 1f));
            }
        }

        if (null != tapTarget)
        {
            // 素材生産可能な場合は受け取りに入る
            if (tapTarget.IsAccumulateProduction())
            {
                // Collecting production consumes the tap. tapTarget is cleared so the matching
                // touch-up cannot also select the building.
                tapTarget.PickingProductionValue();// 生産情報を初期化
                ClearTapTargetBuilding();
            }
            // タウンミッションボード
            else if (tapTarget.IsTownMissionBoard())
            {
                Building selectingBuilding = GetTargetBuilding();

                bool is_open_mission = false;

                // The mission list may open only when nothing is selected or the selected building
                // is not being moved. This keeps a placement in progress from being lost.
                if (null == selectingBuilding)
                {// どの建物も選択されていない場合はOK
                    is_open_mission = true;
                }
                else if (Building.MoveMode.None == selectingBuilding.MoveStateMode)
                {// 選択されている建物が置き場所を変更中でない場合はOK
                    is_open_mission = true;
                }

                if (is_open_mission)
                {// ミッション一覧表示要求では、一覧を閉じたら選択状態を解除する
                    UI_Menu uiMenu = Singleton<OutGameManager>.I.Menu;

                    // The close callback is created once and cached in byk, so every open of the
                    // mission list uses the same delegate, which clears the selection.
                    if (null == byk)
                    {
                        byk = () =>
                        {
                            Singleton<TownManager>.I.CancelSelectBuilding();
                        };
                    }
                    uiMenu.OpenTownMission(null, byk, false, false);  // いったんトップ
                    this.ClearTapTargetBuilding();  // 表示要求に成功してから保持した建物をクリア
                }
            }
        }
        else
        {
            // A touch on empty ground deselects the current building. A building whose
            // MoveStateMode is not None stays selected so its relocation is not interrupted.
            Building target = GetTargetBuilding();

            if (null != target)
            {
                if (Building.MoveMode.None != target.MoveStateMode)
                {
                    return;
                }

                SelectBuilding(null);
                target.OnUnselect();
            }
        }
    }

    void OnTouchUp(Vector2 screen_pos)
    {
        if (IsRegulateUI)
        {
            return;
        }

        if (null != UICamera.hoveredObject)
        {
            return;
        }

        if (null != UICamera.lastHit.collider)
        {
            return;
        }

        if (1 < Input.touchCount)
        {// マルチタッチは無効
            return;
        }

        if ( isScreenShotMode )
        {
            return;
        }
        
        // 街以外の状態の時
        if (null != state.CurrentState && (int)StateID.Idle != state.CurrentState.GetID())
        {
            return;
        }

        RaycastHit hitInfo;

        // Walking characters are checked before the MyHome mode check. Tapping one therefore works
        // in any playing mode and stops all building handling.
        if (Singleton<CameraManager>.I.GetHitInfoAtRayCastfromScreen(screen_pos, out hitInfo, 1 << LayerMask.NameToLayer("Friend")))
        {
            // おでかけキャラをチェック
            TownCharacter chara = walkCharas.Find(o => o == hitInfo.collider.gameObject.GetComponent<TownCharacter>());

            // おでかけキャラがタップされた場合は処理終了
            if (null != chara)
            {
                chara.OnSelectPlayer();

                return;
            }
        }

        if (PlayingMode.MyHome != NowPlayingMode)
        {
            return;
        }

        // The touch-down target is saved and then cleared, so each touch-down feeds at most one
        // touch-up.
        var last_tap_target = tapTarget;
        ClearTapTargetBuilding();

        // 建物ヒット判定
        Building hit_building = null;

        {
            RaycastHit buildingHitInfo;

            if (Singleton<CameraManager>.I.GetHitInfoAtRayCastfromScreen(screen_pos, out buildingHitInfo, 1 << LayerMask.NameToLayer("StageObject")))
            {
                hit_building = buildingHitInfo.collider.GetComponentInParent<Building>();
            }
        }

        // ヒット判定が小さい場合は再判定する
        if (null == hit_building)
        {
            //ヒット判定が小さい場合タッチ判定を広げて再判定する
            var pos = Vector3.zero;

            if (Singleton<CameraManager>.I.Get3DHitPositionAtRayCastfromScreen(screen_pos, ref pos, 1 << LayerMask.NameToLayer("Stage")))
            {
                hit_building = GetInsideBuilding(new Rect(pos.x, pos.z, 1f, 1f));
            }
        }

        // どの建物にも触れなかった場合は処理終了
        if (null == hit_building)
        {
            return;
        }

        // When the touch-up lands on a different building than the touch-down, hit_building is
        // nulled. SelectBuilding(null) below then only cancels the current selection, so a drag
        // across buildings selects nothing.
        if (last_tap_target != hit_building)
        {
            hit_building = null;
        }

        Building selecting_building = GetTargetBuilding();
         
        // 同じ建物にしか置けないようにしておく
        if (null != selecting_building && Building.MoveMode.None != selecting_building.MoveStateMode)
        {
            // While the selected building is being moved, taps elsewhere are ignored so it can
            // only be placed, not swapped for another.
            return;
        }

        SelectBuilding(hit_building);

        // 以前の選択している建物は非表示
        if ((null != selecting_building) && (hit_building != selecting_building))
        {
            selecting_building.OnUnselect();
        }
    }

    public void OnShortTap(Vector2 screen_pos)
    {
        if (isScreenShotMode)
        {
            // Taps are rate-limited by the time since screenOutBeginTime. In full-screen mode the
            // UI comes back after more than timeForScreenShotMode seconds. Otherwise the top
            // status hides after more than half of it, for example 0.5 s when the setting is 1 s.
            float nowTime = Time.time;
            float durationTime = nowTime - screenOutBeginTime;
            
            if (isFullScreenMode && durationTime > timeForScreenShotMode)
            {
                ScreenInForScreenShot(timeForScreenShotMode);
            }
            else if (!isFullScreenMode && durationTime > timeForScreenShotMode/2f)
            {
                ScreenOutTopStatus(timeForScreenShotMode);
            }
            
        }
    }

    #endregion

    #region ConstructBuilding

    public void SetConstructBuilding(Building building)
    {
        // Only one building under construction is held at a time. Setting a new one first destroys
        // the previous one through DestroyBuilding.
        DestroyConstructBuilding();
        constructBuilding = building;
    }

    public void ClearConstructBuilding()
    {
        // This releases the reference without destroying the object. Use it once ownership has
        // passed elsewhere, for example to the buildings list.
        constructBuilding = null;
    }

    public void DestroyConstructBuilding()
    {
        DestroyBuilding(constructBuilding);
        constructBuilding = null;
    }

    #endregion

    #region UIState controll

    /// <summary>
    /// 指定した建物を選択状態にする
    /// </summary>
    public void SelectBuilding(Building building)
    {
        // Selecting the building that is already selected only calls OnSelect again. The menus and
        // sound are left alone, and passing null while nothing is selected does nothing.
        if (GetTargetBuilding() == building)
        {
            if (null != building)
            {
                building.OnSelect();
            }

            return;
        }

        // The old selection is closed before the new menu opens, because
        // BuildingMenu.targetBuilding can hold only one building.
        CancelSelectBuilding();

        if (null == building)
        {
            return;
        }
        
        BuildingMenu.Show(building);
        
        MainMenu.ScreenOut(0.5f);
        
        building.OnSelect();
        
        // The selection sound plays only for buildings with isPlaySelectSE set.
        if (building.isPlaySelectSE)
        {
            Singleton<SoundManager>.I.Play(SoundManager.SE.build, false, 0f);
        }
    }

    /// <summary>
    /// 選択中の建物の選択状態解除
    /// </summary>
    public void CancelSelectBuilding(Building building = null)
    {
        Building target = GetTargetBuilding();

        // When a building is passed, the call is a no-op unless that building is the one selected.
        // This lets DestroyBuilding cancel only its own selection.
        if (null != building && target != building)
        {// 違う建物での解除要求の場合は無視
            return;
        }

        if (null != target)
        {
            BuildingMenu.Close();
            
            MainMenu.ScreenIn(0.5f);

            // Camera pan and zoom are switched back on whenever a selection is closed.
            TownCamera town_camera = Singleton<CameraManager>.I.root3D.GetComponent<TownCamera>();
            town_camera.IsEnableMove = true;
            town_camera.IsEnableZoom = true;
        }

        // The selection is cleared even when nothing was selected, which keeps this call
        // idempotent.
        this.BuildingMenu.targetBuilding = null;
    }

    public Building GetTargetBuilding()
    {
        return this.BuildingMenu.targetBuilding;
    }

    #endregion

    #region BuildingMove

    //--------------------------------------
    //  MenberFunction
    //--------------------------------------

    /// <summary>
    /// 置き場所を動かす矢印を作る
    /// </summary>
    public void SetArrows(Transform parent, float halfGridX, float halfGridZ)
    {
        // Arrows are placed in the parent's local space around a footprint that starts at the
        // local origin. Arrow 0 goes to z = -2 and arrow 1 to x = -2, while arrow 2 goes to z =
        // 2*halfGridZ+2 and arrow 3 to x = 2*halfGridX+2. For example, halfGridX = 1.5 and
        // halfGridZ = 1 put arrow 3 at (5, 0.1, 1) and arrow 2 at (1.5, 0.1, 4).
        buildingMoveArrows[0].transform.parent = parent;
        buildingMoveArrows[0].transform.Rotate(new Vector3(0, 0, 0));
        buildingMoveArrows[0].transform.localPosition = new Vector3(halfGridX, 0.1f, halfGridZ - halfGridZ - 2);

        buildingMoveArrows[1].transform.parent = parent;
        // Rotate adds to the current rotation, so ResetArrows must zero the angles before
        // SetArrows runs again, or the turns of 90, 180 and 270 degrees would pile up.
        buildingMoveArrows[1].transform.Rotate(new Vector3(0, 90, 0));
        buildingMoveArrows[1].transform.localPosition = new Vector3(halfGridX - halfGridX - 2, 0.1f, halfGridZ);

        buildingMoveArrows[2].transform.parent = parent;
        buildingMoveArrows[2].transform.Rotate(new Vector3(0, 180, 0));
        buildingMoveArrows[2].transform.localPosition = new Vector3(halfGridX, 0.1f, halfGridZ + halfGridZ + 2);

        buildingMoveArrows[3].transform.parent = parent;
        buildingMoveArrows[3].transform.Rotate(new Vector3(0, 270, 0));
        buildingMoveArrows[3].transform.localPosition = new Vector3(halfGridX + halfGridX + 2, 0.1f, halfGridZ);
    }

    /// <summary>
    /// 置き場所を動かす矢印をリセットする
    /// </summary>
    public void ResetArrows()
    {
        for (int i = 0; i < buildingMoveArrows.Length; ++i)
        {
            // The arrows return under the manager with zero rotation. Their positions are left as
            // they were, because SetArrows sets them again.
            buildingMoveArrows[i].transform.parent = base.gameObject.transform;
            buildingMoveArrows[i].transform.eulerAngles = Vector3.zero;
        }
    }

    /// <summary>
    /// 置き場所を動かす矢印の活性を設定する
    /// </summary>
    public void SetArrowsEnable(bool enable)
    {
        for (int i = 0; i < buildingMoveArrows.Length; ++i)
        {
            buildingMoveArrows[i].SetActive(enable);
        }
    }

    #endregion
    
    // 必要なパーツを事前DLした後呼んでください
    public IEnumerator BulkBuild(List<TownModel.BuiltBuildingInfo> builtInfos, Action<List<Building>> onComplete = null)
    {
        Dictionary<TownModel.BuiltBuildingInfo, BuildingModel.Param> buildParams = new Dictionary<TownModel.BuiltBuildingInfo, BuildingModel.Param>();
        // A null list ends the coroutine without calling onComplete. An empty list still reaches
        // the zero-count branch below, which reports null.
        if (null == builtInfos)
        {
            yield break;
        }
        
        foreach(var info in builtInfos)
        {
            BuildingModel.Param param = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find(o => o.bId == info.bId);
            // Every info is added even when no master entry matches its bId, so a null param can
            // reach CreateBuildings. A repeated info object would throw on Add.
            buildParams.Add(info, param);
        }
        
        if (0 == buildParams.Count)
        {
            if (null != onComplete)
            {
                onComplete(null);
            }
            yield break;
        }

        yield return StartCoroutine(this.CreateBuildings(buildParams, (Dictionary<int, Building> createdBuildings) =>
            {
                List<Building> retbuildings = new List<Building>();
                foreach (var buildParam in buildParams)
                {
                    // The results are looked up by bId, so two infos with the same bId would
                    // collide in CreateBuildings' dictionary. The building with bId 0 becomes
                    // CityBases.
                    retbuildings.Add(createdBuildings[buildParam.Key.bId]);
                }

                if (null != createdBuildings)
                {
                    if (createdBuildings.ContainsKey(0))
                    {
                        CityBases = createdBuildings[0];
                    }
                }

                if (null != onComplete)
                {
                    onComplete(retbuildings);
                }
            }));

        yield break;
    }

    private IEnumerator CreateBuildings(Dictionary<TownModel.BuiltBuildingInfo, BuildingModel.Param> buildParams, Action<Dictionary<int, Building>> onComplete = null)
    {        
        // One prefab instance is loaded, and each following entry gets a clone of the previous
        // building object. The clone carries over the previous settings until the assignments
        // below overwrite them.
        GameObject newObj = GameObject.Instantiate(Resources.Load("Building/Prefabs/Building")) as GameObject;
        newObj.transform.parent = buildingRoot.transform;
        newObj.transform.position = Vector3.zero;
        newObj.transform.rotation = Quaternion.Euler(0, 0, 0);

        bool created = true;
        Dictionary<int, Building> retBuildings = new Dictionary<int, Building>();
        foreach (var buildParam in buildParams)
        {
            // created starts as true so the first entry uses the freshly loaded object. After that
            // it is false on every pass, so each later entry clones.
            if (!created)
            {
                created = true;
                GameObject copiedObject = GameObject.Instantiate(newObj) as GameObject;
                copiedObject.transform.parent = buildingRoot.transform;
                copiedObject.transform.position = Vector3.zero;
                copiedObject.transform.rotation = Quaternion.Euler(0, 0, 0);
                newObj = copiedObject;
            }
            created = false;
            BuildingModel.BuildingInfo info = buildParam.Value.cityBuildlingLevelMasterArr.Find(o => o.bLevel == buildParam.Key.bLevel);
            Building building = newObj.GetComponent<Building>();
            building.Level = buildParam.Key.bLevel;
            building.Data = buildParam.Value;
            building.GridX = buildParam.Value.gridX;
            building.GridZ = buildParam.Value.gridZ;
            building.IsTargetable = false;
            building.DirectionType = (Refer.TownDirectionType)buildParam.Key.rotation;
            building.RotateModelObject();
            TownMasterModel.UnionInfo union_info = Singleton<GlobalDataManager>.I.townMaster.GetUnionData(buildParam.Value.bId);
            building.UnionInfo = union_info;
            TownMasterModel.TradeShopInfo trade_shop_info = Singleton<GlobalDataManager>.I.townMaster.cityTradeShopBuildingMasterArr.Find(o => o.bId == buildParam.Value.bId);            
            building.trade_shop_info = trade_shop_info;
            // Position and rotation are applied here without creating a model. The resulting
            // buildings go only to onComplete, keyed by bId, and are not added to buildings.
            building.SetPosition(buildParam.Key.posX, buildParam.Key.posZ, false);
            building.UpdatePosition(1f, true);
            retBuildings.Add(buildParam.Key.bId, building);
        }
        
        if (null != onComplete)
        {
            onComplete(retBuildings);
        }

        yield break;
    }


    #region 配置
    public IEnumerator Build(TownModel.BuiltBuildingInfo built_data, Action<Building> onComplete = null)
    {//建物2回目以降はData.bLevelが0になっているので今のレベルのデータを使う

        var data = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find(o => o.bId == built_data.bId);

        // A level of zero or below is treated as level 1, and this overwrites the caller's
        // built_data.
        if (0 >= built_data.bLevel)
        {
            built_data.bLevel = 1;
        }

        var info = data.cityBuildlingLevelMasterArr.Find(o => o.bLevel == built_data.bLevel);        

        // A level missing from the master data is unrecoverable here, so the game switches to the
        // Fatal scene and no callback fires.
        if (null == info)
        {
            Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Fatal, true);
            yield break;
        }

        int direction = built_data.rotation;
        Building building = null;        
        // The overload reports its building through a callback that runs inside model creation.
        // The local building is therefore set once this yield returns.
        yield return StartCoroutine(this.Build(built_data.bLevel, data, built_data.posX, built_data.posZ, direction, (Building ret) => { building = ret; }));

        if (data.bId == 0)
        {
            CityBases = building;
        }

        // Saved info is applied only after the model exists and the building is positioned,
        // because it may start construction or completion on the building.
        SetInfoToBuilding(building, built_data);

        if (null != onComplete)
        {
            onComplete(building);
        }
        yield break;
    }

    private void SetInfoToBuilding(Building building, TownModel.BuiltBuildingInfo info)
    {
        building.Info = info;

        // 生産開始時間適用        
        building.ProductionStartTime = GetNowDateTime();
        // Production is measured from the time of this load, while construction is measured from
        // the saved updatedTime.
        building.ConstructStartTime = info.updatedTime;

        if (info.status == 0 ||
            info.status == 3)
        {
            // For status 0 or 3, the remaining time is the total build time minus the time elapsed
            // since updatedTime. For example, "01:30:00" with an updatedTime one hour ago leaves
            // 30 minutes, so construction continues. With two hours elapsed the rest is negative,
            // so the building completes immediately.
            TimeSpan span = TimeSpan.Parse(info.buildRestTime);
            TimeSpan pass_span = building.ProductionStartTime - building.ConstructStartTime;
            TimeSpan rest_time = span - pass_span;
            if (0 >= rest_time.Ticks)
            {
                building.OnConstructionComplete(false);
            }
            else
            {
                building.OnConstruction(true);
            }
        }
    }
	
    private Building InstantiateBuilding(TownModel.BuiltBuildingInfo info , BuildingModel.Param param )
    {
        // This sets up a building the same way as one CreateBuildings entry. It loads no model and
        // does not register the building in buildings.
        GameObject new_building = GameObject.Instantiate(Resources.Load("Building/Prefabs/Building")) as GameObject;
        new_building.transform.parent = buildingRoot.transform;
        new_building.transform.position = Vector3.zero;
        new_building.transform.rotation = Quaternion.Euler(0, 0, 0);

        Building building = new_building.GetComponent<Building>();
        building.Level = info.bLevel;
        building.Data = param;
        building.GridX = param.gridX;
        building.GridZ = param.gridZ;
        building.IsTargetable = false;
        building.DirectionType = (Refer.TownDirectionType)info.rotation;
        building.RotateModelObject();
        TownMasterModel.UnionInfo union_info = Singleton<GlobalDataManager>.I.townMaster.GetUnionData(param.bId);
        building.UnionInfo = union_info;
        TownMasterModel.TradeShopInfo trade_shop_info = Singleton<GlobalDataManager>.I.townMaster.cityTradeShopBuildingMasterArr.Find(o => o.bId == param.bId);
        building.trade_shop_info = trade_shop_info;
        building.SetPosition(info.posX, info.posZ, false);
        building.UpdatePosition(1f, true);
        
        return building;
    }
    
    public IEnumerator Build(int level, BuildingModel.Param data, int posX, int posZ, int direction, Action<Building> onComplete)
    {
        GameObject new_building = GameObject.Instantiate(Resources.Load("Building/Prefabs/Building")) as GameObject;
        
        new_building.transform.parent = buildingRoot.transform;
        new_building.transform.position = Vector3.zero;
        new_building.transform.rotation = Quaternion.Euler(0, 0, 0);

        // The level entry must exist in data, because its model ID is read below. The other Build
        // overload checks this before calling.
        var info = data.cityBuildlingLevelMasterArr.Find(o => o.bLevel == level);
        
        Building building = new_building.GetComponent<Building>();
        building.Level = level;
        building.Data = data;
        building.GridX = data.gridX;
        building.GridZ = data.gridZ;
        building.IsTargetable = false;
        building.DirectionType = (Refer.TownDirectionType)direction;
        building.RotateModelObject();

        TownMasterModel.UnionInfo union_info = Singleton<GlobalDataManager>.I.townMaster.GetUnionData(data.bId);
        building.UnionInfo = union_info;

        TownMasterModel.TradeShopInfo trade_shop_info = Singleton<GlobalDataManager>.I.townMaster.cityTradeShopBuildingMasterArr.Find(o => o.bId == data.bId);
        building.trade_shop_info = trade_shop_info;
        // All master-data links are set before the model is requested, so the model can be built
        // for this building's action and union settings.
        building.UpdateBuildingActionInfo();

        // モデルID取得
        yield return StartCoroutine(building.CoroutineCreateModelObject(info.GetModelId(Data.shipThemeOrder), true, (obj) =>
        {
            building.SetPosition(posX, posZ, false);

            buildings.Add(building);

            building.UpdatePosition(1f, true);

            if (null != onComplete)
            {
                onComplete(building);
            }
        }));
    }

    #endregion
    
    #region 時間に関係するメソッド群
    
    /// <summary>
    /// 世界時刻を取得する
    /// </summary>
    public static DateTime GetNowDateTime()
    {
        // This is the device's local clock, and it is the one used as the production start time in
        // SetInfoToBuilding.
        return DateTime.Now;
    }

    /// <summary>
    /// StringからDateTimeを取得する
    /// </summary>
    public static DateTime GetDateTimeFromString(string timeString)
    {        
        // The string must match "yyyy-MM-dd HH:mm:ss" exactly, with invariant culture. Any other
        // form makes ParseExact throw a FormatException.
        return DateTime.ParseExact(timeString, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

    }
    /// <summary>
    ///  残り時間を文字列で取得する
    /// </summary>
    public static String GetRemainingTimeString(TimeSpan time)
    {
        // At most two units are shown, taken from the largest non-zero ones. Seconds fill in only
        // while fewer than two were added. For example, 1 day 5 h 30 min gives day and hour, 45
        // min 10 s gives minute and second, and exactly 2 h gives "2<hour> 0<second>".
        int count = 0;
        string TimeStr = string.Empty;
        // Units with a value of zero are skipped and do not count. For example, 1 day 0 h 20 min
        // shows days and minutes.
        if (0 < time.Days)
        {
            TimeStr += time.Days.ToString() + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TIME_DAY) + " ";
            ++count;
        }
        if (2 > count)
        {
            if (0 < time.Hours)
            {
                TimeStr += time.Hours.ToString() + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TIME_HOUR) + " ";
                ++count;
            }
        }
        if (2 > count)
        {
            if (0 < time.Minutes)
            {
                TimeStr += time.Minutes.ToString() + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TIME_MINUTE) + " ";
                ++count;
            }
        }
        if (2 > count)
        {
            TimeStr += time.Seconds.ToString("f0") + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TIME_SECOND);
        }
        return TimeStr;
    }

    #endregion

    // 所持素材チェック
    public bool CheckBuildingMaterial(BuildingModel.Param data, int level)
    {
        // An unknown level fails silently. Otherwise checks run in the order crystal, gold, items,
        // and only the first shortage opens a dialog. Nothing is spent here.
        var info = data.cityBuildlingLevelMasterArr.Find(o => o.bLevel == level);

        if (null == info)
        {
            return false;
        }

        // 所持クリスタルが不足している場合
        if (Singleton<GlobalDataManager>.I.m_Player.status.crystal < info.crystal)
        {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_CRYSTAL_SHORTAGE), null);
            return false;
        }

        // 所持ゴールドが不足している場合
        if (Singleton<GlobalDataManager>.I.m_Player.status.gold < info.money)
        {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_GOLD_SHORTAGE), null);
            return false;
        }

        // 所持素材が不足している場合
        foreach (var itemInfo in info.itemInfo)
        {
            var itemData = Singleton<GlobalDataManager>.I.m_Player.stockItems.Find(o => o.iId == itemInfo.iId);
            // An item the player has never stocked counts as a shortage, the same as having too
            // few.
            if (null == itemData || itemData.num < itemInfo.num)
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_ITEM_SHORTAGE), null);
                return false;
            }
        }
        
        return true;
    }

    // 空きの大工数取得
    public int GetWorkCarpenters()
    {
        int count = 0;

        // A carpenter counts when its step is neither return step, so the result is the number of
        // carpenters busy with work.
        foreach (var carpenter in carpenterList)
        {
            var controller = (TownCarpenterController)carpenter.controller;

            if (controller.Step != TownCarpenterController.StepID.ReturnToAjito &&
                controller.Step != TownCarpenterController.StepID.ReturnToCenter)
            {
                ++count;
            }
        }

        return count;
    }

    // 空きの大工数が足りてるかチェック
    public bool CheckCarpentersFree()
    {
        // The check fails once the busy count reaches the player's carpenterNum. For example, with
        // 2 allowed and 2 busy, the shortage dialog opens and false is returned.
        if (Singleton<GlobalDataManager>.I.m_Player.town.carpenterNum <= GetWorkCarpenters())
        {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_CARPENTER_SHORTAGE), null);
            return false;
        }

        return true;
    }

    public void DestroyBuilding(Building target)
    {
        if (null != target)
        {
            // The selection is cancelled only if this building is selected. The model goes first,
            // then the list entry, then the GameObject.
            CancelSelectBuilding(target);
            target.DestroyModelObject();
            buildings.Remove(target);
            Destroy(target.gameObject);
        }
    }

    public void DestroyAllBuilding(bool bAll = true)
    {
        // Survivors are gathered into a new list instead of being removed inside the foreach,
        // which would break the enumeration. With bAll false, only bId 0 buildings stay.
        List<Building> keptBuildings = new List<Building>();
        foreach (var building in buildings)
        {
            if (!bAll)
            {
                if (building.Data.bId == 0)
                {
                    keptBuildings.Add(building);
                    continue;
                }
            }
            Destroy(building.gameObject);
        }

        buildings = keptBuildings;
    }

    #region 状態切り替え用GameObject Message受け取りメソッド群
    
    /// <summary>
    /// 次シーン遷移を設定
    /// </summary>
    /// <param name="next">Next.</param>
    public void ChangeScene(NextScene next)
    {
        // nextScene is stored before the cleanup state is entered, so it is already set when that
        // state starts.
        nextScene = next;

        TownStateCleanup clean = new TownStateCleanup(this);
        state.SetState(clean);
    }

    #endregion

    #region 行動が指定されている建物を実行する

    public void OnAction(Building target)
    {
        if (null == target)
        {
            return;
        }

        TownStateActionMove actionMove = null;
        // The action-move state takes the target before the state switch. After that the selection
        // and UI are closed so the town view is clear during the action.
        actionMove = new TownStateActionMove(this);
        actionMove.ActionBuilding = target;

        state.SetState(actionMove);

        SelectBuilding(null);

        ScreenOutUI();
    }

    public void OnActionComplete(Building target)
    {
        if (null == target)
        {
            return;
        }

        // Only the InAjitoMove Town parameter and InBathMove have handlers. Any other mode or
        // parameter finishes without any effect.
        switch ((ActionMode)target.Data.actionMode)
        {
            case ActionMode.InAjitoMove:
                InHouseMoveParam param = (InHouseMoveParam)target.Data.actionParam;
                switch (param)
                {
                    case InHouseMoveParam.Town:
                        {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
                        }
                        break;
                }
                break;
            case ActionMode.InBathMove:
                TownStateInTheBath inBathmove = new TownStateInTheBath(this);
                inBathmove.targetBuilding = target;
                State.SetState(inBathmove);
                break;
        }

    }
    #endregion

    #region Save/Load

    public void Save()
    {

    }

    #endregion

    protected override void OnDestroy()
    {
        // Shared materials of every child renderer are unloaded before the objects are destroyed.
        Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
        foreach (Renderer r in renderers)
        {
            Resources.UnloadAsset(r.sharedMaterial);
        }

        if (null != fieldPanel)
        {
            Destroy(fieldPanel);
        }

        if (null != TownPanel)
        {
            Destroy(TownPanel);
        }

        if (null != OverAllObject)
        {
            Destroy(OverAllObject);
        }

        //ワーキャラ削除
        DestroyAllCitizen();
        //建物削除
        DestroyAllBuilding(true);

        if (Singleton<PathFindingManager>.IsValid())
        {
            Singleton<PathFindingManager>.I.CleanupGridGraph();
        }

        //当たり判定設定
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Friend"), LayerMask.NameToLayer("StageObject"), false);

        //エフェクト
        if (null != skyModel)
        {
            Destroy(skyModel);
        }
        skyModel = null;

        if (null != shipModel)
        {
            Destroy(shipModel);
        }
        shipModel = null;

        //フィールド
        if (null != fieldMode)
        {
            Destroy(fieldMode);
        }
        fieldMode = null;

        Util.GCCollect();

        // アセットの管理を解放。自分がロードした分のみ解放。
        if (Singleton<ResourceManager>.IsValid())
        {
            // Only assets that this manager loaded are released, so ones owned by other users stay
            // loaded.
            Singleton<ResourceManager>.I.Unload(this);
        }

        // 親は非同期読み込み直後にも解放しなければならないので、一番最後に呼び出しとく。
        base.OnDestroy();
    }

    #region 住人の移動・建設関連

    public bool IsEnablePlacement(Building move_building)
    {
        // The building is passed along with its own rect, so the overload can tell which building
        // is being placed.
        return IsEnablePlacement(move_building.GetRect(), move_building);
    }

    public static bool IsInside(Rect a, Rect b)
    {
        // This is a strict overlap test, not containment. Rects that only share an edge return
        // false. For example, (0,0,2,2) and (2,0,2,2) fail on 2 < 2.
        if (a.x < b.x + b.width && b.x < a.x + a.width && a.y < b.y + b.height && b.y < a.y + a.height)
        {
            return true;
        }
        return false;
    }

    #endregion

    public void Cleanup()
    {
        // Cleanup tears down the town content like OnDestroy but keeps the manager and its assets.
        // It also removes carpenters and the building under construction, then hides TownPanel.
        CleanupWalkingMode();

        //ワーキャラ削除
        DestroyAllCitizen();
        //建物削除
        DestroyAllBuilding(true);
        //大工削除
        DestroyAllCarpenter();
        //建設中の建物削除
        DestroyConstructBuilding();
       
        if (Singleton<PathFindingManager>.IsValid())
        {
            Singleton<PathFindingManager>.I.CleanupGridGraph();
        }
        
        //当たり判定設定
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Friend"), LayerMask.NameToLayer("StageObject"), false);

        //フィールド
        if (null != fieldMode)
        {
            Destroy(fieldMode);
        }
        fieldMode = null;

        TownPanel.gameObject.SetActive(false);
    }

    // UIを全て閉じる(スクショ時等)
    public void CloseUIAll()
    {
        // MainMenu is destroyed, not just hidden, unlike the other menus here, which are
        // deactivated or closed.
        TownPanel.SetActive(false);
        
        // メインメニュー
        MainMenu.Destroy();
        // 建物メニュー
        BuildingMenu.Close();
        // 建物情報メニュー
        this.BuildingInfoMenu.gameObject.SetActive(false);
        // おでかけメニュー
        this.odekakeMenu.gameObject.SetActive(false);
        // 建物配置確認メニュー
        this.BuildingConfirmMenu.gameObject.SetActive(false);
        // 移動メニュー
        this.MoveMenu.gameObject.SetActive(false);
        // 職人メニュー
        this.carpenterMenu.Close();
        // フレンド申請メニュー
        this.GiftMenu.gameObject.SetActive(false);
        // 合成メニュー
        this.BuildingComposeMenu.gameObject.SetActive(false);
        
        // 街ミッション一覧
        Singleton<OutGameManager>.I.Menu.CloseTownMission();
    }

    #region フィールドの取得

    public Rect GetFieldRect()
    {
        int x_length = Singleton<GlobalDataManager>.I.townMaster.fieldXMax;
        int z_length = Singleton<GlobalDataManager>.I.townMaster.fieldZMax;

        // Each field cell spans 2 world units, and the rect is centred on the origin. For example,
        // fieldXMax 10 and fieldZMax 8 give Rect(-10, -8, 20, 16).
        return new Rect(-x_length * 2 * 0.5f, -z_length * 2 * 0.5f, x_length * 2, z_length * 2);
    }

    // posZと同じ行で有効なやつを全部探す
    public bool GetPieceValidRangeX(int posZ, out int min, out int max)
    {
        min = -1;
        max = -1;

        // x is scanned from 1 to fieldXMax in row posZ. Cells with no position entry, or whose
        // region is beyond the player's unlocked regionId, are skipped.
        for (int i = 1; i < Singleton<GlobalDataManager>.I.townMaster.fieldXMax + 1; i++)
        {
            TownMasterModel.RegionPos reg = Singleton<GlobalDataManager>.I.townMaster.cityPosMasterArr.Find(o => o.posX == i && o.posZ == posZ);
            if (null == reg)
            {
                // regionIdが1もないのはおかしいので無視
                continue;
            }
            if (reg.regionId > Data.regionId)
            {
                // プレイヤーが解放している領域外は無視
                continue;
            }

            // min takes the first valid x and max the last, because x only grows. Gaps are not
            // reported: valid cells at 2, 3 and 5 give min 2 and max 5.
            if (min < 1)
            {
                // 最小を特定
                min = i;
            }

            if (max < i)
            {
                // 右下がり気味に座標が増えていっているはずなので、最大はここを通る場合最新の座標
                max = i;
            }
        }

        // Both outputs stay -1 and the method returns false when the row has no valid cell.
        if (-1 == min && -1 == max)
        {
            return false;
        }

        return true;
    }

    #endregion

}
