/// <summary>
/// Sets up an automatic shadow-clone funnel status. It reads the funnel effect, the bullet weapon
/// and the effect time from the hit data, then runs the base setup. It then adds a
/// ShadowCloneFunnelAuto component for each FunnelType slot that is still empty. Attack is
/// overridden to do nothing.
/// </summary>
public class CharacterStatusShadowCloneFunnelAuto : CharacterStatusShadowCloneFunnel
{
	public CharacterStatusShadowCloneFunnelAuto()
	{
	}

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		this.funnelEffectId = (int)hit.Num0;
		// The finish effect always follows the funnel effect, so funnel 300 gives finish 301.
		this.finishEffectId = this.funnelEffectId + 1;
		this.projectileWeapon = Singleton<GlobalDataManager>.I.projectileWeapons.Find((GlobalDataManager.ProjectileWeapon o) => o.burretId == hit.Num1);
		this.effectTime = hit.num2;
		base.Setup(owner, hit, 0);
		this.statusId = 89;
		int funnelCount = (int)FunnelType.Max;
		for (int i = 0; i < funnelCount; i++)
		{
			// Only empty slots get a component, so running Setup again keeps the existing funnels
			// and does not stack duplicates.
			if (this.shadowCloneFunnels[i] == null)
			{
				ShadowCloneFunnelAuto shadowCloneFunnelAuto = owner.gameObject.AddComponent<ShadowCloneFunnelAuto>();
				shadowCloneFunnelAuto.Setup(i, funnelCount, owner, this.funnelEffectId, CharacterStatusShadowCloneFunnel.FUNNEL_POSITION[i], this.projectileWeapon, hit);
				this.shadowCloneFunnels[i] = shadowCloneFunnelAuto;
			}
		}
	}

	public override void Attack(int skillId, CharacterStateAction.SKILL_TYPE skillType)
	{
	}
}
