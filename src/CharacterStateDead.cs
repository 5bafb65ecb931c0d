using UnityEngine;

/// <summary>
/// キャラクター状態：死亡. Plays the dying motion and reports the completed death once it ends.
/// </summary>
public class CharacterStateDead : CharacterStateStandStill
{
	private bool isCompleted = false;

	public bool IsCompleted
	{
		get { return isCompleted; }
	}

	public CharacterStateDead(Character p) : base(p)
	{
	}

	public override int GetID()
	{
		return (int)Character.StateID.Dead;
	}

	public override void Start()
	{
		base.Start();
		// A co-op character that died at the client playing it is dead here too.
		owner.Hp = 0;
		owner.PlayMotionDie();
	}

	public override IState Update()
	{
		if (isCompleted == false && Motion.IsPlaying(owner.animation, owner.currentAnimationName) == false)
		{
			isCompleted = true;
			owner.OnCompleteDead();
		}
		return this;
	}
}
