/*
 * Drives an enemy that switches between a normal mode (0) and a shield mode (1), and mirrors its
 * state into the AI parameters ActionMode, IsWaitBarrier, IsKnockDown and AxeHitCount.
 * CreateBarrier starts two timers, and Update counts them down with the 3D delta time. When the
 * barrier timer runs out, DestroyBarrier asks for ModeChange(0). ModeChange only sets a
 * MonsterStateModeChange state: the actionMode write happens later in OnPreModeChange, and barrier
 * cleanup in OnModeChange. In shield mode, Damage zeroes hits that do not come from behind, listed
 * ailments break the barrier, rod attackers become the target and axe hits are counted.
 */
using UnityEngine;

//! シルヴァービーチ：ブルーシャル
public class Monster_0014 : LowMonster
{
//! ステート
public enum StateID : int
{
	KnockDown = 31,                        // シルヴァービーチ：ブルーシャル（ノックダウン）
	RollAttack = 32,                // シルヴァービーチ：ブルーシャル（回転斬り）
	Max = 33,
}
	//! モード
	private int actionMode = 0;

	//! バリア時間
	private float barrierTime = 0f;

	//! バリア待ち時間
	private float waitBarrierTime = 0f;

	//! モードパラメータ
	private AISystem.IntParameter modeParameter = null;

	//! バリア発動中パラメータ
	private AISystem.BoolParameter isWaitBarrierParameter = null;

	//! ノックダウン中パラメータ
	private AISystem.BoolParameter isKnockDownParameter = null;

	//! アックスヒット回数パラメータ
	private AISystem.IntParameter axeHitCountParameter = null;

	//! バリアエフェクト
	private EffectController ecBarrier = null;

	//! Awake
	protected override void Awake()
	{
		base.Awake();
	}

	//! Start
	protected override void Start()
	{
		base.Start();

		// The AI runtime may not exist yet at Start, so every lookup here is repeated by Update
		// until it succeeds.
		EnemyAIController controller = this.controller as EnemyAIController;
		if (null != controller
		 && null != controller.aiRuntimeController)
		{
			// Each found parameter is reset at once, so the AI graph starts from normal mode with
			// no barrier wait, no knockdown and zero axe hits.
			modeParameter = controller.aiRuntimeController.controller.GetParameter("ActionMode") as AISystem.IntParameter;
			if (null != modeParameter)
			{
				modeParameter.Value = actionMode;
			}

			isWaitBarrierParameter = controller.aiRuntimeController.controller.GetParameter("IsWaitBarrier") as AISystem.BoolParameter;
			if (null != isWaitBarrierParameter)
			{
				isWaitBarrierParameter.Value = false;
			}
			isKnockDownParameter = controller.aiRuntimeController.controller.GetParameter("IsKnockDown") as AISystem.BoolParameter;
			if (null != isKnockDownParameter)
			{
				isKnockDownParameter.Value = false;
			}
			axeHitCountParameter = controller.aiRuntimeController.controller.GetParameter("AxeHitCount") as AISystem.IntParameter;
			if (null != axeHitCountParameter)
			{
				axeHitCountParameter.Value = 0;
			}
		}
	}

	//! OnDestroy
	protected override void OnDestroy()
	{
		// バリアエフェクトの削除
		if (null != ecBarrier)
		{
			StopEffect(ecBarrier);
			ecBarrier = null;
		}

		base.OnDestroy();
	}

	//! Update
	protected override void Update()
	{
		base.Update();

		// isKnockDownParameter is the marker for "lookup not done yet". This block runs every
		// frame until the IsKnockDown parameter is found.
		EnemyAIController controller = this.controller as EnemyAIController;
		if (null != controller
		 && null != controller.aiRuntimeController
		 && null == isKnockDownParameter)
		{
			modeParameter = controller.aiRuntimeController.controller.GetParameter("ActionMode") as AISystem.IntParameter;
			if (null != modeParameter)
			{
				modeParameter.Value = actionMode;
			}

			isWaitBarrierParameter = controller.aiRuntimeController.controller.GetParameter("IsWaitBarrier") as AISystem.BoolParameter;
			if (null != isWaitBarrierParameter)
			{
				isWaitBarrierParameter.Value = false;
			}
			isKnockDownParameter = controller.aiRuntimeController.controller.GetParameter("IsKnockDown") as AISystem.BoolParameter;
			if (null != isKnockDownParameter)
			{
				isKnockDownParameter.Value = false;
			}
			axeHitCountParameter = controller.aiRuntimeController.controller.GetParameter("AxeHitCount") as AISystem.IntParameter;
			if (null != axeHitCountParameter)
			{
				axeHitCountParameter.Value = 0;
			}

			// After a late lookup, the enemy is made hittable again and set idle, so it starts
			// from a neutral state.
			SetHitMode(true);
			Idle(false);
		}

		// The timers advance only when IsOriginal or IsStandalone is true.
		if (IsOriginal
		 || IsStandalone)
		{
			// While in shield mode, the barrier timer runs first and the wait timer pauses.
			// Example: CreateBarrier with 5 and 3 gives 5 s of barrier, then 3 s of wait, so
			// IsWaitBarrier stays true for about 8 s.
			if (actionMode == 1 && 0f < barrierTime)
			{
				barrierTime -= Singleton<TimeManager>.I.DeltaTime3D;
				if (0f >= barrierTime)
				{
					DestroyBarrier();
				}
			}
			else if (0f < waitBarrierTime)
			{
				waitBarrierTime -= Singleton<TimeManager>.I.DeltaTime3D;
				if (0f >= waitBarrierTime)
				{
					// Overshoot below zero is clamped, so the timer rests at exactly zero.
					waitBarrierTime = 0f;
				}
			}

			if (null != isWaitBarrierParameter)
			{
				// This is true from CreateBarrier until the wait timer reaches zero.
				isWaitBarrierParameter.Value = (0f < waitBarrierTime);
			}
		}
	}

	//! 歩く早さ取得
	public override float GetWalkSpeed()
	{
		// Walk and run are both 0.3 × MoveSpeedCoefficient; for example, a coefficient of 2 gives
		// 0.6 for both.
		return (1.0f * MoveSpeedCoefficient) * 0.3f;
	}
	//! 走る早さ取得
	public override float GetRunSpeed()
	{
		return (1.0f * MoveSpeedCoefficient) * 0.3f;
	}

	//! ダメージ計算
	protected override int CalculateDamage(DamageData damage)
	{
		// The base calculation runs first, and the doubling is applied on top of it.
		int calcDamage = base.CalculateDamage(damage);
		if (null != isKnockDownParameter
		 && true == isKnockDownParameter.Value)
		{
			// While IsKnockDown is true, damage is doubled: 40 becomes 80.
			calcDamage *= 2;
		}
		return calcDamage;
	}

	//! 状態異常被弾
	public override void Status(StatusData status)
	{
		// While knocked down, ailments are ignored entirely, so they neither apply nor break the
		// barrier.
		if (null != isKnockDownParameter
		 && true == isKnockDownParameter.Value)
		{
			return;
		}

		// 基本処理
		base.Status(status);

		// ダウン時はバリアを解除する
		if ((actionMode == 1 && IsOriginal) || IsStandalone)
		{
			// The check runs after base.Status, so the ailment just applied counts. Every branch
			// does the same thing, so any one active listed ailment breaks the barrier. On a
			// standalone instance this runs in any mode.
			if (null != GetStatus(Refer.Status.Freeze))
			{
				DestroyBarrier();
			}
			else if (null != GetStatus(Refer.Status.DevilFreeze))
			{
				DestroyBarrier();
			}
			else if (null != GetStatus(Refer.Status.Shock))
			{
				DestroyBarrier();
			}
			else if (null != GetStatus(Refer.Status.Sleep))
			{
				DestroyBarrier();
			}
			else if (null != GetStatus(Refer.Status.Stun))
			{
				DestroyBarrier();
			}
			else if (null != GetStatus(Refer.Status.SpeedDown))
			{
				DestroyBarrier();
			}
			else if (null != GetStatus(Refer.Status.Poison))
			{
				DestroyBarrier();
			}
			else if (null != GetStatus(Refer.Status.Darkness))
			{
				DestroyBarrier();
			}
			else if (null != GetStatus(Refer.Status.Burning))
			{
				DestroyBarrier();
			}
		}
	}

	//! ダメージリアクション
	protected override void OnDamageReaction(DamageData damage)
	{
		// The base reaction always runs, even for a dead enemy. Only the retargeting and counting
		// below are skipped.
		base.OnDamageReaction(damage);

		// 攻撃した時の処理
		if (IsDead())
		{
			return;
		}

		Character chara = damage.Attacker as Character;
		if (null != chara
		 && chara.EquipWeapon != null
		)
		{
			// 武器タイプによる無効か
			if (IsIgnoreWeoponTypeSkill(damage.SkillId))
			{
				// Skills excluded by IsIgnoreWeoponTypeSkill neither retarget nor add to the axe
				// count.
				return;
			}

			// ロッドの場合で、除外IDのスキルでなければ
			if (chara.EquipWeapon.type == Refer.WeaponType.Rod
			)
			{
				// 攻撃対象にする
				SetTargetObject(chara);
			}
			// アックスの場合で、除外IDのスキルでなければ
			if (chara.EquipWeapon.type == Refer.WeaponType.Axe
			 && null != axeHitCountParameter)
			{
				// アックス被弾回数を加算する
				axeHitCountParameter.Value += 1;
			}
		}
	}

	//! ダメージ
	public override int Damage(DamageData damage)
	{
		// 盾モードの場合
		if (actionMode == 1)
		{
			// 背面ガード領域内に入っていない場合
			if (IsBack(damage.Attacker) == false)
			{
				// クリティカルの場合
				if (damage.IsCritical == true
				 && Singleton<GlobalDataManager>.I.m_Player.info.isNewHitSpecification == true)
				{
					// ガード無効
				}
				else
				{
					// ガード音再生
					Singleton<SoundManager>.I.Play (SoundManager.SE.guard, false);

					// ガード状態にする
					damage.IsGuard = true;
					// Damage is zeroed before base.Damage, so guarded hits still go through the
					// normal damage path with IsGuard set.
					damage.DamageValue = 0;
					damage.ElementDamageValue = 0;
				}
			}
		}

		// Every hit reaches the base method. In shield mode, only hits from behind, or critical
		// hits under the new hit specification, keep their damage.
		return base.Damage(damage);
	}

	//! ノックダウンする
	private void KnockDown()
	{
		// バリアを解除する
		DestroyBarrier();

		// 硬直
		Idle(false);

		// ステート変更処理
		TurtleStateKnockDown state = new TurtleStateKnockDown(this);
		// Knockdown lasts 10 in state time. The barrier and idle calls above run before this state
		// is set.
		state.time = 10f;
		this.StateContext.SetState(state);	// ステート変更
	}
	//! ノックダウンを解除する
	public void ClearKnockDown()
	{
		// The flag and the axe counter are reset together, so a new knockdown needs a fresh count
		// of axe hits.
		if (null != isKnockDownParameter)
		{
			isKnockDownParameter.Value = false;
		}
		if (null != axeHitCountParameter)
		{
			axeHitCountParameter.Value = 0;
		}
	}

	//! モードを変更する
	public void ModeChange(int mode)
	{
		// Any mode other than 1 passes an empty animation name to the state.
		string animationName = string.Empty;

		// 盾モードの場合
		if (mode == 1)
		{
			animationName = "act_10014103";
		}

		// ステート変更処理
		MonsterStateModeChange state = new MonsterStateModeChange(this);
		// The mode id goes to the state, which later reports it back through OnPreModeChange and
		// OnModeChange.
		state.Setup(mode, animationName, 0.0f);
		this.StateContext.SetState(state);	// ステート変更
	}
	//! モード変更開始処理
	public override void OnPreModeChange(int id)
	{
		// actionMode changes only here, so shield guarding in Damage starts or stops at this
		// point.
		actionMode = id;
		if (null != modeParameter)
		{
			modeParameter.Value = actionMode;
		}
	}
	//! モード変更処理
	public override void OnModeChange(int id)
	{
		// Returning to mode 0 removes the barrier. If actionMode is already 0, DestroyBarrier asks
		// for no further mode change.
		if (id == 0)
		{
			DestroyBarrier();
		}
	}

	//! アクションスキル終了アニメ再生処理
	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);

		// Hits are turned back on after each action skill ends.
		SetHitMode(true);
	}

	//! バリアを生成
	public void CreateBarrier(object[] args)
	{
		// args[0] is the barrier duration and args[1] is the wait time. Both must be boxed floats,
		// because unboxing a boxed int as float throws InvalidCastException.
		float time = (float)args[0];
		float spaceTime = (float)args[1];

		// すでにエフェクトが再生されていたら削除する
		if (null != ecBarrier)
		{
			// Any earlier barrier effect is stopped first, so at most one barrier effect is
			// tracked.
			StopEffect(ecBarrier);
			ecBarrier = null;
		}

		barrierTime = time;
		// The wait timer is set together with the barrier, so the wait covers the barrier time
		// plus the spaceTime that follows it.
		waitBarrierTime = spaceTime;

		// バリアエフェクトの生成
		ecBarrier = PlayEffect(Monster.Effect.Barrier, "Root", Vector3.zero);
	}
	//! バリアを解除
	public void DestroyBarrier()
	{
		// Zeroing barrierTime stops the countdown in Update.
		barrierTime = 0f;

		// バリアエフェクトの削除
		if (null != ecBarrier)
		{
			StopEffect(ecBarrier);
			ecBarrier = null;
		}

		// The return to normal mode is requested only on an instance where IsOriginal or
		// IsStandalone is true.
		if (actionMode != 0)
		{
			if (IsOriginal
			 || IsStandalone)
			{
				// 通常モードへ変更
				ModeChange(0);
			}
		}
	}

	//! モーション再生（走るの代わりに歩くを使いたい場合）
	public override void PlayMotionRun()
	{
		// The run motion is replaced by the walk motion, which matches the equal walk and run
		// speeds.
		this.PlayMotionWalk();
	}
}
