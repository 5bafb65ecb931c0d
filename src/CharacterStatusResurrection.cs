/*
 * Implements a revive buff that holds an HP ratio and a revival count, defaulting to 0.5 and 1. A
 * positive hit value overrides each: Num0 as a percentage and Num2 as a count.
 */
using UnityEngine;

public class CharacterStatusResurrection : CharacterStatus
{
    [SerializeField]
    private float hpRate = 0.5f;

    [SerializeField]
    private int resurrectionCount = 1;

    public float HpRate
    {
        get
        {
            return this.hpRate;
        }
    }

    public int ResurrectionCount
    {
        get
        {
            return this.resurrectionCount;
        }
    }

    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        base.Setup(owner, hit, 3012);
        this.statusId = 72;
        if (0f < hit.Num0)
        {
            // Example: Num0 50 gives an HP rate of 0.5.
            this.hpRate = hit.Num0 * 0.01f;
        }
        if (0f < hit.Num2)
        {
            this.resurrectionCount = CharacterStatusResurrection.GetResurrectionCount(hit);
        }
    }

    public override bool IsBad()
    {
        return false;
    }

    public static int GetResurrectionCount(AttackTable.HitData hit)
    {
        if (hit == null)
        {
            return 0;
        }
        // A null hit yields 0. Num2 is truncated, so 2.9 gives 2 revivals.
        return (int)hit.Num2;
    }
}
