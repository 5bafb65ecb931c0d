/*
 * Holds the character standing still: Start sets stop mode and zero speed, then plays the working
 * motion directly.
 */
using UnityEngine;

/// <summary>
/// キャラクター行動ステート(作業中棒立ち).
/// </summary>
public class CarpenterStateWorking : CharacterState
{
	public CarpenterStateWorking(Character p) : base(p) { }

	public override int GetID() {
		return (int)Refer.State.Working;
	}

	public override void Start() {
		base.Start();
		owner.MoveState = Character.MoveStateType.Stop;
		owner.MoveSpeed = 0f;
		owner.PlayMotionDirect((int)Refer.MOTION_ID_DEFINE.WORKING);
	}
}
