using UnityEngine;

/// <summary>
/// キャラクター状態(基本クラス): the character stops where it is and does not think. Subclasses
/// play their motion and decide when it moves on.
/// </summary>
public abstract class CharacterStateStandStill : CharacterState
{
	public CharacterStateStandStill(Character p) : base(p)
	{
	}

	public override bool IsThinkingValid()
	{
		return false;
	}

	public override void Start()
	{
		owner.ActingAction = Character.ActingActionMode.None;
		owner.MoveState = Character.MoveStateType.Stop;
		owner.MoveSpeed = 0f;
	}
}
