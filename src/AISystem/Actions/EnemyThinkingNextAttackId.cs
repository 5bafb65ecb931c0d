/*
 * Chooses the owner's next attack id and writes it into the named int parameter. OnEnter gathers
 * the unit card's two action skills that exist in ActionSkillTable and are affordable, and scores
 * each with the nested ActionSkill. It then rolls a chance per skill in descending score order,
 * and the first success writes that skill's skillId. If no roll succeeds or no skill is usable,
 * the first normal attack skill id is written instead. On a missing parameter, missing component
 * or non-Player owner it finishes without writing anything.
 */
namespace AISystem.Actions
{
	using UnityEngine;
	using AISystem;
	using System.Collections.Generic;
	using System.Linq;

	[System.Serializable]
	[Category("Character")]
	public class EnemyThinkingNextAttackId : BaseAction
	{
		[StoreParameter(true, typeof(IntParameter) )]
		public string outputIntParameter;

		public override void OnEnter()
		{
			var param = owner.GetParameter(outputIntParameter);
			if(param == null)
			{
				Finish();
				return;
			}

			IntParameter ip = param as IntParameter;
			if(ip == null)
			{
				Finish();
				return;
			}

			GameObject go = owner.gameObject;
			Character ch = go.GetComponent<Character>();
			if(ch == null)
			{
				Finish();
				return;
			}

			Player p = ch as Player;
			if(p == null)
			{
				Finish();
				return;
			}

			// Id 0 means an empty slot, and IsSkillEnable rejects it, so a missing unit or card
			// leads straight to the normal attack.
			int skillId1 = 0;
			int skillId2 = 0;
			if(p.unit != null && p.unit.Card != null)
			{
				skillId1 = (int)p.unit.Card.asId1;
				skillId2 = (int)p.unit.Card.asId2;
			}

			var actionSkills = new List<ActionSkill>();

			if(IsSkillEnable(p, skillId1))
			{
				ActionSkill sk = new ActionSkill();
				sk.id = skillId1;
				sk.player = p;
				actionSkills.Add(sk);
			}

			if(IsSkillEnable(p, skillId2))
			{
				ActionSkill sk = new ActionSkill();
				sk.id = skillId2;
				sk.player = p;
				actionSkills.Add(sk);
			}

			// スキル使用判定を行い、上からスキルを使用できるなら使用する
			if(actionSkills.Count == 1)
			{
				// With a single candidate there is no sort; a score of 100 always passes IsNeedUse
				// and a score of 0 never does.
				actionSkills[0].CalcScore();
				if(actionSkills[0].IsNeedUse())
				{
					SetupSkill(ip, ActionSkillTable.Datas[actionSkills[0].id].skillId);
					Finish();
					return;
				}
			}
			else
			{
				// This branch is also reached with no candidates, where both loops do nothing and
				// the normal attack is chosen.
				foreach(var a in actionSkills)
				{
					a.CalcScore();
				}

				// Sort
				actionSkills.Sort( (a, b) => { return b.score - a.score; } );
				// Sorted highest score first, so each later skill rolls only after the earlier
				// ones fail; e.g. scores 50 and 30 give a 0.5 + 0.5×0.3 = 0.65 chance of some
				// skill.
				foreach(var a in actionSkills)
				{
					if(a.IsNeedUse())
					{
						SetupSkill(ip, ActionSkillTable.Datas[a.id].skillId);
						Finish();
						return;
					}
				}
			}
			

			// 通常攻撃
			SetupNormalAttack(ip, p.GetNormalAttackSkillId(0));
			Finish();
		}

		/// <summary>
		/// True only for a nonzero table id when the player isn't skill-banned and current Sp,
		/// truncated to int, is at least the skill's sp cost; equal values pass.
		/// </summary>
		private bool IsSkillEnable(Player p, int asid)
		{
			if(asid == 0)
			{
				return false;
			}

			if(!ActionSkillTable.Datas.ContainsKey(asid))
			{
				return false;
			}

			if(p.IsSkillBanned())
			{
				return false;
			}

			var ad = ActionSkillTable.Datas[asid];
			int sp = (int)p.Sp;
			int cost = ad.sp;
			if(sp < cost)
			{
				return false;
			}

			return true;
		}

		private void SetupSkill(IntParameter param, int skillId)
		{
			param.Value = skillId;
		}

		private void SetupNormalAttack(IntParameter param, int skillId)
		{
			param.Value = skillId;
		}

		/// <summary>
		/// One candidate skill; score is the percent chance used by IsNeedUse, and categories
		/// outside the switch keep 0, so they are never used.
		/// </summary>
		private class ActionSkill
		{
			public Player player;
			public int id;
			public int score;

			public void CalcScore()
			{
				var ad = ActionSkillTable.Datas[id];
				switch(ad.category)
				{
					case Refer.ActionSkillCategory.NearAttack:
						score = CalcDefault(ad);
						break;
					case Refer.ActionSkillCategory.FarAttack:
						score = CalcDefault(ad);
						break;
					case Refer.ActionSkillCategory.OperationAttack:
						score = CalcDefault(ad);
						break;
					case Refer.ActionSkillCategory.Reinforcement:
						score = CalcReinforcement(ad);
						break;
					case Refer.ActionSkillCategory.Heal:
						score = CalcHeal(ad);
						break;
					default:
						break;
				}
			}

			/// <summary>
			/// Uses the SP left after paying, as a fraction of MaxSp, plus the HP fraction; e.g. Sp
			/// 80, cost 20, MaxSp 100 give 0.6, and Hp 20 of 100 gives 0.2, so the score is 100;
			/// high HP gives 50, and with SP at or under half it gives 50 or 30.
			/// </summary>
			private int CalcDefault(ActionSkillTable.Data asData)
			{
				int sp = (int)player.Sp;
				int cost = asData.sp;
				int maxSp = (int)player.MaxSp;
				float tmp = (float)(sp - cost) / (float)maxSp;
				float tmp2 = (float)player.Hp / (float)player.MaxHp;
				int score = 0;
				// SPに余裕がある場合
				if(tmp > 0.5f)
				{
					if(tmp2 < 0.3f)
					{
						score = 100;
					}
					else
					{
						score = 50;
					}
				}
				else
				{
					if(tmp2 < 0.3f)
					{
						score = 50;
					}
					else
					{
						score = 30;
					}
				}

				return score;
			}

			private int CalcAttack(ActionSkillTable.Data asData)
			{
				int score = CalcDefault(asData);
				if(player.TargetObject != null)
				{
					var m = player.TargetObject as Monster;
					if(m is Monster)
					{
						bool isBoss = false;
						if(m.stageEnemyData != null
							&& m.stageEnemyData.data != null)
						{
							isBoss = m.stageEnemyData.data.IsBoss();
						}

						isBoss |= player.TargetObject is BossMonster;
						if(isBoss)
						{
							score = Mathf.Min(100, (int)(score * 1.5f));
						}
						else if(player.TargetObject is LowMonster)
						{
							score = (int)(score * 0.5f);
						}
					}
				}
				return score;
			}

			/// <summary>
			/// Any one listed buff on the player scores 0, so a reinforcement skill is never chosen
			/// while a buff is active; with none it scores like CalcDefault.
			/// </summary>
			private int CalcReinforcement(ActionSkillTable.Data asData)
			{
				if(player.GetStatus(Refer.Status.AtkUp) != null
				   || player.GetStatus(Refer.Status.DefUp) != null
				   || player.GetStatus(Refer.Status.HitUp) != null
					|| player.GetStatus(Refer.Status.ElementDamageUp) != null
					|| player.GetStatus(Refer.Status.AttackDrain) != null
					|| player.GetStatus(Refer.Status.Smart) != null
					|| player.GetStatus(Refer.Status.DamageCut) != null
					|| player.GetStatus(Refer.Status.SpeedUp) != null
					|| player.GetStatus(Refer.Status.DamageDown) != null
					|| player.GetStatus(Refer.Status.DamageReflection) != null
					|| player.GetStatus(Refer.Status.Invincible) != null
					|| player.GetStatus(Refer.Status.HealUp) != null
					|| player.GetStatus(Refer.Status.AtkUpTimes) != null
					|| player.GetStatus(Refer.Status.SkillSpDownTimes) != null
					|| player.GetStatus(Refer.Status.RaceKillerAdd) != null
					|| player.GetStatus(Refer.Status.SkillAtkUpTimes) != null
					|| player.GetStatus(Refer.Status.OrchestraBuff) != null
					|| player.GetStatus(Refer.Status.Resurrection) != null
					|| player.GetStatus(Refer.Status.StatusBarrier) != null
					|| player.GetStatus(Refer.Status.Transform) != null
					|| player.GetStatus(Refer.Status.CounterAttackBuff) != null
					|| player.GetStatus(Refer.Status.Absorption) != null
					|| player.GetStatus(Refer.Status.TransAmSystem) != null
					|| player.GetStatus(Refer.Status.ChangeNormalAttack) != null
					|| player.GetStatus(Refer.Status.NogateAttackBarrier) != null)
				{
					return 0;
				}
				else
				{
					return CalcDefault(asData);
				}
			}

			/// <summary>
			/// The base score is the missing HP percent, e.g. Hp 40 of 100 gives 60; it is returned
			/// only when the controller isn't a FriendAIController.
			/// </summary>
			private int CalcHeal(ActionSkillTable.Data asData)
			{
				// hp残量から求める回復量
				var tmp = (float)player.Hp / (float)player.MaxHp;
				int score = 100 - (int)(tmp * 100);

				if(player.controller == null)
				{
					return score;
				}

				FriendAIController t = player.controller as FriendAIController;
				if(t == null)
				{
					return score;
				}

				// minDamageHp is a fifth of the skill's cached value, e.g. 500 gives 100; if every
				// friend is alive and missing less HP than that, or the list is empty, the score
				// is 0.
				int skillDamageValue = player.GetCachedSkillAttackValueForAI(asData);
				var minDamageHp = (int)((float)skillDamageValue * 0.2f);

				var activeFriends = Singleton<CharacterManager>.I.GetFriends(null);

				if( activeFriends.Where(chara => !chara.IsDead() && chara.MaxHp - chara.Hp < minDamageHp).Count()
					== activeFriends.Count() )
				{
					return 0;
				}

				if(activeFriends.Where(chara => !chara.IsDead() && (float)chara.Hp / (float)chara.MaxHp < 0.3f).Any())
				{
					return 100;
				}
				
				// Otherwise each friend adds 10, 50 or 80 by HP band, so two friends at 60% give
				// 100; a friend under 30% returns 100 at once.
				score = 0;
				foreach(var friend in activeFriends)
				{
					if(friend == null || friend.IsDead())
					{
						continue;
					}

					var hpRate = (float)friend.Hp / (float)friend.MaxHp;
					if(hpRate >= 0.7f)
					{
						score += 10;
					}
					else if(hpRate >= 0.5f)
					{
						score += 50;
					}
					else if(hpRate >= 0.3f)
					{
						score += 80;
					}
					else
					{
						return 100;
					}
				}
				return score;
			}

			/// <summary>
			/// Integer Random.Range excludes its upper bound, giving 0–99, so score works as a
			/// percent chance.
			/// </summary>
			public bool IsNeedUse()
			{
				int t =Random.Range(0, 100);
				return t < score;
			}
		}
	}
}
