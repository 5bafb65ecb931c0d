/*
 * Grants a skill damage-up status that applies only while an action skill is running and expires
 * after a set number of skills that actually used it. OnActionSkillStart arms the flag and GetRate
 * then returns hit.value as a percentage while marking the bonus as applied. OnActionSkillFinish
 * spends one use only when both happened, and it ends the status at zero.
 */
using UnityEngine;

public class CharacterStatusSkillAtkUpTimes : CharacterStatus
{
	/// <summary>
	/// 発動可能な回数
	/// </summary>
	private int count = 1;

	/// <summary>
	/// スキル開始時かどうか
	/// </summary>
	public bool isStartActionSkill { get; set; }

	/// <summary>
	/// 倍率が適用されたかどうか
	/// </summary>
	public bool isActivate { get; set; }

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit, (int)IconType.UP_SKILL_ATTACK);

		statusId = (int)EnumStatus.SKILL_DAMAGE_UP;

		this.isStartActionSkill = false;
		this.isActivate = false;

		#region 上限数
		if (0 < hit.num0)
		{
			// A num0 of zero or less keeps the default of one use. For example, num0 = 3 lets
			// three boosted skills finish before End is called.
			this.count = hit.num0;
		}
		#endregion
	}
	#region スキル

	public override void OnActionSkillRestart()
	{
		this.isStartActionSkill = false;
	}

	public override void OnActionSkillStart()
	{
		this.isStartActionSkill = true;
	}

	public override void OnActionSkillFinish()
	{
		if (0 < this.count
			&& this.isActivate
			&& this.isStartActionSkill)
		{
			this.isActivate = false;
			this.count--;
			if (0 >= this.count)
			{
				// なくなったら終了
				this.End();
			}
		}

		this.isStartActionSkill = false;
	}
	#endregion

	/// <summary>
	/// ダメージ倍率
	/// </summary>
	public override float GetRate()
	{
		if (this.isStartActionSkill)
		{
			this.isActivate = true;
			// The value is a percentage, so a hit.value of 150 yields a rate of 1.5.
			return (this.hit.value * 0.01f);
		}
		return 0;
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
