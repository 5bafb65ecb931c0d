/*
 * Drives a creature that dashes at its target, steps backward, takes doubled damage while angry
 * and blocks frontal projectile hits from rod or bow users while it is idle, moving or guarding.
 * StartDash arms a watch that Update runs every frame. The watch ends the looping dash action once
 * the target is within 2 units or the one-second dash time runs out. BackStep stores the action
 * state that StepStart and StepEnd then steer.
 */
using UnityEngine;

//! なめくじ
public class Monster_0003 : LowMonster
{
	private CharacterStateAction stepState = null;
	private bool isDash = false;
	private float dashTime = 0.0f;

	protected override void Update()
	{
		base.Update();

		// If the current state is not a CharacterStateAction, isDash stays set and nothing happens
		// until it is.
		if( isDash == true )
		{
            CharacterStateAction state = this.StateContext.CurrentState as CharacterStateAction;
            if (state != null)
            {
                if (TargetObject != null)
                {
                    // 4.0 is a squared distance, so the dash ends inside 2 units. For example, a
                    // target 1.5 units away gives 2.25, which is under 4. Otherwise dashTime
                    // counts down from 1.0 second.
                    if (4.0f > (TargetObject.myTransform.position - myTransform.position).sqrMagnitude || 0.0f >= dashTime)
                    {
						// An index past the end of the action list means the sequence is over, so
						// the dash flag is dropped and the creature idles.
						if( state.nowPlayingActionId < state.actions.Count )
						{
							// ターゲットに近づいたのでループを抜ける
							if( state.actions[ state.nowPlayingActionId ].aot.currentActionObj.isLoop == true )
							{
								// Only a looping action is cut. If the current action is not
								// looping, the countdown has already stopped and this check
								// repeats every frame.
								state.actions[ state.nowPlayingActionId ].aot.currentActionObj.isLoop = false;
								// ここでダッシュ終了
								EndDash();
							}
						}
						else
						{
							isDash = false;
							Idle();
						}
                    }
                    else
                    {
                        dashTime -= Singleton<TimeManager>.I.DeltaTime3D;
                    }

                }
                else
                {
                    // Losing the target also ends the dash and returns the creature to idle.
                    isDash = false;
                    Idle();
                }
            }
        }
	}

	//! 走るスタート
	private void StartDash()
	{
        isDash = true;
        dashTime = 1.0f;
    }

	//! 走るのやめろ
	private void EndDash()
	{
		isDash = false;
	}

	public override void Guard()
	{
		base.Guard();
	}

	public override void OnGuardEnd()
	{
		base.OnGuardEnd();
	}

	protected override void Angry( float time )
	{
		// The base anger takes effect only when this action completes, and only if the creature is
		// still alive then.
		CharacterStateAction state = PlayActionPath("act_10003011", Character.ActingActionMode.Normal, false);
		// アクション終了時に怒りづらさを適用させてみるテスト
		state.onCompleteAction = delegate()
		{
			if( IsAlive() )
			{
				base.Angry( time );
			}
		};
	}

	protected override int CalculateDamage( DamageData damage )
	{
		// 怒りつづらさを適用させる（数値は適当）
		if( IsAngly() == true )
		{
			// While angry, damage is doubled, for example 30 becomes 60.
			return base.CalculateDamage( damage ) * 2;
		}
		return base.CalculateDamage( damage );
	}

	//! バックステップ処理
	private void BackStep()
	{
		// The state is kept so StepStart and StepEnd can steer it; both do nothing while it is
		// null.
		stepState = PlayActionPath("act_10003010", Character.ActingActionMode.Normal, false);
	}

	//! ステップスタート
	private void StepStart()
	{
		if( stepState == null )
		{
			return;
		}
		// A yaw of 180 degrees makes the step move backward relative to the facing, at speed 4.
		stepState.moveRotation = Quaternion.Euler( 0, 180, 0 );
        stepState.moveSpeed = 4.0f;
	}

	//! ステップ終了
	private void StepEnd()
	{
		if( stepState == null )
		{
			return;
		}
		// A speed of zero stops the movement but leaves the action state running.
		stepState.moveSpeed = 0.0f;
	}

	// 振り向き追加
	private void SetStateCautionIdle()
	{
		this.StateContext.SetState( new MonsterStateCautionIdle( this, 1.5f, 2.0f, 1.0f, true ) );
	}

	public override void PlayWalkStealthily( bool isRight )
	{
		base.PlayWalkStealthily( isRight );
		string name = isRight ? "anm_10003012_right" : "anm_10003012_left";
		if( animation.GetClip( name ) != null )
		{
			currentAnimationName = name;
			Motion.CrossFade( animation, currentAnimationName, -1.0f );
		}
	}

	public override int Damage( DamageData damage )
	{
		bool shouldGuard = false;
		// A guard needs all of these: a projectile hit that is neither an action skill nor a
		// weapon-type-ignoring skill, a calm or guard state, a Character attacker holding a rod or
		// bow, and a hit that is not from behind.
		if( damage.IsProjectileWeapon == true && IsActionSkill( damage.SkillId ) == false && IsIgnoreWeoponTypeSkill( damage.SkillId ) == false )
		{
			if( this.StateContext.CurrentState is CharacterStateIdle || this.StateContext.CurrentState is CharacterStateMoveToTarget || this.StateContext.CurrentState is CharacterStateMoveToPos || this.StateContext.CurrentState is MonsterStateCautionIdle || this.StateContext.CurrentState is CharacterStateGuard )
			{
				Character atker = damage.Attacker as Character;
				if( null != atker && atker.EquipWeapon != null )
				{
					if( atker.EquipWeapon.type == Refer.WeaponType.Rod || atker.EquipWeapon.type == Refer.WeaponType.Bow )
					{
						if( damage.IsBackAttack == false )
						{
							shouldGuard = true;
						}
					}
				}
			}
		}

		// Disabling statuses cancel the guard, and so does a critical hit under the new hit
		// specification.
		if( GetStatus(Refer.Status.Freeze) ) shouldGuard = false;
		if( GetStatus(Refer.Status.DevilFreeze) ) shouldGuard = false;
		if( GetStatus(Refer.Status.Shock) ) shouldGuard = false;
		if( GetStatus(Refer.Status.Sleep) ) shouldGuard = false;
		if( GetStatus(Refer.Status.Stun) ) shouldGuard = false;
		if( damage.IsCritical && Singleton<GlobalDataManager>.I.m_Player.info.isNewHitSpecification == true )
		{
			shouldGuard = false;
		}

		if( shouldGuard == true )
		{
			//カウンターつけた
			damage.IsGuard = true;
			// A guarded hit still passes through base.Damage, with IsGuard set and both damage
			// values at zero.
			damage.DamageValue = 0;
			damage.ElementDamageValue = 0;
		}

		return base.Damage( damage );
	}

	public override void Death()
	{
		base.Death();		
	}
};
