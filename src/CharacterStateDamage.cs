/*
 * Plays a hit reaction: the character faces the target position, stops, and can slide along
 * moveDirection at moveSpeed for moveTime seconds; a new idle state is returned when the damage
 * motion ends.
 */
using UnityEngine;

/// <summary>
/// キャラクター行動ステート(被弾).
/// </summary>
public class CharacterStateDamage : CharacterState
{
	public float moveSpeed;
	public float moveTime;
	public Vector3 moveDirection = Vector3.forward;

	public CharacterStateDamage(Character p) : base(p) { }

	public override int GetID()
	{
		return (int)Refer.State.Damage;
	}

	public override void OnEnter(IState prev_state)
	{
		owner.ActingAction = Character.ActingActionMode.Normal;
	}

	public override void Start()
	{
		owner.PlayMotionDamage();
		owner.transform.LookAt(owner.GetTargetPosition());
		owner.MoveState = Character.MoveStateType.Stop;
		owner.animation.cullingType = AnimationCullingType.AlwaysAnimate;

		// For user-controlled characters, the normal attack combo index and any queued rolling are
		// reset.
		if (owner.controller == null ) {
			return;
		}

		UserController user = owner.controller as UserController;
		if (user == null) {
			return;
		}
		user.NormalAttackIndex = 0;
		user.IsInvokeNextRolling = false;
	}

	// 更新
	public override IState Update()
	{
		if (!Motion.IsPlaying(owner.animation, owner.currentAnimationName)) {
			return new CharacterStateIdle(owner);
		}

		if (moveTime > 0f) {
			owner.MoveDirection = moveDirection;
			owner.MoveSpeed = moveSpeed;
			// moveTime counts down by frame time, so 0.3 s lasts about 18 frames at 60 fps.
			moveTime -= Singleton<TimeManager>.I.DeltaTime3D;
		}
		else {
			owner.MoveSpeed = 0f;
		}

		return this;
	}

	/// <summary>
	/// オーバーライドメソッド : ステートを抜けるときに呼ばれる.
	/// </summary>
	/// <param name="next_state">遷移先のステート</param>
	override public void OnExit(IState next_state)
	{
		owner.animation.cullingType = AnimationCullingType.BasedOnRenderers;

		// Hit mode is turned back on after the base exit runs.
		base.OnExit(next_state);

		owner.SetHitMode(true);
	}
}
