/*
 * Action state with ID 32 that plays a named action and, when the action completes, sends
 * BaseAngry with the stored duration to the owner.
 */
using UnityEngine;

public class StoneGolemStateGetAngry : CharacterStateAction
{
    public StoneGolemStateGetAngry(Character p)
        : base(p)
    {
    }

    override public int GetID()
    {
        return 32;
    }

    private float angryTime;
    public float AngryTime
    {
        get { return angryTime; }
    }

    private string actName;
    public string ActionName
    {
        get { return actName; }
    }

    /// <summary>
    /// Must be called before the state is entered, since OnEnter's callback reads angryTime.
    /// </summary>
    public void Setup(float angryTime, string actionName)
    {
        this.angryTime = angryTime;
        actName = actionName;
        SetupSkillPath(actionName, Character.ActingActionMode.Normal, null);
    }

    public override void OnEnter(IState prev_state)
    {
        base.OnEnter(prev_state);

        onCompleteAction = () =>
        {
            // DontRequireReceiver means an owner without a BaseAngry handler raises no error.
            owner.SendMessage("BaseAngry", angryTime, SendMessageOptions.DontRequireReceiver);
        };
    }

}
