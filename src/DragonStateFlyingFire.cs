/*
 * Runs a dragon's flying-breath sequence as a step machine. The steps Remove, Across and FireFall
 * each only advance to the next on successive updates. ReturnBack snaps the dragon back over its
 * base position and invokes a skill. The owner must be a Monster_2003, because the constructor
 * casts to it.
 */
using UnityEngine;

/// <summary>
/// ドラゴンフライ用のブレス発射
/// </summary>
public class DragonStateFlyingFire : CharacterState
{
    private enum Step
    {
        Remove,
        Across,
        FireFall,
        ReturnBack,
    }

    /// <summary>
    /// This is never set in Start, so a new instance begins at Remove, the enum's default. A reused
    /// instance resumes at its last step.
    /// </summary>
    private Step step;

    private Monster_2003 dragon = null;

    public DragonStateFlyingFire(Character p) : base(p)
    {
        // A direct cast throws InvalidCastException if the character is not a Monster_2003.
        dragon = (Monster_2003)p;
    }

    public override int GetID()
    {
        return (int)Character.StateIndex.DragonFlyingFire;
    }

    public override void Start()
    {
        base.Start();
    }

    public override IState Update()
    {
        switch (step)
        {
            case Step.Remove:
                step = Step.Across;
                break;

            case Step.Across:
                step = Step.FireFall;
                break;

            case Step.FireFall:
                step = Step.ReturnBack;
                break;

            // ReturnBack never changes step, so while this state lasts the position snap and Skill
            // call repeat on every update.
            case Step.ReturnBack:
                Vector3 newPos = dragon.myTransform.position;
                Vector3 basePos = dragon.BasePosition;
                // Only x and z are reset to the base; the current height is kept.
                newPos.x = basePos.x;
                newPos.z = dragon.BasePosition.z;
                dragon.myTransform.position = newPos;

                dragon.Skill(12003204);
                break;
        }
        return this;
    }

    public override void OnExit(IState next_state)
    {
    }
}
