/*
 * Grants a no-cost skill status whose rate is hit.value percent and which ends after a set number
 * of finished action skills. Setup checks whether the owner is already inside an action skill. If
 * so, decrement is disabled so that skill's finish does not spend a use, and every finish
 * re-enables it afterwards.
 */
using UnityEngine;

public class CharacterStatusSkillSpDownTimes : CharacterStatus
{
	/// <summary>
	/// 発動可能な回数
	/// </summary>
	private int count = 1;

	/// <summary>
	/// デクリメント可能
	/// </summary>
	public bool isEnableDecrement { get; set; }

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit, (int)IconType.DOWN_SKILL_SP);

		statusId = (int)EnumStatus.SKILL_NO_COST;

		var skill = owner.StateContext.CurrentState as CharacterStateAction;
		if (null != skill && owner.IsActionSkill(skill.SkillId))
		{
			this.isEnableDecrement = false;
		}
		else
		{
			this.isEnableDecrement = true;
		}
		#region 上限数
		// A num0 of zero or less keeps the default of one use.
		if (0 < hit.num0)
		{
			this.count = hit.num0;
		}
		#endregion
	}
	#region スキル

	public override void OnActionSkillFinish()
	{
		if (0 < this.count && this.isEnableDecrement)
		{
			this.count--;
			if (0 >= this.count)
			{
				// なくなったら終了
				this.End();
			}
		}
		this.isEnableDecrement = true;
	}
	#endregion

	/// <summary>
	/// 倍率
	/// </summary>
	public override float GetRate()
	{
		return (this.hit.value * 0.01f);
	}

	/// <summary>
	/// 悪いステータスかどうか
	/// </summary>
	public override bool IsBad()
	{
		return false;
	}

	/// <summary>
	/// 効果時間の補正含めた時間
	/// </summary>
	protected override float GetEffectTime()
	{
		// 秒数
		var time = base.GetEffectTime();
		return owner.GetBuffTime(time);
	}
}
