/*
 * Sums the stacked bonuses of several KillBuffParamUnit entries into one set of cached totals that
 * callers read directly. StackBuff asks every unit to add a stack and rebuilds the totals only if
 * some unit changed. ClearStack resets all units and rebuilds. Init must run before AddBuffParam,
 * because Init creates the list on first use. Later Init calls zero the totals but keep the
 * registered units.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class KillBuffParam
{
	/// <summary>
	/// Created lazily in Init and never cleared there, so units survive re-initialisation.
	/// </summary>
	List<KillBuffParamUnit> m_BuffParams;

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

	public void Init()
	{
		InitCachedParam();

		if (m_BuffParams == null)
		{
			m_BuffParams = new List<KillBuffParamUnit>();
		}
	}

	private void InitCachedParam()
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
		// Covers the first six element slots of each array.
		for (int i = 0; i < 6; ++i)
		{
			this.addElementNormalUpRateArray[i] = 0.0f;
			this.addElementActionSkillUpRateArray[i] = 0.0f;
		}
		addActionSkillRate = 0.0f;
	}

	public bool StackBuff()
	{
		bool isChanged = false;

		foreach (var param in m_BuffParams)
		{
			// Uses |= rather than ||, so every unit is stepped even after an earlier unit has
			// reported a change.
			isChanged |= param.StackBuff();
		}

		if (isChanged == true)
		{
			UpdateParam();
		}

		return isChanged;
	}

	public void ClearStack()
	{
		foreach (var param in m_BuffParams)
		{
			param.ClearStack();
		}

		// After clearing, every unit reports zero, so this leaves all totals at zero.
		UpdateParam();
	}

	public void AddBuffParam(KillBuffParamUnit param)
	{
		m_BuffParams.Add(param);
	}

	/// <summary>
	/// Recomputes from scratch, zeroing first and then adding each unit's current values, so
	/// repeated calls never accumulate. Two units with addAtkRate 0.1 and 0.2 give a total of 0.3.
	/// </summary>
	void UpdateParam()
	{
		InitCachedParam();

		foreach (var param in m_BuffParams)
		{
			addAtkValue += param.addAtkValue;
			addDefValue += param.addDefValue;
			addHitValue += param.addHitValue;
			addAtkRate += param.addAtkRate;
			addDefRate += param.addDefRate;
			addHitRate += param.addHitRate;
			addAtkSpeedRate += param.addAtkSpeedRate;
			addMoveSpeedRate += param.addMoveSpeedRate;
			addDamageCutRate += param.addDamageCutRate;
			addHealUpRate += param.addHealUpRate;
			addActionSkillDamageRate += param.addActionSkillDamageRate;
			addSpOffRate += param.addSpOffRate;
			for (int i = 0; i < 6; ++i)
			{
				addElementNormalUpRateArray[i] += param.addElementNormalUpRateArray[i];
				addElementActionSkillUpRateArray[i] += param.addElementActionSkillUpRateArray[i];
			}
			addActionSkillRate += param.addActionSkillRate;
		}
	}
}
