using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// リーダースキル. The id's last two digits choose the kind of bonus; num1 is its power in percent
/// (a fixed amount for the Fixed kinds), num2 the weapon type it reaches (LeaderSkillTargetType),
/// num3 the element for the element kinds, num4 the tribe for the tribe kinds (0 for none).
/// </summary>
public class LeaderSkill
{
	public enum Kind
	{
		None = 0,
		HpUp,
		SpUp,
		DamageUp,
		DamageTakenDown,
		HitUp,
		AgiUp,
		HealUp,
		SpHealUp,
		Sp,
		SpeedUp,
		ElementUp,
		ElementUpFixed,
		ElementNormalUp,
		ElementNormalUpFixed,
		ElementActionSkillUp,
		ElementActionSkillUpFixed,
		AttackSpeedUp,
		ActionSkillUp,
		BadStatusAddUp,
		SoulUp,
		GoldUp,
		BuildingEffectUp,
	}

	public int Id { get; private set; }
	public string Name { get; private set; }
	public string Desc { get; private set; }
	public Kind SkillKind { get; private set; }
	public Refer.LeaderSkillTargetType TargetType { get; private set; }
	public Refer.ElementType ElementType { get; private set; }

	public float HpUpRate, SpUpRate, DamageUpRate, DamageTakenDownRate, HitUpRate, AgiUpRate, HealUpRate, SpHealUpRate, SpRate, SpeedUpRate;
	// The element and action skill rates stay as the table gives them, in 1/10000 (InGameLeaderSkill scales them).
	public int ElementUpRate, ElementUpFixed, ElementNormalUpRate, ElementNormalUpFixed, ElementActionSkillUpRate, ElementActionSkillUpFixed;
	public int ActionSkillUpRate, ElementUpTribeRate, ActionSkillUpTribeRate;
	public float AttackSpeedUpRate, BadStatusAddUpRate, SoulUpRate, GoldUpRate, BuildingEffectUpRate;

	public float AttackSpeedUpTribeRate, HpUpTribeRate, SpUpTribeRate, DamageUpTribeRate, DamageTakenDownTribeRate, HitUpTribeRate, HealUpTribeRate;
	public float SpTribeRate, SpeedUpTribeRate, BadStatusAddUpTribeRate;
	public List<int> AttackSpeedUpTribeTypes = new List<int>();
	public List<int> HpUpTribeTypes = new List<int>();
	public List<int> SpUpTribeTypes = new List<int>();
	public List<int> DamageUpTribeTypes = new List<int>();
	public List<int> DamageTakenDownTribeTypes = new List<int>();
	public List<int> HitUpTribeTypes = new List<int>();
	public List<int> HealUpTribeTypes = new List<int>();
	public List<int> ElementUpTribeTypes = new List<int>();
	public List<int> SpTribeTypes = new List<int>();
	public List<int> SpeedUpTribeTypes = new List<int>();
	public List<int> ActionSkillUpTribeTypes = new List<int>();
	public List<int> BadStatusAddUpTribeTypes = new List<int>();

	public LeaderSkill(int id, string name, string desc, int num1, int num2, int num3, int num4)
	{
		Id = id;
		Name = name;
		Desc = desc;
		SkillKind = (Kind)(id % 100);
		TargetType = (Refer.LeaderSkillTargetType)num2;
		ElementType = (Refer.ElementType)num3;
		float rate = num1 / 100f;
		bool isTribe = num4 > 0;
		switch (SkillKind)
		{
		case Kind.HpUp: if (isTribe) { HpUpTribeTypes.Add(num4); HpUpTribeRate = rate; } else { HpUpRate = rate; } break;
		case Kind.SpUp: if (isTribe) { SpUpTribeTypes.Add(num4); SpUpTribeRate = rate; } else { SpUpRate = rate; } break;
		case Kind.DamageUp: if (isTribe) { DamageUpTribeTypes.Add(num4); DamageUpTribeRate = rate; } else { DamageUpRate = rate; } break;
		case Kind.DamageTakenDown: if (isTribe) { DamageTakenDownTribeTypes.Add(num4); DamageTakenDownTribeRate = rate; } else { DamageTakenDownRate = rate; } break;
		case Kind.HitUp: if (isTribe) { HitUpTribeTypes.Add(num4); HitUpTribeRate = rate; } else { HitUpRate = rate; } break;
		case Kind.AgiUp: AgiUpRate = rate; break;
		case Kind.HealUp: if (isTribe) { HealUpTribeTypes.Add(num4); HealUpTribeRate = rate; } else { HealUpRate = rate; } break;
		case Kind.SpHealUp: SpHealUpRate = rate; break;
		case Kind.Sp: if (isTribe) { SpTribeTypes.Add(num4); SpTribeRate = rate; } else { SpRate = rate; } break;
		case Kind.SpeedUp: if (isTribe) { SpeedUpTribeTypes.Add(num4); SpeedUpTribeRate = rate; } else { SpeedUpRate = rate; } break;
		case Kind.ElementUp: if (isTribe) { ElementUpTribeTypes.Add(num4); ElementUpTribeRate = num1; } else { ElementUpRate = num1; } break;
		case Kind.ElementUpFixed: ElementUpFixed = num1; break;
		case Kind.ElementNormalUp: ElementNormalUpRate = num1; break;
		case Kind.ElementNormalUpFixed: ElementNormalUpFixed = num1; break;
		case Kind.ElementActionSkillUp: ElementActionSkillUpRate = num1; break;
		case Kind.ElementActionSkillUpFixed: ElementActionSkillUpFixed = num1; break;
		case Kind.AttackSpeedUp: if (isTribe) { AttackSpeedUpTribeTypes.Add(num4); AttackSpeedUpTribeRate = rate; } else { AttackSpeedUpRate = rate; } break;
		case Kind.ActionSkillUp: if (isTribe) { ActionSkillUpTribeTypes.Add(num4); ActionSkillUpTribeRate = num1; } else { ActionSkillUpRate = num1; } break;
		case Kind.BadStatusAddUp: if (isTribe) { BadStatusAddUpTribeTypes.Add(num4); BadStatusAddUpTribeRate = rate; } else { BadStatusAddUpRate = rate; } break;
		case Kind.SoulUp: SoulUpRate = rate; break;
		case Kind.GoldUp: GoldUpRate = rate; break;
		case Kind.BuildingEffectUp: BuildingEffectUpRate = rate; break;
		}
	}
}
