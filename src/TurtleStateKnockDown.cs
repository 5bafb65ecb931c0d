/*
 * Knock-down state with ID 31 for the Monster_0014 owner. It stops movement, plays a start clip
 * followed by a looping clip, and waits out a 10-second timer. It then crossfades to an end clip
 * and returns to idle once the animation stops. On exit, it clears the monster's knock-down state.
 */
using UnityEngine;

/// <summary>
/// タートル
/// ノックダウン
/// </summary>
public class TurtleStateKnockDown : CharacterState
{
    public TurtleStateKnockDown(Character p)
        : base(p)
    {
    }

    override public int GetID()
    {
        return 31;
    }

    enum Step
    {
        Down = 0,
        StundUp,
    }
    Step step;

    Monster_0014 turtle;

    public override void OnEnter(IState prev_state)
    {
        // The direct cast throws if the owner is not a Monster_0014; the reference is needed in
        // OnExit.
        turtle = (Monster_0014)owner;

    }

    public override void Start()
    {
        owner.MoveSpeed = 0;

        owner.animation.Stop();

        owner.animation.Play("anm_10014005_s");
        // The loop clip is queued to play after the start clip finishes.
        owner.animation.CrossFadeQueued("anm_10014005_l");
    }

    //どのくらい床ペロした後にスタンダップ
    [HideInInspector]
    public float time = (10.0f);

    public override IState Update()
    {
        switch (step)
        {
            case Step.Down:
                time -= Singleton<TimeManager>.I.DeltaTime3D;
                if (time <= 0)
                {
                    owner.animation.CrossFade("anm_10014005_e");
                    step = Step.StundUp;
                }
                break;
            case Step.StundUp:
                if (!owner.animation.isPlaying)
                {
                    owner.Idle(false);
                }
                break;

            default:
                break;
        }

        return this;
    }

    public override void OnExit(IState next_state)
    {
        // Cleared before the base exit runs.
        turtle.ClearKnockDown();

        base.OnExit(next_state);
    }
}
