/// <summary>
/// Non-bad damage-reflection status; its duration is the unscaled base time, and its rate comes
/// from its own getter.
/// </summary>
public class CharacterStatusDamageReflection : CharacterStatus
{
	public override void Setup ( Character owner , AttackTable.HitData hit )
	{
		base.Setup( owner , hit , 293 );
		statusId	= (int)STATUS.DAMAGE_REFLECTION;
	}
	public float GetDamageReflectRate()
	{
		// A Num0 of 50 gives 0.5.
		return	hit.Num0 * 0.01f;
	}
	public override bool IsBad()
	{
		return	false;
	}
}
