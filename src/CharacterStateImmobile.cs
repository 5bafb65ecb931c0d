using UnityEngine;

/// <summary>
/// キャラクター状態：行動不能. The character stands still and does not think until another state
/// is set on it.
/// </summary>
public class CharacterStateImmobile : CharacterState
{
	public CharacterStateImmobile(Character p) : base(p)
	{
	}

	public override int GetID()
	{
		return (int)Character.StateID.Immobile;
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
