/*
 * Plays the idle motion when the state starts and changes nothing per frame, so the dragon stays
 * in this state until something outside Update changes it.
 */
using UnityEngine;

/// <summary>
/// ドラゴンフライ用の向きを変えながら飛ぶステート
/// </summary>
public class DragonStateFlyTurning : CharacterState
{
    public DragonStateFlyTurning(Character p) : base(p) { }

    public override int GetID()
    {
        return (int)Character.StateIndex.DragonFlyTurning;
    }

    public override void Start()
    {
        base.Start();
        owner.PlayMotionIdle();
    }

    public override IState Update()
    {
        return this;
    }

    public override void OnExit(IState next_state)
    {
    }
}
