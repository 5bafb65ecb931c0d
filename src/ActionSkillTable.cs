using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// アクションスキルテーブル. Built from the action skills of the generated quest.
/// </summary>
public class ActionSkillTable
{
	public class Data
	{
		public int skillId;
		public string name;
		public int sp;
		public float range;
		public int cancel;
		public int recast;
		public List<int> attackIds = new List<int>();
		public Refer.ActionSkillCategory category;
		public int attribute;
		public int superArmor;
		public int invincible;
		public bool Touchable;
		public int TouchActionLength;

		public bool isCancelable
		{
			get { return cancel != 0; }
		}

		/// <summary>
		/// スキルか. Action skills cost SP; normal attacks cost none.
		/// </summary>
		public bool IsActionSkill()
		{
			return sp > 0;
		}
	}

	public static Dictionary<int, Data> Datas = new Dictionary<int, Data>();

	public static void Setup(QuestGenerateModel.Param quest)
	{
		Datas.Clear();
		foreach (QuestGenerateModel.ActionSkill skill in quest.actionSkills)
		{
			Data data = new Data();
			data.skillId = skill.skillId;
			data.name = skill.name;
			data.sp = skill.sp;
			data.range = skill.range;
			data.cancel = skill.cancel;
			data.recast = skill.recast;
			data.attackIds = new List<int>() { skill.atkId1, skill.atkId2, skill.atkId3, skill.atkId4, skill.atkId5 };
			data.category = (Refer.ActionSkillCategory)skill.category;
			data.attribute = skill.attribute;
			data.superArmor = skill.superArmor;
			data.invincible = skill.invincible;
			data.Touchable = skill.Touchable;
			data.TouchActionLength = skill.TouchActionLength;
			Datas[data.skillId] = data;
		}
	}

	public static bool IsActionSkill(int skillId)
	{
		Data data;
		return Datas.TryGetValue(skillId, out data) && data.IsActionSkill();
	}

	/// <summary>
	/// AIが見積もるスキルの攻撃値. The values of every hit of the skill's attacks against
	/// attackValue, as SpDamageData works them out with the skill's buff rate; heal hits also get
	/// the heal-up rate and value.
	/// </summary>
	public static int CalculateAttackValueForAI(int attackValue, float actionSkillBuffRate, Data skill, float healUpRate, int healUpValue)
	{
		int total = 0;
		foreach (int attackId in skill.attackIds)
		{
			AttackTable.Data attack;
			if (attackId == 0 || AttackTable.Datas.TryGetValue(attackId, out attack) == false)
			{
				continue;
			}
			foreach (AttackTable.HitData hit in attack.hitDatas)
			{
				int value = SpDamageData.CalculateDamageValue(attackValue, hit, actionSkillBuffRate);
				if (hit.target != (int)Refer.AttackTarget.Enemy)
				{
					value = (int)(value * (1f + healUpRate)) + healUpValue;
				}
				total += value;
			}
		}
		return total;
	}
}
