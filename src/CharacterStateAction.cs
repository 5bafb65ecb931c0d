/*
 * Runs a character's skill or scripted action as a state. Setup with a skill id builds one action
 * per attack id that passes the optional filter, plus tap variants when the skill is touchable;
 * SetupSkillPath and SetupActionObjectTable instead install a single action table. Update advances
 * the shared Timer through the current ActionObjectTable and moves on, or goes idle, when the
 * owner's ActingAction drops to None. It then drives movement from whichever mode was started:
 * target time, roll, easing rotation, or plain speed. A tap motion can interrupt the current table
 * after CacheCurrentActionObject and hand back through EndTapActionObject, and OnExit tears down
 * collisions, effects, tweens and callbacks.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// キャラクター行動ステート(固定行動&スキル等).
/// </summary>
public class CharacterStateAction : CharacterState
{
	/// <summary>
	/// Pairs an attack table row with an instantiated copy of the action asset loaded for it.
	/// </summary>
	public class Action
	{
		public AttackTable.Data data;
		public ActionObjectTable aot;
	}

	/// <summary>
	/// Seconds between coop move packets while the user can control; 0.2 means at most about five
	/// broadcasts per second.
	/// </summary>
	private const float SYNC_CAN_CONTROLL_INTERVAL = 0.2f;
	protected ActionObjectTable actionObjectTable;
	protected ActionSkillTable.Data skill;

	/// <summary>再生中のアクション番号</summary>
	public int nowPlayingActionId;

	/// <summary>滑らかに回転可能/falseの場合は瞬時に回転/</summary>
	public bool isLookTarget;

	/// <summary>
	/// Stays -1 until Setup runs; OnExitByCoopPuppet compares it with the idle state's previous
	/// skill id.
	/// </summary>
	protected int skillId = -1;
	protected string skillPath = string.Empty;

	/// <summary>
	/// UpdateSkill plays actions in order, indexed by nowPlayingActionId. touch_actions is filled
	/// attack by attack, so with two attacks and TouchActionLength 3 the index PlayTapActionObject
	/// takes runs from 0 to 5.
	/// </summary>
	public List<Action> actions = new List<Action>();
	public List<Action> touch_actions = new List<Action>();

	/// <summary>移動ベクトル</summary>
	public Quaternion moveRotation = Quaternion.identity;

	/// <summary>攻撃移動する(X時間で目標に到達する)</summary>
	private float targetDistance;
	/// <summary>
	/// A positive value turns on the move-to-target mode in Update; zero means off.
	/// </summary>
	private float moveTargetTime;
	private float moveTargetTimer = 0f;

	/// <summary>ローリングしながら移動する(X時間でローリング1回転)</summary>
	private float moveRollTime;
	/// <summary>
	/// A positive value turns on the rolling move mode in Update; zero means off.
	/// </summary>
	private float moveRollTimer = 0f;

	/// <summary>easeOutで移動する</summary>
	private bool isEasingRotate;
	/// <summary>
	/// Heading captured when the move-rotation easing starts, so the eased moveRotation turns
	/// relative to a fixed direction instead of the changing body forward.
	/// </summary>
	private Vector3 easingBaseForward;

	/// <summary>移動速度</summary>
	public float moveSpeed;


	/// <summary>スキル発動時のキャラの直立方向</summary>
	public float initialRotation;

	/// <summary>スキル発動時のキャラの座標(地面上)</summary>
	public Vector3 initialPosition;

	/// <summary>完了時の追加処理</summary>
	public System.Action onCompleteAction;

	/// <summary>スキル前のSP</summary>
	protected int spBeforeSkill = 0;

	public bool IsRolling;

	public bool isThinkingValid = true;

	/// <summary>
	/// Starts at the full interval, so the first eligible Update sends a packet at once.
	/// </summary>
	private float syncCanControllElapsedTime = SYNC_CAN_CONTROLL_INTERVAL;

	/// <summary>
	/// Non-null only while a tap motion is interrupting the current table; IsPlayingTapActionObject
	/// uses it as the tap-playing flag.
	/// </summary>
	private CachedActionObject _cachedActionObject = null;

	private CharacterStateAction.SKILL_TYPE _skillType = CharacterStateAction.SKILL_TYPE.NONE;

	public enum SKILL_TYPE
	{
		NONE = 0,
		CHARA_ACTION_SKIL = 1,
		WEAPON_ACTION_SKILL = 2,
		ADVENTURE_SKILL = 3,
	}

	/// <summary>
	/// スキルのアクションをスキップする条件.
	/// </summary>
	public enum SKIP_ACTION_OBJECT_CONDITION
	{
		/// <summary>無し</summary>
		NONE,

		/// <summary>ターゲットへの距離で判定</summary>
		TARGET_DISTANCE,
	}

	/// <summary>
	/// Null means OnEnter leaves the owner's ActingAction untouched.
	/// </summary>
	protected Character.ActingActionMode? actingAction = null;

	/// <summary>タイマー</summary>
	public float Timer { get; set; }

	/// <summary>スキルデータ</summary>
	public ActionSkillTable.Data Skill
	{
		get { return this.skill; }
	}

	/// <summary>スキルID</summary>
	public int SkillId
	{
		get { return skillId; }
	}

	/// <summary>スキルのモーションパス</summary>
	public string SkillPath
	{
		get { return skillPath; }
	}

	public int SpBeforeSkill
	{
		get { return this.spBeforeSkill; }
		set { this.spBeforeSkill = value; }
	}

	public SKILL_TYPE SkillType
	{
		get { return this._skillType; }
		set { this._skillType = value; }
	}

	public bool IsWeaponSkill()
	{
		return (this._skillType == SKILL_TYPE.WEAPON_ACTION_SKILL) ? true : false;
	}

	/// <summary>アクション中のフラグ</summary>
	public Character.ActingActionMode ActingAction
	{
		get
		{
			return actingAction.HasValue ? actingAction.Value : Character.ActingActionMode.None;
		}
	}

	/// <summary>ダメージを受け付けない攻撃かどうか</summary>
	public bool IsNoDamage
	{
		get;
		set;
	}

	public CharacterStateAction(Character p) : base(p)
	{
		IsNoDamage = false;
	}

	public override int GetID()
	{
		return (int)Refer.State.Attack;
	}

	public virtual void Setup(int skillId)
	{
		Setup(skillId,  -1);
	}

	/// <summary>
	/// A filterAttackId above zero restricts loading to that one attack id; -1 or 0 loads every
	/// attack in the skill. An unknown skill id sends the owner idle and returns before any list or
	/// pose is touched. Attacks whose table row or asset is missing are skipped.
	/// </summary>
	public virtual void Setup(int skillId, int filterAttackId)
	{
		bool enabeledFilter = (0 < filterAttackId) ? true : false;

		this.skillId = skillId;

		//スキルテーブルに登録されていなかったら何もしない
		if (!ActionSkillTable.Datas.ContainsKey(skillId)) {
			owner.Idle(false);
			return;
		}

		skill = ActionSkillTable.Datas[skillId];

		foreach (int attackId in skill.attackIds) {
			if (enabeledFilter == true && attackId != filterAttackId) {
				continue;
			}

			Action action = CreateActionFromAttackId(attackId);
			if (action != null) {
				actions.Add(action);
			}

			// Tap variants are loaded for each attack under the names GetTapActId builds, for
			// indices 0 to TouchActionLength - 1.
			if (skill.Touchable == true) {
				for (int i = 0; i < skill.TouchActionLength; i++) {
					Action act = CreateTapAction(attackId, i);
					
					if (act != null) {
						touch_actions.Add(act);
					}
				}
			}
		}

		// Captures the pose that OnEnter restores; ClearParameter then resets timers and movement,
		// and SetupTargetDistance records the distance that the move-to-target mode divides by.
		CalcInitialRotationAndPosition();

		ClearParameter();

		SetupTargetDistance();
	}

	private Action CreateActionFromAttackId(int attackId)
	{
		// スキルテーブルに登録されていなかったら諦める
		if (!AttackTable.Datas.ContainsKey(attackId)) {
			return null;
		}

		AttackTable.Data data = AttackTable.Datas[attackId];

		// アクションファイルが見つからなかったら諦める
		Object asset = Singleton<CharacterManager>.I.LoadAction(data.actionId);
		if (asset == null) {
			return null;
		}

		Action action = new Action();
		action.data = data;
		// Instantiate gives this action its own table copy, so two actions built from the same
		// asset keep separate playback state.
		action.aot = (ActionObjectTable)UnityEngine.Object.Instantiate( asset );

		return action;
	}

	private Action CreateTapAction(int attackId, int index)
	{
		// スキルテーブルに登録されていなかったら諦める
		if (!AttackTable.Datas.ContainsKey(attackId)) {
			return null;
		}

		AttackTable.Data data = AttackTable.Datas[attackId];

		// アクションファイルが見つからなかったら諦める
		Object asset = Singleton<CharacterManager>.I.LoadAction(GetTapActId(data, index));
		if (asset == null) {
			return null;
		}

		Action action = new Action();
		action.data = data;
		action.aot = (ActionObjectTable)UnityEngine.Object.Instantiate(asset);

		return action;
	}

	public static string GetTapActId(AttackTable.Data atkData, int index)
	{
		// For actionId "atk" and index 2 this yields "atk_tap_2".
		return atkData.actionId + "_tap_" + index;
	}

	/// <summary>
	/// ステート用のパラメータをクリア
	/// </summary>
	protected void ClearParameter()
	{
		owner.MoveSpeed = 0f;

		Timer = 0f;
		owner.currentAttack = null;
		moveRotation = Quaternion.identity;
		moveSpeed = 0f;

		moveTargetTime = 0f;
		moveTargetTimer = 0f;
		moveRollTime = 0f;
		moveRollTimer = 0f;

		// AlwaysAnimate keeps the motion advancing even when off screen; OnExit sets
		// BasedOnRenderers again.
		owner.animation.cullingType = AnimationCullingType.AlwaysAnimate;
	}

	/// <summary>
	/// ターゲットまでの距離を計算
	/// </summary>
	private void SetupTargetDistance()
	{
		if (null == owner.TargetObject) {
			targetDistance = 0f;
			return;
		}

		// Measured once at setup, not per frame; Update divides it by moveTargetTime, so 6 units
		// over 0.5 s gives speed 12.
		targetDistance = Vector3.Distance(owner.myTransform.position, owner.TargetObject.myTransform.position);
	}

	/// <summary>
	/// ターゲットに向かって移動するモードをセットアップ
	/// </summary>
	public void StartMoveToTargetTime(float time)
	{
		// While time is positive, Update gives this mode priority over rolling and easing.
		moveTargetTime = time;
		moveTargetTimer = 0f;
	}

	/// <summary>
	/// 回転しながら移動するモードをセットアップ
	/// </summary>
	/// <param name="time">1周するまでの時間</param>
	public void StartMoveToRollTime(float time)
	{
		// With a time of 1 s the move direction turns a full 360 degrees in that second, and the
		// speed peaks at 5 halfway through.
		moveRollTime = time;
		moveRollTimer = 0f;
	}

	/// <summary>
	/// 減速移動する
	/// </summary>
	public void StartMoveDecelerate( float speed, float time )
	{
		// Non-positive speeds are ignored, which leaves any running speed tween in place.
		if (0f >= speed) {
			return;
		}

		// Only one tween may drive moveSpeed at a time, so both named speed tweens are stopped
		// before this one starts.
		iTween.StopByName(owner.gameObject, "MoveDecelerate");
		iTween.StopByName(owner.gameObject, "MoveEase");

		moveSpeed = speed;

		// moveSpeed eases from speed down to 0 with easeOutQuad; Update multiplies it by
		// MoveSpeedCoefficient in the plain and easing-rotation modes.
		iTween.ValueTo(owner.gameObject, iTween.Hash("name", "MoveDecelerate",
			"from", moveSpeed, "to", 0f, "time", time, "easetype", iTween.EaseType.easeOutQuad,
			"onupdate", (iTween.OnUpdateDelegate)((value) => { moveSpeed = value; })));
	}

	/// <summary>
	/// イージングで移動する
	/// </summary>
	public void StartMoveEase( float from, float to, float time, iTween.EaseType easeType )
	{
		// Skipped only when both ends are non-positive; a tween from 0 up to a positive speed
		// still runs.
		if (0f >= from && 0f >= to) {
			return;
		}

		iTween.StopByName(owner.gameObject, "MoveDecelerate");
		iTween.StopByName(owner.gameObject, "MoveEase");

		moveSpeed = from;

		iTween.ValueTo(owner.gameObject, iTween.Hash("name", "MoveEase",
			"from", from, "to", to, "time", time, "easetype", easeType,
			"onupdate", (iTween.OnUpdateDelegate)((value) => { moveSpeed = value; })));
	}

	/// <summary>
	/// キャラを回す
	/// </summary>
	public void StartDirectionRotate(float angle, float time)
	{
		if (0f >= time) {
			return;
		}

		// The Euler angles are captured once, so each tween value is added to the starting yaw:
		// angle 90 ends 90 degrees from where the turn began.
		Vector3 baseAngle = owner.myTransform.rotation.eulerAngles;

		// Shares its tween name with StartDirectionRotateEasing, so the single stop in OnExit
		// covers both; no easetype is passed, so iTween's default applies.
		iTween.ValueTo(owner.gameObject, iTween.Hash("name", "DirectionRotateEasing",
			"from", 0f, "to", angle, "time", time,
			"onupdate", (iTween.OnUpdateDelegate)((value) =>
			{
				// TargetRotate is set to the same value as the transform, so both agree at each
				// tween step.
				owner.myTransform.rotation = owner.TargetRotate = Quaternion.Euler(baseAngle.x, baseAngle.y + value, baseAngle.z);
			})));
	}

	/// <summary>
	/// キャラをイージングで回す
	/// </summary>
	public void StartDirectionRotateEasing(float angle, float time)
	{
		if (0f >= time) {
			return;
		}

		Vector3 baseAngle = owner.myTransform.rotation.eulerAngles;

		iTween.ValueTo(owner.gameObject, iTween.Hash("name", "DirectionRotateEasing",
			"from", 0f, "to", angle, "time", time, "easetype", iTween.EaseType.easeOutQuart,
			"onupdate", (iTween.OnUpdateDelegate)((value)=> 
			{
				owner.myTransform.rotation = owner.TargetRotate = Quaternion.Euler( baseAngle.x, baseAngle.y + value, baseAngle.z );
			})));
	}

	/// <summary>
	/// 移動方向をイージングで回す
	/// </summary>
	public void StartMoveRotateEasing(float angle, float time)
	{
		if (0f >= time) {
			return;
		}

		// isEasingRotate makes Update steer by moveRotation applied to the heading captured here
		// until the tween's oncomplete clears it.
		isEasingRotate = true;
		easingBaseForward = owner.myTransform.forward;

		// The easing is relative to the current moveRotation yaw, not to the body's facing.
		Vector3 baseAngle = moveRotation.eulerAngles;

		iTween.ValueTo(owner.gameObject, iTween.Hash("name", "RotateMoveEasing",
			"from", 0f, "to", angle, "time", time, "easetype", iTween.EaseType.easeOutQuart,
			"onupdate", (iTween.OnUpdateDelegate)((value) =>
			{
				moveRotation = Quaternion.Euler(baseAngle.x, baseAngle.y + value, baseAngle.z);
			}),
			"oncomplete", (System.Action)(()=> 
			{
				isEasingRotate = false;
			})));
	}

	/// <summary>
	/// モーションパスからセットアップ
	/// </summary>
	public bool SetupSkillPath(string skillPath, Character.ActingActionMode? actingAction = null, System.Action onComplete = null)
	{
		// Stored even when loading fails, so SkillPath reports the requested path, which OnExit
		// compares.
		this.skillPath = skillPath;
        
		// load action
		var load_asset = Singleton<CharacterManager>.I.LoadAction(skillPath);
		// action file not found
		if (load_asset == null) {
			// Returns false and leaves the previous table, timers and callbacks in place.
			return false;
		}

		actionObjectTable = (ActionObjectTable)UnityEngine.Object.Instantiate(Singleton<CharacterManager>.I.LoadAction(skillPath));

		// 滑らかに回転可能/falseの場合は瞬時に回転/
		isLookTarget = actionObjectTable.isLookTarget;

		// アクション中のフラグ
		this.actingAction = actingAction;

		// 座標と方向を計算
		CalcInitialRotationAndPosition();

		ClearParameter();

		// Callbacks are combined with +=, so each successful call adds one more; OnExit invokes
		// them all.
		if (onComplete != null) {
			// 終了時の処理を登録
			onCompleteAction += onComplete;
		}

		return true;
	}

	/// <summary>
	/// ActionObjectTableからセットアップ
	/// </summary>
	public void SetupActionObjectTable(ActionObjectTable aot)
	{
		// Uses the given table as is, without Instantiate, and changes neither actingAction nor
		// the completion callbacks.
		actionObjectTable = aot;

		// 滑らかに回転可能/falseの場合は瞬時に回転/
		isLookTarget = actionObjectTable.isLookTarget;

		// 座標と方向を計算
		CalcInitialRotationAndPosition();
        ClearParameter();
	}


	/// <summary>
	/// オーバーライドメソッド : 開始処理.
	/// </summary>
	override public void OnEnter(IState prev_state)
	{
		// 座標と方向を設定
		owner.myTransform.position = initialPosition;
		// Rotation is applied through TargetRotate, built around the up axis from the yaw captured
		// at setup.
		owner.TargetRotate = Quaternion.AngleAxis(initialRotation, Vector3.up);

		// アクション中のフラグを設定
		if (actingAction.HasValue) {
			owner.ActingAction = ActingAction;
		}

		// ターゲットしていない状態のタイマーをリセット
		owner.ResetNonTargetingTimer();

		// Attack flash setup runs only for characters with stage enemy data; without a skill it
		// falls back to the near-attack category.
		if (owner.stageEnemyData != null) {
			Refer.ActionSkillCategory act = Refer.ActionSkillCategory.NearAttack;
			if (skill != null) {
				act = skill.category;
			}
			owner.SetupAttackFlash(act);
		}
	}

	/// <summary>
	/// Left empty, so the base Start does not run for this state.
	/// </summary>
	override public void Start()
	{
	}

	/// <summary>
	/// アクション中の移動コピーを送る  
	/// </summary>
	private void SyncActionMove()
	{
		// Runs only in coop, and only for characters that are not puppets.
		if (!Singleton<CoopManager>.I.IsCoop || owner.IsPuppet) {
			return;
		}

		UserController controlable = owner.controller as UserController;
		// The interval counter advances only while a user controller can control; otherwise it
		// keeps its last value.
		if (controlable != null && controlable.CanControll) {
			syncCanControllElapsedTime += Singleton<TimeManager>.I.DeltaTime3D;
			if (syncCanControllElapsedTime >= SYNC_CAN_CONTROLL_INTERVAL) {
				// The counter resets at every interval even when this character is neither
				// original nor standalone and nothing is sent.
				if (owner.IsOriginal || owner.IsStandalone) {
					Coop_Model_ActionSkillMove packet = new Coop_Model_ActionSkillMove(owner, this.moveRotation, this.moveSpeed);
					Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(packet, true);
				}
				syncCanControllElapsedTime = 0f;
			}
		}
	}

	/// <summary>
	/// オーバーライドメソッド : 更新処理.
	/// </summary>
	override public IState Update()
	{
		// スキルから
		if (skill != null) {
			// Skill mode: UpdateSkill chooses and advances the current action.
			UpdateSkill();
		} else if (actionObjectTable != null) {
			// Path or table mode: once the table ends the owner's ActingAction, the character goes
			// idle.
			Timer = UpdateActionObjectTable(Timer);

			// アクションが終わってたら待機
			if (owner.ActingAction == Character.ActingActionMode.None) {
				owner.Idle(false);
				return this;
			}
		} else {
			// スキルが無い場合は待機
			owner.Idle(false);
			return this;
		}

		// While isLookTarget is set, TargetRotate follows the target's weak point every frame,
		// flattened to the ground plane by zeroing y.
		if (isLookTarget) {
			// タップモーション中はターゲットを向かないように
			if (owner.IsNowUserTouching && owner.IsCanTouchAndLookTarget) {
				// Returning here also skips movement and coop sync for this frame.
				return this;
			}

			// ターゲットの方へ向かせる
			if (null != owner.TargetObject)
			{
				Vector3 vec = owner.TargetObject.GetWeakPointTransform().position - owner.myTransform.position;
				vec.y = 0f;
				owner.TargetRotate = Util.LookRotation(vec);
			}
		}

		// Movement modes exclude each other and are checked in this order: target time, roll,
		// easing rotation, then plain speed along the body forward.
		if (0f < moveTargetTime) {
			// ターゲットに向かっていく
			owner.MoveDirection = moveRotation * owner.myTransform.forward;

			moveTargetTimer += Singleton<TimeManager>.I.DeltaTime3D;
			// Constant speed covers the recorded distance in moveTargetTime; when time runs out or
			// there was no target, the mode switches off and later frames fall through to the
			// other modes.
			if (moveTargetTime > moveTargetTimer && 0f < targetDistance) {
				owner.MoveSpeed = targetDistance / moveTargetTime;
			}
			else {
				moveTargetTime = 0f;
				moveTargetTimer = 0f;
			}
		}
		else if (0f < moveRollTime) {
			// ぐるぐる回りながら移動する
			moveRollTimer += Singleton<TimeManager>.I.DeltaTime3D;
			if (moveRollTime > moveRollTimer) {
				// The direction turns around world forward: a quarter of the way through a 1 s
				// roll it points 90 degrees to the right.
				owner.MoveDirection = Quaternion.AngleAxis(moveRollTimer * 360f, Vector3.up) * Vector3.forward;
				// Speed follows half a sine wave over the roll: 0 at the start and end, 5 in the
				// middle.
				owner.MoveSpeed = Mathf.Sin(Mathf.Deg2Rad * ((moveRollTimer / moveRollTime) * 180f)) * 5f;
			}
			else {
				moveRollTime = 0f;
				moveRollTimer = 0f;
			}
		}
		else if (isEasingRotate) {
			// 真横へ曲がりながら移動する
			owner.MoveDirection = moveRotation * easingBaseForward;
			owner.MoveSpeed = moveSpeed * owner.MoveSpeedCoefficient;
		}
		else {
			// BODYケースのforwardに向かっていく
			owner.MoveDirection = moveRotation * owner.myTransform.forward;
			owner.MoveSpeed = moveSpeed * owner.MoveSpeedCoefficient;
		}

		SyncActionMove();

		return this;
	}

	/// <summary>
	/// 現在のアクションオブジェクトの最初のモーションを再生する
	/// </summary>
	public void ApplyFirstMotion()
	{
		// Prefers the first skill action's table, falls back to the installed table, and returns
		// quietly when neither exists or it has no action objects.
		ActionObjectTable curTbl = null;
		if (actions != null && 0 < actions.Count) {
			Action action = actions[0];
			curTbl = action.aot;
		}

		if (curTbl == null) {
			curTbl = actionObjectTable;
		}

		if (curTbl == null) {
			return;
		}

		if (curTbl.actionObjects.Count <= 0) {
			return;
		}

		owner.animation.Play(curTbl.actionObjects[0].animeName);
	}

	/// <summary>
	/// スキル更新処理.
	/// </summary>
	private void UpdateSkill()
	{
		// A true result from UpdateRolling skips the whole skill step for this frame.
		if (owner.controller.UpdateRolling()) {
			return;
		}

		// すべてのアクションを行った場合、終了させる
		if (nowPlayingActionId >= actions.Count) {
			owner.controller.OverStateActionArray(skillId, Timer);
			return;
		}

		// アクションが切り替わった時の初期化
		Action action = actions[nowPlayingActionId];
		// currentAttack acts as the change detector: ClearParameter nulls it, so the first frame
		// initialises action 0.
		if (owner.currentAttack != action.data) {
			owner.currentAttack = action.data;

			// The owner's acting mode for this action depends on whether the skill can be
			// cancelled.
			if (skill.isCancelable == true) {
				owner.ActingAction = Character.ActingActionMode.IsCancelable;
			}
			else {
				owner.ActingAction = Character.ActingActionMode.Normal;
			}

			actionObjectTable = action.aot;
			isLookTarget = actionObjectTable.isLookTarget;

			owner.CleanupSensorArea();

			if (owner.EquipWeapon != null) {
				// 残像表示
				owner.EquipWeapon.SetTrailActive(true);
			}
		}

		//モーションが終わっていない場合はアクションを再生
		if (owner.ActingAction == Character.ActingActionMode.Normal || owner.ActingAction == Character.ActingActionMode.IsCancelable) {
			if (actionObjectTable != null) {
				Timer = UpdateActionObjectTable(Timer);
			}
			else {
				owner.ActingAction = Character.ActingActionMode.None;
			}
		}

		// アクションが終了している場合は次のアクションへ
		if (owner.ActingAction == Character.ActingActionMode.None) {
			// While a tap motion is interrupting, its table keeps playing and the action index
			// does not advance.
			if (IsPlayingTapActionObject()) {
				if (actionObjectTable != null) {
					Timer = UpdateActionObjectTable(Timer);
				}
			}
			else {
				nowPlayingActionId++;
			}
		}
	}

	/// <summary>
	/// 現在タップモーションを再生中だったら true を返す
	/// </summary>
	public bool IsPlayingTapActionObject()
	{
		if (_cachedActionObject != null) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// タップモーションを再生
	/// </summary>
	public void PlayTapActionObject(int index)
	{
		// Out-of-range indices are ignored; otherwise the tap table replaces the current one from
		// time 0, so CacheCurrentActionObject must run first for EndTapActionObject to return.
		int count = touch_actions.Count();
		if (touch_actions.Count() <= index) {
			return;
		}

		if (count <= index) {
			return;
		}

		Timer = 0f;
		actionObjectTable = touch_actions[index].aot;
	}

	/// <summary>
	/// 他のアクション実行中の情報をキャッシュしておく
	/// </summary>
	public void CacheCurrentActionObject()
	{
		// Captures Timer, the current table and the owner's ActingAction; a second call overwrites
		// the first snapshot.
		_cachedActionObject = new CachedActionObject(Timer, actionObjectTable, owner.ActingAction);
	}

	/// <summary>
	/// アクションを終了を報告して、実行中のアクションのキャッシュがあれば再実行する
	/// </summary>
	public void EndTapActionObject()
	{
		// Does nothing when no snapshot exists; otherwise restores the saved table, time and mode,
		// clears the tap flag, and asks the table to resume from that time.
		if (_cachedActionObject == null) {
			return;
		}

		Timer = _cachedActionObject.startTime;
		actionObjectTable = _cachedActionObject.actionObjectTable;
		owner.ActingAction = _cachedActionObject.actingActionMode;
		_cachedActionObject = null;

		actionObjectTable.ResumeActionObject(owner, skill, this.Timer);
	}

	/// <summary>
	/// 現在再生中のActionObjectをスキップする
	/// </summary>
	public void SkipCurrentActionObject(int targetActionId)
	{
		// Acts only when the caller's action id still matches the playing one, so a request made
		// for an earlier action is ignored.
		if (nowPlayingActionId != targetActionId) {
			return;
		}

		if (nowPlayingActionId >= actions.Count) {
			return;
		}

		// ActionObjectTableリストの中であるひとつのActionObjectをスキップして開始時間を求める
		float now = 0f;
		float nextTime = 0f;
		foreach (Action ac in actions) {
			foreach (ActionObject aot in ac.aot.ActionObjects) {
				nextTime = now + aot.time;
				if (Timer < nextTime) {
					break;
				}

				now = nextTime;
			}
			if (Timer < nextTime) {
				break;
			}
		}

		Timer = nextTime;
	}

	/// <summary>
	/// アクションの切り替え
	/// </summary>
	protected float UpdateActionObjectTable(float timer)
	{
		// A null table leaves the timer unchanged; otherwise the table returns the next timer
		// value.
		if (actionObjectTable == null) {
			return timer;
		}
		return actionObjectTable.UpdateActionObject(owner, this.skill, timer);
	}

	/// <summary>
	/// パペットキャラ専用処理 ステートから抜ける際に呼ばれる.
	/// </summary>
	/// <param name="next_state">遷移先のステート</param>
	private void OnExitByCoopPuppet(IState next_state)
	{
		// Only a switch to idle that recorded a previous skill matters; if it is this skill and
		// the recorded time is ahead of Timer, the table is run once to that time.
		CharacterStateIdle idle_state = next_state as CharacterStateIdle;
		if (idle_state == null) {
			return;
		}

		if (idle_state.PrevSkillId == -1) {
			return;
		}

		if (idle_state.PrevSkillId == this.skillId && idle_state.PrevActionTime > this.Timer) {
			// CurrentState is set to CurrentStateForOnExit for the update call and then restored,
			// so code that reads the current state during it sees that state.
			IState bkup = this.owner.StateContext.CurrentState;
			this.owner.StateContext.CurrentState = this.owner.StateContext.CurrentStateForOnExit;

			this.Timer = UpdateActionObjectTable(idle_state.PrevActionTime);

			this.owner.StateContext.CurrentState = bkup;
		}
	}

	/// <summary>
	/// オーバーライドメソッド : ステートを抜けるときに呼ばれる.
	/// </summary>
	/// <param name="next_state">遷移先のステート</param>
	override public void OnExit(IState next_state)
	{
		Player player = owner as Player;

		// In two-player coop, a player whose skill path equals the action-skill motion name for
		// its weapon type and job style is deactivated; coop puppets run the catch-up step.
		if (Singleton<CoopManager>.IsValid()) {

			// CoopのSoloモードかつプレーヤーの場合 2P用に一時的に改修 ---

			if (Singleton<CoopManager>.I.IsCoop2p &&
				null != player &&
				this.SkillPath == Motion.GetActionNameByCommon((int)Refer.MotionCategory.ACTION_SKILL, 0, (int)player.unit.Card.WeaponType, player.jobStyleScene)) {
				this.owner.gameObject.SetActive(false);
			}

			// Coopパペットの終了処理
			if (Singleton<CoopManager>.I.IsCoop && owner.IsPuppet) {
				OnExitByCoopPuppet(next_state);
			}
		}

		// The action-end hooks run before collisions and effects are removed.
		owner.OnActionEnd(this.skill);
		owner.OnActionEndAfter(this);

		DestroyAllAttackCollision();

		// Effects are destroyed only while the owner still reports an acting action.
		if (owner.IsActingAction()) {
			DestroyAllEffects();
		}

		// Completion callbacks fire after cleanup and are not cleared here.
		if (onCompleteAction != null) {
			onCompleteAction();
		}

		if (owner.animation != null) {
			owner.animation.cullingType = AnimationCullingType.BasedOnRenderers;
		}

		// The end of a player's action gives its control back, as its motion's animation event would.
		if (null != player) {
			player.SetCanUserControll();
		}

		// モーション移動を止める
		iTween.StopByName(owner.gameObject, "MoveDecelerate");
		iTween.StopByName(owner.gameObject, "MoveEase");
		iTween.StopByName(owner.gameObject, "DirectionRotateEasing");
		iTween.StopByName(owner.gameObject, "RotateMoveEasing");
	}

	/// <summary>攻撃判定をすべて削除</summary>
	public void DestroyAllAttackCollision()
	{
		var attackCollisions = owner.GetComponentsInChildren<AttackCollision>(true);
		foreach (var atkCol in attackCollisions) {
			// Inactive children are included; collisions under this character that belong to
			// another attacker are left alone.
			if (owner != atkCol.Attacker) {
				continue;
			}
			atkCol.Release();
		}
	}

	/// <summary>エフェクトをすべて削除</summary>
	public void DestroyAllEffects()
	{
		if (null != actionObjectTable)
			actionObjectTable.DestroyAllEffects();
	}

	/// <summary>
	/// 現在のActionObjectの再生終了時間を求める(重い処理)
	/// </summary>
	protected float GetCurrentActionObjectEndTime()
	{
		// Sums durations across actions until reaching the playing action's current object, giving
		// its end on the shared timeline; returns 0 if it is not found. nowPlayingActionId must be
		// in range whenever actions is non-empty.
		float now = 0f;
		foreach (Action ac in actions) {
			foreach (ActionObject actObj in ac.aot.actionObjects) {
				now += actObj.time;

				if (actObj == actions[nowPlayingActionId].aot.currentActionObj) {
					return now;
				}
			}
		}

		return 0f;
	}

	/// <summary>
	/// 次のアクションステップを即時実行する
	/// </summary>
	public void ForcePlayNextAction()
	{
		// Adds one 30 fps frame, so an end of 1.2 puts Timer at about 1.2333, just past that
		// object.
		Timer = GetCurrentActionObjectEndTime() + (1f / 30f);//30fps
	}

	/// <summary>
	/// 直立方向と座標を計算
	/// </summary>
	protected void CalcInitialRotationAndPosition()
	{
		initialPosition = owner.myTransform.position;

		// ターゲット位置を向かせるとき
		if (isLookTarget &&
			owner.TargetObject != null) {
			Vector3 vec = owner.TargetObject.GetWeakPointTransform().position - owner.myTransform.position;
			initialRotation = Util.LookRotation(vec).eulerAngles.y;
		}
		else {
			initialRotation = owner.myTransform.rotation.eulerAngles.y;
		}
	}

	/// <summary>
	/// Follows the public isThinkingValid field, which defaults to true.
	/// </summary>
	override public bool IsThinkingValid()
	{
		return isThinkingValid;
	}

	/// <summary>
	/// Immutable snapshot of the interrupted table, its time and acting mode, used to resume after
	/// a tap motion.
	/// </summary>
	private class CachedActionObject
	{
		public CachedActionObject(float startTime, ActionObjectTable actionObjectTable, Character.ActingActionMode actingActionMode)
		{
			this.startTime = startTime;
			this.actionObjectTable = actionObjectTable;
			this.actingActionMode = actingActionMode;
		}

		public float startTime { get; private set; }
		public ActionObjectTable actionObjectTable { get; private set; }
		public Character.ActingActionMode actingActionMode { get; private set; }
	}
}
