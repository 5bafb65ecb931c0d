/*
 * Holds one special damage amount with its display flag, target kind and attacker position. The
 * hit-based constructor computes the amount with CalculateDamageValue. It takes the target kind
 * from the hit and then chains to the plain constructor, which only stores values.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class SpDamageData
{
    public int DamageValue { get; private set; }

    public bool IsDrawFont { get; private set; }

    public Refer.AttackTarget TargetType { get; private set; }

    public Vector3 AttackerPosition { get; private set; }

    public SpDamageData(int attackValue, AttackTable.HitData hit, float actionSkillBuffRate, bool isDrawFont, Vector3 attackerPosition)
        : this(CalculateDamageValue(attackValue, hit, actionSkillBuffRate), isDrawFont, (Refer.AttackTarget)hit.target, attackerPosition)
    {
    }

    /// <summary>
    /// If omitted, the target kind becomes Myself and the attacker position becomes Vector3's
    /// default, the zero vector.
    /// </summary>
    public SpDamageData(int damageValue, bool isDrawFont, [Optional][DefaultParameterValue(Refer.AttackTarget.Myself)] Refer.AttackTarget targetType, [Optional] Vector3 attackerPosition)
    {
        DamageValue = damageValue;
        IsDrawFont = isDrawFont;
        TargetType = targetType;
        AttackerPosition = attackerPosition;
    }

    public static int CalculateDamageValue(int attackValue, AttackTable.HitData hit, float actionSkillBuffRate)
    {
        // The buff rate adds to the hit value in proportion: value 50 with rate 0.2 gives 60.
        float buffedValue = hit.value + hit.value * actionSkillBuffRate;
        // Type 0 uses the buffed value as a flat amount, types 1 and 5 take it as a percent of
        // attackValue, and any other type returns attackValue unchanged.
        switch (hit.type)
        {
            case 0:
                return (int)buffedValue;
            case 1:
            case 5:
                // For example, attack 200 with a buffed value of 60 passes 120 to Util.Ftoi.
                return Util.Ftoi((float)attackValue * buffedValue / 100f);
            default:
                return attackValue;
        }
    }
}
