using UnityEngine;

/// <summary>
/// キャラクター状態：ダウン. The character lies still and does not think; subclasses play the
/// motions and decide when it gets up.
/// </summary>
public class CharacterStateDown : CharacterStateStandStill
{
	public CharacterStateDown(Character p) : base(p)
	{
	}

	public override int GetID()
	{
		return (int)Character.StateID.Down;
	}

	public override void Start()
	{
		base.Start();
		owner.PlayMotionDown();
	}
}
