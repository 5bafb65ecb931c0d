/*
 * Holds counter buffs gathered from passive skills for one character. When a buff starts, it fires
 * each stored attack back at that same character. Init must run first to bind the owner.
 * SetCounterBuff adds entries and keeps the list sorted by priority. OnBuffStart acts only after
 * at least one entry has been added.
 */
using UnityEngine;
using System.Collections.Generic;

public class CounterBuffParam
{
	private class BuffParam
	{
		public int skillId;
		public int attackId;
		public int priority;
		/// <summary>
		/// Up to three hit-effect order numbers. A value of -1 marks an empty slot, which PlayBuff
		/// skips.
		/// </summary>
		public int[] orderNos = new int[3];

		public BuffParam()
		{
			skillId = 0;
			attackId = 0;
			priority = -1;
			for (int i = 0; i < orderNos.Length; i++)
			{
				orderNos[i] = -1;
			}
		}
	}

	private Character owner;

	private bool IsCounterBuff { get; set; }

	private List<BuffParam> buffParam = new List<BuffParam>();

	public CounterBuffParam()
	{
	}

	public void Init(Character chara)
	{
		owner = chara;
		IsCounterBuff = false;
		buffParam.Clear();
	}

	public void SetCounterBuff(PassiveSkill.CounterBuffParam inParam)
	{
		IsCounterBuff = true;
		BuffParam param = new BuffParam();
		param.skillId	= inParam.skillId;
		param.attackId	= inParam.attackId;
		param.priority	= inParam.priority;
		// Slots past the input's length keep the -1 set by the constructor, so they are skipped
		// later.
		for (int i = 0; i < inParam.orderNos.Length; ++i)
		{
			param.orderNos[i] = inParam.orderNos[i];
		}
		buffParam.Add(param);
		// Sorts by ascending priority, so lower values play first; priorities 5 and 2 play as 2,
		// then 5.
		buffParam.Sort((BuffParam a, BuffParam b) => { return a.priority - b.priority; });
	}

	public void OnBuffStart()
	{
		if (IsCounterBuff)
		{
			PlayBuff();
		}
	}

	private void PlayBuff()
	{
		foreach (BuffParam param in buffParam)
		{
			// An entry whose attack id is not in the table fires nothing.
			if (AttackTable.Datas.ContainsKey(param.attackId))
			{
				AttackTable.Data attackData = AttackTable.Datas[param.attackId];
				foreach (int hitEffectOrder in param.orderNos)
				{
					if (hitEffectOrder < 0)
					{	// 発動させない
						continue;
					}
					// The collision is built from the owner, and BeHurt then applies it to the
					// owner. The attack therefore lands on the buffed character itself, tagged
					// with the entry's skill id.
					AttackCollision ac = AttackCollision.CreateAttackBoxCollision(owner, owner.gameObject, attackData, hitEffectOrder, Vector3.zero, Vector3.zero, string.Empty, 0.1f);

					if (ac != null)
					{
						ac.skillId = param.skillId;

						owner.BeHurt(owner.gameObject, ac);
					}
				}
			}
		}
	}
}
