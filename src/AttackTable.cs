using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 攻撃テーブル. Built from the attacks of the generated quest; an attack is a list of hits, and
/// each hit carries the values of one effect.
/// </summary>
public class AttackTable
{
	/// <summary>
	/// Effect kinds of a hit (hit.effect). Values below 100 follow Refer.Status, where a hit
	/// gives that status; the heals and the servant kinds have blocks of their own.
	/// </summary>
	public enum EffectType
	{
		Heal = 900,
		SpHeal,
		StatusRecovery,
		ServantEffectEv = 1000,
		ServantShootProjectileUses,
		ServantLineAttack,
		ServantDecoyCharacter,
		ServantOutsideDecoyCharacter,
		ServantTrapDecoyCharacter,
		ServantOutsideTrapDecoyCharacter,
		ServantDecoyCharacterTarget,
		ServantOutsideDecoyCharacterTarget,
		ServantMultiAreaAttack,
		ServantRollingShootProjectile,
		ServantRotateShootProjectile,
		ServantCoverShootArea,
		ServantNailingShootProjectile,
		ServantMultiAreaAttackPattern2,
		ServantSummonsMonster,
	}

	/// <summary>
	/// A hit of the quest's attack with the id of its attack; value is the hit's val.
	/// </summary>
	public class HitData : QuestGenerateModel.Attack.HitInfo
	{
		public int attackId;

		public HitData()
		{
		}

		public HitData(int attackId, QuestGenerateModel.Attack.HitInfo info)
		{
			this.attackId = attackId;
			orderId = info.orderId;
			knockBack = info.knockBack;
			knockBackSpeed = info.knockBackSpeed;
			faint = info.faint;
			stat = info.stat;
			statGain = info.statGain;
			statVal1 = info.statVal1;
			statVal2 = info.statVal2;
			val = info.val;
			num0 = info.num0;
			num1 = info.num1;
			num2 = info.num2;
			targetType = info.targetType;
			target = info.target;
			effect = info.effect;
			type = info.type;
			placementObjectId = info.placementObjectId;
			elem = info.elem;
			elemAtk = info.elemAtk;
			attribute = info.attribute;
			isLongRange = info.isLongRange;
		}

		public int value
		{
			get { return val; }
			set { val = value; }
		}

		public float Num0
		{
			get { return num0; }
			set { num0 = (int)value; }
		}

		public float Num1
		{
			get { return num1; }
			set { num1 = (int)value; }
		}

		public float Num2
		{
			get { return num2; }
			set { num2 = (int)value; }
		}
	}

	public class Data
	{
		public int attackId;
		public string name;
		public string actionId;
		public List<HitData> hitDatas = new List<HitData>();
	}

	public static Dictionary<int, Data> Datas = new Dictionary<int, Data>();

	public static void Setup(QuestGenerateModel.Param quest)
	{
		Datas.Clear();
		foreach (QuestGenerateModel.Attack attack in quest.attacks)
		{
			Data data = new Data();
			data.attackId = attack.atkId;
			data.name = attack.name;
			data.actionId = attack.actId;
			foreach (QuestGenerateModel.Attack.HitInfo info in attack.hits)
			{
				data.hitDatas.Add(new HitData(attack.atkId, info));
			}
			Datas[data.attackId] = data;
		}
	}
}
