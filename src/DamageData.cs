/*
 * Holds one hit's damage result and the flags that describe it. The first Setup derives the
 * physical and element values from an attack, its optional hit row and the defence. It applies the
 * skill up-rate, then the defender's weapon-attribute guard unless the attacker penetrates it,
 * then the element block or invalidation, then a critical multiplier, and finally clamps both
 * values to non-negative ints. The second Setup copies every value exactly as given. PlayHitEffect
 * shows the summed value through DamageFont unless drawing is turned off.
 */
using UnityEngine;

/// <summary>
/// ダメージ情報. Setup works the dealt values out of the attack and the defence it hits: the
/// weapon attribute's block and the element's block reduce their parts in percent, a critical
/// multiplies both.
/// </summary>
public class DamageData
{
	/// <summary>
	/// 武器属性の効き目.
	/// </summary>
	public enum Efficacy
	{
		Normal,
		Great,
		Excellent,
		Bad,
	}

	/// <summary>
	/// Applied to both parts after all reductions; for example, 100 left after blocks becomes 150.
	/// </summary>
	private const float CriticalRate = 1.5f;

	public int DamageValue;
	public Refer.ElementType Element;
	public int ElementDamageValue;
	public Vector3 AttackerPosition;
	public StageObject Attacker;
	public int SkillId;
	public int DrainSkillId;
	public string HitObjName = string.Empty;
	public Efficacy HitEfficacy;
	public int HitEffect;
	public int HitId;
	public SoundManager.SE HitSE;
	public bool IsCritical;
	public bool IsGuard;
	public bool IsProjectileWeapon;
	public bool IsBow;
	public bool IsBackAttack;
	public bool IsSlipDamage;
	public bool IsDestruct;
	public bool IsForcedCutSpAdd;
	public int HitNum;
	public bool IsInstantDeath;
	public DamageFont.ColorType FontColorType;
	public float Distance;
	public bool IsShield;
	public bool IsJustGurd;
	public bool IsShieldBreak;
	public int ShieldValue;
	public bool IsBarrier;
	public bool IsIgnoreDamage;
	public int RaceKillerGroupId;
	public bool IsDrawFont = true;
	public bool IsSurehit;
	public bool IsLongRange;
	public int shieldBreakEffectId = -1;
	public Refer.WeaponAttribute AttackerWeaponAttribute;

	public void Setup(AttackCollision.Attack attack, AttackTable.HitData hit, int skillId, StageObject.Defence defence, StageObject attacker,
		bool isBackAttack, bool isSlipDamage, bool isProjectileWeapon, DamageFont.ColorType fontColorType, bool isSurehit)
	{
		Attacker = attacker;
		AttackerPosition = (attacker != null) ? attacker.transform.position : Vector3.zero;
		SkillId = skillId;
		IsBackAttack = isBackAttack;
		IsSlipDamage = isSlipDamage;
		IsProjectileWeapon = isProjectileWeapon;
		FontColorType = fontColorType;
		IsSurehit = isSurehit;
		IsIgnoreDamage = attack.IsIgnoreDamage;
		IsLongRange = hit != null && hit.isLongRange != 0;
		AttackerWeaponAttribute = attack.WeaponAttribute;
		Element = attack.Element;
		if (hit != null)
		{
			HitId = hit.orderId;
			HitEffect = hit.effect;
			// A zero elem on the hit row keeps the attack's own element; any other value overrides
			// it.
			if (hit.elem != 0)
			{
				Element = (Refer.ElementType)hit.elem;
			}
		}

		// Example: AttackValue 200 with SkillDamageUpRate 0.25 gives upRate 1.25 and damageValue
		// 250.
		float upRate = 1f + attack.SkillDamageUpRate;
		float damageValue = attack.AttackValue * upRate;
		// With a hit row, the element part is a percentage of AttackValue, e.g. 200 × elemAtk 30 /
		// 100 = 60, which becomes 75 after upRate 1.25; without a hit row it uses
		// ElementAttackValue.
		float elementDamageValue = (hit != null ? attack.AttackValue * hit.elemAtk / 100f : attack.ElementAttackValue) * upRate;

		// Only a Character defender has weapon-attribute efficacy and guard; other defenders leave
		// HitEfficacy untouched and skip the guard.
		Character defencer = (defence != null) ? defence.defencer as Character : null;
		Character attackChara = attacker as Character;
		// Slip damage never crits; Random.Range(0, 100) returns 0 to 99, so a rate of 30 crits on
		// 30 of the 100 values.
		IsCritical = !isSlipDamage && attack.CriticalRate > 0 && Random.Range(0, 100) < attack.CriticalRate;
		if (defence != null)
		{
			// Decided after the critical roll, because the penetration check takes IsCritical as
			// its input.
			bool ignoreRegist = attackChara != null && attackChara.IsPenetrateWeaponRegist(IsCritical);
			if (defencer != null)
			{
				HitEfficacy = defencer.GetDamageEfficary(attack.WeaponAttribute);
				if (!ignoreRegist)
				{
					// Guard is a percentage: 250 with a guard of 20 becomes 250 × 80 / 100 = 200.
					damageValue = damageValue * (100 - defencer.GetWeaponAttributeGuard(attack.WeaponAttribute)) / 100f;
				}
			}
			// Invalidation zeroes the element part outright; otherwise the block percent cuts it,
			// e.g. 75 with block 40 gives 45.
			elementDamageValue = IsElementInvalid(defence, Element) ? 0f : elementDamageValue * (100 - GetElementBlock(defence, Element)) / 100f;
		}
		if (IsCritical)
		{
			damageValue *= CriticalRate;
			elementDamageValue *= CriticalRate;
		}
		// The cast truncates toward zero, and Max clamps results that a guard or block over 100
		// would push negative, so both outputs stay at 0 or more.
		DamageValue = Mathf.Max(0, (int)damageValue);
		ElementDamageValue = Mathf.Max(0, (int)elementDamageValue);
	}

	public void Setup(int damageValue, Refer.ElementType element, int elementDamageValue, Vector3 attackerPosition, StageObject attacker,
		int skillId, int drainSkillId, string hitObjName, Efficacy hitEfficacy, int hitEffect, int hitId, SoundManager.SE hitSE,
		bool isCritical, bool isGuard, bool isProjectileWeapon, bool isBow, bool isBackAttack, bool isSlipDamage, bool isDestruct,
		bool isForcedCutSpAdd, int hitNum, bool isInstantDeath, DamageFont.ColorType fontColorType, float distance, bool isShield,
		bool isJustGurd, bool isShieldBreak, int shieldValue, bool isBarrier, bool isIgnoreDamage, int raceKillerGroupId)
	{
		DamageValue = damageValue;
		Element = element;
		ElementDamageValue = elementDamageValue;
		AttackerPosition = attackerPosition;
		Attacker = attacker;
		SkillId = skillId;
		DrainSkillId = drainSkillId;
		HitObjName = hitObjName;
		HitEfficacy = hitEfficacy;
		HitEffect = hitEffect;
		HitId = hitId;
		HitSE = hitSE;
		IsCritical = isCritical;
		IsGuard = isGuard;
		IsProjectileWeapon = isProjectileWeapon;
		IsBow = isBow;
		IsBackAttack = isBackAttack;
		IsSlipDamage = isSlipDamage;
		IsDestruct = isDestruct;
		IsForcedCutSpAdd = isForcedCutSpAdd;
		HitNum = hitNum;
		IsInstantDeath = isInstantDeath;
		FontColorType = fontColorType;
		Distance = distance;
		IsShield = isShield;
		IsJustGurd = isJustGurd;
		IsShieldBreak = isShieldBreak;
		ShieldValue = shieldValue;
		IsBarrier = isBarrier;
		IsIgnoreDamage = isIgnoreDamage;
		RaceKillerGroupId = raceKillerGroupId;
	}

	/// <summary>
	/// ヒット表示. Shows the dealt value at the hit position.
	/// </summary>
	public DamageFont PlayHitEffect(int damageValue, int elementDamageValue, Vector3 centerPosition, Vector3 attackerPosition, StageObject hitObj, bool isDrawFont)
	{
		// If either flag is off, no font is made and the method returns null.
		if (!isDrawFont || !IsDrawFont)
		{
			return null;
		}
		// Shows a single number: the physical and element parts added together.
		return DamageFont.Create(damageValue + elementDamageValue, FontColorType, centerPosition);
	}

	private static int GetElementBlock(StageObject.Defence defence, Refer.ElementType element)
	{
		switch (element)
		{
		case Refer.ElementType.Fire:
			return defence.AttributeBlock.FireBlock;
		case Refer.ElementType.Water:
			return defence.AttributeBlock.WaterBlock;
		case Refer.ElementType.Thunder:
			return defence.AttributeBlock.ThunderBlock;
		case Refer.ElementType.Dark:
			return defence.AttributeBlock.DarkBlock;
		case Refer.ElementType.Light:
			return defence.AttributeBlock.LightBlock;
		default:
			// Elements outside the five listed get no block, so their damage passes unreduced.
			return 0;
		}
	}

	private static bool IsElementInvalid(StageObject.Defence defence, Refer.ElementType element)
	{
		switch (element)
		{
		case Refer.ElementType.Fire:
			return defence.ElementInvalid.IsFireInvalid;
		case Refer.ElementType.Water:
			return defence.ElementInvalid.IsWaterInvalid;
		case Refer.ElementType.Thunder:
			return defence.ElementInvalid.IsThunderInvalid;
		case Refer.ElementType.Dark:
			return defence.ElementInvalid.IsDarkInvalid;
		case Refer.ElementType.Light:
			return defence.ElementInvalid.IsLightInvalid;
		default:
			return false;
		}
	}
}
