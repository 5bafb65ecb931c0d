/*
 * Holds the data the whole game shares: the player and account, the saved settings and flags, the
 * current world, area, location and quest, the master tables, and the requests that screens leave
 * for the next screen (m_Environment). It lives for the whole run. Awake reads the saved account,
 * common save data, settings and an interrupted quest back from SaveData; SaveApplicationData
 * writes them out again. The master tables are loaded as JSON text assets under Data/ (the race
 * killer master comes from the API server); a table this build does not carry stays empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GlobalDataManager : Singleton<GlobalDataManager>
{
	public const float Epsilon = 0.0001f;
	public static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	/// <summary>
	/// Names of the app arguments (m_AppArgKeys) that the server hands over at log-in.
	/// </summary>
	public const string APPARGKEY_FRIENDLINK = "friendlink";
	public const string APPARGKEY_INVITETOMULTI = "invitetomulti";

	public const string EXPLORE_TUTORIAL_TOWN_TALK = "talk_explore_tutorial_town";

	/// <summary>
	/// お知らせ、規約、ヘルプのページ (API server web pages)
	/// </summary>
	public static readonly string NotificationUrl_News = NetworkManager.APP_HOST + "webview/news";
	public static readonly string NotificationUrl_Help = NetworkManager.APP_HOST + "webview/help";
	public static readonly string NotificationUrl_ExploreHelp = NetworkManager.APP_HOST + "webview/help/explore";
	public static readonly string NotificationUrl_SecondEvolvHelp = NetworkManager.APP_HOST + "webview/help/secondevolve";
	public static readonly string NotificationUrl_CardAgencyHelp = NetworkManager.APP_HOST + "webview/help/cardagency";
	public static readonly string NotificationUrl_Agreement_Play = NetworkManager.APP_HOST + "webview/agreement/play";
	public static readonly string NotificationUrl_Agreement_Syotori = NetworkManager.APP_HOST + "webview/agreement/syotori";
	public static readonly string NotificationUrl_Agreement_Kessai = NetworkManager.APP_HOST + "webview/agreement/kessai";
	public static readonly string NotificationUrl_Agreement_Crystal = NetworkManager.APP_HOST + "webview/agreement/crystal";
	public static readonly string NotificationUrl_Agreement_Present = NetworkManager.APP_HOST + "webview/agreement/present";

	/// <summary>
	/// Set once the old cache directory has been removed in this run.
	/// </summary>
	public static bool IsOldCacheRemoved = false;

	/// <summary>
	/// 保存するアカウント情報
	/// </summary>
	[Serializable]
	public class Account
	{
		public string token = string.Empty;
		public string userHash = string.Empty;
		public int region;
	}

	/// <summary>
	/// 画面をまたいで渡す情報. A screen sets a request and the screen it opens reads and clears it.
	/// </summary>
	public class Environment
	{
		public DefaultWeaponModel.Param defaultWeapons = new DefaultWeaponModel.Param();
		public bool isQuestClear;
		public bool autoPullMapGacha;
		public bool autoPullMapWeaponGacha;
		public int autoPullMapGachaNum;
		public bool autoOpenWeaponShop;
		public bool autoOpenWeaponShopEnhance;
		public bool autoOpenWeaponShopUpgrade;
		public bool autoOpenWeaponShopChange;
		public bool autoOpenInnLeaderSoul;
		public bool autoOpenCoop2;
		public bool autoOpenCoop4;
		public int coopDifficulty;
		public int Single2PLobbyId;
		public int Single2PQuestId;
	}

	/// <summary>
	/// 端末に保存する共通データ
	/// </summary>
	[Serializable]
	public class CommonSaveData
	{
		/// <summary>
		/// 既読フラグ
		/// </summary>
		[Serializable]
		public class Read
		{
			public List<string> tutorials = new List<string>();
			public List<string> locationTalks = new List<string>();
			public List<int> locationSpawns = new List<int>();
			public List<int> locationSpawnsHard = new List<int>();
			public List<int> locationSpawnsNightMare = new List<int>();
			public List<string> townBuildings = new List<string>();
			public string titleSkipVersionName = string.Empty;
			public string lastRecommendUpdateVersionName = string.Empty;
			public int lastNewsId;

			public bool IsTutorial(string name) { return tutorials.Contains(name); }
			public void SetTutorial(string name) { if (!tutorials.Contains(name)) tutorials.Add(name); }
			public void UnsetTutorial(string name) { tutorials.Remove(name); }
			public bool IsLocationTalk(string name) { return locationTalks.Contains(name); }
			public void SetLocationTalk(string name) { if (!locationTalks.Contains(name)) locationTalks.Add(name); }
			public bool IsLocationSpawn(int locationId) { return locationSpawns.Contains(locationId); }
			public void SetLocationSpawn(int locationId) { if (!locationSpawns.Contains(locationId)) locationSpawns.Add(locationId); }
			public bool IsLocationSpawnHard(int locationId) { return locationSpawnsHard.Contains(locationId); }
			public void SetLocationSpawnHard(int locationId) { if (!locationSpawnsHard.Contains(locationId)) locationSpawnsHard.Add(locationId); }
			public bool IsLocationSpawnNightMare(int locationId) { return locationSpawnsNightMare.Contains(locationId); }
			public void SetLocationSpawnNightMare(int locationId) { if (!locationSpawnsNightMare.Contains(locationId)) locationSpawnsNightMare.Add(locationId); }
			public bool IsTownBuilding(string name) { return townBuildings.Contains(name); }

			/// <summary>
			/// The rune has been met once the player holds one: the inn's soul board tutorial follows.
			/// </summary>
			public bool IsMetRune() { return Singleton<GlobalDataManager>.I.m_Player.stockItems.Exists(item => item.CategoryGroup_ == ItemModel.Param.CategoryGroup.Rune); }
		}

		/// <summary>
		/// 一覧の並び順
		/// </summary>
		[Serializable]
		public class Sort
		{
			public ConfigModel.Param.SortTypeCharacter unitEditType;
			public ConfigModel.Param.SortOrder unitEditOrder;
			public ConfigModel.Param.SortTypeWeapon weaponEditType;
			public ConfigModel.Param.SortOrder weaponEditOrder;
			public ConfigModel.Param.SortTypeAccessory accessoryEditType;
			public ConfigModel.Param.SortOrderAccessory accessoryEditOrder;
		}

		/// <summary>
		/// 一覧の絞り込み
		/// </summary>
		[Serializable]
		public class Filter
		{
			public List<ConfigModel.Param.FilterTypeCharacter> unitEditFilterTypes = new List<ConfigModel.Param.FilterTypeCharacter>();
			public List<ConfigModel.Param.FilterTypeWeapon> weaponEditFilterTypes = new List<ConfigModel.Param.FilterTypeWeapon>();
			public List<Refer.BuildingCategory> buildingStorageFilterTypes = new List<Refer.BuildingCategory>();
			public List<ConfigModel.Param.FilterTypeAccessory> accessoryEditFilterTypes = new List<ConfigModel.Param.FilterTypeAccessory>();
		}

		/// <summary>
		/// 表示したヒントの位置
		/// </summary>
		[Serializable]
		public class ShowParam
		{
			public int hint;
			public int questFailedHint;
			public int HintIfQuestHas;
		}

		/// <summary>
		/// 向きを変えた飾り(送信待ち)
		/// </summary>
		[Serializable]
		public class BuildingDirection
		{
			public XorInt ubid;
			public XorInt direction;
		}

		public Read read = new Read();
		public Sort sort_v2 = new Sort();
		public Filter filter = new Filter();
		public ShowParam showParam = new ShowParam();
		public List<BuildingDirection> townDecorationDirection = new List<BuildingDirection>();

		public int lastWorldId = -1;
		public int lastAreaId = -1;
		public int lastLocationId = -1;
		public int lastQuestDifficultyValue;
		public bool isEventMode;
		public bool isLastQuestEvent;
		public bool enableLastEventResume;
		public bool isCrusadeMode;
		public int exploreDeckNo;
		public bool hasFirstRainbow = true;
		public bool isGraphicsRecommended;

		public string townMissionClearExpire = string.Empty;
		public string townMissionNewExpire = string.Empty;
		public Dictionary<int, int> townBuildingHaveNums = new Dictionary<int, int>();
		public bool isTownBuildingHaveNumAccessed;
		public DateTime loginBonusCheckTime;

		public AreaModel.Param.Difficulty LastQuestDifficulty
		{
			get { return (AreaModel.Param.Difficulty)lastQuestDifficultyValue; }
			set { lastQuestDifficultyValue = (int)value; }
		}

		public int GetTownBuildingHaveNum(int bId)
		{
			int num;
			return townBuildingHaveNums.TryGetValue(bId, out num) ? num : 0;
		}

		public void SetTownBuildingHaveNum(int bId, int num)
		{
			townBuildingHaveNums[bId] = num;
		}

		public bool IsTownBuildingHaveNumAccessFirst()
		{
			return !isTownBuildingHaveNumAccessed;
		}

		public void SetTownBuildingHaveNumAccessed()
		{
			isTownBuildingHaveNumAccessed = true;
		}

		/// <summary>
		/// The login bonus is checked once a day: true until UpdateCheckLoginBonusClock marks today.
		/// </summary>
		public bool IsCheckLoginBonusClock()
		{
			return loginBonusCheckTime.Date != DateTime.UtcNow.Date;
		}

		public void UpdateCheckLoginBonusClock()
		{
			loginBonusCheckTime = DateTime.UtcNow;
		}

		public void ResetLoginBonusClock()
		{
			loginBonusCheckTime = DateTime.MinValue;
		}
	}

	/// <summary>
	/// 報酬アイテム. type is the API's reward type.
	/// </summary>
	[Serializable]
	public class Item
	{
		public enum Type
		{
			CHARA = 1,
			GOLD = 2,
			JEWEL = 5,
			WEAPON = 6,
			ORNAMENT = 7,
			ITEM = 8,
			SOUL = 9,
			EXP = 10,
		}

		public int type;
		public int num;
		public int id;
		public int rarity;

		public Type eType
		{
			get { return (Type)type; }
		}
	}

	/// <summary>
	/// 到達報酬. loop 1 repeats the reward every loopNum after targetNum.
	/// </summary>
	[Serializable]
	public class RewardItem
	{
		public int targetNum;
		public int loop;
		public int loopNum;
		public int boxRarity;
		public List<Item> items = new List<Item>();
	}

	/// <summary>
	/// 射出武器(弾)のマスター
	/// </summary>
	[Serializable]
	public class ProjectileWeapon
	{
		/// <summary>
		/// 炸裂. OrderId picks the hit data of the shooter's attack.
		/// </summary>
		[Serializable]
		public class Burst
		{
			public int OrderId;
			public float Range;
			public float Height;
			public float LifeTime;
			public int EffectId = -1;
			public string SE;
			public float wait;
		}

		/// <summary>
		/// 子弾. BurstNo below 0 fires after WaitTime; otherwise it fires with that burst. AttackNo
		/// picks the hit data of the shooter's attack; Offset and Rotate place it from the parent.
		/// </summary>
		[Serializable]
		public class Bullet
		{
			public int BulletId;
			public int BurstNo = -1;
			public float WaitTime;
			public int Count;
			public float Interval;
			public int AttackNo;
			public float Speed;
			public Vector3 Offset;
			public float Rotate;
		}

		public int burretId;
		public double lifeTime;
		public int hitCount;
		public float burstRange;
		public float burstHeight;
		public int burstEffectId = -1;
		public bool isBurstOnGround;
		public bool isHorizontalOnBurst;
		public bool isDistanceAttenator;
		public List<Burst> Bursts = new List<Burst>();
		public List<Bullet> Bullets = new List<Bullet>();

		/// <summary>
		/// The bullet this one turns into: its first child bullet other than itself.
		/// </summary>
		public int GetTransformBulletID()
		{
			Bullet bullet = Bullets.Find(b => b.BulletId != burretId);
			return bullet != null ? bullet.BulletId : burretId;
		}

		public List<int> GetEffectIds()
		{
			List<int> ids = new List<int>();
			if (burstEffectId > 0)
			{
				ids.Add(burstEffectId);
			}
			foreach (Burst burst in Bursts)
			{
				if (burst.EffectId > 0)
				{
					ids.Add(burst.EffectId);
				}
			}
			return ids;
		}
	}

	/// <summary>
	/// 配置オブジェクトのマスター. script names the behaviour the object gets.
	/// </summary>
	[Serializable]
	public class PlacementObjectData
	{
		public string script;
	}

	/// <summary>
	/// ステージの環境 (by map name)
	/// </summary>
	[Serializable]
	public class StageEnvironment
	{
		public Color mulColor = Color.white;
	}

	/// <summary>
	/// ボード(掲示板)の状態
	/// </summary>
	public class BoardParameter
	{
		public int globalRoomId;
		public long globalFromTime;
	}

	public PlayerModel.Param m_Player = new PlayerModel.Param();
	public Account m_Account = new Account();
	public CommonSaveData m_CommonSaveData = new CommonSaveData();
	public ConfigModel.Param m_Config = new ConfigModel.Param();
	/// <summary>
	/// The tutorial step comes with the player's status, so every answer that carries the status moves it.
	/// </summary>
	public Tutorial m_Tutorial
	{
		get { return m_Player.status.tutorial; }
	}
	public Environment m_Environment = new Environment();
	public BoardParameter m_BoardParameter = new BoardParameter();
	public Dictionary<string, string> m_AppArgKeys = new Dictionary<string, string>();

	[NonSerialized]
	public WorldModel.Param m_CurrentWorld;
	[NonSerialized]
	public AreaModel.Param m_CurrentArea;
	[NonSerialized]
	public LocationModel.Param m_CurrentLocation = new LocationModel.Param();
	[NonSerialized]
	public QuestModel.Param m_CurrentQuest = new QuestModel.Param();
	[NonSerialized]
	public QuestGenerateModel.Param m_CurrentGeneratedQuest = new QuestGenerateModel.Param();
	[NonSerialized]
	public QuestEventListModel.Param m_CurrentEvent;
	public int m_ChangeAreaId;
	[NonSerialized]
	public UnitModel.Param m_Helper;
	[NonSerialized]
	public HelperInfo m_HelperInfo;
	[NonSerialized]
	public WeaponModel.Param m_LastEnhancedWeapon;
	[NonSerialized]
	public DeckModel.Param m_ExploreDeckForQuest;
	[NonSerialized]
	public TownModel.Param m_FriendCity;
	[NonSerialized]
	public CrusadeStatusModel m_CrusadeStatus;
	public bool m_IsResetUser;

	/// <summary>
	/// The quest that was running when the app last ended, or null.
	/// </summary>
	[NonSerialized]
	public InGameManager.SaveData inGame;

	[NonSerialized]
	public TownMasterModel.Param townMaster;
	public TribeMasterModel.Param m_TribeMaster = new TribeMasterModel.Param();
	public RaceKillerMasterModel.Param m_RaceKillerMaster = new RaceKillerMasterModel.Param();
	public List<ProjectileWeapon> projectileWeapons = new List<ProjectileWeapon>();
	[NonSerialized]
	public PlacementObjectData[][] placementObjectDatas;
	public Dictionary<string, StageEnvironment> stageEnvironments = new Dictionary<string, StageEnvironment>();
	public Dictionary<int, List<string>> monsterMotions = new Dictionary<int, List<string>>();

	public Color[] TeamColors = new Color[] { Color.green, Color.red, Color.blue, Color.yellow };

	public bool isCrusade;
	public int crusadeEventId;
	public bool isExploreQuest;
	public bool isExploreOpen;
	public bool exploreTutorial;
	public bool resumeExploreList;
	public bool IsExploreWeaponEditOpen;
	public float weightLv;
	public float weightRarity;
	public int crystalPerSecondsExplore;
	public bool isEnableFollowMatch;
	public bool isShowTownMissionShortCut;
	public bool isEnableLowmemoryMode;
	public bool IsChangeTheme;
	public bool IsSwitchBtnFlag;
	public bool UseSplitBundle;
	public bool NeedReboot;
	public int PlayerLanguageId;
	public int RegistPlayerLanguageId;

	/// <summary>
	/// 現在時刻(UTC)
	/// </summary>
	public DateTime m_CurrentTime
	{
		get { return DateTime.UtcNow; }
	}

	/// <summary>
	/// An interrupted quest is taken up again at start.
	/// </summary>
	public bool IsReturnQuest
	{
		get { return inGame != null; }
	}

	/// <summary>
	/// The explore tutorial starts from town until its town talk has been read.
	/// </summary>
	public bool EnableExploreTutorialTown
	{
		get { return exploreTutorial && !m_CommonSaveData.read.IsTutorial(EXPLORE_TUTORIAL_TOWN_TALK); }
	}

	protected override void Awake()
	{
		base.Awake();

		m_Account = SaveData.GetData<Account>(SaveData.Key.Account) ?? m_Account;
		m_CommonSaveData = SaveData.GetData<CommonSaveData>(SaveData.Key.CommonSaveData) ?? m_CommonSaveData;
		m_Config = SaveData.GetData<ConfigModel.Param>(SaveData.Key.Config) ?? m_Config;
		inGame = SaveData.GetData<InGameManager.SaveData>(SaveData.Key.InGame);
	}

	/// <summary>
	/// 端末に保存. During a quest, the quest is kept so it can be taken up again.
	/// </summary>
	public void SaveApplicationData()
	{
		SaveData.SetData(SaveData.Key.Account, m_Account);
		SaveData.SetData(SaveData.Key.CommonSaveData, m_CommonSaveData);
		SaveData.SetData(SaveData.Key.Config, m_Config);
		// A co-op battle is not taken up again alone on the next start.
		if (Singleton<InGameManager>.IsValid() && !(Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop))
		{
			SaveData.SetData(SaveData.Key.InGame, Singleton<InGameManager>.I.CreateSavedata());
		}
		SaveData.Save();
	}

	/// <summary>
	/// The quest has ended: saves and forgets the kept quest and its helper, which the next battle takes anew.
	/// </summary>
	public void SaveAndClearInGameKey()
	{
		inGame = null;
		m_Helper = null;
		SaveData.DeleteData(SaveData.Key.InGame);
		SaveData.SetData(SaveData.Key.CommonSaveData, m_CommonSaveData);
		SaveData.SetData(SaveData.Key.Config, m_Config);
		SaveData.Save();
	}

	/// <summary>
	/// Lets the device sleep again after timeOutSec seconds without input (the system's own time
	/// when 0), or keeps it awake.
	/// </summary>
	public void SetSleepTimeOutEnable(bool enable, float timeOutSec = 0f)
	{
		if (!enable)
		{
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
		}
		else
		{
			Screen.sleepTimeout = timeOutSec > 0f ? (int)timeOutSec : SleepTimeout.SystemSetting;
		}
	}

	/// <summary>
	/// The area to go back to from an event area: the last area of the current world that is not an event area, kept
	/// as the last area, which the area screen opens.
	/// </summary>
	public void SetCurrentAreaFromPost()
	{
		if (m_CurrentWorld == null || m_CurrentWorld.areas.Count == 0)
		{
			return;
		}
		AreaModel.Param area = m_CurrentWorld.areas.FindLast(a => !a.IsEvent);
		m_CurrentArea = area ?? m_CurrentWorld.areas[0];
		m_CommonSaveData.lastAreaId = m_CurrentArea.areaId;
	}

	public void RefreshExploreDeck()
	{
		if (m_ExploreDeckForQuest == null)
		{
			return;
		}
		foreach (UnitModel.Param unit in m_ExploreDeckForQuest.units)
		{
			unit.Card = m_Player.stockCards.FirstOrDefault(c => c.ucId == unit.ucId);
			unit.Weapon = m_Player.stockWeapons.FirstOrDefault(w => w.uwId == unit.UwId);
			unit.Accessory = m_Player.stockAccessories.FirstOrDefault(a => a.uaId == unit.uaId);
		}
	}

	public bool IsNameRegistered()
	{
		return !string.IsNullOrEmpty(m_Player.info.name);
	}

	/// <summary>
	/// 4ツ星事象戦か
	/// </summary>
	public bool IsFourStar()
	{
		return m_CurrentQuest != null && m_CurrentQuest.eventCode == (int)QuestModel.Param.EventCode.FOUR_STAR;
	}

	/// <summary>
	/// A friend link handed over at log-in is still waiting.
	/// </summary>
	public bool IsValidMutualFollow()
	{
		return IsValidAppArg(APPARGKEY_FRIENDLINK);
	}

	/// <summary>
	/// A co-op invitation handed over at log-in is still waiting.
	/// </summary>
	public bool IsValidInviteToMulti()
	{
		return IsValidAppArg(APPARGKEY_INVITETOMULTI);
	}

	private bool IsValidAppArg(string argKey)
	{
		string key;
		return m_AppArgKeys.TryGetValue(argKey, out key) && !string.IsNullOrEmpty(PlayerPrefs.GetString(key));
	}

	public void UpdateUserLanguage(int languageId)
	{
		PlayerLanguageId = languageId;
		RegistPlayerLanguageId = languageId;
	}

	#region タウンミッション
	/// <summary>
	/// Keeps the town mission expiry times the server gave, which the town mission icons read.
	/// </summary>
	public void SaveTownMissionAccessToken()
	{
		m_CommonSaveData.townMissionClearExpire = m_Player.status.townMissionClearExpire.date;
		m_CommonSaveData.townMissionNewExpire = m_Player.status.townMissionNewExpire.date;
		SaveData.SetData(SaveData.Key.CommonSaveData, m_CommonSaveData);
		SaveData.Save();
	}

	public void ClearTownMissionSave()
	{
		m_CommonSaveData.townMissionClearExpire = string.Empty;
		m_CommonSaveData.townMissionNewExpire = string.Empty;
	}

	public void UpdateTownMissionClearExpire(string date)
	{
		m_Player.status.townMissionClearExpire.date = date;
		SaveTownMissionAccessToken();
	}

	public DateTime GetTownMissionClearExpireDate()
	{
		return ParseDate(m_CommonSaveData.townMissionClearExpire);
	}

	public DateTime GetTownMissionNewExpireDate()
	{
		return ParseDate(m_CommonSaveData.townMissionNewExpire);
	}

	private static DateTime ParseDate(string date)
	{
		DateTime time;
		return DateTime.TryParse(date, out time) ? time : DateTime.MinValue;
	}

	/// <summary>
	/// 建設完了の通知. This build has no local notifications.
	/// </summary>
	public void SetTownConstructLocalNotification(DateTime time)
	{
	}
	#endregion

	#region アセット
	/// <summary>
	/// This build carries its assets itself, so there are no bundle versions or language bundles to
	/// refresh and the request is done at once.
	/// </summary>
	public void UpdateAssetLanguageListRequest(Action onComplete)
	{
		onComplete();
	}

	public void UpdateAssetBundleVersionRequest(Action onComplete)
	{
		onComplete();
	}

	public void ResetSplitBundleFlag()
	{
		UseSplitBundle = false;
	}

	/// <summary>
	/// キャッシュ削除. This build downloads no asset bundles, so the cache is what ResourceManager
	/// holds; with isAll the cache folder that older versions left goes as well.
	/// </summary>
	public void ClearCache(bool isAll = true)
	{
		Singleton<ResourceManager>.I.CheckRemoveAllAsset();
		if (isAll && NetworkManager.HasOldCacheDirectory)
		{
			ClearOldCache();
		}
	}

	/// <summary>
	/// Removes the cache directory that older versions used.
	/// </summary>
	public void ClearOldCache()
	{
		System.IO.Directory.Delete(System.IO.Path.Combine(Application.persistentDataPath, "Cache"), true);
	}

	/// <summary>
	/// Starts the game again from the title, keeping the saved data.
	/// </summary>
	public void SoftReset()
	{
		SaveApplicationData();
		OutGameManager.m_DefaultScene = OutGameManager.Scene.Title;
		SceneManager.ChangeScene(SceneManager.Scene.OutGame);
	}
	#endregion

	#region マスター
	public IEnumerator LoadMonsterMotions(List<int> monsterIds, Action onComplete = null, bool isUnload = true, UnityEngine.Object owner = null)
	{
		foreach (int monsterId in monsterIds)
		{
			if (monsterMotions.ContainsKey(monsterId))
			{
				continue;
			}
			List<string> motions = null;
			yield return StartCoroutine(LoadMaster<List<string>>("Data/anim_" + monsterId.ToString("D8") + ".bytes", owner, m => motions = m));
			monsterMotions[monsterId] = motions ?? new List<string>();
		}
		if (onComplete != null)
		{
			onComplete();
		}
	}

	public IEnumerator LoadTribeMaster(UnityEngine.Object owner)
	{
		yield return StartCoroutine(LoadMaster<TribeMasterModel.Param>("Data/TribeMaster.json", owner, m => m_TribeMaster = m));
	}

	public IEnumerator LoadRaceKillerMaster()
	{
		bool isExec = true;
		Singleton<NetworkManager>.I.Request<RaceKillerMasterModel>(RaceKillerMasterModel.Param.path, (RaceKillerMasterModel ret) =>
		{
			if (ret.Error == App.Network.Error.None)
			{
				m_RaceKillerMaster = ret.result;
			}
			isExec = false;
		});
		while (isExec)
		{
			yield return null;
		}
	}

	public IEnumerator LoadProjectileWeaponData(UnityEngine.Object owner, bool isUnload = true)
	{
		yield return StartCoroutine(LoadMaster<ProjectileWeaponListModel>("Data/ProjectileWeapon.bytes", owner, m => projectileWeapons = m.pw));
	}

	public IEnumerator LoadPlacementObjectData(UnityEngine.Object owner, bool isUnload = true)
	{
		placementObjectDatas = new PlacementObjectData[0][];
		yield return StartCoroutine(LoadMaster<PlacementObjectData[][]>("Data/PlacementObject.bytes", owner, m => placementObjectDatas = m));
	}

	public IEnumerator LoadStageEnvironmentData(UnityEngine.Object owner, bool isUnload = true)
	{
		yield return StartCoroutine(LoadMaster<Dictionary<string, StageEnvironment>>("Data/Environment.bytes", owner, m => stageEnvironments = m));
	}

	public void LoadProjectileWeaponDataRequest(UnityEngine.Object owner)
	{
		StartCoroutine(LoadProjectileWeaponData(owner));
	}

	public void LoadPlacementObjectDataRequest(UnityEngine.Object owner)
	{
		StartCoroutine(LoadPlacementObjectData(owner));
	}

	public void LoadStageEnvironmentDataRequest(UnityEngine.Object owner)
	{
		StartCoroutine(LoadStageEnvironmentData(owner));
	}

	public PlacementObjectData GetPlacementObjectData(int typeId)
	{
		int scid = typeId / 10000;
		int oid = typeId % 10000;
		if (placementObjectDatas == null || scid >= placementObjectDatas.Length || placementObjectDatas[scid] == null || oid >= placementObjectDatas[scid].Length)
		{
			return null;
		}
		return placementObjectDatas[scid][oid];
	}

	/// <summary>
	/// Loads a master table kept as a JSON text asset; onLoaded is not called when the table is not
	/// there or empty.
	/// </summary>
	private IEnumerator LoadMaster<T>(string path, UnityEngine.Object owner, Action<T> onLoaded)
	{
		TextAsset text = null;
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(path, owner != null ? owner : this, (AssetModel asset) =>
		{
			text = asset.asset as TextAsset;
		}));
		if (text != null && !string.IsNullOrEmpty(text.text))
		{
			onLoaded(JSONSerializer.Deserialize<T>(text.text));
		}
	}
	#endregion
}
