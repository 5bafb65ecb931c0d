/*
 * Attack buff that ends after as many OnAttack calls as num0 gives; its rate is value read as a
 * percentage, and its category is num2.
 */
using UnityEngine;

/// <summary>
/// 攻撃力上昇
/// </summary>
public class CharacterStatusAtkUpTimes : CharacterStatus
{
	// 攻撃回数
	private int atkCount = 1;

	public CharacterStatusAtkUpTimes()
	{
	}

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit, 1620);

		statusId = 52;

		// A num0 of zero or less keeps the default of one attack.
		if (0 < hit.num0)
		{
			atkCount = hit.num0;
		}
	}

	public void OnAttack()
	{
		if (0 < atkCount)
		{
			atkCount--;

			// End runs only on the call that brings the count to zero; later calls do nothing.
			if (atkCount <= 0)
			{
				End();
			}
		}
	}

	public int GetCategoty()
	{
		return hit.num2;
	}

	public override float GetRate()
	{
		return hit.value * 0.01f;
	}

	public override bool IsBad()
	{
		return false;
	}

	protected override float GetEffectTime()
	{
		float time = base.GetEffectTime();
		return owner.GetBuffTime(time);
	}
}
