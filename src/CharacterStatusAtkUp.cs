/// <summary>
/// 攻撃力上昇
/// </summary>
public class CharacterStatusAtkUp : CharacterStatus
{
	public CharacterStatusAtkUp()
	{
	}

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit, 292);

		statusId = 21;
	}

	public override float GetRate()
	{
		// Num0 is read as a percentage, so 50 gives a rate of 0.5.
		return hit.Num0 * 0.01f;
	}

	public override bool IsBad()
	{
		return false;
	}

	protected override float GetEffectTime()
	{
		float time = base.GetEffectTime();
		// The base duration goes through the owner's buff-time adjustment instead of being used as
		// is.
		return owner.GetBuffTime(time);
	}
}
