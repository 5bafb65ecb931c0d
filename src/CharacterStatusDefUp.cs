/// <summary>
/// Non-bad defense-up status with a fixed effect id; its rate is Num0 as a percentage, and its
/// duration is buff-scaled.
/// </summary>
public class CharacterStatusDefUp : CharacterStatus
{
	public override void Setup ( Character owner , AttackTable.HitData hit )
	{
		base.Setup( owner , hit , 293 );
		statusId	= (int)STATUS.DEF_UP;
	}
	public override float GetRate()
	{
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
