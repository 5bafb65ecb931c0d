/*
 * Performs a step-in lunge. Start applies an optional forward, stops the player, aims at the
 * target if there is one, and plays the step-in motion. Update waits just over 0.133 seconds
 * before moving at 8 units per second. After just over 0.367 seconds it either chains a queued
 * normal attack for a user or returns to idle.
 */
using UnityEngine;

public class PlayerStateStepIn : CharacterState
{
	float			stepInTime	= 0.0f;
	bool			isInit		= false;
	Vector3?		forward		= null;

	public PlayerStateStepIn(Character p) : base(p)
	{
	}

	public override int GetID()
	{
		return (int)eStateID.StepIn;
	}

	public Vector3 Forward
	{
		set
		{
			forward = value;
		}
	}

	public override void Start()
	{
		base.Start();

		if(forward.HasValue)
		{
			// The forward is applied before aiming, so with no target the stored forward becomes
			// the move direction.
			owner.myTransform.forward = forward.Value;
		}

		owner.MoveState		= Character.MoveStateType.Stop;
		owner.MoveSpeed		= 0.0f;

		// 方向
		Vector3				dir;

		if(owner.TargetObject != null)
		{
			dir					= owner.TargetObject.myTransform.position - owner.myTransform.position;
			owner.TargetRotate	= Util.LookRotation(dir);
			owner.MoveDirection	= dir.normalized;
		}
		else
		{
			owner.MoveDirection	= owner.myTransform.forward;
		}

		// 踏み込みモーション
		owner.PlayMotionStepIn();
	}

	public override IState Update()
	{
		base.Update();

		if(!isInit)
		{
			if(stepInTime > 0.13333f)	// 発射フレーム
			{
				// The speed is set once here and is not lowered before the state ends.
				owner.MoveSpeed = 8.0f;
				isInit = true;
			}
		}
		else
		{
			if(stepInTime > 0.36666f)	// 減速フレーム
			{
				// Non-user controllers always go idle. A user controller that fails the cast does
				// nothing, and the check runs again next frame.
				if(owner.controller.IsUser())
				{
					UserController	u_controller = owner.controller as UserController;
					if(u_controller != null)
					{
						if(u_controller.IsInvokeNextNormalAttack)
						{
							u_controller.InvokeNormalAttack();
						}
						else
						{	
							u_controller.NormalAttackIndex = 0;	
							owner.Idle();
						}
					}
				}
				else
				{
					owner.Idle();
				}
			}
		}

		stepInTime	+= Singleton<TimeManager>.I.DeltaTime3D;

		return this;
	}

	public override void OnExit(IState next_state)
	{
		base.OnExit(next_state);
	}
}
