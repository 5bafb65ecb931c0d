/*
 * Applies a status that IsBad reports as not bad and that scales knockback. GetRate turns hit.Num0
 * from a percent into a factor, so 50 gives 0.5.
 */
using UnityEngine;

public class CharacterStatusSmart : CharacterStatus
{
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit, (int)IconType.DOWN_HIT_BACK);

		statusId = (int)EnumStatus.SMART;
	}

	/// <summary>
	/// ノックバック倍率
	/// </summary>
	public override float GetRate()
	{
		return this.hit.Num0 * 0.01f;
	}

	/// <summary>
	/// 悪いステータスかどうか
	/// </summary>
	public override bool IsBad()
	{
		return false;
	}
}
