using UnityEngine;

/// <summary>
/// キャラクター状態：温泉に浸かっている. The character rests in place; the hot spring heals it
/// and sets the next state.
/// </summary>
public class CharacterStateInHotSprings : CharacterState
{
	public CharacterStateInHotSprings(Character p) : base(p)
	{
	}

	public override int GetID()
	{
		return (int)Character.StateID.InHotSprings;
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
		owner.PlayMotionIdle();
	}
}
