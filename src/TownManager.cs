/*
 * Runs the town scene: it builds the town UI, loads master data and the player's own or a friend's
 * town, and then hands control to a state machine. Awake creates three UI prefabs and looks up
 * every menu component on them. Start preloads an optional cut scene and then runs Setup in MyHome
 * mode. Setup loads data in a fixed order and ends by choosing the first state. Each server call
 * follows the same pattern: a callback clears a flag that a coroutine polls, errors offer a retry
 * dialog, and declining it switches to the Fatal scene. Results are stored on the
 * GlobalDataManager singleton, which the rest of the code reads back.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// TownManagerクラス
/// </summary>
public partial class TownManager : Singleton<TownManager>
{
	// 集落の編集モードのみ大きめに設定しています.
	private const float outlineEditMinDistanceSize = 0.0005f;
	private const float outlineEditMaxDistanceSize = 0.0001f;
	// 集落の歩行モードは見栄え優先で狭い値を設定しています.
	private const float outlineWalkMinDistanceSize = 0.001f;
	private const float outlineWalkMaxDistanceSize = 0.002f;
	
	/// <summary>
	/// Start adds this prefab to its preload list only when a tutorial town-appear flag or a
	/// reset-user flag is set.
	/// </summary>
	public const string pathCutScene = "CutScene/Prefabs/CutScene_0001.prefab";
	
	public const string defaultSkyModel = "mdl_obj_9000_sky";
	public const string defaultShipModel = "mdl_obj_9000_ship";
	
	public const string defaultField1Model = "field_chips_40x41_1";
	public const string defaultField2Model = "field_chips_40x41_2";
	public const string defaultField3Model = "field_chips_40x41_3";
	public const string defaultField4Model = "field_chips_40x41_4";
	public const string defaultField5Model = "field_chips_40x41_5";
	public const string defaultField6Model = "field_chips_40x41_6";
	public const string defaultField7Model = "field_chips_40x41_7";
	public const string defaultField8Model = "field_chips_40x41_8";
	
	public const string defaultBgm = "Town";

	/// <summary>
	/// ディレイありGET抑止用(1秒)
	/// </summary>
	private const float queueRequestGetGoldWaitTime = 1f;

	/// <summary>
	/// 転職追加罫線の本数
	/// </summary>
	private const int ARROW_NUM = 4;
	
	public bool IsSuspend { get; set; }

	/// <summary>
	/// Created in Awake under the UI parent. ScreenOutForScreenShot deactivates it and
	/// ScreenInForScreenShot reactivates it, and Setup refreshes its UIPanel after the field is
	/// built.
	/// </summary>
	private GameObject fieldPanel;

	public GameObject TownPanel { get; private set; }

	#region root3D
	[SerializeField]
	private GameObject buildingRoot;

	public GameObject BuildingRoot { get { return this.buildingRoot; } }

	[SerializeField]
	private TownCamera townCamera;

	public TownCamera MainCamera { get { return this.townCamera; } }

	public Camera BuildingCamera;
	public Camera PlayerCanera;
	#endregion root3D

	#region NGUI
	/// <summary>
	/// Like the other menu properties, this is filled in Awake from a named child of TownPanel.
	/// ScreenIn and ScreenOut move it only in MyHome mode.
	/// </summary>
	public TownMainMenu MainMenu { get; private set; }

	public BuildingMenu BuildingMenu { get; private set; }
	public BuildingInfoMenu BuildingInfoMenu { get; private set; }

	public UI_BuildingConfirm BuildingConfirmMenu { get; private set; }
	public BuildingMoveMenu MoveMenu { get; private set; }

	public UI_GiftMenu GiftMenu { get; private set; }
	
	public UI_BuildingCompose BuildingComposeMenu { get; private set; }

	/// <summary>
	/// Start opens carpenterMenu before setup. Setup closes it for Odekake and opens it for the
	/// other two modes.
	/// </summary>
	private OdekakeMenu odekakeMenu;
	private CarpenterMenu carpenterMenu;

	public GameObject OverAllObject;
	#endregion NGUI
	private UI_RegionUpgrade regionUpgradeMenu;
	

	/// 建設中の建物をいれるよ
	private Building constructBuilding;

	private List<Character> carpenterList = new List<Character>();

	private List<Building> buildings = new List<Building>();
	/// <summary>
	/// The setter swaps the whole list reference, so any code still holding the old list no longer
	/// sees later changes.
	/// </summary>
	public List<Building> Buildings
	{ 
		get 
		{
			return buildings;
		}
		set
		{ 
			buildings = value; 
		}
	}

	public Building CityBases		{ get; private set; }
	/// <summary>
	/// Setup takes this from the player's own town in MyHome and from
	/// GlobalDataManager.m_FriendCity in both other modes. UpdateTownInfoImp replaces it only in
	/// MyHome.
	/// </summary>
	public TownModel.Param Data		{ get; private set; }
	/// <summary>
	/// Setup(Odekake) reads userInfo.id from this, so it must be set before that mode is entered.
	/// </summary>
	public FriendInfo OdekakeFriendInfo { get; set; }
	
	private bool isWalkingMode = false;
	public bool IsWalkingMode
	{
		get { return isWalkingMode; }
		set { isWalkingMode = value; }
	}
	/// <summary>
	/// ScreenOutForScreenShot records this start time together with the fade duration in
	/// timeForScreenShotMode.
	/// </summary>
	private float screenOutBeginTime = 0f;
	public bool isScreenShotMode {get; private set;}
	/// <summary>
	/// ScreenOutTopStatus sets this flag, and ScreenInForScreenShot clears it along with
	/// isScreenShotMode.
	/// </summary>
	private bool isFullScreenMode = false;
	private float timeForScreenShotMode = 0f;
	private Vector3 walkCharactorScale = new Vector3(2f, 2f, 2f);
	public Vector3 CharactorScale { get; private set; }
	private Building tapTarget = null;
	private Action byk = null;

	/// 集落モードに入っているかどうか
 	public PlayingMode NowPlayingMode = PlayingMode.MyHome;
	/// <summary>
	/// Setup assigns NowPlayingMode before any loading starts. SendGift takes the MyHome branch for
	/// fetching and the carpenter menu, but it reads its town data from m_FriendCity.
	/// </summary>
	public enum PlayingMode
	{
		MyHome,   //自分の集落
		SendGift, //集落モードだけど、プレゼントに移行する状態
		Odekake,  //おでかけ
	}
 	public NextScene nextScene;

	private GameObject completeLogo;
	private GameObject rankUpLogo;

	// 空
	private GameObject skyModel;
	// 船
	private GameObject shipModel;

	// field
	private GameObject fieldMode;

	public  UI_Talk m_Talk;

	/// <summary>
	/// Setup finishes by putting either an appear-event state or the normal setup state into this
	/// context.
	/// </summary>
	private StateContext<TownManager> state = new StateContext<TownManager>();

	public List<TownMasterModel.RegionPos> RoadPosList = new List<TownMasterModel.RegionPos>();
	public List<TownMasterModel.RegionPos> RegionPosList = new List<TownMasterModel.RegionPos>();

	public Rect FieldValidRect { get; private set; }
	
	private List<TownCharacter> bathCharas = new List<TownCharacter>();
	public bool IsFirstTown = true;
	
	/// <summary>
	/// The town characters currently walking. Setup has a local list with the same name that holds
	/// card data, and that list never touches this field.
	/// </summary>
	private List<TownCharacter> walkCharas = new List<TownCharacter>();
	
	public bool IsRegulateUI { get; protected set; }
	public bool IsRegulateCamera { get; protected set; }
	private int regulateUICount = 0;

	/// <summary>
	/// When this is set, Setup skips fetching town info and uploading building rotations, and keeps
	/// whatever player town data is already stored.
	/// </summary>
	public bool IsEvolu { get; protected set; }
	public int EvoluCardId { get; protected set; }
	public int EvoluRarity { get; protected set; }

	private bool IsConstructComplete = false;
	private bool IsConstructRankup = false;
	
	public Texture2D waterNormal;
	public Texture2D waterProjector;
	private List<Material> waterMaterials = new List<Material>();
	
	private bool bGreetRequest = false;
	private bool bNetworkRequest = false;
	private List<int> queueRequestGetGoldValue = new List<int>();
	private float queueRequestGetGoldRemainingTime = 0f;
	private bool bQueueGetGoldRequest = false;

	#region Buildmode
	private GameObject[] buildingMoveArrows;
	
	public List<SoundManager.BGM> bgmList = new List<SoundManager.BGM>();
	private bool isRunningJukeBox;
	private int currentBGMIndex;
	#endregion
	
	/// <summary>
	/// LoadCommonBuildingModels skips the empty entries here and merges all three arrays into one
	/// preload list without duplicates.
	/// </summary>
	public static string[] fukuroModelNames = { "fukuro_01", "fukuro_02", string.Empty, "fukuro_03", string.Empty, "fukuro_04" };
	public static string[] constructModelNames = { "bld_00006910", "bld_00006900", "bld_00007000", "bld_00007100", "bld_00007200", "bld_00007300" };
	public static string[] completeModelNames = { "bld_00007410", "bld_00007400", "bld_00007500", "bld_00007600", "bld_00007700", "bld_00007800" };
	
	[SerializeField]
	private GameObject arrowPrefab;

	/// <summary>
	/// 探索への移動中かどうか
	/// フラグの制御はここでは行わない
	/// </summary>
	private bool isExploreTransition = false;
	/// <summary>
	/// 探索への移動中かどうか
	/// </summary>
	public bool IsExploreTransition { get { return this.isExploreTransition; } }
	
	private List<UnityEngine.Material> matList = new List<UnityEngine.Material>();
	
	public UnityEngine.Color buildingColor = UnityEngine.Color.white;
	public UnityEngine.Color characterColor = UnityEngine.Color.white;
	/// <summary>
	/// Setup uses only index 0 of this table, for both building and character colour, when the
	/// town's shipThemeOrder is 1.
	/// </summary>
	private UnityEngine.Color[] nightColor = {
			new UnityEngine.Color( 0.4f, 0.4f, 1.0f, 1 ),
			new UnityEngine.Color( 0.4f, 0.4f, 0.6f, 1 ),
			new UnityEngine.Color( 0.4f, 0.4f, 1.0f, 1 ),
			new UnityEngine.Color( 0.4f, 0.4f, 1.0f, 1 ),
			new UnityEngine.Color( 0.4f, 0.4f, 1.0f, 1 ),
			new UnityEngine.Color( 0.6f, 0.6f, 1.0f, 1 ),
	};

	private Vector2 waterOffset = Vector2.zero;
	UI_SimpleTalk m_SimpleTalk;

	/// <summary>
	/// エフェクトリソース保持
	/// </summary>
	UI_Finger m_Finger;

	#region Initialize
	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		MainCamera.camera.backgroundColor = Color.black;
		// After reparenting, the local scale and position are reset. Unity's parent setter keeps
		// the world transform, so without this reset the panel would keep whatever offset it was
		// instantiated with.
		this.fieldPanel = UnityEngine.Object.Instantiate(Resources.Load("Town/Prefabs/FieldPanel")) as GameObject;
		this.fieldPanel.transform.parent = Singleton<UIManager>.I.UIParent.transform;
		this.fieldPanel.transform.localScale = Vector3.one;
		this.fieldPanel.transform.localPosition = Vector3.zero;
		this.fieldPanel.name = "FieldPanel";

		this.TownPanel = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/Town/UI_TownPanel")) as GameObject;
		this.TownPanel.transform.parent = Singleton<UIManager>.I.UIParent.transform;
		this.TownPanel.transform.localScale = Vector3.one;
		this.TownPanel.transform.localPosition = Vector3.zero;

		this.OverAllObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/Town/UI_TownOverAll")) as GameObject;
		// Unlike the field and town panels, this object goes under the system GUI parent.
		this.OverAllObject.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
		this.OverAllObject.transform.localScale = Vector3.one;
		this.OverAllObject.transform.localPosition = Vector3.zero;

		// These lookups require the prefab to contain children with exactly these names. A missing
		// child returns null, and reading .gameObject on it throws.
		this.MainMenu = this.TownPanel.transform.FindChild("MainMenu").gameObject.GetComponent<TownMainMenu>();
		this.BuildingMenu = this.TownPanel.transform.FindChild("BuildingMenu").gameObject.GetComponent<BuildingMenu>();
		this.BuildingInfoMenu = this.TownPanel.transform.FindChild("BuildingInfo").gameObject.GetComponent<BuildingInfoMenu>();
		this.odekakeMenu = this.TownPanel.transform.FindChild("OdekakeMenu").gameObject.GetComponent<OdekakeMenu>();
		this.BuildingConfirmMenu= this.TownPanel.transform.FindChild("UI_BuildingConfirm").gameObject.GetComponent<UI_BuildingConfirm>();
		// The confirm menu and the compose menu are both given TownPanel's own UIPanel.
		this.BuildingConfirmMenu.panel = this.TownPanel.GetComponent<UIPanel>();
		this.MoveMenu = this.TownPanel.transform.FindChild("BuildingMoveMenu").gameObject.GetComponent<BuildingMoveMenu>();
		this.carpenterMenu = this.TownPanel.transform.FindChild("UI_CarpenterMenu").gameObject.GetComponent<CarpenterMenu>();
		this.GiftMenu= this.TownPanel.transform.FindChild("UI_GiftMenu").gameObject.GetComponent<UI_GiftMenu>();
		this.regionUpgradeMenu = this.TownPanel.transform.FindChild("UI_RegionUpgrade").gameObject.GetComponent<UI_RegionUpgrade>();
		this.BuildingComposeMenu = this.TownPanel.transform.FindChild("UI_BuildingCompose").gameObject.GetComponent<UI_BuildingCompose>();
		this.BuildingComposeMenu.Panel = this.TownPanel.GetComponent<UIPanel>();
	}
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	private IEnumerator Start()
	{
		Singleton<OutGameManager>.I.Menu.CloseTopMenu();
		Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
		
		List<string> paths = new List<string>();
		// If neither tutorial flag is set, the list stays empty and the load call has nothing to
		// fetch.
		if(Singleton<GlobalDataManager>.I.m_Tutorial.IsTownAppear() ||
			Singleton<GlobalDataManager>.I.m_Tutorial.IsResetUserGoToWorldTutorial())
		{
			paths.Add(pathCutScene);	
		}
		
		AssetsModel assets = null;
		yield return StartCoroutine(
			Singleton<ResourceManager>.I.LoadAsync(paths, this, (AssetsModel a)=>{
				assets = a;
			}, true, false, true)
		);
		
		RenderSettings.fog = false;
		
		// The carpenter menu opens here, before Setup runs.
		this.carpenterMenu.Open();
		
		// Start always enters MyHome. The other modes are reached only through SetMode.
		yield return StartCoroutine(Setup(PlayingMode.MyHome));
	}
	#endregion
	
	#region Property
	/// <summary>
	/// State
	/// </summary>
	/// <value></value>
	public StateContext<TownManager> State { get { return this.state; } }
	#endregion
	
	private IEnumerator LoadTownMaster()
	{
		yield return StartCoroutine(LoadTownMasterImpl(this));
	}

	/// <summary>
	/// This returns the loader's enumerator directly, so callers drive it themselves. A null
	/// result, a null asset, or a parse exception each switch to the Fatal scene. Otherwise the
	/// parsed master is stored on GlobalDataManager.
	/// </summary>
	public static IEnumerator LoadTownMasterImpl(UnityEngine.Object owner)
	{
		return Singleton<ResourceManager>.I.LoadAsync("Data/TownMaster.json", owner, (asset)=>{
			if(null == asset)
			{
				SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				return;
			}

			if(null == asset.asset)
			{
				SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				return;
			}
			
			TextAsset ta = (TextAsset)asset.asset;
			try
			{
				string jsonString = Regex.Unescape(ta.text);
				Singleton<GlobalDataManager>.I.townMaster = JSONSerializer.Deserialize<TownMasterModel.Param>(jsonString);
			}
			catch(Exception)
			{
				SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
			}
		});
	}
	
	/// <summary>
	/// Each model name is turned into a prefab path with GetPrefabPath and added only if not
	/// already listed. With the arrays as given, that yields at most 16 paths: 4 pouch names plus 6
	/// and 6. All are then loaded in one batch.
	/// </summary>
	private IEnumerator LoadCommonBuildingModels()
	{
		List<string> paths = new List<string>();
		
		foreach(string file in fukuroModelNames)
		{
			if(string.IsNullOrEmpty(file)) continue;
			
			string path = GetPrefabPath(file);
			if(!paths.Contains(path)) paths.Add(path);
		}
		
		foreach(string file in constructModelNames)
		{
			if(string.IsNullOrEmpty(file)) continue;
			
			string path = GetPrefabPath(file);
			if(!paths.Contains(path)) paths.Add(path);
		}
		
		foreach(string file in completeModelNames)
		{
			if(string.IsNullOrEmpty(file)) continue;
			
			string path = GetPrefabPath(file);
			if(!paths.Contains(path)) paths.Add(path);
		}
		
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this));
	}
	
	/// <summary>
	/// The callback clears the flag and the loop waits one frame end at a time until then. The
	/// callback fires only on success, so if the player declines the retry, this loop never
	/// finishes and the scene goes to Fatal instead.
	/// </summary>
	private IEnumerator LoadTownInfo()
	{
		bool isLoad = true;
		RequestTownInfo(() => { isLoad = false; });
		while(isLoad){ yield return new WaitForEndOfFrame(); }
	}
	private void RequestTownInfo(System.Action onComplete)
	{
		TownModel.ChangeTheme request = new TownModel.ChangeTheme();
		if (Singleton<GlobalDataManager>.IsValid() && Singleton<GlobalDataManager>.I.IsChangeTheme && Singleton<GlobalDataManager>.I.m_Player.town != null)
		{
			// This flips between the two themes: 0 becomes 1 and 1 becomes 0. It is set only when
			// a theme change is pending and town data exists; otherwise the request keeps its
			// default value.
			request.shipThemeOrder = ( Singleton<GlobalDataManager>.I.m_Player.town.shipThemeOrder + 1 ) % 2;
		}
		
		Singleton<NetworkManager>.I.Request<TownModel.ChangeTheme, TownModel>(TownModel.path, request, (ret)=>
		{
			if(ret.Error == App.Network.Error.None)
			{
				// On success, the town data, mission flags, access token and expiry dates are
				// copied into the player status. The token is saved and the pending theme change
				// is cleared, all before onComplete runs.
				Singleton<GlobalDataManager>.I.m_Player.town = ret.result;
				Singleton<GlobalDataManager>.I.m_Player.status.hasTownMission = ret.result.hasTownMission;
				Singleton<GlobalDataManager>.I.m_Player.status.hasTownMissionNew = ret.result.hasTownMissionNew;
				Singleton<GlobalDataManager>.I.m_Player.status.hasTownMissionClear = ret.result.hasTownMissionClear;
				
				Singleton<GlobalDataManager>.I.isExploreOpen = ret.result.isExploreOpen;
				Singleton<GlobalDataManager>.I.exploreTutorial = ret.result.exploreTutorial;

				Singleton<GlobalDataManager>.I.m_Player.status.townMissionAccessToken = ret.result.townMissionAccessToken;
				Singleton<GlobalDataManager>.I.m_Player.status.townMissionClearExpire.date = ret.result.townMissionClearExpire.date;
				Singleton<GlobalDataManager>.I.m_Player.status.townMissionNewExpire.date = ret.result.townMissionNewExpire.date;
				Singleton<GlobalDataManager>.I.SaveTownMissionAccessToken();

				Singleton<GlobalDataManager>.I.IsChangeTheme = false;
				Singleton<GlobalDataManager>.I.m_Player.badgeStatus = ret.result.badgeStatus;
				if(onComplete != null) onComplete();
			}
			else
			{
				// Choosing Yes retries recursively with the same callback. Choosing No also clears
				// the pending theme change before switching to Fatal.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel)=>
				{
					if(sel == Dialog.Result.Yes)
					{
						RequestTownInfo(onComplete);
					}
					else
					{
						Singleton<GlobalDataManager>.I.IsChangeTheme = false;
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
			}
		});
	}
	
	private IEnumerator UpdateBuildingRotate()
	{
		bool isLoad = true;
		RequestUpdateBuildingRotate(() => { isLoad = false; });
		while(isLoad){ yield return new WaitForEndOfFrame(); }
	}
	private void RequestUpdateBuildingRotate(System.Action onComplete)
	{
		// If no saved rotations are pending, this completes at once without sending a request.
		if(Singleton<GlobalDataManager>.I.m_CommonSaveData.townDecorationDirection.Count == 0)
		{
			if(onComplete != null) onComplete();
			return;
		}
		
		TownRotateModel.Request request = new TownRotateModel.Request();
		// This builds two parallel lists, building ids and rotations, in the same order. It also
		// writes each rotation into the local town data before the server replies.
		foreach(GlobalDataManager.CommonSaveData.BuildingDirection bd in Singleton<GlobalDataManager>.I.m_CommonSaveData.townDecorationDirection)
		{
			request.ubId.Add(bd.ubid.value);
			request.rotation.Add(bd.direction.value);
			TownModel.BuiltBuildingInfo info = Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.Find(o => o.ubId == bd.ubid.value);
			if(info != null) info.rotation = bd.direction.value;
		}
		
		Singleton<NetworkManager>.I.Request<TownRotateModel.Request, TownRotateModel>(TownRotateModel.Request.path, request, (ret)=>
		{
			if(ret.Error == App.Network.Error.None)
			{
				// The saved rotations are cleared only after success, so a retry after an error
				// resends the same data.
				Singleton<GlobalDataManager>.I.m_CommonSaveData.townDecorationDirection.Clear();
				if(onComplete != null) onComplete();
			}
			else
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel)=>
				{
					if(sel == Dialog.Result.Yes)
					{
						RequestUpdateBuildingRotate(onComplete);
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
			}
		});
	}
	
	public void SetMode( PlayingMode playingMode)
	{
		// Starts setup without waiting for it, so the caller resumes before the new mode is ready.
		StartCoroutine(Setup(playingMode));
	}

	/// <summary>
	/// 集落情報を更新する
	/// プロフィール画面判定と戻り先判定のみ行う
	/// </summary>
	public void UpdateTownInfo()
	{
		StartCoroutine(UpdateTownInfoImp());
	}

	/// <summary>
	/// After refetching, Data is replaced only in MyHome, so a friend's town on screen stays as it
	/// was. The main menu display refreshes in every mode.
	/// </summary>
	public IEnumerator UpdateTownInfoImp()
	{
		yield return StartCoroutine(LoadTownInfo());

		if(this.NowPlayingMode == PlayingMode.MyHome)
		{
			Data = Singleton<GlobalDataManager>.I.m_Player.town;
		}

		MainMenu.UpdateDisplay();
	}
	
#region Control
	public void ScreenInUI(float time = 1)
	{
		Singleton<OutGameManager>.I.Menu.ScreenInTopMenu(time);
		Singleton<OutGameManager>.I.Menu.ScreenInBottomMenu(time);
		// The top and bottom menus always move. The town's own menus move only in MyHome.
		if(NowPlayingMode == PlayingMode.MyHome)
		{
			MainMenu.ScreenIn(time);
			carpenterMenu.ScreenIn(time);
		}
	}
	
	public void ScreenOutUI(float time = 1)
	{
		Singleton<OutGameManager>.I.Menu.ScreenOutTopMenu(time);
		Singleton<OutGameManager>.I.Menu.ScreenOutBottomMenu(time);
		if(NowPlayingMode == PlayingMode.MyHome)
		{
			MainMenu.ScreenOut(time);
			carpenterMenu.ScreenOut(time);
		}
	}
	
	public void ScreenOutForScreenShot(float time = 1)
	{
		// This does nothing while a scene change is in progress.
		if(Singleton<OutGameManager>.IsValid() && Singleton<OutGameManager>.I.IsChangingScene())
		{
			return;
		}
		
		Singleton<OutGameManager>.I.Menu.ScreenOutItemAndMenu(time);
		Singleton<OutGameManager>.I.Menu.ScreenOutBottomMenu(time);
		if(NowPlayingMode == PlayingMode.MyHome)
		{
			MainMenu.ScreenOut(time);
			carpenterMenu.ScreenOut(time);
		}
		// Floating value effects are hidden before the panel is deactivated, and walking
		// characters' event icons are hidden too.
		foreach(UI_TownAddValue eff in fieldPanel.GetComponentsInChildren<UI_TownAddValue>())
		{
			eff.Hide();
		}
		fieldPanel.SetActive(false);
		
		isScreenShotMode = true;
		screenOutBeginTime = Time.time;
		timeForScreenShotMode = time;
		
		foreach(TownCharacter walkChara in walkCharas)
		{
			walkChara.ShowEventIcon(false);
		}
	}
	
	public void ScreenInForScreenShot(float time = 1)
	{
		Singleton<OutGameManager>.I.Menu.ScreenInTopMenu(time);
		Singleton<OutGameManager>.I.Menu.ScreenInBottomMenu(time);
		if(NowPlayingMode == PlayingMode.MyHome)
		{
			MainMenu.ScreenIn(time);
			carpenterMenu.ScreenIn(time);
		}
		fieldPanel.SetActive(true);
		
		isScreenShotMode = false;
		isFullScreenMode = false;
		
		Singleton<SoundManager>.I.Play(SoundManager.SE.cancel, false, 0);
		// Only characters with an active event get their icon back. Others stay hidden.
		foreach(TownCharacter walkChara in walkCharas)
		{
			if(walkChara.HasActiveEvent() == true)
			{
				walkChara.ShowEventIcon(true);
			}
		}
	}
	
	public void ScreenOutTopStatus(float time = 1)
	{
		Singleton<OutGameManager>.I.Menu.ScreenOutTopStatus(time);
		// ScreenInForScreenShot is what clears this flag again.
		isFullScreenMode = true;
		
		Singleton<SoundManager>.I.Play(SoundManager.SE.decide, false, 0);
	}
#endregion
	
#region SetupGame2D
	private IEnumerator LoadFriendTownInfo(int id)
	{
		bool isLoad = true;
		RequestFriendTownInfo(id, ()=>{ isLoad = false; });
		while(isLoad){ yield return new WaitForEndOfFrame(); }
	}
	/// <summary>
	/// On success the friend's town goes into m_FriendCity, which Setup then reads as Data. Errors
	/// follow the same retry-or-Fatal dialog.
	/// </summary>
	private void RequestFriendTownInfo(int id, System.Action onComplete)
	{
		TownModel.RequestFriendTownInfo request = new TownModel.RequestFriendTownInfo();
		request.friendUserId = id;
		
		Singleton<NetworkManager>.I.Request<TownModel.RequestFriendTownInfo, TownModel>(TownModel.RequestFriendTownInfo.path, request, (ret)=>
		{
			if(ret.Error == App.Network.Error.None)
			{
				Singleton<GlobalDataManager>.I.m_FriendCity = ret.result;
				if(onComplete != null) onComplete();
			}
			else
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel)=>
				{
					if(sel == Dialog.Result.Yes)
					{
						RequestFriendTownInfo(id, onComplete);
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
			}
		});
	}
	
	public IEnumerator Setup(PlayingMode playingMode)
	{
		// This is reset on every setup. The flag is not set anywhere here.
		this.isExploreTransition = false;
		
		Singleton<OutGameManager>.I.Menu.OpenTopMenu();
		Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
		yield return new WaitForEndOfFrame();
		Singleton<OutGameManager>.I.Menu.CloseTopMenu();
		Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
		// The town camera becomes the 3D root camera before the scene is built.
		Singleton<CameraManager>.I.root3D = MainCamera.camera;
		
		// A time of 0 hides the UI at once while loading runs.
		ScreenOutUI(0);
		this.TownPanel.gameObject.SetActive(true);

		// The mode is stored first, because the branches below read it.
		this.NowPlayingMode = playingMode;
		DestroyAllCarpenter();
		yield return StartCoroutine(LoadTownMaster());
		yield return StartCoroutine(Singleton<GlobalDataManager>.I.LoadTribeMaster(this));
		// Only Odekake fetches the friend's town here. SendGift depends on m_FriendCity having
		// been filled before Setup is called.
		if(NowPlayingMode == PlayingMode.Odekake)
		{
			yield return StartCoroutine(LoadFriendTownInfo(OdekakeFriendInfo.userInfo.id));
			this.carpenterMenu.Close();
		}
		else
		{
			if(IsEvolu == false && IsSecondEvolu == false)
			{
				yield return StartCoroutine(LoadTownInfo());
				yield return StartCoroutine(UpdateBuildingRotate());
			}
			this.carpenterMenu.Open();
		}

		yield return StartCoroutine(LoadCommonBuildingModels());
		
		// At most one hero card is taken: the first deck containing a unit with heroFlag 1 adds
		// it, and the loop stops there. Walker cards are then appended.
		List<CardModel.Param> walkCharas = new List<CardModel.Param>();
		foreach(DeckModel.Param deck in Singleton<GlobalDataManager>.I.m_Player.decks)
		{
			UnitModel.Param unit = deck.units.Find(o => 1 == o.Card.heroFlag);
			if(unit != null)
			{
				walkCharas.Add(unit.Card);
				break;
			}
		}

		if(NowPlayingMode == PlayingMode.MyHome)
		{
			Data = Singleton<GlobalDataManager>.I.m_Player.town;
			
			foreach(TownModel.WalkCardInfo walker in Data.walkCardArr)
			{
				// Own walkers are matched by UcId against the stock cards, and any walker with no
				// matching card is dropped.
				var card = Singleton<GlobalDataManager>.I.m_Player.stockCards.Find(o => o.UcId == walker.UcId);
				if(card != null) walkCharas.Add(card);
			}
		}
		else
		{
			Data = Singleton<GlobalDataManager>.I.m_FriendCity;
			
			foreach(TownModel.WalkCardInfo walker in Data.walkCardArr)
			{
				// A friend's walkers carry their card data directly, and null cards are skipped.
				if(walker.card != null)
				{
					walkCharas.Add(walker.card);
				}
			}
		}

		// A town with shipThemeOrder 1 gets the colour (0.4, 0.4, 1.0) for both buildings and
		// characters, and ChangeColor applies it after the field is built. Any other value gives
		// white.
		if(Data.shipThemeOrder == 1)
		{
			buildingColor = nightColor[0];
			characterColor = nightColor[0];
		}
		else
		{
			buildingColor = UnityEngine.Color.white;
			characterColor = UnityEngine.Color.white;
		}

		// These loads run strictly one after another, each awaited before the next. The field
		// model then uses Data.regionId, and path finding, citizens and edit mode are set up after
		// it.
		yield return StartCoroutine(SetupTownBase());
		yield return StartCoroutine(Singleton<GlobalDataManager>.I.LoadMonsterMotions( new List<int>{80}));
		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadTownCardModels(walkCharas));
		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadCarpenter());
		yield return StartCoroutine(SetupData());

		yield return StartCoroutine(SetupFieldModel(Data.regionId));
		
		SetupPathFinding();
		SetupCitizen();
		SetupEditMode();

		if(Data.shipThemeOrder == 1)
		{
			ChangeColor();
		}
		
		// Camera and UI restrictions are cleared before the first state runs.
		SetRegulateCamera(false);
		ClearRegulateUI();

		UIPanel panel = this.fieldPanel.GetComponent<UIPanel>();
		if(panel != null) panel.Refresh();

		IState nextState = null;
		// A tutorial town-appear flag or a reset-user town-appear flag starts the appear event.
		// Otherwise the normal setup state runs.
		if(Singleton<GlobalDataManager>.I.m_Tutorial.IsTownAppear() ||
			Singleton<GlobalDataManager>.I.m_Tutorial.IsResetUserTownAppear())
		{
			nextState = new TownStateAppearEvent(this);
		}
		else
		{
			nextState = new TownStateSetup(this);
		}
		state.SetState(nextState);
	}
#endregion
}
