/// <summary>
/// Holds one special heal amount with its display flag, target kind and attacking object, where
/// target kind and attacker stay writable after construction. The hit-based constructor computes
/// the amount with CalculateHealValue and chains to the storing constructor, whose attacker
/// defaults to null.
/// </summary>
public class SpHealData
{
    public int HealValue { get; private set; }

    public bool IsDrawFont { get; private set; }

    public Refer.AttackTarget TargetType { get; set; }

    public StageObject Attacker { get; set; }

    public SpHealData(int attackValue, AttackTable.HitData hit, float actionSkillBuffRate, bool isDrawFont, StageObject attacker)
        : this(CalculateHealValue(attackValue, hit, actionSkillBuffRate), isDrawFont, (Refer.AttackTarget)hit.target, attacker)
    {
    }

    public SpHealData(int healValue, bool isDrawFont, Refer.AttackTarget targetType = Refer.AttackTarget.Myself, StageObject attacker = null)
    {
        HealValue = healValue;
        IsDrawFont = isDrawFont;
        TargetType = targetType;
        Attacker = attacker;
    }

    public static int CalculateHealValue(int attackValue, AttackTable.HitData hit, float actionSkillBuffRate)
    {
        // With hit value 40 and buff rate 0.5, the buffed value is 60.
        float buffedValue = hit.value + hit.value * actionSkillBuffRate;
        // Type 0 returns that value truncated, types 1 and 5 scale attackValue by it as a percent
        // (attack 300 gives 180 before Util.Ftoi), and other types return attackValue.
        switch (hit.type)
        {
            case 0:
                return (int)buffedValue;
            case 1:
            case 5:
                return Util.Ftoi((float)attackValue * buffedValue / 100f);
            default:
                return attackValue;
        }
    }
}
