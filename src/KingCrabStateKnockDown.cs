/*
 * Plays the king crab's knock-down animation until it finishes, then goes idle. OnEnter and OnExit
 * call SetupKnockDown and ClearKnockDown on the owner.
 */
using UnityEngine;

public class KingCrabStateKnockDown : CharacterState
{
	private Monster_2000 kingcrab;

	public KingCrabStateKnockDown(Character p) : base(p) {}

	public override int GetID() { return (int)Character.StateIndex.KingCrabKnockDown; }

	public override void Start ()
	{
		owner.MoveSpeed = 0f;
		owner.animation.Stop();
		owner.animation.Play("anm_12000201");
	}

	public override void OnEnter (IState prev_state)
	{
		// The owner must be a Monster_2000, or this cast throws. OnExit relies on kingcrab being
		// set here.
		kingcrab = (Monster_2000)owner;
		kingcrab.SetupKnockDown();
		base.OnEnter (prev_state);
	}

	public override IState Update ()
	{
		// The state ends when the animation component has nothing playing.
		if (!owner.animation.isPlaying) owner.Idle();

		return this;
	}

	public override void OnExit (IState next_state)
	{
		kingcrab.ClearKnockDown();
		base.OnExit (next_state);
	}
}
