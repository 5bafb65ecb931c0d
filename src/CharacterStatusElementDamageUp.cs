/// <summary>
/// Non-bad element-damage-up status; its rate is Num0 as a fraction, and its duration is the
/// unscaled base time.
/// </summary>
public class CharacterStatusElementDamageUp : CharacterStatus
{
	public override void Setup ( Character owner , AttackTable.HitData hit )
	{
		base.Setup( owner , hit , 509 );
		statusId	= (int)STATUS.ELEMENT_DAMAGE_UP;
	}
	public override float GetRate()
	{
		return	hit.Num0 * 0.01f;
	}
	public override bool IsBad()
	{
		return	false;
	}
}
