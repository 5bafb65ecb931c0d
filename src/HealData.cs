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

	/// <summary>
	/// The heal-up rate and value of the healer are added to the worked-out heal.
	/// </summary>
	public HealData(int attackValue, AttackTable.HitData hit, float actionSkillBuffRate, bool isDrawFont, float healUpRate, int healUpValue)
		: this((int)(SpHealData.CalculateHealValue(attackValue, hit, actionSkillBuffRate) * (1f + healUpRate)) + healUpValue, isDrawFont, (Refer.AttackTarget)hit.target)
	{
	}

	public HealData(int healValue, bool isDrawFont, Refer.AttackTarget targetType = Refer.AttackTarget.Myself)
	{
		HealValue = healValue;
		IsDrawFont = isDrawFont;
		TargetType = targetType;
	}
}
