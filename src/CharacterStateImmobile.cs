using UnityEngine;

/// <summary>
/// キャラクター状態：行動不能. The character stands still and does not think until another state
/// is set on it.
/// </summary>
public class CharacterStateImmobile : CharacterStateStandStill
{
	public CharacterStateImmobile(Character p) : base(p)
	{
	}

	public override int GetID()
	{
		return (int)Character.StateID.Immobile;
	}
}
