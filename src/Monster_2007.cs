/*
 * Runs a boss that fights in one of three weapon modes: Sword, Fist and Vajra. Each mode has its
 * own animations, hand effects, weapon-type resistances and mode-change skill. Start builds the
 * modes, picks the opening one from the enemy's cluster id and writes the mode state into the AI
 * parameters. On the owning client, Update counts down change triggers and, when one fires, picks
 * a target mode and sets the AI's change-enable flag. OnPreModeChange and OnModeChange then move
 * one step at a time along the Sword, Fist, Vajra cycle until the target is reached. Vajra mode
 * also runs a counter barrier that hurts nearby characters, and a catch sphere grabs characters
 * while catcherRadius is above zero.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// ドラセナ　レベルデザイン用一章ボス
/// </summary>
public class Monster_2007 : BossMonster
{
	/// <summary>
	/// Share of MaxHp that must be lost, counted from the HP at the moment the triggers are reset,
	/// before HP alone forces a mode change.
	/// </summary>
	private const float AttackModeLowHpRate  = 0.3f; // モード変更のためのHP閾値
	/// <summary>
	/// Random.Range with ints excludes the maximum, so the attack-count trigger is drawn from 8 to
	/// 11 finished action skills.
	/// </summary>
	private const int AttackModeAttackCountMin = 8;
	private const int AttackModeAttackCountMax = 12; // モード変更するまでの攻撃回数
	/// <summary>
	/// Seconds without being damaged before a change fires; EvaluateDamageData restarts this on
	/// every hit, so only an 18 second lull triggers it.
	/// </summary>
	private const float AttackModeNonDamageTimeMax =  18; // モード変更するまでの被ダメ受けない時間
	private const float AttackModeTimeMin = 27; // モード変更するまでの時間
	/// <summary>
	/// Random.Range with floats includes both ends, so the time trigger falls between 27 and 40.5
	/// seconds.
	/// </summary>
	private const float AttackModeTimeMax = AttackModeTimeMin * 1.5f; // モード変更するまでの時間
	/// <summary>
	/// Cooldown started by a shot-hook forced change; while it is above zero
	/// SetAttackModeForceChange refuses to force another change.
	/// </summary>
	private const float AttackModeForceChangeTimeMax = 30; // ショットフックで無理やり交代後、モードを交代して良い時間

	/// <summary>
	/// Seconds after StartCounterBarrier before the barrier starts hurting anyone.
	/// </summary>
	private const float CounterBarrierDelayTimeMax = 1.0f; // カウンターバリアの発生から攻撃に転じるまでの遅延時間
	/// <summary>
	/// Minimum seconds between two barrier hits on the same character.
	/// </summary>
	private const float CounterBarrierAttackTimerMax  = 0.5f; // カウンターバリア攻撃の間隔

	/// <summary>メインになるモード</summary>
	private AIRuntimeController aiRuntimeController = null;
	/// <summary>喧嘩モードの武器の種類</summary>
	private AttackMode attackMode;
	/// <summary>喧嘩モード</summary>
	private AttackMode[] attackModes;
	/// <summary>モード変更の型</summary>
	private AttackMode.Type changeAttackModeType;
	/// <summary>モード変更アニメ中</summary>
	private bool isModeChanging;
	/// <summary>モード変更するHP閾値</summary>
	private int attackModeLowHp;
	/// <summary>モード変更するまでの攻撃回数</summary>
	private int attackModeAttackCount;
	/// <summary>モード変更するまでの被ダメ受けない時間</summary>
	private float attackModeNonDamageTime;
	/// <summary>モード変更するまでの時間</summary>
	private float attackModeTime;
	/// <summary>ショットフックで無理やり交代後、モードを交代して良い時間</summary>
	private float attackModeForceChangeTime;

	/// <summary>カウンターバリアのエフェクト</summary>
	private EffectController counterBarrierEffect = null;
	/// <summary>カウンターバリア攻撃を開始するまでの遅延時間</summary>
	private float counterBarrierDelayTime = 0;

	/// <summary>ショットフック時のエフェクト</summary>
	private EffectController hitFookShotEffect = null;
	
	/// <summary>攻撃モード種類パラメータ</summary>
	private AISystem.IntParameter attackModeTypeParameter = null;
	/// <summary>攻撃モード変更をしてよいかどうかパラメータ</summary>
	private AISystem.BoolParameter changeAttackModeEnableParameter = null;
	/// <summary>ショットフックヒットで強制モード変更パラメータ</summary>
	private AISystem.BoolParameter attackModeForceChangeParameter = null;
	/// <summary>アクションスキルの選択回数パラメータ</summary>
	private AISystem.IntParameter actionCountParametert = null;

	/// <summary>捕食範囲</summary>
	private float catcherRadius = 0;
	/// <summary>範囲ダメージ攻撃エリア(計算用変数)</summary>
	private float damageArea = 0;

	/** カウンターバリアの攻撃データ */
	private AttackTable.Data counterBarrierAttackTable = null;
	/** カウンターバリアの接触判定制御 */
	private Dictionary<Character, float> counterBarrierAttackTimer = null;

	/// <summary>モード交代判定をするフラグ</summary>
	private bool AttackModeForceChange
	{
		// A missing AI parameter reads as false and swallows writes, so without it a shot hook can
		// never force a change.
		get { return (null != attackModeForceChangeParameter && attackModeForceChangeParameter.Value); }
		set { if(null != attackModeForceChangeParameter) { attackModeForceChangeParameter.Value = value; } }
	}

	protected override void Start()
	{
		// The mode setup below reads defence and stageEnemyData, so it runs after base.Start.
		base.Start();

		// 戦闘モードセットアップ
		SetupAttackMode();

		// 戦闘モード変更用データセットアップ
		SetupAttackModeChangeParams();

		// 戦闘モードがセットアップ出来なかった場合
		if(null == attackMode)
		{
			// Setup has already called Death here; the AI parameters stay unset and Update keeps
			// calling base.Death.
			return;
		}

		// カウンターバリアのデータ取得
		int skillId = GetEnemySkillId(11);
		// The enemy skill at index 11 supplies the barrier's attack data, and only the first
		// attack id of that skill is used.
		int atkId = ActionSkillTable.Datas[skillId].attackIds[0];
		counterBarrierAttackTable = AttackTable.Datas[atkId];

		// The AI may not be ready yet; because aiRuntimeController is never stored here, Update
		// repeats this lookup on its first frame with a controller.
		EnemyAIController ai = controller as EnemyAIController;
		if(null != ai && null != ai.aiRuntimeController)
		{
			// 攻撃モードの取得と初期化
			attackModeTypeParameter = ai.aiRuntimeController.controller.GetParameter("AttackModeType") as AISystem.IntParameter;
			if(null != attackModeTypeParameter)
			{
				attackModeTypeParameter.Value = (int)attackMode.MyType;
			}

			// 攻撃モードが交代して良いか取得と初期化
			changeAttackModeEnableParameter = ai.aiRuntimeController.controller.GetParameter("ChangeAttackModeTypeEnable") as AISystem.BoolParameter;
			if(null != changeAttackModeEnableParameter)
			{
				// Always false at this point, because changeAttackModeType was just set equal to
				// the opening mode.
				changeAttackModeEnableParameter.Value = (changeAttackModeType != attackMode.MyType);
			}

			// 攻撃モードの強制変更モードの取得と初期化
			attackModeForceChangeParameter = ai.aiRuntimeController.controller.GetParameter("AttackModeForceChange") as AISystem.BoolParameter;
			// Clears the force flag through the property, which does nothing when the parameter
			// was not found.
			AttackModeForceChange = false;

			// アクションスキルの選択回数の取得
			actionCountParametert = ai.aiRuntimeController.controller.GetParameter("ActionCount") as AISystem.IntParameter;
			if(null != actionCountParametert)
			{
				actionCountParametert.Value = 0;
			}
		}
	}

	/// <summary>
	/// 仕様を満たした戦闘モード設定
	/// </summary>
	private void SetupAttackMode()
	{
		// ステージを特定する(範囲ダメージで使用する)
		InGameManager.Stage stage = null;
		// Finds the stage whose enemy list holds this enemy; stage stays null when none does.
		foreach(KeyValuePair<int, InGameManager.Stage> kvp in Singleton<InGameManager>.I.stages)
		{
			if(kvp.Value.enemies.Contains(this.stageEnemyData))
			{
				stage = kvp.Value;
				break;
			}
		}

		// 戦闘モードの作成
		BattleModeSword modeSword = new BattleModeSword();
		BattleModeFist modeFist = new BattleModeFist();
		BattleModeVajra modeVajra = new BattleModeVajra();
		// Array order matches the Type enum, so a cluster id of 0, 1 or 2 indexes straight into
		// it.
		attackModes = new AttackMode[]{ modeSword, modeFist, modeVajra };

		// 戦闘モードの設定
		modeSword.Setup(  modeFist, GetEnemySkillId(0), defence, stage, stageEnemyData.data.group);
		// Each mode is given the one after it in the cycle Sword to Fist to Vajra to Sword as
		// NextAttackMode, plus the mode-change skill from enemy skill slots 0, 4 and 8.
		modeFist.Setup( modeVajra, GetEnemySkillId(4), defence, stage, stageEnemyData.data.group);
		modeVajra.Setup(  modeSword, GetEnemySkillId(8), defence, stage, stageEnemyData.data.group);

		// エラー判定
		string errorStr = string.Empty;
		// Error messages from all failing modes are joined with newlines, but only whether any
		// exist decides the outcome.
		foreach(AttackMode attackMode in attackModes)
		{
			if(attackMode.IsError)
			{
				if(!string.IsNullOrEmpty(errorStr)) { errorStr += "\n"; }
				errorStr += attackMode.ErrorMsg;
			}
		}
		if(!string.IsNullOrEmpty(errorStr))
		{
			// This is the overriding Death, which stops the barrier and weapon effects; attackMode
			// stays null, so Start stops early.
			Death();
			return;
		}

		// 戦闘モードセットアップ完了
		// クラスタIDの取得
		int clusterId = stageEnemyData.data.clusterId;
		// Only cluster ids 0 to 2 are accepted and select Sword, Fist or Vajra; for example,
		// clusterId 2 opens in Vajra and raises the barrier.
		if(!(0 <= clusterId && clusterId < (int)AttackMode.Type.MAX))
		{
			Death();
			return;
		}

		// クラスタIDから攻撃モードを特定する
		attackMode = attackModes[clusterId];
		// The target starts equal to the current mode, which means no change is pending.
		changeAttackModeType = attackMode.MyType;
		isModeChanging = false;

		// 武器エフェクトの設定
		PlayWeaponEffect(attackMode);

		// 拳の場合はバリアを開始する
		if(attackMode.MyType == AttackMode.Type.Vajra)
		{
			// The barrier exists only in Vajra mode; StartCounterBarrier also creates the timer
			// dictionary that Update's barrier check needs.
			StartCounterBarrier();
		}
	}

	/// <summary>
	/// Rearms every change trigger at once; it runs at Start and whenever Update chooses a new
	/// target, so the same trigger does not fire again next frame.
	/// </summary>
	private void SetupAttackModeChangeParams()
	{
		attackModeAttackCount = Random.Range(AttackModeAttackCountMin, AttackModeAttackCountMax);
		// Example: MaxHp 1000 and Hp 800 give 800 - 300 = 500, so HP must drop below 500 to
		// trigger.
		attackModeLowHp = Hp - (int)(MaxHp * AttackModeLowHpRate);
		attackModeTime = Random.Range(AttackModeTimeMin, AttackModeTimeMax);
		attackModeNonDamageTime = AttackModeNonDamageTimeMax;
		// Consumes a pending forced change, so one shot-hook hit leads to one target selection.
		AttackModeForceChange = false;
	}

	/// <summary>影を作る</summary>
	protected override void SetupShadow()
	{
		// Bones are searched only when no shadows exist yet, so repeated calls add no duplicates.
		if(0 == shadows.Count)
		{
			string[] find = { "L_leg", "R_leg", "L_knee", "R_knee", "L_foot", "R_foot" };
			SearchShadows(find, myTransform, ref shadows);
		}

		base.SetupShadow(0.85f);
	}

	protected override void Update()
	{
		base.Update();

		// 武器モードがセットアップ出来なかった場合
		if(null == attackMode || attackMode.IsError)
		{
			// Calls base.Death, not this class's override, and does so on every frame while the
			// mode setup stays failed.
			base.Death();
			return;
		}

		// AIControllerが設定されたらAIParamを探す
		if(null == aiRuntimeController)
		{
			// Runs once, on the first frame with an AI runtime controller; after that the field is
			// set and the block is skipped. It sets the same parameters as Start, then releases
			// any caught characters and returns to idle.
			EnemyAIController ai = controller as EnemyAIController;
			if(null != ai)
			{
				aiRuntimeController = ai.aiRuntimeController;
				// 攻撃モードの取得と初期化
				if(null != aiRuntimeController)
				{
					attackModeTypeParameter = ((ai.aiRuntimeController.controller.GetParameter("AttackModeType")) as AISystem.IntParameter);
					if(null != attackModeTypeParameter)
					{
						attackModeTypeParameter.Value = (int)attackMode.MyType;
					}

					changeAttackModeEnableParameter = ai.aiRuntimeController.controller.GetParameter("ChangeAttackModeTypeEnable") as AISystem.BoolParameter;
					if(null != changeAttackModeEnableParameter)
					{
						// 攻撃モードが交代可能か
						changeAttackModeEnableParameter.Value = (changeAttackModeType != attackMode.MyType);
					}
					attackModeForceChangeParameter = ai.aiRuntimeController.controller.GetParameter("AttackModeForceChange") as AISystem.BoolParameter;
					AttackModeForceChange = false;

					// アクションスキルの選択回数の取得
					actionCountParametert = ai.aiRuntimeController.controller.GetParameter("ActionCount") as AISystem.IntParameter;
					if(null != actionCountParametert)
					{
						actionCountParametert.Value = 0;
					}

					ReleaseAllCatchCharacter(false);
					Idle();
				}
			}
		}

		// 攻撃モード交代制御
		if(IsOriginal || IsStandalone)
		{
			// Only the owning client decides on changes; the timers freeze while there is no
			// target or a change is in progress.
			if(null != TargetObject && !isModeChanging)
			{
				float delta = Singleton<TimeManager>.I.DeltaTime3D;
				attackModeTime -= delta;
				attackModeNonDamageTime -= delta;
				// Any one trigger is enough: actions counted by OnActionEnd, HP below the
				// threshold, the time limit, the no-damage limit, or a forced change from a shot
				// hook.
				if(0 >= attackModeAttackCount ||
					// HP
					Hp < attackModeLowHp ||
					// 一定時間経過
					attackModeTime <= 0 ||
					// 非ダメージ時間経過
					attackModeNonDamageTime <= 0
				  ||
					// モード強制変更フラグ
					AttackModeForceChange)
				{
					// OtherType1 and OtherType2 never equal the current mode, so the enable flag
					// below always turns true here.
					changeAttackModeType = attackMode.GetNewAttackModeType();
					if(null != changeAttackModeEnableParameter)
					{
						// 攻撃モードが交代可能か
						changeAttackModeEnableParameter.Value = (attackMode.MyType != changeAttackModeType);
					}
					// If a trigger fires again before the change begins, a fresh target replaces
					// this one.
					SetupAttackModeChangeParams();
				}
			}
		}

		// バリヤの判定
		if(attackMode.MyType == AttackMode.Type.Vajra && !isModeChanging)
		{
			// The barrier hurts only in Vajra mode, outside a mode change, and only after the
			// start delay has run out.
			if(null != counterBarrierAttackTable)
			{
				if(0 < counterBarrierDelayTime)
				{
					counterBarrierDelayTime -= Singleton<TimeManager>.I.DeltaTime3D;
				}
				else
				{
					// The dictionary is null whenever the barrier is stopped, which disables the
					// check.
					if(null != counterBarrierAttackTimer)
					{
						// The value of AttackModeLowHpRate, 0.3, serves here as the largest gap
						// allowed between the two bodies' surfaces.
						float dist = AttackModeLowHpRate;
						float thisRadius = GetRadius();
						// Only characters owned by this client are hit, so each client applies
						// barrier damage to its own characters.
						List<Character> characters = Singleton<CharacterManager>.I.SearchValidFriends();
						foreach(Character character in characters)
						{
							// 自分か自分が操作するプレイヤーでなければ判定外
							if(!character.IsOriginal && !character.IsStandalone)
							{
								continue;
							}

							// 敵は判定に入れない
							if(character.IsEnemy())
							{
								continue;
							}

							// 無敵中は判定に入れない
							if(character.IsNoDamage)
							{
								continue;
							}

							// 後転中は判定に入れない
							if(character.IsRolling())
							{
								continue;
							}

							// 特定のステートを持つ場合は判定に入れない
							Character.StateID stateId = (Character.StateID)character.StateContext.CurrentState.GetID();
							// Characters being blown away, knocked down, using a cannon warp or
							// inside a capsule are skipped.
							if(Character.StateID.DamageBlast == stateId || // 吹き飛ぶ
							   Character.StateID.DamageUpper == stateId || // ダウン中
							   Character.StateID.StandbyCannonWarp == stateId || // キャノンワープ準備中
							   Character.StateID.CannonWarp == stateId || // キャノンワープ中
							   Character.StateID.InCapsule == stateId) // カプセル中
							{
								continue;
							}

							// アクションスキル中
							CharacterStateAction action = character.StateContext.CurrentState as CharacterStateAction;
							// A character in an action state is skipped when IsActionSkill accepts
							// its skill id.
							if(null != action && IsActionSkill(action.SkillId))
							{
								continue;
							}

							// Returning, Appearingは判定に入れない(帰還中・乗機中)
							if(character is Player)
							{
								Player player = character as Player;
								if(player.IsReturning || player.IsAppearing)
								{
									continue;
								}
							}

							// Example: with a centre distance of 3.0, a monster radius of 2.0 and
							// a character radius of 0.8, the gap is 0.2, which is under 0.3, so
							// the character is hit.
							float distance = (character.GetCenterPosition() - myTransform.position).magnitude;
							if(distance - thisRadius - character.GetRadius() < dist) 
							{
								// On first contact the character gets a zero timer, so it is hit
								// at once.
								if(!counterBarrierAttackTimer.ContainsKey(character))
								{
									counterBarrierAttackTimer.Add(character, 0);
								}
								// A positive timer means the character is still cooling down from
								// the last hit.
								if(0 < counterBarrierAttackTimer[character])
								{
									continue;
								}
								// Builds a collision from the barrier attack data and applies it
								// directly through BeHurt on the character's object.
								AttackCollision ac = AttackCollision.CreateAttackBoxCollision(
									this, character.gameObject, counterBarrierAttackTable,
									0, Vector3.zero, Vector3.zero, string.Empty, 1.0f);
								character.BeHurt(this.gameObject, ac);
								PlayEffect(Monster.Effect.AsuramanVajraCounterBarrierAttack);
								// Locks out further barrier hits on this character for 0.5
								// seconds.
								counterBarrierAttackTimer[character] = CounterBarrierAttackTimerMax;
							}
						}

						// 範囲攻撃の攻撃間隔表示時間
						{
							// 攻撃タイマー更新
							float delta = Singleton<TimeManager>.I.DeltaTime3D;
							// The keys are copied so that changing values does not disturb an
							// enumerator over the dictionary itself.
							List<Character> keys = new List<Character>(counterBarrierAttackTimer.Keys);
							foreach(Character key in keys)
							{
								// Timers count down only while positive, so they can stop slightly
								// below zero, which counts as ready. Entries for characters who
								// leave the area are kept.
								if(0 < counterBarrierAttackTimer[key])
								{
									counterBarrierAttackTimer[key] -= delta;
								}
							}
						}
					}
				}
			}
		}

		// 強制変更タイマー
		if(!isModeChanging && !AttackModeForceChange &&
			0 < attackModeForceChangeTime)
		{
			// The cooldown runs only while no change is in progress and no forced change is
			// pending. It is clamped at zero so the positive check in SetAttackModeForceChange
			// works.
			attackModeForceChangeTime -= Singleton<TimeManager>.I.DeltaTime3D;
			if(attackModeForceChangeTime < 0) { attackModeForceChangeTime = 0; }
		}

		// 喰らい判定制御
		if(0 < catcherRadius && null != CatchTransform)
		{
			// 球判定の中心位置を算出(喰らい判定は球2つでが伸びているような判定)
			Vector3 center = (myTransform.position + CatchTransform.position) * 0.5f;

			// 喰らい判定
            List<Character> characters = Singleton<CharacterManager>.I.SearchValidFriends();
			// The check repeats every frame while catcherRadius is above zero. It covers locally
			// owned characters not already in a predation state and uses one sphere centred midway
			// between the monster and CatchTransform.
			foreach(Character character in characters)
			{
				// 自分か自分が操作するプレイヤーでなければ判定外
				if(!character.IsOriginal && !character.IsStandalone)
				{
					continue;
				}

				// すでに捕食中なら補足しない
				CharacterStatePredation catchingState = character.StateContext.CurrentState as CharacterStatePredation;
				if(null != catchingState)
				{
					continue;
				}

				// 球判定
				Vector3 toCharacter = character.GetCenterPosition() - center;
				// The comparison uses squared lengths to avoid a square root; for example, a
				// radius of 2 compares sqrMagnitude against 4.
				if(toCharacter.sqrMagnitude < catcherRadius * catcherRadius)
				{
					CatchCharacter(character);
				}
			}
		}
	}

	/// <summary>
	/// Each finished action skill counts toward the attack-count trigger and raises the AI's
	/// ActionCount; Start and OnModeChange reset that count to 0.
	/// </summary>
	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);
		attackModeAttackCount--;
		if(null != actionCountParametert)
		{
			actionCountParametert.Value += 1;
		}
	}

	/// <summary>
	/// ダメージデータ作成
	/// </summary>
	protected override DamageData CreateDamageData(GameObject hitObj, AttackCollision ac, bool isBackAttack)
	{
		// Without a mode or mode defence, the base damage data is used.
		if(null == attackMode || null == attackMode.TypeDefence) { return base.CreateDamageData(hitObj, ac, isBackAttack); }
		// Damage is computed against the current mode's defence, so weapon-type resistances change
		// with the mode.
		DamageData damage = ac.CreateDamageData(attackMode.TypeDefence, isBackAttack);
		damage.HitObjName = hitObj.name;
		return damage;
	}

	/// <summary>
	/// ダメージ値の評価
	/// </summary>
	/// <returns>与ダメージ量</returns>
	/// <param name="damage">ダメージデータ</param>
	protected override int EvaluateDamageData(DamageData damage)
	{
		// Any damage evaluated here restarts the no-damage timer before the base class works out
		// the amount.
		attackModeNonDamageTime = AttackModeNonDamageTimeMax;
		return base.EvaluateDamageData(damage);
	}

	public override void Death()
	{
		// Death and OnDestroy share the same cleanup: they stop the barrier and remove the hand
		// effects of all three modes, not only the current one.
		StopCounterBarrier();
		if(null != attackModes)
		{
			foreach(var v in attackModes)
			{
				StopWeaponEffect(v);
			}
		}
		base.Death();
	}

	protected override void OnDestroy()
	{
		StopCounterBarrier();
		if(null != attackModes)
		{
			foreach(var v in attackModes)
			{
				StopWeaponEffect(v);
			}
		}
		base.OnDestroy();
	}

	/// <summary>
	/// 喰らい判定開始
	/// </summary>
	/// <param name="args">
	///   args[0] : [string]  喰らい判定を保持するトランスフォーム名
	///   args[1] : [float]   喰らい判定の半径倍率
	/// </param>
	private void StartCatch(object[] args)
	{
		// Arguments are unboxed by cast, so args[0] must be a string and args[1] a boxed float, or
		// an InvalidCastException is thrown.
		string transformName = (string)args[0];
		float coef = (float)args[1];
		// Characters caught earlier are released before a new catch starts.
		ReleaseAllCatchCharacter(false);

		Transform nodeTransform = SearchTransform(transformName);
		// If the named transform is not found, the method returns before catcherRadius is set.
		if(null == nodeTransform)
		{
			return;
		}

		SetCatchTransform(nodeTransform);

		// The radius scales with the enemy's scale; for example, scale 2 and coef 1.5 give 3.
		catcherRadius = stageEnemyData.param.scale * coef;
	}

	/// <summary>
	/// 喰らい判定終了
	/// </summary>
	private void EndCatch()
	{
		catcherRadius = 0;
	}

	/// <summary>
	/// 補食による拘束解除
	/// </summary>
	private void ReleaseChara()
	{
		// The catch is ended before release so that Update's catch check cannot grab the released
		// characters again.
		EndCatch();
		ReleaseAllCatchCharacter(true);
	}

	/// <summary>
	/// 範囲ダメージ
	/// </summary>
	/// <param name="args">
	///   args[0] : [int]  ダメージを与える待機時間(拘束開始)
	///   args[1] : [string]  判定を保持するトランスフォーム名
	///   args[2] : [float]   捕食していなくても、上記で指定したトランスフォームを中心に、指定範囲の球内に入っているキャラクも巻き込む際の球の半径
	/// </param>
	public void CatchDamage(object[] args)
	{
		// Expects a boxed int, a string and a boxed float, in that order.
		int time = (int)args[0];
		string transformName = (string)args[1];
		float radius = (float)args[2];

		Transform trans = SearchTransform(transformName);

		// 判定対象数格納変数
		List<Character> characterList = new List<Character>();

		// 判定対象数の集計
		if(null != trans)
		{
			// 中心座標の算出(モンスターと埋め込み位置の中心位置)
			Vector3 center = (myTransform.position + trans.position) * 0.5f;

			// 補食対象のリストを取得する
			Character[] catchChars = GetCatchCharacters();
			// A locally owned character is hit if it is caught or lies within radius of the
			// midpoint between the monster and trans. The if/else adds each character at most
			// once. If trans is not found the list stays empty, and the collision hurts no one.
			List<Character> characters = Singleton<CharacterManager>.I.SearchValidFriends();
			foreach(Character character in characters)
			{
				// 自分か自分が操作するプレイヤーでなければ判定外
				if(!character.IsOriginal && !character.IsStandalone)
				{
					continue;
				}

				if(catchChars.Contains(character))
				{
					characterList.Add(character);
				}
				else
				{
					// 補食していなくても、
					// 判定位置の球内に入っていたら、判定に含める
					Vector3 toCharacter = character.GetCenterPosition() - center;
					if(toCharacter.sqrMagnitude < radius * radius)
					{
						characterList.Add(character);
					}
				}
			}
		}

		// 攻撃判定の作成
		AttackCollision ac = AttackCollision.CreateAttackBoxCollision(
			this, gameObject, currentAttack, time,
			Vector3.zero, Vector3.one, string.Empty, 0.1f);

		// 攻撃判定をキャラクタに当てる
		foreach(Character character in characterList)
		{
			// BeHurt receives the character's weak-point object as the hit object, using the
			// collision built from currentAttack.
			Transform weakPointTransform = character.GetWeakPointTransform(this);
			character.BeHurt(weakPointTransform.gameObject, ac);
		}
	}

	/// <summary>
	/// 補食された
	/// </summary>
	/// <param name="target">スリップしたキャラクター</param>
	protected override void OnCatchCharacter(Character target)
	{
		// The caught character is hidden by setting its scale to zero.
		base.OnCatchCharacter(target);

		// キャラクタを表示されないようにする(inCapsule)
		target.myTransform.localScale = Vector3.zero;
	}

	/// <summary>
	/// Only the owning client starts a change. The state receives the target type and the current
	/// mode's change skill, and other clients learn the target through OnPreModeChange's mode
	/// argument.
	/// </summary>
	public void ModeChange()
	{
		if(!IsOriginal && !IsStandalone)
		{
			return;
		}

		if(null == attackMode)
		{
			return;
		}

		MonsterStateModeChange monsterStateModeChange = new MonsterStateModeChange(this);
		monsterStateModeChange.Setup((int)changeAttackModeType, attackMode.SkillIdNextModeChange, 0);
		this.StateContext.SetState(monsterStateModeChange);
	}

	/// <summary>
	/// モードチェンジ直前処理
	/// </summary>
	public override void OnPreModeChange(int mode)
	{
		// NextAttackMode is set by every Setup, so this guard stops the method only when setup did
		// not run.
		if(null == attackMode) { return; }
		if(null == attackMode.NextAttackMode) { return; }
		if(!IsOriginal && !IsStandalone)
		{
			// Non-owners never run the trigger logic, so they take the target from the mode
			// argument.
			changeAttackModeType = (AttackMode.Type)mode;
		}
		// While isModeChanging is true, the triggers, the barrier check and the force cooldown all
		// pause.
		isModeChanging = true;

		// 拳からの交代ならバリアを消す
		StopCounterBarrier();
	}

	/// <summary>
	/// モードチェンジ
	/// </summary>
	public override void OnModeChange(int mode)
	{
		// 武器モードの変更
		if(null == attackMode) { return; }
		// Each call moves exactly one step along the cycle. Example: from Sword with target Vajra,
		// the first call reaches Fist and isModeChanging stays true; the second reaches Vajra and
		// it turns false.
		if(null == attackMode.NextAttackMode) { return; }

		// 武器エフェクトの除去
		StopWeaponEffect(attackMode);

		// 武器モードの変更
		attackMode = attackMode.NextAttackMode;
		isModeChanging = (attackMode.MyType != changeAttackModeType);

		// 攻撃モードが交代可能か
		if(null != changeAttackModeEnableParameter)
		{
			// The enable flag mirrors isModeChanging, so it stays true while more steps remain and
			// turns false once the target is reached.
			changeAttackModeEnableParameter.Value = (isModeChanging);
		}

		// 新しい武器エフェクトのアタッチ
		PlayWeaponEffect(attackMode);

		// 拳に交代完了ならバリアを出す
		if(attackMode.MyType == changeAttackModeType)
		{
			// The barrier starts only when Vajra is the final target. Passing through it, as in
			// Fist to Vajra to Sword, leaves it off.
			if(attackMode.MyType == AttackMode.Type.Vajra)
			{
				StartCounterBarrier();
			}
		}

		// 攻撃モードの取得と初期化
		if(null != attackModeTypeParameter)
		{
			attackModeTypeParameter.Value = (int)attackMode.MyType;
		}

		// アクションスキル回数初期化
		if(null != actionCountParametert)
		{
			// The action count restarts for each new mode.
			actionCountParametert.Value = 0;
		}
	}

	/// <summary>(ショットフックヒット時)ダメージ後にモードチェンジを強制にする</summary>
	private void SetAttackModeForceChange()
	{
		// The call is refused when this client is not the owner, there is no mode, a change is
		// running, the cooldown is active or a forced change is already pending.
		if(!IsOriginal && !IsStandalone)
		{
			return;
		}

		if(null == attackMode) { return; }
		if(isModeChanging) { return; }
		if(0 < attackModeForceChangeTime) { return; }
		if(AttackModeForceChange) { return; }

		// Idle interrupts the current action. The flag is picked up by Update's next trigger
		// check, and the cooldown counts down only after that flag is cleared.
		Idle();
		AttackModeForceChange = true;
		attackModeForceChangeTime = AttackModeForceChangeTimeMax;
	}

	/// <summary>武器エフェクトを生成しトランスフォームにアタッチ</summary>
	/// <param name="am">攻撃モードパラメータ</param>
	private void PlayWeaponEffect(AttackMode am)
	{
		if(null == am) { return; }

		// Existing effects of this mode are stopped first, so repeated calls do not stack effects;
		// both hands use the same effect id.
		StopWeaponEffect(am);
		EffectController rightEffect = PlayEffect(am.WeaponEffectId, am.WeaponEffectTransformNameR);
		EffectController leftEffect = PlayEffect(am.WeaponEffectId, am.WeaponEffectTransformNameL);
		am.SetWeaponEffect(rightEffect, leftEffect);
	}

	/// <summary>バトルモードの武器エフェクトの除去</summary>
	/// <param name="am"></param>
	private void StopWeaponEffect(AttackMode am)
	{
		if(null == am) { return; }
		StopEffect(am.WeaponEffectR);
		am.WeaponEffectR = null;

		StopEffect(am.WeaponEffectL);
		am.WeaponEffectL = null;
	}

	/// <summary>カウンターバリア・カウンター攻撃を開始する</summary>
	private void StartCounterBarrier()
	{
		// Restarting resets the delay and drops all per-character hit timers.
		PlayCounterBarrierEffect();
		counterBarrierDelayTime = CounterBarrierDelayTimeMax;
		counterBarrierAttackTimer = new Dictionary<Character, float>();
	}

	/// <summary>カウンターバリア・カウンター攻撃を解除する</summary>
	private void StopCounterBarrier()
	{
		StopCounterBarrierEffect();
		// Setting the dictionary to null turns off Update's barrier damage.
		counterBarrierAttackTimer = null;
	}

	private void PlayCounterBarrierEffect()
	{
		if(null != counterBarrierEffect)
		{
			StopCounterBarrierEffect();
		}

		// The effect is created under myTransform and parented to it so that it follows the
		// monster.
		counterBarrierEffect = Singleton<EffectManager>.I.Create(2940, myTransform);
		counterBarrierEffect.Parent = myTransform;
	}

	private void StopCounterBarrierEffect()
	{
		if(null == counterBarrierEffect) { return; }
		
		Singleton<EffectManager>.I.Destroy(counterBarrierEffect);
		counterBarrierEffect = null;
	}

	/// <summary>アイドルアニメの再生</summary>
	public override void PlayMotionIdle()
	{
		// Without an idle animation name in the current mode, the animation is left unchanged.
		if(null == attackMode)
		{
			return;
		}

		if(string.IsNullOrEmpty(attackMode.AnmNameIdle))
		{
			return;
		}

		currentAnimationName = attackMode.AnmNameIdle;
		Motion.CrossFade(animation, currentAnimationName);
	}

	/// <summary>歩行アニメの再生</summary>
	public override void PlayMotionWalk()
	{
		if(null == attackMode)
		{
			return;
		}

		// Vajra has no walk animation, so in that mode walking, and running through PlayMotionRun,
		// keeps the current animation.
		if(string.IsNullOrEmpty(attackMode.AnmNameWalk))
		{
			return;
		}

		currentAnimationName = attackMode.AnmNameWalk;
		Motion.CrossFade(animation, currentAnimationName);
	}

	/// <summary>走行アニメの再生</summary>
	public override void PlayMotionRun()
	{
		// Running reuses the walk animation.
		PlayMotionWalk();
	}

	/// <summary>ダメージアニメの再生</summary>
	public override void PlayMotionDamage()
	{
		if(null == attackMode)
		{
			return;
		}

		if(string.IsNullOrEmpty(attackMode.AnmNameDamage))
		{
			return;
		}

		currentAnimationName = attackMode.AnmNameDamage;
		Motion.CrossFade(animation, currentAnimationName);
	}

	/// <summary>ショットフックヒット時の処理</summary>
	public override void OnHitFookShot()
	{
		PlayEffect(Monster.Effect.AsuramanFookShotHit);
		// A shot-hook hit always plays the effect, but forces a change only when
		// SetAttackModeForceChange's conditions allow it.
		SetAttackModeForceChange();
	}

	#region AttackMode関連クラス
	/// <summary>戦闘モードの基底クラス</summary>
	public abstract class AttackMode
	{
		/// <summary>戦闘モードの種類</summary>
		public enum Type
		{
			/// <summary>
			/// The enum order must match the attackModes array and the cluster ids 0 to 2; MAX is
			/// the count of modes.
			/// </summary>
			Sword,
			Fist,
			Vajra,
			MAX
		};

		/// <summary>攻撃モードの種類</summary>
		public Type MyType { get; protected set; }
		/// <summary>次のモード1</summary>
		public Type OtherType1 { get; protected set; }
		/// <summary>次のモード2</summary>
		public Type OtherType2 { get; protected set; }
		/// <summary>モード変更した時の次のモード</summary>
		public AttackMode NextAttackMode { get; protected set; }

		/// <summary>耐性</summary>
		public StageObject.Defence TypeDefence { get; protected set; }

		/// <summary>武器エフェクト 右・左</summary>
		public EffectController WeaponEffectR { get; set; }
		public EffectController WeaponEffectL { get; set; }

		// 武器エフェクト
		public Monster.Effect WeaponEffectId { get; protected set; }
		public string WeaponEffectTransformNameR { get; protected set; }
		public string WeaponEffectTransformNameL { get; protected set; }
		// モーション
		public string AnmNameIdle   { get; protected set; }
		public string AnmNameWalk   { get; protected set; }
		public string AnmNameDamage { get; protected set; }

		/// <summary>モード交代時に使用するスキルID</summary>
		public int SkillIdNextModeChange { get; protected set; }

		/// <summary>エラーフラグ</summary>
		public bool IsError { get; protected set; }
		/// <summary>エラーメッセージ</summary>
		public string ErrorMsg { get; protected set; }

		/// <summary>
		/// 設定
		/// </summary>
		/// <param name="typeId">攻撃モードの種類</param>
		/// <param name="nextBattleMode">次の戦闘モード</param>
		protected void Set(Type typeId, string anmNameIdle, string anmNameWalk, string anmNameDamage, AttackMode nextBattleMode, int skillIdNextModeChange)
		{
			// Set clears the error state, and SetWeaponBlock, which runs after it, adds to that
			// state.
			IsError = false;
			ErrorMsg = string.Empty;

			WeaponEffectR = null;
			WeaponEffectL = null;

			MyType = typeId;
			NextAttackMode = nextBattleMode;

			AnmNameIdle = anmNameIdle;
			AnmNameWalk = anmNameWalk;
			AnmNameDamage = anmNameDamage;

			SkillIdNextModeChange = skillIdNextModeChange;
		}

		/// <summary>武器耐性の設定</summary>
		/// <param name="mainDefence">このモンスターのdefineデータ</param>
		/// <param name="stageData">ステージデータ</param>
		/// <param name="group">グループ</param>
		/// <param name="clusterId">クラスタID</param>
		protected void SetWeaponBlock(StageObject.Defence mainDefence, InGameManager.Stage stageData, int group, int clusterId)
		{
			// 防御値作成
			TypeDefence = null;
			// Looks up the stage enemy entry with the same group, the mode's own cluster id and an
			// appear value of 6. This cluster id differs from the 0 to 2 value that chooses the
			// opening mode.
			InGameManager.Enemy stageEnemyData = stageData.enemies.Find(o => (o.data.group == group && o.data.clusterId == clusterId && o.data.appear == 6));
			if(null == stageEnemyData)
			{
				IsError = true;
				ErrorMsg += "武器耐性のデータが設定されていません。"
						  + "clusterId" + clusterId + "を設定してください。";
				return;
			}

			// The entry's monster id indexes MonsterTable.Datas; a null row there is reported as
			// an error.
			MonsterTable.Data monsterTable = MonsterTable.Datas[(int)stageEnemyData.param.monsterId];
			if(null == monsterTable)
			{
				IsError = true;
				ErrorMsg += "武器耐性が取得出来ませんでした。モンスターID "
						  + stageEnemyData.param.monsterId + " を確認してください。clusetId " + clusterId;
				return;
			}

			// 防御力
			TypeDefence = new StageObject.Defence();
			// Only the defence value comes from the main defence in this line; the weapon-type
			// blocks below come from the matched monster row.
			TypeDefence.DefenseValue = mainDefence.DefenseValue;

			// 武器別耐性
			TypeDefence.WeaponAttributeBlock.SlashBlock = monsterTable.slashBlock;
			TypeDefence.WeaponAttributeBlock.BeatBlock = monsterTable.beatBlock;
			TypeDefence.WeaponAttributeBlock.StabBlock = monsterTable.stabBlock;
			TypeDefence.WeaponAttributeBlock.MagicBlock = monsterTable.magicBlock;

			// 属性耐性、属性攻撃無効
			TypeDefence.AttributeBlock.FireBlock = mainDefence.AttributeBlock.FireBlock;
			TypeDefence.AttributeBlock.WaterBlock = mainDefence.AttributeBlock.WaterBlock;
			TypeDefence.AttributeBlock.ThunderBlock = mainDefence.AttributeBlock.ThunderBlock;
			TypeDefence.AttributeBlock.DarkBlock = mainDefence.AttributeBlock.DarkBlock;
			TypeDefence.AttributeBlock.LightBlock = mainDefence.AttributeBlock.LightBlock;
			TypeDefence.ElementInvalid.IsFireInvalid = mainDefence.ElementInvalid.IsFireInvalid;
			TypeDefence.ElementInvalid.IsWaterInvalid = mainDefence.ElementInvalid.IsWaterInvalid;
			TypeDefence.ElementInvalid.IsThunderInvalid = mainDefence.ElementInvalid.IsThunderInvalid;

			// 状態異常耐性
			TypeDefence.StatusAilmentsBlock.faint = mainDefence.StatusAilmentsBlock.faint;
			TypeDefence.StatusAilmentsBlock.flame = mainDefence.StatusAilmentsBlock.flame;
			TypeDefence.StatusAilmentsBlock.slow = mainDefence.StatusAilmentsBlock.slow;
			TypeDefence.StatusAilmentsBlock.shock = mainDefence.StatusAilmentsBlock.shock;
			TypeDefence.StatusAilmentsBlock.poison = mainDefence.StatusAilmentsBlock.poison;
			TypeDefence.StatusAilmentsBlock.dark = mainDefence.StatusAilmentsBlock.dark;
			TypeDefence.StatusAilmentsBlock.freeze = mainDefence.StatusAilmentsBlock.freeze;

			// 吹き飛び耐性
			TypeDefence.StatusAilmentsBlock.knockBack[0] = mainDefence.StatusAilmentsBlock.knockBack[0];
			TypeDefence.StatusAilmentsBlock.knockBack[1] = mainDefence.StatusAilmentsBlock.knockBack[1];
			TypeDefence.StatusAilmentsBlock.knockBack[2] = mainDefence.StatusAilmentsBlock.knockBack[2];
		}

		/// <summary>武器エフェクトパラメータの設定</summary>
		/// <param name="effectR">右武器</param>
		/// <param name="effectL">左武器</param>
		public void SetWeaponEffect(EffectController effectR, EffectController effectL)
		{
			WeaponEffectR = effectR;
			WeaponEffectL = effectL;
		}

		/// <summary>武器エフェクト ID取得</summary>
		/// <param name="effectId">エフェクトID</param>
		/// <param name="transformNameR">武器右のトランスフォーム名</param>
		/// <param name="transformNameL">武器左のトランスフォーム名</param>
		protected void SetEffectTransformName(Monster.Effect effectId, string transformNameR, string transformNameL)
		{
			WeaponEffectId = effectId;
			WeaponEffectTransformNameR = transformNameR;
			WeaponEffectTransformNameL = transformNameL;
		}

		/// <summary>
		/// 次以降の攻撃モードの設定
		/// </summary>
		protected void SetOtherType(Type other1, Type other2)
		{
			OtherType1 = other1;
			OtherType2 = other2;
		}

		/// <summary>
		/// 次の攻撃モードの取得
		/// </summary>
		/// <returns>次の攻撃モード</returns>
		public Type GetNewAttackModeType()
		{
			// rand is an int from 0 to 99: values 0 to 59 pick OtherType1 (60%) and 60 to 99 pick
			// OtherType2 (40%).
			int rand = Random.Range(0, 100);
			return (rand < 60) ? OtherType1 : OtherType2;
		}

		/// <summary>
		/// セットアップ
		/// </summary>
		/// <param name="nextBattleMode">次の攻撃モード</param>
		/// <param name="skillIdNextModeChange">次の攻撃モードに変更するためのモード変更スキル</param>
		/// <param name="mainDefence">このモンスターのdefineデータ</param>
		/// <param name="stageData">ステージデータ</param>
		/// <param name="group">グループ</param>
		public abstract void Setup(AttackMode nextBattleMode, int skillIdNextModeChange, StageObject.Defence mainDefence, InGameManager.Stage stageData, int group);
	}

	/// <summary>戦闘モードの"刀"</summary>
	public class BattleModeSword : AttackMode
	{
		/// <summary>戦闘モードの"刀"</summary>
		public BattleModeSword()
		{
		}

		/// <summary>
		/// セットアップ
		/// </summary>
		public override void Setup(AttackMode nextBattleMode, int skillIdNextModeChange, StageObject.Defence mainDefence, InGameManager.Stage stageData, int group)
		{
			// Sword takes its resistances from cluster 10, and its next target is Fist 60% of the
			// time, otherwise Vajra.
			Set( Type.Sword, "anm_12007010", "anm_12007011", "anm_12007012", nextBattleMode, skillIdNextModeChange);
			SetWeaponBlock( mainDefence, stageData, group, 10);
			SetOtherType( Type.Fist, Type.Vajra);
			SetEffectTransformName(Monster.Effect.AsuramanWeaponEffectSword, "Hand_R1_pos", "Hand_L1_pos");
		}
	}

	/// <summary>戦闘モードの"拳"</summary>
	public class BattleModeFist : AttackMode
	{
		/// <summary>戦闘モードの"拳"</summary>
		public BattleModeFist()
		{
		}

		/// <summary>
		/// セットアップ
		/// </summary>
		/// <param name="nextBattleMode">次の攻撃モード</param>
		/// <param name="skillIdNextModeChange">次の攻撃モードに変更するためのモード変更スキル</param>
		/// <param name="mainDefence">このモンスターのdefineデータ</param>
		/// <param name="stageData">ステージデータ</param>
		/// <param name="group">グループ</param>
		public override void Setup(AttackMode nextBattleMode, int skillIdNextModeChange, StageObject.Defence mainDefence, InGameManager.Stage stageData, int group)
		{
			// Fist takes its resistances from cluster 20, and its next target is Vajra 60% of the
			// time, otherwise Sword.
			Set( Type.Fist, "anm_12007030", "anm_12007031", "anm_12007032", nextBattleMode, skillIdNextModeChange);
			SetWeaponBlock( mainDefence, stageData, group, 20);
			SetOtherType( Type.Vajra, Type.Sword);
			SetEffectTransformName(Monster.Effect.AsuramanWeaponEffectFist, "Hand_R2_pos", "Hand_L2_pos");
		}
	}

	/// <summary>戦闘モードの"金剛ノ手"</summary>
	public class BattleModeVajra : AttackMode
	{
		/// <summary>戦闘モードの"金剛ノ手"</summary>
		public BattleModeVajra()
		{
		}

		/// <summary>
		/// セットアップ
		/// </summary>
		/// <param name="nextBattleMode">次の攻撃モード</param>
		/// <param name="skillIdNextModeChange">次の攻撃モードに変更するためのモード変更スキル</param>
		/// <param name="mainDefence">このモンスターのdefineデータ</param>
		/// <param name="stageData">ステージデータ</param>
		/// <param name="group">グループ</param>
		public override void Setup(AttackMode nextBattleMode, int skillIdNextModeChange, StageObject.Defence mainDefence, InGameManager.Stage stageData, int group)
		{
			// Vajra has no walk animation and takes its resistances from cluster 30; its next
			// target is Sword 60% of the time, otherwise Fist.
			Set( Type.Vajra, "anm_12007050", null, "anm_12007052", nextBattleMode, skillIdNextModeChange);
			SetWeaponBlock( mainDefence, stageData, group, 30);
			SetOtherType( Type.Sword, Type.Fist);
			SetEffectTransformName(Monster.Effect.AsuramanWeaponEffectVajra , "Hand_R3_pos", "Hand_L3_pos");
		}
	}
	#endregion
}
