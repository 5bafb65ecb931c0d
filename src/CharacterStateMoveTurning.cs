/*
 * Strafes the owner sideways while it keeps facing its target, for up to two seconds at half walk
 * speed by default. Each Update re-aims at the target, sets the lateral direction and counts the
 * timer down. A missing target or an expired timer sets IsMoveEnd and calls Idle.
 */
using UnityEngine;
using System;

public class CharacterStateMoveTurning : CharacterState
{
    /// <summary>
    /// Picked once per instance, each side equally likely, because Range's integer upper bound is
    /// exclusive.
    /// </summary>
    public bool isRight = UnityEngine.Random.Range(0, 2) == 0;

    public float timer = 2f;

    public float speed = 0.5f;

    public CharacterStateMoveTurning(Character p) : base(p)
    {
    }

    public override int GetID()
    {
        return 6;
    }

    public override void Start()
    {
        owner.PlayMotionWalk();
        owner.IsMoveEnd = false;
    }

    public override IState Update()
    {
        if (owner.TargetObject == null)
        {
            owner.IsMoveEnd = true;
            owner.Idle(false);
            return this;
        }

        Vector3 target = owner.TargetObject.myTransform.position - owner.myTransform.position;
        owner.TargetRotate = Util.LookRotation(target);

        owner.MoveDirection = isRight ? owner.myTransform.right : -owner.myTransform.right;
        owner.MoveSpeed = owner.GetWalkSpeed() * speed;

        timer -= Singleton<TimeManager>.I.DeltaTime3D;
        if (timer < 0)
        {
            owner.IsMoveEnd = true;
            owner.Idle(false);
            return this;
        }

        return this;
    }

    public override void OnExit(IState next_state)
    {
        owner.IsMoveEnd = true;
    }
}
