/*
 * One stackable buff. The caller sets per-stack increments, the stack count is capped at
 * BuffCountMax, and each cached total equals the count times its increment. Init zeroes
 * everything, including the cap. The per-stack values and BuffCountMax must therefore be assigned
 * after Init, or StackBuff never adds a stack. StackBuff and ClearStack change the count and
 * recompute the totals that KillBuffParam reads and sums.
 */
using System;

public class KillBuffParamUnit
{
	/// <summary>
	/// Current stack count, kept between zero and BuffCountMax by StackBuff.
	/// </summary>
	int m_BuffCount;

	//キャッシュしておく値
	public float addAtkValue { get; private set; }						// 攻撃力加算値
	public float addDefValue { get; private set; }						// 防御力加算値
	public float addHitValue { get; private set; }						// 命中値加算値
	public float addAtkRate { get; private set; }						// 攻撃力上昇率
	public float addDefRate { get; private set; }						// 防御力上昇率
	public float addHitRate { get; private set; }						// 命中率上昇率
	public float addAtkSpeedRate { get; private set; }					// 攻撃速度上昇率
	public float addMoveSpeedRate { get; private set; }					// 移動速度上昇率
	public float addDamageCutRate { get; private set; }					// ダメージカット率
	public float addActionSkillDamageRate { get; private set; }			// 必殺技関係のダメージ増加
	public float addHealUpRate { get; private set; }					// 回復量上昇率
	public float addSpOffRate { get; private set; }						// SPオフ率
	public float[] addElementNormalUpRateArray = new float[Enum.GetNames(typeof(Refer.ElementType)).Length];		// 属性ダメージ増加率 通常攻撃
	public float[] addElementActionSkillUpRateArray = new float[Enum.GetNames(typeof(Refer.ElementType)).Length];	// 属性ダメージ増加率 必殺技攻撃	
	public float addActionSkillRate { get; private set; }				// 必殺技の内容変更
	
	//スタック単位での値
	public float addAtkValueUnit { get; set; }						// 攻撃力加算値
	public float addDefValueUnit { get; set; }						// 防御力加算値
	public float addHitValueUnit { get; set; }						// 命中値加算値
	public float addAtkRateUnit { get; set; }						// 攻撃力上昇率
	public float addDefRateUnit { get; set; }						// 防御力上昇率
	public float addHitRateUnit { get; set; }						// 命中率上昇率
	public float addAtkSpeedRateUnit { get; set; }					// 攻撃速度上昇率
	public float addMoveSpeedRateUnit { get; set; }					// 移動速度上昇率
	public float addDamageCutRateUnit { get; set; }					// ダメージカット率
	public float addActionSkillDamageRateUnit { get; set; }			// 必殺技ダメージ増加
	public float addHealUpRateUnit { get; set; }					// 回復量上昇率
	public float addSpOffRateUnit { get; set; }						// SPオフ率
	public float[] addElementNormalUpRateUnitArray = new float[Enum.GetNames(typeof(Refer.ElementType)).Length];		// 属性ダメージ増加率 通常攻撃
	public float[] addElementActionSkillUpRateUnitArray = new float[Enum.GetNames(typeof(Refer.ElementType)).Length];	// 属性ダメージ増加率 必殺技攻撃	
	public float addActionSkillRateUnit { get; set; }				// 必殺技の内容変更
	/// <summary>
	/// Upper limit on stacks. At the zero that Init sets, StackBuff always returns false.
	/// </summary>
	public int BuffCountMax;

	/// <summary>
	/// Resets both the cached totals and the per-stack increments, so any configuration made before
	/// this call is lost.
	/// </summary>
	public void Init()
	{
		addAtkValue = 0.0f;
		addDefValue = 0.0f;
		addHitValue = 0.0f;
		addAtkRate = 0.0f;
		addDefRate = 0.0f;
		addHitRate = 0.0f;
		addAtkSpeedRate = 0.0f;
		addMoveSpeedRate = 0.0f;
		addDamageCutRate = 0.0f;
		addHealUpRate = 0.0f;
		addActionSkillDamageRate = 0.0f;
		addSpOffRate = 0.0f;
		for(int i = 0; i < 6; ++i)
		{
			this.addElementNormalUpRateArray[i] = 0.0f;
			this.addElementActionSkillUpRateArray[i] = 0.0f;
		}
		addActionSkillRate = 0.0f;
		addAtkValueUnit = 0.0f;
		addDefValueUnit = 0.0f;
		addHitValueUnit = 0.0f;
		addAtkRateUnit = 0.0f;
		addDefRateUnit = 0.0f;
		addHitRateUnit = 0.0f;
		addAtkSpeedRateUnit = 0.0f;
		addMoveSpeedRateUnit = 0.0f;
		addDamageCutRateUnit = 0.0f;
		addHealUpRateUnit = 0.0f;
		addActionSkillDamageRateUnit = 0.0f;
		addSpOffRateUnit = 0.0f;
		for(int i = 0; i < 6; ++i)
		{
			this.addElementNormalUpRateUnitArray[i] = 0.0f;
			this.addElementActionSkillUpRateUnitArray[i] = 0.0f;
		}
		addActionSkillRateUnit = 0.0f;

		m_BuffCount = 0;
		BuffCountMax = 0;
	}

	public bool StackBuff()
	{
		bool isChanged = false;
		// Once the count reaches the cap, further calls return false and leave the totals
		// untouched. With a cap of 3, the first three calls return true and the fourth returns
		// false.
		if (m_BuffCount < BuffCountMax)
		{
			++m_BuffCount;
			UpdateParam();

			isChanged = true;
		}

		return isChanged;
	}

	public void ClearStack()
	{
		// The per-stack values and cap are kept, so stacking can resume from zero afterwards.
		m_BuffCount = 0;
		UpdateParam();
	}

	/// <summary>
	/// Totals are derived rather than added to, so they always match the current count. An
	/// addAtkRateUnit of 0.05 with 3 stacks gives an addAtkRate of 0.15.
	/// </summary>
	void UpdateParam()
	{
		addAtkValue = m_BuffCount * addAtkValueUnit;
		addDefValue = m_BuffCount * addDefValueUnit;
		addHitValue = m_BuffCount * addHitValueUnit;
		addAtkRate = m_BuffCount * addAtkRateUnit;
		addDefRate = m_BuffCount * addDefRateUnit;
		addHitRate = m_BuffCount * addHitRateUnit;
		addAtkSpeedRate = m_BuffCount * addAtkSpeedRateUnit;
		addMoveSpeedRate = m_BuffCount * addMoveSpeedRateUnit;
		addDamageCutRate = m_BuffCount * addDamageCutRateUnit;
		addHealUpRate = m_BuffCount * addHealUpRateUnit;
		addActionSkillDamageRate = m_BuffCount * addActionSkillDamageRateUnit;
		addSpOffRate = m_BuffCount * addSpOffRateUnit;
		for (int i = 0; i < 6; ++i)
		{
			addElementNormalUpRateArray[i] = m_BuffCount * addElementNormalUpRateUnitArray[i];
			addElementActionSkillUpRateArray[i] = m_BuffCount * addElementActionSkillUpRateUnitArray[i];
		}
		addActionSkillRate = m_BuffCount * addActionSkillRateUnit;
	}
}
