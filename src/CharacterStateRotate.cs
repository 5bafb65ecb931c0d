/*
 * Stops the character and turns it toward TargetRotate, which is copied to the owner at Start. It
 * goes idle once within Margin degrees of that rotation. Optionally, it also goes idle once facing
 * the current TargetObject within Margin.
 */
using UnityEngine;

// キャラクター状態：回転
public class CharacterStateRotate : CharacterState
{
    private bool isStopWhenLookToTarget = false;
    public bool IsStopWhenLookToTarget { get { return isStopWhenLookToTarget; } set { isStopWhenLookToTarget = value; } }

    private Quaternion targetRotate = Quaternion.identity;
    public Quaternion TargetRotate { get { return targetRotate; } set { targetRotate = value; } }

    /// <summary>
    /// Margin is in degrees, as both Quaternion.Angle and Vector3.Angle return degrees. 10 means
    /// facing within 10 degrees counts as done.
    /// </summary>
    private float margin = 10f;
    public float Margin { get { return margin; } set { margin = value; } }

    public CharacterStateRotate(Character p)
        : base(p)
    {
    }

    public override int GetID()
    {
        return (int)Character.StateIndex.Rotate;
    }

    public override void Start()
    {
        owner.ActingAction = Character.ActingActionMode.None;
        owner.MoveState = Character.MoveStateType.Stop;
        owner.MoveSpeed = 0f;

        owner.TargetRotate = TargetRotate;
    }

    public override IState Update()
    {
        if (Mathf.Abs(Quaternion.Angle(owner.myTransform.rotation, owner.TargetRotate)) < margin)
        {
            owner.Idle();
        }

        // This second check lets the turn end early when the character is facing its target, even
        // if TargetRotate is not yet reached.
        if (this.isStopWhenLookToTarget && (null != owner.TargetObject))
        {
            Vector3 targetForward = owner.TargetObject.myTransform.position - owner.myTransform.position;
            if (Mathf.Abs(Vector3.Angle(owner.myTransform.forward, targetForward)) < margin)
            {
                owner.Idle();
            }
        }
        return this;
    }

    public override void OnExit(IState next_state)
    {
    }
}
