/*
 * Runs the area screen: Open saves data, sets lighting, then Open_Impl chains server requests for
 * the world, the area and its quest list, loads the map's assets and leader, waits for crusade and
 * daily bonus data, then shows the event list or the map. Current world, area, location, quest and
 * save flags live on the GlobalDataManager singleton, which these requests write and later steps
 * read. Most failed requests open a Yes/No dialog where Yes retries the same call and No leaves
 * for the Fatal scene. OnDestroy stops coroutines and tweens, unsubscribes handlers and frees
 * textures, instances and assets.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public partial class UI_Area : UIController
{
	#region Member		

	private const int					roomDigitNum = 5;
	private const int					m_ChapterTitleAreaMin = 2;	// 最低エリア番号の定義

	/// <summary>
	/// Zero-based. UpdateQuestList adds 1 for display, so 2 gives row codes "3-1", "3-2" and so on.
	/// </summary>
	private int							m_CurrentLocationNo = 0;
	/// <summary>
	/// Set from the picked row's code in OnSelectQuest.
	/// </summary>
	private string						m_CurrentQuestCode = string.Empty;

	private List<UI_AreaLocation>		m_AreaLocations = new List<UI_AreaLocation>();
	private List<UI_AreaGachaLocation>	m_GachaLocations = new List<UI_AreaGachaLocation>(); // ガチャ場所追加

	/// <summary>
	/// Replaced by the assets that Open_Impl loads with this component as owner; OnDestroy releases
	/// them through Unload(this).
	/// </summary>
	private AssetsModel					m_Resources = new AssetsModel();
	private List<string>				m_AreaTalkEvents = new List<string>();

	private UI_SimpleTalk				m_SimpleTalk;
	private UI_Finger					m_FingerObjMap;
	private UI_Finger					m_FingerObjLocation;
	private UI_Finger					m_FingerObjFriend;
	private UI_Finger					m_FingerObjDeck;

	private GameObject					m_Sunlight;

	private UI_UnitEditList 			m_UnitEditList;					//	ユニット編成用のUI
	private GameObject					m_AreaBGCamera;					//	エリア背景用のカメラ;

	// ログインボーナス
	private DailyBonusModel.Param		m_DailyBonus;
	private EliteRankingRewardModel.Param m_EliteRankingRewards;

	/// <summary>
	/// Built by CreateDailyBonusUI only when a login bonus was received, and destroyed in
	/// OnDestroy.
	/// </summary>
	private UI_DailyBonus				m_DailyBonusUI;

	private UI_InputUserName			m_InputUserName;		// ユーザー名を入力する画面

	// 日替わりスタンプボーナス
	private UI_LoginStamp					m_LoginStampUI;

	// ドロップ武器		
	[SerializeField]
	private UI_DropWeapon 				m_DropWeapon;

	/// <summary>
	/// Cleaned up in OnDestroy and told to cancel its pending scene change before the event quest
	/// list is requested.
	/// </summary>
	[SerializeField]
	private UI_AreaDifficultButton		difficultButton;

	private UI_AreaDifficultBundleButton difficultBundleButton;

	//================================================================================
	// 依存リソースを含める
	//================================================================================

	[SerializeField]
	private List<UIPanel>				m_UIPanels;	// 参照しているのでインスペクタで参照しています

	private bool						m_isClearActing		= false;
	private bool						m_isOpenMapCoop		= false;

	/// <summary>
	/// Taken from the quest list response.
	/// </summary>
	private int 						m_NewsId			= 0;

	// おすすめ更新関連
	private	UI_AdvancedRecommend		m_AdcancedRecommend;			//	おすすめ画面
	private string						m_RecommendUpdateVersionName = string.Empty;	// おすすめデータを確認したときのバージョン


	private	GameObject					m_ResultObject			= null;

	// 最後に通信した日時を記録
	private System.DateTime	 			m_LastRequestedAt		= new System.DateTime();
	// 最後に通信した時刻から経過した時間
	private float						m_ElapsedTimeFromPreviousRequest;

	// フレンドから協力クエストに行ってきたあとは、エリア開いて、フレンドを開く必要がある
	private bool						m_isBackToMapFromCoopRoom	= false;

	// クエスト探査派遣の残り回数表示用
	private int							m_ExploreBadgeNum = 0;


	// クルセイドボスの挙動
	private string 						m_CrusadeBossAnimationName = "default"; 

	private bool						isOpenCrusade		= false; // クルセイドを開いたか
	private bool						isOpenCrusadeParty	= false;

	private GameObject					m_CrusadeReward = null;

	// 背景プレハブ
	private GameObject 					backgourndPrefab = null; // マップ背景

	private UI_UnitCrusadeList 			m_EditCrusadeUnit;

	// 武器編集プレハブ
	private GameObject					weaponEditObject = null;

	private UI_WeaponEditList 			m_CrusadeWeaponEditList;


	#endregion Member

	/// <summary>
	/// OnDestroy closes the coop view only when this is Place.Coop.
	/// </summary>
	private Place m_CurrentPlace;
	private string	m_LocationPrefabPath;			// 現在開いてるエリアのプレハブ情報

	//--------
	// NEW UI

	// 定数
	private bool m_IsCheckRecommendRegistOnetime = true;
	/// <summary>
	/// Public fields, so Unity serializes them and they can be tuned in the inspector.
	/// </summary>
	public float m_CameraDelay = 0.5f;
	public float m_CameraTime = 1.5f;
	public float m_IconDelay = 1.5f;
	public float m_IconTime = 0.5f;
	public Vector3 m_Ofs = Vector3.down * 30f;
	// Test
	bool m_doesNeedMapInAnimation = true;
	bool m_hasCompletedZoom = true;
	public float m_TestCharaWalkSpeed = 225f;
	// 第n章（Chapter+AreaId）ラベル
	public ChapterTitleInfo m_ChapterTitleInfo = new ChapterTitleInfo();

	/// <summary>
	/// Scene objects assigned in the inspector.
	/// </summary>
	[SerializeField]
	private GameObject m_OverAll;
	[SerializeField]
	private GameObject m_PlaceMap;
	[SerializeField]
	private GameObject m_PlaceEventSelect;
	[SerializeField]
	private GameObject m_PlaceLocation;
	[SerializeField]
	private GameObject m_PlaceFriend;
	[SerializeField]
	private GameObject m_PlaceDeck;
	[SerializeField]
	private GameObject m_PlaceCoop;
	[SerializeField]
	private GameObject m_PlaceSearchNum;
	[SerializeField]
	private GameObject m_PlaceCrusade;
	[SerializeField]
	private GameObject m_CommonBG;

	/// <summary>
	/// Each place's view state. Awake links location to helpers and helpers to deck through
	/// nextHelperViewInfo and nextDeckInfo.
	/// </summary>
	public MapInfo m_MapInfo = new MapInfo();
	public EventSelectInfo m_EventSelectInfo = new EventSelectInfo();
	public LocationInfo m_LocationInfo = new LocationInfo();
	public DetailInfo m_DetailInfo = new DetailInfo();
	public HelperViewInfo m_FriendInfo = new HelperViewInfo();
	public DeckInfo m_DeckInfo = new DeckInfo();
	public CoopInfo m_CoopInfo = new CoopInfo();
	public SearchNumInfo m_SearchNumInfo = new SearchNumInfo();
	public CrusadeInfo m_CrusadeInfo = new CrusadeInfo();

	#region Common Methods

	/// <summary>
	/// Creates render textures and default positions before Open runs; OnDestroy frees the
	/// textures.
	/// </summary>
	private void Awake()
	{
		// 必ず一度生成する
		m_MapInfo.CreateBlurRtTexture();

		m_EventSelectInfo.SetupDefaultPos();

		m_LocationInfo.CreateRenderTexture();
		m_LocationInfo.SetupDefaultPos();
		m_LocationInfo.nextHelperViewInfo = m_FriendInfo;

		m_FriendInfo.SetupDefaultPos();
		m_FriendInfo.nextDeckInfo = m_DeckInfo;

		// Paired with the unsubscribe in OnDestroy, so the deck's centering never calls into a
		// destroyed screen.
		m_DeckInfo.m_UICenterOfChild.onStart += this.OnCenterOfChild;
		m_DeckInfo.SetupDefaultPos();

		m_CoopInfo.SetupDefaultPos();

		// 動いてるtweenを止める
		iTween.ClearInvalidTweeens();
		Util.GCCollect();

		// 協力クエストを開いていれば消しとく
		m_CoopInfo.partyNumberLabel.parent.gameObject.SetActive(false);
		m_MapInfo.m_ButtonCoop.gameObject.SetActive(false);
		m_MapInfo.m_ButtonCrusade.gameObject.SetActive(false);
		Singleton<GlobalDataManager>.I.isCrusade = false;
	}

	private void Update()
	{
	}

	/// <summary>
	/// Shows the explore count only when positive: 3 shows "3", 0 hides the badge. It does nothing
	/// if the label or the badge object is unassigned.
	/// </summary>
	private void ShowExploreBadge()
	{
		if (m_MapInfo.m_LabelExploreBadge != null && m_MapInfo.m_ExploreBadgeObj != null) {
			if (m_ExploreBadgeNum > 0) {
				m_MapInfo.m_ExploreBadgeObj.SetActive(true);
				m_MapInfo.m_LabelExploreBadge.text = m_ExploreBadgeNum.ToString();
			} else {
				m_MapInfo.m_ExploreBadgeObj.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Teardown order matters: coroutines are stopped before the lists and textures they use are
	/// destroyed, and event handlers are removed before the object goes.
	/// </summary>
	void OnDestroy()
	{
		m_MapInfo.ResetTexture();

		// 必ず破棄する
		m_MapInfo.DestroyBlurRtTexture();

		// ちゃんと止める
		iTween.Stop();

		// Both checks are needed because the manager may already be gone while the scene is
		// unloading.
		if (Singleton<UIManager>.IsValid () && Singleton<UIManager>.I != null) {
			Singleton<UIManager>.I.CommonUI.downloadingInfoStopFlagSetTrue ();
		}

		if (Singleton<OutGameManager>.IsValid () &&
			Singleton<OutGameManager>.I.Menu.AreaTalkReadReward != null) {
			Singleton<OutGameManager>.I.Menu.AreaTalkReadReward.ResetDelegateFunc ();
			Singleton<OutGameManager>.I.Menu.AreaTalkReadReward.Close (false);
		}

		// ここまでで予定している通信を破棄する
		this.StopAllCoroutines();

		// リストを削除
		foreach(UI_QuestListItem item in m_LocationInfo.m_QuestListItems)
		{
			Destroy(item.gameObject);
		}
		m_LocationInfo.m_QuestListItems.Clear();

		m_LocationInfo.DestroyRenderTexture();

		if ( this.difficultButton != null ) {
			this.difficultButton.CleanUp();
		}

		if ( this.difficultBundleButton != null ) {
			this.difficultBundleButton.CleanUp();
		}

		if ( m_UIPanels != null ) {
			m_UIPanels.Clear();
		}

		if(m_Sunlight != null)
		{
			Destroy(m_Sunlight);
			m_Sunlight = null;
		}

		if ( Singleton<CameraManager>.IsValid() ) {
			Singleton<CameraManager>.I.root3D = null;
		}

		// Removes the pinch handler so the global Gesture event holds no reference to this
		// destroyed component.
		Gesture.onPinchE -= this.OnPinch;

		m_DeckInfo.m_UICenterOfChild.onStart -= this.OnCenterOfChild;

		// Place Location 終了処理
		CleanUpLocationPrefab();

		DestroySimpleTalk();

		if ( m_FingerObjMap != null ) {
			Destroy( m_FingerObjMap.gameObject );
			m_FingerObjMap = null;
		}

		if ( m_FingerObjLocation != null ) {
			Destroy( m_FingerObjLocation.gameObject );
			m_FingerObjLocation = null;
		}

		if ( m_FingerObjFriend != null ) {
			Destroy( m_FingerObjFriend.gameObject );
			m_FingerObjFriend = null;
		}

		if ( m_FingerObjDeck != null ) {
			Destroy( m_FingerObjDeck.gameObject );
			m_FingerObjDeck = null;
		}
		if( null != m_DailyBonusUI ) {
			Destroy( m_DailyBonusUI.gameObject );
			m_DailyBonusUI = null;
		}
		if( null != m_LoginStampUI ) {
			Destroy( m_LoginStampUI.gameObject );
			m_LoginStampUI = null;
		}
		if ( Singleton<ResourceManager>.IsValid() ) {
			// Releases the assets loaded under this owner key, then lets the manager check whether
			// any assets can be dropped.
			Singleton<ResourceManager>.I.Unload(this);
			Singleton<ResourceManager>.I.CheckRemoveAllAsset (false);
		}

		if ( m_AdcancedRecommend != null ) {
			Destroy( m_AdcancedRecommend.gameObject );
			m_AdcancedRecommend = null;
		}

		if (m_UnitEditList != null) {
			Destroy (m_UnitEditList.gameObject);
		}

		if(m_AreaBGCamera != null)
			Destroy(m_AreaBGCamera);

		if (m_CurrentPlace == Place.Coop) {
			m_CoopInfo.Close ();
		}

		// 不必要なアトラスはマテリアルも残らぬようにしておく
		Util.UnloadAtlasMaterial("Area Atlas");
		Util.GCCollect();

		// These static callbacks outlive this instance, so they are nulled here.
		UI_GuildSkillTree.OnGuildSkillTreeShowing = null;
		UI_GuildSkillTree.OnGuildSkillTreeClosing = null;

		if ( Singleton<UIManager>.IsValid() ) {
			UI_WaitStatusDialog.CloseWaitStatusDialog();
		}
	}

	#endregion Common Methods

	#region Methods

	/// <summary>
	/// Does nothing when no panels are assigned. Panels inactive in the hierarchy are skipped; each
	/// active one gets Update, then SetDirty and Refresh.
	/// </summary>
	public void ForceRefresh() {
		if ( this.m_UIPanels == null ) {
			return;
		}

		this.m_UIPanels.ForEach( (p) => {
			if ( p.gameObject.activeInHierarchy ) {
				p.Update();

				p.SetDirty();
				p.Refresh();
			}
		});
	}
	/// <summary>
	/// Returns at once; Open_Impl calls onComplete with true once setup is done and before the
	/// first place is shown.
	/// </summary>
	public override void Open (Action<bool> onComplete)
	{
		// ユーザーのセーブデータを保存する
		Singleton<GlobalDataManager>.I.SaveApplicationData();

		Singleton<GraphicsManager>.I.lightDirection = new Vector4(-0.15f, -1.0f, -0.25f, 0.0f);
		Singleton<CameraManager>.I.outlineMinDistanceSize = 0.003f;

		StartCoroutine (Open_Impl (onComplete));
	}

	/// <summary>
	/// Loads the world, the area and its quest list, the map's assets, the leader who walks the map
	/// and the day's bonus, builds the locations and reports the opening; then shows the event list in event mode and the map
	/// otherwise. An area change asked for by the event list (m_ChangeAreaId) is taken here.
	/// </summary>
	IEnumerator Open_Impl(Action<bool> onComplete)
	{
		// An area asked for by the event list is copied to lastAreaId, which RequestAreaList then
		// selects, and reset to 0 so it is used once. With 4, area 4 opens if the list has it.
		if (Singleton<GlobalDataManager>.I.m_ChangeAreaId > 0)
		{
			Singleton<GlobalDataManager>.I.m_CommonSaveData.lastAreaId = Singleton<GlobalDataManager>.I.m_ChangeAreaId;
			Singleton<GlobalDataManager>.I.m_ChangeAreaId = 0;
		}

		bool isLoaded = false;
		// Area list runs inside the world callback because it reads m_CurrentWorld.worldId, which
		// the world list sets.
		RequestWorldList(() => RequestAreaList(() => isLoaded = true));
		// Polls each frame; if the user retries after errors, this keeps waiting until a request
		// succeeds.
		while (!isLoaded)
		{
			yield return null;
		}

		yield return StartCoroutine(RequestQuestList());

		// 拠点アイコン、エピックボス、拠点ガシャのアセット
		AreaModel.Param area = Singleton<GlobalDataManager>.I.m_CurrentArea;
		List<string> paths = new List<string>();
		// Each location with an icon adds one path, each epic location four more, each map gacha
		// two. Two iconed locations, one epic and one gacha give 2 + 4 + 2 = 8 paths.
		foreach (LocationModel.Param location in area.questList.locations)
		{
			if (!string.IsNullOrEmpty(location.iconName))
			{
				paths.Add(AreaModel.GetImageIconPath(area.areaId, location.iconName));
			}
			if (location.IsEpic())
			{
				paths.Add(AssetModel.Monster.GetAssetPath(location.epic.monsterId));
				paths.Add(AssetModel.Monster.GetMotionAssetPath(location.epic.monsterId, location.epic.motionName));
				paths.Add(AssetModel.EpicMonster.GetMapEffectAssetPath(location.epic.epicId));
				paths.Add(AssetModel.EpicMonster.GetWeaponAssetPath(location.epic.weapon.weaponId));
			}
		}
		foreach (LocationGachaModel.Param gacha in area.questList.mapGachas)
		{
			paths.Add(gacha.getPrefabString());
			paths.Add(gacha.getEffectPrefabString());
		}
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, (AssetsModel assets) => m_Resources = assets));

		// マップを歩くリーダー
		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadLeaderUnitArea());
		// Spawned at the origin on the adjust object's layer, then parented with zero local
		// position so it moves with that adjust transform.
		m_MapInfo.m_Character = Singleton<CharacterManager>.I.PopAreaCharacter(Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit, Vector3.zero, Quaternion.identity, m_MapInfo.m_CharacterAdjust.layer);
		m_MapInfo.m_Character.transform.parent = m_MapInfo.m_CharacterAdjust.transform;
		m_MapInfo.m_Character.transform.localPosition = Vector3.zero;

		// 合戦情報
		bool isCrusadeReceived = false;
		RequestCrusade(() => isCrusadeReceived = true);
		while (!isCrusadeReceived)
		{
			yield return null;
		}

		// ログインボーナス
		yield return StartCoroutine(RequestDailyBonus((DailyBonusModel.Param bonus) => m_DailyBonus = bonus));
		// The bonus prefab is loaded only when both the bonus and its loginBonus are present.
		if (m_DailyBonus != null && m_DailyBonus.loginBonus != null)
		{
			yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync("UI/Prefabs/UI_DailyBonus.prefab", this, CreateDailyBonusUI));
		}

		AreaLocationEventUpdate();
		SetupMapInAnimationFirst();
		onComplete(true);

		// Event mode goes through the event list request, which picks the place once the event
		// data arrives.
		if (Singleton<GlobalDataManager>.I.m_CommonSaveData.isEventMode)
		{
			RequestEventQuestList();
		}
		else
		{
			ChangePlace(Place.Map);
		}
		// The menus that the scene change closed open as the other screens open theirs, after the place's change has
		// reset the buttons, so that the bottom menu's tutorial finger and the button it opens stay.
		Singleton<OutGameManager>.I.Menu.OpenTopMenu();
		Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
	}

	/// <summary>
	/// The current area's quest list at the last difficulty (0 until the area is cleared). Yes
	/// retries, No leaves for the Fatal scene.
	/// </summary>
	IEnumerator RequestQuestList()
	{
		QuestListSendParam sendParam = new QuestListSendParam();
		sendParam.wid = Singleton<GlobalDataManager>.I.m_CurrentWorld.worldId;
		sendParam.aid = Singleton<GlobalDataManager>.I.m_CurrentArea.areaId;
		// Difficulty is sent only for a cleared area; otherwise 0.
		sendParam.hard = Singleton<GlobalDataManager>.I.m_CurrentArea.AreaStatus == AreaModel.Param.Status.Cleared ? Singleton<GlobalDataManager>.I.m_CommonSaveData.lastQuestDifficultyValue : 0;

		// Each Yes resends the same parameters; only success or No leaves the loop.
		while (true)
		{
			QuestListModel ret = null;
			yield return StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine<QuestListSendParam, QuestListModel>(QuestListModel.URL, sendParam, (QuestListModel r) => { ret = r; }));
			if (ret.Error == App.Network.Error.SUCCESS)
			{
				Singleton<GlobalDataManager>.I.m_CurrentArea.questList = ret.result;
				// The server flag is 1 to show the town mission shortcut; any other value hides
				// it.
				Singleton<GlobalDataManager>.I.isShowTownMissionShortCut = ret.result.showTownMission == 1;
				m_LocationInfo.m_Quests = ret.result.quests;
				m_FriendInfo.m_HelperInfos = ret.result.friends;
				m_NewsId = ret.result.newsId;
				yield break;
			}

			Dialog.Result? sel = null;
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, r => sel = r);
			while (sel == null)
			{
				yield return null;
			}
			if (sel != Dialog.Result.Yes)
			{
				SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				yield break;
			}
		}
	}

	/// <summary>
	/// One row a quest of the current location, stepping down 165 from the top of the list. A
	/// row's code is the location number and the row number, such as "3-2".
	/// </summary>
	void UpdateQuestList()
	{
		// Old rows go first, so calling this again for another location does not stack rows.
		foreach (UI_QuestListItem item in m_LocationInfo.m_QuestListItems)
		{
			Destroy(item.gameObject);
		}
		m_LocationInfo.m_QuestListItems.Clear();

		int locationId = Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId;
		// Only quests of the current location are listed, in their stored order.
		List<QuestModel.Param> quests = m_LocationInfo.m_Quests.FindAll(q => q.locationId == locationId);
		for (int i = 0; i < quests.Count; i++)
		{
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_QuestListItem")) as GameObject;
			obj.transform.parent = m_LocationInfo.m_QuestList.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.down * 165.0f * i;
			UI_QuestListItem item = obj.GetComponent<UI_QuestListItem>();
			// Rows call back into OnSelectQuest when picked and OnSkipQuestComplete when skipped.
			item.Open(quests[i], string.Format("{0}-{1}", m_CurrentLocationNo + 1, i + 1), OnSelectQuest, OnSkipQuestComplete);
			item.SetLockedQuest(quests[i].QuestStatus == QuestModel.Param.Status.Lock);
			m_LocationInfo.m_QuestListItems.Add(item);
		}
		// Resets the list's scroll to the top after rebuilding.
		Util.ClearPanelScroll(m_LocationInfo.m_QuestList, Vector3.zero);
	}

	/// <summary>
	/// The picked quest becomes the current one and the helper list follows.
	/// </summary>
	void OnSelectQuest(UI_QuestListItem item)
	{
		Singleton<GlobalDataManager>.I.m_CurrentQuest = item.m_Quest;
		m_CurrentQuestCode = item.m_QuestCode;
		ChangePlace(Place.Friend);
	}

	/// <summary>
	/// True when every quest of the location is complete. A location with no quests stays true,
	/// since nothing clears the flag.
	/// </summary>
	bool IsLocationCompleted(int locationId)
	{
		IEnumerable<QuestModel.Param> query = from q in m_LocationInfo.m_Quests where q.locationId == locationId select q;
		var resultLists = query.ToList ();
		bool allCleared = true;
		resultLists.ForEach (
			q => {
				if (!q.IsComplete) {
					allCleared = false;
				}
			}
		);
		return allCleared;
	}

	//--------
	// Request
	// NEW UI

	void RequestWorldList(Action onComplete)
	{
		Singleton<NetworkManager>.I.Request<WorldListModel>(WorldListModel.URL, (ret) =>
		{
			if(ret.Error == App.Network.Error.SUCCESS)
			{
				var list = ret.result.worlds;
				var query = from w in list where w.id == Singleton<GlobalDataManager>.I.m_CommonSaveData.lastWorldId select w;
				// Takes the world whose id matches lastWorldId, or the first in the list, and
				// stores its id back so the next opening keeps it.
				var current = query.Count() > 0 ? query.FirstOrDefault() : list[0];

				Singleton<GlobalDataManager>.I.m_CurrentWorld = current;
				Singleton<GlobalDataManager>.I.m_CommonSaveData.lastWorldId = current.id;
				onComplete();
			}
			else
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, sel =>
					{
						if(sel == Dialog.Result.Yes)									
						{
							// Yes repeats the whole request with the same callback; No leaves for
							// the Fatal scene.
							RequestWorldList(onComplete);
						}
						else
						{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});

			}
		}, string.Empty);
	}

	void RequestAreaList(Action onComplete)
	{
		var sendParam = new AreaListSendParam();
		sendParam.wid = Singleton<GlobalDataManager>.I.m_CurrentWorld.worldId;

		Singleton<NetworkManager>.I.Request<AreaListSendParam, WorldModel>(WorldModel.URL, sendParam, (ret) =>
		{
			if(ret.Error == App.Network.Error.SUCCESS)
			{
				var list = ret.result.areas;
				// Areas are stored on the current world before one is picked, with the same
				// fallback to the first entry.
				Singleton<GlobalDataManager>.I.m_CurrentWorld.areas = list;

				var query = from a in list where a.areaId == Singleton<GlobalDataManager>.I.m_CommonSaveData.lastAreaId select a;
				var current = query.Count() > 0 ? query.FirstOrDefault() : list[0];

				Singleton<GlobalDataManager>.I.m_CurrentArea = current;
				Singleton<GlobalDataManager>.I.m_CommonSaveData.lastAreaId = current.areaId;
				onComplete();
			}
			else
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, sel =>
					{
						if(sel == Dialog.Result.Yes)
						{
							RequestAreaList(onComplete);
						}
						else
						{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});

			}
		}, string.Empty);
	}

	// イベントクエスト再開処理
	void TryResumeEventQuestList()
	{
		// The do/while(false) is a block that break can leave early. Resume needs the flag set, a
		// current location, and an event location with the same id.
		bool enableResume = false;
		LocationEventModel.Param resumeTargetEventLocation = null;
		do
		{
			if(!Singleton<GlobalDataManager>.I.m_CommonSaveData.enableLastEventResume)
			{
				break;
			}
			var lastEventLocation = Singleton<GlobalDataManager>.I.m_CurrentLocation;
			if(lastEventLocation == null)
			{
				break;
			}
			resumeTargetEventLocation = Singleton<GlobalDataManager>.I.m_CurrentEvent.events.Find(eventloc => eventloc.locationId == lastEventLocation.locationId);
			if(resumeTargetEventLocation == null)
			{
				break;
			}
			enableResume = true;
		} while(false);

		// Both flags are cleared whatever the outcome, so a resume happens at most once after a
		// quest.
		Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastQuestEvent = false;
		Singleton<GlobalDataManager>.I.m_CommonSaveData.enableLastEventResume = false;
		if(enableResume)
		{
			// Resuming swaps in the event's location and quests and opens the location; otherwise
			// the event list opens.
			Singleton<GlobalDataManager>.I.m_CurrentLocation = resumeTargetEventLocation;
			m_LocationInfo.m_Quests = Singleton<GlobalDataManager>.I.m_CurrentEvent.quests;
			ChangePlace( Place.Location );
		}
		else
		{
			ChangePlace( Place.EventSelect );
		}

	}

	void RequestEventQuestList()
	{
		// Pending scene changes from the difficulty buttons are cancelled before the event list
		// takes over.
		if ( this.difficultButton != null ) {
			this.difficultButton.CancelChangeOutGame();
		}

		if ( this.difficultBundleButton != null ) {
			this.difficultBundleButton.CancelChangeOutGame();
		}

		// Blocks input while the request is in flight. It is released on success or on No, and
		// stays on while Yes retries.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<QuestEventListModel>(QuestEventListModel.URL, ret =>
		{
			if(ret.Error == App.Network.Error.SUCCESS)
			{
				Singleton<GlobalDataManager>.I.m_CurrentEvent = ret.result;
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				Singleton<GlobalDataManager>.I.m_CommonSaveData.isEventMode = true;
				TryResumeEventQuestList();
			}
			else
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, sel =>
					{
						if(sel == Dialog.Result.Yes)
						{
							RequestEventQuestList();
						}
						else
						{
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});

			}
		}, string.Empty);
	}

	/// <summary>
	/// Passes the version and startup bundle check's result to onComplete.
	/// </summary>
	private void RequestCheckStartupData( Action<bool> onComplete ) {
		StartCoroutine( Singleton<OutGameManager>.I.CheckVersionStartupDownloadBundles( this, ( r ) => {
			onComplete( r );
		} ) );
	}

	// クエストを作る
	void RequestQuestGenerate(QuestGenerateModel.RequestSendForm sendParam)
	{
		// Input is blocked during generation; the request runs only when the startup bundle check
		// reports valid.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		// ASSET取得前に編成したりすることがあるかもしれないので、チェックしておきたい
		RequestCheckStartupData( delegate ( bool isValid ) {
			if ( isValid == false ) {
				return;
			}

			string msg = string.Empty;
			// クエストパラメータ生成
			Singleton<NetworkManager>.I.Request<QuestGenerateModel.RequestSendForm, QuestGenerateModel>(QuestGenerateModel.addres, sendParam, ret =>
				{
					switch(ret.Error)
					{
					// The quest is not open: after OK, an event area is replaced by the area from
					// SetCurrentAreaFromPost and the Area scene reloads.
					case App.Network.Error.ERR_QUEST_NOT_OPEN:
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (sel) =>
		                                          {
							if(Singleton<GlobalDataManager>.I.m_CurrentArea.IsEvent) {
								Singleton<GlobalDataManager>.I.SetCurrentAreaFromPost();
							}
		                            SceneManager.ChangeOutGame( OutGameManager.Scene.Area );
		                        });
						break;
					case App.Network.Error.SUCCESS:
						{
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							SetOverAll(true);

							//デッキNoをローカルに保存する処理
							Singleton<GlobalDataManager>.I.m_Player.status.deckNo = m_DeckInfo.m_CurrentDeckNo;

							// コピーしておく
							Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest = ret.result;

							//　戦闘復帰情報に残してゲームシーンか、エリアシーンかの判定をするために使う
							Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastQuestEvent = Singleton<GlobalDataManager>.I.m_CommonSaveData.isEventMode;

							//　クエストリタイア処理で使うので更新する
							Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastQuestEvent = Singleton<GlobalDataManager>.I.m_CommonSaveData.isEventMode;
							// TryResumeEventQuestList reads these flags after the battle to return
							// to the event location.
							Singleton<GlobalDataManager>.I.m_CommonSaveData.enableLastEventResume = Singleton<GlobalDataManager>.I.m_CommonSaveData.isEventMode;

							Singleton<SoundManager>.I.Play( SoundManager.JINGLE.Missionstart, false);
							Singleton<SoundManager>.I.StopBGM(0.0f);
							Singleton<CoopManager>.I.Clear();

							// フラグをfalseにしておこう
							Singleton<GlobalDataManager>.I.isExploreQuest = false;

							// Saves the deck number, keeps the generated quest, stops the BGM and
							// clears coop state before the scene change.
							Singleton<OutGameManager>.I.ChangeScene( OutGameManager.Scene.GoToInGame, true);
							break;
						}
					// Cost, weapon and accessory limits each show their own message, then send the
					// user to the Inn scene.
					case App.Network.Error.ERR_QUEST_COST_OVER:
						{
							msg = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ERR_QUEST_COST_OVER );
							Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, (sel) => {
								SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
							}, false );
							break;
						}
					case App.Network.Error.ERR_QUEST_WEAPON_OVER:
						{
							msg = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ERR_QUEST_WEAPON_OVER );
							Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, (sel) => {
								SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
							}, false );
							break;
						}
						case App.Network.Error.ERR_QUEST_ACCESSORY_OVER:
						{
							msg = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ERR_QUEST_ACCESSORY_OVER );
							Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, (sel) => {
								SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
							}, false );
							break;
						}
					// Uses the quest's restriction text when present, adds a deck change prompt;
					// Yes goes to the Inn, No unblocks input and stays here.
					case App.Network.Error.ERR_QUEST_RESTRICT_VIOLATE:
						{
							QuestModel.Param quest = Singleton<GlobalDataManager>.I.m_CurrentQuest;
							if(quest.restrict != null && !string.IsNullOrEmpty(quest.restrict.text))
							{
								msg = string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ERR_QUEST_RESTRICT_VIOLATE_TEXT ), quest.restrict.text );
							}
							else
							{
								msg = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ERR_QUEST_RESTRICT_VIOLATE);
							}
							msg = msg + "\n\n" + Singleton<MessageManager>.I.GetMessage( Message.Common_msg.CONFIRM_DECK_CHANGE );
							Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, msg, (sel) => {
								// はい（変更する）：UI_InnへSCENE遷移し、デッキ編成メニュー画面へ遷移します
								// いいえ（変更しない）：戻る
								// デッキ編成は別のシーンになるので、戻ってきた時のことを考えここでは画面遷移Ⅴはしない
								if( sel == Dialog.Result.Yes ) {
									SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
								} else {
									Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
								}
							}, false );
							break;
						}
					default:
						// Yes retries the whole generation, including the startup check; No
						// unblocks input and leaves for the Fatal scene.
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, sel =>
							{
								if(sel == Dialog.Result.Yes)
								{
									RequestQuestGenerate(sendParam);
								}
								else
								{
									Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
									SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
								}
							});
						break;
					}
				}, string.Empty);
		});
	}

	#endregion Method
}
