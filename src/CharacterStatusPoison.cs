/*
 * Implements poison, a periodic damage status. Its damage and duration come either from the hit's
 * stat fields, from its Num fields, or from weapon parameter values. Damage is floored at 1, and
 * the owner is tinted magenta while the status lasts. On destroy, the status removes the tint and
 * calls Idle(false) when the owner's current state has id 0.
 */
using UnityEngine;

public class CharacterStatusPoison : CharacterStatusSpaceTimeEffectBase
{
    private float damageValue;

    private float effectTime;

    private float damageRate = 1f;

    public float DamageRate
    {
        get
        {
            return this.damageRate;
        }
        set
        {
            this.damageRate = value;
        }
    }

    protected int DamageValue
    {
        get
        {
            // Scaled and truncated, with a floor of 1. Example: 5 × 0.1 = 0.5 truncates to 0,
            // which becomes 1.
            float scaledDamage = this.damageValue * this.damageRate;
            int tickDamage = (int)scaledDamage;
            if (tickDamage < 1)
            {
                tickDamage = 1;
            }
            return tickDamage;
        }
    }

    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        base.Setup(owner, hit, 23);
        this.statusId = 1;
        // A nonzero stat selects statVal1 for damage and statVal2 for duration, where 0 means the
        // default time. Otherwise Num0 and Num1 are used, and Num1 of -1 means the default time.
        if (hit.stat != 0)
        {
            this.damageValue = hit.statVal1;
            if (hit.statVal2 == 0)
            {
                this.effectTime = base.GetDefaultTime();
            }
            else
            {
                this.effectTime = hit.statVal2;
            }
        }
        else
        {
            this.damageValue = hit.Num0;
            if (hit.Num1 == -1f)
            {
                this.effectTime = base.GetDefaultTime();
            }
            else
            {
                this.effectTime = hit.Num1;
            }
        }
        if (this.damageValue < 1f)
        {
            this.damageValue = 1f;
        }
        this.timer = this.effectTime;
        owner.SetStatusColor(this, Color.magenta);
    }

    protected override float GetEffectTime()
    {
        // Any non-positive duration falls back to the default time.
        return (!(this.effectTime > 0f)) ? base.GetDefaultTime() : this.effectTime;
    }

    public void Setup(Character owner, AttackTable.HitData hit, int weaponParamStatVal1, int weaponParamStatVal2)
    {
        // The three-argument Setup copies effectTime into timer but never sets it itself, so it
        // has to be set first. A non-positive weaponParamStatVal2 keeps the default time.
        this.effectTime = base.GetDefaultTime();
        if (weaponParamStatVal2 > 0)
        {
            this.effectTime = weaponParamStatVal2;
        }
        this.Setup(owner, hit, weaponParamStatVal1);
    }

    public override void Setup(Character owner, AttackTable.HitData hit, int weaponParamStatVal1)
    {
        base.Setup(owner, hit, 23);
        this.statusId = 1;
        this.damageValue = (float)weaponParamStatVal1;
        if (this.damageValue < 1f)
        {
            this.damageValue = 1f;
        }
        this.timer = this.effectTime;
        owner.SetStatusColor(this, Color.magenta);
    }

    protected override DamageData CreateDamageData()
    {
        AttackCollision.Attack attack = new AttackCollision.Attack();
        attack.AttackValue = this.DamageValue;
        DamageData damageData = new DamageData();
        damageData.Setup(attack, null, -1, this.owner.defence, null, false, true, false, DamageFont.ColorType.Poison, true);
        return damageData;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        this.owner.RemoveStatusColor(this);
        IState currentState = this.owner.StateContext.CurrentState;
        if (currentState != null && currentState.GetID() == 0)
        {
            this.owner.Idle(false);
        }
    }
}
