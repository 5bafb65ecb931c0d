using UnityEngine;

/// <summary>
/// キャラクター状態：ターゲットへ移動. Approaches the target until it is within the range of the
/// next skill (or the stop distance), then goes idle; with no target it goes idle at once.
/// </summary>
public class CharacterStateMoveToTarget : CharacterState
{
	public bool IsUsePathFinding;
	public bool IsForcedRun;
	/// <summary>
	/// ふらつき: the move keeps its speed but stops at double the distance.
	/// </summary>
	public bool IsDizzy;
	public float StopDistance = 1.5f;

	public CharacterStateMoveToTarget(Character p) : base(p)
	{
	}

	public CharacterStateMoveToTarget(Character p, bool use_path_find, bool forcedRun) : base(p)
	{
		IsUsePathFinding = use_path_find;
		IsForcedRun = forcedRun;
	}

	public override int GetID()
	{
		return (int)Character.StateID.MoveToTarget;
	}

	public override void Start()
	{
		owner.IsMoveEnd = false;
		owner.ActingAction = Character.ActingActionMode.IsCancelable;
	}

	public override IState Update()
	{
		if (owner.TargetObject == null)
		{
			owner.IsMoveEnd = true;
			owner.Idle();
			return this;
		}
		float stopDistance = IsDizzy ? StopDistance * 2f : StopDistance;
		if (owner.MoveTowards(owner.TargetObject.myTransform.position, IsForcedRun, stopDistance))
		{
			owner.IsMoveEnd = true;
			owner.Idle();
		}
		return this;
	}
}
