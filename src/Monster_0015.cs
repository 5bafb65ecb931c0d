/*
 * Makes an enemy that guards against rod users, but only while no listed ailment is active and it
 * is not in an action or damage state. At those times, rod hits are zeroed with a guard sound and
 * effect, and status ailments from rods are dropped. Every hit that is not guarded adds one to the
 * DamageCount AI parameter. MoveToTarget always sets IsDizzy on the movement state. Warp sends the
 * enemy off in a random horizontal direction.
 */
using System;
using UnityEngine;

//! ラムバレー：ハックゲート
public class Monster_0015 : LowMonster
{
//! ステート
public enum StateID : int
{
	Warp = 31,             // ラムバレー：ハックゲート（ワープ）
	Max = 32,
}
	/// <summary>
	/// The same id is used to stop and to play the guard effect, and OnDestroy stops it, so no copy
	/// outlives the enemy.
	/// </summary>
	private static readonly int invalidEffectId = 461;

	//! ダメージカウントパラメータ
	private AISystem.IntParameter damageCountParameter = null;

	//! Awake
	protected override void Awake()
	{
		base.Awake();
	}

	//! Start
	protected override void Start()
	{
		base.Start();

		// If the AI runtime is missing here, Update retries the lookup later.
		EnemyAIController controller = this.controller as EnemyAIController;
		if (null != controller
		 && null != controller.aiRuntimeController)
		{
			damageCountParameter = controller.aiRuntimeController.controller.GetParameter("DamageCount") as AISystem.IntParameter;
			if (null != damageCountParameter)
			{
				damageCountParameter.Value = 0;
			}
		}
	}

	//! OnDestroy
	protected override void OnDestroy()
	{
		StopEffect(invalidEffectId);

		base.OnDestroy();
	}

	//! Update
	protected override void Update()
	{
		base.Update();

		// damageCountParameter being null marks an unfinished lookup, so this retry runs every
		// frame until DamageCount is found.
		EnemyAIController controller = this.controller as EnemyAIController;
		if (null != controller
		 && null != controller.aiRuntimeController
		 && null == damageCountParameter)
		{
			damageCountParameter = controller.aiRuntimeController.controller.GetParameter("DamageCount") as AISystem.IntParameter;
			if (null != damageCountParameter)
			{
				damageCountParameter.Value = 0;
			}

			// After a late lookup, the enemy is made hittable and set idle, so it starts neutral.
			SetHitMode(true);
			Idle(false);
		}
	}

	//! 状態異常被弾
	public override void Status(StatusData status)
	{
		// The rod block applies only when the enemy is free of these ailments and is not acting or
		// taking damage. In those states, ailments from rods land normally.
		if (null == GetStatus(Refer.Status.Freeze)
		 && null == GetStatus(Refer.Status.DevilFreeze)
		 && null == GetStatus(Refer.Status.Shock)
		 && null == GetStatus(Refer.Status.Sleep)
		 && null == GetStatus(Refer.Status.Stun)
		 && !(this.StateContext.CurrentState is CharacterStateAction)
		 && !(this.StateContext.CurrentState is CharacterStateAction)
		 && !(this.StateContext.CurrentState is CharacterStateDamage)
		 && !(this.StateContext.CurrentState is CharacterStateDamageBlast)
		 && !(this.StateContext.CurrentState is CharacterStateDamageUpper)
		 )
		{
			// Returning before base.Status means the ailment is not applied at all.
			Character chara = status.Attacker as Character;
			if (null != chara
			 && chara.EquipWeapon != null
			 && chara.EquipWeapon.type == Refer.WeaponType.Rod)
			{
				return;
			}
		}

		base.Status(status);
	}

	//! ダメージ
	public override int Damage(DamageData damage)
	{
		// This uses the same conditions as Status, so rods are blocked for both damage and
		// ailments in the same states.
		if (null == GetStatus(Refer.Status.Freeze)
		 && null == GetStatus(Refer.Status.DevilFreeze)
		 && null == GetStatus(Refer.Status.Shock)
		 && null == GetStatus(Refer.Status.Sleep)
		 && null == GetStatus(Refer.Status.Stun)
		 && !(this.StateContext.CurrentState is CharacterStateAction)
		 && !(this.StateContext.CurrentState is CharacterStateDamage)
		 && !(this.StateContext.CurrentState is CharacterStateDamageBlast)
		 && !(this.StateContext.CurrentState is CharacterStateDamageUpper)
		 )
		{
			Character chara = damage.Attacker as Character;
			if (null != chara
			 && chara.EquipWeapon != null
			 && chara.EquipWeapon.type == Refer.WeaponType.Rod)
			{
				// クリティカルの場合
				if ( damage.IsCritical == true
				 && Singleton<GlobalDataManager>.I.m_Player.info.isNewHitSpecification == true)
				{
				}
				else
				{
					// ガード音再生
					Singleton<SoundManager>.I.Play(SoundManager.SE.guard, false);

					// AxE等のガードエフェクトを再生する
					StopEffect(invalidEffectId);
					// The effect is stopped and then played again, so it restarts on each guarded
					// hit. It is attached by this object's name.
					PlayEffect(invalidEffectId, this.name, Vector3.zero);

					// ガード状態にする
					damage.IsGuard = true;
					// The guarded hit still goes through base.Damage, but with zero damage, and it
					// returns before the counter below.
					damage.DamageValue = 0;
					damage.ElementDamageValue = 0;

					// 基本処理呼び出し
					return base.Damage(damage);
				}
			}
		}

		// Only hits that are not guarded reach this point, including critical rod hits under the
		// new hit specification. DamageCount therefore counts only hits that get through.
		if (null != damageCountParameter)
		{
			damageCountParameter.Value += 1;
		}

		// 基本処理呼び出し
		return base.Damage(damage);
	}

	//! キャラに近づくステートに変更
	public override CharacterStateMoveToTarget MoveToTarget()
	{
		// The default uses path finding and does not force running.
		return this.MoveToTarget(true, false);
	}
	//! キャラに近づくステートに変更
	public override CharacterStateMoveToTarget MoveToTarget(bool use_path_find, bool forcedRun)
	{
		// If the enemy is already moving to its target and path finding is requested, the current
		// state is reused. Any other case builds a new state.
		if (this.StateContext.CurrentState.GetID() == (int)Character.StateID.MoveToTarget)
		{
			if (use_path_find)
			{
				return this.StateContext.CurrentState as CharacterStateMoveToTarget;
			}
		}

		// MoveToTargetステート生成とセット
		CharacterStateMoveToTarget state = new CharacterStateMoveToTarget(this);
		state.IsUsePathFinding = use_path_find;
		state.IsForcedRun = forcedRun;
		// Every move-to-target state this class creates is marked dizzy.
		state.IsDizzy = true;
		this.StateContext.SetState(state);

		return state;
	}

	//! 歩く早さ取得
	public override float GetWalkSpeed()
	{
		// Walk and run are both 0.8 × MoveSpeedCoefficient.
		return (0.8f * MoveSpeedCoefficient);
	}

	//! 走る早さ取得
	public override float GetRunSpeed()
	{
		return (0.8f * MoveSpeedCoefficient);
	}

	//! ワープ開始
	public void Warp()
	{
		// moveSpeed is derived from moveTime: 2 × 2 = 4. The direction is forward turned by a
		// random yaw on the ground plane; for example, 90° gives Vector3.right.
		MonsterStateWarp state = new MonsterStateWarp(this);
		state.startAnimationName = "anm_10015005_s";
		state.endAnimationName = "anm_10015005_e";
		state.moveTime = 2f;
		state.moveSpeed = state.moveTime * 2f;
		state.moveDirection = Quaternion.AngleAxis(UnityEngine.Random.Range(0f, 360f), Vector3.up) * Vector3.forward;
		this.StateContext.SetState(state);
	}
}
