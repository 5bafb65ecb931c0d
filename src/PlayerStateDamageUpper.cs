/*
 * Launches a player upward at 5 units per second with the character controller off. Each frame it
 * adds gravity to the velocity and moves the transform directly. Once the player is falling, more
 * than 0.5 seconds in and at or below height 0, it snaps to y 0 and plays the stand-up motion.
 * When that motion ends, the player returns to idle.
 */
using UnityEngine;

public class PlayerStateDamageUpper : CharacterStateDamageUpper
{
	bool		isStandUpState;
	Player		player;

	public PlayerStateDamageUpper(Player p) : base(p)
	{
		player					= p;
	}

	public override void Start()
	{
		Refer.WeaponType	w_type = Refer.WeaponType.Glove;
		if(owner.EquipWeapon != null)
		{
			w_type = owner.EquipWeapon.type;
		}
		Motion.CrossFadeDamageBlast(owner.animation, w_type, player.jobStyleScene, ref owner.currentAnimationName);

		owner.characterController.enabled	= false;

		owner.ActingAction		= Character.ActingActionMode.Normal;

		Velocity				= Vector3.up * 5.0f;

		UserController u_controller = owner.controller as UserController;
		if(u_controller == null)
		{
			return;
		}

		u_controller.NormalAttackIndex		= 0;
		u_controller.IsInvokeNextRolling = false;
	}

	public override IState Update()
	{
		if(isStandUpState == false)
		{
			Velocity				+= Physics.gravity * Singleton<TimeManager>.I.DeltaTime3D;
			owner.myTransform.position	+= Velocity * Singleton<TimeManager>.I.DeltaTime3D;

			if(Velocity.y < 0.0f)
			{
				// Ground is taken as y 0 rather than found by a ray. With gravity of -9.81, a
				// launch at 5 peaks near 0.51 seconds and comes back to 0 near 1.02 seconds.
				if(owner.myTransform.position.y <= 0.0f && timer > 0.5f)
				{
					Vector3	pos			= owner.myTransform.position;
					pos.y				= 0.0f;
					owner.myTransform.position	= pos;

					owner.PlayMotionStandUp();
					isStandUpState	= true;
				}
			}
		}
		else
		{
			if(Motion.IsPlaying(owner.animation, owner.currentAnimationName) == false)
			{
				owner.Idle();
			}
		}

		timer	+= Singleton<TimeManager>.I.DeltaTime3D;

		return this;
	}
}
