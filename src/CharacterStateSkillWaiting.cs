/*
 * Plays the skill-waiting motion once on Start; Update always returns this state, so the state
 * never chooses a successor itself.
 */
using UnityEngine;

public class CharacterStateSkillWaiting : CharacterState
{
    public CharacterStateSkillWaiting(Character p) : base(p)
    {
    }

    public override int GetID()
    {
        return 16;
    }

    public override void Start()
    {
        owner.PlayMotionSkillWaiting();
    }

    public override IState Update()
    {
        return this;
    }

    public override void OnExit(IState next_state)
    {
    }
}
