/// <summary>
/// Defense-down status that keeps the base IsBad and the base effect time.
/// </summary>
public class CharacterStatusDefDown : CharacterStatus
{
	public override void Setup ( Character owner , AttackTable.HitData hit )
	{
		base.Setup( owner , hit , 1176 );
		statusId	= (int)STATUS.DEF_DOWN;
	}
	public override float GetRate()
	{
		// A Num0 of 20 gives 0.2.
		return	hit.Num0 * 0.01f;
	}
}
