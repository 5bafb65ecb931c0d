using UnityEngine;

/// <summary>
/// キャラクター状態：ガード. The guard holds for time (0 or less holds until something else is
/// set); when it runs out the guard ends and the character goes idle.
/// </summary>
public class CharacterStateGuard : CharacterState
{
	public float time;
	private bool isTimed;

	public CharacterStateGuard(Character p) : base(p)
	{
	}

	public CharacterStateGuard(Character p, float time) : base(p)
	{
		this.time = time;
		isTimed = true;
	}

	public override void Start()
	{
		owner.ActingAction = Character.ActingActionMode.None;
		owner.MoveState = Character.MoveStateType.Stop;
		owner.MoveSpeed = 0f;
		owner.PlayMotionGuard();
	}

	public override IState Update()
	{
		if (isTimed)
		{
			time -= Singleton<TimeManager>.I.DeltaTime3D;
		}
		if (isTimed && time <= 0f)
		{
			owner.OnGuardEnd();
			owner.Idle();
		}
		return this;
	}
}
