/*
 * Moves a player from a given speed and direction. Setup stores them, and one overload also snaps
 * the position when it is more than SYNC_DIFF off. OnEnter picks a charge-walk, walk or run
 * motion. Update turns the player toward its movement, plays foot or fly effects on a timer while
 * running, and goes idle when the speed drops to zero. Setup must run before OnEnter, and OnEnter
 * caches the Player that the effect helpers and OnExit use.
 */
using UnityEngine;

public class PlayerStateMove : CharacterState
{
	/// <summary>
	/// Being static, the step timer is shared by every PlayerStateMove and carries over from one
	/// entry to the next.
	/// </summary>
	static float runTimer = 0;
	private const float SYNC_DIFF		= 2.0f;	//! 指定した位置とのズレがこの値以下なら座標を補正しない

	Player		player;

	bool		isSkillWaiting;
	
	// 移動先算出用
	float		speed;
	Vector3		direction;
	bool		isRightFoot = true;
	public bool		IsSkillWaiting {get{return isSkillWaiting;}}
	public float	Speed{get{return speed;}}
	public Vector3	Direction{get{return direction;}}

	public Vector3 PlayerPosition
	{
		get
		{
			return owner.myTransform.position;
		}
		private set
		{
			owner.myTransform.position = value;
		}
	}


	public PlayerStateMove(Player p) : base(p)
	{
	}

	public override int GetID()
	{
		return (int)eStateID.Move;
	}

	public override bool IsThinkingValid()
	{
		return true;
	}

	public void Setup(float speed, Vector3 direction, Vector3 position, bool isSkillWaiting = false)
	{
		this.isSkillWaiting	= isSkillWaiting;
		this.speed		= speed;
		this.direction	= direction;

		float dis = Vector3.Magnitude(position - PlayerPosition);

		// Within 2 units the current position is kept: a target 3 units away replaces it, while
		// one 1.5 units away does not.
		if(dis > SYNC_DIFF)
		{
			PlayerPosition	= position;
		}
	}

	public void Setup(float speed, Vector3 direction, bool isSkillWaiting = false)
	{
		this.isSkillWaiting	= isSkillWaiting;
		this.speed		= speed;
		this.direction	= direction;
	}

	public override void OnEnter(IState prevState)
	{
		player = (Player)owner;

		player.MoveSpeed = speed;
		// Normalizing makes MoveDirection times MoveSpeed a one-second step, which is the
		// TargetPosition computed below.
		player.MoveDirection = direction.normalized;
		// A zero direction has no heading to look along, so the current TargetRotate is kept.
		if(direction != Vector3.zero) {
			player.TargetRotate = Util.LookRotation(direction);
		}
		player.TargetPosition = player.myTransform.position + (player.MoveDirection * player.MoveSpeed);

		if(isSkillWaiting)
		{
			player.MoveState		= Character.MoveStateType.Walk;
			if(player.EquipWeapon != null)
			{
				player.PlayChargeWalk();
			}
		}
		else if(speed < player.GetWalkSpeed() && !player.IsFlying())
		{
			if(player.MoveState != Character.MoveStateType.Walk)
			{
				player.MoveState	= Character.MoveStateType.Walk;
			}

			if(!player.IsWalkPlaying())
			{
				player.PlayMotionWalk();
			}
		}
		else
		{
			// Reached at walk speed or above, or while flying. Only a Walk state is promoted to
			// Run here; a Stop state stays Stop until Start turns it into Walk.
			if(player.MoveState == Character.MoveStateType.Walk)
			{
				player.MoveState	= Character.MoveStateType.Run;
			}

			if(!player.IsRunPlaying())
			{
				player.PlayMotionRun();
			}
		}
	}

	public override void Start()
	{
		if(isSkillWaiting) {
		}
		else {
			// Any state other than Run becomes Walk, so a Run set in OnEnter survives.
			if(player.MoveState != Character.MoveStateType.Run) {
				player.MoveState = Character.MoveStateType.Walk;
			}
			player.IsFirstAttack	= true;
		}
	}

	public override IState Update()
	{
		Player p = (Player)owner;
		
		//! 攻撃中は回転できない
		if(p.ActingAction == Character.ActingActionMode.Normal)
		{
			return this;
		}

		if(p.MoveSpeed > 0.0f)
		{
			p.TargetRotate = Util.LookRotation(p.MoveDirection);

			if(p.MoveState == Character.MoveStateType.Run)
			{
				// Footsteps fire after more than 0.25 seconds on the ground, about four per
				// second. Fly steps fire after more than 0.5 seconds in the air.
				runTimer += Singleton<TimeManager>.I.DeltaTime3D;
				if(p.IsFlying())
				{
					if(runTimer > 0.5f)
					{
						runTimer = 0.0f;

						PlayFlyEffect();
					}
				}
				else
				{
					if(runTimer > 0.25f)
					{
						runTimer = 0.0f;

						PlayFootEffect();
					}
				}
			}
			else
			{
				// Walking resets the timer, so the first running step waits the full interval.
				runTimer = 0.0f;
			}
		}
		else if(p.MoveState == Character.MoveStateType.Walk || p.MoveState == Character.MoveStateType.Run)
		{
			// Zero speed while walking or running ends the move through Idle. In a Stop state
			// nothing happens.
			p.Idle();
			return this;
		}

		return this;
		
	}

	private void PlayFlyEffect()
	{
		if(Singleton<GlobalDataManager>.I.m_Config.IsRenderingAll)
		{
			EffectController ef = Singleton<EffectManager>.I.Create(EffectManager.Effect.FlyStep, player.myTransform);
			
			//! 足エフェクト切り替え
			isRightFoot = !isRightFoot;

			if(ef != null)
			{
				// The fly step follows the player transform and is scaled by the player's radius,
				// but it does not inherit the player's scale or rotation.
				ef.Parent = player.myTransform;
				ef.LocalScale = Vector3.one * player.GetRadius();
				ef.isDependScale = false;
				ef.isDependRotation = false;
				ef.PlayDefault();
			}
		}

		// The sound plays only for a user-controlled player, while the effect depends only on the
		// rendering setting.
		if(player.controller != null && player.controller.IsUser())
		{
			Singleton<SoundManager>.I.Play(SoundManager.SE.fly, false, 0.0f);
		}
	}
	private void PlayFootEffect()
	{
		if(Singleton<GlobalDataManager>.I.m_Config.IsRenderingAll)
		{
			// The effect attaches to alternating feet, because isRightFoot flips on each step.
			EffectController ef = Singleton<EffectManager>.I.Create(EffectManager.Effect.FootStep, player.GetFootTransform(isRightFoot));
			
			//! 足エフェクト切り替え
			isRightFoot = !isRightFoot;

			if(ef != null)
			{
				ef.PlayDefault();
			}
		}

		if(player.controller != null && player.controller.IsUser())
		{
			Singleton<SoundManager>.I.Play(SoundManager.SE.foot, false, 0.0f);
		}
	}

	public override void OnExit(IState next_state)
	{
		// Changing into another Move state keeps MoveState, so moving from one Move state to the
		// next does not reset walking or running to Stop.
		if(next_state == null || GetID() != next_state.GetID())
		{
			player.MoveState = Character.MoveStateType.Stop;
		}
		base.OnExit(next_state);
	}
}
