using UnityEngine;

/// <summary>
/// キャラクター状態：温泉に浸かっている. The character rests in place; the hot spring heals it
/// and sets the next state.
/// </summary>
public class CharacterStateInHotSprings : CharacterStateStandStill
{
	public CharacterStateInHotSprings(Character p) : base(p)
	{
	}

	public override int GetID()
	{
		return (int)Character.StateID.InHotSprings;
	}

	public override void Start()
	{
		base.Start();
		owner.PlayMotionIdle();
	}
}
