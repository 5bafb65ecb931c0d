/*
 * Runs the in-game heads-up display for the local player's character: party and helper icons, HP,
 * SP and shield gauges with sprite-digit readouts, skill and adventure-skill buttons, the event
 * log, the pause menu, boss bars and counters, and the time, tower and crusade score displays.
 * Awake builds the skill button root, virtual stick, emotion menu and crossfade render texture.
 * SetupPlayerInfos has to run before Update, because Update and the layout methods index the
 * playerInfos array it creates. Every frame Update refreshes the buttons, finishes score popups
 * and counts down the retry wait, then redraws the gauges from the character's current stats; the
 * old* fields hold the last numbers shown so digit sprites change only when a value does. Config
 * flags for the friend-icon, minimap and skill-button sides pick the anchors everything hangs
 * from, and ResetPosition reapplies them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// インゲームUI
/// </summary>
public class UI_InGame : UIController
{
	/// <summary>プレイヤー数</summary>
	public const int maxPlayerNum = 4;

	/// <summary>ボスHPバーの表示ルートオフセットの変化量</summary>
	const float bossHpBarDiff = -60f;

	/// <summary>イベントログ表示行数の最大数</summary>
	const int EVENT_LOG_DISPLAY_MAX = 8;

	/// <summary>
	/// The four tween names tag the stages of the adventure button's pop-in chain in
	/// PlayAdbBtnApperaAnim, which runs them in the order 0, 1, 2, 3.
	/// </summary>
	const string ADV_BTN_ANIM_3 = "appearAdbBtn3";
	const string ADV_BTN_ANIM_2 = "appearAdbBtn2";
	const string ADV_BTN_ANIM_1 = "appearAdbBtn1";
	const string ADV_BTN_ANIM_0 = "appearAdbBtn0";

	/// <summary>ポーズボタンオブジェクト</summary>
	public GameObject pauseButton = null;
	/// <summary>ウィンドウサイズ幅</summary>
	public float panelWidth = 600.0f;
	/// <summary>ウィンドウサイズ高さ</summary>
	public float panelHeight = 600.0f;
	/// <summary>1つ前のフレームでのパネル幅</summary>
	protected float oldPanelWidth = -1f;
	/// <summary>フォント</summary>
	public UIFont font = null;
	/// <summary>MiniMap</summary>
	[SerializeField]
	private MiniMap miniMap = null;
	/// <summary>ユニットアイコンのプレファブ</summary>
	public UI_InGamePlayer uiInGamePlayer = null;
	/// <summary>ヘルパーアイコンのプレファブ</summary>
	public UI_InGameHelper uiInGameHelper;
	/// <summary>キャラアイコン(味方)の親データ</summary>
	public GameObject headerCharaRoot = null;
	/// <summary>キャラアイコン(敵)の親データ</summary>
	public GameObject footerCharaRoot = null;
	/// <summary>チェインロゴ</summary>
	public ChainLogo chainLogo = null;
	/// <summary>ダメージ数字の親</summary>
	public Transform damageFontRoot = null;
	/// <summary>グローアイコン透明背景</summary>
	public UI_ItemIcon goldIcon;
	/// <summary>クリスタルアイコン透明背景</summary>
	public UI_ItemIcon soulIcon;
	/// <summary>アイテムアイコン透明背景</summary>
	public UI_ItemIcon itemIcon;
	/// <summary>クエスト・マップ名表示ラベル</summary>
	public UILabel locationName = null;
	/// <summary>クエスト・マップ名表示ラベル</summary>
	public UILabel questName = null;
	/// <summary>
	/// Start reads this panel's size to derive panelWidth and panelHeight, and OpenPauseDialog
	/// hands it to the pause menu; when it is null the inspector defaults of 600 are kept.
	/// </summary>
	public UIPanel panel;
	/// <summary>1つ前のフレームでのminimapがLeftか</summary>
	protected bool oldIsMiniMapLeft = false;

	/// <summary>ゲームマネージャー</summary>
    private InGameManager gameManager;
	/// <summary>キャラチェンジの際のエフェクト</summary>
	private EffectController charaChangeEffect;
	
	/// <summary> 上にスキル選択のあるやつ </summary>
    public UIAnchor bodyRoot;		
	/// <summary> 下にスキル選択のあるやつ </summary>
	public UIAnchor bottomLeftRoot;	
	/// <summary> 下にスキル選択のあるやつ </summary>
	public UIAnchor bottomRightRoot; 	
	/// <summary> レーダーのやつ </summary>
    public GameObject radarRoot;    	

	/// <summary>マイキャラのアイコン</summary>
	public UI_FaceIcon myCharaIcon = null;
	/// <summary>マイキャラのHPゲージ1</summary>
	public exSprite myCharaHpGauge1 = null;
	/// <summary>マイキャラのHPゲージ2</summary>
	public exSprite myCharaHpGauge2 = null;

	/// <summary>マイキャラのHP</summary>
	public GameObject myCharaHp = null;
	/// <summary>マイキャラのHP数字</summary>
	public List<exSprite> myCharaHpLabel = null;
	/// <summary>マイキャラのHP最大数字</summary>
	public List<exSprite> myCharaMaxHpLabel = null;
	/// <summary>マイキャラのHP背景</summary>
	public exSprite myCharaHpBG = null;

	/// <summary>マイキャラのSPゲージ1</summary>
	public exSprite myCharaSpGauge1 = null;
	/// <summary>マイキャラのSPゲージ2</summary>
	public exSprite myCharaSpGauge2 = null;

	/// <summary>マイキャラのSP</summary>
	public GameObject myCharaSp = null;
	/// <summary>マイキャラのSP数字</summary>
	public List<exSprite> myCharaSpLabel = null;
	/// <summary>マイキャラのSP最大数字</summary>
	public List<exSprite> myCharaMaxSpLabel = null;
	/// <summary>マイキャラのSP背景</summary>
	public exSprite myCharaSpBG = null;

	/// <summary>マイキャラのシールドゲージ1</summary>
	public exSprite myCharaShieldGauge1 = null;
	/// <summary>マイキャラのシールドゲージ2</summary>
	public exSprite myCharaShieldGauge2 = null;

	/// <summary>マイキャラのShield値</summary>
	public GameObject myCharaShield = null;
	/// <summary>マイキャラのシールド値百分率数値</summary>
	public List<exSprite> myCharaShieldLabel = null;
	/// <summary>マイキャラのシールド値背景</summary>
	public exSprite myCharaShieldBG = null;

	/// <summary>マイキャラの武器アイコン</summary>
	public exSprite myCharaWeaponIcon = null;

	/// <summary>スキルボタン許可</summary>
	private UIButton m_SkillButton1;
	/// <summary>スキルボタン許可</summary>
	private UIButton m_SkillButton2;
	/// <summary>スキルボタン許可</summary>
	private UIButton m_SkillButton3;
	/// <summary>スキルボタン許可</summary>
	private UIButton m_SkillButton4;

	/// <summary>スキルボタン</summary>
	public UISprite skillButton;
	/// <summary>スキル武器名</summary>
	public UISprite skillWeaponLabel;
	/// <summary>
	/// The auto-play references start from the inspector, but SetAutoModeObject overwrites all six
	/// of them with components found in a freshly instantiated button prefab.
	/// </summary>
	[SerializeField]
	private UISprite autoPlayButton;
	[SerializeField]
	private UITexture autoPlayLight;
	[SerializeField]
	private UILabel autoLabel;
	[SerializeField]
	private UILabel autoSpeedLabel1;
	[SerializeField]
	private UILabel autoSpeedLabel2;
	[SerializeField]
	private UILabel autoSpeedLabel3;

	/// <summary>1つ目のスキルが未使用の時の枠</summary>
	private GameObject notAvailableSkill00;
	/// <summary>2つ目のスキルが未使用の時の枠</summary>
	private GameObject notAvailableSkill01;
	/// <summary>3つ目のスキルが未使用の時の枠</summary>
	private GameObject notAvailableSkill02;
	/// <summary>4つ目のスキルが未使用の時の枠</summary>
	private GameObject notAvailableSkill03;

	/// <summary> スキル演出時UIを左に移動させる </summary>
	public UIAnchor leftTopAnchor;		
	/// <summary> スキル演出時UIを右に移動させる </summary>
	public UIAnchor rightTopAnchor;	
	/// <summary> スキル演出時UIを右に移動させる </summary>
	public UIAnchor rightBottomAnchor;	
	/// <summary> スキル演出時UIを上に移動させる </summary>
	public UIAnchor topAnchor;
	/// <summary> スキル演出時に移動するUI </summary>
	public exSpriteBorder topBG;
	/// <summary>ミニマップフレーム</summary>
	public exSprite miniMapFrame;
	/// <summary> スキル演出時に移動するUI </summary>
	public GameObject bgRoot;
	/// <summary> スキル演出時に移動するUI </summary>
	public GameObject hpspRoot;
	/// <summary> スキル演出時に移動するUI </summary>
	public GameObject miniMapRoot;
	/// <summary> スキル演出時に移動するUI </summary>
	public GameObject propertyRoot;
	/// <summary> スキル演出時に移動するUI </summary>
	public GameObject myCharaIconRoot;
	/// <summary>アドベンチャー条件スキル親</summary>
	public GameObject AdventureButtonoRoot;
	/// <summary>アドベンチャー条件スキル親</summary>
	public UISprite AdventureButtonoBG;
	/// <summary>アドベンチャー条件スキル親</summary>
	public UITexture AdventureButtonoIcon;
	/// <summary>アドベンチャー条件スキル親</summary>
	public UISprite AdventureButtonoGuageBG;
	/// <summary>アドベンチャー条件スキル親</summary>
	public UISprite AdventureButtonoGuageRed;
	/// <summary>アドベンチャー条件スキル親</summary>
	public UISprite AdventureButtonoGuageGreen;
	/// <summary>アドベンチャー条件スキル親</summary>
	public UITexture AdventureIcon;

	/// <summary>カットイン</summary>
	public CutIn cutIn;

	/// <summary>表情用メニュー</summary>
	public UI_EmotionMenu emotionMenu;

	/// <summary> スキル演出用クロスフェード </summary>
	public UITexture crossfade;
	/// <summary> スキル演出用クロスフェード </summary>
	public RenderTexture crossfadeTexture;

	/// <summary>スキルボタンリスト</summary>
	[SerializeField]
	private List<UI_SkillButton> skillButtons = new List<UI_SkillButton>();
	/// <summary>
	/// Base colour of the HP bar background, written as 0–255 channel values divided by 255 because
	/// Unity colours run from 0 to 1; the pinch tween in Update blends it toward hpBGPinchColor
	/// while the HP ratio is at or below 0.2.
	/// </summary>
	public static Color hpBGColor = new Color(137f / 255f, 103f / 255f, 46f / 255f, 255f / 255f);
	public static Color hpBGPinchColor = Color.red;
	/// <summary>
	/// SetSkillRoot appends the placeholder frames in the order 00 to 03, and UpdateSkillButton
	/// indexes this list in step with skillButtons, showing entry i in place of skill button i when
	/// that slot has no skill.
	/// </summary>
	[SerializeField]
	private List<GameObject> notAvailableList = new List<GameObject>();
	/// <summary>使用可能なスキルボタン親</summary>
	[SerializeField]
	private GameObject skillButtonRoot;
	/// <summary>スキルボタンと未使用アイコンを個別に動かすために必要な親</summary>
	private GameObject skillRoot;

	/// <summary>イベントログのリスト</summary>
	private List<UI_EventLog> eventLogs = new List<UI_EventLog>();
	/// <summary>イベントログ待機リスト</summary>
	private List<UI_EventLog> eventLogsWait = new List<UI_EventLog>();
	/// <summary>イベントログ表示座標</summary>
	private static float eventLogOffsetY = -134f;
	/// <summary>イベントログ出力数</summary>
	private int eventLogAddCurrentFrameNum;
	/// <summary>ポーズダイアログ</summary>
	private UI_InGamePauseMenu pauseMenu;
	/// <summary>アイコン表示位置</summary>
	private static Vector2[] playerIconsPos = new Vector2[]{new Vector2(-91f, -80f), new Vector2(-91f, -208f), new Vector2(-91f, -336f), new Vector2(-91f, -464f)};
	/// <summary>ボスカウンタ表示物</summary>
	private GameObject bossCounter;

	/// <summary>
	/// Stays null until SetupPlayerInfos fills it with maxPlayerNum icons; its index is the UI slot
	/// number returned by GetUISlotNo, not necessarily the raw player slot.
	/// </summary>
	public UI_InGamePlayer[] playerInfos  { get; set; }
	public UI_InGameHelper[] helperInfos { get; set; }
	/// <summary>
	/// Created from a Resources prefab in Awake and parented under the common UI object layer.
	/// </summary>
	public VirtualStick VirtualStick { get; set; }
	public MiniMap MiniMap { get { return miniMap; } }
	
	/// <summary>ボスHPバーのリスト(ボスのインデックスと可視状態を利用して判別する)</summary>
	private List<UI_BossLife> bossHpBars = new List<UI_BossLife>();
	/// <summary>ボスHPバー生成オフセット</summary>
	private float defaultBossHpBarOffset = -40f;

	/// <summary>
	/// The -1 start means the first DrawRemainingTime call with a non-negative time sees a change
	/// and plays the scale pulse; prevRemainingTimeF is handed to SetTime so the time-attack and
	/// tower displays get the previous float value.
	/// </summary>
	private int prevRemainingTime = -1;
	private float prevRemainingTimeF = -1f;
	
	/// <summary>
	/// Popups borrowed by the score methods are tracked here until their IsEnd flag turns true, at
	/// which point the per-frame UI update destroys them and drops them from the list.
	/// </summary>
	private List<AddTimeScore> addTimeScores = new List<AddTimeScore>();
	private List<TimeScoreSub> timeScoreSubs = new List<TimeScoreSub>();
	
	/// <summary>
	/// Recorded by DrawRemaining_TowerAttack each time a floor count is shown.
	/// </summary>
	private int prevRemainingFloor = -1;
	
	/// <summary>
	/// The old* caches start at -1 so the first Update differs from any non-negative value and
	/// draws the digits; afterwards digit sprites are touched only on frames where the clamped
	/// number changes.
	/// </summary>
	protected int oldHp = -1;
	protected int oldMaxHp = -1;
	
	protected int oldSp = -1;
	protected int oldMaxSp = -1;
	
	/// <summary>
	/// Holds the last drawn shield percentage (0 to 100), not the raw shield amount.
	/// </summary>
	protected int oldShield = -1;

	/// <summary>
	/// Set to true only by HideWithoutMap and not reset anywhere in this class.
	/// </summary>
	public bool IsHideWithoutMap { get; private set; }

	/// <summary>
	/// Transforms currently being shaken; ShakeIcon skips a transform already in the list so a
	/// second shake can't capture a displaced position as its rest position.
	/// </summary>
	private List<Transform> m_ShakeIconList = new List<Transform>();
	
	public GameObject NotAvailableSkill00 { get { return notAvailableSkill00; } }
	public GameObject NotAvailableSkill01 { get { return notAvailableSkill01; } }
	public GameObject NotAvailableSkill02 { get { return notAvailableSkill02; } }
	public GameObject NotAvailableSkill03 { get { return notAvailableSkill03; } }
	public UI_InGamePauseMenu PauseMenu { get { return pauseMenu; } }
	
	/// <summary>
	/// Each extra bar moves the offset by bossHpBarDiff: index 0 gives -40, index 1 gives -100,
	/// index 2 gives -160.
	/// </summary>
	public float CurrentBossHpBarOffset {
		get { return defaultBossHpBarOffset + bossHpBarDiff * CurrentBossHpIndex; }
	}
	
	/// <summary>
	/// Allows at most three bars, indexes 0 to 2; in a crusade the current map must also be a boss
	/// map, so other crusade maps show none.
	/// </summary>
	public bool CanShowBossHpBar {
		get {
			if (Singleton<InGameManager>.I.IsCrusade) {
				return Singleton<StageManager>.I.Map.IsBoss && CurrentBossHpIndex <= 2;
			}
			return CurrentBossHpIndex <= 2;
		}
	}
	
	/// <summary>
	/// Returns the first null slot so a freed position is reused before the list grows; bars [A,
	/// null, C] give 1, while [A, B] with no gap gives 2.
	/// </summary>
	public int CurrentBossHpIndex {
		get {
			int value = 0;
			int index = bossHpBars.FindIndex(e => e == null);
			if (index >= 0) value = index;
			else value = bossHpBars.Count;
			return value;
		}
		
	}
	
	/// <summary>スキルの演出が再生中か</summary>
	private bool isSkillPlaying;
	/// <summary>
	/// True from RemoveForSkillCutIn until either the header tween in AppearForSkillCutInEnd
	/// completes or ResetSkillCutIn runs.
	/// </summary>
	public bool IsSkillPlaying {
		get { return isSkillPlaying; }
	}
	
	/// <summary>
	/// Built on demand by DrawRemainingTime and destroyed there once a negative time is passed.
	/// </summary>
	private UILabel remainingTimeLabel;
	private UI_InGameStageCaption StageCaptionObj;

	/// <summary>タイムアタックの残り時間UI</summary>
	UI_InGameTimeAttackRemainTime timeAttackRemainingTimeObj = null;

	/// <summary>1秒の時の追加エフェクト</summary>
	EffectController remainingTimeAddEffect = null;

	/// <summary>タイムアタックのボーナススコアオブジェクト</summary>
	Object addTimeScore = null;

	/// <summary>タイムアタックの減らす系のスコアオブジェクト</summary>
	Object timeScoreSub = null;

	/// <summary>クルセイド戦グローゲージUI</summary>
	private UI_InGameCrusade inGameCrusadeUI;
	
	/// <summary>タワーアタックの残り時間と階数UI</summary>
	UI_InGameTowerAttackRemain TowerAttackRemainObj = null;
	/// <summary>アベンチャー用ボタンアニメ用</summary>
	private Vector3 defaultAdventureButtonoRootRightPosition;
	/// <summary>アベンチャー用ボタンアニメ用</summary>
	private Vector3 defaultAdventureButtonoRootLeftPosition;
	/// <summary>
	/// Greys the adventure button background and icon while its recast gauge is still filling.
	/// </summary>
	private Color AdventureButtonDisableColor = Color.grey;
	/// <summary>コンテニューされた時からスタートまでの余韻</summary>
	private bool isStartPlayingQuest = false;
	/// <summary>コンテニューされた時から、撃破状態になるまでの余韻</summary>
	private float waitRetryTime = 0f;
	/// <summary>リトライボタンを待機中</summary>
	public bool IsWaitRetryTime()
	{
		// Counts as waiting only while time remains; UpdateRetryTime lowers it only after the
		// stage has reached its playing state.
		return 0 < waitRetryTime;
	}
	private void Awake()
	{
		// Runs first because it builds the skill button root and fills skillButtons and
		// notAvailableList, which UpdateSkillButton indexes every frame.
		SetSkillRoot();
		// The shield background starts hidden here, and no other line in this class switches it
		// back on.
		myCharaShieldBG.gameObject.SetActive(false);
		gameManager = Singleton<InGameManager>.I;
	
		// Setting transform.parent keeps the world placement, so local position and scale are
		// reset afterwards to seat the stick at the origin of object layer 9 with unit scale.
		this.VirtualStick = ((GameObject)GameObject.Instantiate(Resources.Load("Common/Prefabs/VirtualJoyStick"))).GetComponent<VirtualStick>();
		this.VirtualStick.transform.parent = Singleton<UIManager>.I.CommonUI.m_ObjectLayer[9].transform;
		this.VirtualStick.transform.localPosition = Vector3.zero;
		this.VirtualStick.transform.localScale = Vector3.one;
		
		// The chain logo is optional; when present it starts hidden.
		if (chainLogo != null)
		{
			chainLogo.gameObject.SetActive(false);
		}
		
		emotionMenu.inGameUI = this;
		// IsValid is checked first so the coop singleton's instance is read only when it exists.
		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		if(isCoop)
		{
			emotionMenu.gameObject.SetActive(true);
			// The callback plays an emotion only when the local character is a Player in the idle
			// state; taps during any other state are dropped, not queued.
			emotionMenu.EmotionCallBack = 
				(Refer.EmotionType emotionType)=>
			{
				Player player = Singleton<CharacterManager>.I.myChara as Player;
				if(player == null)
				{
					return;
				}
				
				if(!(player.StateContext.CurrentState is CharacterStateIdle))
				{
					return;
				}	
				player.PlayEmotion(emotionType);
			};

			// In coop the helper icon is shown only for the two-player mode; SetupIcons later
			// fills it with the buddy's card.
			uiInGameHelper.gameObject.SetActive(Singleton<CoopManager>.I.IsCoop2p);
		}
		else
		{
			emotionMenu.gameObject.SetActive(false);
		}

		if (Singleton<InGameManager>.I.IsCrusade)
		{
			// Builds the crusade score UI once, under the left top anchor.
			DrawCrusadeUI();
		}
		
		// Replaces any existing crossfade texture and points the backup field camera at a new one.
		CreateSetupCrossFadeTexture();

		//アドベンチャースキルボタンの初期位置
		defaultAdventureButtonoRootRightPosition = new Vector3(-92f, -530f, 0f);
		defaultAdventureButtonoRootLeftPosition = new Vector3(92f, -530f, 0f);
	}
	
	private void Start()
	{
		if (panel != null)
		{
			float w = panel.width;
			float h = panel.height;
			// The usable width is capped at 0.75 of the height. A 1136×640 panel gives scale =
			// min(0.75, 0.563) = 0.563 and panelWidth ≈ 361; a 640×1136 panel gives scale 0.75 and
			// panelWidth = min(640, 852) = 640.
			float scale = Mathf.Min(0.75f, h / w);
			panelWidth = Mathf.Min(w, h * scale);
			panelHeight = h;
		}

		// スキルを使いながらのクエスト開始を検知
		isStartPlayingQuest = false;

		if (Singleton<InGameManager>.I.IsValidQuestRetry ()) {
			// A retried quest starts with the quest's blank time; while it runs, the pause menu's
			// retry button answers with an OK dialog instead of retrying.
			waitRetryTime = Singleton<GlobalDataManager> .I.m_CurrentGeneratedQuest.retryInfo.blankTime;
		} else {
			waitRetryTime = 0;
		}
	}
	
	/// <summary>スキル演出用テクスチャ解放</summary>
	private void OnDestroy()
	{
		// Releases the render texture and detaches the backup camera before the UI goes away.
		DestroyCrossFadeTexture();
		m_ShakeIconList.Clear();
	}
	
	/// <summary>スキル演出用テクスチャ作成</summary>
	private void CreateSetupCrossFadeTexture()
	{
		// Clearing first keeps repeated calls from leaving an old texture alive and bound to the
		// camera.
		DestroyCrossFadeTexture();
		
		// A 512×512 colour target with a 24-bit depth buffer; the crossfade widget showing it is
		// stretched to the panel size in Update.
		crossfadeTexture = new RenderTexture(512,512,24,RenderTextureFormat.ARGB32);
		
		// The camera is found by child name under the 3D root; renaming FieldCameraBackup breaks
		// both this lookup and the one in DestroyCrossFadeTexture.
		Camera cam = Singleton<CameraManager>.I.root3D.transform.FindChild("FieldCameraBackup").GetComponent<Camera>();
		cam.targetTexture = crossfadeTexture;
		crossfade.mainTexture = crossfadeTexture;
	}

	/// <summary>スキル演出用テクスチャ解放</summary>
	private void DestroyCrossFadeTexture()
	{
		if(crossfadeTexture != null)
		{
			// Unity objects have to be destroyed explicitly to free the texture; the camera's
			// target is then cleared so it renders to the screen again.
			Destroy(crossfadeTexture);
		}

		crossfadeTexture = null;

		Camera cam = Singleton<CameraManager>.I.root3D.transform.FindChild("FieldCameraBackup").GetComponent<Camera>();
		cam.targetTexture = null;
		crossfade.mainTexture = null;
	}

	/// <summary>プレイヤーアイコンの生成と初期化</summary>
	public void SetupPlayerInfos()
	{
		// Four icons are created whatever the party size; which ones show is decided below and
		// again by SetupTransforms.
		playerInfos = new UI_InGamePlayer[maxPlayerNum];
		for(int i = 0; i < maxPlayerNum; i++)
		{
			playerInfos[i] = ((GameObject)Instantiate(uiInGamePlayer.gameObject)).GetComponent<UI_InGamePlayer>();
			playerInfos[i].name = playerInfos[i].name + " Player" + (i + 1).ToString();
			playerInfos[i].transform.parent = headerCharaRoot.transform;
			playerInfos[i].transform.localScale = Vector3.one;
			playerInfos[i].transform.localPosition = Vector3.zero;
		}

		// In four-player coop each slot's icon shows only when that room slot's status is APPLIED,
		// icons are marked not changeable, and the current slot is taken from the local client's
		// slot index.
		if(Singleton<CoopManager>.I.IsCoop4)
		{
			for(int i = 0; i < maxPlayerNum; i++)
			{
				playerInfos[i].IsPlayerChangeable = false;
				playerInfos[i].gameObject.SetActive(Singleton<CoopManager>.I.SlotList[i].status == RoomModel.SlotInfo.Status.APPLIED);
			}
			gameManager.CurrentCharacterSlotNo = Singleton<CoopManager>.I.GetLocalClientInfo().slotIndex;
		}
		else
		{
			// Solo and two-player modes show one icon per hand unit: three hand units show icons 0
			// to 2 and hide icon 3.
			int handCount = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits.Count;
			for(int i = 0; i < maxPlayerNum; i++)
			{
				playerInfos[i].gameObject.SetActive(i < handCount);
			}
		}

		// Order matters: textures and weapon backgrounds are applied first, then SetupTransforms
		// hides the current character's icon and any icon without a Player and places the rest,
		// overriding the visibility set above.
		SetupIcons();
		SetupIconBases();
		SetupTransforms(GetUISlotNo(gameManager.CurrentCharacterSlotNo));
		SetupAdventureSkillBtn();
	}

	/// <summary>プレイヤーアイコンの画像設定</summary>
	private void SetupIcons()
	{
		if(Singleton<CoopManager>.I.IsCoop4)
		{
			for(int i = 0; i < maxPlayerNum; i++)
			{
				// Empty client entries are skipped and their icons keep the prefab's default
				// images.
				if(Singleton<CoopManager>.I.ClientList[i] == null)
				{
					continue;
				}
				CardModel.Param card = Singleton<CoopManager>.I.ClientList[i].card;
				Texture2D charaTex = Singleton<ResourceManager>.I.Load(card.GetImagePath(CardModel.Param.ImageKind.Icon)) as Texture2D;
				Texture2D maskTex = Singleton<ResourceManager>.I.Load(card.GetIconMaskPath()) as Texture2D;
				playerInfos[i].icon.Setup(charaTex, maskTex, card.cId);
				playerInfos[i].icon.SetBG(card.WeaponType);
				playerInfos[i].icon.SetEvol((int)card.evolveStep);
				playerInfos[i].icon.SetRare(card.rarity);
			}
		}
		else
		{
			// Only the first HandUnits.Count icons get images; the rest stay as instantiated.
			var handUnits = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits;
			for(int i = 0; i < handUnits.Count; i++)
			{
				var card = handUnits[i].Card;
				Texture2D charaTex = Singleton<ResourceManager>.I.Load(card.GetImagePath(CardModel.Param.ImageKind.Icon)) as Texture2D;
				Texture2D maskTex = Singleton<ResourceManager>.I.Load(card.GetIconMaskPath()) as Texture2D;
				playerInfos[i].icon.Setup(charaTex, maskTex, card.cId);
				playerInfos[i].icon.SetBG(card.WeaponType);
				playerInfos[i].icon.SetEvol((int)card.evolveStep);
				playerInfos[i].icon.SetRare(card.rarity);
			}

			// The helper from global data is applied first and the two-player buddy after it, so
			// in two-player coop the helper icon ends up showing the buddy's card.
			if(Singleton<GlobalDataManager>.I.m_Helper != null)
			{
				uiInGameHelper.gameObject.SetActive(true);
				SetupHelperIcon(Singleton<GlobalDataManager>.I.m_Helper.Card);
			}
			else
			{
				uiInGameHelper.gameObject.SetActive(false);
			}

			if(Singleton<CoopManager>.I.IsCoop2p)
			{
				uiInGameHelper.gameObject.SetActive(true);
				SetupHelperIcon(Singleton<CoopManager>.I.buddyPlayer.Card);
			}
		}
	}

	/// <summary>ヘルパーアイコンの画像設定</summary>
	private void SetupHelperIcon(CardModel.Param card)
	{
		// Loads the card's icon and mask textures through the resource manager and also sets the
		// weapon-type background, so callers need nothing else to refresh the helper.
		Texture2D charaTex = Singleton<ResourceManager>.I.Load(card.GetImagePath(CardModel.Param.ImageKind.Icon)) as Texture2D;
		Texture2D maskTex = Singleton<ResourceManager>.I.Load(card.GetIconMaskPath()) as Texture2D;
		uiInGameHelper.icon.Setup(charaTex, maskTex, card.cId);
		uiInGameHelper.icon.SetBG(card.WeaponType);
		uiInGameHelper.icon.SetEvol((int)card.evolveStep);
		uiInGameHelper.icon.SetRare(card.rarity);
		uiInGameHelper.SetIconBases(card.WeaponType);
	}

	/// <summary>アイコンの武器種別背景設定</summary>
	private void SetupIconBases()
	{
		// Weapon backgrounds come from three sources: room slot client info in four-player coop,
		// the hand units plus the buddy's weapon in two-player coop, and the hand units plus the
		// optional helper otherwise.
		if(Singleton<CoopManager>.I.IsCoop4)
		{
			for(int i = 0; i < maxPlayerNum; i++)
			{
				// Slots with no client info keep the prefab background.
				if(Singleton<CoopManager>.I.SlotList[i].clientInfo == null)
				{
					continue;
				}
				Refer.WeaponType weaponType = Singleton<CoopManager>.I.SlotList[i].clientInfo.UnitParam.Weapon.WeaponType;
				playerInfos[i].SetIconBases(weaponType);
			}
		}
		else if(Singleton<CoopManager>.I.IsCoop2p)
		{
			int handCount = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits.Count;
			for(int i = 0; i < handCount; i++)
			{
				Refer.WeaponType weaponType = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits[i].Weapon.WeaponType;
				playerInfos[i].SetIconBases(weaponType);
			}
			uiInGameHelper.SetIconBases(Singleton<CoopManager>.I.buddyInfo.weapon.WeaponType);
		}
		else
		{
			int handCount = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits.Count;
			for(int i = 0; i < handCount; i++)
			{
				Refer.WeaponType weaponType = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits[i].Weapon.WeaponType;
				playerInfos[i].SetIconBases(weaponType);
			}
			if(Singleton<GlobalDataManager>.I.m_Helper != null)
			{
				uiInGameHelper.SetIconBases(Singleton<GlobalDataManager>.I.m_Helper.Weapon.WeaponType);
			}
		}
	}

	/// <summary>プレイヤーアイコンの配置</summary>
	public void SetupTransforms(int currentCharacterSlotNo)
	{
		// Walks slots from last to first while j counts placed icons, so the highest visible slot
		// takes the top position. With all four present and current slot 1, slot 3 goes to
		// (-91,-80), slot 2 to (-91,-208), slot 1 is hidden and slot 0 goes to (-91,-336).
		int j = 0;
		for(int i = playerInfos.Length - 1; i >= 0; i--)
		{
			UI_InGamePlayer player = playerInfos[i];
			if(i == currentCharacterSlotNo)
			{
				player.gameObject.SetActive(false);
			}
			else if(playerInfos[i].Player == null)
			{
				player.gameObject.SetActive(false);
			}
			else
			{
				player.gameObject.SetActive(true);
				player.transform.parent = headerCharaRoot.transform;
				float offsetX = playerIconsPos[j].x;
				float offsetY = playerIconsPos[j].y;
				// With friend icons on the left the whole column is mirrored, so x becomes 91.
				if(Singleton<GlobalDataManager>.I.m_Config.IsFriendIconLeft)
				{
					offsetX *= -1;
				}
				player.transform.localPosition = new Vector3(offsetX, offsetY, 0.0f);
				j++;
			}
		}
	}

	/// <summary>クエスト・マップ名の設定</summary>
	public void SetupQuestInfos()
	{
		// Both names are copied once from global data; nothing in this class refreshes them later.
		locationName.text = Singleton<GlobalDataManager>.I.m_CurrentLocation.name;
		questName.text = Singleton<GlobalDataManager>.I.m_CurrentQuest.name;
	}

	/// <summary>イベントログ追加</summary>
	public void AddEventLog(string text)
	{
		// Logs are borrowed from the cached object pool and attach to the top corner opposite the
		// friend icons, with the label pivot toward that corner's edge.
		GameObject prefab = Resources.Load("UI/Prefabs/UI_EventLog") as GameObject;
		UI_EventLog eventLog = Singleton<CachedObjectManager>.I.BorrowObject(prefab) as UI_EventLog;
		if(Singleton<GlobalDataManager>.I.m_Config.IsFriendIconLeft)
		{
			eventLog.transform.parent = rightTopAnchor.transform;
			eventLog.label.pivot = UIWidget.Pivot.TopRight;
		}
		else
		{
			eventLog.transform.parent = leftTopAnchor.transform;
			eventLog.label.pivot = UIWidget.Pivot.TopLeft;
		}
		eventLog.label.transform.localPosition = Vector3.zero;
		// Each visible log sits 32 units below the previous one: with two already shown, the new
		// one is placed at -2*32 - 134 = -198.
		eventLog.transform.localPosition = new Vector3(0.0f, eventLogs.Count * -32.0f + eventLogOffsetY, 0.0f);
		eventLog.transform.localScale = Vector3.one;
		// The appear delay staggers logs added in the same frame by 0.3 s each, so the third one
		// added before LateUpdate resets the counter waits 0.6 s.
		eventLog.Appear(text, eventLogAddCurrentFrameNum * 0.3f, Singleton<GlobalDataManager>.I.m_Config.IsFriendIconLeft);

		// At most EVENT_LOG_DISPLAY_MAX logs are shown; extra ones are set up but switched off and
		// queued, and UpdateEnemyAppearLog promotes them one per frame as room frees up.
		if(eventLogs.Count < EVENT_LOG_DISPLAY_MAX)
		{
			eventLogs.Add(eventLog);
			eventLogAddCurrentFrameNum++;
		}
		else
		{
			eventLog.gameObject.SetActive(false);
			eventLogsWait.Add(eventLog);
		}
	}

	/// <summary>イベントログ全破棄</summary>
	public void CleanupEventLogs()
	{
		// Visible logs are released and the list cleared; queued logs were switched off in
		// AddEventLog, so they are switched back on before Release is called on them.
		if(eventLogs == null)
		{
			return;
		}

		foreach(var eventLog in eventLogs)
		{
			eventLog.Release();
		}
		eventLogs.Clear();

		foreach(var eventLog in eventLogsWait)
		{
			eventLog.gameObject.SetActive(true);
			eventLog.Release();
		}
		eventLogsWait.Clear();

		// Resets the same-frame stagger so a log added right after cleanup appears without delay.
		eventLogAddCurrentFrameNum = 0;
	}
	
	private void SetSkillRoot(){
		// Replaces the scene's skill root with a fresh SkillRoot prefab; skillButtons is cleared
		// so the four buttons found below land at indexes 0 to 3.
		Destroy(skillButtonRoot);
		skillButtons.Clear();

		skillRoot = Instantiate(Resources.Load("UI/Prefabs/UI_US/SkillRoot")) as GameObject;

		skillRoot.transform.parent = rightBottomAnchor.gameObject.transform;
		skillRoot.transform.localScale = Vector3.one;
		// This starting position is provisional: UpdateSkillButtonRootPosition reparents the root
		// and replaces x while keeping this y and z.
		skillRoot.transform.localPosition = new Vector3(-70,540,0);

		// skillButtonRoot and skillRoot point to the same object from here on, so the position
		// update reads the root's own current y and z.
		skillButtonRoot = skillRoot;

		UpdateSkillButtonRootPosition();

		// 必要情報登録
		GameObject obj = skillRoot.transform.FindChild("UI_SkillButton00").gameObject;
		UIButtonMessage msg = obj.GetComponent<UIButtonMessage>();
		// Each button's message target is this object, where OnClickSkill switches on the button's
		// object name; renaming the prefab children breaks that switch as well as these FindChild
		// lookups.
		msg.target = gameObject;
		skillButtons.Add(obj.GetComponent<UI_SkillButton>());
		m_SkillButton1 = obj.GetComponent<UIButton> ();

		obj = skillRoot.transform.FindChild("UI_SkillButton01").gameObject;
		msg = obj.GetComponent<UIButtonMessage>();
		msg.target = gameObject;
		skillButtons.Add(obj.GetComponent<UI_SkillButton>());
		m_SkillButton2 = obj.GetComponent<UIButton> ();

		obj = skillRoot.transform.FindChild("UI_SkillButton02").gameObject;
		msg = obj.GetComponent<UIButtonMessage>();
		msg.target = gameObject;
		skillButtons.Add(obj.GetComponent<UI_SkillButton>());
		m_SkillButton3 = obj.GetComponent<UIButton> ();

		obj = skillRoot.transform.FindChild("UI_SkillButton03").gameObject;
		msg = obj.GetComponent<UIButtonMessage>();
		msg.target = gameObject;
		skillButtons.Add(obj.GetComponent<UI_SkillButton>());
		m_SkillButton4 = obj.GetComponent<UIButton> ();

		// The placeholders are looked up under the same root and appended in slot order alongside
		// the buttons.
		notAvailableSkill00 = skillRoot.transform.FindChild("UI_NotAvailable00").gameObject;
		notAvailableList.Add (notAvailableSkill00);
		notAvailableSkill01 = skillRoot.transform.FindChild("UI_NotAvailable01").gameObject;
		notAvailableList.Add (notAvailableSkill01);
		notAvailableSkill02 = skillRoot.transform.FindChild("UI_NotAvailable02").gameObject;
		notAvailableList.Add (notAvailableSkill02);
		notAvailableSkill03 = skillRoot.transform.FindChild("UI_NotAvailable03").gameObject;
		notAvailableList.Add (notAvailableSkill03);

		skillRoot.SetActive(true);
	}

	/// <summary>
	/// Picks one of three placements: x = -9000 under the bottom-left root when the skill shortcut
	/// is switched off in config, putting it far outside the view; x = 85 under bottom-left; or x =
	/// -85 under bottom-right. The current y and z are kept in every case. Called at setup and
	/// whenever the pause menu closes, so option changes take effect.
	/// </summary>
	void UpdateSkillButtonRootPosition(){
		//　if文は発注時に記述があったものなので残しておきます
		if(skillButtonRoot != null && skillRoot != null){
			if(!Singleton<GlobalDataManager>.I.m_Config.ShowSkillActivateShortcut){
				//非表示設定時は遠くに飛ばして見えなくする
				skillButtonRoot.transform.parent = bottomLeftRoot.transform;
				skillButtonRoot.transform.transform.localPosition = new Vector3(-9000,skillRoot.transform.localPosition.y,skillRoot.transform.localPosition.z);
			}
			else
			{
				if(Singleton<GlobalDataManager>.I.m_Config.IsSkillButtonLeft){
					skillButtonRoot.transform.parent = bottomLeftRoot.transform;
					skillButtonRoot.transform.transform.localPosition = new Vector3(85,skillRoot.transform.localPosition.y,skillRoot.transform.localPosition.z);
				}else{
					skillButtonRoot.transform.parent = bottomRightRoot.transform;
					skillButtonRoot.transform.transform.localPosition = new Vector3(-85,skillRoot.transform.localPosition.y,skillRoot.transform.localPosition.z);
				}
			}
		}
	}

	/// <summary>
	/// Swaps the auto-play button under the pause button for the prefab version under the right top
	/// anchor at (-250,-50), aims its click message at this object, caches its light and labels in
	/// the auto-play fields, resets the speed labels and leaves the new button hidden.
	/// </summary>
	private void SetAutoModeObject()
	{
		Destroy(pauseButton.transform.FindChild("AutoPlayRoot/UI_AutoPlayButton").gameObject);
		GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_US/UI_AutoPlayButton")) as GameObject;

		obj.transform.parent = rightTopAnchor.gameObject.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = new Vector3(-250, -50, 0);
		UIButtonMessage button = obj.GetComponent<UIButtonMessage>();
		button.target = gameObject;

		autoPlayButton = obj.GetComponent<UISprite>();
		autoPlayLight = obj.transform.FindChild("Light").GetComponent<UITexture>();
		autoLabel = obj.transform.FindChild("Label").GetComponent<UILabel>();
		autoSpeedLabel1 = obj.transform.FindChild("Label1").GetComponent<UILabel>();
		autoSpeedLabel2 = obj.transform.FindChild("Label2").GetComponent<UILabel>();
		autoSpeedLabel3 = obj.transform.FindChild("Label3").GetComponent<UILabel>();

		int autoModeSpeed = 0;
		SetupSpeedIcon();

		obj.SetActive(false);
	}
	
	/// <summary>
	/// 毎フレームの更新処理
	/// </summary>
	private void Update()
	{
		// These per-frame helpers run before the character checks below because each does its own
		// guarding or needs no character.
		UpdateSkillButton();
		UpdateTimeAttackUI();
		UpdateTowerAttackUI();

		UpdateRetryTime();
		UpdateAdventureSkillRecast();

		if (!Singleton<CharacterManager>.IsValid())
		{
			return;
		}
		
		if (Singleton<CharacterManager>.I.myChara == null)
		{
			return;
		}

		Character charaBase = Singleton<CharacterManager>.I.myChara;
		Player chara = Singleton<CharacterManager>.I.myChara as Player;
		if(chara == null){
			return;
		}
		
		// In two-player coop a character outside partyMembers maps to -1, and the rest of the
		// frame's gauge work is skipped.
		int playerSlotNo = GetUISlotNo(chara.PlayerSlotNo);
		if(playerSlotNo == -1)
		{
			return;
		}
		
		if(null != charaBase && playerInfos.Length > playerSlotNo)
		{
			var playerInfo = playerInfos[playerSlotNo];
			// The my-character icon reuses the textures already loaded into the party icon for the
			// same UI slot.
			myCharaIcon.Setup(playerInfo.icon.charaTex , playerInfo.icon.maskTex , chara.unit.Card.cId);
			myCharaIcon.SetBG(chara.EquipWeapon.type);
			myCharaIcon.SetEvol((int)chara.unit.Card.evolveStep);
			myCharaIcon.SetRare(chara.unit.Card.rarity);
		}

		// 値を取得する
		var hpVal = chara.Hp;
		var maxHpVal = chara.MaxHp;
		var spVal = (int)chara.Sp;
		var maxSpVal = (int)chara.MaxSp;
		// Shield is shown as an integer percentage: 37 of 50 gives 100*37/50 = 74. Multiplying
		// before dividing keeps the integer result from collapsing to 0, and a maximum of 0 or
		// less yields 0 rather than a division by zero.
		var shield = ((int)chara.ShieldValueMax <= 0) ? 0 : 100 * (int)chara.ShieldValue / (int)chara.ShieldValueMax;

		// A dead character or an enemy puppet shows empty HP and SP bars and zero digits whatever
		// its stored values.
		if (chara.IsDead() || chara.IsEnemyPuppet)
		{
			hpVal = 0;
			spVal = 0;
		}
		
		// ゲージ長さ計算
		var hpRate = (float)hpVal / (float)maxHpVal;
		var spRate = (float)spVal / (float)maxSpVal;
		var sieldRate = (int)chara.ShieldValueMax <= 0 ? 0 : (float)(int)chara.ShieldValue / (float)(int)chara.ShieldValueMax;
		// During a shield break the first shield gauge shows the break timer's fraction instead of
		// the shield ratio.
		var sieldBreakRate = (float)chara.ShieldBreakTime / (float)Player.ShieldBreakTimeMax;

		//HPゲージ・SPゲージ長さ更新
		myCharaHpGauge1.scale = new Vector2(hpRate, 1);
		myCharaHpGauge2.scale = new Vector2(Mathf.Lerp(myCharaHpGauge2.scale.x, hpRate,Singleton<TimeManager>.I.DeltaTime3D), 1);
		
		myCharaSpGauge1.scale = new Vector2(spRate, 1);
		myCharaSpGauge2.scale = new Vector2(Mathf.Lerp(myCharaSpGauge2.scale.x, spRate,Singleton<TimeManager>.I.DeltaTime3D), 1);
		myCharaShieldGauge1.scale = new Vector2(chara.IsShieldBreak ? sieldBreakRate : sieldRate, 1);
		myCharaShieldGauge2.scale = new Vector2(Mathf.Lerp(myCharaShieldGauge2.scale.x, sieldRate, Singleton<TimeManager>.I.DeltaTime3D), 1);
		
		// HP数字更新
		var hp = Mathf.Min((int)Mathf.Pow(10, myCharaHpLabel.Count) - 1, hpVal);
		if (oldHp != hp) {
			oldHp = hp;
			for (int i = 0; i < myCharaHpLabel.Count; i++) {
				exSprite label = myCharaHpLabel[i];
				int digit = hp % 10;
				if (i == 0 || hp > 0) {
					label.gameObject.SetActive(true);
					label.SetSprite(label.atlas, label.atlas.GetIndexByName("battle_font_" + digit));
					label.Commit();
				} else {
					label.gameObject.SetActive(false);
				}
				hp /= 10;
			}
		}
		
		// HP最大値必要数字更新
		var maxHp = Mathf.Min((int)Mathf.Pow(10, myCharaMaxHpLabel.Count) - 1, maxHpVal);
		if (oldMaxHp != maxHp) {
			oldMaxHp = maxHp;
			Vector3 pos = myCharaMaxHpLabel[0].transform.localPosition;
			pos.x = 0;
			for (int i = 0; i < myCharaMaxHpLabel.Count; i++) {
				exSprite label = myCharaMaxHpLabel[i];
				int digit = maxHp % 10;
				if (i == 0 || maxHp > 0) {
					label.gameObject.SetActive(true);
					label.SetSprite(label.atlas, label.atlas.GetIndexByName("battle_font_" + digit));
					label.Commit();
					pos.x += 11;
				} else {
						label.gameObject.SetActive(false);
				}
				maxHp /= 10;
			}
			myCharaMaxHpLabel[0].transform.localPosition = pos;
		}
		
		// SP数字更新
		var sp = Mathf.Min((int)Mathf.Pow(10, myCharaSpLabel.Count) - 1, spVal);
		if (oldSp != sp) {
			oldSp = sp;
			for (int i = 0; i < myCharaSpLabel.Count; i++) {
				exSprite label = myCharaSpLabel[i];
				int digit = sp % 10;
				if (i == 0 || sp > 0) {
					label.gameObject.SetActive(true);
					label.SetSprite(label.atlas, label.atlas.GetIndexByName("battle_font_" + digit));
					label.Commit();
				} else {
					label.gameObject.SetActive(false);
				}
				sp /= 10;
			}
		}
		
		// SP最大値必要数字更新
		var maxSp = Mathf.Min((int)Mathf.Pow(10, myCharaMaxSpLabel.Count) - 1, maxSpVal);
		if (oldMaxSp != maxSp) {
			oldMaxSp = maxSp;
			Vector3 pos = myCharaMaxSpLabel[0].transform.localPosition;
			pos.x = 0;
			for (int i = 0; i < myCharaMaxSpLabel.Count; i++) {
				exSprite label = myCharaMaxSpLabel[i];
				int digit = maxSp % 10;
				if (i == 0 || maxSp > 0) {
					label.gameObject.SetActive(true);
					label.SetSprite(label.atlas, label.atlas.GetIndexByName("battle_font_" + digit));
					label.Commit();
					pos.x += 11;
				} else {
						label.gameObject.SetActive(false);
				}
				maxSp /= 10;
			}
			myCharaMaxSpLabel[0].transform.localPosition = pos;
		}
		
		// Shield数字更新
		var sld = Mathf.Min((int)Mathf.Pow(10, myCharaShieldLabel.Count) - 1, shield);
		if (oldShield != sld) {
			oldShield = sld;
			for (int i = 0; i < myCharaShieldLabel.Count; i++) {
				exSprite label = myCharaShieldLabel[i];
				int digit = sld % 10;
				if (i == 0 || sld > 0) {
					label.gameObject.SetActive(true);
					label.SetSprite(label.atlas, label.atlas.GetIndexByName("battle_font_" + digit));
					label.Commit();
				} else {
					label.gameObject.SetActive(false);
				}
				sld /= 10;
			}
			myCharaShieldGauge1.color = chara.IsShieldBreak ? Color.red : Color.cyan;
		}
		
		// Visibleの更新
		myCharaIcon.SetCharaColor(chara.StatusColor);
		
		// At 20% HP or less, a looping ping-pong tween named hazard_color_anim blends the
		// background from hpBGColor to red and back every 0.5 s; at v = 0.5 it sits halfway. The
		// name check stops a new tween from starting every frame, and rising above 20% stops it
		// and restores the base colour.
		if(hpRate <= 0.2f)
		{
			if(!iTween.IsRunningByName(gameObject, "hazard_color_anim"))
			{
				System.Action<float> OnUpdate = (float v)=>
				{
					myCharaHpBG.color = hpBGColor * (1.0f - v) + hpBGPinchColor * v;
				};
				iTween.ValueTo(gameObject,
				               iTween.Hash(
				               "name", "hazard_color_anim",
				               "from", 0,
				               "to", 1,
				               "time", 0.5f,
				               "looptype", iTween.LoopType.pingPong,
				               "onupdate", OnUpdate));
			}
		}
		else
		{
			if(iTween.IsRunningByName(gameObject, "hazard_color_anim"))
			{
				myCharaHpBG.color = hpBGColor;
				iTween.StopByName(gameObject, "hazard_color_anim");
			}
		}

		//武器種別表示切り替え
		var weaponType = chara.EquipWeapon.type;
		// The enum's integer value indexes the suffix table, so 1 selects "swd" and the sprite
		// "btn_skill_swd"; both sprites are reassigned only when they differ from what is shown.
		if(weaponType != Refer.WeaponType.None){
			var weaponTypes = new string [] {"None", "swd", "glv", "axe", "lnc", "bow", "rod", "wswd", "ride"};
			if(skillWeaponLabel != null && skillWeaponLabel.spriteName != "btn_skill_"+weaponTypes[(int)weaponType])
			{
				skillWeaponLabel.spriteName = "btn_skill_"+weaponTypes[(int)weaponType];
			}
			var index = myCharaWeaponIcon.atlas.GetIndexByName("elm_" + weaponTypes[(int)weaponType]);
			if(myCharaWeaponIcon.index != index){
				myCharaWeaponIcon.SetSprite(myCharaWeaponIcon.atlas,index);
			}
		}

		// パネルサイズか左右設定が変わったら
		if (oldPanelWidth != panelWidth || oldIsMiniMapLeft != Singleton<GlobalDataManager>.I.m_Config.IsMiniMapLeft)
		{
			oldPanelWidth = panelWidth;
			oldIsMiniMapLeft = Singleton<GlobalDataManager>.I.m_Config.IsMiniMapLeft;
			
			if (topBG != null && miniMapRoot != null)
			{
				// Example: panelWidth 640, topBG at x 0 and a 200-wide minimap frame give (640 +
				// 16) - 200 + 64 = 520; the gauges below then get 520 - 375 = 145, and their
				// numbers sit at 145 + 45 = 190.
				topBG.width
				= (int)(panelWidth - topBG.transform.localPosition.x + 16) - (int)miniMapFrame.width + 64;
					
				if (!Singleton<GlobalDataManager>.I.m_Config.IsMiniMapLeft)
				{
					hpspRoot.transform.localPosition = new Vector3(154, hpspRoot.transform.localPosition.y, 0);
					propertyRoot.transform.localPosition = new Vector3(134, propertyRoot.transform.localPosition.y, 0);
				}
				else
				{
					// With the minimap on the left, the HP/SP and property blocks are placed
					// relative to the background width instead of at fixed x: a 520-wide
					// background puts hpspRoot at -436 and propertyRoot at -470.
					hpspRoot.transform.localPosition = new Vector3(-topBG.width + 84, hpspRoot.transform.localPosition.y, 0);
					propertyRoot.transform.localPosition = new Vector3(-topBG.width + 50, propertyRoot.transform.localPosition.y, 0);
				}
			}

			myCharaHpGauge2.width = myCharaHpGauge1.width = myCharaHpBG.width
				= topBG.width - 375;
			myCharaSpGauge2.width = myCharaSpGauge1.width = myCharaSpBG.width
				= topBG.width - 375;
			myCharaShieldGauge2.width = myCharaShieldGauge1.width = myCharaShieldBG.width
				= topBG.width - 375;
			
			// 数値は初期で動いているので先に設定して回避
			myCharaHp.transform.localPosition = new Vector3(myCharaHpBG.width + 45, myCharaHp.transform.localPosition.y, myCharaHp.transform.localPosition.z);
			myCharaSp.transform.localPosition = new Vector3(myCharaSpBG.width + 45, myCharaSp.transform.localPosition.y, myCharaSp.transform.localPosition.z);
			myCharaShield.transform.localPosition = new Vector3(myCharaShieldBG.width + 45, myCharaShield.transform.localPosition.y, myCharaShield.transform.localPosition.z);
		}
		
		// When the character reports a positive minimum SP for its action skills and current SP is
		// below it, the SP bar switches to the base sprite and its digits turn 75% grey. At or
		// above it, or when no minimum is reported, the normal SP sprite and white digits are
		// used. Sprites are reassigned only when they differ.
		int minNeedSp = chara.GetMinNeedSPForActionSkill();
		if(minNeedSp > 0)
		{
			if((int)chara.Sp < minNeedSp)
			{
				int spriteIndex = myCharaSpGauge1.atlas.GetIndexByName("pl_base_bar");
				if(myCharaSpGauge1.index != spriteIndex)
				{
					myCharaSpGauge1.SetSprite(myCharaSpGauge1.atlas,spriteIndex);
					myCharaSpGauge1.Commit();
				}
			
				foreach(exSprite sprite in myCharaSpLabel)
				{
					sprite.color = new Color(0.75f,0.75f,0.75f,1.0f);
				}
			
				foreach(exSprite sprite in myCharaMaxSpLabel)
				{
					sprite.color = new Color(0.75f,0.75f,0.75f,1.0f);
				}
			}
			else
			{
				int spriteIndex = myCharaSpGauge1.atlas.GetIndexByName("pl_sp_bar");
				if(myCharaSpGauge1.index != spriteIndex)
				{
					myCharaSpGauge1.SetSprite(myCharaSpGauge1.atlas,spriteIndex);
					myCharaSpGauge1.Commit();
				}
				
				foreach(exSprite sprite in myCharaSpLabel)
				{
					sprite.color = Color.white;
				}
				
				foreach(exSprite sprite in myCharaMaxSpLabel)
				{
					sprite.color = Color.white;
				}
			}
		}
		else
		{
			int spriteIndex = myCharaSpGauge1.atlas.GetIndexByName("pl_sp_bar");
			if(myCharaSpGauge1.index != spriteIndex)
			{
				myCharaSpGauge1.SetSprite(myCharaSpGauge1.atlas,spriteIndex);
				myCharaSpGauge1.Commit();
			}

			foreach(exSprite sprite in myCharaSpLabel)
			{
				sprite.color = Color.white;
			}
			
			foreach(exSprite sprite in myCharaMaxSpLabel)
			{
				sprite.color = Color.white;
			}
		}

		// Keeps the crossfade overlay sized to the computed panel every frame.
		if (crossfade.width != (int)panelWidth) {
			crossfade.width = (int)panelWidth;
		}
		if (crossfade.height != (int)panelHeight) {
			crossfade.height = (int)panelHeight;
		}

		// 視野変化の処理チェック
		if(chara.GetStatus(Refer.Status.Darkness)!=null){
			miniMap.SetBlindEffect(true);
		}else{
			miniMap.SetBlindEffect(false);
		}
		
		//アベンチャークエストでマイキャラが死亡してる場合はボタンを隠す
		if(Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.IsAdventureQuest){
			if(chara.IsDead()){
				AdventureButtonoRoot.gameObject.SetActive(false);
			}else{
				AdventureButtonoRoot.gameObject.SetActive(true);
			}
		}

		UpdateEnemyAppearLog();
	}

	/// <summary>エネミーログ更新</summary>
	private void UpdateEnemyAppearLog()
	{
		// Runs once per frame from Update and advances the log queue by at most one step of each
		// kind: promote one waiting log, release the head once it reaches DestroyWait, then lay
		// out or retire idle logs only when none is mid-animation.
		if(eventLogs.Count == 0)
		{
			return;
		}
		
		// 8行未満で待機リスト中にあればリストへはいる
		if(eventLogs.Count < EVENT_LOG_DISPLAY_MAX && 0 < eventLogsWait.Count)
		{
			// With fewer than eight shown, the oldest waiting log is switched back on and
			// appended; it keeps the position computed when it was added until the layout pass
			// moves it.
			var enemy = eventLogsWait[0];
			enemy.gameObject.SetActive(true);
			eventLogs.Add(enemy);
			eventLogsWait.Remove(enemy);
		}
		
		// 先頭が完全に見えなくなったら削除
		if(eventLogs[0].state == UI_EventLog.State.DestroyWait)
		{
			var removeEnemy = eventLogs[0];
			eventLogs.Remove(removeEnemy);
			removeEnemy.Release();
		}

		int i = 0;
		// 待機状態でなければ移動しない
		foreach(var enemy in eventLogs)
		{
			// Layout is skipped for the whole frame while any log is appearing or being removed.
			if(enemy.state == UI_EventLog.State.Appear || enemy.state == UI_EventLog.State.Remove)
			{
				return;
			}
		}

		i = 0;
		foreach(var enemy in eventLogs)
		{
			if(enemy.state == UI_EventLog.State.Idle)
			{
				// 本来の位置と違うならもどす
				if(enemy.transform.localPosition.y < -i * 32.0f + eventLogOffsetY)
				{
					if(0 < eventLogsWait.Count)
					{
						enemy.MoveToY(-i * 32.0f + eventLogOffsetY, 0.1f);
					}
					else
					{
						enemy.MoveToY(-i * 32.0f + eventLogOffsetY, 0.3f);
					}
					i++;
					continue;
				}
				
				// An idle head already in place starts its removal, and the flag passed tells it
				// whether logs are queued behind it.
				if(i == 0)
				{
					if(0 < eventLogsWait.Count)
					{
						enemy.RemoveStart(true);
					}
					else
					{
						enemy.RemoveStart(false);
					}
				}
			}
			i++;
		}
	}
	
	private void LateUpdate()
	{
		// Resets the per-frame counter AddEventLog uses for its appear delay, so staggering
		// applies only to logs added within one frame.
		eventLogAddCurrentFrameNum = 0;
	}

	/// <summary> 開く </summary>
	override public void Open(System.Action<bool> onComplete)
	{
		// Opening only activates the object and reports success straight away; there is no
		// transition.
		gameObject.SetActive(true);

		if (onComplete != null) onComplete(true);
	}

	/// <summary> 閉じる </summary>
	override public void Close()
	{
		gameObject.SetActive(false);
	}

    public void ShakeHelperIcon()
    {
		// Shakes happen only when the IsRenderingAll config option is on; the same gate applies to
		// the party and my-character icons.
		if(Singleton<GlobalDataManager>.I.m_Config.IsRenderingAll)
		{
			ShakeIcon(uiInGameHelper.icon.gameObject);
		}
    }

	/// <summary>キャラクターアイコンを震わせる</summary>
	public void ShakeCharaIcon(int id)
	{
		if(Singleton<GlobalDataManager>.I.m_Config.IsRenderingAll)
		{
			// id indexes playerInfos directly, so it is a UI slot number from 0 to 3.
			ShakeIcon(playerInfos[id].icon.gameObject);
		}
	}

	/// <summary>マイキャラアイコンを震わせ</summary>
	public void ShakeMyCharaIcon()
	{
		if(Singleton<GlobalDataManager>.I.m_Config.IsRenderingAll)
		{
			ShakeIcon(myCharaIcon.gameObject);
		}
	}

	/// <summary>アイコンを震わせる</summary>
	private void ShakeIcon(GameObject obj)
	{
		// Unity can't start a coroutine on an inactive object, so no shake is attempted while the
		// UI is hidden.
		if (this.gameObject.activeInHierarchy)
		{
			StartCoroutine(ShakeIcon(obj.transform));
		}
	}

	/// <summary>
	/// Oscillates the icon in x for 0.5 s with offset sin(t*50)*(10 - t*20), so the amplitude
	/// decays from 10 at the start to 0 at 0.5 s (5 at t = 0.25), then snaps back to the saved
	/// position. It runs on Time.time, so it follows the scaled game clock.
	/// </summary>
	private IEnumerator ShakeIcon(Transform trans)
	{
		if(m_ShakeIconList.Contains(trans))
		{
			yield break;
		}
		
		m_ShakeIconList.Add(trans);

		float timeStart = Time.time;
		float timeNow = timeStart;
		float timeEnd = timeStart + 0.5f;
		float diff = 0.0f;
		Vector3 originPos = trans.localPosition;
		while(timeNow < timeEnd)
		{
			timeNow = Time.time;
			diff = timeNow - timeStart;
			trans.localPosition = new Vector3(originPos.x + Mathf.Sin(diff * 50) * (10.0f - diff * 20), originPos.y, originPos.z);
			yield return null;
		}
		trans.localPosition = originPos;

		m_ShakeIconList.Remove(trans);
	}

	/// <summary>キャラクターアイコンのの色を変更</summary>
	public void SetColorCharaIcon(int id, Color col)
	{
		// id is a UI slot index into playerInfos; only the face icon's tint changes.
		playerInfos[id].icon.SetCharaColor(col);
	}

	/// <summary>規定のミッションではないときに表示をオフ</summary>
	public void HideWithoutMap(){
		// Also hides the background root, and the flag records the hidden state for callers.
		uiInGameHelper.gameObject.SetActive(false);
		//減点用の背景も消す
		bgRoot.SetActive(false);

		IsHideWithoutMap = true;
	}
	
	/// <summary> キャラが死亡したときにそのキャラを蘇生の意思があるか確認 </summary>
	public void CallOneCharaContinueDialog(int id)
	{
		// Returns without a dialog while 3D time is stopped. Outside coop the game clock is
		// stopped until the dialog closes; in coop it keeps running.
		if(Singleton<TimeManager>.I.DeltaTime3D <= 0.0f)
		{
			return;
		}
		
		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		if(!isCoop)
		{
			Singleton<TimeManager>.I.StopTimeScale();
		}

		// コンテニューが不可能な規定ミッション中なら可能かどうかを表示して戻る
		if (!Singleton<InGameManager>.I.IsEnableContinue)
		{
			// When continuing is disabled, an OK dialog says so, and closing it resumes time only
			// in the solo case where time was stopped.
			Singleton<UIManager>.I.CommonUI.OpenDialog(
				Dialog.Type.OK,
				Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INGAME_DISABLE_CONTINUE),
				(Dialog.Result r) => { if(!isCoop) { Singleton<TimeManager>.I.ResetTimeScaleFromStop(); } },
				false);
			return;
		}

		// The revived character's name comes from the room slot in four-player coop and from the
		// unit otherwise; the message is filled with the continue cost, that name and the player's
		// crystal count, in that order.
		var name = Singleton<CoopManager>.I.IsCoop4 ? Singleton<CoopManager>.I.SlotList[id].clientInfo.userName : Singleton<InGameManager>.I.players[id].unit.Name;
		var cost = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.continueCostList.one;
		var message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.REVIVAL_QUESTION), cost, name, Singleton<GlobalDataManager>.I.m_Player.status.crystal);

		Singleton<InGameManager>.I.ShowRevivePlayerDialog(id, message, (bool ret) =>
		{
			// Time is reset before the answer is acted on. In four-player coop a yes only raises
			// the local continue count; otherwise the current character is returned and slot id is
			// brought in, and in two-player coop the change is also passed to the coop manager and
			// counted.
			Singleton<TimeManager>.I.ResetTimeScaleFromStop();
			if (ret)
			{
				if(Singleton<CoopManager>.I.IsCoop4)
				{
					Singleton<CoopManager>.I.IncrementMyCountinueCount();
				}
				else
				{
					// 復活させる
					Singleton<InGameManager>.I.ReturnPlayer(Singleton<CharacterManager>.I.myChara as Player);
					Singleton<InGameManager>.I.AppearPlayer(id);
					if(Singleton<CoopManager>.I.IsCoop2p)
					{
						Singleton<CoopManager>.I.OnCoopCharacterChange(id);
						Singleton<CoopManager>.I.IncrementMyCountinueCount();
					}
				}
			}
		} );
	}
	
	private void OnClickAutoRun(GameObject buttonObj)
	{
	}

	/// <summary>
	/// Decides whether action skills can fire now, using the player at the current character slot.
	/// It says no in the Predation, DamageBlast or DamageUpper state, during a warp, when the stage
	/// doesn't accept user control, after death, or while any of the six listed statuses is
	/// applied. Both skill clicks and button enabling go through it.
	/// </summary>
	public bool IsUseActionSkill()
	{
		Player player = Singleton<InGameManager>.I.players[Singleton<InGameManager>.I.CurrentCharacterSlotNo];

		if (player == null)
		{
			return false;
		}
		if (player.StateContext.CurrentState == null)
		{
			return false;
		}
		Character.StateID stateNo = (Character.StateID)player.StateContext.CurrentState.GetID();
		switch (stateNo)
		{
			case Character.StateID.Predation:
			case Character.StateID.DamageBlast:
			case Character.StateID.DamageUpper:
				{
					return false;
				}
		}

		if (Singleton<StageManager>.I.IsDuringWarp)
		{
			return false;
		}
		
		if(!Singleton<StageManager>.I.IsUserControlable())
		{
			return false;
		}
		
		if(player.IsDead())
		{
			return false;
		}
		
		if (player.GetStatus(Refer.Status.Sleep) != null ||
			player.GetStatus(Refer.Status.Stun) != null ||
			player.GetStatus(Refer.Status.Freeze) != null ||
			player.GetStatus(Refer.Status.Shock) != null ||
			player.GetStatus(Refer.Status.Stickiness) != null ||
			player.GetStatus(Refer.Status.SkillBan) != null)
		{
			return false;
		}
		
		return true;
	}

	void OnClickSkill(GameObject buttonObj)
	{
		if(!Singleton<InGameManager>.IsValid())
		{
			return;
		}

		if(!Singleton<StageManager>.I.IsUserControlable())
		{
			return;
		}
		
		if (!IsUseActionSkill())
		{
			return;
		}

		// Button names map to skill slots; button 01 falls back to slot 2 when the character has
		// no action skill in slot 1.
		switch (buttonObj.name)
		{
			case "UI_SkillButton00":
			{
				Singleton<InGameManager>.I.RequestSkill(0);
				break;
			}
			case "UI_SkillButton01":
			{
				var player = Singleton<CharacterManager>.I.myChara as Player;

				if (player.GetSlotActionSkillId(1) >= 0)
				{
					Singleton<InGameManager>.I.RequestSkill(1);
				}
				else
				{
					Singleton<InGameManager>.I.RequestSkill(2);
				}
				break;
			}
			case "UI_SkillButton02":
			{
				Singleton<InGameManager>.I.RequestSkill(2);
				break;
			}
			case "UI_SkillButton03":
			{
				Singleton<InGameManager>.I.RequestSkill(3);
				break;
			}
		}
	}
	
	/// <summary>ポーズダイアログが表示されているか</summary>
	public bool IsOpenPauseDialog { get { return pauseMenu != null; } }
	/// <summary>ポーズダイアログを表示</summary>
	public void OpenPauseDialog()
	{
		// ゲームオーバーの時は開けないように
		if(Singleton<TimeManager>.I.TimeScale <= 0.0f)
		{
			return;
		}
		
		// In GT single two-player the menu may also open while the stage waits on a talk; in every
		// other mode only the playing state allows it.
		if(Singleton<CoopManager>.I.IsGTSingle2p)
		{
			if(!(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying) 
			   && !(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStateTalkWaiting))
			{
				return;
			}
		}
		else if (!(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying))
		{
			return;
		}

		// The virtual stick is hidden while paused.
		if(Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.virtualStick != null)
		{
			Singleton<InGameManager>.I.virtualStick.gameObject.SetActive(false);
			Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp(false);
		}
		
		// IsDuringPause is cleared again by each path that ends the pause: close, retire and
		// retry.
		Singleton<InGameManager>.I.IsDuringPause = true;

		bool isCoop = false;
		if(Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
		{
			isCoop = true;
		}
		
		// Solo play stops the clock; in coop the world keeps running and only a pending line
		// dialog is hidden, to be shown again when the menu closes.
		if(!isCoop)
		{
			Singleton<TimeManager>.I.StopTimeScale();
		}
		else if(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStateTalkWaiting)
		{
			Singleton<UIManager>.I.CommonUI.SetActiveLineDialog(false);
		}
		
		// The option flag passed to Setup is true only in coop, and in GT single two-player only
		// for the non-host; the retire flag is true only in crusades.
		bool isEnableOption = false;
		bool isEnableRetire = false;
		if(Singleton<CoopManager>.I.IsCoop)
		{
			if(Singleton<CoopManager>.I.IsGTSingle2p)
			{
				isEnableOption = (Singleton<CoopManager>.I.RoomInfo.userLobby.hostUserId != Singleton<GlobalDataManager>.I.m_Player.info.id);
			}
			else
			{
				isEnableOption = true;
			}
		}

		if (Singleton<InGameManager>.I.IsCrusade)
		{
			isEnableRetire = true;
		}

		//　リトライ用のに差し替え
		if(Singleton<InGameManager>.I.IsValidQuestRetry()){
			// A quest that allows retrying gets the retry menu prefab; both prefabs are read
			// through UI_InGamePauseMenu.
			pauseMenu = ((GameObject)Instantiate(Resources.Load("UI/Prefabs/UI_InGamePauseRetryMenu"))).GetComponent<UI_InGamePauseMenu>();
		}else{
			pauseMenu = ((GameObject)Instantiate(Resources.Load("UI/Prefabs/UI_InGamePauseMenu"))).GetComponent<UI_InGamePauseMenu>();
		}
		pauseMenu.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
		pauseMenu.transform.localPosition = Vector3.zero;
		pauseMenu.transform.localScale = Vector3.one;
		pauseMenu.Setup(isEnableOption, isEnableRetire);
		pauseMenu.panel = this.panel;
		// Each button that ends the pause runs the same cleanup inside the menu's close callback:
		// destroy the menu, null the field, restart time and clear IsDuringPause, then act.
		pauseMenu.onComplete = (UI_InGamePauseMenu.PushedButton push)=>
		{
			switch(push)
			{
				case UI_InGamePauseMenu.PushedButton.Close:
				{
					// 閉じる
					pauseMenu.Close(()=>
					                {
						
						Destroy(pauseMenu.gameObject);
						pauseMenu = null;
						Singleton<TimeManager>.I.ResetTimeScaleFromStop();
						Singleton<InGameManager>.I.IsDuringPause = false;
						if (Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStateTalkWaiting)
						{
							Singleton<UIManager>.I.CommonUI.SetActiveLineDialog(true);
						}
						// Reapplies the skill button placement in case the options changed it
						// while paused.
						UpdateSkillButtonRootPosition();
					});
					break;
				}
				
				case UI_InGamePauseMenu.PushedButton.Option:
				{
					// オプションを開く
					pauseMenu.OpenOption();
					break;
				}
				case UI_InGamePauseMenu.PushedButton.Retire:
				{
					// リタイヤ
					Singleton<UIManager>.I.CommonUI.OpenDialog(
						Dialog.Type.YesNo,
						Singleton<MessageManager>.I.GetMessage(Message.Common_msg.RETURN_TITLE),
						(Dialog.Result result) =>
						{
							// Retiring needs a yes in a confirmation dialog; a no leaves the pause
							// menu open.
							if (result == Dialog.Result.Yes)
							{
								pauseMenu.Close(()=>
								                {
									
									Destroy(pauseMenu.gameObject);
									pauseMenu = null;
									Singleton<TimeManager>.I.ResetTimeScaleFromStop();
									Singleton<InGameManager>.I.IsDuringPause = false;
									Singleton<StageManager>.I.RetireMission();
								}
								);
							}
						},
						false);
					break;
				}
				case UI_InGamePauseMenu.PushedButton.Retry:
				{
					// リトライ
					if(IsWaitRetryTime()){
						Singleton<UIManager>.I.CommonUI.OpenDialog(
							Dialog.Type.OK,
							string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERROR_QUEST_RETRY_DISABLE_TIME), Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.retryInfo.blankTime),
							(Dialog.Result result) =>
							{
								// 特に何もしない
							},
							false);
						break;
					}else{
						var message = string.Empty;
						message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_RETRY_MSG);
					

						Singleton<UIManager>.I.CommonUI.OpenDialog(
							Dialog.Type.YesNo,
							message,
							(Dialog.Result result) =>
							{
								if (result == Dialog.Result.Yes)
								{
									pauseMenu.Close(()=>
									                {
										
										Destroy(pauseMenu.gameObject);
										pauseMenu = null;
										Singleton<TimeManager>.I.ResetTimeScaleFromStop();
										Singleton<InGameManager>.I.IsDuringPause = false;

			                             Singleton<StageManager>.I.RetryMission(false);
			                            }
			                         );
			                     }
			                 },
			                 false);
			                 break;
		             }
		         }
		     }
		 };
	}
	
	void OnClickPause(GameObject buttonObj)
	{
		OpenPauseDialog();
	}

	public void RequestExplamationMark(Transform enemy)
	{
		// The icon is parented under the damage number root and given the enemy transform through
		// its parent field; the just-touch mark below uses the same pattern.
		var icon = Instantiate(Resources.Load("MiniMap/ExclamationIcon")) as GameObject;
		icon.GetComponent<ExclamationIcon>().parent = enemy;
		icon.transform.parent = damageFontRoot;
	}

	public void RequestJustTouchMark(Transform t)
	{
		var icon = Instantiate(Resources.Load("MiniMap/JustTouchIcon")) as GameObject;
		icon.GetComponent<JustTouchIcon>().parent = t;
		icon.transform.parent = damageFontRoot;
	}

	public void PlayAppearMyChara(Player nextPlayer)
	{
		// Walks slots in the same reverse order as SetupTransforms so j hands out the same
		// positions. The incoming character's icon flies into the my-character icon, the outgoing
		// character's icon flies out of it into a party slot, and the rest slide to their new
		// slots, all over 0.5 s.
		int j = 0;
		for(int i = playerInfos.Length - 1; 0 <= i; --i)
		{
			UI_InGamePlayer player = playerInfos[i];

			// A null entry ends the whole loop, leaving later icons unmoved.
			if(player == null)
			{
				return;
			}

			if(player.Player == null)
			{
				continue;
			}
			
			// Tween names include the slot so ResetPosition can stop and finish each one by name.
			string name = "PlayerChangeMove" + i.ToString();

			//マイキャラだったら最初に移動している
			if(player.Player == nextPlayer)
			{
				Vector3 playerPos = player.transform.position;
				Vector3 playerIconPos = new Vector3(playerPos.x, myCharaIcon.transform.position.y, 0.0f);
				// The curve bends through a point 60% of the way from the midpoint toward (icon x,
				// my-icon y). With the icon at (0,0) and the my icon at (10,10): midpoint (5,5),
				// bend target (0,10), giving (2,8) and the path (0,0), (0,4), (2,8), (6,10),
				// (10,10).
				Vector3 targetOffsetPartPos = Vector3.Lerp((player.transform.position + myCharaIcon.transform.position) * 0.5f, playerIconPos, 0.6f);
				Vector3[] path = new Vector3[]
				{
					player.transform.position,
					new Vector3(player.transform.position.x, (player.transform.position.y + targetOffsetPartPos.y) * 0.5f, 0.0f),
					targetOffsetPartPos,
					new Vector3((myCharaIcon.transform.position.x + targetOffsetPartPos.x) * 0.5f, myCharaIcon.transform.position.y, 0.0f),
					myCharaIcon.transform.position
				};

				iTween.MoveTo(player.gameObject,
				              iTween.Hash(
					              "name", name,
					              "path", path,
					              "time", 0.5f,
								 "easetype", iTween.EaseType.easeInQuad,
					              "oncomplete", 
								  new System.Action(()=>
								                    {
														// When the flight ends, the travelling icon hides
														// and the my-character icon is shown in its place.
														player.gameObject.SetActive(false);
														myCharaIcon.gameObject.SetActive(true);
													}))
                );
			}
			else
			{
				player.gameObject.SetActive(true);

				bool isMyIcon = false;

				if (player.Player == Singleton<CharacterManager>.I.myChara)
				{
					// The outgoing character's icon starts on top of the my-character icon, which
					// is hidden while the icon travels out.
					player.transform.position = myCharaIcon.transform.position;
					myCharaIcon.gameObject.SetActive(false);
					isMyIcon = true;
				}

				float offsetX = playerIconsPos[j].x;
				float offsetY = playerIconsPos[j].y;
				if(Singleton<GlobalDataManager>.I.m_Config.IsFriendIconLeft)
				{
					offsetX *= -1;
				}

				if (isMyIcon)
				{
					Vector3 playerPos = player.gameObject.transform.localPosition;
					Vector3 playerIconPos = new Vector3(playerPos.x, offsetY, 0.0f);
					// Same curve as the incoming flight, but in local space and toward the slot
					// position.
					Vector3 targetOffsetPartPos = Vector3.Lerp((playerPos + new Vector3(offsetX, offsetY, 0.0f)) * 0.5f, playerIconPos, 0.6f);
					Vector3[] path = new Vector3[]
					{
						playerPos,
						new Vector3(playerPos.x, (playerPos.y + targetOffsetPartPos.y) * 0.5f, 0.0f),
						targetOffsetPartPos,
						new Vector3((targetOffsetPartPos.x + offsetX) * 0.5f, offsetY, 0.0f),
						new Vector3(offsetX, offsetY, 0.0f),
					};

					iTween.MoveTo(player.gameObject,
					              iTween.Hash(
						              "name", name,
						              "path", path,
						              "islocal", true,
						              "time", 0.5f,
						              "movetopath", false,
						              "easetype", iTween.EaseType.easeInQuad));
				}
				else
				{
					// キャラチェンジしたらずれてもとに戻す演出してる

					iTween.MoveTo(player.gameObject,
					              iTween.Hash(
						              "name", name,
						              "position", new Vector3(offsetX, offsetY, 0.0f),
						              "islocal", true,
						              "time", 0.5f,
									 "easetype", iTween.EaseType.easeInQuad));
				}

				// j advances only for icons that get a slot, keeping positions packed.
				j++;
			}
		}
	}
	
	void OnUpdateCharaChange(float value)
	{
	}

	public void PlayAppearBuddyChara(Player nextPlayer)
	{
		//味方キャラが切り替わるときにアイコンも再設定
		SetupHelperIcon(Singleton<CoopManager>.I.buddyPlayer.Card);
		// After the icon images are refreshed, AttachPlayer is given the new player.
		uiInGameHelper.AttachPlayer(nextPlayer);
	}

	/// <summary> スキル演出用お引っ込み </summary>
	public void RemoveForSkillCutIn()
	{
		// Slides the header icons and adventure button 180 units outward on their side, the
		// emotion menu 150 toward the minimap side, and the background and minimap 300 down, all
		// over 0.5 s; isSkillPlaying stays true until the reverse movement finishes.
		isSkillPlaying = true;
		if(Singleton<GlobalDataManager>.I.m_Config.IsFriendIconLeft)
		{
			iTween.MoveTo(headerCharaRoot.gameObject, iTween.Hash("x", -180f, "islocal", true, "time", 0.5f));
			//アドベンチャーボタンも
			iTween.MoveTo(AdventureButtonoRoot.gameObject, iTween.Hash("x", defaultAdventureButtonoRootLeftPosition.x -180f, "islocal", true, "time", 0.5f));
		}
		else
		{
			iTween.MoveTo(headerCharaRoot.gameObject, iTween.Hash("x", 180f, "islocal", true, "time", 0.5f));
			//アドベンチャーボタンも
			iTween.MoveTo(AdventureButtonoRoot.gameObject, iTween.Hash("x", defaultAdventureButtonoRootRightPosition.x +180f, "islocal", true, "time", 0.5f));
		}

		//表情ボタンのアニメーション
		if(Singleton<GlobalDataManager>.I.m_Config.IsMiniMapLeft)
		{
			iTween.MoveTo(emotionMenu.gameObject, iTween.Hash("x", 150f, "islocal", true, "time", 0.5f));
		}
		else
		{
			iTween.MoveTo(emotionMenu.gameObject, iTween.Hash("x", -150f, "islocal", true, "time", 0.5f));
		}

		iTween.MoveTo(bgRoot.gameObject, iTween.Hash("y", -300f, "islocal", true, "time", 0.5f));
		iTween.MoveTo(miniMapRoot.gameObject, iTween.Hash("y", -300f, "islocal", true, "time", 0.5f));
	}

	/// <summary> スキル演出用お引っ込み </summary>
	public void AppearForSkillCutInEnd()
	{
		// Only this header tween carries the completion callback, so isSkillPlaying clears when
		// the header icons are back at x = 0.
		iTween.MoveTo(headerCharaRoot.gameObject, iTween.Hash("x", 0f, "islocal", true, "time", 0.5f,
		                                                      "oncomplete", "OnCompleteAppearCutInEnd", "oncompletetarget", gameObject));
		
		//アドベンチャースキルのアイコンと挙動をそろえる
		if(Singleton<GlobalDataManager>.I.m_Config.IsFriendIconLeft)
		{
			iTween.MoveTo(AdventureButtonoRoot.gameObject, iTween.Hash("x", defaultAdventureButtonoRootLeftPosition.x , "islocal", true, "time", 0.5f));
		}
		else
		{
			iTween.MoveTo(AdventureButtonoRoot.gameObject, iTween.Hash("x", defaultAdventureButtonoRootRightPosition.x , "islocal", true, "time", 0.5f));
		}

		//表情ボタンのアニメーション
		emotionMenu.Close();
		// The background and minimap return to y = 0; the emotion menu is closed instead of moved
		// back.
		iTween.MoveTo(bgRoot.gameObject, iTween.Hash("y", 0f, "islocal", true, "time", 0.5f));
		iTween.MoveTo(miniMapRoot.gameObject, iTween.Hash("y", 0f, "islocal", true, "time", 0.5f));
	}

	public void OnCompleteAppearCutInEnd()
	{
		isSkillPlaying = false;
	}

	/// <summary> カットインのタイミングがずれて即実行になった場合用 </summary>
	public void ResetSkillCutIn()
	{
		// Puts everything straight into its resting place without tweens, stops the cut-in's own
		// tweens, runs its removal completion and clears isSkillPlaying.
		Vector3 pos;

		pos = headerCharaRoot.gameObject.transform.localPosition;
		pos.x = 0.0f;
		headerCharaRoot.gameObject.transform.localPosition = pos;

		//アドベンチャースキルのアイコンと挙動をそろえる
		if(Singleton<GlobalDataManager>.I.m_Config.IsFriendIconLeft)
		{
			AdventureButtonoRoot.gameObject.transform.localPosition = defaultAdventureButtonoRootLeftPosition;
		}
		else
		{
			AdventureButtonoRoot.gameObject.transform.localPosition = defaultAdventureButtonoRootRightPosition ;
		}

		//表情ボタンのアニメーション
		emotionMenu.Close();

		pos = bgRoot.gameObject.transform.localPosition;
		pos.y = 0.0f;
		bgRoot.gameObject.transform.localPosition = pos;

		pos = miniMapRoot.gameObject.transform.localPosition;
		pos.y = 0.0f;
		miniMapRoot.gameObject.transform.localPosition = pos;
		iTween.Stop(cutIn.gameObject);
		cutIn.OnCompleteRemove();
		isSkillPlaying = false;
	}
	
	/// <summary> 位置調整 </summary>
	public void ResetPosition()
	{
		// ForceUpdate stays on for two frames: TurnOffFlag waits two ends of frame, and stopping
		// it first makes a repeated call restart that window. UpdateSkillButton reparents the
		// skill buttons while the flag is on.
		UIWidget.ForceUpdate = true;
		StopCoroutine("TurnOffFlag");
		StartCoroutine("TurnOffFlag");
		
		// The minimap side decides the minimap, background, my-icon and emotion-menu layout; the
		// top background is mirrored with scale x = -1 when the minimap is on the right.
		if(Singleton<GlobalDataManager>.I.m_Config.IsMiniMapLeft)
		{
			// MiniMap
			miniMapFrame.anchor = exPlane.Anchor.BotLeft;
			miniMapFrame.transform.localPosition = new Vector3(0, 0, 0);
			
			miniMapRoot.transform.parent = bottomLeftRoot.transform;
			miniMapRoot.transform.localPosition = new Vector3(-15, 0, 0);
			
			// topBG
			topBG.anchor = exPlane.Anchor.BotRight;
			topBG.transform.localScale = Vector3.one;
			topBG.scale = new Vector2(1,1);
			topBG.transform.localPosition = new Vector3(0,0,1);
			
			// bgRoot
			bgRoot.transform.parent = bottomRightRoot.transform;
			bgRoot.transform.localPosition = Vector3.zero;
			
			// myIconRoot
			myCharaIconRoot.transform.localPosition = new Vector3(-81.25589f, 77.28357f, 0);

			//表情ボタンの親
			emotionMenu.transform.parent = bottomRightRoot.transform;
		}
		else
		{
			// MiniMap
			miniMapFrame.anchor = exPlane.Anchor.BotRight;
			miniMapFrame.transform.localPosition = new Vector3(0, 0, 0);
			
			miniMapRoot.transform.parent = bottomRightRoot.transform;
			miniMapRoot.transform.localPosition = new Vector3(15, 0, 0);
			
			// topBG
			topBG.anchor = exPlane.Anchor.BotRight;
			topBG.transform.localScale = Vector3.one;
			topBG.scale = new Vector2(-1,1);
			topBG.transform.localPosition = new Vector3(0,0,1);
			
			// bgRoot
			bgRoot.transform.parent = bottomLeftRoot.transform;
			bgRoot.transform.localPosition = Vector3.zero;
			
			// myIconRoot
			myCharaIconRoot.transform.localPosition = new Vector3(81.25589f, 77.28357f, 0);

			//表情ボタンの親
			emotionMenu.transform.parent = bottomLeftRoot.transform;
		}

		//表情ボタンの左右
		emotionMenu.SetupPosition(!Singleton<GlobalDataManager>.I.m_Config.IsMiniMapLeft);

		MiniMap.SetupPosition(Singleton<GlobalDataManager>.I.m_Config.IsMiniMapLeft);
		
		uiInGameHelper.SetupPosition(Singleton<GlobalDataManager>.I.m_Config.IsMiniMapLeft);
		
		//配置によって左右移動
		if (Singleton<GlobalDataManager>.I.m_Config.IsFriendIconLeft)
		{
	        // The friend-icon side decides where the party icons and adventure button go, with the
	        // pause button in the opposite top corner.
	        headerCharaRoot.transform.parent = leftTopAnchor.transform;
	        pauseButton.transform.parent = rightTopAnchor.transform;
	        pauseButton.transform.localPosition = new Vector3(-50,-50,0);

			//アドベンチャースキルボタンの親
			AdventureButtonoRoot.transform.parent = leftTopAnchor.transform;
			AdventureButtonoRoot.transform.localPosition = defaultAdventureButtonoRootLeftPosition;
		}
		else
		{
	        headerCharaRoot.transform.parent = rightTopAnchor.transform;
	        pauseButton.transform.parent = leftTopAnchor.transform;
	        pauseButton.transform.localPosition = new Vector3(50,-50,0);

			//アドベンチャースキルボタンの親
			AdventureButtonoRoot.transform.parent = rightTopAnchor.transform;
			AdventureButtonoRoot.transform.localPosition = defaultAdventureButtonoRootRightPosition;
		}
		
		// switch charachange
		for(int i = 0; i < maxPlayerNum; i++)
		{
			UI_InGamePlayer player = playerInfos[i];
			if(player == null)
			{
				continue;
			}
			
			if(player.Player == null)
			{
				continue;
			}
			
			string name = "PlayerChangeMove" + i.ToString();
			// Completing every character-change tween before relayout leaves no tween to drag an
			// icon off its new slot.
			iTween.StopAndCompleteByName(player.gameObject, name);
		}
		
		// The header root is reset in case a cut-in left it moved, then the icons and the boss
		// counter are placed for the current sides.
		headerCharaRoot.transform.localPosition = Vector3.zero;
		SetupTransforms(GetUISlotNo(gameManager.CurrentCharacterSlotNo));
		SetupBossCounterPosition();
	}
	
	public enum CounterType {
		Boss, Flag
	}
	
	/// <summary> ボスカウンタ表示 </summary>
	public void SetupBossCounter(CounterType counterType)
	{
		// Only the first call creates a counter; later calls do nothing even with another type. If
		// the prefab load gives nothing, it stays null and the method returns.
		if(bossCounter != null) return;
		if(counterType == CounterType.Boss) bossCounter = (GameObject) Instantiate(Resources.Load("Common/Prefabs/BossCounter"));
		else if(counterType == CounterType.Flag) bossCounter = (GameObject) Instantiate(Resources.Load("Common/Prefabs/FlagCounter"));
		if(bossCounter == null) return;
		
		SetupBossCounterPosition();
	}
	
	/// <summary> ボスカウンタ表示位置再設定 </summary>
	private void SetupBossCounterPosition()
	{
		if(bossCounter == null) return;
		
		if (Singleton<GlobalDataManager>.I.m_Config.IsFriendIconLeft)
		{
			// The counter goes in the top corner opposite the friend icons, using the anchors of
			// the InGameUI held by InGameManager.
			bossCounter.transform.parent = Singleton<InGameManager>.I.InGameUI.rightTopAnchor.transform;
			bossCounter.transform.localPosition = new Vector3(-170, -45, 0);
		}
		else
		{
			bossCounter.transform.parent = Singleton<InGameManager>.I.InGameUI.leftTopAnchor.transform;
			bossCounter.transform.localPosition = new Vector3(140, -45, 0);
		}
		bossCounter.transform.localRotation = Quaternion.identity;
		bossCounter.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// 現在の自駒の順番を、UIが上から並ぶ順番に変換
	/// </summary>
	public int GetUISlotNo(int slotNo)
	{
		// In two-player coop the UI slot is the position in partyMembers: with partyMembers slots
		// [2, 0], slot 0 maps to 1, and an unlisted slot maps to -1. Other modes return the slot
		// unchanged.
		if(Singleton<CoopManager>.I.IsCoop2p)
		{
			List<Player> partyMembers = Singleton<InGameManager>.I.partyMembers;
			
			for (int i = 0; i < partyMembers.Count; ++i)
			{
				if (partyMembers[i].PlayerSlotNo == slotNo)
				{
					return i;
				}
			}
		}
		else
		{
			return slotNo;
		}
		
		return -1;
	}

	private void OnClickAutoPlay(GameObject buttonObj)
	{
		if(!Singleton<InGameManager>.IsValid())
		{
			return;
		}

		// Changes the auto speed in the game manager, then resets the speed labels.
		Singleton<InGameManager>.I.SetupAutoModeSpeed();
		SetupSpeedIcon();
	}

	private void SetupSpeedIcon()
	{
		// All three speed labels are hidden and only the plain auto label is shown, whatever the
		// current speed.
		autoSpeedLabel1.gameObject.SetActive(false);
		autoSpeedLabel2.gameObject.SetActive(false);
		autoSpeedLabel3.gameObject.SetActive(false);
 		
        autoLabel.gameObject.SetActive(true);
	}

	private void UpdateAutoMode()
	{
		// Hides the auto button when no character exists. When auto mode isn't allowed, the button
		// is hidden and its collider turned off, but placement still runs. While auto is on, the
		// light pulses from green to transparent every 0.5 s; otherwise the light hides and the
		// skill buttons are shown. The boss counter is repositioned in both cases.
		if(!Singleton<CharacterManager>.IsValid())
		{
			autoPlayButton.gameObject.SetActive(false);
			UpdatePauseButton();
			return;
		}
		
		if(Singleton<CharacterManager>.I.myChara == null)
		{
			autoPlayButton.gameObject.SetActive(false);
			UpdatePauseButton();
			return;
		}

		if(!Singleton<InGameManager>.I.IsEnableAutoMode)
		{
			autoPlayButton.gameObject.SetActive(false);
			autoPlayButton.collider.enabled = false;
		}

		Vector3 orig = autoPlayButton.transform.localPosition;

		if (Singleton<GlobalDataManager>.I.m_Config.IsFriendIconLeft)
		{
			autoPlayButton.transform.parent = rightTopAnchor.transform;
			autoPlayButton.transform.localPosition = new Vector3(-59, -150, orig.z); 
		}
		else
		{
			autoPlayButton.transform.parent = leftTopAnchor.transform;
			autoPlayButton.transform.localPosition = new Vector3(59, -150, orig.z);
		}
		
		UpdatePauseButton();

		if(Singleton<InGameManager>.I.IsAutoMode)
		{
			autoPlayLight.gameObject.SetActive(true);
			TweenColor tweenColor = autoPlayLight.GetComponent<TweenColor>();
			if(tweenColor == null)
			{
				// A TweenColor is added the first time and reused after that.
				tweenColor = autoPlayLight.gameObject.AddComponent<TweenColor>();
			}
			tweenColor.style = UITweener.Style.PingPong;
			tweenColor.duration = 0.5f;
			tweenColor.from = Color.green;
            tweenColor.to = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            
			SetupBossCounterPosition();
		}
		else
		{
			autoPlayLight.gameObject.SetActive(false);
			skillButtonRoot.SetActive(true);
			
			SetupBossCounterPosition();
			return;
		}
	}

	private void UpdatePauseButton()
	{
		// The offsets point inward from whichever top corner ResetPosition anchored the pause
		// button to.
		if (Singleton<GlobalDataManager>.I.m_Config.IsFriendIconLeft)
		{
			pauseButton.transform.localPosition = new Vector3(-18.0f, -16.0f, 0.0f);
		}
		else
		{
			pauseButton.transform.localPosition = new Vector3(20, -16, 0);
		}
	}

	private void UpdateSkillButton()
	{
		// The root is switched on every frame and hidden again when no character exists, so it
		// reappears as soon as one is present.
		skillButtonRoot.SetActive(true);

		if(!Singleton<CharacterManager>.IsValid())
		{
			skillButtonRoot.gameObject.SetActive(false);
			return;
		}

		if(Singleton<CharacterManager>.I.myChara == null)
		{
			skillButtonRoot.gameObject.SetActive(false);
			return;
		}
		
		Vector3 oldPos = skillButtonRoot.transform.localPosition;
		
		// While ResetPosition's ForceUpdate window is open, the root is moved to the configured
		// side at x = ±85, keeping y and z.
		if(UIWidget.ForceUpdate)
		{
			if(Singleton<GlobalDataManager>.I.m_Config.IsSkillButtonLeft){
				skillButtonRoot.transform.parent = bottomLeftRoot.transform;
				skillButtonRoot.transform.transform.localPosition = new Vector3(85,oldPos.y,oldPos.z);
			}else{
				skillButtonRoot.transform.parent = bottomRightRoot.transform;
				skillButtonRoot.transform.transform.localPosition = new Vector3(-85,oldPos.y,oldPos.z);
			}
		}

		
		Character charaBase = Singleton<CharacterManager>.I.myChara;
		Player player = Singleton<InGameManager>.I.players[Singleton<InGameManager>.I.CurrentCharacterSlotNo];
		if (player == null)
		{
			return;
		}
		//使用できないスロットの詰め及びボタンの間隔を統一
		int cnt = 0;
		// Rows are spaced 140 apart, starting at y = -140. Empty slots 0 and 1 keep a placeholder
		// row, and empty slots 2 and 3 take none. With skills in 0, 2 and 3: slot 0 sits at -140,
		// placeholder 1 at 0, slot 2 at 140 and slot 3 at 280.
		for(int i = 0; i < 4; i++){
			int slot = player.GetSlotActionSkillId(i);
			if(slot == -1){
				if(i<=1){
				notAvailableList[i].SetActive(true);
				skillButtons[i].transform.localPosition = new Vector3(0,140*(cnt-1));
				notAvailableList[i].transform.localPosition = new Vector3(0,140*(cnt-1));
				cnt++;
				}else{
				notAvailableList[i].SetActive(false);
				}
				skillButtons[i].gameObject.SetActive(false);
				continue;
			}
			
			// Each button is set up with its skill id, its slot, the HasSkillSp result and whether
			// SkillBan is applied.
			var banned = null != player.GetStatus(Refer.Status.SkillBan);
			
			notAvailableList[i].SetActive(false);
			skillButtons[i].gameObject.SetActive(true);
			skillButtons[i].Setup(slot, i, player.HasSkillSp(slot), banned);
			skillButtons[i].transform.localPosition = new Vector3(0,140*(cnt-1));
			cnt++;
		}

		// The enabled state follows IsUseActionSkill and is written only to buttons that are
		// currently active.
		bool enableSkill = true;

		if (!IsUseActionSkill())
		{
			enableSkill = false;
		}

		if(m_SkillButton1 != null && m_SkillButton1.gameObject.activeSelf) m_SkillButton1.isEnabled = enableSkill;
		if(m_SkillButton2 != null && m_SkillButton2.gameObject.activeSelf) m_SkillButton2.isEnabled = enableSkill;
		if(m_SkillButton3 != null && m_SkillButton3.gameObject.activeSelf) m_SkillButton3.isEnabled = enableSkill;
		if(m_SkillButton4 != null && m_SkillButton4.gameObject.activeSelf) m_SkillButton4.isEnabled = enableSkill;
	}
	
	public void OnBossHpBarInstantiated(UI_BossLife bar, int index)
	{
		// A known index replaces its slot, and anything else is appended at the end, so index 5 on
		// a two-entry list lands at index 2.
		if(bossHpBars.Count > index)
		{
			bossHpBars[index] = bar;
		}
		else
		{
			bossHpBars.Add(bar);
		}
	}
	
	public void OnBossHpBarDestroyed(UI_BossLife bar)
	{
		// Bars not in the list are ignored.
		if(bossHpBars.Contains(bar))
		{
			// The slot is cleared in place, so later bars keep their index and CurrentBossHpIndex reuses this one.
			bossHpBars[bossHpBars.IndexOf(bar)] = null;
		}
	}
	
	private void DrawCrusadeUI()
	{
		// Created once, and Init starts it at 0.
		if (inGameCrusadeUI == null)
		{
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_InGameCrusade")) as GameObject;
			obj.transform.parent = leftTopAnchor.transform;
			obj.transform.localPosition = new Vector3(60.0f, -134.0f, 0.0f);
			obj.transform.localScale = Vector3.one;
			
			inGameCrusadeUI = obj.GetComponent<UI_InGameCrusade>();
			inGameCrusadeUI.Init(0);
		}
	}

	public void PlayAddCrusadePoint(int score, Vector3 startPos3D)
	{
		// Shows a flying score popup, plays the sound, restarts the effect and adds the score to
		// the crusade gauge; nothing happens once the mission has finished or when no crusade UI
		// exists.
		if (inGameCrusadeUI != null && !Singleton<InGameManager>.I.IsMissionFinished())
		{
			// The popup prefab field is shared with the time and tower score methods and is loaded
			// only while null.
			if(addTimeScore == null)
			{
				addTimeScore = Resources.Load("Common/Prefabs/AddScore");
			}

			CachedObject obj = Singleton<CachedObjectManager>.I.BorrowObject(addTimeScore as GameObject);
			AddTimeScore addScore = obj.GetComponent<AddTimeScore>();
			addScore.transform.parent = Singleton<InGameManager>.I.InGameUI.damageFontRoot;
			addScore.transform.position = addScore.Get2DStartPosition();
			addScore.transform.localScale = Vector3.one;
			addScore.parentLabel = inGameCrusadeUI.scoreObj;
			addScore.scoreValue = score;
			addScore.startPosition = startPos3D;
			addTimeScores.Add(addScore);

			Singleton<SoundManager>.I.PlaySE ("addScoreTimeAttack");

			// Any effect still playing is destroyed first, so only one runs at a time.
			if(remainingTimeAddEffect != null)
			{
				Singleton<EffectManager>.I.Destroy(remainingTimeAddEffect, true);
				remainingTimeAddEffect = null;
			}
			remainingTimeAddEffect = Singleton<EffectManager>.I.Create(600);
			remainingTimeAddEffect.Parent = inGameCrusadeUI.transform;
			remainingTimeAddEffect.LocalPosition = new Vector3(0, -100, 0);
			remainingTimeAddEffect.LocalScale = Vector3.one;

			inGameCrusadeUI.AddScore(score);
		}
	}

	/// <summary>
	/// アベンチャースキルの設定と表示
	/// </summary>
	private void SetupAdventureSkillBtn()
	{
		// Outside adventure quests the button is hidden and no icon is loaded; an icon that fails
		// to load leaves the current texture in place.
		if(!Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.IsAdventureQuest){
			AdventureButtonoRoot.gameObject.SetActive(false);
			return;
		}else{
			AdventureButtonoRoot.gameObject.SetActive(true);
		}

		Texture tex = Singleton<ResourceManager>.I.Load(Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.GetAdventureIconPath()) as Texture2D;

		if(tex != null){
			AdventureIcon.mainTexture = tex;
		}
	}

	/// <summary>
	/// アベンチャースキル発動
	/// </summary>
	private void OnClickAdventureBtn(GameObject buttonObj)
	{
		PlayAdventureSkill();
	}

	private void PlayAdventureSkill()
	{
		// Fires the quest's adventure skill through the local player's user controller; any
		// missing link ends it silently, and a negative skill id does nothing.
		if(!Singleton<CharacterManager>.IsValid())
		{
			return;
		}

		Player player = Singleton<CharacterManager>.I.myChara as Player;
		if(player == null)
		{
			return;
		}

		UserController owner = player.controller as UserController;
		if(owner == null)
		{
			return;
		}

		int adv = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.adSkillId;
		if(player.unit.Card.WeaponType == Refer.WeaponType.RiderLance){
			adv = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.adSkillIdRider; //ランスは1スキルが攻撃スキルの為
		}

		if (adv >= 0) {
			owner.TryToAdventureSkill (adv);
		}
	}

	public void AppearAdventureBtn(){
		PlayAdbBtnApperaAnim ();
	}

	/// <summary>
	/// アドベンチャースキルボタンの出現アニメを再生する
	/// </summary>
	private void PlayAdbBtnApperaAnim(){

		// The stages are declared last-first so each can name the next as its completion. The
		// scale starts at 0.1, grows to 1.6 over 0.25 s after a 0.4 s delay, then goes to 1.0, 1.3
		// and 1.0 at 0.2 s each, about 1.25 s in total.
		System.Action OnComplete3 = delegate()
		{
			iTween.ScaleTo(AdventureButtonoRoot, iTween.Hash("name", ADV_BTN_ANIM_3, "y", (1.0f), "x", (1.0f), "time", 0.2f,"easetype", iTween.EaseType.easeInQuad));
		};
		
		System.Action OnComplete2 = delegate()
		{
			iTween.ScaleTo(AdventureButtonoRoot, iTween.Hash("name", ADV_BTN_ANIM_2, "y", (1.3f), "x", (1.3f), "time", 0.2f, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", OnComplete3));
		};
		
		System.Action OnComplete = delegate()
		{
			iTween.ScaleTo(AdventureButtonoRoot, iTween.Hash("name", ADV_BTN_ANIM_1, "y", (1.0f), "x", (1.0f), "time", 0.2f, "easetype", iTween.EaseType.easeInQuad, "oncomplete", OnComplete2));
		};
		
		AdventureButtonoRoot.transform.localScale = new Vector3 (0.1f, 0.1f, 1.0f);
		iTween.ScaleTo(AdventureButtonoRoot, iTween.Hash("name", ADV_BTN_ANIM_0, "y", (1.6f), "x", (1.6f), "time", 0.25f, "delay", 0.4f, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", OnComplete));

	}

	/// <summary>リトライ待機時間の更新</summary>
	private void UpdateRetryTime()
	{
		// Before the stage first reaches the playing state, the flag is set and nothing counts
		// down. After that the wait shrinks by RealTimeSpan each frame and is clamped at 0, so 10
		// s lasts about 625 frames at 0.016.
		if(!isStartPlayingQuest)
		{
			if(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying)
			{
				isStartPlayingQuest = true;
			}
			return;
		}

		if(0 < waitRetryTime)
		{
			waitRetryTime -= Singleton<TimeManager>.I.RealTimeSpan;
			if(0 > waitRetryTime)
			{
				waitRetryTime = 0;
			}
		}
	}

	private void UpdateAdventureSkillRecast()
	{
		if(!Singleton<CharacterManager>.IsValid())
		{
			return;
		}

		// A non-positive id skips the gauge update entirely.
		int advSkillId = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.adSkillId;
		if(advSkillId <= 0)
		{
			return;
		}

		float recast =  Singleton<InGameManager>.I.GetAdventureSkillRecastPercent(advSkillId);
		// A negative recast hides the gauge. A value of 1 or more shows the ready state in white
		// with the green bar. In between, the button greys and the red bar fills to that fraction,
		// half full at 0.5.
		if (recast < 0) {
			SetupAdventureButtonGuage (false);
		} else if(recast >= 1){
			AdventureButtonoBG.color = Color.white;
			AdventureButtonoIcon.color = Color.white;
			AdventureButtonoGuageBG.gameObject.SetActive(true);
			AdventureButtonoGuageGreen.gameObject.SetActive(true);
			AdventureButtonoGuageRed.gameObject.SetActive(false);
		}else{
			AdventureButtonoBG.color = AdventureButtonDisableColor;
			AdventureButtonoIcon.color = AdventureButtonDisableColor;
			AdventureButtonoGuageBG.gameObject.SetActive(true);
			AdventureButtonoGuageGreen.gameObject.SetActive(false);
			AdventureButtonoGuageRed.gameObject.SetActive(true);
			AdventureButtonoGuageRed.fillAmount = recast;
		}

	}

	/// <summary>
	/// Shows or hides all three gauge parts together.
	/// </summary>
	public void SetupAdventureButtonGuage(bool isShow){
		AdventureButtonoGuageBG.gameObject.SetActive(isShow);
		AdventureButtonoGuageGreen.gameObject.SetActive(isShow);
		AdventureButtonoGuageRed.gameObject.SetActive(isShow);
	}


	/// <summary>クエストの時間を表示する</summary>
	public void DrawRemainingTime (float leastTime, bool isWaitResult)
	{
		//条件を満たせば表示する
		if (0 <= leastTime) {
			// The label is built on the fly with this UI's font, and its side and pivot are
			// reapplied on every call so config changes take effect.
			if (remainingTimeLabel == null) {
				GameObject label = new GameObject ("RemainingTime");
				remainingTimeLabel = label.AddComponent<UILabel> ();
				remainingTimeLabel.bitmapFont = this.font;
				remainingTimeLabel.fontSize = 32;
			}

			if (remainingTimeLabel != null) {
				if (Singleton<GlobalDataManager>.I.m_Config.IsFriendIconLeft) {
					remainingTimeLabel.transform.parent = rightTopAnchor.transform;
					remainingTimeLabel.pivot = UIWidget.Pivot.TopRight;
					remainingTimeLabel.transform.localScale = Vector3.one;
					remainingTimeLabel.transform.localPosition = new Vector3 (-20, -100, 0);
				} else {
					remainingTimeLabel.transform.parent = leftTopAnchor.transform;
					remainingTimeLabel.pivot = UIWidget.Pivot.TopLeft;
					remainingTimeLabel.transform.localScale = Vector3.one;
					remainingTimeLabel.transform.localPosition = new Vector3 (20, -100, 0);
				}
			}

			//変更されたら表現
			if (prevRemainingTime != (int)leastTime) {
				// When the whole second changes, the label jumps to 1.05 scale and tweens back
				// over 0.5 s; stopping by name keeps pulses from stacking.
				iTween.StopByName (remainingTimeLabel.gameObject, "RemainingScale");
				remainingTimeLabel.transform.localScale = Vector3.one * 1.05f;
				iTween.ScaleTo (remainingTimeLabel.gameObject, iTween.Hash ("name", "RemainingScale", "scale", Vector3.one, "time", 0.5f));
			}
			prevRemainingTime = (int)leastTime;

			// The format arguments are minutes, seconds and hundredths, two digits each: 75.5 s
			// gives "01", "15" and "50". The wait flag picks the result-wait text instead of the
			// normal one.
			if(!isWaitResult) remainingTimeLabel.text = string.Format (RemainingTimeText, ((int)(leastTime / 60.0f)).ToString ("00"), ((int)leastTime % 60).ToString ("00"), ((int)(leastTime * 100.0f) % 100).ToString ("00"));
			else remainingTimeLabel.text = string.Format (AttackResultWaitTime, ((int)(leastTime / 60.0f)).ToString ("00"), ((int)leastTime % 60).ToString ("00"), ((int)(leastTime * 100.0f) % 100).ToString ("00"));
		} else if (remainingTimeLabel != null) {
			Destroy (remainingTimeLabel.gameObject);
			remainingTimeLabel = null;
		}
	}
	/// <summary>
	/// Message texts are fetched once and cached; an empty message is fetched again on each use
	/// because IsNullOrEmpty treats it as not cached.
	/// </summary>
	private string _RemainingTimeText;
	private string RemainingTimeText
	{
		get
		{
			if (string.IsNullOrEmpty(_RemainingTimeText))
			{
				_RemainingTimeText = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INGAME_REMAINING_TIME);
			}
			return _RemainingTimeText;
		}
	}
	private string _AttackResultWaitTime;
	private string AttackResultWaitTime
	{
		get
		{
			if (string.IsNullOrEmpty(_AttackResultWaitTime))
			{
				_AttackResultWaitTime = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INGAME_TIME_ATTACK_RESULT_WAIT_TIME);
			}
			return _AttackResultWaitTime;
		}
	}

	/// <summary>
	/// タイムアタックの残り時間を表示する
	/// </summary>
	public void DrawRemainingTime_TimeAttack(float leastTime)
	{
		// A negative time tears the display down. The first non-negative call creates it under the
		// top anchor, and its Open callback destroys it and clears the field when the display
		// closes itself.
		if (leastTime >= 0)
		{
			if (timeAttackRemainingTimeObj == null) {
				GameObject obj = Instantiate (Resources.Load ("UI/Prefabs/UI_InGameTimeAttackRemainTime")) as GameObject;
				obj.transform.parent = topAnchor.transform;
				obj.transform.localPosition = Vector3.zero;
				obj.transform.localScale = Vector3.one;

				timeAttackRemainingTimeObj = obj.GetComponent<UI_InGameTimeAttackRemainTime>();
				timeAttackRemainingTimeObj.Open (() => {
					Destroy (timeAttackRemainingTimeObj.gameObject);
					timeAttackRemainingTimeObj = null;});
			}

			if (timeAttackRemainingTimeObj != null) {
				timeAttackRemainingTimeObj.SetTime (leastTime, prevRemainingTimeF);
			}

			prevRemainingTime = (int)leastTime;
			prevRemainingTimeF = leastTime;
		}
		else if (timeAttackRemainingTimeObj != null)
		{
			Destroy(timeAttackRemainingTimeObj.gameObject);
			timeAttackRemainingTimeObj = null;
		}
	}

	/// <summary>
	/// タイムアタック時の題尾数演出再生
	/// </summary>
	public void PlayTimeAttackScoreTime(float score, Vector3 startPos3D)
	{
		// Zero counts as an addition.
		if(score >= 0)
		{
			PlayAddTimeAttackScoreTime(score, startPos3D);
		}
		else
		{
			PlaySubTimeAttackScoreTime(score, startPos3D);
		}
	}

	/// <summary>
	/// 時間加算エフェクト
	/// </summary>
	/// <param name="score">Score.</param>
	/// <param name="startPos3D">Start position ~ D.</param>
	public void PlayAddTimeAttackScoreTime(float score, Vector3 startPos3D)
	{
		// Requires an active time-attack display and an unfinished mission. The popup flies into
		// the display's number root, the time-extension effect replaces any running one, and the
		// display adds the time.
		if (timeAttackRemainingTimeObj != null &&
			!Singleton<InGameManager>.I.IsMissionFinished())
		{
			if(addTimeScore == null)
			{
				addTimeScore = Resources.Load("Common/Prefabs/AddTimeScore");
			}

			CachedObject obj = Singleton<CachedObjectManager>.I.BorrowObject(addTimeScore as GameObject);
			AddTimeScore addScore = obj.GetComponent<AddTimeScore>();
			addScore.transform.parent = Singleton<InGameManager>.I.InGameUI.damageFontRoot;
			addScore.transform.position = addScore.Get2DStartPosition();
			addScore.transform.localScale = Vector3.one;
			addScore.parentLabel = timeAttackRemainingTimeObj.objNumsRoot;
			addScore.scoreValue = score;
			addScore.startPosition = startPos3D;
			addTimeScores.Add(addScore);

			Singleton<SoundManager>.I.PlaySE ("addScoreTimeAttack");

			//1秒増えたら
			if(remainingTimeAddEffect != null)
			{
				Singleton<EffectManager>.I.Destroy(remainingTimeAddEffect, true);
				remainingTimeAddEffect = null;
			}
			remainingTimeAddEffect = Singleton<EffectManager>.I.Create(EffectManager.Effect.TimeExtension);
			// Create may return null, so the effect is positioned only when one was made.
			if(remainingTimeAddEffect != null)
			{
				remainingTimeAddEffect.Parent = timeAttackRemainingTimeObj.transform;
				remainingTimeAddEffect.LocalPosition = new Vector3(0, -100, 0);
				remainingTimeAddEffect.LocalScale = Vector3.one;
			}

			timeAttackRemainingTimeObj.AddTime(score);
		}
	}

	/// <summary>
	/// 時間減算
	/// </summary>
	/// <param name="score">Score.</param>
	/// <param name="startPos3D">Start position ~ D.</param>
	public void PlaySubTimeAttackScoreTime(float score, Vector3 startPos3D)
	{
		// Mirrors the add path with the subtraction popup and no sound or effect.
		if (timeAttackRemainingTimeObj != null &&
			!Singleton<InGameManager>.I.IsMissionFinished())
		{
			if(timeScoreSub == null)
			{
				timeScoreSub = Resources.Load("Common/Prefabs/TimeScoreSub");
			}
			
			CachedObject obj = Singleton<CachedObjectManager>.I.BorrowObject(timeScoreSub as GameObject);
			TimeScoreSub addTimeScore = obj.GetComponent<TimeScoreSub>();
			addTimeScore.transform.parent = Singleton<InGameManager>.I.InGameUI.damageFontRoot;
			addTimeScore.transform.position = addTimeScore.Get2DStartPosition();
			addTimeScore.transform.localScale = Vector3.one;
			addTimeScore.parentLabel = timeAttackRemainingTimeObj.objNumsRoot;
			addTimeScore.scoreValue = score;
			addTimeScore.startPosition = startPos3D;
			timeScoreSubs.Add(addTimeScore);

			timeAttackRemainingTimeObj.SubTime(score);
		}
	}

	/// <summary>
	/// タイムアタックUI更新
	/// </summary>
	private void UpdateTimeAttackUI()
	{
		// Finished popups are gathered first and removed afterwards because a list can't be
		// changed while it is enumerated. The tower update uses the same lists, so whichever runs
		// first removes the finished ones and the other pass sees only unfinished ones.
		List<AddTimeScore> ends = new List<AddTimeScore>();
		foreach(var addTimeScore in addTimeScores)
		{
			if (addTimeScore.IsEnd)
			{
				ends.Add(addTimeScore);
			}
		}
		foreach(var addTimeScore in ends)
		{
			Destroy(addTimeScore.gameObject);
			addTimeScores.Remove(addTimeScore);
		}

		List<TimeScoreSub> endsSub = new List<TimeScoreSub>();
		foreach(var addTimeScore in timeScoreSubs)
		{
			if (addTimeScore.IsEnd)
			{
				endsSub.Add(addTimeScore);
			}
		}
		foreach(var addTimeScore in endsSub)
		{
			Destroy(addTimeScore.gameObject);
			timeScoreSubs.Remove(addTimeScore);
		}

	}
	
	private IEnumerator TurnOffFlag()
	{
		// The two ends of frame give the forced widget refresh two full frames before the flag
		// drops.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		UIWidget.ForceUpdate = false;
	}

	/// <summary>
	/// タワーアタックの残り時間と階数を表示する
	/// </summary>
	public void DrawRemaining_TowerAttack(float leastTime, int leastFloor)
	{
		// Same lifecycle as the time-attack display, plus the floor count.
		if (leastTime >= 0)
		{
			if (TowerAttackRemainObj == null)
			{
				GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_InGameTowerAttackRemain")) as GameObject;
				obj.transform.parent = topAnchor.transform;
				obj.transform.localPosition = Vector3.zero;
				obj.transform.localScale = Vector3.one;
			
				TowerAttackRemainObj = obj.GetComponent<UI_InGameTowerAttackRemain>();
				TowerAttackRemainObj.Open(() => { Destroy(TowerAttackRemainObj.gameObject); TowerAttackRemainObj = null; });
			}

			if (TowerAttackRemainObj != null)
			{
				TowerAttackRemainObj.SetTime(leastTime, prevRemainingTimeF);
				TowerAttackRemainObj.SetFloor(leastFloor);
			}

			prevRemainingTime = (int)leastTime;
			prevRemainingTimeF = leastTime;
			prevRemainingFloor = leastFloor;
		}
		else if (TowerAttackRemainObj != null)
		{
			Destroy(TowerAttackRemainObj.gameObject);
			TowerAttackRemainObj = null;
		}
	}
	
	/// <summary>
	/// タワーアタック時のスコア演出再生
	/// </summary>
	public void PlayTowerAttackScoreTime(float score, Vector3 startPos3D)
	{
		// Zero counts as an addition.
		if(score >= 0)
		{
			PlayAddTowerAttackScoreTime(score, startPos3D);
		}
		else
		{
			PlaySubTowerAttackScoreTime(score, startPos3D);
		}
	}
	
	/// <summary>
	/// 時間加算エフェクト
	/// </summary>
	/// <param name="score">Score.</param>
	/// <param name="startPos3D">Start position ~ D.</param>
	public void PlayAddTowerAttackScoreTime(float score, Vector3 startPos3D)
	{
		// Same as the time-attack add path, but the popup targets the tower timer's number root
		// and no effect is created.
		if (TowerAttackRemainObj != null &&
		    !Singleton<InGameManager>.I.IsMissionFinished())
		{
			if(addTimeScore == null)
			{
				addTimeScore = Resources.Load("Common/Prefabs/AddTimeScore");
			}
			
			CachedObject obj = Singleton<CachedObjectManager>.I.BorrowObject(addTimeScore as GameObject);
			AddTimeScore addScore = obj.GetComponent<AddTimeScore>();
			addScore.transform.parent = Singleton<InGameManager>.I.InGameUI.damageFontRoot;
			addScore.transform.position = addScore.Get2DStartPosition();
			addScore.transform.localScale = Vector3.one;
			addScore.parentLabel = TowerAttackRemainObj.objTimerNumsRoot;
			addScore.scoreValue = score;
			addScore.startPosition = startPos3D;
			addTimeScores.Add(addScore);
			
			Singleton<SoundManager>.I.PlaySE ("addScoreTimeAttack");

			TowerAttackRemainObj.AddTime(score);
		}
	}
	
	/// <summary>
	/// 時間減算
	/// </summary>
	/// <param name="score">Score.</param>
	/// <param name="startPos3D">Start position ~ D.</param>
	public void PlaySubTowerAttackScoreTime(float score, Vector3 startPos3D)
	{
		// Mirrors the tower add path with the subtraction popup and no sound.
		if (TowerAttackRemainObj != null &&
		    !Singleton<InGameManager>.I.IsMissionFinished())
		{
			if(timeScoreSub == null)
			{
				timeScoreSub = Resources.Load("Common/Prefabs/TimeScoreSub");
			}
			
			CachedObject obj = Singleton<CachedObjectManager>.I.BorrowObject(timeScoreSub as GameObject);
			TimeScoreSub addTimeScore = obj.GetComponent<TimeScoreSub>();
			addTimeScore.transform.parent = Singleton<InGameManager>.I.InGameUI.damageFontRoot;
			addTimeScore.transform.position = addTimeScore.Get2DStartPosition();
			addTimeScore.transform.localScale = Vector3.one;
			addTimeScore.parentLabel = TowerAttackRemainObj.objTimerNumsRoot;
			addTimeScore.scoreValue = score;
			addTimeScore.startPosition = startPos3D;
			timeScoreSubs.Add(addTimeScore);
			
			TowerAttackRemainObj.SubTime(score);
		}
	}

	/// <summary>
	/// タワーアタックUI更新
	/// </summary>
	private void UpdateTowerAttackUI()
	{
		// Same collect-then-remove pass over the shared popup lists as UpdateTimeAttackUI.
		List<AddTimeScore> ends = new List<AddTimeScore>();
		foreach(var addTimeScore in addTimeScores)
		{
			if (addTimeScore.IsEnd)
			{
				ends.Add(addTimeScore);
			}
		}
		foreach(var addTimeScore in ends)
		{
			Destroy(addTimeScore.gameObject);
			addTimeScores.Remove(addTimeScore);
		}
		
		List<TimeScoreSub> endsSub = new List<TimeScoreSub>();
		foreach(var addTimeScore in timeScoreSubs)
		{
			if (addTimeScore.IsEnd)
			{
				endsSub.Add(addTimeScore);
			}
		}
		foreach(var addTimeScore in endsSub)
		{
			Destroy(addTimeScore.gameObject);
			timeScoreSubs.Remove(addTimeScore);
		}
	}

	/// <summary>ステージの名前表示</summary>
	public void SetupStageCaption(string capt)
	{
		// Only one caption shows at a time; calls while one is open are ignored, and its close
		// callback frees the slot.
		if(StageCaptionObj == null)
		{
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_InGameStageCaption")) as GameObject;
			obj.transform.parent = topAnchor.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			
			StageCaptionObj = obj.GetComponent<UI_InGameStageCaption>();
			StageCaptionObj.Open(capt, () => { Destroy(StageCaptionObj.gameObject); StageCaptionObj = null; });
		}
	}
}
