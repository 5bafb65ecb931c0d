/*
 * On entry, calls the monster's fire breath erase with 0f for every skill except 11001200, then
 * runs the base entry.
 */
using UnityEngine;

public class JaggerStateAction : CharacterStateAction
{
	public JaggerStateAction(Monster_1000 p) : base(p)
	{
	}

	public override void OnEnter(IState prev_state)
	{
		Monster_1000 monster_1000 = this.owner as Monster_1000;
		if (base.SkillId != 11001200)
		{
			monster_1000.ErasefireBreathArea(0f);
		}
		base.OnEnter(prev_state);
	}
}
