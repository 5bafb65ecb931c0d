using UnityEngine;

/// <summary>
/// キャラクター状態：位置へ移動. Walks (or runs, when forced) straight to goalPosition and goes idle
/// on arrival or when MoveTime, if set, runs out.
/// </summary>
public class CharacterStateMoveToPos : CharacterState
{
	public Vector3 goalPosition;
	public bool IsUsePathFinding;
	public bool IsForcedRun;
	/// <summary>
	/// 0 or less means no time limit.
	/// </summary>
	public float MoveTime;

	public CharacterStateMoveToPos(Character p) : base(p)
	{
	}

	public CharacterStateMoveToPos(Character p, Vector3 goalPosition, bool use_path_find, bool forcedRun) : base(p)
	{
		this.goalPosition = goalPosition;
		IsUsePathFinding = use_path_find;
		IsForcedRun = forcedRun;
	}

	public override int GetID()
	{
		return (int)Character.StateID.MoveToPos;
	}

	public override void Start()
	{
		owner.IsMoveEnd = false;
		owner.ActingAction = Character.ActingActionMode.IsCancelable;
	}

	public override IState Update()
	{
		if (MoveTime > 0f)
		{
			MoveTime -= Singleton<TimeManager>.I.DeltaTime3D;
			if (MoveTime <= 0f)
			{
				owner.IsMoveEnd = true;
				owner.Idle();
				return this;
			}
		}
		if (owner.MoveTowards(goalPosition, IsForcedRun, 0f))
		{
			owner.IsMoveEnd = true;
			owner.Idle();
		}
		return this;
	}
}
