using UnityEngine;

/// <summary>
/// キャラクター状態：後退. The character walks away from its target, still facing it, for timer
/// seconds and then goes idle.
/// </summary>
public class CharacterStateMoveBack : CharacterState
{
	public float timer;

	public CharacterStateMoveBack(Character p) : base(p)
	{
	}

	public override void Start()
	{
		owner.ActingAction = Character.ActingActionMode.IsCancelable;
		owner.PlayMotionWalk();
	}

	public override IState Update()
	{
		timer -= Singleton<TimeManager>.I.DeltaTime3D;
		if (timer <= 0f || owner.TargetObject == null)
		{
			owner.Idle();
			return this;
		}
		Vector3 away = owner.myTransform.position - owner.TargetObject.myTransform.position;
		away.y = 0f;
		owner.TargetRotate = owner.GetTargetObjectLookQuaternion();
		owner.MoveDirection = away.normalized;
		owner.MoveSpeed = owner.GetWalkSpeed();
		owner.MoveState = Character.MoveStateType.Walk;
		return this;
	}

	public override void OnExit(IState next_state)
	{
		owner.MoveState = Character.MoveStateType.Stop;
		owner.MoveSpeed = 0f;
	}
}
