/// <summary>
/// タウンマネージャ
/// </summary>
using UnityEngine;
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using App;
using App.Network;

public partial class TownManager : Singleton<TownManager>
{
	#region 建築物

	/// <summary>
	/// 建築物の建築を開始する　結晶
	/// </summary>
	/// <param name="target">対象建築物</param>
	public void RequestServerConstructCrystalBuilding(Building target)
	{
		StartCoroutine(CoroutineRequestServerConstructCrystalBuilding(target));
	}

	/// <summary>
	/// Every request coroutine here keeps one order: InRegulateUI, yield on WaitForRequest, build
	/// the request, SetWaitRequest(true), send, then in the callback OutRegulateUI and
	/// SetWaitRequest(false) on each branch. If any branch skips the final SetWaitRequest(false),
	/// the wait flag stays set to true.
	/// </summary>
	private IEnumerator CoroutineRequestServerConstructCrystalBuilding(Building target)
	{
		// デバッグ中は終了
		InRegulateUI();

		// 通信終了まで待つ
		yield return StartCoroutine(WaitForRequest());

		// 送信データチェック
		BuiltBUildingCrystalModel.RequestBuildComplete requestData = new BuiltBUildingCrystalModel.RequestBuildComplete();
		// The request carries the master building id and the grid position, not a ubId. The user
		// building record, with its ubId, comes back in the response as
		// completeData.userCityBuilding.
		requestData.bId  = target.Data.bId;
		requestData.posX = target.PosX;
		requestData.posZ = target.PosZ;
		// The locally held crystal count is sent with the request, and OnCompleteCristalConstruct
		// later overwrites it with the crystal value from the response.
		requestData.nowCrystal = Singleton<GlobalDataManager>.I.m_Player.status.crystal;

		// The wait flag is raised only after the request data is filled in and just before
		// sending, so it spans the network round trip.
		SetWaitRequest(true);

		Singleton<NetworkManager>.I.Request<BuiltBUildingCrystalModel.RequestBuildComplete, BuiltBUildingCrystalModel>(BuiltBUildingCrystalModel.RequestBuildComplete.path, requestData,
			(result) =>
			{
				// デバッグ中以外解除
				OutRegulateUI();

				// None and ERR_CRYSTAL_USED_ERR fall through to the same success handling, and
				// result.result is read in both cases. Any other error opens a Yes/No dialog
				// instead.
				switch(result.Error)
				{
					case Error.None:
					case Error.ERR_CRYSTAL_USED_ERR:	// クリスタルは消費している

						// 建築の開始処理
						OnCompleteCristalConstruct(target, result.result);

						// ナビメッシュ更新
						Singleton<PathFindingManager>.I.Scan();

						// On success the flag is cleared only after the local state and the nav
						// mesh scan are done.
						SetWaitRequest(false);
						break;
					default:
						// On failure SetWaitRequest(false) happens inside the dialog callback, so
						// the wait flag stays raised while the dialog is open.
						Singleton<UIManager>.I.CommonUI.OpenDialog(
							Dialog.Type.YesNo,
							result.Error,
							(sel) =>
							{
								SetWaitRequest(false);
					
								// Yes calls the public entry point again with the same target,
								// which starts a fresh coroutine and repeats the whole sequence.
								// Any other answer moves to the Fatal out-game scene.
								if(sel == Dialog.Result.Yes)
								{
									// もう一度リクエスト試行
									RequestServerConstructCrystalBuilding(target);
								}
									else
								{
									// 困った時はリセット
									SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
								}
					        });
							break;
				}
			});
	}

	/// <summary>
	/// 建築物の建築を開始した時の初期化処理。
	/// 通信を介さずの純粋にローカルの初期化動作。
	/// </summary>
	/// <param name="target">対象建築物.</param>
	/// <param name="completeData">完了データ返り値.</param>
	public void OnCompleteCristalConstruct(Building target, BuiltBUildingCrystalModel.Param completeData)
	{
		// 帰ってきたデータを反映する
		target.Info = completeData.userCityBuilding;

		// プレイヤーのデータを書き換え
		Singleton<GlobalDataManager>.I.m_Player.status.crystal = completeData.crystal;

		// タウン情報更新
		RefreshTownInfo();

		// プレイヤーの建築物データの対応したものを書き換え
		int userCityBuildingArrIndex = Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.FindIndex(o => o.ubId == completeData.userCityBuilding.ubId);
		// FindIndex gives -1 when no record with the returned ubId exists yet. In that case
		// target.Info is appended and the saved per-bId count is refreshed; otherwise the existing
		// entry's Copy is called with target.Info.
		if(userCityBuildingArrIndex == -1)
		{
			// 該当データなかったら、プレイヤーの建築物データに追加
			Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.Add(target.Info);

			// プレイヤーの建てた建物の再生成
			int count = Singleton<TownManager>.I.GetBuildingCount(target.Info.bId);
			// This runs only for a newly appended record; overwriting an existing entry leaves the
			// saved count untouched.
			Singleton<GlobalDataManager>.I.m_CommonSaveData.SetTownBuildingHaveNum(target.Info.bId, count);
		}
		else
		{
			// 後のステータス更新のために書き換え
			Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr[userCityBuildingArrIndex].Copy(target.Info);
		}

		// 死亡状態からの復帰
		target.OnConstructionComplete(false);
	}

	/// <summary>
	/// 建築物を建築を進める
	/// </summary>
	/// <param name="target">対象建築物</param>
	/// <param name="bUseCrystal">結晶を使用したかどうか</param>
	public void RequestServerConstructCompleteBuilding(Building target, bool bUseCrystal)
	{
		// bUseCrystal is passed through, so a retry from the error dialog resends the same choice.
		StartCoroutine(CoroutineRequestServerConstructCompleteBuilding(target, bUseCrystal));
	}

	/// <summary>
	/// On success the callback updates the building, replaces the player's status, addParameter,
	/// region and badges, syncs the returned cards, and then triggers rank-up or region-unlock
	/// acting only when those values changed.
	/// </summary>
	private IEnumerator CoroutineRequestServerConstructCompleteBuilding(Building target, bool bUseCrystal)
	{
		// デバッグ中は終了
		InRegulateUI();

		// 通信終了まで待つ
		yield return StartCoroutine(WaitForRequest());

		// 送信データチェック
		BuildingCompleteModel.RequestCompleteBuilding requestData = new BuildingCompleteModel.RequestCompleteBuilding();
		// The building is identified by ubId, unlike the crystal build request, which sends bId
		// and position.
		requestData.ubId 		 	= target.Info.ubId;
		// The request field is an int, so the flag goes out as 1 or 0.
		requestData.bUseCrystal 	= (bUseCrystal) ? 1 : 0;
		requestData.nowCrystal 		= Singleton<GlobalDataManager>.I.m_Player.status.crystal;

		SetWaitRequest(true);

		Singleton<NetworkManager>.I.Request<BuildingCompleteModel.RequestCompleteBuilding, BuildingCompleteModel>(BuildingCompleteModel.RequestCompleteBuilding.path, requestData,
			(result) =>
			{
				// デバッグ中以外解除
				OutRegulateUI();

				// None and ERR_CRYSTAL_USED_ERR share the success branch, as in the crystal build
				// request.
				switch(result.Error)
				{
					case Error.None:
					case Error.ERR_CRYSTAL_USED_ERR:	// クリスタルは消費している
						// A building in Waste status is one under removal. It skips the completion
						// acting and status change here and is handed to DestroyObstructBuilding
						// further down instead.
						if( target.Info.status != ( int )Refer.TownBuildingStatusType.Waste ) {
							// 建築の完了処理
							target.Info.status = (int)Refer.TownBuildingStatusType.Complecated; // 立て直してから加速した（二重加速防止のための待機）
							// The completion acting runs as its own coroutine, so the rest of this
							// callback carries on in the same frame.
							StartCoroutine(CoroutineProcessConstructCompleteActing(target));

							//プレイヤーの建築物データの対応したものを書き換え
							TownModel.BuiltBuildingInfo completeUserBuilding 
								= Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.Find(o => o.ubId == target.Info.ubId);
							// This keeps the player's list entry in step with target.Info so that
							// later reads of the list see the completed status.
							completeUserBuilding.status = (int)Refer.TownBuildingStatusType.Complecated;
						}

						// 更新前のランクとリージョンを保持
						int levelBefore = Singleton<GlobalDataManager>.I.m_Player.status.level;
						// These snapshots are taken before userStatus and regionId are overwritten
						// below. Comparing against them afterwards is the only trigger for rank-up
						// and region-unlock acting.
						int regionIdBefore = Singleton<GlobalDataManager>.I.m_Player.town.regionId;

						// 建築作業フラグを停止させる(ちょっと乱暴だけど、これで一応動作するはず)
						target.Info.buildRestTime = new System.TimeSpan().ToString();
						// buildRestTime is set just above to the zero TimeSpan text "00:00:00".
						// Together with a zero production value, this leaves the building with no
						// remaining build time.
						target.ProductionValue = 0;

						// ユーザーのステータス更新
						Singleton<GlobalDataManager>.I.m_Player.status = result.result.userStatus;

						// Called right after status is replaced, before addParameter, regionId and
						// badgeStatus are copied from the same response.
						Singleton<GlobalDataManager>.I.SaveTownMissionAccessToken();
						Singleton<GlobalDataManager>.I.m_Player.addParameter = result.result.addParameter;
						Singleton<GlobalDataManager>.I.m_Player.town.regionId = result.result.regionId;
						// regionId is overwritten here, after regionIdBefore was captured; the
						// comparison further down uses both values.
						Singleton<GlobalDataManager>.I.m_Player.badgeStatus   = result.result.badgeStatus;

						// タウン情報更新
						Singleton<TownManager>.I.RefreshTownInfo();

						Singleton<TownManager>.I.MainMenu.TutorialProc();

						// カードの情報更新
						foreach (CardModel.Param card in result.result.cards)
						{
						    // Each card in the response is merged one by one through SyncCardInfo.
						    SyncCardInfo(card);
						}

						// 撤去対象であり、かつ、加速した場合の終了処理
						if( target.Info.status == ( int )Refer.TownBuildingStatusType.Waste ) {
							//process DestroyBuilding
							DestroyObstructBuilding(target);
						}

						// ランクアップ処理
						if(Singleton<GlobalDataManager>.I.m_Player.status.level != levelBefore)
						{
							// This fires only when the level differs from levelBefore, for example
							// 4 before and 5 after. It passes an empty message and the response's
							// list of newly opened buildings.
							StartCoroutine(CoroutineProcessRankupActing(string.Empty, result.result.openBuildList));
						}

						// リージョン解放の処理
						if(regionIdBefore != Singleton<GlobalDataManager>.I.m_Player.town.regionId)
						{
							// Likewise, this starts only when the response changed regionId.
							StartRegionUpgradeActing();
						}

						// プレイヤーの建てた建物の再生成
						int count = Singleton<TownManager>.I.GetBuildingCount(target.Info.bId);
						// The saved per-bId count is refreshed after every successful completion,
						// including the Waste case that was handed to DestroyObstructBuilding
						// above.
						Singleton<GlobalDataManager>.I.m_CommonSaveData.SetTownBuildingHaveNum(target.Info.bId, count);

						// ナビメッシュ更新
						Singleton<PathFindingManager>.I.Scan();

						// Clearing the wait flag is the last step on success, after the nav mesh
						// scan.
						SetWaitRequest(false);
						break;
					default:
						Singleton<UIManager>.I.CommonUI.OpenDialog(
							Dialog.Type.YesNo,
							result.Error,
							(sel) =>
							{
								SetWaitRequest(false);
					
								// This is the same retry-or-Fatal choice as the other requests,
								// with bUseCrystal preserved for the retry.
								if(sel == Dialog.Result.Yes)
								{
									// もう一度リクエスト試行
									RequestServerConstructCompleteBuilding(target, bUseCrystal);
								}
									else
								{
									// 困った時はリセット
									SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
								}
					        });
							break;
				}
			});
	}

	/// <summary>
	/// 建築物を撤去を開始する
	/// </summary>
	/// <param name="target">対象建築物</param>
	public void RequestServerDestroyBuilding(Building target)
	{
		StartCoroutine(CoroutineRequestServerDestroyBuilding(target));
	}

	/// <summary>
	/// On success the building is switched into removal: isStartup is set, the Waste status and
	/// construction behaviour are applied, and production is reset. The server's record then
	/// replaces target.Info.
	/// </summary>
	private IEnumerator CoroutineRequestServerDestroyBuilding(Building target)
	{
		// デバッグ中は終了
		InRegulateUI();

		// 通信終了まで待つ
		yield return StartCoroutine(WaitForRequest());

		// 送信データチェック
		BuiltBuildingModel.RequestDestroyBuilding requestData = new BuiltBuildingModel.RequestDestroyBuilding();
		// Only the ubId is sent.
		requestData.ubId = target.Info.ubId;

		SetWaitRequest(true);

		Singleton<NetworkManager>.I.Request<BuiltBuildingModel.RequestDestroyBuilding, BuiltBuildingModel>(BuiltBuildingModel.RequestDestroyBuilding.path, requestData,
			(result) =>
			{
				// デバッグ中以外解除
				OutRegulateUI();

				switch(result.Error)
				{
					// Only Error.None counts as success here; there is no crystal-used case.
					case Error.None:

						// 撤去処理を開始する
						target.isStartup = true;

						// 生産残り時間をリセット
						target.Info.buildRestTime = string.Empty;

						// ステータスを変更( 再表示を促すためのフラグ処理  (TownBuildingController の Update で再表示する処理を回巡させておく) )
						target.Info.status = ( int )Refer.TownBuildingStatusType.Waste;

						// 振る舞い変更（死亡）
						target.OnConstruction(false);

						// 撤去開始した時には撤去する日付もセットされている
						target.ConstructStartTime  = result.result.updatedTime;

						// 生産物計算用データリセット
						target.ProductionStartTime = GetNowDateTime();
						// Production start time and value live on the Building itself, so they are
						// reset here independently of the Info record.
						target.ProductionValue = 0;

						// ターゲットに送信結果を反映
						target.Info = result.result;

						// From the line above on, target.Info is the response object. The
						// buildRestTime and status written earlier were set on the Info object it
						// replaced.
						Singleton<GlobalDataManager>.I.m_Player.status = result.result.userStatus;

						Singleton<GlobalDataManager>.I.SaveTownMissionAccessToken();

						// タウン情報更新
						Singleton<TownManager>.I.RefreshTownInfo();

						SetWaitRequest(false);
						break;
					default:

						Singleton<UIManager>.I.CommonUI.OpenDialog(
							Dialog.Type.YesNo,
							result.Error,
							(sel) =>
							{
								SetWaitRequest(false);
					
								if(sel == Dialog.Result.Yes)
								{
									// もう一度リクエスト試行
									RequestServerDestroyBuilding(target);
								}
									else
								{
									// 困った時はリセット
									SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
								}
					        });
							break;
				}
			});
	}

	/// <summary>
	/// 撤去処理を行う建築物を終了させ、リストから除外する
	/// </summary>
	/// <param name="target">対象建築物</param>
	public void DestroyObstructBuilding(Building target)
	{
		// Removal finishes inside a coroutine because of the one-second wait for the effect.
		StartCoroutine(CoroutineDestroyObstructBuilding(target));
	}

	/// <summary>
	/// Steps run in this order: drop the user building record, play the removal effect on the
	/// model, wait one second, then call DestroyBuilding. The construct-complete callback reaches
	/// this for buildings in Waste status.
	/// </summary>
	protected IEnumerator CoroutineDestroyObstructBuilding(Building target)
	{
		// プレイヤーの建築物データの対応したものを除外する
		int userCityBuildingArrIndex = Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.FindIndex(o => o.ubId == target.Info.ubId);
		// A missing record (-1) is skipped, so a second call for the same building removes nothing
		// more from the list.
		if(userCityBuildingArrIndex != -1) {
			Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.RemoveAt(userCityBuildingArrIndex);
		}

		// Create can return null. In that case no effect plays, but the wait and DestroyBuilding
		// still run.
		EffectController effect = Singleton<EffectManager>.I.Create(EffectManager.Effect.DestroyObstruct, target.transform);
		if (effect != null) {
			// The effect is created under target.transform, then re-parented and positioned onto
			// the model object.
			effect.Parent= target.ModelObject.transform;
			effect.Position = target.ModelObject.transform.position;
			effect.PlayDefault();
		}

		// Gives the effect one second before the building is destroyed.
		yield return new WaitForSeconds(1f);
		
		DestroyBuilding(target);
	}

	/// <summary>
	/// .建築物を資材にもどす　クリスタル建築用
	/// </summary>
	/// <param name="target">対象建築物</param>
	public void RequestServerConstructCancelBuilding(Building target)
	{
		StartCoroutine(CoroutineRequestServerConstructCancelBuilding(target));
	}

	/// <summary>
	/// Cancels a pending removal or construction. A Waste building simply returns to Complecated.
	/// Otherwise Level drops by one: above 0 the building reverts to that level's model, and at 0
	/// it is removed along with its carpenter character.
	/// </summary>
	private IEnumerator CoroutineRequestServerConstructCancelBuilding(Building target)
	{
		// デバッグ中は終了
		InRegulateUI();

		// 通信終了まで待つ
		yield return StartCoroutine(WaitForRequest());

		// 送信データチェック
		TownCancelModel.RequestCancel requestData = new TownCancelModel.RequestCancel();
		// Only the ubId is sent.
		requestData.ubId = target.Info.ubId;

		SetWaitRequest(true);

		Singleton<NetworkManager>.I.Request<TownCancelModel.RequestCancel, TownCancelModel>(TownCancelModel.RequestCancel.path, requestData,
			(result) =>
			{
				// デバッグ中以外解除
				OutRegulateUI();

				switch(result.Error)
				{
					case Error.None:

						// 建築物の資材カウント.
						// target.buildRestTimeには、加速してキャンセルした場合などに値が残っていることがあるので、
						// 返却時には0で上書きしておく。
						target.Info.buildRestTime = string.Empty;
						// Hides the progress display in the same step that clears the remaining
						// time.
						target.ProgressObject.SetActive(false);

						// 建築物のフォーカスクリア
						Singleton<TownManager>.I.CancelSelectBuilding(target);

						// ユーザーのステータス更新
						Singleton<GlobalDataManager>.I.m_Player.status = result.result.userStatus;

						// Saved right after the status is replaced, as in the other success
						// branches.
						Singleton<GlobalDataManager>.I.SaveTownMissionAccessToken();

						// タウン情報更新
						Singleton<TownManager>.I.RefreshTownInfo();

						// Clears isStartup, undoing what the removal request sets to true.
						target.isStartup = false;
						// 振る舞い変更（死亡）
						target.OnIdle();

						// Waste means the pending action was a removal, so only the status is
						// restored and Level stays as it is.
						if( target.Info.status == ( int )Refer.TownBuildingStatusType.Waste ) {
							// 撤去の場合はステータスを戻す
							target.Info.status = ( int )Refer.TownBuildingStatusType.Complecated;
						}
						else {
							//現在建築物の表示レベル
							target.Level -= 1;
							
							//二つ以上あるものについてはキャンセルは返金のみとする
							if ( 0 < target.Level ) {

								//プレイヤーの建築物データの対応したものを書き換え
								int userCityBuildingArrIndex = Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.FindIndex(o => o.ubId == target.Info.ubId);
								// This branch is reached only while Level is still above 0 after
								// the decrement. For example, cancelling a level 3 upgrade leaves
								// Level 2, and bLevel is lowered on the list entry and on
								// target.Info.
								if(userCityBuildingArrIndex != -1) {
									Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr[userCityBuildingArrIndex].bLevel--;
								}

								target.Info.bLevel--;
								target.Info.status = ( int )Refer.TownBuildingStatusType.Complecated;

								// 表示モデルを変更する
								BuildingModel.BuildingInfo levelInfo = target.Data.cityBuildlingLevelMasterArr.Find(o => o.bLevel == target.Level);
								// The model for the new Level loads asynchronously. The carpenter
								// is sent back and detached only in the load callback, once the
								// model is ready.
								target.CreateModelObjectAsync(levelInfo.GetModelId(Data.shipThemeOrder), true, (retObj)=>{
									TownCarpenterController carpenter = (TownCarpenterController)target.Character.controller;
									carpenter.ReturnBackCityBase();
									target.SetCharacter(null);
								});
								
								//建物アクション開始処理
								target.UpdateBuildingActionInfo();
							}
							else {
								
								//プレイヤーの建築物データの対応したものを除外する
								int userCityBuildingArrIndex = Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.FindIndex(o => o.ubId == target.Info.ubId);
								// The saved per-bId count is refreshed only when a record was
								// actually removed from the list.
								if(userCityBuildingArrIndex != -1) {
									Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.RemoveAt(userCityBuildingArrIndex);

									// プレイヤーの建てた建物の再生成
									int count = Singleton<TownManager>.I.GetBuildingCount(target.Info.bId);
									Singleton<GlobalDataManager>.I.m_CommonSaveData.SetTownBuildingHaveNum(target.Info.bId, count);
								}
								
								//タウン内のキャラクターを破棄する
								DestroyBuilding(target);

								// FirstExplorerは建築物のDestroyから呼び出されるが、建築君にはそういったイベントがなく
								// また、キャラクターが１つしか出現しない特別仕様のため、ここで終了を建築物側とキャラクター側にそれぞれ通知する
								TownCarpenterController carpenter = (TownCarpenterController)target.Character.controller;
								carpenter.ReturnBackCityBase();
								target.SetCharacter(null);
							}
						}

						// ナビメッシュ更新
						Singleton<PathFindingManager>.I.Scan();

						// Both the Waste branch and the level branch end here, with a nav mesh
						// scan followed by clearing the wait flag.
						SetWaitRequest(false);
						break;
					default:

						Singleton<UIManager>.I.CommonUI.OpenDialog(
							Dialog.Type.YesNo,
							result.Error,
							(sel) =>
							{
								SetWaitRequest(false);
					
								if(sel == Dialog.Result.Yes)
								{
									// もう一度リクエスト試行
									RequestServerConstructCancelBuilding(target);
								}
									else
								{
									// 困った時はリセット
									SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
								}
					        });
							break;
				}
			});
	}

	/// <summary>
	/// 建築物を倉庫にもどす
	/// </summary>
	/// <param name="target">対象建築物</param>
	public void RequestServerStorageBuilding(Building target)
	{
		StartCoroutine(CoroutineRequestServerStorageBuilding(target));
	}

	/// <summary>
	/// 建築物の回転
	/// </summary>
	/// <param name="target">対象建築物</param>
	public void RequestServerRotateBuilding(Building target, int directionType)
	{
		// directionType is forwarded unchanged and becomes target.Info.rotation only after the
		// server accepts it.
		StartCoroutine(CoroutineRequestServerRotateBuilding(target, directionType));
	}

	/// <summary>
	/// The rotation request uses list fields holding a single building. The local rotation is
	/// committed only on success.
	/// </summary>
	private IEnumerator CoroutineRequestServerRotateBuilding(Building target, int directionType)
	{
		// デバッグ中は終了
		InRegulateUI();

		// 通信終了まで待つ
		yield return StartCoroutine(WaitForRequest());

		// 送信データチェック
		SetWaitRequest(true);

		TownRotateModel.Request requestData = new TownRotateModel.Request();
		// ubId and rotation are parallel lists, so entry 0 of each belongs to the same building.
		requestData.ubId.Add(target.Info.ubId);
		requestData.rotation.Add(directionType);

		SetWaitRequest(true);

		Singleton<NetworkManager>.I.Request<TownRotateModel.Request, TownRotateModel>(TownRotateModel.Request.path, requestData,
			(result) =>
			{
				// デバッグ中以外解除
				OutRegulateUI();

				switch(result.Error)
				{
					case Error.None:

						// Local state changes only on success; on failure target.Info.rotation
						// keeps its old value.
						target.Info.rotation = directionType;
						// IsUpdateDirectionType is cleared only once the server has confirmed the
						// new rotation.
						target.IsUpdateDirectionType = false;

						SetWaitRequest(false);
						break;
					default:
						Singleton<UIManager>.I.CommonUI.OpenDialog(
							Dialog.Type.YesNo,
							result.Error,
							(sel) =>
							{
								SetWaitRequest(false);
					
								if(sel == Dialog.Result.Yes)
								{
									// もう一度リクエスト試行
									RequestServerRotateBuilding(target, directionType);
								}
									else
								{
									// 困った時はリセット
									SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
								}
					        });
							break;
				}
			});	
	}

	/// <summary>
	/// 建築物の移動	倉庫から出す場合は isStorage にfalse以外を指定し
	///              出した位置の建築物を移動させる場合は isStorage に falseを指定する
	/// </summary>
	/// <param name="target">対象建築物</param>
	/// <param name="isStorage">倉庫出しかどうか</param>
	public void RequestServerMoveBuilding(Building target, bool isStorage)
	{
		// isStorage true places a building out of storage; false moves a building that is already
		// placed.
		StartCoroutine(CoroutineRequestServerMoveBuilding(target, isStorage));
	}

	/// <summary>
	/// For storage placement the request also carries bId, bLevel and the stored count. On success
	/// the storage entry is reduced or removed, and the building is added to the user list if it is
	/// missing.
	/// </summary>
	private IEnumerator CoroutineRequestServerMoveBuilding(Building target, bool isStorage)
	{
		// デバッグ中は終了
		InRegulateUI();

		// 通信終了まで待つ
		yield return StartCoroutine(WaitForRequest());

		// 送信データチェック
		TownMoveModel.RequestMoveBuilding requestData = new TownMoveModel.RequestMoveBuilding();
		requestData.ubId = target.Info.ubId;
		requestData.posX = target.PosX;
		requestData.posZ = target.PosZ;

		// Only storage placement sends bId, bLevel and num.
		if(isStorage){
			requestData.bId = target.Info.bId;
			requestData.bLevel = target.Info.bLevel;

			//倉庫内にあるかどうか
			TownModel.KeepInfo keepInfo = Singleton<GlobalDataManager>.I.m_Player.town.keepList.Find(o => o.bId == target.Info.bId && o.bLevel == target.Info.bLevel);
			// If no storage entry matches both bId and bLevel, num keeps the request object's
			// default value.
			if(keepInfo != null){
				requestData.num = keepInfo.num;
			}
		}

		SetWaitRequest(true);

		Singleton<NetworkManager>.I.Request<TownMoveModel.RequestMoveBuilding, TownMoveModel>(TownMoveModel.RequestMoveBuilding.path, requestData,
			(result) =>
			{
				// デバッグ中以外解除
				OutRegulateUI();

				switch(result.Error)
				{
					case Error.None:

						// The placement sound plays first, before any state is updated.
						Singleton<SoundManager>.I.Play(SoundManager.SE.buildset);

						// ユーザーのステータス更新
						Singleton<GlobalDataManager>.I.m_Player.status = result.result.userStatus;

						Singleton<GlobalDataManager>.I.SaveTownMissionAccessToken();

						// addParameter is copied from the response, as in the construct-complete
						// request.
						Singleton<GlobalDataManager>.I.m_Player.addParameter = result.result.addParameter;

						// カードの情報更新
						foreach (CardModel.Param card in result.result.cards)
						{
						    SyncCardInfo(card);
						}

						// タウン情報更新
						Singleton<TownManager>.I.RefreshTownInfo();

						//倉庫出しの場合の生産物リセット
						if(isStorage){
							// Placement from storage restarts production at the current time with
							// zero value and resets direction and rotation. target.Info is then
							// replaced by the server's buildingInfo, whose own rotation takes
							// over.
							target.ProductionStartTime = GetNowDateTime();
							target.ProductionValue = 0;
							target.DirectionType = Refer.TownDirectionType.Type0;
							target.Info.rotation = 0;
							target.Info = result.result.buildingInfo;

							//プレイヤーの倉庫データの対象建築物を抜く
							TownModel.KeepInfo keepInfo = Singleton<GlobalDataManager>.I.m_Player.town.keepList.Find(o => o.bId == target.Info.bId && o.bLevel == target.Info.bLevel);
							// The entry is looked up again using the new Info's bId and bLevel. A
							// positive buildingRestNum becomes the new count, for example 3
							// stored, 1 placed and 2 returned; 0 or below removes the entry.
							if(keepInfo != null){
								if(0 < result.result.buildingRestNum){
									keepInfo.num = result.result.buildingRestNum;
								}else{
									Singleton<GlobalDataManager>.I.m_Player.town.keepList.Remove(keepInfo);
								}
							}

							//プレイヤーの建築物データの対応したものを追加する
							if(Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.Find(o => o.ubId == target.Info.ubId) == null){
								// Added only when no record with this ubId is listed, so a
								// repeated placement does not create a duplicate.
								Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.Add(target.Info);
							}
						}

						// ステータスを変更( 再表示を促すためのフラグ処理 )
						target.Info.status = ( int )Refer.TownBuildingStatusType.Complecated;

						//プレイヤーの建築物データの対応したものを書き換え
						int userCityBuildingArrIndex = Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.FindIndex(o => o.ubId == target.Info.ubId);
						// This runs for both storage placement and plain moves; in the storage
						// case the entry may have been added just above.
						Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr[userCityBuildingArrIndex].status = 1;
						
						// ナビメッシュ更新
						Singleton<PathFindingManager>.I.Scan();

						SetWaitRequest(false);
						break;
					default:
						Singleton<UIManager>.I.CommonUI.OpenDialog(
							Dialog.Type.YesNo,
							result.Error,
							(sel) =>
							{
								SetWaitRequest(false);
					
								if(sel == Dialog.Result.Yes)
								{
									// もう一度リクエスト試行
									RequestServerMoveBuilding(target, isStorage);
								}
									else
								{
									// 困った時はリセット
									SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
								}
					        });
							break;
				}
			});
	}

	/// <summary>
	/// 城の収集の獲得
	/// </summary>
	/// <param name="target">対象建築物</param>
	public void RequestGetGoldValue(Building target)
	{
		// spendTime and the production value are cleared immediately, before any network call.
		// Only the ubId is queued, and CoroutineRequestQueueGetGoldValue sends the queue later as
		// one batch.
		target.Info.spendTime = string.Empty;	// 取得したら残り時間だけを消しておき、収集中のアクションを開始する
		target.ProductionValue = 0;
		StartCoroutine(CoroutineAddRequestGetGoldValue(target.Info.ubId));
	}

	/// <summary>
	/// Sends a get-gold request for one building. On success, production restarts at the current
	/// time with zero value, and spendTime becomes the zero TimeSpan text.
	/// </summary>
	private IEnumerator CoroutineRequestGetGoldValue(Building target)
	{
		// デバッグ中は終了
		InRegulateUI();

		// 通信終了まで待つ
		yield return StartCoroutine(WaitForRequest());

		// 送信データチェック
		TownGetGoldModel.RequestGetGold requestData = new TownGetGoldModel.RequestGetGold();
		requestData.ubId = target.Info.ubId;

		SetWaitRequest(true);

		Singleton<NetworkManager>.I.Request<TownGetGoldModel.RequestGetGold, TownGetGoldModel>(TownGetGoldModel.RequestGetGold.path, requestData,
			(result) =>
			{
				// デバッグ中以外解除
				OutRegulateUI();

				switch(result.Error)
				{
					case Error.None:

						// ユーザーのステータス更新
						Singleton<GlobalDataManager>.I.m_Player.status = result.result.userStatus;

						Singleton<GlobalDataManager>.I.SaveTownMissionAccessToken();

						//（領収書）生産の開始日時と値をリセット
						target.ProductionStartTime = GetNowDateTime();
						target.ProductionValue = 0;
						target.Info.spendTime = new System.TimeSpan().ToString();

						// タウン情報更新
						Singleton<TownManager>.I.RefreshTownInfo();

						SetWaitRequest(false);
						break;
					default:
						Singleton<UIManager>.I.CommonUI.OpenDialog(
							Dialog.Type.YesNo,
							result.Error,
							(sel) =>
							{
								SetWaitRequest(false);
					
								// Yes calls RequestGetGoldValue, which queues the ubId for the
								// batch request rather than rerunning this coroutine.
								if(sel == Dialog.Result.Yes)
								{
									// もう一度リクエスト試行
									RequestGetGoldValue(target);
								}
									else
								{
									// 困った時はリセット
									SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
								}
					        });
							break;
				}
			});
	}

	#endregion

	// ------------------------------------------------------------------------
	// 収集

	/// <summary>
	/// キューイングした挨拶所得情報一括通信のキューイング処理.
	/// </summary>
	/// <param name="ubId">対象建築物</param>
	private IEnumerator CoroutineAddRequestGetGoldValue(int ubId)
	{
		while(bQueueGetGoldRequest) yield return new WaitForEndOfFrame();
		// The loop above holds each new entry back, frame by frame, while bQueueGetGoldRequest is
		// set, so ids are never added to a batch in flight. Each tap also resets this countdown to
		// 1.0.
		queueRequestGetGoldRemainingTime = 1.0f;	// １秒マジックナンバーだけど責任持ちたくないので連打された時の値ですということにする.
		// Duplicates are not filtered, so tapping the same building twice adds its ubId twice.
		queueRequestGetGoldValue.Add(ubId);
	}

	/// <summary>
	/// キューイングした挨拶所得情報一括通信のキックオフ.
	/// </summary>
	public void RequestQueueGetGoldValue()
	{
		StartCoroutine(CoroutineRequestQueueGetGoldValue());
	}

	/// <summary>
	/// キューイングした挨拶所得情報一括通信のコルーチン.
	/// </summary>
	/// <returns>The coroutine request queue get gold value.</returns>
	public IEnumerator CoroutineRequestQueueGetGoldValue()
	{
		// The flag is raised before waiting so that new taps stay out of the queue. It is cleared
		// with the queue on success, stays set on a Yes retry, and is cleared on No before the
		// Fatal scene change.
		bQueueGetGoldRequest = true;

		// 通信中でないことを確認してから、処理を行う.
		yield return StartCoroutine(WaitForRequest());

		SetWaitRequest(true);

		TownGetGoldsModel.RequestGetGolds	requestData = new TownGetGoldsModel.RequestGetGolds();
		// The queued ids are copied in order, duplicates included.
		foreach(int ubId in queueRequestGetGoldValue){
			requestData.ubIds.Add(ubId);
		}

		// Unlike the other requests, this one yields on RequestCoroutine and handles the result
		// after it returns, not inside a callback.
		TownGetGoldsModel resultData = null;
		yield return StartCoroutine
			(Singleton<NetworkManager>.I.RequestCoroutine<TownGetGoldsModel.RequestGetGolds, TownGetGoldsModel>
			 (TownGetGoldsModel.RequestGetGolds.path, requestData, (result) => { resultData = result; } ));

		// resultData is set inside the callback, so this relies on RequestCoroutine having called
		// it before it finishes. Otherwise resultData is still null here.
		switch(resultData.Error)
		{
			case Error.None:

				// ユーザーのステータス更新
				Singleton<GlobalDataManager>.I.m_Player.status = resultData.result.userStatus;

				Singleton<GlobalDataManager>.I.SaveTownMissionAccessToken();

				//（領収書収集日時を発送日にリセット.
				foreach(int ubId in queueRequestGetGoldValue){
					// Ids are matched against the buildings list, and any id without a building is
					// skipped.
					Building target = buildings.Find(o => o.Info.ubId == ubId);
					if(null != target) {
						target.ProductionStartTime = GetNowDateTime();
						target.ProductionValue = 0;
						target.Info.spendTime = new System.TimeSpan().ToString();
					}
				}

				// タウン情報更新
				Singleton<TownManager>.I.RefreshTownInfo();

				// The queue is cleared only on success, so a retry resends the same ids.
				queueRequestGetGoldValue.Clear();
				queueRequestGetGoldRemainingTime = 0.0f;
				bQueueGetGoldRequest = false;
				SetWaitRequest(false);
				break;
			default:
				Singleton<UIManager>.I.CommonUI.OpenDialog(
					Dialog.Type.YesNo,
					resultData.Error,
					(sel) =>
					{
						// A Yes retry keeps the queue and the flag as they are, and
						// RequestQueueGetGoldValue then sends the same batch again.
						SetWaitRequest(false);
			
						if(sel == Dialog.Result.Yes)
						{
							// もう一度リクエスト試行
							RequestQueueGetGoldValue();
						}
							else
						{
							bQueueGetGoldRequest = false;

							// 困った時はリセット
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
			        });
					break;
		}
	}

	// ------------------------------------------------------------------------
	// 挨拶

	/// <summary>
	/// 挨拶
	/// </summary>
	/// <param name="chara">挨拶キャラ</param>
	public void RequestGreet(TownCharacter chara)
	{
		StartCoroutine(CoroutineRequestGreet(chara));
	}

	/// <summary>
	/// 挨拶
	/// </summary>
	/// <param name="chara">挨拶キャラ</param>
	/// <returns></returns>
	public IEnumerator CoroutineRequestGreet(TownCharacter chara)
	{
		// While bGreetRequest is set, a second greeting started during the first does nothing.
		if(bGreetRequest == false)
		{
			bGreetRequest = true;

			InRegulateUI();

			bool bRequest = true;
			// The completion callback clears bRequest. The walk card flag below is set without
			// waiting for it.
			RequestCharaGreet(chara, () => { bRequest = false; });

			TownModel.WalkCardInfo walkCard = Data.walkCardArr.Find(o => o.UcId == chara.Card.UcId);
			if(null != walkCard)
			{
				// Marks the walking card as greeted locally, whether or not the server request has
				// finished.
				walkCard.greetFlag = 1;
			}
			
			// Waits, checking once per frame, until the greet request has completed and the
			// love-up playback has ended.
			while(bRequest || chara.IsPlayLoveup){
				yield return new WaitForEndOfFrame();
			}

			//挨拶イベント（talkeventNameのflagをチェック）
			if ( chara.Card.talkEventName0Status == (int)Refer.TalkEvent.Open ||
                 chara.Card.talkEventName1Status == (int)Refer.TalkEvent.Open ||
                 chara.Card.talkEventName2Status == (int)Refer.TalkEvent.Open ||
                 chara.Card.talkEventName3Status == (int)Refer.TalkEvent.Open ||
                 chara.Card.talkEventName4Status == (int)Refer.TalkEvent.Open ||
                 chara.Card.talkEventName6Status == (int)Refer.TalkEvent.Open ) {
					// TalkEvent runs if any of the checked statuses is Open; the checked slots are
					// 0 to 4 and 6.
					chara.TalkEvent();
			}

			// The UI lock and bGreetRequest are released only after the talk event call.
			OutRegulateUI();
			bGreetRequest = false;
		}
	}

	private void RequestCharaGreet(TownCharacter chara, Action onComplete)
	{
		StartCoroutine(CoroutineRequestCharaGreet(chara, onComplete));
	}

	/// <summary>
	/// 挨拶イベント終了報告
	/// </summary>
	/// <param name="chara">対象キャラ</param>
	public void RequestTalkEnd(TownCharacter chara)
	{
		StartCoroutine(CoroutineRequestTalkEnd(chara));
	}

	// ------------------------------------------------------------------------

	/// <summary>
	/// 覚醒イベント
	/// </summary>
	/// <param name="chara">聞き込みキャラ</param>
	public void AwakeEvent(
		TownCharacter chara)
	{
		// Thinking is stopped and the citizen idled before the gift menu opens. Cancel and item
		// shortage resume thinking right away, while the awake paths resume it in the request's
		// completion callback.
		TownCitizenController controller = chara.GetComponent<TownCitizenController>();
		controller.SetStopThinking(true);
		chara.Idle();

		TownModel.WalkCardInfo walkInfo = Singleton<TownManager>.I.Data.walkCardArr.Find(o => o.UcId == chara.Card.UcId);
		// A character with no matching walk card sends the game to the Fatal scene, and thinking
		// is not resumed.
		if(null == walkInfo) { SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal); return; }
		// evolveFlag2 selects costs2 here and SecondAwake as the gift type below.
		List<TownModel.EvoluCosts> awakeCost = (walkInfo.evolveFlag2)? walkInfo.costs2 : walkInfo.costs;	// 第２進化か否か。

		// ギフトメニューを起動して、メニュー操作を待つ。
		UI_GiftMenu.GiftType giftType = (walkInfo.evolveFlag2)? UI_GiftMenu.GiftType.SecondAwake : UI_GiftMenu.GiftType.FirstAwake;
		// ret false means the menu was dismissed without confirming.
		Singleton<TownManager>.I.GiftMenu.Open( chara.Card.name, awakeCost, (ret) => {
			if( false == ret ) {
				controller.SetStopThinking(false);
				chara.Card.awakeFlag = 0;	// 取り止めたので、起こしたそれを無かったことにする。

			}
			else {
				// 進化に必要なアイテムが所持アイテムであるかを確認。
				bool bExist = true;
				// Each cost needs a stock item with the same iId and at least cost.num of it. For
				// example, a cost of 3 against 2 in stock, or no stock entry at all, sets bExist
				// false and stops the loop.
				foreach(TownModel.EvoluCosts cost in awakeCost) {
					var item = Singleton<GlobalDataManager>.I.m_Player.stockItems.Find(o => o.iId == cost.iId);
					if( true == (item == null || item.num < cost.num)) {
						bExist = false;
						break;
					}
				}

				if( false == bExist ) {
					Singleton<UIManager>.I.CommonUI.OpenDialog (
						Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_ITEM_SHORTAGE), null);
					// After the shortage dialog, awakeFlag is reset just as on cancel.
					controller.SetStopThinking(false);
					chara.Card.awakeFlag = 0;	// 取り止めたので、起こしたそれを無かったことにする。
				}
				else {
					// 覚醒　進化を行う
					int beforeRarity = chara.Card.rarity;

					if( walkInfo.evolveFlag2 ) {
						// chara.Card is read into cardBefore before the request is sent, and that
						// reference is what StartCharaSecondEvolu receives.
						CardModel.Param cardBefore = chara.Card ;

						// 通信。
						RequestAwake (chara, () => { 
							StartCharaSecondEvolu(cardBefore) ;
							controller.SetStopThinking(false);
							} 
						);
					}
					else {
						RequestAwake (chara, () => { 
							// chara.Card.cId is read when the callback runs, after the request,
							// while beforeRarity was read before it.
							StartCharaEvolu ( chara.Card.cId, beforeRarity ) ;
							controller.SetStopThinking(false);
							} 
						);
					}
				}
			}
		}, giftType);
	}

	// 通信処理を開始する。
	// 通信終了時に実行したいものを onComplete に設定する。
	private void RequestAwake(TownCharacter chara, Action onComplete)
	{
		// onComplete is handed to the request coroutine; in AwakeEvent it starts the evolution
		// acting and resumes the citizen's thinking.
		StartCoroutine(CoroutineRequestAwake(chara, onComplete));
	}

	/// <summary>
	/// ショップの一覧情報会モデルから取得する.
	/// </summary>
	public void RequestShopList(Action<TownShopModel.Param>	onComplete)
	{
		// onComplete is passed through to CoroutineRequestShopList, which hands the shop list
		// param to it.
		StartCoroutine(CoroutineRequestShopList(onComplete));
	}
}
