/// <summary>
/// Non-bad damage-cut status with a fixed effect id; its rate comes from Num0, and its duration
/// goes through the owner's buff-time scaling.
/// </summary>
public class CharacterStatusDamageCut : CharacterStatus
{
	public override void Setup ( Character owner , AttackTable.HitData hit )
	{
		base.Setup( owner , hit , 507 );
		statusId	= (int)STATUS.DAMAGE_CUT;
	}
	public override float GetRate()
	{
		// A Num0 of 30 gives 0.3.
		return	hit.Num0 * 0.01f;
	}
	public override bool IsBad()
	{
		return	false;
	}

	protected override float GetEffectTime()
	{
		float	time	= base.GetEffectTime();
		return	owner.GetBuffTime( time );
	}
}
