/*
 * Holds the character still in a stunned idle motion and returns it to normal idle after a
 * countdown.
 */
using UnityEngine;

public class JaggerStateIdleTired : CharacterState
{
    /// <summary>
    /// Despite its name, this is counted down each frame, so the caller sets it to the stun
    /// duration before the state runs.
    /// </summary>
    [HideInInspector] public float elapsedTime;

    public JaggerStateIdleTired(Character p)
        : base(p)
    {
    }

    public override int GetID()
    {
        return (int)Character.StateIndex.JaggerStateIdleTired;
    }

    public override void OnEnter(IState prev_state)
    {
        owner.currentAttack = null;
        owner.ActingAction = Character.ActingActionMode.Normal;
    }

    public override void Start()
    {
        owner.ActingAction = Character.ActingActionMode.Normal;
        owner.MoveState = Character.MoveStateType.Stop;
        owner.MoveSpeed = 0f;

        owner.PlayMotionIdleStun();
    }

    public override IState Update()
    {
        elapsedTime -= Singleton<TimeManager>.I.DeltaTime3D;
        // A value already at or below zero sends the owner to idle on the first update.
        if (elapsedTime <= 0) {
            owner.Idle();
        }

        return this;
    }

    public override void OnExit(IState next_state)
    {
    }
}
