/*
 * Plays a named anger action and, once it completes, sends BaseAngry with the configured duration
 * to the owner. Setup must be called before entry to store both values.
 */
using UnityEngine;

public class MonsterStateAngryExpression : CharacterStateAction
{
	public float AngryTime { get; private set; }
	public string ActionName { get; private set; }

	public MonsterStateAngryExpression(Character p) : base(p) {}

	public override int GetID() { return (int)Character.StateIndex.MonsterAngryExpression; }

	public void Setup(float angryTime, string actionName) {
		AngryTime = angryTime;
		ActionName = actionName;
		SetupSkillPath(actionName, Character.ActingActionMode.Normal);
	}

	public override void OnEnter(IState prev_state)
	{
		base.OnEnter(prev_state);

		this.onCompleteAction = () =>
		{
            // There is no check on AngryTime here, so BaseAngry is sent on every completion, even
            // with a negative duration.
            owner.SendMessage("BaseAngry", AngryTime);
		};
	}
}
