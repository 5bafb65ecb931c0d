/*
 * Buff that stores two drain rates from hit data, one for normal attacks and one for action
 * skills. The getters return each rate scaled by the owner's buff boost.
 */
using UnityEngine;

public class CharacterStatusAbsorption : CharacterStatus
{
    private float normalAbsorptionRate;
    private float actionSkillAbsorptionRate;

    public void Setup(Character owner, AttackTable.HitData hit, Refer.Status refStatus)
    {
        switch (refStatus)
        {
            case Refer.Status.Absorption:
            case Refer.Status.GenericAbsorption:
                // Values are per mille, so 50 becomes 0.05. A rate stays 0 when its value is zero
                // or negative.
                if (hit.value > 0)
                {
                    normalAbsorptionRate = hit.value * 0.001f;
                }
                if (hit.num0 > 0)
                {
                    actionSkillAbsorptionRate = hit.num0 * 0.001f;
                }
                int effectId = 0;
                if (hit.num2 > 0)
                {
                    effectId = hit.num2;
                }
                // Any other refStatus skips setup and leaves timer at 0, so the component removes
                // itself on its first playing frame.
                base.Setup(owner, hit, effectId);
                statusId = (int)refStatus;
                break;
            default:
                break;
        }
    }

    public float GetNormalAttackAbsorptionRate()
    {
        // Example: a rate of 0.05 with BuffBoostRate 0.2 gives 0.06.
        return normalAbsorptionRate * (1.0f + owner.BuffBoostRate);
    }

    public float GetActionSkillAbsorptionRate()
    {
        return actionSkillAbsorptionRate * (1.0f + owner.BuffBoostRate);
    }

    public override bool IsBad()
    {
        return false;
    }

    protected override float GetEffectTime()
    {
        float time = base.GetEffectTime();
        return owner.GetBuffTime(time);
    }
}
