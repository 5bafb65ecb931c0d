/*
 * Plays a player being blasted. Start picks the blast motion by weapon type, splits the blast
 * Velocity into a speed and a unit direction, and resets the user's charge and combo. Update stops
 * the slide when IsValidMove fails or after 0.8 seconds, and starts the stand-up motion after 1.6
 * seconds. Once that motion ends, the player returns to idle. IsValidMove probes the stage with
 * rays to decide whether sliding may go on.
 */
using UnityEngine;

/// <summary>
/// 吹き飛びダメージ.
/// </summary>
public class PlayerStateDamageBlast : CharacterStateDamageBlast
{
	bool		isStandUpState;
	Player		player;
	/// <summary>
	/// When true, getting up grants 1.5 seconds of no damage. The one-argument constructor keeps it
	/// true.
	/// </summary>
	bool		isSetNoDamageAfterBlast = true;

	public PlayerStateDamageBlast(Player p) : base(p)
	{
		player = p;
	}

	public PlayerStateDamageBlast(Player p, bool isSetNoDamage) : base(p)
	{
		player = p;
		isSetNoDamageAfterBlast = isSetNoDamage;
	}

	public override void Start()
	{
		// Glove is the fallback motion type when no weapon is equipped.
		Refer.WeaponType	w_type = Refer.WeaponType.Glove;
		if(owner.EquipWeapon != null)
		{
			w_type = owner.EquipWeapon.type;
		}
		Motion.CrossFadeDamageBlast(owner.animation, w_type, player.jobStyleScene, ref owner.currentAnimationName);
		owner.ActingAction		= Character.ActingActionMode.Normal;

		owner.MoveSpeed			= Velocity.magnitude;
		// A near-zero speed leaves no direction rather than dividing by almost nothing.
		if(Mathf.Abs(owner.MoveSpeed) <= GlobalDataManager.Epsilon)
		{
			owner.MoveDirection	= Vector3.zero;
		}
		else
		{
			// Dividing by the magnitude gives a unit vector: a velocity of (3,0,4) becomes speed 5
			// and direction (0.6,0,0.8).
			owner.MoveDirection	= Velocity / owner.MoveSpeed;
		}

		owner.animation.cullingType = AnimationCullingType.AlwaysAnimate;

		UserController u_controller = owner.controller as UserController;
		if(u_controller == null)
		{
			return;
		}

		u_controller.ResetCharge();
		u_controller.NormalAttackIndex		= 0;
		u_controller.IsInvokeNextRolling = false;
	}

	public override IState Update()
	{
		if(IsValidMove() == false || timer > 0.8f)
		{
			owner.MoveSpeed = 0.0f;
		}

		if(timer > 1.6f)
		{
			if(isStandUpState == false)
			{
				// A player at 0 HP skips the stand-up motion but still marks the phase, so the
				// idle check below tests whichever clip is current.
				if(owner.Hp > 0)
				{
					owner.PlayMotionStandUp();
				}
				isStandUpState = true;
				
			}
			if(isStandUpState && Motion.IsPlaying(owner.animation, owner.currentAnimationName) == false)
			{
				if(isSetNoDamageAfterBlast)
				{
					player.SetNoDamage(1.5f);
				}
				owner.Idle();
				isSetNoDamageAfterBlast = true;
			}
		}

		timer	+= Singleton<TimeManager>.I.DeltaTime3D;

		return this;
	}

	protected bool IsValidMove()
	{
		// Zero or negative speed needs no probing.
		if(0 >= owner.MoveSpeed)
		{
			return true;
		}

		Vector3			checkStart	= owner.myTransform.position + (owner.MoveDirection * owner.characterController.radius);
		int				layer_mask	= 0;
		// The & 31 keeps the shift in range. NameToLayer returns -1 for an unknown name, and -1 &
		// 31 gives layer 31.
		layer_mask |= 1 << (LayerMask.NameToLayer("Stage") & 31);
		layer_mask |= 1 << (LayerMask.NameToLayer("StageAction") & 31);
		layer_mask |= 1 << (LayerMask.NameToLayer("StageObject") & 31);
		layer_mask |= 1 << (LayerMask.NameToLayer("BreakableStageObject") & 31);
		layer_mask |= 1 << (LayerMask.NameToLayer("StageCharaHit") & 31);
		layer_mask |= 1 << (LayerMask.NameToLayer("HitStageOnly") & 31);
		// Invalid if this forward ray hits stage geometry within MoveSpeed of the front edge of
		// the collider.
		if(Physics.Raycast(new Ray(checkStart, owner.MoveDirection), owner.MoveSpeed, layer_mask))
		{
			return false;
		}
	
		// For the remaining probes, only Stage and StageCharaHit count as surroundings.
		layer_mask = 0;
		layer_mask |= 1 << (LayerMask.NameToLayer("Stage") & 31);
		layer_mask |= 1 << (LayerMask.NameToLayer("StageCharaHit") & 31);
		// If nothing lies anywhere below, the slide stops.
		if(!Physics.Raycast(new Ray(owner.myTransform.position, Vector3.down), float.PositiveInfinity,
			layer_mask))
		{
			return false;
		}
		
		// All four world-axis rays must hit something. A miss in any direction counts as open
		// space on that side and stops the slide.
		if(!Physics.Raycast(new Ray(owner.myTransform.position, Vector3.forward), float.PositiveInfinity,
			layer_mask)
			|| !Physics.Raycast(new Ray(owner.myTransform.position, Vector3.back), float.PositiveInfinity,
			layer_mask)
			|| !Physics.Raycast(new Ray(owner.myTransform.position, Vector3.right), float.PositiveInfinity,
			layer_mask)
			|| !Physics.Raycast(new Ray(owner.myTransform.position, Vector3.left), float.PositiveInfinity,
			layer_mask))
		{
			return false;
		}

		return true;
	}


	public override void OnExit(IState next_state)
	{
		owner.animation.cullingType = AnimationCullingType.BasedOnRenderers;
		base.OnExit(next_state);
	}
}
