/*
 * Picks the next attack id for a friendly AI character, using the same roll-per-skill flow as the
 * enemy version but with stricter eligibility and different scoring. A skill slot is skipped when
 * it is banned by slot number, or when any of its friend-targeting hits would deal at least the
 * user's current HP to the user. Attack skills are scored from own HP, the target's HP, spare SP
 * and whether this is the last stage, with a separate table for healers. Heal scoring weights
 * myChara and helper above other friends.
 */
namespace AISystem.Actions
{
	using UnityEngine;
	using AISystem;
	using System.Collections.Generic;
	using System.Linq;

	[System.Serializable]
	[Category("Character")]
	public class FriendThinkingNextAttackId : BaseAction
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

			// 使用スキルの判定
			int skillId1 = 0;
			int skillId2 = 0;
			if(p.unit != null && p.unit.Card != null)
			{
				skillId1 = (int)p.unit.Card.asId1;
				skillId2 = (int)p.unit.Card.asId2;
			}

			var actionSkills = new List<ActionSkill>();

			// Slots 0 and 1 are checked for bans on their own, in addition to the overall skill
			// ban inside IsSkillEnable.
			if(IsSkillEnable(p, skillId1) && !p.IsBanSkillBySlotNo(0))
			{
				ActionSkill sk = new ActionSkill();
				sk.id = skillId1;
				sk.player = p;
				actionSkills.Add(sk);
			}

			if(IsSkillEnable(p, skillId2) && !p.IsBanSkillBySlotNo(1))
			{
				ActionSkill sk = new ActionSkill();
				sk.id = skillId2;
				sk.player = p;
				actionSkills.Add(sk);
			}

			// スキル使用判定を行い、上からスキルを使用できるなら使用する
			if(actionSkills.Count == 1)
			{
				actionSkills[0].CalcScore();
				if(actionSkills[0].IsNeedUse())
				{
					// スキル
					SetupSkill(ip, ActionSkillTable.Datas[actionSkills[0].id].skillId);
					Finish();
					return;
				}
			}
			else
			{
				foreach(var a in actionSkills)
				{
					a.CalcScore();
				}

				// Sort
				actionSkills.Sort( (a, b) => { return b.score - a.score; } );
				// Highest score rolls first, and later skills roll only after earlier ones fail.
				foreach(var a in actionSkills)
				{
					if(a.IsNeedUse())
					{
						// スキル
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

			// 使用者がダメージを受けようとしている判定
			foreach(var atkId in ad.attackIds)
			{
				// Attack ids missing from AttackTable are skipped rather than rejecting the skill.
				if(!AttackTable.Datas.ContainsKey(atkId))
				{
					continue;
				}

				foreach(var atk in AttackTable.Datas[atkId].hitDatas)
				{
					// 味方へのダメージ判定以外なら無視
					if(atk.target != (int)Refer.AttackTarget.Friend)
					{
						continue;
					}

					// 対象が使用者の場合にダメージ計算を行う
					var dmg = p.TryCalcSelfDamageValue(atk);
					// Hp equal to the predicted self damage also rejects the skill, so a skill
					// that would take the user to 0 HP is never picked.
					if(p.Hp <= dmg)
					{
						return false;
					}
				}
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
						score = CalcAttack(ad);
						break;
					case Refer.ActionSkillCategory.FarAttack:
						score = CalcAttack(ad);
						break;
					case Refer.ActionSkillCategory.OperationAttack:
						score = CalcAttack(ad);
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

			private int CalcAttack(ActionSkillTable.Data asData)
			{
				int score = 0;

				// With no target, attack-category skills score 0 and are never used.
				if(player.TargetObject == null)
				{
					return score;
				}

				// 攻撃対象の残りHP割合
				// スキルの残りポイント割合
				int cost = asData.sp;
				int sp = (int)player.Sp;
				int maxSp = (int)player.MaxSp;
				// Spare SP after paying; e.g. Sp 70, cost 10, MaxSp 100 give 0.6, which counts as
				// plenty (over 0.5).
				var spRate = (float)(sp - cost) / (float)maxSp;
				var hpRate = player.HpRate;
				var targetHpRate = player.TargetObject.HpRate;

				if(player.IsHealer())
				{
					score = CalcAttackForHealder(hpRate, targetHpRate, spRate);
					return score;
				}

				score = CalcAttackForDefault(hpRate, targetHpRate, spRate);
				return score;
			}

			/// <summary>
			/// Healer table, checked in order: under 30% own HP the skill is never used; on the
			/// last stage it rolls 70–99 with spare SP and 10–49 without; a target under 20% HP
			/// gives 0–9; otherwise it rolls 50–79 or 0–29. Integer Random.Range excludes the
			/// maximum.
			/// </summary>
			private int CalcAttackForHealder(float hpRate, float targetHpRate, float spRate)
			{
				if(hpRate < 0.3f)
				{
					return 0;
				}
				if(Singleton<InGameManager>.I.IsLastStage())
				{
					if(spRate > 0.5f)
					{
						return Random.Range(70, 100);
					}
					return Random.Range(10, 50);
				}

				if(targetHpRate < 0.2f)
				{
					return Random.Range(0, 10);
				}

				if(spRate > 0.5f)
				{
					return Random.Range(50, 80);
				}
				return Random.Range(0, 30);
			}

			/// <summary>
			/// Non-healers under 30% HP always use the skill. Checks run in order, so the
			/// last-stage range overrides the low roll for a near-dead target.
			/// </summary>
			private int CalcAttackForDefault(float hpRate, float targetHpRate, float spRate)
			{
				if(hpRate < 0.3f)
				{
					return 100;
				}
				
				if(Singleton<InGameManager>.I.IsLastStage())
				{
					return Random.Range(70, 100);
				}
				
				if(targetHpRate < 0.2f)
				{
					return Random.Range(0, 10); 
				}
				
				if(spRate > 0.5f)
				{
					return Random.Range(50, 80);
				}
				return Random.Range(0, 30);
			}

			/// <summary>
			/// In this class it is reached only from CalcReinforcement.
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

			private int CalcReinforcement(ActionSkillTable.Data asData)
			{
				// Any listed active buff scores 0, so reinforcement isn't stacked on an existing
				// buff.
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

				// Sums, for each living InGameManager player, 100 minus the squared HP rate times
				// 100; e.g. one player at 0.5 and one at full HP give 75 + 0, while two at 0.5
				// give 150, which always passes IsNeedUse.
				if(Singleton<GlobalDataManager>.I.IsFourStar())
				{
					var inGameMgr = Singleton<InGameManager>.I;
					score = 0;
					for(int i = 0; i < inGameMgr.players.Length; i++)
					{
						var p = inGameMgr.players[i];
						if(p == null)
						{
							continue;
						}

						if(p.IsDead())
						{
							continue;
						}

						var hpRate = p.HpRate;
						score += 100 - (int)(hpRate * hpRate * 100);
					}
					return score;
				}

				int skillDamageValue = player.GetCachedSkillAttackValueForAI(asData);
				var minDamageHp = (int)((float)skillDamageValue * 0.2f);

				// These early checks use the active friends: the score is 0 when all of them are
				// alive and each is missing less than a fifth of the skill's value, and 100 when
				// any living one is under 30%.
				var activeFriends = Singleton<CharacterManager>.I.GetActiveFriends();

				if(activeFriends.Where(chara => !chara.IsDead() && chara.MaxHp - chara.Hp < minDamageHp).Count()
					== activeFriends.Count())
				{
					return 0;
				}

				if(activeFriends.Where(chara => !chara.IsDead() && (float)chara.Hp / (float)chara.MaxHp < 0.3f).Any())
				{
					return 100;
				}

				// The banded sum walks GetFriends(null) and skips dead friends. myChara and helper
				// add 50 or 80 and force 100 under 30%, while other friends add only 5, 7 or 10;
				// e.g. myChara at 60% and another friend at 40% give 57.
				var friends = Singleton<CharacterManager>.I.GetFriends(null);
				score = 0;
				foreach(var friend in friends)
				{
					if(friend == null)
					{
						continue;
					}

					if(friend.IsDead())
					{
						continue;
					}

					var hpRate = (float)friend.Hp / (float)friend.MaxHp;
					if(friend == Singleton<CharacterManager>.I.myChara
					   || friend == Singleton<CharacterManager>.I.helper)
					{
						if(hpRate >= 0.7f)
						{
							// そのまま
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
					else
					{
						if(hpRate >= 0.7f)
						{
							continue;
						}
						else if(hpRate >= 0.5f)
						{
							score += 5;
						}
						else if(hpRate >= 0.3f)
						{
							score += 7;
						}
						else
						{
							score += 10;
						}
					}
				}
				return score;
			}

			public bool IsNeedUse()
			{
				int t =Random.Range(0, 100);
				return t < score;
			}
		}
	}
}
