using UnityEngine;

/// <summary>
/// キャラクター状態：回復カプセルの中. The character waits still inside the capsule, which
/// heals it and lets it out again.
/// </summary>
public class CharacterStateInCapsule : CharacterStateStandStill
{
	public RecoverCapsule Capsule { get; private set; }

	public CharacterStateInCapsule(Character p, RecoverCapsule capsule) : base(p)
	{
		Capsule = capsule;
	}

	public override int GetID()
	{
		return (int)Character.StateID.InCapsule;
	}

	public override void Start()
	{
		base.Start();
		owner.PlayMotionIdle();
	}
}
