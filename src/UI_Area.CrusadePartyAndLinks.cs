/*
 * Drives the crusade and link parts of the area screen: it preloads the crusade boss assets, opens
 * the crusade party editor and its weapon editor, and sends the crusade start request. It also
 * reports a read quest talk, shows the result of a skipped quest and sets the news links of the
 * location backgrounds. EditCrusadeParty hands the chosen card and weapon ids to
 * RequestCrusadeStart, and its weapon button opens OnButtonCrusadeEquip, which edits the crusade
 * units of the current deck in place. SetLinkLocationImage stores the URL that
 * OpenLinkLocationImage later opens.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using App;
using App.Network;

public partial class UI_Area : UIController
{
	/// <summary>
	/// Collects each distinct asset path for the boss infos, then waits for the whole list to load.
	/// An id whose eighth digit is 3 is loaded as a card model plus its voices: 31234567 / 10000000
	/// = 3, and 3 % 10 = 3. Any other id, such as 21234567, is loaded as a monster model, and
	/// breakable parts are skipped. Voice paths are added only when the model folder is new, so a
	/// repeated modelId does not add its voices twice.
	/// </summary>
	IEnumerator LoadAsyncMonsters()
	{
		List<string> paths = new List<string>();
		foreach (var monsterInfo in GlobalDataManager.I.m_CrusadeStatus.bossMonster.infos) {
			if (monsterInfo.id / 10000000 % 10 == 3) {
				string jobAssetFolder = CardModel.Param.GetModelPath (monsterInfo.modelId, CardModel.Param.JobStyleScene.InGame);
				if (!paths.Contains (jobAssetFolder)) {
					paths.Add (jobAssetFolder);
					paths.AddRange (SoundManager.GetAssetVoicePaths(monsterInfo.modelId));
				}
			} else {
				if (Monster.IsBreakablePart (monsterInfo.id))
					continue;
				string modelAssetFolder = AssetModel.Monster.GetAssetPath (monsterInfo.modelId);
				if (!paths.Contains (modelAssetFolder))
					paths.Add (modelAssetFolder);
			}
		}
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync( paths, m_PlaceCrusade, null, true, false, true ));
	}

	/// <summary>
	/// Collects the motion assets for the boss infos. Ids whose eighth digit is 3 get none here,
	/// and neither do breakable parts or ids without a monsterMotions entry. Each motion name is
	/// prefixed with "anm_" before its path is built, and repeated paths are kept once.
	/// </summary>
	IEnumerator LoadAsyncMonsterAnimations()
	{
		List<string> paths = new List<string>();
		foreach (var monsterInfo in GlobalDataManager.I.m_CrusadeStatus.bossMonster.infos) {
			if (monsterInfo.id / 10000000 % 10 == 3) {
			} else {
				if (Monster.IsBreakablePart (monsterInfo.id))
					continue;
				if(Singleton<GlobalDataManager>.I.monsterMotions.ContainsKey(monsterInfo.id))
				{
					foreach(string name in Singleton<GlobalDataManager>.I.monsterMotions[monsterInfo.id])
					{
						string modelAssetFolder = AssetModel.Monster.GetMotionAssetPath (monsterInfo.id, "anm_" + name);
						if (!paths.Contains (modelAssetFolder))
							paths.Add (modelAssetFolder);
					}
				}
			}
		}
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync( paths, m_PlaceCrusade, null, true, false, true ));
	}

	/// <summary>
	/// Puts the crusade party list under the system GUI camera, hides the top and bottom menus and
	/// the environment effect, and turns on the background collider. The confirm callback leaves
	/// the menus hidden and the list in place and hands over to RequestCrusadeStart. The close
	/// callback restores the menus and the effect and destroys the list.
	/// </summary>
	private void EditCrusadeParty()
	{
		List<UnitModel.Param> crusadeunits = new List<UnitModel.Param>();
		crusadeunits = GlobalDataManager.I.m_Player.CurrentDeck.crusadeUnits;
		GameObject partyPrefab = Instantiate(UnityEngine.Resources.Load("UI/Prefabs/UI_UnitCrusadeList")) as GameObject;
		partyPrefab.transform.parent = UIManager.I.SystemGUICamera.transform;
		partyPrefab.transform.localScale = Vector3.one;
		partyPrefab.transform.localPosition = Vector3.zero;
		GameObjectHelper.SetLayerRecursively (partyPrefab, LayerMask.NameToLayer ("SystemGUI"));

		m_EditCrusadeUnit = partyPrefab.GetComponent<UI_UnitCrusadeList>();
		m_EditCrusadeUnit.m_OpenWeaponEdit = OnButtonCrusadeEquip;
		// Touches reach the list only on layers that the camera both draws and takes events from.
		m_EditCrusadeUnit.m_TouchEventMask = UIManager.I.SystemGUICamera.camera.cullingMask & (int)UIManager.I.SystemGUICamera.eventReceiverMask;
		m_CrusadeInfo.m_ColliderBG.gameObject.SetActive(true);
		m_EditCrusadeUnit.SetCameraDepth(6);
		OutGameManager.I.Menu.ScreenOutTopMenu(0);
		OutGameManager.I.Menu.ScreenOutBottomMenu(0);
		UIManager.I.UIEnvironmentScreenEffect.SetActive(false);
		m_EditCrusadeUnit.gameObject.SetActive(true);
		m_EditCrusadeUnit.Open(crusadeunits, (List<string> cardIds, List<string> weaponIds) => {
			isOpenCrusadeParty = false;
			UIManager.I.UIEnvironmentScreenEffect.SetActive(true);
			RequestCrusadeStart(cardIds, weaponIds);
		},
		(UnitModel.Param based, UnitModel.Param[] units) => {
			isOpenCrusadeParty = false;
			UIManager.I.UIEnvironmentScreenEffect.SetActive(true);
			OutGameManager.I.Menu.ScreenInTopMenu(0);
			OutGameManager.I.Menu.ScreenInBottomMenu(0);
			m_CrusadeInfo.m_ColliderBG.gameObject.SetActive(false);
			Destroy(m_EditCrusadeUnit.gameObject);
		});
	}

	/// <summary>
	/// The weapon editor is made only on the first call and reused after that. The candidate list
	/// holds the stock weapons of the unit's weapon type, with the first default weapon of that
	/// type put at index 0 when one exists. Only units with a UwId other than "0" count as
	/// equipped, and "0" goes with a default weapon.
	/// </summary>
	private void OnButtonCrusadeEquip(UnitModel.Param unit, System.Action onClose) {
		if (m_CrusadeWeaponEditList == null) {
			string path = "UI/Prefabs/UI_WeaponEditListEq_v2";
			var holder = Instantiate(UnityEngine.Resources.Load(path)) as GameObject;
			holder.transform.parent = UIManager.I.SystemGUICamera.transform;
			holder.transform.localScale = Vector3.one;
			holder.transform.localPosition = Vector3.zero;

			m_CrusadeWeaponEditList = holder.GetComponent<UI_WeaponEditList>();
			m_CrusadeWeaponEditList.mMode = UI_WeaponEditList.MODE.EQUIPMENT;
			m_CrusadeWeaponEditList.isCrusade = true;
			m_CrusadeWeaponEditList.gameObject.SetActive(false);
			GameObjectHelper.SetLayerRecursively(m_CrusadeWeaponEditList.gameObject, LayerMask.NameToLayer("SystemGUI"));
			m_CrusadeWeaponEditList.cameraPlayer = m_CrusadeInfo.CameraCrusadeEquipPlayer;
		}
		var editUnit = unit;
		var editor = m_CrusadeWeaponEditList;

		editor.gameObject.SetActive(true);
		IEnumerable<WeaponModel.Param> defaultWeaponfilterd =
			from w in GlobalDataManager.I.m_Player.stockWeapons
				where w.WeaponType == editUnit.Card.WeaponType
				select w;
		List<WeaponModel.Param> defalts = defaultWeaponfilterd.ToList();

		IEnumerable<WeaponModel.Param> defaultfilterd =
			from w in GlobalDataManager.I.m_Environment.defaultWeapons.weapons
				where w.WeaponType == editUnit.Card.WeaponType
				select w;

		WeaponModel.Param defaultParam = defaultfilterd.FirstOrDefault();
		if(defaultParam != null)
			defalts.Insert (0, defaultParam);

		List<UnitModel.Param> equipments = new List<UnitModel.Param>();
		GlobalDataManager.I.m_Player.CurrentDeck.crusadeUnits.ForEach(cunit => {
			if(cunit.UwId != "0")
				equipments.Add (cunit);
		});
		m_CrusadeInfo.CameraCrusadeEquipPlayer.gameObject.SetActive (true);
		editor.Open(defalts, Vector3.zero, equipments, editUnit);
		// A change counts only when a weapon was picked and its uwId differs. Example: unit A
		// holds "w1" and unit B picks "w1". A then gets UwId "0" and the default weapon, B's
		// Weapon becomes the picked weapon, and the deck entry with B's ucId gets UwId "w1".
		// onClose runs in both branches when it is given.
		editor.m_OnClose = weapon => {
			m_CrusadeInfo.CameraCrusadeEquipPlayer.gameObject.SetActive (false);
			bool isChanged = weapon != null && weapon.uwId != editUnit.Weapon.uwId;
			if(isChanged)
			{
				var swapUpdate = GlobalDataManager.I.m_Player.CurrentDeck.crusadeUnits.Find(cu => { return (cu.UwId == weapon.uwId); });
				if(swapUpdate != null)
				{
					swapUpdate.UwId = "0"; 
					swapUpdate.Weapon = WeaponModel.GetDefaultWeapon(unit.Card.WeaponType);
				}
				editUnit.Weapon = weapon;
				UnitModel.Param update = GlobalDataManager.I.m_Player.CurrentDeck.crusadeUnits.Find( cu => {return (cu.ucId == editUnit.ucId); });
				update.UwId = weapon.uwId;
				if(onClose != null)
					onClose ();
			}
			else if(onClose != null)
				onClose ();
		};
	}

	/// <summary>
	/// Builds the start request with a fresh quest token, the chosen card and weapon ids, the event
	/// id and the current floor. It checks the startup data before sending. The front collider is
	/// raised before the validity check and stays raised when the check fails.
	/// </summary>
	private void RequestCrusadeStart(List<string> cardIds, List<string> weaponIds) {
		var sendParam = new CrusadeGenerateModelSendParam();
		sendParam.questToken = QuestGenerateModel.CreateQuestToken();
		sendParam.userCardIds = cardIds;
		sendParam.userWeaponIds = weaponIds;
		sendParam.eventId = GlobalDataManager.I.m_CrusadeStatus.eventId;
		sendParam.floor = GlobalDataManager.I.m_CrusadeStatus.userStatus.floor;

		RequestCheckStartupData (isValid => {
			UIManager.I.CommonUI.FrontalCollider = true;
			if(!isValid)
				return;

			string msg = string.Empty;
			Singleton<NetworkManager>.I.Request<CrusadeGenerateModelSendParam, QuestGenerateModel>
				(CrusadeGenerateModel.URL,
					sendParam,
					ret =>
					{
						// Each error leads to its own scene. Quest not open goes back to Area.
						// Cost or weapon over goes to the Inn. A restriction violation goes to the
						// Inn on Yes, or just lowers the collider on No. Any other error retries
						// with the same ids on Yes, which builds a new token, or goes to Fatal on
						// No.
						switch( ret.Error )
						{
							case Error.ERR_QUEST_NOT_OPEN:
								UIManager.I.CommonUI.OpenDialog( Dialog.Type.OK, ret.Error, (sel) => { SceneManager.ChangeOutGame( OutGameManager.Scene.Area ); } );
							break;
							case Error.ERR_QUEST_COST_OVER:
								msg = MessageManager.I.GetMessage( Message.Common_msg.ERR_QUEST_COST_OVER );
								UIManager.I.CommonUI.OpenDialog( Dialog.Type.OK, msg, (sel) => { SceneManager.ChangeOutGame( OutGameManager.Scene.Inn ); }, false );
							break;
							case Error.ERR_QUEST_WEAPON_OVER:
								msg = MessageManager.I.GetMessage( Message.Common_msg.ERR_QUEST_WEAPON_OVER );
								UIManager.I.CommonUI.OpenDialog( Dialog.Type.OK, msg, (sel) => { SceneManager.ChangeOutGame( OutGameManager.Scene.Inn ); }, false );
							break;
							case Error.ERR_QUEST_RESTRICT_VIOLATE:
								msg = MessageManager.I.GetMessage( Message.Common_msg.ERR_QUEST_RESTRICT_VIOLATE );
								UIManager.I.CommonUI.OpenDialog( Dialog.Type.YesNo, msg, (sel) => { if(sel == Dialog.Result.Yes) {SceneManager.ChangeOutGame( OutGameManager.Scene.Inn );} else {UIManager.I.CommonUI.FrontalCollider = false;} }, false );
							break;
							case Error.NONE:
								// Clearing the last world, area and location to -1 and setting the
								// crusade flag in the save data come before the scene change. The
								// generated quest is stored for the in-game scene.
								GlobalDataManager.I.m_CommonSaveData.lastWorldId		= -1;
								GlobalDataManager.I.m_CommonSaveData.lastAreaId			= -1;
								GlobalDataManager.I.m_CommonSaveData.lastLocationId		= -1;
								GlobalDataManager.I.m_CommonSaveData.isCrusadeMode 		= true;
								// A crusade floor is played alone, as the area's quests: its failure leads back to the area.
								Singleton<NetworkManager>.I.m_IsOnlineMode						= false;

								GlobalDataManager.I.m_HelperInfo								= null;
								GlobalDataManager.I.isCrusade									= false;
								UIManager.I.CommonUI.FrontalCollider							= false;
								SetOverAll(true);
								GlobalDataManager.I.m_CurrentGeneratedQuest = ret.result;
								Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Missionstart, false);
								Singleton<SoundManager>.I.StopBGM(0f);
								Singleton<CoopManager>.I.Clear();
								OutGameManager.I.ChangeScene( OutGameManager.Scene.GoToInGame, true );
								break;
							default:
							UIManager.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, (sel) => { if(sel == Dialog.Result.Yes) {RequestCrusadeStart( cardIds, weaponIds );} else {UIManager.I.CommonUI.FrontalCollider = false; SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal); } } );
								break;
						}
					},
					string.Empty
				);
			}
		);
	}

	/// <summary>
	/// Destroys the placed location prefab, then unloads its resource path. Both fields are
	/// cleared, so a second call does nothing.
	/// </summary>
	private void CleanUpLocationPrefab()
	{
		if ( null != m_LocationInfo.LocationPrefabObject )
		{
			Destroy( m_LocationInfo.LocationPrefabObject );
			m_LocationInfo.LocationPrefabObject = null;
		}

		if ( false == string.IsNullOrEmpty( m_LocationPrefabPath ) )
		{
			Singleton<ResourceManager>.I.Unload(m_LocationPrefabPath,this);
			m_LocationPrefabPath = string.Empty;
		}
	}

	/// <summary>
	/// The talk counts as after-battle only when its name equals the quest's after-talk event name.
	/// The difficulty value is sent outside event mode, and 0 is sent in event mode.
	/// </summary>
	private void SendTalkReadModel(UI_QuestListTalkItem item, string talkName, bool hasSkiped, System.Action onComplete)
	{
		var sendForm = new TalkReadModel.RequestSendForm();
		sendForm.qid = item.m_Quest.questId;
		sendForm.baType = (item.m_Quest.afterTalkEventName == talkName) ? TalkReadModel.BaType.AFTERBATTLE : TalkReadModel.BaType.BEFOREBATTLE;
		sendForm.hard = !GlobalDataManager.I.m_CommonSaveData.isEventMode ? GlobalDataManager.I.m_CommonSaveData.lastQuestDifficultyValue : 0;

		NetworkManager.I.Request<TalkReadModel.RequestSendForm, TalkReadModel>( TalkReadModel.addres, sendForm, talkRead => {
			// On success the player status is replaced, and any nonzero reward type is shown
			// before onComplete runs.
			if(talkRead.Error == Error.NONE)
			{
				GlobalDataManager.I.m_Player.status = talkRead.result.userStatus;
				if(talkRead.result.reward.rewardType != 0)
				{
					OutGameManager.I.Menu.AreaTalkReadReward.SetupReward(talkRead.result,() =>{
						onComplete();
					});
				}
				else
				{
					onComplete();
				}
			}
			else if(talkRead.Error == Error.ERR_QUEST_READED)
			{
				onComplete();
			}
			else
			{
				// Yes repeats the same request through recursion, and No goes to the Fatal scene.
				UIManager.I.CommonUI.OpenDialog( Dialog.Type.YesNo, talkRead.Error, sel => { if(sel == Dialog.Result.Yes) { SendTalkReadModel(item, talkName, hasSkiped, onComplete); } else { SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal); } } );
			}
		}, string.Empty );
	}

	/// <summary>
	/// Shows the result screen under the system GUI camera and fades in once Setup calls back.
	/// Closing it, whether or not a retry was chosen, fades out to color and then calls
	/// OnCompleteQuestSkipFadeOut.
	/// </summary>
	private void OnSkipQuestComplete( QuestSkipCompleteModel completeModel )
	{
		m_ResultObject = Instantiate(UnityEngine.Resources.Load("UI/Prefabs/UI_Result")) as GameObject;
		m_ResultObject.transform.parent = UIManager.I.SystemGUICamera.transform;
		Util.SetLayerInChildren( m_ResultObject.transform, "SystemGUI" );
		m_ResultObject.transform.localScale = UnityEngine.Vector3.one;
		m_ResultObject.transform.localPosition = UnityEngine.Vector3.zero;

		var result = m_ResultObject.GetComponent<UI_Result>();
		result.Setup( completeModel.result, () =>
		{
			result.Open( (isRetry) => {
				TransitionManager.TransitionInfo info = new TransitionManager.TransitionInfo();
				info.onComplete = OnCompleteQuestSkipFadeOut;
				TransitionManager.I.ColorOut(info);
			},true);
			TransitionManager.I.FadeIn(0f, 1f, null,
				()=>
				{
				});
		});
	}

	/// <summary>
	/// Removes the result screen and fades back in. The top menu is refreshed only while the
	/// OutGameManager is valid.
	/// </summary>
	public void OnCompleteQuestSkipFadeOut()
	{
		Destroy(m_ResultObject);
		TransitionManager.I.FadeIn(0f, 1f, null, null);
		if(OutGameManager.IsValid())
		{
			OutGameManager.I.Menu.RefreshTopMenu();
		}
	}

	/// <summary>
	/// A null event or an empty newsUrl clears the background link. Otherwise the link is APP_HOST
	/// plus newsUrl, passed through ReplaceUrl. Without a UI_CommonBG component nothing is set.
	/// </summary>
	void SetLinkCommonBGNews( LocationEventModel.Param eventParam )
	{
		string replacedNewsUrl = (null != eventParam) ? eventParam.newsUrl : string.Empty;
		var componentCommonBG = m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();

		if ( !string.IsNullOrEmpty( replacedNewsUrl ) )
		{
			string linkUrl = NotificationManager.I.ReplaceUrl( NetworkManager.APP_HOST + replacedNewsUrl );
			if (componentCommonBG != null)
				componentCommonBG.LinkUrl = linkUrl;
		}
		else
		{
			if (componentCommonBG != null)
				componentCommonBG.LinkUrl = string.Empty;
		}
	}

	/// <summary>
	/// Does nothing when there is no event select info or no stored URL.
	/// </summary>
	void OpenLinkLocationImage()
	{
		if( m_EventSelectInfo == null )
			return;
		if( string.IsNullOrEmpty(m_EventSelectInfo.NewsUrl) )
			return;
		NotificationManager.I.Open( m_EventSelectInfo.NewsUrl, null );
	}

	/// <summary>
	/// An index past the end of the collider list changes nothing. A null collider clears NewsUrl.
	/// An empty url disables the collider but keeps the stored NewsUrl. All indexes share one
	/// NewsUrl, so the last non-empty url wins.
	/// </summary>
	void SetLinkLocationImage(int index, string url)
	{
		if( m_EventSelectInfo == null )
			return;
		if( m_EventSelectInfo.m_ColliderAdvertiseBG == null )
			return;
		if( m_EventSelectInfo.m_ColliderAdvertiseBG.Count <= index )
			return;
		var box = m_EventSelectInfo.m_ColliderAdvertiseBG[index];
		if( box != null )
		{
			if( string.IsNullOrEmpty( url ) )
			{
				box.enabled = false;
			}
			else
			{
				box.enabled = true;
				m_EventSelectInfo.NewsUrl = NotificationManager.I.ReplaceUrl( NetworkManager.APP_HOST + url );
			}
		}
		else
		{
			m_EventSelectInfo.NewsUrl = string.Empty;
		}
	}
}
