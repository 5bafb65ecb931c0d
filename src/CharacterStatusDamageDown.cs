/// <summary>
/// Non-bad damage-down status with a fixed effect id; its duration goes through the owner's
/// buff-time scaling.
/// </summary>
public class CharacterStatusDamageDown : CharacterStatus
{
	public override void Setup ( Character owner , AttackTable.HitData hit )
	{
		base.Setup( owner , hit , 293 );
		statusId	= (int)STATUS.DAMAGE_DOWN;
	}
	public override float GetRate()
	{
		// Percent to fraction: a Num0 of 25 gives 0.25.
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
