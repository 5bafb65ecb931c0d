/// <summary>
/// Non-bad counter-attack status; its rate, bonus value and effect id come from the hit data, and
/// its duration goes through the owner's buff-time scaling.
/// </summary>
public class CharacterStatusCounterAttackBuff : CharacterStatus
{
	public override void Setup ( Character owner , AttackTable.HitData hit )
	{
		int		effectId	= 0;
		// A num2 of zero or less keeps effect id 0.
		if ( 0 < hit.num2 )
		{
			effectId	= hit.num2;
		}
		base.Setup( owner , hit , effectId );
		statusId	= (int)STATUS.COUNTER_ATTACK_BUFF;
	}
	public override float GetRate()
	{
		// The value is a percentage, so 150 gives 1.5.
		return((float)hit.value * 0.01f );
	}
	public int GetSprUpValue()
	{
		if ( 0 < hit.num0 )
		{
			return	hit.num0;
		}
		return	0;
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
