/*
 * Plays the king crab's anger action and, once it completes, sends BaseAngry with the configured
 * duration to the owner. Setup must run before entry to store the duration and choose the skill
 * path.
 */
using UnityEngine;

public class KingCrabStateAngry : CharacterStateAction
{
	public float AngryTime { get; private set; }

	public KingCrabStateAngry(Character p) : base(p) {}

	public override int GetID() { return (int)Character.StateIndex.KingCrabAngry; }

	public void Setup(float angryTime) {
		AngryTime = angryTime;
		SetupSkillPath("act_12000011", Character.ActingActionMode.Normal);
	}

	public override void OnEnter(IState prev_state)
	{
		base.OnEnter(prev_state);

		// The callback is assigned after base.OnEnter, so it is in place before the action can
		// complete.
		this.onCompleteAction = () =>
		{
			// A negative AngryTime plays the action but skips BaseAngry.
			if (0f <= AngryTime) owner.SendMessage("BaseAngry", AngryTime);
		};
	}
}
