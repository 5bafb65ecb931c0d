/// <summary>
/// Implements a non-bad regeneration status on the owner. OnSlipAction heals with the stored
/// HealData, GetSpaceTime takes the interval from hit.Num0 (or the base value when there is no
/// hit), and the effect is played on the ground.
/// </summary>
public class CharacterStatusRegen : CharacterStatusSpaceTimeEffectBase
{
    private HealData heal;

    public void Setup(Character owner, HealData healData, AttackTable.HitData hit)
    {
        base.Setup(owner, hit, 463);
        this.statusId = 23;
        this.heal = healData;
    }

    protected override float GetSpaceTime()
    {
        if (this.hit != null)
        {
            return this.hit.Num0;
        }
        return base.GetSpaceTime();
    }

    protected override void PlayEffect(int id)
    {
        this.PlayEffectGround(id);
    }

    protected override void OnSlipAction()
    {
        this.owner.Heal(this.heal);
    }

    protected override bool IsDamagedState()
    {
        return true;
    }

    public override bool IsBad()
    {
        return false;
    }
}
