/// <summary>
/// 攻撃力ダウン
/// </summary>
public class CharacterStatusAtkDown : CharacterStatus
{
	public CharacterStatusAtkDown()
	{
	}

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit, 1175);

		statusId = 41;
	}

	public override float GetRate()
	{
		// Num0 is a percentage, so a Num0 of 30 gives a rate of 0.3.
		return hit.Num0 * 0.01f;
	}
}
