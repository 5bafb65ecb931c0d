/// <summary>
/// 攻撃ドレイン
/// </summary>
public class CharacterStatusAttackDrain : CharacterStatus
{
	public CharacterStatusAttackDrain()
	{
	}

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit, 505);

		this.statusId = 29;
	}

	public override float GetRate()
	{
		// Num0 is read as a percentage, so 20 gives 0.2.
		return hit.Num0 * 0.01f;
	}

	public override bool IsBad()
	{
		// Marks this status as a benefit to its owner, not a harmful one.
		return false;
	}
}
