/// <summary>
/// Implements a non-bad buff that stores a group id from hit num0 when positive and shows an
/// optional ground effect whose id comes from num2, where 0 means no effect. Any existing effect is
/// destroyed before setup, and the duration is scaled by the owner's GetBuffTime.
/// </summary>
public class CharacterStatusRaceKillerAdd : CharacterStatus
{
    private int groupId;

    public int GroupId
    {
        get
        {
            return this.groupId;
        }
    }

    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        this.DestoryEffect();
        int effectId = 0;
        if (0 < hit.num2)
        {
            effectId = hit.num2;
        }
        base.Setup(owner, hit, effectId);
        this.statusId = 53;
        if (0 < hit.num0)
        {
            this.groupId = hit.num0;
        }
    }

    protected override void PlayEffect(int id)
    {
        this.PlayEffectGround(id);
    }

    public override bool IsBad()
    {
        return false;
    }

    protected override float GetEffectTime()
    {
        float effectTime = base.GetEffectTime();
        return this.owner.GetBuffTime(effectTime);
    }
}
