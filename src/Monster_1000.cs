using UnityEngine;

/// <summary>
/// ジャガー. Its actions run as JaggerStateAction, and its fire breath burns the characters in a
/// sector in front of it while the breath lasts.
/// </summary>
public class Monster_1000 : MiddleMonster
{
	private AngleArea fireBreathArea = null;

	public override CharacterStateAction Skill(int skillId)
	{
		if (ActionSkillTable.Datas.ContainsKey(skillId) == false)
		{
			return null;
		}
		JaggerStateAction state = new JaggerStateAction(this);
		state.Setup(skillId);
		StateContext.SetState(state, true);
		return state;
	}

	/// <summary>
	/// 火炎の範囲 (an ordering action): args[0] true makes the area of radius args[1], angle
	/// args[2] and width args[3]; false erases it after args[3] seconds.
	/// </summary>
	void CreateFireBreath(object[] args)
	{
		bool isCreate = (bool)args[0];
		if (isCreate)
		{
			ErasefireBreathArea(0f);
			fireBreathArea = CreateAngleArea((float)args[1], (float)args[2], (float)args[3], Color.red);
		}
		else
		{
			ErasefireBreathArea((float)args[3]);
		}
	}

	public void ErasefireBreathArea(float time)
	{
		if (fireBreathArea != null)
		{
			EraseAngleArea(fireBreathArea, time);
			fireBreathArea = null;
		}
	}
}
