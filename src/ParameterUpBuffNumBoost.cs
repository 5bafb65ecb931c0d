/// <summary>
/// Raises the caller's stat rates by a bonus that scales with how many of seven listed buff
/// statuses a character currently has. AddParamter accumulates per-buff rates from passive skills.
/// CalcParameter multiplies each rate by the active-buff count and adds the result to the ref
/// arguments. For example, an atkUpRate of 0.02 with three listed buffs active adds 0.06 to
/// atkRate.
/// </summary>
public class ParameterUpBuffNumBoost
{
	private static readonly Refer.Status[] TargetStatus = new[]
	{
		Refer.Status.SpeedUp,
		Refer.Status.AtkUp,
		Refer.Status.DefUp,
		Refer.Status.HitUp,
		Refer.Status.DamageCut,
		Refer.Status.DamageDown,
		Refer.Status.AttackSpeedUp,
	};

	public ParameterUpBuffNumBoost()
	{
	}

	public void AddParamter(PassiveSkill.ParameterUpBuffNumBoostParam param)
	{
		this.addAtkRate		+= param.atkUpRate;
		this.addDefRate		+= param.defUpRate;
		this.addHitRate		+= param.hitUpRate;
		this.addMoveSpdRate	+= param.moveSppedUpRate;
		this.addAtkSpdRate	+= param.atkSpeedUpRate;
	}

	public void CalcParameter(Character chara, ref float atkRate, ref float defRate, ref float hitRate, ref float moveSpdRate, ref float atkSpdRate)
	{
		int buffnum = this.GetTargetBuffCount(chara);
		atkRate		+= addAtkRate		* buffnum;
		defRate		+= addDefRate		* buffnum;
		hitRate		+= addHitRate		* buffnum;
		moveSpdRate	+= addMoveSpdRate	* buffnum;
		atkSpdRate	+= addAtkSpdRate	* buffnum;
	}

	private int GetTargetBuffCount(Character chara)
	{
		int buffCount = 0;
		foreach (Refer.Status status in TargetStatus)
		{
			// A status counts when GetStatus returns a CharacterStatus, and each listed status
			// adds at most one.
			if (chara.GetStatus(status) is CharacterStatus)
			{
				buffCount++;
			}
		}
		return buffCount;
	}



	float addAtkRate;
	float addDefRate;
	float addHitRate;
	float addMoveSpdRate;
	float addAtkSpdRate;
}
