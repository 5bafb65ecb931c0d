/*
 * Runs one quest inside the in-game scene as a singleton component. Awake copies the generated
 * quest from the global data singleton and seeds the counters and time limits. The Start coroutine
 * creates the child managers, syncs asset data, builds the stage dictionary, loads characters and
 * effects, and builds the UI. Only after that does it set isUpdate, which gates the per-frame work
 * in Update. Other callers use it to spawn players for single, 2-player and 4-player co-op, swap
 * the controlled character, run auto mode, queue dialogs, handle continues and gather rewards into
 * result. The nested serializable classes hold per-stage enemy, treasure and gimmick state, which
 * CreateSavedata snapshots and Start restores on a returned quest.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using Pathfinding;

// ゲーム進行管理インスタンス
public class InGameManager : Singleton<InGameManager>
{
	#region Identification
	/// <summary>
	/// SetupLogo indexes logoNames with (int)logoType, so the member order here must match the
	/// array order; a new member needs its prefab name at the same position.
	/// </summary>
	public enum LogoType
	{
		MissionStart,
		MissionComplete,
		MissionFailed,
		BossApper,
		Victory,
		EpicMonsterAppear,
		Crusade,
		Finish,
	}

	/// <summary>
	/// Each entry is a prefab name that SetupLogo appends to "Logo/Prefabs/"; for example
	/// MissionFailed (index 2) loads the third entry.
	/// </summary>
	private static string[] logoNames = new string[]
	{
		"logo_start",
		"logo_missioncomplete",
		"logo_missionfaild",
		"logo_boss",
		"logo_victory",
		"logo_epicmonster",
		"logo_crusadelogo",
		"logo_finish"
	};
	#endregion
	#region made in the editor
	// 仮想パッドとバーチャルパッド配下の各ボタン
	public VirtualStick virtualStick;

	// カットイン
	public CutIn cutin;

	// 各ゲームオブジェクトの親
	public GameObject objectRoot;
	
	// ロゴ
	private Logo logo;

	// 現在のステージID
	public int currentStageId = -1;

	// クエスト情報
	public QuestGenerateModel.Param generate;
	
	// ステージIDとマップパーツの参照地を関連づけるMap
	private Dictionary<int,StageData> stageMaps = new Dictionary<int, StageData>();

	/// <summary>
	/// Keys are map ids, not stage ids: Start loads each map once through LoadAsyncStageMapData,
	/// and stages that share a map id get the same StageData instance.
	/// </summary>
	public Dictionary<int,StageData> StageMaps{get{return stageMaps;}}

	// プレイヤーが格納されている配列
	public Player[] players;

	// フレンドが格納されているリスト
	public List<Character> friends = new List<Character>();

	// 協力プレイでのパーティメンバー
	public List<Player> partyMembers = new List<Player>();
	// 協力プレイでのバディ
	public List<Player> buddyMembers = new List<Player>();

	// InGame画面の参照元
	public UI_InGame InGameUI{ get; private set; }

	// 操作可能かどうかのフラグ
	public bool IsValidOperation{ get; set; }

	// 今プレイヤーが操作しているキャラ
	public int CurrentCharacterSlotNo{get; set;}

	// キャラクタチェンジゲージ
	public int CharacterChangePower{get;set;}
	/// <summary>
	/// Set only in Awake, to the same 100 as CharacterChangePower.
	/// </summary>
	private int CharacterChangeMaxPower{ get; set; }

	 // 出現中プレイヤーが考える(思考ルーチンが動く)かどうか
	public bool isNpcThinking = true;

	// キャラクタチェンジゲージ回復タイマー
	private float recoverMpTimer;

	// チェイン表示用
	public int ChainCount{ get; set; }
	
	// メンバーの数
	public int UnitNum{ get; private set; }
	const int subMissionMax = 3;
	/// <summary>
	/// Slots 0 to 3 of players hold the hand units; loops over the hand stop at this count.
	/// </summary>
	const int HandUnitsMax = 4;
	/// <summary>
	/// Equals HandUnitsMax, so in single play the helper sits at index 4, right after the four hand
	/// slots.
	/// </summary>
	public const int HelperSlotNo = HandUnitsMax;	// ヘルパーの場所
	
	// くじ結果で上書きされたリーダースキルを使うかどうか
	public InGameLeaderSkill InGameLeaderSkill{ get; private set; }

	// 最後に操作していたプレイヤー
	public Player LastPlayingPlayer { get; set; }

	/// <summary>
	/// Seconds a chain stays shown after the last CountUpChain; UpdateChain also divides by it for
	/// the fade, so 2.5 s left gives alpha 0.5.
	/// </summary>
	private const float ChainTime = 5f;

	// チェイン用のタイマー
	private float chainTimer;

	// カットゲーム復帰用のキャラクター事前切り替え演出オブジェクト
	private EffectController charaChangeEffect;

	/// <summary>
	/// Written only through SetDialogWindowType here.
	/// </summary>
	public int dialogWindowType;

	// 他プレイヤーが使っているメッセージダイアログの吹き出し
	private List<string> showDialogMessages = new List<string>();
	/// <summary>
	/// True while the head of showDialogMessages is on screen; UpdateShowDialog opens one message
	/// at a time and the dialog callback clears this flag to let the next one open.
	/// </summary>
	private bool isShowDialogOpened =false;

	// ウェイトかメッセージ
	private bool isWaitCharacterMessageDialog = false;

	// 他プレイヤーが使っているメッセージダイアログの吹き出し
	private List<string> showDialogMessagesEvent = new List<string>();
	/// <summary>
	/// Plays the same role for the event queue, which runs through OpenDialogEvent independently of
	/// the normal message queue.
	/// </summary>
	private bool isShowDialogOpenedEvent =false;

	// ウェイトかメッセージ
	private bool isWaitCharacterMessageDialogEvent = false;

	// 生成したマネージャ
	private GameObject stageManagerObj;
	/// <summary>
	/// CreateManagers fills each of these with a prefab instance parented under this object, so the
	/// managers are destroyed together with the in-game manager.
	/// </summary>
	private GameObject characterManagerObj;
	private GameObject uiManagerObj;
	private GameObject cameraManagerObj;
	private GameObject effectManagerObj;
	private GameObject pathFindingManagerObj;
	private GameObject transitionManagerObj;
	private GameObject charaIconManagerObj;

	[SerializeField]
	private GameObject charaChangeSphere;

	private int latestPushedCharacterSlotNo;

	// 協力プレイ時の出現位置オフセット
	private List<Vector3> coopPlayerPopOffsets = new List<Vector3>
	{
		new Vector3(0.5f, 0f, 0f),
		new Vector3(-0.5f, 0f, 0f),
		new Vector3(1.5f, 0f, 0f),
		new Vector3(-1.5f, 0f, 0f),
	};
	/// <summary>
	/// In 2-player co-op, index 0 is used for the units of slot 0 and index 1 for every later slot,
	/// so all units from one client share one offset.
	/// </summary>
	private List<Vector3> coop2pPlayerPopOffsets = new List<Vector3>
	{
		new Vector3(0.4f, 0f, 0f),
		new Vector3(-0.4f, 0f, 0f),
	};

	// クルセイド用に保存するカードの状態
	public List<string> crusadeUserCardIds = new List<string>();
	/// <summary>
	/// Parallel to crusadeUserCardIds and crusadeCardSps: saveCrusadeStats appends to all three in
	/// the same order, so index i in each list refers to the same player; the lists are never
	/// cleared here.
	/// </summary>
	public List<int> crusadeCardHps = new List<int>();
	public List<int> crusadeCardSps = new List<int>();
	#endregion

	#region made in the game
	// このフラグが立っていたら処理を走らせます
	private bool isUpdate;

	// ステージデータ
	public List<Data> playerDatas = new List<Data>();

	// ステージニーユーゼフル管理テーブル
	public Dictionary<int, Stage> stages = new Dictionary<int, Stage>();

	// ミッション開始時のタイマー
	public float playingTimer = 0f;

	/// <summary>
	/// CheckGimmickMotion sets these three flags to true after the stages load; nothing here sets
	/// them back to false.
	/// </summary>
	public bool existCannonWarp = false;
	public bool existHotSprings = false;
	public bool existCarrying = false;

	// 協力プレイでのリーダースキル
	public int CoopLeaderSkillId;
	/// <summary>
	/// Both coop leader ids are reset to 0 in SetupLeaderSkill and set only when the host's card
	/// has a leader skill.
	/// </summary>
	public int CoopLeaderSkillCardId;
	/// <summary>
	/// Awake decides this: it is false in co-op, otherwise it comes from scenarioFlag. FailedQuest
	/// leaves at once for scenario quests, and IsValidQuestRetry refuses them.
	/// </summary>
	[HideInInspector]
	public bool IsScenario { get; private set; }
	
	/// <summary>
	/// Set true in Awake; ShowContinueWithConfirmationDialog reports failure immediately while it
	/// is false.
	/// </summary>
	public bool IsEnableContinue { get; set; }
	
	/// <summary>
	/// Seconds left for a time-attack or tower quest, seeded in Awake; the Decision methods turn it
	/// into milliseconds for result.
	/// </summary>
	public float QuestGameRestTime { get; set; }
	
	public float timeCounter;

	public bool IsDuringPause { get; set; }

	/// <summary>
	/// Returns false before a quest has been assigned to generate.
	/// </summary>
	public bool IsTimeAttack {
		get {
			if ( generate == null )
				return false;
			return generate.timeAttackFlag == 1;
		}
	}


	// 塔攻略フラグ
	public bool IsTowerAttack {
		get {
			if (generate == null)
				return false;
			// The same game type 3 is written into result by DecisionTowerAttack.
			return generate.questGameType == 3;
		}
	}

	// 塔攻略で制限時間あり (制限時間0で制限時間なし)
	public bool HasTowerAttackTimeLimit { get; set; }

	// 塔攻略で今到達しているフロア
	public int TowerAttackFloorLevel { get; set; }

	// TowerAttackで攻略済みのフロア数
	public int TowerAttackFloorLevelCleared { get; set; }

	// TowerAttackで総フロア数
	public int TowerAttackFloorLevelTotal { get; set; }

	// 塔攻略を行っているSceneのId (キャッシング対策)
	public int TowerAttackStageId { get; set; }

	/// <summary>
	/// When true, UpdateRuleStatus counts RuleRestTime down and force-removes rule statuses from
	/// all non-enemy characters once it reaches zero.
	/// </summary>
	public bool IsHaveRuleLimit { get; set; }
	public float RuleRestTime { get; set; }

	/// <summary>
	/// The regen fields drive UpdateRegenStatus: the heal runs every RegenSpaceTimer seconds for as
	/// long as RegenRestTime stays positive.
	/// </summary>
	private HealData RegenHeal { get; set; }
	private float RegenRestTime { get; set; }
	private float RegenSpaceTimer { get; set; }

	private float RegenTimer { get; set; }

	/// <summary>
	/// Resetting RegenTimer makes the first heal land one full interval after setup; with restTime
	/// 10 and spaceTime 2 there are about five heals. spaceTime must be positive, because
	/// UpdateRegenStatus subtracts it inside a while loop.
	/// </summary>
	public void SetupPartyRegenHeal(HealData heal, float restTime, float spaceTime) {
		this.RegenHeal = heal;
		this.RegenRestTime = restTime;
		this.RegenSpaceTimer = spaceTime;
		this.RegenTimer = 0f;
	}
	
	private SpHealData SpRegenHeal { get; set; }
	private float SpRegenTimer { get; set; }
	private float SpRegenRestTime { get; set; }
	private float SpRegenSpaceTimer { get; set; }
	/// <summary>
	/// The SP version of SetupPartyRegenHeal, with the same timing and the same requirement for a
	/// positive spaceTime.
	/// </summary>
	public void SetupPartySpRegenHeal(SpHealData heal, float restTime, float spaceTime)
	{
		this.SpRegenHeal = heal;
		this.SpRegenRestTime = restTime;
		this.SpRegenSpaceTimer = spaceTime;
		this.SpRegenTimer = 0f;
	}

	/// <summary>
	/// Reads the crusade flag from the generated quest and returns false when no quest is assigned.
	/// </summary>
	public bool IsCrusade {
		get {
			if ((object)generate == null)
				return false;

			return (int)generate.crusade.flag == 1;
		}
	}

	/// <summary>
	/// The setter adds the assigned value to the running total instead of replacing it, so
	/// CrusadePoint = 5 raises the total by 5.
	/// </summary>
	public int CrusadePoint {
		get { return (int)result.crusadePoint; }
		set { result.crusadePoint += value; }
	}

	/// <summary>
	/// Snapshot built by CreateSavedata. Start reads the same fields back from
	/// GlobalDataManager.I.inGame when a quest is resumed, and enemies and treasureBoxs are stored
	/// flat in stageIds order.
	/// </summary>
	[Serializable]
	public class SaveData {
		public QuestModel.Param currentQuest = new QuestModel.Param();
		/// <summary>
		/// Only non-null hand slots are added, so the list is compact; an empty slot shifts the
		/// later players' HP forward by one index.
		/// </summary>
		public List<int> userPlayerHps = new List<int>();
		public List<int> userPlayerSps = new List<int>();
		public int helperPlayerHp;
		public int helperPlayerSp;
        public int helperUserInfoId;
		public UnitModel.Param helper = new UnitModel.Param();
		public int helperCardId;
		public int helperModelId;
		public int helperWeaponId;
		public int helperAccessoryId;
		public HelperInfo helperInfo = new HelperInfo();
		public List<int> stageIds = new List<int>();
		public List<Enemy> enemies = new List<Enemy>();
		public List<TreasureBox> treasureBoxs = new List<TreasureBox>();
		public Result result = new Result();
	}
	
	/// <summary>
	/// Rewards and statistics gathered during the quest; most values are stored as XorInt rather
	/// than plain int.
	/// </summary>
	[Serializable]
	public class Result {
		public XorInt gold;
		public XorInt soul;
		public XorInt crusadeEventId;
		public int crusadeFloor = 0;
		public int crusadeContinueCount = 0;
		public List<XorInt> cardIds = new List<XorInt>();
		public List<XorInt> weaponIds = new List<XorInt>();
		public List<XorInt> ornamentIds = new List<XorInt>();
		public List<XorInt> itemIds = new List<XorInt>();

		public List<XorInt> destroyEnemyIds = new List<XorInt>();		//< 倒したエネミーのIdリスト
		public List<XorInt> destroyObjectIds = new List<XorInt>();		//< 壊したオブジェクトのIdリスト
		public List<XorInt> openTreasureIds = new List<XorInt>();		//< 開けた宝箱のIdリスト
		/// <summary>
		/// Grown through the CrusadePoint setter, which adds to this value.
		/// </summary>
		public XorInt crusadePoint = (XorInt)0;
		public XorInt TotalDamageNum{ get; set;}
		public XorInt TotalDamageNumFromPlacementObject{ get; set;}
		public XorInt TotalDamageAmount{ get; set;}
		public XorInt TotalDeadNum{ get; set;}
		public XorInt TotalReviveNum{ get; set;}
		public XorInt TotalHelperDeadNum{ get; set;}
		public XorInt TotalUseActionSkillNum{ get; set;}
		public XorInt TotalUseHealActionSkillNum{ get; set;}
		public XorInt TotalBadStatusNum{ get; set;}
		public XorInt MaxChainNum{ get; set;}
		public XorInt RouteId{ get; set;}
		public XorInt PlayingTime{ get; set;}
		/// <summary>
		/// Milliseconds, written by DecisionTimeAttackRestTime or DecisionTowerAttack.
		/// </summary>
		public XorInt RestTime{ get; set; }
		public XorInt QuestGameType{ get; set; }
		public XorInt ClearFloorNum{ get; set; }
	}

	/// <summary>
	/// Replaced as a whole in Start when a returned quest is restored.
	/// </summary>
	public Result result = new Result(); 

	// インゲーム引き継ぎ用データ
	public SaveData CreateSavedata(){
		
		SaveData _saveData = new SaveData();

		// When there is no current quest, the new empty QuestModel.Param from the initializer
		// stays in place.
		if (Singleton<GlobalDataManager>.I.m_CurrentQuest != null){
			_saveData.currentQuest = Singleton<GlobalDataManager>.I.m_CurrentQuest;// クエストデータ
		}
		
		// Reads only the four hand slots; the helper's values go into separate fields below.
		for(int index = 0; index < HandUnitsMax; ++index) {
			if (players[index] != null) {
				_saveData.userPlayerHps.Add(players [index].Hp);// プレイヤーの残りHP
				_saveData.userPlayerSps.Add((int)players[index].Sp);// プレイヤーの残りSP
			}
		}

		// The helper's HP and SP are stored only when slot 4 is occupied; otherwise the fields
		// stay 0.
		if (players [HelperSlotNo] != null){
			_saveData.helperPlayerHp = players [HelperSlotNo].Hp;// フレンドの残りHP
			_saveData.helperPlayerSp = (int)players [HelperSlotNo].Sp;// フレンドの残りSP
		}

		// Card, weapon and accessory ids are read from the same helper unit, and the unit itself
		// is stored by reference.
		if (Singleton<GlobalDataManager>.I.m_Helper != null){
			_saveData.helperCardId = Singleton<GlobalDataManager>.I.m_Helper.Card.cardId;
			_saveData.helperModelId = Singleton<GlobalDataManager>.I.m_Helper.Card.modelId;
			_saveData.helperWeaponId = Singleton<GlobalDataManager>.I.m_Helper.Weapon.weaponId;
			_saveData.helperAccessoryId = Singleton<GlobalDataManager>.I.m_Helper.Accessory.aId;
			_saveData.helper =  Singleton<GlobalDataManager>.I.m_Helper;// helperPlayer を保持する
		
		}
		
		if (Singleton<GlobalDataManager>.I.m_HelperInfo != null){
			_saveData.helperUserInfoId = Singleton<GlobalDataManager>.I.m_HelperInfo.userInfo.id;
			_saveData.helperInfo =  Singleton<GlobalDataManager>.I.m_HelperInfo;// helperPlayer を保持する
		
		}
		

		// Enemies and treasures are flattened stage by stage in dictionary key order. The restore
		// loop in Start walks stageIds with one running index, so both sides depend on this order.
		if (Singleton<InGameManager>.I.stages != null) {
			_saveData.stageIds = Singleton<InGameManager>.I.stages.Keys.ToList ();

			// 敵データを保存する
			foreach (int stageId in _saveData.stageIds) {
				foreach (Enemy enemy in stages[stageId].enemies) {
					_saveData.enemies.Add (enemy);
				}
			}
			
			// 宝箱データを保存する
			foreach (int stageId in _saveData.stageIds) {
				foreach (TreasureBox treasureBox in stages[stageId].treasureBoxs) {
					_saveData.treasureBoxs.Add (treasureBox);
				}
			}
		}
		// Result is a class, so the snapshot shares this object, and pickups made after the
		// snapshot also appear in the saved data.
		_saveData.result = result;// プレイ結果データ
		return _saveData;
	}
	
	#endregion
	[SerializeField]
	private GameObject fieldRoot;

	[SerializeField]
	private FieldCamera fieldCamera;

    /// <summary>
    /// A layout change is refused while any player is returning or appearing, or while the UI is
    /// playing a skill.
    /// </summary>
    public bool IsValidLayoutChange()
    {
        foreach (var player in players)
        {
            if (player == null) continue;
            if (player.IsReturning) return false;
            if (player.IsAppearing) return false;
        }
        if (InGameUI.IsSkillPlaying) return false;
        return true;
    }

    /// <summary>
    /// Starts the leave half of a character change. It disables the CharacterController so the
    /// leaving body no longer collides or moves, plays the return action, and calls
    /// OnCompleteCharaChangeReturn when that action ends. The returned state lets callers chain
    /// more work onto it.
    /// </summary>
    public CharacterStateAction ReturnPlayer(Player player)
    {
        player.OnBeforeCharaChangeReturn();
        player.IsReturning = true;
        player.LostTarget();
        player.HideHpBar();
        player.characterController.enabled = false;

		player.PlayVoice( SoundManager.VoiceType.Return );
		
		// The action name comes from common motion 10 and this unit's weapon type.
		var state = player.PlayActionPath(Motion.GetActionNameByCommon(10, 0, (int)player.unit.Card.WeaponType, CardModel.Param.JobStyleScene.InGame), Character.ActingActionMode.Normal);
        state.onCompleteAction = () => player.OnCompleteCharaChangeReturn();
        return state;
    }

    /// <summary>
    /// Starts the arrive half of a character change. The call is ignored while any player is still
    /// appearing, so a second request cannot overlap the first. When the outgoing character is
    /// alive, the incoming one gets the no-change rule flag before the coroutine runs.
    /// </summary>
    public void AppearPlayer(int pushedCharacterSlotNo, AppearPlayerInfo info = null)
    {
        foreach (var player in players)
        {
            if (player == null) continue;
            if (player.IsAppearing) return;
        }

        // Assumes the current slot holds a player; a null slot would fail on the next line.
        var fromPlayer = players[CurrentCharacterSlotNo];
        if (!fromPlayer.IsDead())
		{
			// 遷移先のPlayerのスキル回避フラグをオンにする
			var nextPlayer = players[pushedCharacterSlotNo];
			nextPlayer.enableRuleNoChange();
        }

        StartCoroutine(AppearPlayerImpl(pushedCharacterSlotNo, info));
    }

    /// <summary>
    /// Stops and replays the appear action so it restarts from its first frame. The AI's thinking
    /// stays off until the action completes, and ApplyFirstMotion sets the first pose at once.
    /// </summary>
    public void PlayAppearAnimation(Player player)
    {
		player.gameObject.SetActive(true);
		player.animation.Stop( Motion.GetAnimationNameByCommon(9, 0, (int)player.unit.Card.WeaponType, CardModel.Param.JobStyleScene.InGame) );
        var state = player.PlayActionPath(Motion.GetActionNameByCommon(9, 0, (int)player.unit.Card.WeaponType, CardModel.Param.JobStyleScene.InGame), Character.ActingActionMode.Normal);
        player.controller.isStopThinking = true;
        state.onCompleteAction = () => player.controller.isStopThinking = false;
        state.ApplyFirstMotion();
    }

	/// <summary>
	/// Locks the UI slot, marks the player as appearing, and waits 0.25 s before the real switch.
	/// Then it makes nextPlayer the controlled character, either instantly when it is already
	/// active or through the appear action when it is hidden.
	/// </summary>
	private IEnumerator AppearPlayerImpl(int pushedCharacterSlotNo, AppearPlayerInfo info) {
        // 出現させるプレイヤーを探してくる
		int slotNo = InGameUI.GetUISlotNo (pushedCharacterSlotNo);

		InGameUI.playerInfos[slotNo].IsPlayerChangeable = false;
        var nextPlayer = players[pushedCharacterSlotNo];
        nextPlayer.IsAppearing = true;
        nextPlayer.PushVelocity = Vector3.zero;
		InGameUI.PlayAppearMyChara(nextPlayer);
		// WaitForSeconds runs on scaled time, so this wait stretches while the time scale is
		// stopped.
		yield return new WaitForSeconds(0.25f);

	    // CurrentCharacterSlotNo changes only after the delay; until then, code that reads it
	    // still sees the old slot.
	    CurrentCharacterSlotNo = pushedCharacterSlotNo;

        if (CharacterManager.I.myChara != nextPlayer)
        {
            var oldPlayer = CharacterManager.I.myChara;
            CharacterManager.I.myChara = nextPlayer;
            // An active character completes the change at once. A hidden one is moved onto the old
            // character's position, shown, and completes only when its appear action finishes.
            if (nextPlayer.gameObject.activeInHierarchy) {
                nextPlayer.OnCompleteCharaChangeApper(oldPlayer);
            } else {
                nextPlayer.myTransform.position = oldPlayer.myTransform.position;
                nextPlayer.gameObject.SetActive(true);
                // Removes the controller the reserve character was spawned with; Unity destroys it
                // at the end of the frame, not right away.
                UnityEngine.Object.Destroy(nextPlayer.controller);
				nextPlayer.animation.Stop( Motion.GetAnimationNameByCommon(9, 0, (int)nextPlayer.unit.Card.WeaponType, CardModel.Param.JobStyleScene.InGame) );
                var state = nextPlayer.PlayActionPath(Motion.GetActionNameByCommon(9, 0, (int)nextPlayer.unit.Card.WeaponType, CardModel.Param.JobStyleScene.InGame), Character.ActingActionMode.Normal);
                state.onCompleteAction = () => nextPlayer.OnCompleteCharaChangeApper(oldPlayer);
                state.ApplyFirstMotion();
            }
        }
        else
        {
            // Reached when nextPlayer is already myChara, so OnCompleteCharaChangeApper gets null
            // as the previous character.
            nextPlayer.gameObject.SetActive(true);
            UnityEngine.Object.Destroy(nextPlayer.controller);
            nextPlayer.OnCompleteCharaChangeApper(null);
        }

        var p = CharacterManager.I.myChara as Player;
	    if (p != null)
        {
            // The no-damage time is applied only when the caller passes an AppearPlayerInfo.
            if (info != null) p.SetNoDamage(info.noDamageTimer);
            p.OnAppear();
        }
    }

    /// <summary>
    /// A change or revive is allowed only while operation is enabled, the slot is filled, the stage
    /// is in its playing state and a controlled character exists. Outside 4-player co-op, the
    /// controlled character must also not be in Normal acting mode and must have neither Conversion
    /// nor Stickiness.
    /// </summary>
    public bool IsEnableCharaChangeOrRevive(int slotNo)
    {
		if ( ! IsValidOperation ) return false;
        if (players[slotNo] == null)
            return false;
        if (!StageManager.IsValid())
            return false;

        if (StageManager.I.StateContext == null)
            return false;
        if (StageManager.I.StateContext.CurrentState == null)
            return false;
        if (StageManager.I.StateContext.CurrentState as StageManagerStatePlaying == null)
            return false;

        if (!CharacterManager.IsValid())
            return false;
        var p = CharacterManager.I.myChara;
        if (p == null)
            return false;

        if (!CoopManager.I.IsCoop4)
        {
            if (p.ActingAction == Character.ActingActionMode.Normal)
                return false;

            if (p.GetStatus(Refer.Status.Conversion) != null ||
                p.GetStatus(Refer.Status.Stickiness) != null)
                return false;
        }
        
        
        return true;
    }

	#region -MonoBehaviour
	protected override void Awake()
	{
		base.Awake();
		
		// ロードされたクエストデータを参照渡し
		if (GlobalDataManager.IsValid())
		{
			// generate is the same object as the global generated quest, so changes made through
			// either one are seen by the other.
			generate = GlobalDataManager.I.m_CurrentGeneratedQuest;
			
			// ステージIDデータが空なら0
			currentStageId = generate.stageDatas.Count <= 0 ? 0 : generate.stageDatas[0].stageId;
		}

		// The helper falls back to the helper info's unit, or to the current deck's leader unit
		// when there is no helper info.
		if (GlobalDataManager.I.m_Helper == null) {
            GlobalDataManager.I.m_Helper = GlobalDataManager.I.m_HelperInfo != null ? GlobalDataManager.I.m_HelperInfo.Unit : GlobalDataManager.I.m_Player.CurrentDeck.HandLeaderUnit;
	    }

		IsValidOperation = true;
		// The character change gauge starts full, with the current and the maximum both set to
		// 100.
		var chargePower = 100;
		CharacterChangePower = chargePower; // キャラクターチェンジのゲージ初期化
        CharacterChangeMaxPower = chargePower;
		// -1 means no chain. The first CountUpChain brings it to 0, which UpdateChain ignores, so
		// the display starts from 1.
		ChainCount = -1;

		// 更新を止めておきます
		isUpdate = false;
		
		playingTimer = 0f;
		if (CoopManager.I.IsCoop)
		{
			// In co-op the unit count is the number of valid clients; alone it is the hand size
			// plus one helper, so 4 hand units give 5.
			UnitNum = CoopManager.I.GetValidClientCount();
			
			IsScenario = false;
		}
		else
		{
			// メンバー数に、ヘルパーを追加
			UnitNum = GlobalDataManager.I.m_Player.CurrentDeck.HandUnits.Count + 1;
	
			IsScenario = (generate.scenarioFlag != 0);
		}
		
		// A tower quest checked below overwrites this value, so a quest with both flags ends up
		// with the tower time.
		if (IsTimeAttack){
			QuestGameRestTime = generate.timeAttackVal;
		}
		
		
		timeCounter = 0.0f;

		// 塔攻略で必要な情報を整頓
		if (IsTowerAttack) {
			QuestGameRestTime = generate.questGameVal;
			// A value of zero or less means the tower has no time limit.
			if (QuestGameRestTime > 0f)
				HasTowerAttackTimeLimit = true;
			else
				HasTowerAttackTimeLimit = false;
			TowerAttackFloorLevelTotal = generate.totalFloor;
		}
		
		// Assigning an empty array drops any lightmaps left from the previous scene.
		LightmapSettings.lightmaps = new LightmapData[0];// ライトマップ削除

		// くじ結果で上書きされたリーダースキルを使うかどうか
		this.InGameLeaderSkill = new InGameLeaderSkill();

		LastPlayingPlayer = null;
		IsEnableContinue = true;


		// Runs in Awake, so the damage and heal number pools exist before Start creates any
		// characters.
		PreCacheObjects();

        IsDuringPause = false;

	    // The crusade floor and event id are copied into result so they are reported with it.
	    if (IsCrusade) {
	        result.crusadeFloor = generate.crusade.floor;
	        result.crusadeEventId = generate.crusade.eventId;
	    }
	}
    /// <summary>
    /// Converts the seconds left to whole milliseconds, rounding up; 12.3401 s is stored as 12341.
    /// </summary>
    public void DecisionTimeAttackRestTime()
    {
		if (IsTimeAttack) {
			result.QuestGameType = 1;
			result.RestTime = Mathf.CeilToInt (QuestGameRestTime * 1000f);
		}
    }

    /// <summary>
    /// Records game type 3, the rest time in milliseconds (rounded up) and the number of cleared
    /// floors.
    /// </summary>
    public void DecisionTowerAttack() {
		if (IsTowerAttack) {
			result.QuestGameType = 3;
			result.RestTime = Mathf.CeilToInt (QuestGameRestTime * 1000f);
			result.ClearFloorNum = TowerAttackFloorLevelCleared;
		}
    }

	/// <summary>
	/// Both the pause and the focus callbacks go through AutoPause, whose guards decide whether the
	/// pause dialog opens.
	/// </summary>
	private void OnApplicationPause(bool pauseStatus)
	{
		AutoPause();
	}

	private void OnApplicationFocus(bool isFocus)
	{
		AutoPause();
	}

	/// <summary>
	/// Opens the pause dialog only during active play: time must be running, the stage must be in
	/// its playing state, the UI must be visible, no pause dialog may be open, and the quest must
	/// not be the tutorial dream quest.
	/// </summary>
	private void AutoPause()
	{
		// A time scale of zero means something else has already frozen the game, so no second
		// pause is opened.
		if (TimeManager.I.TimeScale <= 0f)
			return;

		// ゲームが準備されていなければ処理しない
		if (!StageManager.IsValid())
			return;

		if ((StageManager.I.StateContext.CurrentState as StageManagerStatePlaying) == null)
			return;

		if (!InGameUI.gameObject.activeInHierarchy)
			return;

        if (InGameUI.IsOpenPauseDialog)
            return;

        if (GlobalDataManager.I.m_Tutorial.IsQuestDream())
            return;

		InGameUI.OpenPauseDialog();
	}

	/// <summary>
	/// Builds the scene in a fixed order. It creates the managers, refreshes asset bundle data,
	/// sets up the tables and global data, loads the stage maps, effects and characters, and
	/// creates the UI. Only then does it turn on isUpdate.
	/// </summary>
	private IEnumerator Start(){

		if (SoundManager.IsValid()){
			SoundManager.I.ClearAudioCache();
			SoundManager.I.UnloadImmediate();
		}

		// A quest generation still in flight is cancelled, and the loop waits one frame at a time
		// until the resource manager reports it has stopped.
		if( ResourceManager.I.IsInGameExec ){	// 通信中
			ResourceManager.I.CancelInGameGenerateQuest();
			while( ResourceManager.I.IsInGameExec ){
				yield return new WaitForEndOfFrame();
			}
		}
		ResourceManager.I.CancelInGameAssetPreload();

		// Has to come first, because every step below uses the managers' singletons.
		CreateManagers();

        // アセットバンドルのバージョによってキャッシュのアセットバンドル情報を更新
        bool isSuccess = false;
	    bool isExec = true;
        // isExec is cleared whether the request succeeds or fails, so the wait loop below cannot
        // hang on an error reply.
        NetworkManager.I.Request<AssetBundleVersionModel>(AssetBundleVersionModel.URL, ret =>
        {
            isSuccess = ret.Error == App.Network.Error.None;
            isExec = false;
            GlobalDataManager.I.UseSplitBundle = ret.useSplitBundle;
        });
        while (isExec) yield return new WaitForEndOfFrame();

        // The version update is requested only after the language list update calls back, and the
        // loop waits for that innermost callback.
        if (isSuccess)
	    {
            isExec = true;
            GlobalDataManager.I.UpdateAssetLanguageListRequest(() =>
            {
		        GlobalDataManager.I.UpdateAssetBundleVersionRequest(() => isExec = false);
            });
	        while (isExec) yield return new WaitForEndOfFrame();
	    }

		// A missing skill, attack or monster table sends the game to the Fatal scene and ends
		// setup.
		if (!SetupTables()) {
			OutGameManager.I.ChangeScene(OutGameManager.Scene.Fatal);
			yield break;
		}

		SetupTeamInfo();

		yield return StartCoroutine(SetupGlobalData());

		// シーン番号→StageData への辞書を作る
        stages.Clear();
		var qg = GlobalDataManager.I.m_CurrentGeneratedQuest;

		foreach (var s in qg.stageDatas)
		{
			// Entries whose stage id is zero or negative are skipped.
			if (s.stageId <= 0)
				continue;

            // ロードしていなければロード
            if (!stageMaps.ContainsKey(s.mapId))
		    {
		        // A map is loaded only the first time its map id appears; later stages reuse the
		        // cached StageData.
		        yield return StartCoroutine(LoadAsyncStageMapData(s.mapId));
            }
            // Dictionary.Add throws when two stage entries share a stage id.
            stages.Add(s.stageId, new Stage(s, stageMaps[s.mapId]));
			
			// マップ内にフィールドチップがあるなら読み込む
			var stage = stages[s.stageId];
			// A MapChipID of 0 means the map has no field chip to load.
			if (stage.map.MapChipID != 0) {
				var mapPath = AssetModel.FieldTable.GetAssetPath( stage.map.MapChipID );
				if ( ! ResourceManager.I.IsLoaded( mapPath ) ) {
					yield return StartCoroutine(ResourceManager.I.LoadAsync( mapPath, this, (a) => {},true) );
				}
			}
		}
		
		// Has to run after the stages are built and after SetupGlobalData has loaded
		// placementObjectDatas.
		CheckGimmickMotion();
		
		if (!EffectManager.I.IsLoadedData()) {
			yield return StartCoroutine(EffectManager.I.LoadDataAsync() );
		}

	    // 出現キャラクターのロード
	    if (CoopManager.I.IsCoop4) {
	        // The characters loaded depend on the mode: 4-player co-op, 2-player co-op, or the
	        // hand units plus a friend.
	        yield return StartCoroutine(CharacterManager.I.LoadAsyncPortalUnit());
        }
        else if (CoopManager.I.IsCoop2p) {
            yield return StartCoroutine(CharacterManager.I.LoadAsyncCoop2pUnit());
        }
        else {
            yield return StartCoroutine(CharacterManager.I.LoadAsyncHandUnitsForInGame());
            yield return StartCoroutine(CharacterManager.I.LoadAsyncFriendUnit());
	    }

	    // The same unit list feeds the quest effect bundles and the effect pre-cache below.
	    var units = GetPlayerUnits();

        // クエストのマルチバンドルの読込
        if (GlobalDataManager.I.UseSplitBundle)
	    {
            yield return StartCoroutine(EffectManager.I.LoadQuestEffectBundles(qg, units));
        }

		//アドベンチャーボス用アイコン
		if (GlobalDataManager.I.m_CurrentGeneratedQuest.IsAdventureQuest) {
			List<string> paths = new List<string>();
			paths.Add (GlobalDataManager.I.m_CurrentGeneratedQuest.GetAdventureIconPath ());
			yield return StartCoroutine (ResourceManager.I.LoadAsync (paths, this, null, true));
		}
		
		PreCacheStageObject();

		PreCacheCommonEffect();
		
		// The bare yields give up a frame before and after the effect pre-cache.
		yield return null;
		yield return StartCoroutine(PreCacheEffect(qg, units));
		yield return null;

		// SEがメモリ許すならSE読み込み
		if (Singleton<GlobalDataManager>.I.m_Config.IsSEAssetLoad) {
			SoundManager.I.PreCacheCommonSE();//共通SE読み込み
		}
		
		// Eight slots: 2-player co-op fills them in order with up to four units per client, while
		// single play uses slots 0 to 3 plus helper slot 4.
		players = new Player[8];
		
		SetupAutoModeFromQuestModel(Singleton<GlobalDataManager>.I.m_CurrentQuest);
		
		// インゲームUIプレハブを取得
		CreateInGameUI();

		// くじの結果に上書きされるかどうかが取得できたのでUI設定する
		SetupLeaderSkill();

		// The backup field camera found under the 3D camera root is handed to the transition
		// manager.
		Transform t = Singleton<CameraManager>.I.root3D.transform.FindChild("FieldCameraBackup");
		TransitionManager.I.ScreenBackCamera = t.camera;

		// From here on, Update runs its per-frame work and the stage manager updates too.
		isUpdate = true;
		StageManager.I.IsUpdate = true;

	    // リターン対応
	    if (GlobalDataManager.I.IsReturnQuest)
	    {
	        // Puts the saved enemies and treasures back in place, stage by stage in saved stageIds
	        // order, with one running index for each kind. For example, with 3 enemies in the
	        // first stage and 2 in the second, saved entries 0 to 2 go to the first stage and 3 to
	        // 4 to the second.
	        GlobalDataManager.I.m_CurrentQuest = GlobalDataManager.I.inGame.currentQuest;
	        var enemyNum = 0;
	        var tresureNum = 0;
	        for (int i = 0; i < Singleton<InGameManager>.I.stages.Count; i++)
	        {
	            for (int j = 0; j < stages[GlobalDataManager.I.inGame.stageIds[i]].enemies.Count; j++)
	            {
	                stages[GlobalDataManager.I.inGame.stageIds[i]].enemies[j] = GlobalDataManager.I.inGame.enemies[enemyNum];
	                enemyNum++;
	            }
	            for (int j = 0; j < stages[GlobalDataManager.I.inGame.stageIds[i]].treasureBoxs.Count; j++)
	            {
	                stages[GlobalDataManager.I.inGame.stageIds[i]].treasureBoxs[j] =
	                    GlobalDataManager.I.inGame.treasureBoxs[tresureNum];
	                tresureNum++;
	            }
	        }

	        // The saved result replaces the current one, so the gold and drops collected earlier
	        // carry over.
	        Singleton<InGameManager>.I.result = Singleton<GlobalDataManager>.I.inGame.result;
	    }
	}

    /// <summary>
    /// Lists the units taking part: each client's unit in 4-player co-op, each client's full unit
    /// list in 2-player co-op, or the deck's hand units plus the helper.
    /// </summary>
    private List<UnitModel.Param> GetPlayerUnits()
    {
        var playerUnits = new List<UnitModel.Param>();
        if (CoopManager.I.IsCoop4)
        {
            foreach (var client in CoopManager.I.ClientList)
            {
                if (client == null) continue;
                playerUnits.Add(client.UnitParam);
            }
        }
        else if (CoopManager.I.IsCoop2p)
        {
            foreach (var client in CoopManager.I.ClientList)
            {
                if (client == null) continue;
                playerUnits.AddRange(client.UnitParams);
            }
        }
        else
        {
            playerUnits.AddRange(GlobalDataManager.I.m_Player.CurrentDeck.HandUnits);
            if (GlobalDataManager.I.m_Helper != null) playerUnits.Add(GlobalDataManager.I.m_Helper);
        }
        return playerUnits;
    }

	/// <summary>
	/// Pre-creates 30 instances of each pickup prefab so that drops do not have to instantiate
	/// during play.
	/// </summary>
	private void PreCacheStageObject() {
		CachedObjectManager.I.PreCacheObject (Resources.Load ("Item/Prefabs/coins") as GameObject, 30);
		CachedObjectManager.I.PreCacheObject (Resources.Load ("Item/Prefabs/soul") as GameObject, 30);
		// カードプレファブ事前生成
		CachedObjectManager.I.PreCacheObject (Resources.Load ("Item/Prefabs/cards") as GameObject, 30);
		CachedObjectManager.I.PreCacheObject (Resources.Load ("Item/Prefabs/SphereSP") as GameObject, 30);
		CachedObjectManager.I.PreCacheObject (Resources.Load ("Item/Prefabs/SphereHP") as GameObject, 30);
	}

	/// <summary>
	/// Warms the effect pool for fixed effect ids, with the instance count given as the second
	/// argument.
	/// </summary>
	private void PreCacheCommonEffect() {
		// ロボランス前撃ち対策、デフォルトエフェクトを設定
		EffectManager.I.PreCacheEffect(2, 10);
		EffectManager.I.PreCacheEffect(3, 10);
		EffectManager.I.PreCacheEffect(111, 5);
		EffectManager.I.PreCacheEffect(112, 10);

		// 歌のエフェクト事前キャッシュ
		EffectManager.I.PreCacheEffect(142, 10);
		EffectManager.I.PreCacheEffect(296, 10);
		
		// 弱点痛恨エフェクト
		EffectManager.I.PreCacheEffect(236, 1);
	}

	/// <summary>
	/// Skips the pre-cache when no quest is passed.
	/// </summary>
	private IEnumerator PreCacheEffect(QuestGenerateModel.Param quest, List<UnitModel.Param> units) {
		if (quest != null) {
			yield return StartCoroutine(EffectManager.I.PrecacheEffects(quest, units));
		}
	}



	/// <summary>
	/// Each table is set up only after its own source has been checked. A later null returns false
	/// and leaves the tables set up before it in place.
	/// </summary>
	private bool SetupTables() {
		if (Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.actionSkills == null) {
			return false;
		}

		ActionSkillTable.Setup (Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest);
		
		if (Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.attacks == null) {
			return false;
		}
		AttackTable.Setup (Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest);
		
		if (Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.monsters == null) {
			return false;
		}
		MonsterTable.Setup (Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest);
		return true;
	}

	/// <summary>
	/// Situation 0 hides the HP bars and the UI except the map. Situation 1 freezes each enemy that
	/// is a Player in a fixed pose and position.
	/// </summary>
	public void SetupEpsodeSituation( int situationId ) {
		switch (situationId) {
		case 0: {
			Singleton<UIManager>.I.UIHpBars.SetActive(false);
			InGameUI.HideWithoutMap();
			break;
		}
		
		case 1: { // 捕まっても自分に戻る
			var enemyCharacters = CharacterManager.I.GetEnemies();
			foreach( Character enemy in enemyCharacters ) {
				// Enemies that are not Player instances are left alone.
				Player p = enemy as Player;
				if( p == null )
					continue;
				p.AddAnimationClip( CharacterManager.I.LoadCharacterAnimation("anm_02000007") );
				
				p.animation.Stop();
				// The clip is added to the character before it is played by name, so the play call
				// can find it.
				p.animation.Play( "anm_02000007" );
				
				// AIコントローラ ボタンも向かない(敵)
				if( p.controller != null )
					p.controller.enabled = false;
				// キャラクタモーション ボタンも向かない(ワタシ)→ AI考え無くて状態も変わらなくなるから処理プフォーマンス軽減
				p.enabled = false;
				
				// 場所を変える
				p.transform.localPosition = new Vector3( 0f, 0f, 2.55f );
				// With its controller and script disabled, the character stays at this local
				// position and rotation.
				p.transform.rotation = Quaternion.identity;
			}
			
			break;
		} }
	}


	/// <summary>
	/// Clears the pop-complete flag on every enemy and treasure box in every stage.
	/// </summary>
	public void ResetSpawnCheck() {
		
		foreach( KeyValuePair<int, Stage> s in stages ) {
			
			foreach( Enemy e in s.Value.enemies ) {
				e.isPopComplete = false;
			}
			
			foreach( TreasureBox e in s.Value.treasureBoxs ) {
				e.isPopComplete = false;
			}
			
		}
	}

	/// <summary>
	/// Sets the gimmick flags from the stage layouts. Each object's type id is split into a table
	/// index and an entry index, so 123456 gives table 12 and entry 3456. Ids that fall outside
	/// placementObjectDatas, or that point to a null entry, are skipped.
	/// </summary>
	private void CheckGimmickMotion() {
		foreach( var s in stages ) {
			Stage st = s.Value;
			
			// ステージに配置されているオブジェクトを検証
			foreach( var so in st.map.Objects ) {
				int typeId = so.GetTypeId();
				int scid = typeId / 10000;
				int oid = typeId % 10000;
				// SCIDからPlacementObjectDataを取得
				if (scid >= Singleton<GlobalDataManager>.I.placementObjectDatas.Length)
					continue;
				var dataslice = Singleton<GlobalDataManager>.I.placementObjectDatas[scid];
				if( dataslice == null )
					continue;
				
				if( oid >= dataslice.Length )
					continue;
				var pd = dataslice[oid];
				if( pd == null )
					continue;
				
				// The script name must match exactly for the cannon warp and hot spring flags.
				if (!string.IsNullOrEmpty(pd.script))
				{
					if (pd.script == "CannonWarp")
					{
						this.existCannonWarp = true;
					}
					else if (pd.script == "HotSprings")
					{
						this.existHotSprings = true;
					}
				}

				// 運搬オブジェクトか
				Type t = string.IsNullOrEmpty( pd.script ) ? null : Type.GetType( pd.script );
				if( t != null && ( t.IsSubclassOf( typeof( CarryableObjectBase ) ) || t == typeof( CarryableObjectBase ) ) ) {
					this.existCarrying = true;
				}
			}
		}
	}
	#endregion

	/// <summary>
	/// The controlled character always gets the SP. The helper is healed too unless the target is
	/// Myself or Enemy.
	/// </summary>
	public void CureSp(int addSp, int target)
	{
		Refer.AttackTarget targetId = (Refer.AttackTarget)target;
		var data = new SpHealData(addSp, true, targetId);

		if (CharacterManager.I.myChara != null) {
			CharacterManager.I.myChara.SpHeal(data, true, true, false);
		}

		switch( targetId ) {
		case Refer.AttackTarget.Myself:
			break;
			
		case Refer.AttackTarget.Enemy:
			break;
			
		default:
			if (CharacterManager.I.helper != null) {
				CharacterManager.I.helper.SpHeal(data, false, true, false);
			}
			break;
		}
		Singleton<SoundManager>.I.Play(SoundManager.SE.recover,false);
	}

	/// <summary>
	/// Clears all rule statuses first, falls back to the current stage's attack id when aId is not
	/// positive, and builds the new rule from that attack's first hit data. It applies the rule to
	/// each non-enemy character except 2-player buddies and the helper.
	/// </summary>
	public void GiveRuleAllPlayer(Refer.Status statusId, int aId, int breakRuleEffectId = 0)
	{
		RemoveRuleAllPlayer();

		if( aId <= 0 ) {
			aId = StageManager.I.CurrentStage.data.atkId;
		}
        // The table lookup throws when the attack id has no entry.
        AttackTable.Data atk = AttackTable.Datas[aId];
        AttackTable.HitData hd = atk.hitDatas[0];

		foreach (Character w in CharacterManager.I.characters) {
            if (w == null)
                continue;
			if (w.IsEnemy()){
				continue;
			}
			// In 2-player co-op, buddies are the other client's characters, so they are skipped
			// here.
			if (CoopManager.I.IsCoop2p) {
				var player = w as Player;
				var excludePlayer = false;
				foreach (var buddy in InGameManager.I.buddyMembers) {
					if (player == buddy)
						excludePlayer = true;
				}
				if (excludePlayer)
					continue;
			}
            // The helper is excluded, so rules affect only the player's own characters.
            if (w == CharacterManager.I.helper)
                continue;

            // 他の状態異常もチェック
            switch (statusId) {

            case Refer.Status.RuleNoRolling:
				if ((w as StageObject).GetStatus(Refer.Status.RuleNoRolling) == null) {
                var rule = w.SetupRuleNoRolling(hd, breakRuleEffectId, true);
                w.SetStatusList(rule);
                }
                break;
                
            case Refer.Status.RuleNoSkill:
				if ((w as StageObject).GetStatus(Refer.Status.RuleNoSkill) == null) {
                var rule = w.SetupRuleNoSkill(hd, breakRuleEffectId, true);
                w.SetStatusList(rule);
                }
                break;
                
            case Refer.Status.RuleNoChange:
				if ((w as StageObject).GetStatus(Refer.Status.RuleNoChange) == null) {
                var rule = w.SetupRuleNoChange(hd, breakRuleEffectId, true);
                w.SetStatusList(rule);
                }
                break;
                
            case Refer.Status.RuleNoRun:
				if ((w as StageObject).GetStatus(Refer.Status.RuleNoRun) == null) {
                var rule = w.SetupRuleNoRun(hd, breakRuleEffectId, true);
                w.SetStatusList(rule);
                }
                break;
            }
        }
    }

	/// <summary>
	/// The single-character version of GiveRuleAllPlayer: enemies and null are ignored, and helper
	/// and buddy characters are not excluded.
	/// </summary>
	public void GiveRuleOnePlayer(Refer.Status statusId, int aId, Character chara, int breakRuleEffectId = 0)
	{
		if (chara == null || chara.IsEnemy()){
			return;
		}
		if( aId <= 0 ) {
			aId = StageManager.I.CurrentStage.data.atkId;
		}
		AttackTable.Data atk = AttackTable.Datas[aId];
		AttackTable.HitData hd = atk.hitDatas[0];
		
		// Clears the existing rule first, so the absence check below is normally true.
		chara.RemoveRuleStatus();
		
		// 他の状態異常もチェック
		switch (statusId) {
			
		case Refer.Status.RuleNoRolling:
			if ((chara as StageObject).GetStatus(Refer.Status.RuleNoRolling) == null) {
				var rule = chara.SetupRuleNoRolling(hd, breakRuleEffectId, true);
				chara.SetStatusList(rule);
			}
			break;
			
		case Refer.Status.RuleNoSkill:
			if ((chara as StageObject).GetStatus(Refer.Status.RuleNoSkill) == null) {
				var rule = chara.SetupRuleNoSkill(hd, breakRuleEffectId, true);
				chara.SetStatusList(rule);
			}
			break;
			
		case Refer.Status.RuleNoChange:
			if ((chara as StageObject).GetStatus(Refer.Status.RuleNoChange) == null) {
				var rule = chara.SetupRuleNoChange(hd, breakRuleEffectId, true);
				chara.SetStatusList(rule);
			}
			break;
			
		case Refer.Status.RuleNoRun:
			if ((chara as StageObject).GetStatus(Refer.Status.RuleNoRun) == null) {
				var rule = chara.SetupRuleNoRun(hd, breakRuleEffectId, true);
				chara.SetStatusList(rule);
			}
			break;
		}		
	}

	/// <summary>
	/// Uses the same exclusions as GiveRuleAllPlayer: enemies, 2-player buddies and the helper keep
	/// their rules.
	/// </summary>
	public void RemoveRuleAllPlayer(){
		foreach ( Character w in CharacterManager.I.characters ) {
			if (w == null)
				continue;
			if (w.IsEnemy()){
				continue;
			}
			if (CoopManager.I.IsCoop2p) {
				var player = w as Player;
				var excludePlayer = false;
				foreach (var buddy in InGameManager.I.buddyMembers) {
					if (player == buddy)
						excludePlayer = true;
				}
				if (excludePlayer)
					continue;
			}
			if( w == CharacterManager.I.helper )
				continue;
			w.RemoveRuleStatus();
		}
	}
	public void RemoveRuleOnePlayer(Character chara){
		chara.RemoveRuleStatus();
	}
	/// <summary>
	/// Unlike RemoveRuleAllPlayer, this also clears rules on the helper and on buddies;
	/// UpdateRuleStatus uses it when the rule time runs out.
	/// </summary>
	public void RemoveRuleForceAllPlayer() {
		foreach (Character w in CharacterManager.I.characters) {
			if (w == null)
				continue;
			if (w.IsEnemy())
				continue;
			w.RemoveRuleStatus();
		}
	}

	/// <summary>
	/// Returns 0 for an unknown skill id.
	/// </summary>
	public float GetSkillRecast(int actionSkillId)
	{
	    float ret = 0;
		if (ActionSkillTable.Datas.ContainsKey(actionSkillId))
		{
			ret = ActionSkillTable.Datas[actionSkillId].recast;
		}
	    return ret;
	}

	/// <summary>
	/// Returns the fraction of the recast that has passed, from 0 to 1, measured from
	/// AdventureSkillStartTime in scaled time. A 10 s recast started 4 s ago gives 0.4. It returns
	/// -1 when the skill has no recast.
	/// </summary>
	public float GetAdventureSkillRecastPercent(int skillId) {
		var recastTime = GetSkillRecast(skillId);
		if (recastTime <= 0)
			return -1;
		var percent = (Time.time - AdventureSkillStartTime) / recastTime;
		return Mathf.Clamp01(percent);
	}

	/// <summary>
	/// Set by callers when the adventure skill is used; Time.time is compared against it.
	/// </summary>
	public float AdventureSkillStartTime;
	
	/// <summary>
	/// Nothing runs until Start has finished, and the steps then run in this fixed order each
	/// frame.
	/// </summary>
	void Update(){
		if (!isUpdate)
			return;


		// チェイン数が表示対象の場合には経過時間を減算していく
		UpdateChain();

		UpdateItemIcon ();

		UpdateShowDialog();

		UpdateShowDialogEvent();

		UpdateCharacterStatus();

		UpdateRuleStatus();

		UpdateRegenStatus();

		UpdateSpRegenStatus();

		UpdateSubBullet();

		UpdateAutoMode();
	}

	/// <summary>
	/// Restores normal time scale in case auto speed or a dialog left it changed, and releases this
	/// object's loaded resources.
	/// </summary>
	protected override void OnDestroy() {
        if (TimeManager.IsValid())
            TimeManager.I.SetTimeScale(1f);
        if (ResourceManager.IsValid())
        {
            ResourceManager.I.Unload(this);
            Util.GCCollect();
        }
        base.OnDestroy();
	}

    #region フレーム処理
    
    /// <summary>
    /// The UI manager is created before the camera manager, because CreateCameraManager reads the
    /// UI camera from uiManagerObj.
    /// </summary>
    void CreateManagers(){
		CreateCharaIconManager();
		CreateUIManager();
		CreateCameraManager();
		CreateTransitionManager();
		CreatePathFindingManager();
		CreateCharacterManager();
		CreateStageManager();
		
    }
	void CreateUIManager(){
		uiManagerObj = Instantiate( Resources.Load ("Common/Prefabs/UIManager") ) as GameObject;
		uiManagerObj.transform.parent = gameObject.transform;
		uiManagerObj.name = "UIManager";
	}
	
	void CreatePathFindingManager(){
		pathFindingManagerObj = Instantiate( Resources.Load ("Common/Prefabs/PathFindingManager") ) as GameObject;
		pathFindingManagerObj.transform.parent = gameObject.transform;
		pathFindingManagerObj.name = "PathFindingManager";
	}
	
	void CreateCameraManager(){
		cameraManagerObj = Instantiate( Resources.Load ("Common/Prefabs/CameraManager") ) as GameObject;
		cameraManagerObj.transform.parent = gameObject.transform;
		// The field camera set up in the editor becomes the 3D root.
		cameraManagerObj.GetComponent<CameraManager>().root3D = fieldCamera.camera;
		cameraManagerObj.GetComponent<CameraManager>().root2D = uiManagerObj.GetComponent<UIManager>().UICamera.camera;
		cameraManagerObj.name = "CameraManager";
	}
	
	
	void CreateCharacterManager(){
		characterManagerObj = Instantiate( Resources.Load ("Common/Prefabs/CharacterManager") ) as GameObject;
		characterManagerObj.transform.parent = gameObject.transform;
		characterManagerObj.name = "CharacterManager";
		// Init is called right after instantiation so that the character manager is ready before
		// the stage manager is created.
		characterManagerObj.GetComponent<CharacterManager>().Init();
	}
	void CreateCharaIconManager() {
		charaIconManagerObj = Instantiate( Resources.Load ("Common/Prefabs/CharaIconManager") ) as GameObject;
		charaIconManagerObj.transform.parent = gameObject.transform;
		charaIconManagerObj.name = "CharaIconManager";
	}
	
	void CreateStageManager(){
		stageManagerObj = Instantiate( Resources.Load ("Common/Prefabs/StageManager") ) as GameObject;
		stageManagerObj.transform.parent = gameObject.transform;
		// The stage manager gets the field root and camera from this object's serialized fields.
		stageManagerObj.GetComponent<StageManager>().fieldRoot = fieldRoot;
		stageManagerObj.GetComponent<StageManager>().mainCamera = fieldCamera;
		stageManagerObj.name = "StageManager";
	}
	
	void CreateTransitionManager(){
		transitionManagerObj = Instantiate( Resources.Load ("Common/Prefabs/TransitionManager") ) as GameObject;
		transitionManagerObj.transform.parent = gameObject.transform;
		transitionManagerObj.name = "TransitionManager";
		
		// トランジション切り替え
		TransitionManager.TransitionInfo ti = new TransitionManager.TransitionInfo();
		// A time of zero makes the color-out immediate, so the scene starts covered with the hint
		// shown.
		ti.time = 0.0f;
		ti.isShowHint = true;
		transitionManagerObj.GetComponent<TransitionManager>().ColorOut(ti);
	}
	
	/// <summary>
	/// Fades the chain logo as the timer drains and hides the chain when it runs out; a count of 0
	/// or less is not shown.
	/// </summary>
	private void UpdateChain() {
		if (ChainCount <= 0)
			return;

		if (InGameUI == null)
			return;

		if (InGameUI.chainLogo == null)
			return;
		
			// Alpha is the remaining share of ChainTime, so the yellow number fades linearly to
			// zero.
			InGameUI.chainLogo.SetColor(new Color(1f,1f,0f, chainTimer/ChainTime), Color.white);
			chainTimer -= TimeManager.I.DeltaTime3D;
			if(chainTimer<=0.0f){
				// Setting the count back to -1 makes the next CountUpChain start again from 0.
				ChainCount = -1;
				InGameUI.chainLogo.SetupNumber(ChainCount);
			}
	}

	/// <summary>
	/// Pushes the result totals to the counters every frame; the item counter is the sum of the
	/// item, card, ornament and weapon lists.
	/// </summary>
	private void UpdateItemIcon() {
		InGameUI.goldIcon.SetEndValue ( (int)result.gold );
		InGameUI.soulIcon.SetEndValue ( (int)result.soul );
		InGameUI.itemIcon.SetEndValue(result.itemIds.Count + result.cardIds.Count + result.ornamentIds.Count + result.weaponIds.Count );
	}

	// ダイアログクラス、メッセージを保持、任意の数だけ開けるダイアログ設計
	private void UpdateShowDialog() {

		// Waits while any common dialog is open, so queued messages never stack on top of it.
		if (Singleton<UIManager>.I.CommonUI.IsOpenDialog()){
			return;
		}       
		// Nothing happens while a message is showing or the queue is empty.
		if ( isShowDialogOpened || 0 >= showDialogMessages.Count ) {
			return;
		}

		// ダイアログが消えたら、キャラクタ稼働再開
		if(isWaitCharacterMessageDialog){
            // While a cross-fade is running, the characters stay paused and the message stays
            // queued.
            if (Singleton<TransitionManager>.IsValid() && Singleton<TransitionManager>.I.IsCrossFading)
                return;
            if (Singleton<StageManager>.IsValid()){
                StageManagerStatePlaying s = StageManager.I.StateContext.CurrentState as StageManagerStatePlaying;
                if (s != null)
                    s.SetWaitCharacter(false);
                // Restores the characters, stage time and virtual stick that ShowMessageDialog
                // paused during the cross-fade.
                StageManager.I.KeepTime();// ステージ時間動作再開
            }	
			Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp(true);// 仮想パッドを再開
			isWaitCharacterMessageDialog=false;
			
		}

        // 開くフラグを立て、メッセージを表示して、次のメッセージへ
        isShowDialogOpened = true;

	    // Outside co-op the time scale is stopped while the message is open; in co-op the game
	    // keeps running.
	    bool isCoop = CoopManager.IsValid () && CoopManager.I.IsCoop;
	    if (!isCoop) {
            TimeManager.I.StopTimeScale();
        }
        // The callback restores time, removes the shown message from the front of the queue and
        // clears the flag, so the next message opens on a later frame.
        UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, showDialogMessages[0],
            (r) => {
			if (!isCoop) {
                TimeManager.I.ResetTimeScaleFromStop();
            }

            // 0番目削除
            if (0 < showDialogMessages.Count) {
                showDialogMessages.RemoveAt(0);
            }
            
            	isShowDialogOpened = false;
		}, false);
	}
	
	/// <summary>
	/// Works the same way as UpdateShowDialog on the separate event queue and event dialog.
	/// </summary>
	private void UpdateShowDialogEvent() {
		if (Singleton<UIManager>.I.CommonUI.IsOpenDialogEvent()){
			return;
		}
		if ( isShowDialogOpenedEvent || 0 >= showDialogMessagesEvent.Count ) {
			return;
		}
		
		// ダイアログが消えたら、キャラクタ稼働再開
		if(isWaitCharacterMessageDialogEvent){
            if (Singleton<TransitionManager>.IsValid() && Singleton<TransitionManager>.I.IsCrossFading)
                return;
            if (Singleton<StageManager>.IsValid()){
                StageManagerStatePlaying s = StageManager.I.StateContext.CurrentState as StageManagerStatePlaying;
                if (s != null)
                    s.SetWaitCharacter(false);
                StageManager.I.KeepTime();// ステージ時間動作再開
            }	
			Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp(true);// 仮想パッドを再開
			isWaitCharacterMessageDialogEvent=false;
			
		}
		
		// 開くフラグを立て、メッセージを表示して、次のメッセージへ
		isShowDialogOpenedEvent = true;

		bool isCoop = CoopManager.IsValid () && CoopManager.I.IsCoop;
		if (!isCoop) {
			TimeManager.I.StopTimeScale();
		}
		UIManager.I.CommonUI.OpenDialogEvent(Dialog.Type.OK, showDialogMessagesEvent[0],
			              (r) => {
			if (!isCoop) {
				TimeManager.I.ResetTimeScaleFromStop();
			}
			
			// 0番目削除
			if (0 < showDialogMessagesEvent.Count) {
				showDialogMessagesEvent.RemoveAt(0);
			}
			
			isShowDialogOpenedEvent = false;
		});
	}

	/// <summary>
	/// Each hit adds one to the chain, shows the new number, refills the 5 s timer and raises
	/// MaxChainNum in result when the new count beats it.
	/// </summary>
	public void CountUpChain() {
		if (InGameUI == null)
			return;

		if (InGameUI.chainLogo == null)
			return;

		ChainCount++;
		InGameUI.chainLogo.SetupNumber(ChainCount);
		chainTimer = ChainTime;

		if (ChainCount > Singleton<InGameManager>.I.result.MaxChainNum)
			Singleton<InGameManager>.I.result.MaxChainNum = ChainCount;
	}

	/// <summary>
	/// Ticks the party regen, party SP regen, orchestra buff and status barrier statuses on every
	/// character each frame, whatever their own update state is.
	/// </summary>
	public void UpdateCharacterStatus() {
        foreach (var w in CharacterManager.I.characters) {
            if (w == null)
                continue;
            var partyRegen = (w as StageObject).GetStatus(Refer.Status.PartyRegen) as CharacterStatusPartyRegen;
            if (partyRegen != null) {
                partyRegen.UpdatePartyRegen();
            }

            var partySpRegen = (w as StageObject).GetStatus(Refer.Status.PartySPRegen) as CharacterStatusSpPartyRegen;
            if (partySpRegen != null) {
                partySpRegen.UpdatePartyRegen();
            }

            // オーケストラのバフを常時で評価
            var orchestra = (w as StageObject).GetStatus(Refer.Status.OrchestraBuff) as CharacterStatusOrchestraBuff;
            if (orchestra != null) {
                orchestra.UpdateAlways();
            }

            // ステータスバリアの時間限定ステータスを常時で評価
            var barrier = (w as StageObject).GetStatus(Refer.Status.StatusBarrier) as CharacterStatusStatusBarrier;
            if (barrier != null) {
                barrier.UpdateAlways();
            }
        }
	}

	// リジェネーション
	private void UpdateRegenStatus() {
		// Runs only while regen time remains; the while loop catches up on missed ticks, so with a
		// 0.5 s interval a 1.2 s frame heals twice and carries 0.2 s forward.
		if( RegenRestTime > 0 ) {
			RegenRestTime -= TimeManager.I.DeltaTime3D;
			RegenTimer += TimeManager.I.DeltaTime3D;
			
			while( RegenTimer >= RegenSpaceTimer ) {
				if( CharacterManager.I.myChara != null ) {
					CharacterManager.I.myChara.RegenHeal( RegenHeal, false );
				}
				// Subtracting, rather than resetting, keeps the leftover time so the heal rhythm
				// does not drift.
				RegenTimer -= RegenSpaceTimer;
			}
		}
	}
	// SPリジェネーション
	private void UpdateSpRegenStatus() {
		// The SP version of UpdateRegenStatus, with the same catch-up loop.
		if( SpRegenRestTime > 0 ) {
			SpRegenRestTime -= TimeManager.I.DeltaTime3D;
			SpRegenTimer += TimeManager.I.DeltaTime3D;
			while( SpRegenTimer >= SpRegenSpaceTimer ) {
				if( CharacterManager.I.myChara != null ) {
					CharacterManager.I.myChara.SpRegenHeal( SpRegenHeal, false );
				}
				SpRegenTimer -= SpRegenSpaceTimer;
			}
		}
	}

	/// <summary>
	/// Saves the main bullet's position and rotation as values when it is created, so delayed sub
	/// bullets fire from where the main bullet was at that moment. startTransform stays a live
	/// reference.
	/// </summary>
	protected class ShootSubBulletInfo
	{
		public float waitTime;
		public int shootCount;

		public StageObject shooter;
		public int attackId;
		public Vector3 position;
		public Quaternion rotate;
		public Transform startTransform;
		public int skillId;
		public float skillDamageUpRate;
		public float actionUpRateToTheEnd;
		public int attackBoostValue;
		public GlobalDataManager.ProjectileWeapon.Bullet bulletInfo;

		public ShootSubBulletInfo(StageObject shooter, BulletController mainBullet, GlobalDataManager.ProjectileWeapon.Bullet bulletInfo)
		{
			waitTime = bulletInfo.WaitTime;
			shootCount = 0;

			this.shooter = shooter;
			attackId = mainBullet.AttackId;
			position = mainBullet.myTransform.position;
			rotate = mainBullet.myTransform.rotation;
			startTransform = mainBullet.myTransform;
			skillId = mainBullet.SkillId;
			skillDamageUpRate = mainBullet.skillDamageUpRate;
			actionUpRateToTheEnd = mainBullet.ActionUpRateToTheEnd;
			attackBoostValue = mainBullet.AttackBoostValue;
			this.bulletInfo = bulletInfo;

		}
	}
	/// <summary>
	/// Pending sub bullet salvos; UpdateSubBullet advances them each frame.
	/// </summary>
	protected List<ShootSubBulletInfo> subBulletInfos = new List<ShootSubBulletInfo>();

	/// <summary>
	/// The first shot fires after WaitTime, then one more every Interval until Count shots; with
	/// WaitTime 0.2, Interval 0.1 and Count 3, shots fire at about 0.2, 0.3 and 0.4 s.
	/// </summary>
	private void UpdateSubBullet()
	{
		foreach (var info in subBulletInfos)
		{
			info.waitTime -= TimeManager.I.DeltaTime3D;
			if (0.0f >= info.waitTime)
			{
				ShootSubBullet(info);
				info.shootCount++;

				info.waitTime = info.bulletInfo.Interval;
			}
		}
		// Finished salvos are removed after the loop, because a foreach cannot change the list it
		// is walking.
		subBulletInfos.RemoveAll(o => o.bulletInfo.Count <= o.shootCount);

	}
	public void ClearSubBullet()
	{
		subBulletInfos.Clear();
	}
	
	/// <summary>
	/// Queues a salvo for UpdateSubBullet; a null shooter, bullet or bullet info is ignored.
	/// </summary>
	public void ShootSubBulletAll(StageObject shooter, BulletController mainBullet, GlobalDataManager.ProjectileWeapon.Bullet bulletInfo)
	{
		if (null == shooter) return;
		if (null == mainBullet ) return;
		if (bulletInfo == null) return;

		subBulletInfos.Add(new ShootSubBulletInfo(shooter,mainBullet, bulletInfo));

	}
	/// <summary>
	/// Fires one sub bullet right away instead of queueing a salvo.
	/// </summary>
	public void ShootSubBulletInstant(StageObject shooter, BulletController mainBullet, GlobalDataManager.ProjectileWeapon.Bullet bulletInfo)
	{
		if (null == shooter) return;
		if (null == mainBullet ) return;
		if( bulletInfo == null ) return;
		
		ShootSubBullet(new ShootSubBulletInfo(shooter,mainBullet, bulletInfo));
	}
	/// <summary>
	/// Looks up the projectile and the hit data, fires through the shooter, and copies the main
	/// bullet's skill and boost values onto the new bullet and its collision.
	/// </summary>
	private void ShootSubBullet(ShootSubBulletInfo info)
	{
		if (info == null) return;
		
		// A bullet id with no projectile entry fires nothing.
		var projectile = Singleton<GlobalDataManager>.I.projectileWeapons.Find(o => o.burretId == info.bulletInfo.BulletId);
		
		if (projectile == null)
			return;
		AttackTable.Data atk = AttackTable.Datas[info.attackId];
		// An AttackNo beyond the attack's hit list also fires nothing.
		if (atk.hitDatas.Count <= info.bulletInfo.AttackNo)
			return;
		AttackTable.HitData hitData =atk.hitDatas[info.bulletInfo.AttackNo];
		
		// The offset is added in world space, and the extra Rotate is a yaw applied after the
		// saved rotation.
		var bullet = info.shooter.Shoot(hitData, info.bulletInfo.BulletId, info.bulletInfo.Speed,
		                                info.position + info.bulletInfo.Offset,
		                                info.rotate * Quaternion.Euler(0f, info.bulletInfo.Rotate, 0f),
		                                info.shooter.AttackValue, info.shooter.Hit, info.startTransform, false);
		if (null != bullet)
		{
			bullet.SkillId = info.skillId;
			bullet.ActionUpRateToTheEnd = info.actionUpRateToTheEnd;
			bullet.skillDamageUpRate = info.skillDamageUpRate;
			bullet.AttackBoostValue = info.attackBoostValue;
			bullet.OffsetOrderId = info.bulletInfo.AttackNo;
			// The collision's attack value is the shooter's attack plus the boost copied from the
			// main bullet.
			bullet.SetupShootAttackCollision(info.shooter ,(float)projectile.lifeTime, hitData, info.shooter.AttackValue + bullet.AttackBoostValue, info.shooter.Hit);
			var attackcollision = bullet.GetComponent<AttackCollision>();
			if (null != attackcollision)
			{
				attackcollision.attack.ActionUpRateToTheEnd = bullet.ActionUpRateToTheEnd;
				attackcollision.attack.SkillDamageUpRate = bullet.skillDamageUpRate;
			}
		}
	}
	
	/// <summary>
	/// When the limited rule time reaches zero, rules are removed from all allies, including the
	/// helper, and the limit is switched off.
	/// </summary>
	private void UpdateRuleStatus(){
		if(IsHaveRuleLimit){
			if( RuleRestTime > 0 ) {
				RuleRestTime -= TimeManager.I.DeltaTime3D;
			}
			if( RuleRestTime <= 0 ) {
				RemoveRuleForceAllPlayer();
				IsHaveRuleLimit = false;
			}
		}
	}

	/// <summary>
	/// The in-game UI prefab goes under the UI parent. The virtual stick is taken from the common
	/// UI, and the cut-in from the new prefab.
	/// </summary>
	public void CreateInGameUI(){
		GameObject inGameUIObj = null;

		inGameUIObj = Instantiate( Resources.Load ("UI/Prefabs/UI_InGame" ) ) as GameObject;
		inGameUIObj.transform.parent = Singleton<UIManager>.I.UIParent.transform;
		inGameUIObj.transform.localScale = Vector3.one;

		// インゲーム起動時 バーチャルパッドの取得
		virtualStick = Singleton<UIManager>.I.CommonUI.GetComponentInChildren<VirtualStick>();
		// インゲーム起動時 カットインの取得
		cutin = inGameUIObj.GetComponentInChildren<CutIn>();
		InGameUI = inGameUIObj.GetComponent<UI_InGame>();
		InGameUI.SetupPlayerInfos ();
		InGameUI.ResetPosition();
	}
		
	/// <summary>
	/// Attaches players to the UI slots before positioning the UI for the current slot.
	/// </summary>
	public void SetupPlayersUI() {
		SetupPlayerSlot ();
		InGameUI.SetupTransforms( InGameUI.GetUISlotNo(CurrentCharacterSlotNo) );
	}

	// プレイヤー配置処理
	void SetupPlayerSlot(){
		// In 2-player co-op the UI shows the local party and puts the other client's leader in the
		// helper frame; in single play it shows the players array directly.
		if (CoopManager.I.IsCoop2p)
		{
			for (int i = 0; i < HandUnitsMax; i++)
			{
				if (partyMembers.Count > i) {
					InGameUI.playerInfos[i].AttachPlayer(partyMembers[i]);
				} else {
					InGameUI.playerInfos[i].AttachPlayer(null);
				}
			}
			// Needs at least one buddy, so 2-player co-op expects the other client's units to have
			// been spawned.
			InGameUI.uiInGameHelper.AttachPlayer(buddyMembers[0]);
		}
		else
		{
			for (int i = 0; i < HandUnitsMax; i++) {
				InGameUI.playerInfos[i].AttachPlayer(players[i]);	
			}

			InGameUI.uiInGameHelper.AttachPlayer(players[HelperSlotNo]);	
		}
	}
	
	/// <summary>
	/// Optional settings for AppearPlayer; noDamageTimer becomes the appearing character's
	/// no-damage time.
	/// </summary>
	public class AppearPlayerInfo
	{
		public float noDamageTimer;
	}

	// 個々で拾うアイテムを指定する
	public void CatchItem (Item item){
		// Gold and soul are added to result with the leader skill bonus. Cards, weapons, ornaments
		// and items are appended by id. SP and HP pickups heal instead of counting toward result.
		switch (item.type) {
		case Refer.ItemType.Gold:
			// The bonus is truncated: 100 gold with a 0.15 rate adds 100 + 15, and 10 gold adds 10
			// + 1.
			result.gold += ( item.num + (int)(item.num * InGameLeaderSkill.GoldUpRate) ); // リザルトに渡す用のデータ
			Singleton<SoundManager>.I.Play (SoundManager.SE.gold,false);// 獲得音再生
			break;
		case Refer.ItemType.Soul:
			result.soul += ( item.num + (int)(item.num * InGameLeaderSkill.SoulUpRate) ); // リザルトに渡す用のデータ
			Singleton<SoundManager>.I.Play (SoundManager.SE.get1,false);// 獲得音再生
			break;
		// Cards and ornaments are recorded with no sound and no log.
		case Refer.ItemType.Card:
			result.cardIds.Add (item.id); // リザルトに渡す用のデータ
			break;
		case Refer.ItemType.Weapon: 
			AddItemGetLog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COMMON_WEAPON));
			result.weaponIds.Add (item.id); // リザルトに渡す用のデータ
			Singleton<SoundManager>.I.Play (SoundManager.SE.get2,false);// 獲得音再生
			break;
		case Refer.ItemType.TownDecoration:
			result.ornamentIds.Add (item.id); // リザルトに渡す用のデータ
			break;
		case Refer.ItemType.Item: 
			// The rune log line appears only when IsRenderingAll is set, but the item is recorded
			// either way.
			if(GlobalDataManager.I.m_Config.IsRenderingAll) {
				AddItemGetLog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COMMON_RUNE));
			}
			result.itemIds.Add (item.id); // リザルトに渡す用のデータ
			Singleton<SoundManager>.I.Play (SoundManager.SE.lune_get,false);// 獲得音再生
			break; 
		case Refer.ItemType.Sp:
			CureSp( item.num, item.target );
			break;
		case Refer.ItemType.Hp:
			CatchHp(item.num);
			break;
		}
	}
	
	// 捕捉されたらHP回復
	private void CatchHp( int hp ) {
		// Builds heal data from the controlled character's heal bonuses and applies it to that
		// character and to the helper.
		if (CharacterManager.I.myChara == null) {
			return;
		}

		// ダメージ計算に使うデータを作成
		AttackTable.HitData atkD = new AttackTable.HitData();
		atkD.value = hp;
		atkD.target = 2;
		atkD.type = 0;
		float healUpRate = Singleton<CharacterManager>.I.myChara.GetHealUpRate ();
		int healUpValue = Singleton<CharacterManager>.I.myChara.GetHealUpValue ();
		HealData data = new HealData (hp, atkD, 0, true,healUpRate,healUpValue);
		if (CharacterManager.I.myChara != null) {
			CharacterManager.I.myChara.Heal (data, true, true);
		}
		// The helper gets the same heal data, so it benefits from the controlled character's
		// heal-up rate.
		if (CharacterManager.I.helper != null) {
			CharacterManager.I.helper.Heal (data);
		}
		Singleton<SoundManager>.I.Play(SoundManager.SE.recover,false);
	}
	
	// クエスト失敗処理
	public void FailedQuest( bool isFailed ) {

		// Discards the in-game save key and hides the UI before anything else, so the failed run
		// cannot be resumed.
		GlobalDataManager.I.SaveAndClearInGameKey();// クエスト離脱、キャッシュ破棄
		Singleton<InGameManager>.I.InGameUI.gameObject.SetActive (false);// インゲームUI(バーチャルパッド含)非表示
		float fadeOutDuration = 0f;
		TimeManager.I.SetTimeScale (1f);
		// Scenario quests go straight back to the area with no logo or fade.
		if (IsScenario){
			SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
			return;
		}else{
			fadeOutDuration = 2f;
		}
		Singleton<InGameManager>.I.SetupLogo(LogoType.MissionFailed);
		
		SoundManager.I.Play(SoundManager.JINGLE.Missionfaild, false);// ミッション失敗


		// All cleanup and scene changes happen in the fade-out callback, after the failure logo
		// and jingle have played.
		Singleton<TransitionManager>.I.FadeOut (fadeOutDuration, 3f, null, () => {
			StageManager.I.Cleanup(true);
			CharacterManager.I.CleanupAllCharacter();// クエスト出撃画面へ戻る/リザルト画面へ進む
			// In co-op the match is stopped first, then a 2-player single game returns to the area
			// and other co-op games return to the portal.
			if (CoopManager.I.IsCoop) {
				CoopManager.I.StopMatch(() => {
					if (CoopManager.I.gameType == CoopManager.GameType.Single2p) 
						SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
					else
						SceneManager.ChangeOutGame(OutGameManager.Scene.Portal);
				});
			}
			else {
				var hint = new Message.Common_msg[] {
					Message.Common_msg.HINT_61,
					Message.Common_msg.HINT_62,
					Message.Common_msg.HINT_63,
					Message.Common_msg.HINT_64,
				};
				// Cycles through the four hints across failures: a saved counter of 5 shows index
				// 1 and stores 2 for the next time.
				var hintIndex = GlobalDataManager.I.m_CommonSaveData.showParam.questFailedHint % hint.Length;
				GlobalDataManager.I.m_CommonSaveData.showParam.questFailedHint = (GlobalDataManager.I.m_CommonSaveData.showParam.questFailedHint + 1) % hint.Length;

				var msg = hint[hintIndex];

				// Waits 0.25 s of real time, so the move still happens if the time scale is
				// stopped.
				var act = new Action<Dialog.Result>(r => {
					StartCoroutine(WaitForSecondsIgnoreTimeScale(0.25f, () => {
						// ネットDLモードかつクエスト時間切れでリトライによりOnlineModeがTrueになることがある
						if (NetworkManager.I.m_IsOnlineMode)
						{
							if (CoopManager.I.gameType == CoopManager.GameType.Single2p)
								SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
							else
								SceneManager.ChangeOutGame(OutGameManager.Scene.Portal); 
						}
						else if (GlobalDataManager.I.isExploreQuest)
							SceneManager.ChangeOutGame(OutGameManager.Scene.Explore);
						else
							SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
					}));
				});

				// チュートリアル中はヒントを表示
				if (GlobalDataManager.I.m_Tutorial.IsTutorial()) {
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(msg), act);
				}
				// クルセイド・もしくはEpicの途中で戻る
				else if (!IsCrusade && isFailed != false) {					
					// Shows the defeated dialog only for non-crusade quests failed with isFailed
					// true.
					Singleton<UIManager>.I.CommonUI.OpenDefeatedDialog(act);
				}
				else {
					// Otherwise the scene changes without any dialog.
					act(Dialog.Result.Yes);
				}
			}
		});
	}
	
	/// <summary>
	/// Counts real time since startup, so it keeps working while the time scale is 0.
	/// </summary>
	private IEnumerator WaitForSecondsIgnoreTimeScale(float pauseTime, Action onComplete) {
		float pauseFinishTime = Time.realtimeSinceStartup + pauseTime;
		while (Time.realtimeSinceStartup < pauseFinishTime) {
			yield return new WaitForEndOfFrame();
		}
		if (onComplete != null)
			onComplete();
	}

	/// <summary>
	/// リーダースキルを設定
	/// </summary>
	private void SetupLeaderSkill() {
		// The coop leader ids are cleared first, so they stay 0 unless the coop branch finds a
		// host card.
		Singleton<InGameManager>.I.CoopLeaderSkillId = 0;
		Singleton<InGameManager>.I.CoopLeaderSkillCardId = 0;
		if (CoopManager.I.IsCoop == false)
		{
			// slot=0の一番後衛のキャラのリーダースキルを採用する
			var masterCard = GlobalDataManager.I.m_Player.CurrentDeck.HandUnits[0].Card;
			// An lsId of -1 means the first hand unit's card has no leader skill.
			if (masterCard.lsId != -1)
				InGameLeaderSkill.SetupMyLeaderSkill(new LeaderSkill(masterCard.lsId, masterCard.name, masterCard.desc, masterCard.lsNum1, masterCard.lsNum2, masterCard.lsNum3, masterCard.lsNum4));
            if (GlobalDataManager.I.m_HelperInfo != null) {
                // The helper's leader skill applies only when the helper is followed or when
                // ForceLeaderSkill is set.
                if (GlobalDataManager.I.m_HelperInfo.following || GlobalDataManager.I.m_HelperInfo.ForceLeaderSkill) {
				    if (GlobalDataManager.I.m_Helper != null ) {
					    var friendCard = GlobalDataManager.I.m_Helper.Card;
					    if (friendCard.lsId != -1)
							InGameLeaderSkill.SetupFriendLeaderSkill(new LeaderSkill(friendCard.lsId, friendCard.name, friendCard.desc, friendCard.lsNum1, friendCard.lsNum2, friendCard.lsNum3, friendCard.lsNum4));
				    }
                }
            }
        }
		// 協力：リーダースキル有効なのでその処理
		else if (GlobalDataManager.I.m_Player.info.IsCoopLeaderSkill)
		{
			// In co-op with shared leader skills, the host's equipped card is searched for among
			// the lobby slots and its skill is applied as the friend skill.
			var hostId = CoopManager.I.RoomInfo.userLobby.hostUserId;
			
			var masterCard = (CardModel.Param)null;
			foreach (var userSlot in CoopManager.I.RoomInfo.userLobby.slotInfos) {
				var user = userSlot.userInfo;
				if (user == null)
					continue;
				if (hostId != user.userId)
					continue;
				// In 2-player co-op the host's first equipment names its leading card among its
				// cards; otherwise the single card must match the equipment.
				if (CoopManager.I.IsCoop2p) {
					var ucid = user.equipments[0].ucid;
					foreach (var card in user.cards)
						if (card.ucId == ucid)
						{
							masterCard = card;
							break;
						}
				}
				else {
					var ucid = user.equipment.ucid;
					if (user.card.ucId == ucid)
						masterCard = user.card;
				}
			}
			// The coop ids are recorded only when the host card exists and has a leader skill.
			if (masterCard != null)
			{
				if (masterCard.lsId != -1)
				{
					InGameLeaderSkill.SetupFriendLeaderSkill(
						new LeaderSkill(masterCard.lsId, masterCard.name, masterCard.desc, masterCard.lsNum1, masterCard.lsNum2, masterCard.lsNum3, masterCard.lsNum4));
					InGameManager.I.CoopLeaderSkillId = masterCard.lsId;
					InGameManager.I.CoopLeaderSkillCardId = masterCard.cardId;
				}
			}
		}
	}

	// StageData 要素取得用
	public List<Enemy> GetEnemyDatasFromGroup (int stageId, int groupId) {

		// Throws when the stage id is not in stages; a groupId of -1 returns every enemy of the
		// stage.
		Stage _stages = stages [stageId];

		List<Enemy> enemyTable = new List<Enemy>();

		foreach(Enemy enemy in _stages.enemies) {
			if (groupId != -1 && enemy.data.group != groupId)
				continue;
			enemyTable.Add(enemy);
		}
		return enemyTable;
	}


    /// <summary>
    /// Draws the remaining time as remainingTime minus nowTime, so 60 and 15 show 45; a negative
    /// nowTime shows 0.
    /// </summary>
    public void DrawRemainingTime(float nowTime, float remainingTime)
    {
		// Skipped while a message dialog is pausing the characters, because ShowMessageDialog hid
		// the time display.
		if ( isWaitCharacterMessageDialog ) // 本来非表示中であるものを表示制御しない
			return;
		
        float time = 0f;
        if (nowTime >= 0)
        {
            time = remainingTime - nowTime;
        }
		
		// 塔攻略かタイムアタックかノーマルクエストかで専用の残量描画に切り分ける
		if (IsTimeAttack){
			// Once the mission has ended, time-attack and tower quests fall back to the plain
			// finished display.
			if (InGameManager.I.IsMissionFinished ())
				InGameUI.DrawRemainingTime (time, true);
			else
				InGameUI.DrawRemainingTime_TimeAttack(time);
		}else if (IsTowerAttack){
			if (InGameManager.I.IsMissionFinished ())
				InGameUI.DrawRemainingTime(time, true);
			else
			{
				var FloorLevel = TowerAttackFloorLevel;
				InGameUI.DrawRemaining_TowerAttack(time, FloorLevel);		
			}
		}else{
			InGameUI.DrawRemainingTime(time, false);
		}
    }

    // 自分のキャラクターをポップさせる
    private Character PopUserPlayer(UnitModel.Param unit, Transform startTransform, bool isTouchWarpBox)
    {
        // Spawns the locally controlled character with a UserController wired to the virtual
        // stick. After a warp box touch, the character is placed behind the box and turned around.
        var position = startTransform.position;
        var rotation = startTransform.rotation;
        if (isTouchWarpBox)
        {
            // The offset is the box's depth plus 0.42, so a box with z scale 1 puts the character
            // 1.42 units behind its center.
            position += ((-startTransform.forward).normalized) * (startTransform.localScale.z + 0.42f); // ボックスの幅＋キャラ１人の幅
            rotation *= Quaternion.Euler(0f, 180f, 0f);
        }

        CharacterManager.I.myChara = CharacterManager.I.PopUserPlayer<UserController>(unit, position, rotation);
		
        var controller = (UserController)CharacterManager.I.myChara.controller;
		// The controller is cast to UserController because it was spawned with that type just
		// above.
		controller.virtualStick = Singleton<InGameManager>.I.virtualStick;
		
		
		// 協力プレイ
		if (CoopManager.I.IsCoop)
		{
			// In co-op the local character is the original copy and sends its position every 3
			// seconds.
			CharacterManager.I.myChara.CoopMode = StageObject.CoopModeType.ORIGINAL;
			
			// 送信クラスを制御データにくっつける
			var emitter = CharacterManager.I.myChara.gameObject.AddComponent<SyncPositionEventEmitter>();
			emitter.EmissionInterval = 3f;// 送信間隔
		}

        return CharacterManager.I.myChara;
    }

    // ネットワーク通信経由のキャラクタークリエイト
    private Character PopNetworkPlayer(UnitModel.Param unit, Transform startTransform)
    {
        var position = startTransform.position;
        var rotation = startTransform.rotation;

        // Remote players are puppets driven over the network; a new StateContext is set before
        // Idle, which needs it.
        var character = CharacterManager.I.PopUserPlayer<NetworkController>(unit, position, rotation);
        character.StateContext = new StateContext<Character>(); // 状態管理が無いと怒られるので
        character.Idle(false);

		character.CoopMode = StageObject.CoopModeType.PUPPET;

        return character;
    }

    // AIで動くキャラクタークリエイト
    private Character PopAIPlayer(UnitModel.Param unit, Transform startTransform)
    {
        var position = startTransform.position;
        var rotation = startTransform.rotation;

        var character = CharacterManager.I.PopAIPlayer(unit, position, rotation);

        return character;
    }
    
    /// <summary>
    /// Spawns an AI-driven body that still counts as an original co-op copy and sends its position;
    /// 2-player co-op uses it for the local client's non-leading units.
    /// </summary>
    private Character PopReservePlayer(UnitModel.Param unit, Transform startTransform)
    {
        var position = startTransform.position;
        var rotation = startTransform.rotation;
		
        var character = CharacterManager.I.PopAIPlayer(unit, position, rotation);
		character.CoopMode = StageObject.CoopModeType.ORIGINAL;
		
		var emitter = character.gameObject.AddComponent<SyncPositionEventEmitter>();
		emitter.EmissionInterval = 3f;// 送信間隔
		
		return character;
    }
    
    /// <summary>
    /// Spawns the players for the current mode. It then gives each friend with a controller the
    /// full friends list and records each friend's base data in playerDatas.
    /// </summary>
    public IEnumerator PopAsyncPlayers(Transform startTransform, bool isTouchWarpBox)
    {
        if (CoopManager.I.IsCoop4)
        {
            yield return StartCoroutine(PopCoop4Players(startTransform, isTouchWarpBox));
        }
        else if (CoopManager.I.IsCoop2p)
        {
            yield return StartCoroutine(PopCoop2pPlayers(startTransform, isTouchWarpBox));
        }
        else
        {
            yield return StartCoroutine(PopSinglePlayers(startTransform, isTouchWarpBox));
        }

		for(int i=0; i<friends.Count; ++i) {
			if( friends[i].GetComponent<ControllerBase>() != null ) {
				friends[i].GetComponent<ControllerBase>().SetFriends( friends );
			}
		}

        foreach (var friend in this.friends)
        {
            playerDatas.Add(friend.baseData);
        }
    }

	// ４人協力
	IEnumerator PopCoop4Players(Transform defaultStartTransform, bool isTouchWarpBox) {

		// 自分のスロットを格納するための参照
		Character p = null;

		// ネットワーク通信成立後にはプレイヤーIDが取得されている
		var myAccessId = CoopManager.I.GetLocalAccessId();
		
		// ポップする位置のオーバーライド
		var initialPositions = GlobalDataManager.I.m_CurrentGeneratedQuest.initPos;

		// 出現させるAIのリスト
		var aiPlayerList = new List<Character>();
		
		// 通信が切断された場所とか CoopManager の SlotList で情報を纏めるといいわ
		var defaultPosition = defaultStartTransform.position;
		// Transform is a reference type, so the per-slot writes below move the caller's start
		// transform itself; each slot resets it from these saved values, and the loop end restores
		// them.
		var defaultRotation = defaultStartTransform.rotation;
		for (int index=0; index<HandUnitsMax; ++index) {
			
			// Slots that are not APPLIED are skipped and leave their players entry null.
			if (CoopManager.I.SlotList[index].status != RoomModel.SlotInfo.Status.APPLIED)
				continue;
			
			var startTransform = defaultStartTransform;
			startTransform.position = defaultPosition;
			startTransform.rotation = defaultRotation;
			var isApplyOffset = true;
			// Slot 0 never uses a quest start position; other slots use one when the quest lists
			// their index.
			if (initialPositions != null && index != 0) {
				var ret = initialPositions.Find(pos => pos.slotIndex == index);
				if (ret != null) {
					startTransform.position = ret.StartPosition;
					startTransform.rotation = Quaternion.Euler(new Vector3(0, ret.rotateY, 0));
					isApplyOffset = false;
				}
			}

			// プレイヤーの初期化に必要な情報を取得
			var info = CoopManager.I.SlotList[index].clientInfo;
			var unit = info.UnitParam;
			
			// Each unit gets the town bonus parameters of its own user.
			var town = GetTownParam(info.userId);
			unit.UserTownParam = town;
			
			// プレイヤーの初期化
			// スロットのパラメータから、アクセスIDを取得して通信経由か判定するのに使うぜ
			if (info.accessId == myAccessId) {
				// The local client's slot becomes the controlled character; connected remote slots
				// become puppets; slots whose client has left become local AI that follows the
				// controlled character.
				p = PopUserPlayer(unit, startTransform, isTouchWarpBox);
			}
			else if (info.status != CoopManager.ClientStatus.LEAVE) {
				p = PopNetworkPlayer(unit, startTransform);
			}
			else {
				// The AI controller is set up before it is assigned to p.controller.
				p = PopAIPlayer(unit, startTransform);
				var ai = p.gameObject.AddComponent<FriendAIController>();
				ai.SetupAIController(p.EquipWeapon.type);// 参照取る前に実効するやつ
				p.controller = ai;
                p.CoopMode = StageObject.CoopModeType.STANDALONE;
                aiPlayerList.Add(p);
			}

            friends.Add(p);
			// Appends the one-based slot number to the object name, so slot 0 becomes name + "1".
			p.name += (index + 1);
			
			// プレイヤー参照の解決
			players[index] = p as Player;
			// In 4-player co-op the players index equals the lobby slot index.
			players[index].PlayerSlotNo = index;
			players[index].SetupName(info.userName);
			if (isApplyOffset) {
				// The offset is rotated by the start rotation, so slot 2 stands 1.5 units to the
				// start's right.
				players[index].transform.position += startTransform.rotation * coopPlayerPopOffsets[index];
			}
			yield return null;
		}

		// Restores the shared start transform that the loop moved.
		defaultStartTransform.position = defaultPosition;
		defaultStartTransform.rotation = defaultRotation;

        foreach (var aiPlayer in aiPlayerList)
        {
            var ai = aiPlayer.gameObject.GetComponent<FriendAIController>();
            ai.SetLeaderCharacter(CharacterManager.I.myChara);
        }
	}
	
    // ２人協力
    IEnumerator PopCoop2pPlayers(Transform defaultStartTransform, bool isTouchWarpBox)
    {
        // 自分のスロットを格納するための参照
        Character p = null;

        // ネットワーク通信成立後にはプレイヤーIDが取得されている
        var myAccessId = CoopManager.I.GetLocalAccessId();

        // ポップする位置のオーバーライド
        var initialPositions = GlobalDataManager.I.m_CurrentGeneratedQuest.initPos;

        // 出現させるAIのリスト
        var aiPlayerList = new List<Character>();

        // 通信が切断された場所とか CoopManager の SlotList で情報を纏めるといいわ
        var index = 0;
        // The same shared-transform handling as PopCoop4Players: each client resets the start
        // transform and the loop end restores it.
        var defaultPosition = defaultStartTransform.position;
        var defaultRotation = defaultStartTransform.rotation;
        for (var i = 0; i < HandUnitsMax; i++)
        {
            // index counts spawned units across clients, while i is the lobby slot.
            if (CoopManager.I.SlotList[i].status != RoomModel.SlotInfo.Status.APPLIED)
                continue;

            var startTransform = defaultStartTransform;
            startTransform.position = defaultPosition;
            startTransform.rotation = defaultRotation;
            var isApplyOffset = true;
            if (initialPositions != null && i != 0)
            {
                var ret = initialPositions.Find(pos => pos.slotIndex == i);
                if (ret != null)
                {
                    startTransform.position = ret.StartPosition;
                    startTransform.rotation = Quaternion.Euler(new Vector3(0, ret.rotateY, 0));
                    isApplyOffset = false;
                }
            }

            // プレイヤーの初期化に必要な情報を取得
            var info = CoopManager.I.SlotList[i].clientInfo;
            var town = GetTownParam(info.userId);
            
            // Units of every slot after the first get the second pop offset.
            var isHelperPosition = i > 0;
            var handUnits = info.UnitParams;
            for (int j = 0; j < handUnits.Length; j++)
            {
                // At most four units are taken from each client.
                if (j == HandUnitsMax) break;
                var unit = handUnits[j];
                unit.UserTownParam = town;
                
                // プレイヤーの初期化
                // スロットのパラメータから、アクセスIDを取得して通信経由か判定するのに使うぜ
                if (info.accessId == myAccessId)
                {
                    // The local client's first unit becomes the controlled character and sets
                    // CurrentCharacterSlotNo; its other units spawn hidden as reserves.
                    if (j == 0)
                    {
                        p = PopUserPlayer(unit, startTransform, isTouchWarpBox);
                        CurrentCharacterSlotNo = index;
                    }
                    else 
                    {
                        p = PopReservePlayer(unit, startTransform);
                        p.gameObject.SetActive(false);
                    }
                    // partyMembers holds only the local client's units, in spawn order.
                    partyMembers.Add(p as Player);
                }
                else
                {
                    if (info.status != CoopManager.ClientStatus.LEAVE)
                    {
                        p = PopNetworkPlayer(unit, startTransform);
                    }
                    else
                    {
                        p = PopAIPlayer(unit, startTransform);
                        var ai = p.gameObject.AddComponent<FriendAIController>();
                        ai.SetupAIController(p.EquipWeapon.type); // 参照取る前に実効するやつ
                        p.controller = ai;
                        p.CoopMode = StageObject.CoopModeType.STANDALONE;
                        aiPlayerList.Add(p);
                    }
                    // Only the remote client's first unit is shown, and its players index is
                    // stored in buddyPlayerSlotNo.
                    var isLeader = j == 0;
                    p.gameObject.SetActive(isLeader);
                    if (isLeader)
                    {
                        CoopManager.I.buddyPlayerSlotNo = index;

                    }
                    buddyMembers.Add(p as Player);
                }
                
                friends.Add(p);
                // Slots are numbered in order across clients: a host with 3 units fills 0 to 2 and
                // a guest with 2 fills 3 and 4; two clients of four units fill all eight slots of
                // players.
                players[index] = p as Player;
                p.name += (index + 1);

                players[index].PlayerSlotNo = index;
                players[index].SetupName(info.userName);
                if (isApplyOffset)
                {
                    var idx = isHelperPosition ? 1 : 0;
                    p.transform.position += startTransform.rotation * coop2pPlayerPopOffsets[idx];
                }
                index++;
                yield return null;
            }

            // Yields once more after each client's units.
            yield return null;
        }

        defaultStartTransform.position = defaultPosition;
        defaultStartTransform.rotation = defaultRotation;

        foreach (var aiPlayer in aiPlayerList)
        {
            var ai = aiPlayer.gameObject.GetComponent<FriendAIController>();
            // Left-behind AI follows the local party's first member.
            ai.SetLeaderCharacter(partyMembers[0]);
        }
    }

    IEnumerator PopSinglePlayers(Transform startTransform, bool isTouchWarpBox)
    {
        // 自分のスロットを格納するための参照
        Character p = null;
        
        // Spawns the hand units into slots 0 to 3, giving user control to the slot that
        // CurrentCharacterSlotNo already names and AI to the rest; a valid helper then goes into
        // slot 4.
        var handUnits = GlobalDataManager.I.m_Player.CurrentDeck.HandUnits;
        for (int i = 0; i < handUnits.Count; i++)
        {
            if (i == HandUnitsMax) break;
            var unit = handUnits[i];
            if (i == CurrentCharacterSlotNo)
            {
                p = PopUserPlayer(unit, startTransform, isTouchWarpBox);
            }
            else
            {
                p = PopAIPlayer(unit, startTransform);
            }

            friends.Add(p);
            players[i] = p as Player;
            p.name += (i + 1);
            players[i].PlayerSlotNo = i;

            yield return null;
        }

        var unitHelper = GlobalDataManager.I.m_Helper;
        Character helper = null;
        // The helper is spawned only when the helper unit exists and is valid.
        if (unitHelper != null && unitHelper.IsValid())
        {
            helper = PopAIPlayer(unitHelper, startTransform);
            // Places the helper 0.6 units from the start point, 130 degrees around from the
            // start's forward direction.
            helper.myTransform.position = startTransform.transform.position + startTransform.rotation * Quaternion.Euler(0f, 130f, 0f) * Vector3.forward * 0.6f; // 本体から60cm
            var ai = helper.gameObject.AddComponent<FriendAIController>();
            ai.SetLeaderCharacter(CharacterManager.I.myChara);
            var ev = Singleton<StageManager>.I.CurrentStage.data.ev;
            // A stage event string containing "EscortHelper" switches the helper to its escort AI
            // setup.
            if (ev != null && ev.Contains("EscortHelper"))
                ai.SetupEscortHelperAIController();
            else
                ai.SetupAIController(helper.EquipWeapon.type);

            friends.Add(helper);
            players[HelperSlotNo] = helper as Player;
            helper.name += "Helper";
            players[HelperSlotNo].PlayerSlotNo = HelperSlotNo;
            players[HelperSlotNo].IsHelper = true;
            CharacterManager.I.helper = helper;
            // The helper's name is masked, or empty when there is no helper info.
            string helperName = Singleton<GlobalDataManager>.I.m_HelperInfo == null ? string.Empty : Singleton<GlobalDataManager>.I.m_HelperInfo.userInfo.GetMaskedName();
            players[HelperSlotNo].SetupName(helperName);
            yield return null;
        }
        
		// Every friend except the controlled character and the helper is hidden until a character
		// change brings it out.
		foreach (var friend in friends)
		{
			if( CharacterManager.I.myChara != friend && helper != friend) 
			{
				friend.gameObject.SetActive(false);
			}
		}
	}

    /// <summary>
    /// Returns the quest's add parameters for this user, or the local player's own ones when the
    /// quest has none or none match.
    /// </summary>
    private UserStatusModel.AddParameter GetTownParam(int userId)
    {
        var userAddParams = GlobalDataManager.I.m_CurrentGeneratedQuest.playerAddParams;
        if (userAddParams == null)
            return GlobalDataManager.I.m_Player.addParameter;
        foreach (var param in userAddParams)
        {
            if (param == null) continue;
            if (param.userId == userId) return param;
        }
        return GlobalDataManager.I.m_Player.addParameter;
    }

    /// <summary>
    /// Queues a message for UpdateShowDialog. Outside co-op, during a cross-fade, it also pauses
    /// the characters, hides the stick and time display, and sets the wait flag that
    /// UpdateShowDialog later clears.
    /// </summary>
    public void ShowMessageDialog(string message) {
        // ヒントダイアログ制御ルーチンの呼ばれるタイミング抑制処理
        var isCoop = CoopManager.IsValid() && CoopManager.I.IsCoop;
        var isCrossFading = TransitionManager.IsValid() && TransitionManager.I.IsCrossFading;
        if (!isCoop){	//< CoopのときはBGMが止まってしまう。TimeScaleも変えないのは、SEなどは処理を止めたくないため。
				if(isCrossFading) {
	            if (Singleton<StageManager>.IsValid()) {
	                StageManagerStatePlaying s = StageManager.I.StateContext.CurrentState as StageManagerStatePlaying;
	                if (s != null)                    
	                    s.SetWaitCharacter(true);	// ウェイトさせる
				}
				// 仮想パッド操作不能、ステージ中断(中でInGameのトランジションがかかるので)、残りタイム表示見えなく
				virtualStick.SetVirtualStickDisp(false);
				virtualStick.HideMoveCircleForced();
				InGameUI.DrawRemainingTime(-1f, false);
				isWaitCharacterMessageDialog = true;
			}
		}
		showDialogMessages.Add(message);
	}

	/// <summary>
	/// Undoes any character wait, empties the queue and closes an open message with a No result, so
	/// a later message starts fresh.
	/// </summary>
	public void ClearMessageDialog(){
		if(isWaitCharacterMessageDialog){
			if (Singleton<StageManager>.IsValid()) {
				StageManagerStatePlaying s = StageManager.I.StateContext.CurrentState as StageManagerStatePlaying;
				if (s != null)
					s.SetWaitCharacter(false);
			}				
			virtualStick.SetVirtualStickDisp(true);// 仮想パッドを再開
			isWaitCharacterMessageDialog=false;
		}
		showDialogMessages.Clear();
		if(isShowDialogOpened){
			Singleton<UIManager>.I.CommonUI.CloseDialog(Dialog.Result.No );
		}
		isShowDialogOpened = false;
	}

	/// <summary>
	/// Makes the description dialog show at most once per manager.
	/// </summary>
	public bool isDescriptionDialogOpened = false;

	/// <summary>
	/// The flag is set before the epic co-op check, so in an epic co-op quest the description is
	/// suppressed for the rest of the quest.
	/// </summary>
	public void CallDescriptionDialog(bool isEnableContinue, string timeLimitMessage = null) {
		if (isDescriptionDialogOpened)
			return;
		isDescriptionDialogOpened = true;

		if (CoopManager.I.IsCoop && GlobalDataManager.I.m_CurrentQuest.IsEpic)
			return;

		var message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.STAGE_CLEAR_CONDITION_TITLE);
		// A lottery objective, when present, replaces the quest's own clear requirement.
		if (string.IsNullOrEmpty (GlobalDataManager.I.m_CurrentGeneratedQuest.lotObjective))
			message += GlobalDataManager.I.m_CurrentQuest.clearRequirement;
		else
			message += GlobalDataManager.I.m_CurrentGeneratedQuest.lotObjective;

		// The warning header is added only when there is something to warn about: no continue, a
		// time limit, or both.
		if (!isEnableContinue || !string.IsNullOrEmpty(timeLimitMessage))
		{
			message += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.STAGE_CLEAR_CONDITION_WARNING);
			if (!isEnableContinue)
				message += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.STAGE_CLEAR_CONDITION_NOCONTINUE);
			if (!string.IsNullOrEmpty(timeLimitMessage))
				message += timeLimitMessage;

		}

		ShowMessageDialog(message);
	}

    /// <summary>
    /// The event-queue version of ShowMessageDialog, with its own wait flag.
    /// </summary>
    public void ShowMessageDialogEvent(string message)
    {
        // ヒントダイアログ制御ルーチンの呼ばれるタイミング抑制処理
        var isCoop = CoopManager.IsValid() && CoopManager.I.IsCoop;
        var isCrossFading = TransitionManager.IsValid() && TransitionManager.I.IsCrossFading;
        if (!isCoop)	//< CoopのときはBGMが止まってしまう。TimeScaleも変えないのは、SEなどは処理を止めたくないため。
			{
            if (isCrossFading)
                {
                    if (Singleton<StageManager>.IsValid())
                    {
                        StageManagerStatePlaying s = StageManager.I.StateContext.CurrentState as StageManagerStatePlaying;
                        if (s != null)
                            s.SetWaitCharacter(true);	// ウェイトさせる
                    }
                    // 仮想パッド操作不能、ステージ中断(中でInGameのトランジションがかかるので)、残りタイム表示見えなく
                    virtualStick.SetVirtualStickDisp(false);
                    virtualStick.HideMoveCircleForced();
                    InGameUI.DrawRemainingTime(-1f, false);
                    isWaitCharacterMessageDialogEvent = true;
                }
            }
        showDialogMessagesEvent.Add(message);
    }

    /// <summary>
    /// The event-queue version of ClearMessageDialog, closing through CloseDialogEvent.
    /// </summary>
    public void ClearMessageDialogEvent()
    {
        if (isWaitCharacterMessageDialogEvent)
        {
            if (Singleton<StageManager>.IsValid())
            {
                StageManagerStatePlaying s = StageManager.I.StateContext.CurrentState as StageManagerStatePlaying;
                if (s != null)
                    s.SetWaitCharacter(false);
            }
            virtualStick.SetVirtualStickDisp(true);// 仮想パッドを再開
            isWaitCharacterMessageDialogEvent = false;
        }
        showDialogMessagesEvent.Clear();
        if (isShowDialogOpenedEvent)
        {
            Singleton<UIManager>.I.CommonUI.CloseDialogEvent(Dialog.Result.No);
        }
        isShowDialogOpenedEvent = false;
    }

    public bool isDescriptionDialogOpenedEvent = false;

	/// <summary>
	/// Unlike CallDescriptionDialog, this always uses the quest's clear requirement and has no epic
	/// co-op check.
	/// </summary>
	public void CallDescriptionDialogEvent(bool isEnableContinue, string timeLimitMessage = null)
	{
		if (isDescriptionDialogOpenedEvent)
			return;
		isDescriptionDialogOpenedEvent = true;
		
		var message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.STAGE_CLEAR_CONDITION_TITLE);
		message += GlobalDataManager.I.m_CurrentQuest.clearRequirement;
		
		if (!isEnableContinue || !string.IsNullOrEmpty(timeLimitMessage))
		{
			message += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.STAGE_CLEAR_CONDITION_WARNING);
			if (!isEnableContinue)
				message += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.STAGE_CLEAR_CONDITION_NOCONTINUE);
			if (!string.IsNullOrEmpty(timeLimitMessage))
				message += timeLimitMessage;
		}
		
		ShowMessageDialogEvent(message);
    }

	// 使用可能なアクションスキルのエフェクトを事前に読み込む
	public void PriorLoadActionSkill()
	{
		// Preloads effects for every action skill that a Player friend has equipped in slots 0 to
		// 3 and has enough SP to use.
		foreach (var friend in friends)
		{
			var player = friend as Player;
			if (player == null)
				continue;
			for (int slotId = 0; slotId < 4; slotId++)
			{
				int skillId = player.GetSlotActionSkillId(slotId);
				if (skillId >= 0 && player.HasSkillSp(skillId))
					PriorLoadActionSkill(skillId);
			}
		}
	}

	/// <summary>
	/// Walks the skill's attacks to their action tables and preloads each effect id that is not
	/// negative and whose event has an executive effect; unknown skills, attacks and actions are
	/// skipped.
	/// </summary>
	private void PriorLoadActionSkill(int id)
	{
		if (!ActionSkillTable.Datas.ContainsKey(id))
			return;
		var skill = ActionSkillTable.Datas[id];
		foreach (var attackId in skill.attackIds)
		{
			if (!AttackTable.Datas.ContainsKey(attackId))
				continue;
			var action = CharacterManager.I.LoadAction(AttackTable.Datas[attackId].actionId);
			if (action == null)
				continue;
			// The loaded action is assumed to be an ActionObjectTable; the cast throws otherwise.
			var table = (ActionObjectTable)action;
			foreach (var actionObject in table.actionObjects)
			{
				foreach (var ev in actionObject.events)
				{
					if (ev.effect == null)
						continue;
					if (ev.effect.id < 0)
						continue;
					if (ev.HasExecutiveEffect())
						EffectManager.I.PriorLoad(ev.effect.id);
				}
			}
		}
	}

	// ダメージ表示などの事前生成
	private void PreCacheObjects()
	{
		// The counts show how many of each popup are pooled; damage numbers and fonts get 200
		// each, since many can be on screen at once.
		var imageNumber = Resources.Load("Common/Prefabs/ImageNumber") as GameObject;
		var damageFont = Resources.Load("Common/Prefabs/DamageFont") as GameObject;
		var characterHit = Resources.Load("Character/Prefabs/CharacterHit") as GameObject;
		var guardFont = Resources.Load("Common/Prefabs/GuardFont") as GameObject;
		var criticalFont = Resources.Load("Common/Prefabs/CriticalFont") as GameObject;
		var spDamageFont = Resources.Load("Common/Prefabs/SpDamageFont") as GameObject;
		var healFont = Resources.Load("Common/Prefabs/HealFont") as GameObject;
		var spHealFont = Resources.Load("Common/Prefabs/SpHealFont") as GameObject;
		var justGuardFont = Resources.Load("Common/Prefabs/JustGuardFont") as GameObject;
		CachedObjectManager.I.PreCacheObject(imageNumber, 200);
		CachedObjectManager.I.PreCacheObject(damageFont, 200);
		CachedObjectManager.I.PreCacheObject(characterHit, 10);
		CachedObjectManager.I.PreCacheObject(guardFont, 5);
		CachedObjectManager.I.PreCacheObject(criticalFont, 5);
		CachedObjectManager.I.PreCacheObject(spDamageFont, 10);
		CachedObjectManager.I.PreCacheObject(healFont, 20);
		CachedObjectManager.I.PreCacheObject(spHealFont, 10);
		CachedObjectManager.I.PreCacheObject(justGuardFont, 5);
	}

	public void ResetInGameUI()
	{
		InGameUI.ResetPosition();
	}


    /// <summary>
    /// Compares the current stage id with the last entry of the quest's stage list; an empty list
    /// gives false.
    /// </summary>
    public bool IsLastStage()
    {
		var last = generate.stageDatas.LastOrDefault();
	    if (last == null) return false;
	    if (currentStageId == last.stageId) return true;
	    return false;
    }
	/// <summary>
	/// True in the stage clear and stage fail states.
	/// </summary>
	public bool IsMissionFinished()
	{
		if (StageManager.I.StateContext.CurrentState as StageManagerStateStageClear != null)
			return true;
		if (StageManager.I.StateContext.CurrentState as StageManagerStateStageFail != null)
			return true;
		return false;
	}
	
	/// <summary>
	/// Also counts the result state as finished.
	/// </summary>
	public bool IsMissionFinishedOrResult()
	{
		if (IsMissionFinished())
			return true;
		if (StageManager.I.StateContext.CurrentState as StageManagerStateResult != null)
			return true;
		return false;
	}


	/// <summary>
	/// A guest in a 2-player single game reads the host's lobby difficulty; everyone else reads the
	/// last quest difficulty saved locally.
	/// </summary>
	public bool IsHardMode()
	{
		// ゲスト操作中は主である host の状態をみる
		if (CoopManager.I.IsGTSingle2p && !CoopManager.I.IsRoomOwner())
			return (CoopManager.I.RoomInfo.userLobby.hard == 0) ? false : true;

		return (GlobalDataManager.I.m_CommonSaveData.LastQuestDifficulty == AreaModel.Param.Difficulty.Normal) ? false : true;
	}

	public bool IsEventMode()
	{
		if (CoopManager.IsValid() && CoopManager.I.IsCoop)
			return CoopManager.I.RoomInfo.userLobby.isEvent;
		return GlobalDataManager.I.m_CommonSaveData.isLastQuestEvent;
	}

	public void SetDialogWindowType(int type)
	{
		dialogWindowType = type;
	}

	// クエストのリトライが可能か
	public bool IsValidQuestRetry()
	{
		// Retry is refused in co-op, scenario and explore quests, and when the quest has no retry
		// info.
		if (CoopManager.IsValid() && CoopManager.I.IsCoop)
			return false;
		if (IsScenario)
			return false;
		if (GlobalDataManager.I.isExploreQuest)
			return false;
		if (GlobalDataManager.I.m_CurrentGeneratedQuest.retryInfo == null)
			return false;
		return GlobalDataManager.I.m_CurrentGeneratedQuest.retryInfo.Enable;
	}

	// クルセイド用にカードの状態を保存
	public void saveCrusadeStats()
	{
		// Appends one entry per non-null player to each crusade list, in players order.
		foreach (var player in players)
		{
			if (player == null)
				continue;
			crusadeCardHps.Add(player.Hp);
			crusadeCardSps.Add((int)player.Sp);
			crusadeUserCardIds.Add(player.unit.ucId);
		}
	}

	/// <summary>
	/// Returns 0 when no instance exists.
	/// </summary>
	public static int GetUserTeamId() {
		if (IsValid())
			return I.UserTeamId;
		else
			return 0;	
	}
    #endregion

	#region -オートモード
	/// <summary>
	/// Auto mode state: the flags for auto and high speed, the stuck detector, the attack and skill
	/// timers, and the pending change and skill requests.
	/// </summary>
	private bool isDispAutoModeButton;
	private bool isDispHighSpeedButton;
	private bool isEnableAutoMode;
	private bool isEnableHighSpeed;
	private bool isAutoMode;
	private bool isHighSpeedMode;
	/// <summary>
	/// Multiplier used as the time scale while auto and high speed are both on; BaseSpeed resets it
	/// to 1 in any other situation.
	/// </summary>
	public float highSpeedRatio = 1f;

	private StageObject moveTarget;
	private Vector3 stopCheckPosition = Vector3.zero;
	private float stopCheckCounter;
	private bool isMoveBack;
	/// <summary>
	/// Seconds between automatic normal attacks.
	/// </summary>
	public float ignoreAttackCount = 0.2f;
	/// <summary>
	/// HP share at or below which auto mode switches to a healthier character; 0.2 means 20%.
	/// </summary>
	public float charaChangeHpRate = 0.2f;
	/// <summary>
	/// Seconds that automatic changes stay blocked after RequestChangePlayer.
	/// </summary>
	public float controllCharaChangeIgnoreCount = 5f;
	/// <summary>
	/// If the character stays within this radius for longer than stopCheckCount seconds while
	/// moving, it is treated as stuck.
	/// </summary>
	public float stopCheckRadius = 0.75f;
	public float stopCheckCount = 1.5f;
	private float ignoreAttackCounter;
	private int prevUseSlotId = -1;
	private float skillCounter;
	/// <summary>
	/// Seconds a slot must stay the best-scored skill before auto mode uses it.
	/// </summary>
	private float skillUseCount = 2.5f;
	private StageObject prevAttackTarget;
	private int autoAttackId;
	/// <summary>
	/// -1 means no pending request, for both the skill slot and the change slot.
	/// </summary>
	private int requestActionSkillSlotId = -1;
	private int requestCharaChangeSlotId = -1;
	private float ignoreAutoCangePlayerTimer;

	public bool IsDispAutoModeButton { get { return isDispAutoModeButton; } }
	public bool IsDispHighSpeedButton { get { return isDispHighSpeedButton; } }
	public bool IsEnableAutoMode { get { return isEnableAutoMode; } }
	public bool IsEnableHighSpeed { get { return isEnableHighSpeed; } }
	public bool IsAutoMode { get { return isAutoMode; } }
	public bool IsHighSpeedMode { get { return isHighSpeedMode; } }

	/// <summary>
	/// Toggles auto mode, resets the ratio to 1 and turns the high-speed flag on, so the time scale
	/// stays 1 until highSpeedRatio is raised.
	/// </summary>
	public void SetupAutoModeSpeed()
	{
		isAutoMode = !isAutoMode;
		SetAutoMode(isAutoMode);
		highSpeedRatio = 1f;
		SetHighSpeedMode(true);
	}

	public void SetupAutoModeFromQuestModel(QuestModel.Param param)
	{
	}

	/// <summary>
	/// The getter has a side effect: outside playing auto high-speed mode it resets highSpeedRatio
	/// to 1 before returning it.
	/// </summary>
	public float BaseSpeed
	{
		get
		{
			if (StageManager.IsValid() && StageManager.I.StateContext.CurrentState is StageManagerStatePlaying && isAutoMode && isHighSpeedMode)
				return highSpeedRatio;
			highSpeedRatio = 1f;
			return highSpeedRatio;
		}
	}

	/// <summary>
	/// Auto mode acts only while the stage is in its playing state and the auto flag is set.
	/// </summary>
	private bool IsValidAutoMode()
	{
		if (!StageManager.IsValid())
			return false;
		if (!(StageManager.I.StateContext.CurrentState is StageManagerStatePlaying))
			return false;
		if (!isAutoMode)
			return false;
		return true;
	}

	private void UpdateAutoMode()
	{
		if (!IsValidAutoMode())
			return;
		UpdateAutoModeMyChara();
	}

	/// <summary>
	/// Starts the stuck detector from the character's current position, and reapplies the time
	/// scale when high speed is on.
	/// </summary>
	public void SetAutoMode(bool isAuto)
	{
		isAutoMode = isAuto;
		if (isAutoMode)
		{
			var myChara = CharacterManager.I.myChara as Player;
			if (myChara != null)
				stopCheckPosition = myChara.transform.position;
		}
		if (isHighSpeedMode)
			SetHighSpeedMode(true);
	}

	/// <summary>
	/// The time scale is recomputed through BaseSpeed, which gives 1 unless playing auto high-speed
	/// mode is active.
	/// </summary>
	public void SetHighSpeedMode(bool isHighSpeed)
	{
		isHighSpeedMode = isHighSpeed;
		TimeManager.I.SetTimeScale(BaseSpeed);
	}

	// オート時の操作キャラの行動
	private void UpdateAutoModeMyChara()
	{
		// Handles one auto step per frame, in priority order: character change, finishing a
		// back-off, choosing a target, attack or skill, stuck check, attack cooldown, then moving
		// toward a target, an object or the next warp box.
		var myChara = CharacterManager.I.myChara as Player;
		if (myChara == null)
			return;

		// While the user cannot control the stage, the character idles and the combo restarts.
		if (!StageManager.I.IsUserControlable())
		{
			myChara.Idle();
			autoAttackId = 0;
			return;
		}
		if (myChara.StateContext.CurrentState is CharacterStateDead)
		{
			autoAttackId = 0;
			return;
		}

		var userController = myChara.controller as UserControllerBase;
		if (userController == null)
			return;
		if (userController.IsInvalidOnTouch())
			return;

		// A character change this frame ends the step.
		if (UpdateCharaChange())
			return;

		// A back-off move ends once the character is idle again.
		if (isMoveBack)
		{
			if (myChara.StateContext.CurrentState is CharacterStateIdle)
				isMoveBack = false;
			return;
		}

		// ターゲットが無ければ狙える敵から選ぶ
		if (myChara.targetObject == null || !(myChara.targetObject is Character))
		{
			// A new enemy target is chosen only when there is none or when the current target is
			// not a Character.
			var prevTarget = myChara.targetObject;
			var candidates = new List<Character>();
			foreach (var enemy in CharacterManager.I.GetEnemies())
			{
				if (enemy.IsDead())
					continue;
				// Keeps living enemies that are either in a clear line of sight or in the same
				// navigation area.
				if (!IsHitRayCast(myChara, enemy) && !IsEqualArea(myChara.myTransform.position, enemy.myTransform.position))
					continue;
				candidates.Add(enemy);
			}
			if (candidates.Count > 0)
			{
				if (candidates.Count > 1)
				{
					// An enemy without a clear sphere cast sorts before the other. Next, a
					// positive CheckBoss result sorts a after b. Last, distance puts the nearer
					// enemy first.
					candidates.Sort((a, b) => {
						if (!IsHitRayCast(myChara, a))
							return -1;
						if (!IsHitRayCast(myChara, b))
							return 1;
						float boss = CheckBoss(a, b);
						if (boss != 0f)
							return (int)boss;
						return (int)CheckDistance(myChara, a, b);
					});
				}
				// The first candidate becomes the target, and the character turns to face it only
				// when it had no target before.
				myChara.SetTargetObject(candidates[0]);
				if (prevTarget == null)
					myChara.TargetRotate = myChara.GetTargetObjectLookQuaternion();
			}
		}

		// An attack or skill this frame ends the step.
		if (UpdateAttackOrSkill())
			return;

		// While the character is busy, this checks for getting stuck during a move; any other busy
		// state restarts the check.
		if (!(myChara.StateContext.CurrentState is CharacterStateIdle))
		{
			bool isResetStopCheck = false;
			if (myChara.StateContext.CurrentState is CharacterStateMoveToPos)
			{
				// When the target changed during a move, the move is re-aimed at the new target.
				if (moveTarget != myChara.targetObject)
				{
					moveTarget = myChara.targetObject;
					if (moveTarget != null)
					{
						myChara.MovePos(moveTarget.transform.position, true, true);
						return;
					}
				}
				var diff = stopCheckPosition - myChara.transform.position;
				// Staying within 0.75 units for more than 1.5 s counts as stuck, and the character
				// backs off 1 to 2 units in a random direction within 90 degrees of straight back.
				if (diff.sqrMagnitude < stopCheckRadius * stopCheckRadius)
				{
					// 引っかかって動けていないので後ろに下がる
					stopCheckCounter += TimeManager.I.DeltaTime3D;
					if (stopCheckCounter > stopCheckCount)
					{
						var backPosition = myChara.myTransform.position + Quaternion.Euler(0f, UnityEngine.Random.Range(-90f, 90f), 0f) * (myChara.myTransform.forward * UnityEngine.Random.Range(1f, 2f) * -1f);
						backPosition.y = myChara.myTransform.position.y;
						myChara.MovePos(backPosition, true, true);
						isResetStopCheck = true;
						isMoveBack = true;
					}
				}
				else
				{
					isResetStopCheck = true;
				}
			}
			else
			{
				isResetStopCheck = true;
			}
			if (isResetStopCheck)
			{
				stopCheckPosition = myChara.transform.position;
				stopCheckCounter = 0f;
			}
			// A busy character with a target, or one backing off, does nothing more this frame.
			if (myChara.targetObject != null || isMoveBack)
				return;
		}

		// After an auto attack the rest of the step waits out the 0.2 s cooldown, which is clamped
		// at zero.
		if (ignoreAttackCounter > 0f)
		{
			ignoreAttackCounter -= TimeManager.I.DeltaTime3D;
			if (ignoreAttackCounter < 0f)
				ignoreAttackCounter = 0f;
			return;
		}

		autoAttackId = 0;
		// A target in the same navigation area is chased directly.
		if (myChara.targetObject != null && IsEqualArea(myChara.myTransform.position, myChara.targetObject.myTransform.position))
		{
			moveTarget = myChara.targetObject;
			myChara.MovePos(myChara.targetObject.myTransform.position, true, true);
			return;
		}

		// 同じエリアにある対象へ向かう
		foreach (var stageObject in StageManager.I.stageObjects)
		{
			// Otherwise auto mode walks to the first targetable non-bomb object in the same area.
			if (!stageObject.IsTargetable)
				continue;
			if (stageObject is Bomb)
				continue;
			if (IsEqualArea(myChara.myTransform.position, stageObject.transform.position))
			{
				myChara.SetTargetObject(stageObject);
				moveTarget = myChara.targetObject;
				myChara.MovePos(stageObject.transform.position, true, true);
				return;
			}
		}

		// Then it heads for the next warp box, if that box is in the same area.
		var warpBox = GetNextTouchWarpBox();
		if (warpBox != null && IsEqualArea(myChara.myTransform.position, warpBox.myTransform.position))
		{
			myChara.SetTargetObject(warpBox);
			moveTarget = myChara.targetObject;
			myChara.MovePos(warpBox.myTransform.position, true, true);
			return;
		}

		// 別エリアの対象へ向かう
		foreach (var stageObject in StageManager.I.stageObjects)
		{
			// Failing that, it walks to the first targetable non-bomb object anywhere, even in
			// another area.
			if (!stageObject.IsTargetable)
				continue;
			if (stageObject is Bomb)
				continue;
			myChara.SetTargetObject(stageObject);
			moveTarget = myChara.targetObject;
			myChara.MovePos(stageObject.transform.position, true, true);
			return;
		}

		// As a last resort it heads for the warp box wherever it is.
		warpBox = GetNextTouchWarpBox();
		if (warpBox != null)
		{
			myChara.SetTargetObject(warpBox);
			moveTarget = myChara.targetObject;
			myChara.MovePos(warpBox.myTransform.position, true, true);
		}
	}

	// HPが減ったら元気なキャラに交代する
	private bool UpdateCharaChange()
	{
		// A new request is made only when none is pending: with HP at or below 20%, the first
		// friend above 20% is picked, unless the manual-change block timer is still running.
		if (requestCharaChangeSlotId == -1)
		{
			if (ignoreAutoCangePlayerTimer > 0f)
			{
				ignoreAutoCangePlayerTimer -= TimeManager.I.DeltaTime3D;
				if (ignoreAutoCangePlayerTimer <= 0f)
					ignoreAutoCangePlayerTimer = 0f;
			}

			var myChara = CharacterManager.I.myChara as Player;
			if (myChara == null)
				return false;

			// For example, 190 of 1000 HP is 0.19, which is at or below 0.2 and starts a change.
			if ((float)myChara.Hp / (float)myChara.MaxHp <= charaChangeHpRate)
			{
				Player nextPlayer = null;
				foreach (var friend in CharacterManager.I.GetFriends(myChara))
				{
					if (friend == myChara)
						continue;
					var player = friend as Player;
					if (player == null)
						continue;
					if ((float)player.Hp / (float)player.MaxHp > charaChangeHpRate)
					{
						nextPlayer = player;
						break;
					}
				}
				if (nextPlayer != null && ignoreAutoCangePlayerTimer <= 0f)
					requestCharaChangeSlotId = nextPlayer.PlayerSlotNo;
			}
		}

		if (requestCharaChangeSlotId != -1)
		{
			if (players[requestCharaChangeSlotId] == null)
			{
				requestCharaChangeSlotId = -1;
				return false;
			}
			if (players[requestCharaChangeSlotId].IsDead())
			{
				requestCharaChangeSlotId = -1;
				return false;
			}
			// A temporarily blocked change stays pending and is tried again next frame; an empty
			// or dead target slot cancels it instead.
			if (!IsEnableCharaChangeOrRevive(requestCharaChangeSlotId))
				return false;
			// A successful change resets the combo, the stuck counter and the skill timer.
			if (ChangePlayer(requestCharaChangeSlotId))
			{
				autoAttackId = 0;
				stopCheckCounter = 0f;
				skillCounter = 0f;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Tries an action skill first. Otherwise it makes a normal attack on the target, when the
	/// attack is usable and the line is clear, or on any targetable object within 1 unit.
	/// </summary>
	private bool UpdateAttackOrSkill()
	{
		var myChara = CharacterManager.I.myChara as Player;
		if (myChara == null)
			return false;
		var userController = myChara.controller as UserControllerBase;
		if (userController == null)
			return false;
		if (userController.IsInvalidOnTouch())
			return false;

		if (UpdateActionSkill())
		{
			prevAttackTarget = myChara.targetObject;
			autoAttackId = 0;
			return true;
		}

		if (myChara.targetObject == null)
			return false;
		if (myChara.targetObject is Bomb)
			return false;
		if (myChara.ActingAction == Character.ActingActionMode.Normal)
			return false;

		bool isAttack = false;
		if (myChara.controller.IsActionEable(true, myChara.GetNormalAttackSkillId(autoAttackId)) && IsHitRayCast(myChara, myChara.targetObject))
		{
			isAttack = true;
		}
		else
		{
			// 近くにある対象を攻撃する
			foreach (var stageObject in StageManager.I.stageObjects)
			{
				if (!stageObject.IsTargetable)
					continue;
				if (stageObject is Bomb)
					continue;
				// A squared distance below 1 means within 1 unit.
				if ((stageObject.transform.position - myChara.transform.position).sqrMagnitude < 1f)
				{
					myChara.SetTargetObject(stageObject);
					isAttack = true;
					break;
				}
			}
		}

		if (!isAttack)
			return false;
		if (ignoreAttackCounter > 0f)
			return false;

		myChara.Skill(myChara.GetNormalAttackSkillId(autoAttackId));
		prevAttackTarget = myChara.targetObject;
		ignoreAttackCounter = ignoreAttackCount;
		// Cycles through the combo: with ComboNum 3, the attack ids go 0, 1, 2, 0.
		autoAttackId++;
		if (autoAttackId >= myChara.ComboNum)
			autoAttackId = 0;
		return true;
	}

	/// <summary>
	/// Fires a pending skill request right away. Otherwise it scores the four slots and fires the
	/// best one after it has stayed best for skillUseCount seconds.
	/// </summary>
	private bool UpdateActionSkill()
	{
		var myChara = CharacterManager.I.myChara as Player;
		if (myChara == null)
		{
			skillCounter = 0f;
			return false;
		}
		var userController = myChara.controller as UserController;
		if (userController == null)
			return false;
		if (myChara.IsAppearing || myChara.IsReturning)
			return false;

		// While in Normal acting mode no skill fires, but the counter keeps running.
		if (myChara.ActingAction == Character.ActingActionMode.Normal)
		{
			skillCounter += TimeManager.I.DeltaTime3D;
			return false;
		}

		// A pending skill request from RequestSkill fires here first.
		if (requestActionSkillSlotId != -1)
		{
			userController.InvokeSkill(myChara.GetSlotActionSkillId(requestActionSkillSlotId), myChara.GetSkillType(requestActionSkillSlotId));
			requestActionSkillSlotId = -1;
			skillCounter = 0f;
			return true;
		}

		// スロットごとに使用する価値を計算する
		var infos = new List<ActionSkillInfo>();
		for (int slotId = 0; slotId < 4; slotId++)
		{
			var info = new ActionSkillInfo();
			info.slotId = slotId;
			infos.Add(info);
		}
		infos.ForEach(info => info.score = info.CalcScore(myChara));
		// Sorts from highest to lowest score, so infos[0] is the best slot.
		infos.Sort((a, b) => b.score - a.score);

		if (infos[0].score == 0)
		{
			prevUseSlotId = -1;
			skillCounter = 0f;
			return false;
		}
		// When the best slot changes, the 2.5 s countdown starts again, so a skill fires only
		// after staying best for that long.
		if (prevUseSlotId != infos[0].slotId)
		{
			prevUseSlotId = infos[0].slotId;
			skillCounter = 0f;
		}

		skillCounter += TimeManager.I.DeltaTime3D;
		if (skillCounter > skillUseCount)
		{
			int useSlotId = infos[0].slotId;
			int skillId = myChara.GetSlotActionSkillId(useSlotId);
			if (ActionSkillTable.Datas.ContainsKey(skillId))
			{
				var skill = ActionSkillTable.Datas[skillId];
				bool isInvoke = false;
				// Category 0 and far-attack skills also need the action to be usable; other
				// categories fire once the wait has passed.
				if ((int)skill.category == 0 || skill.category == Refer.ActionSkillCategory.FarAttack)
				{
					if (myChara.controller.IsActionEable(true, skillId))
						isInvoke = true;
				}
				else
				{
					isInvoke = true;
				}
				if (isInvoke)
				{
					userController.InvokeSkill(skillId, myChara.GetSkillType(useSlotId));
					skillCounter = 0f;
					return true;
				}
			}
		}
		return false;
	}

	// 経路探索上、同じエリアにいるか
	private bool IsEqualArea(Vector3 ownerPos, Vector3 targetPos)
	{
		// Finds the grid nodes nearest both points. The points count as one area when both nodes
		// are walkable, share an area id, and the target lies within 2 units of its node (squared
		// distance 4).
		var constraint = new NNConstraint();
		var gridGraph = PathFindingManager.I.path.astarData.gridGraph;
		var ownerNode = gridGraph.GetNearestForce(ownerPos, constraint);
		var targetNode = gridGraph.GetNearestForce(targetPos, constraint);
		if (!ownerNode.node.Walkable || !targetNode.node.Walkable)
			return false;
		if (ownerNode.node.Area != targetNode.node.Area)
			return false;
		if (((Vector3)targetNode.node.position - targetPos).sqrMagnitude > 4f)
			return false;
		return true;
	}

	/// <summary>
	/// Returns the first warp box with event id 100, or null when there is none.
	/// </summary>
	private TouchWarpBox GetNextTouchWarpBox()
	{
		foreach (var stageObject in StageManager.I.stageObjects)
		{
			var warpBox = stageObject as TouchWarpBox;
			if (warpBox == null)
				continue;
			if (warpBox.EventID == 100)
				return warpBox;
		}
		return null;
	}

	/// <summary>
	/// Returns 1 when only a is a boss, -1 when only b is one, and 0 otherwise; enemies without
	/// data count as non-bosses.
	/// </summary>
	private float CheckBoss(Character a, Character b)
	{
		bool isBossA = false;
		bool isBossB = false;
		if (a.stageEnemyData != null && a.stageEnemyData.data != null)
			isBossA = a.stageEnemyData.data.IsBoss();
		if (b.stageEnemyData != null && b.stageEnemyData.data != null)
			isBossB = b.stageEnemyData.data.IsBoss();
		if (isBossA && !isBossB)
			return 1f;
		if (!isBossA && isBossB)
			return -1f;
		return 0f;
	}

	/// <summary>
	/// Squared distances are multiplied by 1000 so small gaps survive the int cast in the sort: 1.2
	/// against 1.0 gives 200, not 0.
	/// </summary>
	private float CheckDistance(Character owner, Character a, Character b)
	{
		float distanceA = (a.transform.position - owner.transform.position).sqrMagnitude;
		float distanceB = (b.transform.position - owner.transform.position).sqrMagnitude;
		return (distanceA - distanceB) * 1000f;
	}

	// 対象までの間に遮るものが無いか
	private bool IsHitRayCast(StageObject owner, StageObject target)
	{
		// Casts from 0.55 units above the owner, flattened to the horizontal plane, against
		// breakable objects, monsters, stage and stage objects.
		var origin = owner.myTransform.position + Vector3.up * 0.55f;
		var direction = target.myTransform.position - owner.myTransform.position;
		direction.y = 0f;
		direction.Normalize();
		int layerMask = 1 << LayerMask.NameToLayer("BreakableStageObject")
			| 1 << LayerMask.NameToLayer("Monster")
			| 1 << LayerMask.NameToLayer("Stage")
			| 1 << LayerMask.NameToLayer("StageObject");
		RaycastHit hit;
		// True only when the first thing hit within 1000 units, by a sphere of the owner's radius,
		// is the target's own GameObject.
		if (!Physics.SphereCast(new Ray(origin, direction), owner.GetRadius(), out hit, 1000f, layerMask))
			return false;
		return hit.collider.gameObject == target.gameObject;
	}

	/// <summary>
	/// A manual change request also blocks automatic changes for controllCharaChangeIgnoreCount
	/// seconds.
	/// </summary>
	public void RequestChangePlayer(int requestId)
	{
		ignoreAutoCangePlayerTimer = controllCharaChangeIgnoreCount;
		requestCharaChangeSlotId = requestId;
	}

	/// <summary>
	/// Changing is not possible in 4-player co-op, or to the current slot, and both UI slots must
	/// be changeable.
	/// </summary>
	public bool IsEnableChange(int slotNo)
	{
		if (CoopManager.I.IsCoop4)
			return false;
		int nextSlot = InGameUI.GetUISlotNo(slotNo);
		int currentSlot = InGameUI.GetUISlotNo(CurrentCharacterSlotNo);
		if (!InGameUI.playerInfos[nextSlot].IsPlayerChangeable || !InGameUI.playerInfos[currentSlot].IsPlayerChangeable)
			return false;
		if (slotNo == CurrentCharacterSlotNo)
			return false;
		return true;
	}

	/// <summary>
	/// Locks both UI slots, then starts the return of the current character and the appear of the
	/// new one; in 2-player co-op it also notifies the co-op manager.
	/// </summary>
	public bool ChangePlayer(int changeSlotNo)
	{
		if (!IsEnableChange(changeSlotNo))
			return false;
		int nextSlot = InGameUI.GetUISlotNo(changeSlotNo);
		int currentSlot = InGameUI.GetUISlotNo(CurrentCharacterSlotNo);
		InGameUI.playerInfos[currentSlot].IsPlayerChangeable = false;
		InGameUI.playerInfos[nextSlot].IsPlayerChangeable = false;
		ReturnPlayer((Player)CharacterManager.I.myChara);
		AppearPlayer(changeSlotNo);
		if (CoopManager.I.IsCoop2p)
			CoopManager.I.OnCoopCharacterChange(changeSlotNo, false);
		requestCharaChangeSlotId = -1;
		return true;
	}

	/// <summary>
	/// Fires the skill in the given slot right away, unless an action skill is already playing in
	/// Normal acting mode; -1 does nothing.
	/// </summary>
	public void RequestSkill(int id)
	{
		var myChara = CharacterManager.I.myChara as Player;
		if (myChara == null)
			return;
		if (myChara.ActingAction == Character.ActingActionMode.Normal)
		{
			var action = myChara.StateContext.CurrentState as CharacterStateAction;
			if (action != null && myChara.IsActionSkill(action.SkillId))
				return;
		}
		requestActionSkillSlotId = id;
		var userController = myChara.controller as UserController;
		if (requestActionSkillSlotId == -1)
			return;
		userController.InvokeSkill(myChara.GetSlotActionSkillId(requestActionSkillSlotId), myChara.GetSkillType(requestActionSkillSlotId));
		requestActionSkillSlotId = -1;
	}

	// オート時のアクションスキル評価
	private class ActionSkillInfo
	{
		public int slotId;
		public int score;

		/// <summary>
		/// The score is the skill's SP cost for attack and buff skills, a heal urgency value for
		/// heal skills, and 0, meaning do not use, for empty slots, unaffordable skills and other
		/// categories.
		/// </summary>
		public int CalcScore(Player player)
		{
			int skillId = player.GetSlotActionSkillId(slotId);
			if (skillId == -1)
				return 0;
			if (!player.HasSkillSp(skillId))
				return 0;
			var skill = ActionSkillTable.Datas[skillId];
			switch (skill.category)
			{
			case Refer.ActionSkillCategory.NearAttack:
				return CalcAttack(player);
			case Refer.ActionSkillCategory.FarAttack:
				return CalcAttack(player);
			case Refer.ActionSkillCategory.Reinforcement:
				return CalcReinforcement(player);
			case Refer.ActionSkillCategory.Heal:
				return CalcHeal(player);
			default:
				return 0;
			}
		}

		private int CalcAttack(Player player)
		{
			if (player.targetObject == null)
				return 0;
			if (player.targetObject.IsDead())
				return 0;
			// Attacks score only when there is a living target.
			return player.GetNeedSPforActionSkill(player.GetSlotActionSkillId(slotId));
		}

		private int CalcReinforcement(Player player)
		{
			if (player.targetObject == null)
				return 0;
			if (player.targetObject.IsDead())
				return 0;
			// すでに強化されていれば使わない
			var buffStatuses = new Refer.Status[] {
				Refer.Status.AtkUp,
				Refer.Status.DefUp,
				Refer.Status.HitUp,
				Refer.Status.ElementDamageUp,
				Refer.Status.AttackDrain,
				Refer.Status.Smart,
				Refer.Status.DamageCut,
				Refer.Status.SpeedUp,
				Refer.Status.DamageDown,
				Refer.Status.DamageReflection,
				Refer.Status.Invincible,
			};
			// Any one of these buffs already on the player makes the score 0.
			foreach (var status in buffStatuses)
			{
				if (player.GetStatus(status) != null)
					return 0;
			}
			return player.GetNeedSPforActionSkill(player.GetSlotActionSkillId(slotId));
		}

		/// <summary>
		/// Heals count only allies missing at least 20% of the heal value, so a 500-point heal
		/// needs 100 missing HP. Any ally below 30% HP gives 100.
		/// </summary>
		private int CalcHeal(Player player)
		{
			var skill = ActionSkillTable.Datas[player.GetSlotActionSkillId(slotId)];
			int healValue = player.GetCachedSkillAttackValueForAI(skill);
			int minDamageHp = (int)(healValue * 0.2f);

			var activeFriends = new List<Character>();
			foreach (var friend in CharacterManager.I.GetFriends(null))
			{
				if (friend == null)
					continue;
				if (friend.IsDead())
					continue;
				activeFriends.Add(friend);
			}

			// 誰も回復が必要なほど減っていない
			if (activeFriends.Count(chara => chara.MaxHp - chara.Hp < minDamageHp) == activeFriends.Count)
				return 0;
			if (activeFriends.Any(chara => (float)chara.Hp / (float)chara.MaxHp < 0.3f))
				return 100;

			// The controlled character and the helper weigh more: one at 60% and another ally at
			// 40% give 50 + 7 = 57, and either of the first two below 30% gives 100.
			int total = 0;
			foreach (var friend in activeFriends)
			{
				float hpRate = (float)friend.Hp / (float)friend.MaxHp;
				if (friend == CharacterManager.I.myChara || friend == CharacterManager.I.helper)
				{
					if (hpRate >= 0.7f)
						continue;
					if (hpRate >= 0.5f)
						total += 50;
					else if (hpRate >= 0.3f)
						total += 80;
					else
						return 100;
				}
				else
				{
					if (hpRate >= 0.7f)
						continue;
					if (hpRate >= 0.5f)
						total += 5;
					else if (hpRate >= 0.3f)
						total += 7;
					else
						total += 10;
				}
			}
			return total;
		}
	}
	#endregion

	#region -コンティニュー
	/// <summary>
	/// Only in co-op, and only for a dead player. A failed or cancelled continue reopens this
	/// dialog; retiring reports false, after an extra confirmation for the room owner.
	/// </summary>
	public void ShowCoopContinueDialog(int playerId, Action<bool> onComplete = null)
	{
		bool isCoop = CoopManager.IsValid() && CoopManager.I.IsCoop;
		if (!isCoop)
			return;
		if (players[playerId].IsAlive())
			return;

		var localClient = CoopManager.I.GetLocalClientInfo();
		string targetName = localClient.userName;
		// The cost shown is the quest's single-continue price.
		int continueJewelNum = GlobalDataManager.I.m_CurrentGeneratedQuest.continueCostList.one;
		int remainContinueCount = CoopManager.I.GetRemainContinueCount();
		var sendParam = CreateContinueSendParam(playerId);

		Action<bool, List<QuestGenerateModel.UserContinueToken>> onContinueComplete = (isContinued, tokens) => {
			if (!isContinued)
			{
				ShowCoopContinueDialog(playerId, onComplete);
				return;
			}
			if (tokens != null)
				CoopManager.I.SetTargetTokens(tokens);
			SoundManager.I.Play(SoundManager.JINGLE.Continue_alone, false);
			var revivedPlayer = StageManager.I.RevivePlayer(playerId, true, tokens);
			// In 2-player co-op, reviving a local party member who is not the current character
			// hides the current one and brings the revived one in.
			if (CoopManager.I.IsCoop2p)
			{
				if (CurrentCharacterSlotNo != playerId)
				{
					foreach (var member in partyMembers)
					{
						if (member == revivedPlayer)
						{
							players[CurrentCharacterSlotNo].gameObject.SetActive(false);
							AppearPlayer(member.PlayerSlotNo);
							CoopManager.I.OnCoopCharacterChange(member.PlayerSlotNo, true);
							break;
						}
					}
				}
				else
				{
					revivedPlayer.gameObject.SetActive(true);
				}
			}
			if (onComplete != null)
				onComplete(true);
		};

		// The room owner gets a different retire warning.
		var retireMessageKey = CoopManager.I.IsRoomOwner() ? Message.Common_msg.CONTINUE_RETIRE_CONFIRMATION_OWNER : Message.Common_msg.CONTINUE_RETIRE_CONFIRMATION;

		Action<UI_CoopContinueDialog.ButtonType> onSelect = buttonType => {
			switch (buttonType)
			{
			case UI_CoopContinueDialog.ButtonType.Yes:
				var confirmMessage = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CONTINUE_DESIDE_CONFIRMATION), continueJewelNum, targetName, GlobalDataManager.I.m_Player.status.crystal);
				UIManager.I.CommonUI.OpenContinueDialog(confirmMessage, dialogResult => {
					if (dialogResult == Dialog.Result.Yes)
						RequestQuestContinueOne(sendParam, onContinueComplete);
					else
						ShowCoopContinueDialog(playerId, onComplete);
				});
				break;
			case UI_CoopContinueDialog.ButtonType.Retire:
				UIManager.I.CommonUI.OpenContinueDialog(Singleton<MessageManager>.I.GetMessage(retireMessageKey), dialogResult => {
					if (dialogResult != Dialog.Result.Yes)
						return;
					if (CoopManager.I.IsRoomOwner())
					{
						UIManager.I.CommonUI.OpenContinueDialog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CONTINUE_CONFIRMATION), confirmResult => {
							if (confirmResult == Dialog.Result.Yes && onComplete != null)
								onComplete(false);
						});
					}
					else if (onComplete != null)
					{
						onComplete(false);
					}
				});
				break;
			}
		};

		// The last argument is passed as null.
		UIManager.I.CommonUI.OpenCoopContinueDialog(targetName, continueJewelNum, remainContinueCount, onSelect, null);
	}

	/// <summary>
	/// Offers a continue, then a confirmation showing the jewel cost. Any cancel or failure reopens
	/// the same dialog, until the player continues or accepts the cancel message.
	/// </summary>
	public void ShowContinueWithConfirmationDialog(int playerId, string continueMessage, int continueJewelNum, string targetName, string cancelConfirmMessage, Action<bool> onComplete = null)
	{
		if (players[playerId].IsAlive())
			return;
		// Continue being disabled reports failure without showing anything.
		if (!IsEnableContinue)
		{
			if (onComplete != null)
				onComplete(false);
			return;
		}

		var sendParam = CreateContinueSendParam(playerId);
		UIManager.I.CommonUI.OpenContinueDialog(continueMessage, dialogResult => {
			if (dialogResult == Dialog.Result.Yes)
			{
				var confirmMessage = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CONTINUE_DESIDE_CONFIRMATION), continueJewelNum, targetName, GlobalDataManager.I.m_Player.status.crystal);
				UIManager.I.CommonUI.OpenContinueDialog(confirmMessage, confirmResult => {
					if (confirmResult != Dialog.Result.Yes)
					{
						ShowContinueWithConfirmationDialog(playerId, continueMessage, continueJewelNum, targetName, cancelConfirmMessage, onComplete);
						return;
					}
					RequestQuestContinueOne(sendParam, (isContinued, tokens) => {
						if (!isContinued)
						{
							ShowContinueWithConfirmationDialog(playerId, continueMessage, continueJewelNum, targetName, cancelConfirmMessage, onComplete);
							return;
						}
						if (tokens != null)
							CoopManager.I.SetTargetTokens(tokens);
						SoundManager.I.Play(SoundManager.JINGLE.Continue_alone, false);
						var revivedPlayer = StageManager.I.RevivePlayer(playerId, true, tokens);
						// Outside co-op the revived player is moved to where the last played
						// character was.
						bool isCoop = CoopManager.IsValid() && CoopManager.I.IsCoop;
						// 倒れた場所で復活させる
						if (!isCoop && revivedPlayer != null && LastPlayingPlayer != null)
							revivedPlayer.transform.position = LastPlayingPlayer.transform.position;
						if (onComplete != null)
							onComplete(true);
					});
				});
			}
			else
			{
				// Declining asks again; only a Yes on the cancel message reports false.
				UIManager.I.CommonUI.OpenContinueDialog(cancelConfirmMessage, cancelResult => {
					if (cancelResult == Dialog.Result.Yes)
					{
						if (onComplete != null)
							onComplete(false);
					}
					else
					{
						ShowContinueWithConfirmationDialog(playerId, continueMessage, continueJewelNum, targetName, cancelConfirmMessage, onComplete);
					}
				});
			}
		});
	}

	/// <summary>
	/// A single attempt with no retry loop: the callback gets whether the continue succeeded.
	/// </summary>
	public void ShowRevivePlayerDialog(int playerId, string continueMessage, Action<bool> onComplete = null)
	{
		if (players[playerId].IsAlive())
			return;

		var sendParam = CreateContinueSendParam(playerId);
		UIManager.I.CommonUI.OpenContinueDialog(continueMessage, dialogResult => {
			if (dialogResult == Dialog.Result.Yes)
			{
				RequestQuestContinueOne(sendParam, (isContinued, tokens) => {
					if (isContinued)
					{
						if (tokens != null)
							CoopManager.I.SetTargetTokens(tokens);
						SoundManager.I.Play(SoundManager.JINGLE.Continue_alone, false);
						StageManager.I.RevivePlayer(playerId, true, tokens);
					}
					if (onComplete != null)
						onComplete(isContinued);
				});
			}
			else if (onComplete != null)
			{
				onComplete(false);
			}
		});
	}

	public void RequestQuestContinueOne(QuestContinueSendParam sendParam, Action<bool, List<QuestGenerateModel.UserContinueToken>> onComplete)
	{
		RequestQuestContinue(QuestContinueModel.URL_ONE, sendParam, onComplete);
	}

	/// <summary>
	/// Sends the local crystal count. ERR_CRYSTAL_USED_ERR is handled like success, and the new
	/// continue token and crystal count are stored before onComplete.
	/// </summary>
	private void RequestQuestContinue(string url, QuestContinueSendParam sendParam, Action<bool, List<QuestGenerateModel.UserContinueToken>> onComplete)
	{
		sendParam.nowCrystal = GlobalDataManager.I.m_Player.status.crystal;
		NetworkManager.I.Request<QuestContinueSendParam, QuestContinueModel>(url, sendParam, ret => {
			switch (ret.Error)
			{
			case App.Network.Error.None:
			case App.Network.Error.ERR_CRYSTAL_USED_ERR:
				GlobalDataManager.I.m_CurrentGeneratedQuest.ct = ret.result.ct;
				GlobalDataManager.I.m_Player.status.crystal = ret.result.crystal;
				onComplete(true, ret.result.userContinueTokens);
				break;

			case App.Network.Error.ERR_CRYSTAL_NOT_ENOUGH:
				// クリスタル不足なら購入画面へ
				Singleton<SoundManager>.I.Play(SoundManager.SE.cancel, false);
				// Offers the purchase screen; either way the caller gets false, so continue
				// dialogs reopen after the purchase screen closes.
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY), select => {
					if (select == Dialog.Result.Yes)
					{
						var purchaseObj = Instantiate(Resources.Load("UI/Prefabs/UI_Purchase")) as GameObject;
						purchaseObj.transform.parent = UIManager.I.SystemGUICamera.transform;
						purchaseObj.transform.localScale = Vector3.one;
						purchaseObj.transform.localPosition = Vector3.zero;
						var purchase = purchaseObj.GetComponent<UI_Purchase>();
						purchase.m_OnClose = isPurchased => {
							UnityEngine.Object.Destroy(purchase.gameObject);
							onComplete(false, null);
						};
					}
					else
					{
						onComplete(false, null);
					}
				}, false);
				break;

			case App.Network.Error.ERR_COOP_OVER_MAX_CONTINUE_COUNT:
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CONTINUE_NO_CONTINUE_COUNT), select => {
					onComplete(false, null);
				}, false);
				break;

			default:
				// Any other error offers a retry of the single continue, or sends the game to the
				// Fatal scene.
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, select => {
					if (select == Dialog.Result.Yes)
						RequestQuestContinueOne(sendParam, onComplete);
					else
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				});
				break;
			}
		});
	}

	/// <summary>
	/// The continue token falls back to the quest token when empty. In co-op, a known target token
	/// also makes this client's own slot token the ct. The game type is -1 outside co-op.
	/// </summary>
	private QuestContinueSendParam CreateContinueSendParam(int playerId)
	{
		var sendParam = new QuestContinueSendParam();
		var quest = GlobalDataManager.I.m_CurrentGeneratedQuest;
		sendParam.qt = quest.qt;
		sendParam.ct = !string.IsNullOrEmpty(quest.ct) ? quest.ct : quest.qt;
		if (CoopManager.I.IsCoop)
		{
			string targetCt;
			int targetUserId;
			if (CoopManager.I.GetTargetToken(playerId, out targetUserId, out targetCt))
			{
				sendParam.targetCt = targetCt;
				sendParam.targetUserId = targetUserId;
				sendParam.ct = CoopManager.I.GetMySlot().continueToken;
			}
			sendParam.gameType = (int)CoopManager.I.gameType;
		}
		else
		{
			sendParam.gameType = -1;
		}
		return sendParam;
	}
	#endregion

	#region -ログ・ロゴ
	public void AddItemGetLog(string itemName)
	{
		// The localized suffix is appended to the item name.
		InGameUI.AddEventLog(itemName + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INGAME_ITEM_GET_LOG));
	}

	/// <summary>
	/// An emotion without a case leaves the message empty, so only the actor's name is logged.
	/// </summary>
	public void AddEmotionLog(string actorName, Refer.EmotionType em)
	{
		string message = string.Empty;
		switch (em)
		{
		case Refer.EmotionType.Banzai:
			message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EMOTION_LOG_BANZAI);
			break;
		case Refer.EmotionType.Bowing:
			message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EMOTION_LOG_BOWING);
			break;
		case Refer.EmotionType.Distress:
			message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EMOTION_LOG_DISTRESS);
			break;
		case Refer.EmotionType.Dogeza:
			message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EMOTION_LOG_DOGEZA);
			break;
		case Refer.EmotionType.Handwaving:
			message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EMOTION_LOG_HANDWAVE);
			break;
		case Refer.EmotionType.HighFive:
			message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EMOTION_LOG_HIGHFIVE);
			break;
		}
		InGameUI.AddEventLog(actorName + message);
	}

	/// <summary>
	/// Shows the enemy's level and name; an enemy without stage data logs an empty line.
	/// </summary>
	public void AddAppearLog(Character monster)
	{
		string message = string.Empty;
		if (monster.stageEnemyData != null)
		{
			message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INGAME_EVENT_ENEMYAPPEAR),
				monster.stageEnemyData.param.level,
				MonsterTable.Datas[(int)monster.stageEnemyData.param.monsterId].monsterName);
		}
		InGameUI.AddEventLog(message);
	}

	/// <summary>
	/// Each id stacks the log 32 units higher and delays it by 0.3 s more, alternating sides by
	/// parity; id 2 with a 0.1 delay sits at y 64 and appears after 0.7 s.
	/// </summary>
	public UI_BossAppearLog AddBossAppearLog(Transform parent, int id, Character monster, float delay)
	{
		var logObj = Instantiate(Resources.Load("UI/Prefabs/UI_BossAppearLog")) as GameObject;
		var appearLog = logObj.GetComponent<UI_BossAppearLog>();
		appearLog.transform.parent = parent;
		appearLog.transform.localPosition = new Vector3(0f, id * 32f, 0f);
		appearLog.transform.localScale = Vector3.one;
		appearLog.parentPanel = UIManager.I.UICamera.GetComponent<UIPanel>();

		string message = string.Empty;
		if (monster.stageEnemyData != null && MonsterTable.Datas.ContainsKey((int)monster.stageEnemyData.param.monsterId))
		{
			message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INGAME_EVENT_ENEMYAPPEAR),
				monster.stageEnemyData.param.level,
				MonsterTable.Datas[(int)monster.stageEnemyData.param.monsterId].monsterName);
		}
		// Unlike AddAppearLog, this checks that the monster id exists in the table before
		// formatting.
		appearLog.Appear(message, id * 0.3f + delay, -(id * 32f), id % 2 == 0);
		return appearLog;
	}

	public void CleanupEventLogs()
	{
		InGameUI.CleanupEventLogs();
	}

	/// <summary>
	/// Only one logo exists at a time; the scale cancels the UI root's scale, so a root scale of
	/// 0.0025 gives a logo scale of 400.
	/// </summary>
	public void SetupLogo(LogoType logoType)
	{
		CleanupLogo();
		var logoObj = Instantiate(Resources.Load("Logo/Prefabs/" + logoNames[(int)logoType])) as GameObject;
		logo = logoObj.GetComponent<Logo>();
		logo.transform.parent = UIManager.I.UICamera.transform;
		logo.transform.localPosition = Vector3.zero;
		logo.transform.localRotation = Quaternion.identity;
		logo.transform.localScale = Vector3.one * (1f / UIManager.I.UIRoot.transform.localScale.x);
	}

	/// <summary>
	/// True while the logo's animation is playing; false when there is no logo or no animation.
	/// </summary>
	public bool IsPlayingLogo()
	{
		return logo != null && logo.targetAnimation != null && logo.targetAnimation.isPlaying;
	}

	public void CleanupLogo()
	{
		if (logo != null)
		{
			UnityEngine.Object.Destroy(logo.gameObject);
			logo = null;
		}
	}
	#endregion

	#region -Team
	private int userTeamId;
	public int UserTeamId{
		get {
			return userTeamId;
		}
	}
	/// <summary>
	/// A null target counts as an enemy; any team id other than the user's team 0 counts as one
	/// too.
	/// </summary>
	public bool IsEnemy( StageObject target ) {
		if (target == null)
			return true;
		
		return (userTeamId == target.TeamID) ? false : true;
	}
	
	private List<Color> teamColors = new List<Color>();
	public List<Color> TeamColors {
		get {
			return teamColors;
		}
	}
	#endregion
	#region -Utility
	
	/// <summary>
	/// Colors are added in team order, so TeamColors[0] belongs to the player team.
	/// </summary>
	private void SetupTeamInfo() {
		// Player は team 0
		userTeamId = 0;
		// 識別用カラー
		teamColors.Clear ();
		
		teamColors.Add( Color.green );
		teamColors.Add( Color.red );
		teamColors.Add( Color.blue );
		teamColors.Add( Color.yellow );
	}
	
	// ステージのマップ情報を管理するStageData.csを読み込む
	private IEnumerator LoadAsyncStageMapData(int stageNo) {
		// Loads the map asset and caches it under its id; Start calls this only for ids not cached
		// yet, because Dictionary.Add throws on a duplicate.
		var path = AssetModel.StageData.GetAssetPath(stageNo);
		yield return StartCoroutine(ResourceManager.I.LoadAsync( path, this));
		var map = ResourceManager.I.Load(path) as StageData;
		stageMaps.Add(stageNo, map);
	}
	
	/// <summary>
	/// Clears and reloads placement, projectile, environment and race killer data;
	/// CheckGimmickMotion and the Stage constructor read placementObjectDatas after this.
	/// </summary>
	private IEnumerator SetupGlobalData() {
		// マップレイアウトデータの初期化
		GlobalDataManager.I.placementObjectDatas = null;
		GlobalDataManager.I.projectileWeapons.Clear();
		GlobalDataManager.I.stageEnvironments.Clear();
		yield return StartCoroutine(GlobalDataManager.I.LoadPlacementObjectData(null, false));
		yield return StartCoroutine(GlobalDataManager.I.LoadProjectileWeaponData(null, false));
		yield return StartCoroutine(GlobalDataManager.I.LoadStageEnvironmentData(null, false));
		yield return StartCoroutine(GlobalDataManager.I.LoadRaceKillerMaster());
    }
	#endregion

	#region -セーブ&ロード
	// インゲーム、セーブ済みデータスロット
	[Serializable]
	public class Data {
		/// <summary>
		/// Each saved slot starts with its own new quest data.
		/// </summary>
		public StageObject.QuestData questData = new StageObject.QuestData();
	}

	// インゲーム、セーブ敵データスロット
	[Serializable]
public class Enemy : Data {
		public bool isPopComplete = false;	// ポップ終了
		public bool isNeedPop = false;		// 他プレイヤーの数によってはポップさせない
		public float deadTime = -1f;		// 死亡してからの時間
		public int spawnPointId;			// スポット番号
		
		// ドロップ済み確認
		public bool isItemDroped = false;
		
		// 死亡したか確認
		public bool isOnceDead = false;
		/// <summary>
		/// Alive means the saved HP is above zero.
		/// </summary>
		public bool IsAlive { get { return (int)questData.hp > 0; } }

        public int instanceId { get; set; }

		public QuestGenerateModel.Stage.EnemyParam param = new QuestGenerateModel.Stage.EnemyParam();
		public QuestGenerateModel.Stage.Enemy data = new QuestGenerateModel.Stage.Enemy();


		// ネットワーク収集用コンストラクタ
		public Enemy(QuestGenerateModel.Stage.EnemyParam param, QuestGenerateModel.Stage.Enemy data) {
			// A max HP of 0 falls back to the current HP, so hp 500 with maxHp 0 becomes 500/500.
			this.param = param;
			this.data = data;
			
			questData = new StageObject.QuestData();
			if ((int)param.maxHp != 0) {
				questData.hp = param.hp;
				questData.maxHp = param.maxHp;
			} else {
				questData.hp = param.hp;
				questData.maxHp = param.hp;
			}
			questData.teamID = 1;// 攻撃判定中の敵チームID

			deadTime = -1f;
			spawnPointId = data.spawnId;	// スポット番号
			isItemDroped = false;	// ドロップ済み確認
			isOnceDead = false;	// 死亡したか確認
		}

		/// <summary>
		/// Creates an empty slot with its default param and data objects.
		/// </summary>
		public Enemy() {}
	}

	// インゲーム、セーブ宝箱データスロット
	[Serializable]
public class TreasureBox : Data {
		public bool isOpened = false;
		public bool isPopComplete = false;	// ポップ終了
		public QuestGenerateModel.Stage.TreasureBox data = new QuestGenerateModel.Stage.TreasureBox();
	
		// ネットワーク収集用コンストラクタ
		public TreasureBox(QuestGenerateModel.Stage.TreasureBox data) {
			this.data = data;
			isOpened = false;
			isPopComplete = false;
			
			questData = new StageObject.QuestData();
			// Treasure boxes start with 1 of 1 HP.
			questData.hp = 1;
			questData.maxHp = 1;
		}
	
		public TreasureBox() {}
	}
	#endregion
	#region ギミック系
	#region -配置オブジェクト(Script=null)
	[Serializable]
	public class PlacementObject : Data {
		public global::PlacementObject.SaveData mapData = new global::PlacementObject.SaveData();		//< マップに配置された配置オブジェクト
		public QuestGenerateModel.Stage.PlacementObject generateData = new QuestGenerateModel.Stage.PlacementObject();
		public bool isMain;	//< 操作対象に選ばれているか
		
		/// <summary>
		/// generateData may be null when the layout object has no matching server entry.
		/// </summary>
		public PlacementObject(global::PlacementObject.SaveData map, QuestGenerateModel.Stage.PlacementObject data, bool isMain) {
			mapData = map;
			generateData = data;
			this.isMain = isMain;
		}
	}
	#endregion
	#region -ドア
	[Serializable]
	public class Door : Data {
		public global::Door.SaveData mapData = new global::Door.SaveData();			//< マップに配置されたドア
		public QuestGenerateModel.Stage.Door generateData = new QuestGenerateModel.Stage.Door();
		public bool isOpen;
		public int openCount;
		public int closeCount;
		/// <summary>
		/// The open state starts from the layout's default; generateData is null when stageDoors
		/// has no door with this spawn id.
		/// </summary>
		public Door(global::Door.SaveData mapData, QuestGenerateModel.Stage.Door data) {
			generateData = data;
			this.mapData = mapData;
			this.isOpen = mapData.isDefaultOpen;
		}
	}
	#endregion
	#region -スイッチ
	[Serializable]
	public class Switch : PlacementObject {
		public SwitchBase.ColorType colorType;	//< 色タイプのenum
		public bool						isValid;		//< 起動しているか(色タイプのとき押されていればオン)
		public float					limitTime;		
		public Switch(global::PlacementObject.SaveData map, QuestGenerateModel.Stage.PlacementObject data, bool isMain) : base(map, data, isMain) {
			// The switch time limit comes from the server entry's atk value, and stays 0 without
			// an entry.
			if (data != null) limitTime = data.atk;
		}
	}
	//-======================================================
	[Serializable]
	public class PuzzleSwitch : PlacementObject {
		public PuzzleSwitchBase.SymbolType symbolType;
		public float limitTime;
		/// <summary>
		/// Uses the same time limit rule as Switch.
		/// </summary>
		public PuzzleSwitch(global::PlacementObject.SaveData map, QuestGenerateModel.Stage.PlacementObject data, bool isMain) : base(map, data, isMain) {
			if (data != null) limitTime = data.atk;
		}
	}
	#endregion
	#region -ギミックフラワーSP回復
	[Serializable]
	public class FlowerSpRecoveryData : PlacementObject {
		public int stateId;
		public FlowerSpRecoveryData(global::PlacementObject.SaveData map, QuestGenerateModel.Stage.PlacementObject data, bool isMain) : base(map, data, isMain) {
			
		}
	}
	#endregion
	#region -モニタリングカメラ
	[Serializable]
	public class MonitoringCameraObjectData : PlacementObject {
		public int stateId = 3;
		public MonitoringCameraObjectData(global::PlacementObject.SaveData map, QuestGenerateModel.Stage.PlacementObject data, bool isMain) : base(map, data, isMain) {
			
		}
	}
	#endregion
	#region -クイックサンド
	[Serializable]
	public class QuickSandData : PlacementObject {
		public int stateId = 3;
		public QuickSandData(global::PlacementObject.SaveData map, QuestGenerateModel.Stage.PlacementObject data, bool isMain) : base(map, data, isMain) {
		}
	}
	#endregion
	#region -可動ギミック
	[Serializable]
	public class MoveObjectData : PlacementObject
	{
		/// <summary>
		/// trueで動いてる
		/// </summary>
		public bool isMove;

		/// <summary>
		/// リトライ、リザルト遷移でフィールドを残した場合に現在の座標から動かすため
		/// </summary>
		public Vector3 currentPosition;
		/// <summary>
		/// Adds no setup of its own; isMove and currentPosition keep their defaults until gimmick
		/// code writes them.
		/// </summary>
		public MoveObjectData(global::PlacementObject.SaveData map, QuestGenerateModel.Stage.PlacementObject data, bool isMain)
			: base(map, data, isMain)			
		{
		}
	}
	#endregion
	#region -リプレイスエリア
	[Serializable]
	public class RecoverCapsuleData : PlacementObject {
		public int stateId;
		public RecoverCapsuleData(global::PlacementObject.SaveData map, QuestGenerateModel.Stage.PlacementObject data, bool isMain) : base(map, data, isMain) {
		}
	}
	#endregion
	#endregion
	#region ---Class Stage

	// インゲーム、セーブステージデータスロット
	[Serializable]
	public class Stage {
		public QuestGenerateModel.Stage data;				//< ServerからDLされたステージ専用の情報
		public StageData map = new StageData();			///< ステージの基本的な情報をStageData.csから生成する
		public bool isStartTalkCalled = false;			//< 開始時Talk呼出済みか

		public List<Enemy> enemies = new List<Enemy> ();
		public List<TreasureBox> treasureBoxs = new List<TreasureBox> ();
		
		public List<PlacementObject> placementObjects = new List<PlacementObject> ();

		public List<Door> doors = new List<Door>();
		public List<Switch> switchs = new List<Switch>();
		public List<PuzzleSwitch> puzzleswitchs = new List<PuzzleSwitch>();
		
		public List<FlowerSpRecoveryData> flowerSpRecoveries = new List<FlowerSpRecoveryData>();
		public List<MonitoringCameraObjectData> monitoringCameraObjects = new List<MonitoringCameraObjectData>();
		public List<QuickSandData> quickSands = new List<QuickSandData>();
		public List<MoveObjectData> moveObjects = new List<MoveObjectData>();
		public List<RecoverCapsuleData> recoverCapsules = new List<RecoverCapsuleData>();
		
		// ネットワーク収集、ステージディープコピー用のコンストラクタ
		public Stage(QuestGenerateModel.Stage s, StageData map) {
			// map is the shared cached StageData, while enemies, treasures and gimmicks get new
			// per-stage slots.
			data = s;
			this.map = map;
			
			// 敵データ設定
			foreach (var enemy in data.stageEnemies) {
				// Each stage enemy is matched to its parameters by smonId; an enemy without
				// parameters is left out.
				QuestGenerateModel.Stage.EnemyParam enemyParam = null;
				foreach (var e in data.stageEnemyParams) {
					if ((int)e.smonId == (int)enemy.smonId) {
						enemyParam = e;
						break;
					}
				}
				if (enemyParam != null) {
					enemies.Add(new Enemy(enemyParam, enemy));
				}
			}
			
			// 宝箱データ設定
			foreach (var treasure in data.stageTreasures) {
				treasureBoxs.Add(new TreasureBox(treasure));
			}

			// Layout objects are grouped by object id and server entries by spawn id, so every
			// layout object sharing a spawn id links to the same server entry.
			var placementObjectDict = new Dictionary<int, List<global::PlacementObject.SaveData>>();
			var stageObjectDict = new Dictionary<int, QuestGenerateModel.Stage.PlacementObject>();

			// 配置オブジェクト
			foreach( var place in map.Objects ) { // stage.csから設置オブジェクトを取ってくる
				if (!placementObjectDict.ContainsKey(place.objectId))
					placementObjectDict.Add(place.objectId, new List<global::PlacementObject.SaveData>());
				placementObjectDict[place.objectId].Add(place);
			}
			foreach (var pl in data.stageObjects)
			{
				// When several server entries share a spawn id, the first one wins.
				if (!stageObjectDict.ContainsKey(pl.spawnId))
					stageObjectDict.Add(pl.spawnId, pl);
			}

			// Objects with no server entry become non-main; a single match becomes main; several
			// matches get one main picked at random.
			foreach (var kv1 in placementObjectDict)
			{
				var spawnId = kv1.Key;
				if (!stageObjectDict.ContainsKey(spawnId))
				{
					foreach (var pl in kv1.Value)
						AddPlacemetObject(pl, null, false);
				}
				else if (kv1.Value.Count == 1)
				{
					AddPlacemetObject(kv1.Value[0], stageObjectDict[spawnId], true);
				}
				else if (kv1.Value.Count > 1)
				{
					// 配置候補が複数あれば、ランダムに一つを操作対象にする
					var index = UnityEngine.Random.Range(0, kv1.Value.Count);
					// With 3 candidates and a random index of 1, the second candidate is main and
					// the other two are not.
					var i = 0;
					foreach (var pl in kv1.Value)
					{
						if (i == index)
							AddPlacemetObject(pl, stageObjectDict[spawnId], true);
						else
							AddPlacemetObject(pl, stageObjectDict[spawnId], false);
						i++;
					}
				}
			}
			
			// ドア
			foreach (var door in map.Doors) {
				// GenerateClientStageを元に、ドアの役割と配置を判定するための収集
				var d = data.stageDoors.Find(o => o.spawnId == door.doorId);// ドアの配置情報
				// The server entry may be null when no door has a matching spawn id.
				doors.Add(new Door(door, d));
			}
		}


		/// <summary>
		/// Sorts an object into a gimmick list by substring of its script name. PuzzleSwitch is
		/// tested before Switch because "Switch" also matches PuzzleSwitch names; unknown or
		/// missing scripts go to placementObjects.
		/// </summary>
		private void AddPlacemetObject(global::PlacementObject.SaveData place, QuestGenerateModel.Stage.PlacementObject generate, bool isMain)
		{
			var pd = GlobalDataManager.I.GetPlacementObjectData(place.GetTypeId());

			if (pd != null && !string.IsNullOrEmpty(pd.script))
			{
				if (pd.script.Contains("PuzzleSwitch")) {
					puzzleswitchs.Add(new PuzzleSwitch(place, generate, isMain));
					return;
				}
				else if (pd.script.Contains("Switch")) {
					switchs.Add(new Switch(place, generate, isMain));
					return;
				}
				else if (pd.script.Contains("FlowerSpRecovery")) {
					flowerSpRecoveries.Add(new FlowerSpRecoveryData(place, generate, isMain));
					return;
				}
				else if (pd.script.Contains("MonitoringCameraObject") || pd.script.Contains("EnemyTube")) {
					// EnemyTube objects share the monitoring camera list.
					monitoringCameraObjects.Add(new MonitoringCameraObjectData(place, generate, isMain));
					return;
				}
				else if (pd.script.Contains ("QuickSand")) {
					quickSands.Add(new QuickSandData(place, generate, isMain));
					return;
				}
				else if (pd.script.Contains("MoveObject"))
				{
					moveObjects.Add(new MoveObjectData(place, generate, isMain));
					return;
				}
				else if (pd.script.Contains("RecoverCapsule"))
				{
					recoverCapsules.Add(new RecoverCapsuleData(place, generate, isMain));
					return;
				}
			}

			// デフォルトに配置(サポートしていないギミック)
			placementObjects.Add(new PlacementObject(place, generate, isMain));
		}

	}
	#endregion
}
