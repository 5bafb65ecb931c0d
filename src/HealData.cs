using UnityEngine;

/// <summary>
/// 回復情報. Worked out like SpHealData from the healer's attack value and the hit.
/// </summary>
public class HealData
{
	public int HealValue { get; private set; }

	public bool IsDrawFont { get; private set; }

	public Refer.AttackTarget TargetType { get; set; }

	public HealData(int attackValue, AttackTable.HitData hit, float actionSkillBuffRate, bool isDrawFont)
		: this(SpHealData.CalculateHealValue(attackValue, hit, actionSkillBuffRate), isDrawFont, (Refer.AttackTarget)hit.target)
	{
	}

	public HealData(int healValue, bool isDrawFont, Refer.AttackTarget targetType = Refer.AttackTarget.Myself)
	{
		HealValue = healValue;
		IsDrawFont = isDrawFont;
		TargetType = targetType;
	}
}
