/*
 * Declares the town's enums and the coroutines that change player data during town sequences.
 * ActionBuilding instantiates buildings, loads their prefabs in one batch and builds their models,
 * then hands back a map keyed by ubId. The four request coroutines share one pattern: show the
 * regulate UI, wait for any pending request, set the wait flag and send the request. In the
 * callback they either copy the server result into GlobalDataManager and TownManager data and
 * clear the flag, or open a Yes/No dialog. That dialog clears the flag, then either restarts the
 * same coroutine or moves to the Fatal out-game scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

using App.Network;

public partial class TownManager : Singleton<TownManager>
{
	/// <summary>
	/// In each enum here Max follows the real entries, so its value is their count; Building 0
	/// through Character 4 make Max 5.
	/// </summary>
	private enum ColorIndex : int
	{
		Building = 0,
		Sky,
		Ship,
		Field,
		
		Character,
		
		Max,
	}
	
	public enum ActionMode : int
	{
		None = 0,
		InAjitoMove,
		InBathMove,
		
		Max,
	}

	/// <summary>
	/// 建物のModelサイズ
	/// </summary>
	public enum BuildingModelSize : int
	{
		Size1x1 = 0,
		Size2x2,
		Size3x2,
		Size3x3,
		Size4x3,
		Size4x4,

		Max,
	}

	/// <summary>
	/// 本拠内での移動指定(遷移後に処理)
	/// </summary>
	public enum InHouseMoveParam : int
	{
		None = 0,		// 何もしない
		Town,			// 本拠シーン

		Max,
	}

	/// <summary>
	/// 町の変化要素.
	/// </summary>
	public enum StateID : int
	{
		Setup = 0,				///< 生成.
		Idle,					///< 放浪待機状態.
		Walking,				///< 放浪移動状態.
		ActionMove,				///< わんすけの誘導移動状態.
		Cleanup,				///< 破棄.
		InTheBath,				///< お風呂に入っている状態.
		AppearEvent,			// カードイベント中.
		ExploreMove,			// 探検移動
		ExploreAppear,			// 探検カードイベント中.

		Max,
	}

	public enum NextScene : int
	{
		OutGame = 0,		//アウトゲームへ
		Odekake,			//おでかけへ
		ResetSaveData,		//初期化

		Max,
	}
}

/// <summary>
/// 町の処理内容.
/// </summary>
/// <remarks>
/// シーケンスの過程において、データ変化が必要な処理を司る.
///
/// </remarks>
public partial class TownManager
{

	/// <summary>
	/// アイテムを設置し、更に状態を反映.
	/// </summary>
	/// <param name="buildParams">設置する建物群.</param>
	IEnumerator ActionBuilding(Dictionary<TownModel.BuiltBuildingInfo, BuildingModel.Param> buildParams, Action<Dictionary<int,Building>> onComplete)
	{
		// Keyed by ubId, so two entries in buildParams with the same ubId make Dictionary.Add
		// throw; modelNameMap below shares these keys.
		Dictionary<int, Building> buildings = new Dictionary<int, Building>();
		Dictionary<int, string> modelNameMap = new Dictionary<int, string>();
		List<string>			assetFilePathList = new List<string>();
		{
			// Each building is created and also appended to this.Buildings, while its prefab path
			// is gathered so all models can be loaded in one batch after the loop.
			foreach(var p in buildParams){
				var bInfo = p.Key;
				var param = p.Value;
				Building building = this.InstantiateBuilding(bInfo, param);
				this.Buildings.Add(building);
				
				buildings.Add(bInfo.ubId, building);
				
				// get model id.
				BuildingModel.BuildingInfo buildingInfo = param.cityBuildlingLevelMasterArr.Find((o) => { return o.bLevel == bInfo.bLevel; });
				// The model id is chosen from the level entry that matches bInfo.bLevel, using
				// this.Data.shipThemeOrder.
				string modelId = buildingInfo.GetModelId(this.Data.shipThemeOrder);
				assetFilePathList.Add(GetPrefabPath(modelId));
				modelNameMap.Add(bInfo.ubId, modelId);
			}
		}

		// Each nested coroutine finishes before the next line runs: action info is updated first,
		// then all gathered prefab paths load, and only then are models created from them.
		yield return StartCoroutine(Building.UpdateBuildingActionInfo(new List<Building>(buildings.Values)));

		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(assetFilePathList, this));
		
		// model load.
		foreach(var item in modelNameMap){
			int ubId = item.Key;
			string modelId = item.Value;

			// modelNameMap was filled with the same ubIds as buildings, so this lookup always
			// finds an entry.
			buildings[ubId].CreateModelObject(modelId);
		}
		
		// The callback receives only the buildings made by this call, whereas this.Buildings keeps
		// every instantiated one.
		if(onComplete != null) {
			onComplete(buildings);
		}
	}

	private IEnumerator CoroutineRequestServerStorageBuilding(Building target)
	{
		TownStorageModel.RequestStorageBuilding param = new TownStorageModel.RequestStorageBuilding();
		{
			param.ubId		= target.Info.ubId;
		}

		// 処理中画面開始
		this.InRegulateUI();
		yield return StartCoroutine(WaitForRequest());

		// The flag is set only after WaitForRequest returns and is cleared on success or once the
		// error dialog is answered, so a retry coroutine can set it again.
		this.SetWaitRequest(true);

		Singleton<NetworkManager>.I.Request<TownStorageModel.RequestStorageBuilding, TownStorageModel>(
			TownStorageModel.RequestStorageBuilding.path,
			param,
			(TownStorageModel result)=> {
				// 処理中画面終了
				this.OutRegulateUI();
				
				App.Network.Error error = result.Error;
				if( error == App.Network.Error.None )
				{// API叩いて成功
					
					// 情報を更新
					Singleton<GlobalDataManager>.I.m_Player.status = result.result.userStatus;
					Singleton<GlobalDataManager>.I.m_Player.addParameter = result.result.addParameter;
					Singleton<GlobalDataManager>.I.SaveTownMissionAccessToken();
					Singleton<TownManager>.I.RefreshTownInfo();

					foreach(var card in result.result.cards)
					{
						this.SyncCardInfo(card);
					}

					// Stored buildings are counted per bId and bLevel pair: a match adds one, a
					// new pair starts at 1 and the list is re-sorted by bId then bLevel, e.g.
					// storing (3,2) into [(3,1),(5,2)] gives [(3,1),(3,2),(5,2)].
					TownModel.KeepInfo info = Singleton<GlobalDataManager>.I.m_Player.town.keepList.Find((TownModel.KeepInfo o)=>{ return o.bId == target.Info.bId && o.bLevel == target.Info.bLevel; });
					if(info != null) {
						info.num++;
					} else {
						info = new TownModel.KeepInfo();
						info.bId	= target.Info.bId;
						info.bLevel	= target.Info.bLevel;
						info.num	= 1;
						Singleton<GlobalDataManager>.I.m_Player.town.keepList.Add(info);
						Singleton<GlobalDataManager>.I.m_Player.town.keepList.Sort((a, b)=>{ if(a.bId != b.bId) return a.bId - b.bId; return a.bLevel - b.bLevel; });
					}

					// シーン上の建物を消す
					{
						// The built entry is removed by ubId; if none matches, the list is left
						// unchanged.
						int idx = Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.FindIndex((TownModel.BuiltBuildingInfo o)=>{ return o.ubId == target.Info.ubId; });
						if(idx != -1) {
							Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.RemoveAt(idx);
						}
					}

					// 建物情報
					target.Info.status = (int)BuildingModel.Status.Keep;

					// 経路探索データを更新
					Singleton<PathFindingManager>.I.Scan();

					SetWaitRequest(false);

				}else {
				// API叩いてエラー

					/// 「もう一度お試しください」のダイアログ
					UIManager.I.CommonUI.OpenDialog(
							Dialog.Type.YesNo,
							result.Error,
							(Dialog.Result sel)=> {
								SetWaitRequest(false);

								if( sel == Dialog.Result.Yes )
								{// リトライ
									StartCoroutine(CoroutineRequestServerStorageBuilding(target));
								}else {
									SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
								}
							});
					
				}
		});

		// This call sits outside the response callback, so the building is removed from the scene
		// right after the request is issued, whatever the result; a retry still sends target's
		// stored ubId.
		this.DestroyBuilding(target);
	}

	private IEnumerator CoroutineRequestCharaGreet(TownCharacter chara, System.Action onComplete)
	{
		TownCitizenGreetModel.RequestGreet param = new TownCitizenGreetModel.RequestGreet();
		{
			param.ucId		= chara.Card.ucId;
		}

		// 処理中画面開始
		this.InRegulateUI();
		yield return StartCoroutine(WaitForRequest());

		this.SetWaitRequest(true);

		Singleton<NetworkManager>.I.Request<TownCitizenGreetModel.RequestGreet, TownCitizenGreetModel>(
			TownCitizenGreetModel.RequestGreet.path,
			param,
			(TownCitizenGreetModel ret)=> {
				// 処理中画面終了
				this.OutRegulateUI();

				App.Network.Error error = ret.Error;
				if( error == App.Network.Error.None )
				{// API叩いて成功
					int idx = 0;
					{
						// The returned card replaces the copy in stockCards and in every deck unit
						// holding the same UcId, then chara.Card, so all three stay in step; a
						// list without that card is left as is.
						idx = Singleton<GlobalDataManager>.I.m_Player.stockCards.FindIndex((CardModel.Param o)=>{ return o.UcId == chara.Card.UcId; });
						if(idx != -1)
							Singleton<GlobalDataManager>.I.m_Player.stockCards[idx] = ret.result.card;

						foreach(DeckModel.Param deck in Singleton<GlobalDataManager>.I.m_Player.decks)
						{
							idx = deck.units.FindIndex((UnitModel.Param o)=>{ return o.Card.UcId == chara.Card.UcId; });
							if(idx != -1)
								deck.units[idx].Card = ret.result.card;
						}
					}

					chara.Card = ret.result.card;
					NetworkNative.unlockAchievements(ret.result.achievements);

					// onComplete runs before the wait flag is cleared.
					if(onComplete != null) {
						onComplete();
					}
					
					this.SetWaitRequest(false);
					
				}else {
				// API叩いてエラー

					/// 「もう一度お試しください」のダイアログ
					UIManager.I.CommonUI.OpenDialog(
							Dialog.Type.YesNo,
							ret.Error,
							(Dialog.Result sel)=> {
								this.SetWaitRequest(false);
								
								if( sel == Dialog.Result.Yes )
								{// リトライ
									StartCoroutine(CoroutineRequestCharaGreet(chara, onComplete));
								}else {
									SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
								}
							});
					
				}
		});
	}

	private IEnumerator CoroutineRequestTalkEnd(TownCharacter chara)
	{
		TownCitizenGreetModel.RequestTalkEventEnd param = new TownCitizenGreetModel.RequestTalkEventEnd();
		{
			param.ucId		= chara.Card.ucId;
		}

		// 処理中画面開始
		this.InRegulateUI();
		yield return StartCoroutine(WaitForRequest());
		
		this.SetWaitRequest(true);

		Singleton<NetworkManager>.I.Request<TownCitizenGreetModel.RequestTalkEventEnd, TownCitizenGreetModel>(
			TownCitizenGreetModel.RequestTalkEventEnd.path,
			param,
			(TownCitizenGreetModel ret)=> {
				
				// 処理中画面終了
				this.OutRegulateUI();	
				
				App.Network.Error error = ret.Error;
				if( error == App.Network.Error.None )
				{// API叩いて成功
					
					// The icon is hidden first and shown again only if HasActiveEvent is still
					// true for the updated card.
					chara.ShowEventIcon(false);

					int idx = 0;
					{
						idx = Singleton<GlobalDataManager>.I.m_Player.stockCards.FindIndex((CardModel.Param o)=>{ return o.UcId == chara.Card.UcId; });
						if(idx != -1)
							Singleton<GlobalDataManager>.I.m_Player.stockCards[idx] = ret.result.card;
						
						foreach(DeckModel.Param deck in Singleton<GlobalDataManager>.I.m_Player.decks)
						{
							idx = deck.units.FindIndex((UnitModel.Param o)=>{ return o.Card.UcId == chara.Card.UcId; });
							if(idx != -1)
								deck.units[idx].Card = ret.result.card;
						}
					}
					
					chara.Card = ret.result.card;

					//対象のキャラがまだ演出できるようならアイコンON
					if(chara.HasActiveEvent()) {
						chara.ShowEventIcon(true);
					}

					// リリースなしイベント解放
					if( chara.Card.talkEventName0Status == 2 &&
					    chara.Card.talkEventName1Status == 2 &&
					    chara.Card.talkEventName2Status == 2 &&
					    chara.Card.talkEventName3Status == 2 &&
					    chara.Card.talkEventName4Status == 2 &&
					    chara.Card.loveMax <= chara.Card.love
					  )
					{
						// AwakeEvent fires when talk events 0 to 4 all have status 2 and love has
						// reached loveMax (love 100 of 100 qualifies, 99 does not); otherwise it
						// fires when evolveStep is 1, event 6 has status 2 and event 7 has status
						// 1.
						this.AwakeEvent(chara);
					}
					// リリース後イベント解放
					else if(
					    chara.Card.evolveStep == 1 && // リリース済み
					    chara.Card.talkEventName6Status == 2 &&
					    chara.Card.talkEventName7Status == 1 
					  )
					{
						this.AwakeEvent(chara);
					}
					
					SetWaitRequest(false);
					
				}else {
					// API叩いてエラー
					
					UIManager.I.CommonUI.OpenDialog(
						Dialog.Type.YesNo,
						ret.Error,
						(Dialog.Result sel)=> {
							SetWaitRequest(false);						
							if( sel == Dialog.Result.Yes )
							{
								StartCoroutine(CoroutineRequestTalkEnd(chara));
							}else {
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							}
						});
					
				}
			});
	}

	private IEnumerator CoroutineRequestAwake(TownCharacter chara, System.Action onComplete)
	{
		TownCitizenAwakeModel.RequestAwake param = new TownCitizenAwakeModel.RequestAwake();
		{
			param.ucId		= chara.Card.ucId;
		}

		// 処理中画面開始
		this.InRegulateUI();
		yield return StartCoroutine(WaitForRequest());
		
		SetWaitRequest(true);
		
		Singleton<NetworkManager>.I.Request<TownCitizenAwakeModel.RequestAwake, TownCitizenAwakeModel>(
			TownCitizenAwakeModel.RequestAwake.path,
			param,
			(TownCitizenAwakeModel awakeRet)=> {
				// 処理中画面終了
				this.OutRegulateUI();
				
				App.Network.Error error = awakeRet.Error;
				if( error == App.Network.Error.None )
				{// API叩いて成功

					//所持カード更新
					int idx = Singleton<GlobalDataManager>.I.m_Player.stockCards.FindIndex((CardModel.Param o)=>{ return o.UcId == chara.Card.UcId; });
					if(idx != -1)
						Singleton<GlobalDataManager>.I.m_Player.stockCards[idx] = awakeRet.result.card;
				
					//編成リの中身も更新する.
					foreach(DeckModel.Param deck in Singleton<GlobalDataManager>.I.m_Player.decks)
					{
						idx = deck.units.FindIndex((UnitModel.Param o)=>{ return o.Card.UcId == chara.Card.UcId; });
						if(idx != -1)
							deck.units[idx].Card = awakeRet.result.card;
					}
					
					// 町で管理している歩くカード情報を更新
					idx = Singleton<TownManager>.I.Data.walkCardArr.FindIndex((TownModel.WalkCardInfo o)=>{ return o.UcId == awakeRet.result.walkCard.UcId; });
					if(idx != -1)
						Singleton<TownManager>.I.Data.walkCardArr[idx] = awakeRet.result.walkCard;
					
					//アイテム情報を更新
					Singleton<GlobalDataManager>.I.m_Player.stockItems = awakeRet.result.items;

					// 町上に出ているキャラクターの更新.
					chara.Card = awakeRet.result.card;
					
					// As in the greet request, onComplete runs before the wait flag is cleared.
					if(onComplete != null) {
						onComplete();
					}
					
					SetWaitRequest(false);
					
				}else {
					// API叩いてエラー
					
					UIManager.I.CommonUI.OpenDialog(
						Dialog.Type.YesNo,
						awakeRet.Error,
						(Dialog.Result sel)=> {
							SetWaitRequest(false);							
							if( sel == Dialog.Result.Yes )
							{
								StartCoroutine(CoroutineRequestAwake(chara, onComplete));
							}else {
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							}
						});
					
				}
			});	
	}
}
