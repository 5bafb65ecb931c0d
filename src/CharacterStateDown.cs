using UnityEngine;

/// <summary>
/// キャラクター状態：ダウン. The character lies still and does not think; subclasses play the
/// motions and decide when it gets up.
/// </summary>
public class CharacterStateDown : CharacterState
{
	public CharacterStateDown(Character p) : base(p)
	{
	}

	public override int GetID()
	{
		return (int)Character.StateID.Down;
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
		owner.PlayMotionDown();
	}
}
