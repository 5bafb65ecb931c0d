/// <summary>
/// 攻撃で起動するスイッチ. An attack of the user side turns it on instead of damaging it.
/// </summary>
public class AttackSwitchBase : SwitchBase
{
	protected override void HitReaction(AttackCollision ac)
	{
		if (ac == null || ac.Attacker == this)
		{
			return;
		}
		if (!IsValidAttackRelationship(ac))
		{
			return;
		}
		Validate();
	}
}
