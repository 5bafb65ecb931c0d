/*
 * Runs a boss that grabs nearby players at a grip bone, hurts everyone near that grip, and turns
 * its death into one final skill. StartCatch picks the grip transform and a scaled radius. Update
 * then polls UpdateCatch each frame, which grabs the first eligible player while nobody is held.
 * EndCatch clears the radius to stop polling. Death sets isLastSkill, mirrors it into the AI's
 * "IsLastSkill" bool parameter and starts skill 9. While the flag is set, damage, status effects
 * and other skills are refused until OnActionEnd calls the base Death.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class Monster_2023 : BossMonster
{
	/// <summary>
	/// A value of zero or less disables grabbing; StartCatch sets it and EndCatch resets it to
	/// zero.
	/// </summary>
	private float catcherRadius;
	/// <summary>
	/// Set only by Death and never cleared here, so the final-skill mode lasts until the real
	/// death.
	/// </summary>
	private bool isLastSkill;
	private AIRuntimeController aiRuntimeController;
	private AISystem.BoolParameter isLastSkillParameter;
		
	protected override void Awake()
	{
		base.Awake();
		RotateSpeed = 0.85f;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	protected override void Start()
	{
		base.Start();
		EnemyAIController enemyAIController = this.controller as EnemyAIController;
		if (null != enemyAIController)
		{
			this.aiRuntimeController = enemyAIController.aiRuntimeController;
			if (null != this.aiRuntimeController)
			{
				this.isLastSkillParameter = (AISystem.BoolParameter)this.aiRuntimeController.GetParameter("IsLastSkill");
				if(null != this.isLastSkillParameter)
				{
					this.isLastSkillParameter.Value = this.isLastSkill;
				}
			}
		}
	}

	/// <summary>
	/// 影の設定
	/// </summary>
	protected override void SetupShadow()
	{
		Transform bodyTransform = SearchTransform("Root");
		if (null == bodyTransform)
		{
			return;
		}

		shadows.Add(bodyTransform.gameObject);
		base.SetupShadow(2.0f);
	}

	/// <summary>
	/// 更新
	/// </summary>
	protected override void Update()
	{
		base.Update();

		// Retries the AI lookup while the controller is missing; on first success it resets grabs,
		// hit mode, rendering and idle state.
		if (null == this.aiRuntimeController)
		{
			EnemyAIController enemyAIController = this.controller as EnemyAIController;
			if (null != enemyAIController)
			{
				this.aiRuntimeController = enemyAIController.aiRuntimeController;
				if (null != this.aiRuntimeController)
				{
					this.isLastSkillParameter = (AISystem.BoolParameter)this.aiRuntimeController.GetParameter("IsLastSkill");
					if (null != this.isLastSkillParameter)
					{
						this.isLastSkillParameter.Value = this.isLastSkill;
					}
					this.ReleaseAllCatchCharacter(false);
					this.SetHitMode(true);
					this.SetShowRender(true);
					this.Idle(false);
				}
			}
		}

		this.UpdateCatch();
	}

	/// <summary>
	/// 拾う
	/// </summary>
	protected void UpdateCatch()
	{
		if (0.0f >= this.catcherRadius || null == CatchTransform)
		{
			return;
		}

		Character[] catchCs = GetCatchCharacters();
		if (null == catchCs)
		{
			return;
		}

		// Only one grab attempt is made, and only while no character is held.
		if (0 < catchCs.Length)
		{
			return;
		}

		List<Character> friends = Singleton<CharacterManager>.I.SearchValidFriends();
		foreach (Character friend in friends)
		{
			if (!friend.IsOriginal && !friend.IsStandalone)
			{
				continue;
			}

			if (friend.StateContext.CurrentState is CharacterStatePredation)
			{
				continue;
			}

			// Squared distances avoid a square root, so a radius of 2 is compared against 4.
			if ((friend.GetCenterPosition() - CatchTransform.position).sqrMagnitude < this.catcherRadius * this.catcherRadius)
			{
				// Stops at the first successful catch, so at most one character is grabbed per
				// frame.
				if (CatchCharacter(friend))
				{
					break;
				}
			}
		}
	}


	/// <summary>
	/// 捕まえ開始
	/// </summary>
	/// <param name="args"></param>
	private void StartCatch(object[] args)
	{
		// Expects args as [0] bone name and [1] base radius; a wrong type throws on the cast.
		string name = (string)args[0];
		float radius = (float)args[1];

		// Earlier grabs are released even when the bone lookup below fails.
		ReleaseAllCatchCharacter (false);

		Transform paramTransform = SearchTransform(name);
		if (null == paramTransform)
		{
			return;
		}

		SetCatchTransform(paramTransform);

		float scale   = 1.0f;
		if (null != this.stageEnemyData)
		{
			scale   = stageEnemyData.param.scale;
		}
		// A stage scale of 1.5 and a radius of 2 give a catch radius of 3.
		this.catcherRadius = scale * radius;
	}
	
	/// <summary>
	/// ダメージ
	/// </summary>
	/// <param name="args"></param>
	public void CatchDamage(object[] args)
	{
		if (this.currentAttack == null)
		{
			return;
		}

		if (null == CatchTransform)
		{
			return;
		}

		int id = (int)args[0];
		float radius = (float)args[1];

		Vector3 catchPosition = this.CatchTransform.position;
		float scale = (null != this.stageEnemyData ? stageEnemyData.param.scale : 1.0f) * radius;

		// Held characters are added first, and the Contains check below keeps them from being hit
		// twice.
		List<Character> targets = new List<Character>(GetCatchCharacters());

		List<Character> friends = Singleton<CharacterManager>.I.SearchValidFriends();
		foreach (Character friend in friends)
		{
			if (!friend.IsOriginal && !friend.IsStandalone)
			{
				continue;
			}
			
			if (targets.Contains(friend))
			{
				continue;
			}

			if ((friend.GetCenterPosition() - catchPosition).sqrMagnitude < scale * scale)
			{
				targets.Add(friend);
			}
		}

		// One collision built from currentAttack is shared by every target.
		AttackCollision attackCollision = AttackCollision.CreateAttackBoxCollision(
			this, this.gameObject, currentAttack, id, Vector3.zero, Vector3.one, string.Empty, 0.1f);

		foreach (Character target in targets)
		{
			target.BeHurt(target.GetWeakPointTransform(this).gameObject, attackCollision);
		}
	}

	/// <summary>
	/// 捕まえ終了
	/// </summary>
	private void EndCatch()
	{
		this.catcherRadius = 0.0f;
	}

	/// <summary>
	/// 捕まえと捕食終了
	/// </summary>
	private void ReleaseCatch()
	{
		EndCatch();
		ReleaseAllCatchCharacter(true);
	}

	public override CharacterStateAction Skill(int skillId)
	{
		// During the final sequence, any skill other than the one mapped from id 9 is refused with
		// null.
		if (this.isLastSkill && (GetEnemySkillId(9) != skillId))
		{
			return null;
		}

		return base.Skill(skillId);
	}

	/// <summary>
	/// 死ぬ
	/// </summary>
	public override void Death()
	{
		// Items drop on every call, before the ownership and repeat checks.
		DropItems(items.ToArray());

		if (!IsOriginal && !IsStandalone)
		{
			return;
		}

		// A second Death during the final skill is ignored.
		if (isLastSkill)
		{
			return;
		}
		
		Idle(false);
		
		// The flag is set before Skill is called, so the override above accepts only the final
		// skill.
		this.isLastSkill = true;
		if(null != this.isLastSkillParameter)
		{
			this.isLastSkillParameter.Value = this.isLastSkill;
		}
		Skill(GetEnemySkillId(9));		
	}

	/// <summary>
	/// ノックバック可能か
	/// </summary>
	/// <returns></returns>
	protected override bool CanKnockBack()
	{
		// With MaxHp 1000 the threshold is 300, so at Hp 299 knockback is refused.
		if (Hp < (int)(MaxHp * 0.3f))
		{
			return false;
		}

		return base.CanKnockBack();
	}

	/// <summary>
	/// 状態異常付与
	/// </summary>
	/// <param name="status"></param>
	public override void Status(StatusData status)
	{
		if (this.isLastSkill)
		{
			return;
		}

		base.Status(status);
	}

	/// <summary>
	/// ダメージ
	/// </summary>
	/// <param name="damage"></param>
	/// <returns></returns>
	public override int Damage(DamageData damage)
	{
		if (this.isLastSkill)
		{
			return 0;
		}

		return base.Damage(damage);
	}

	/// <summary>
	/// 行動終了
	/// </summary>
	/// <param name="skill">スキル</param>
	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		SetHitMode(true);

		base.OnActionEnd(skill);

		// base.Death runs only after the final skill's action has ended.
		if (IsOriginal || IsStandalone)
		{
			if(isLastSkill)
			{
				base.Death();
			}
		}
	}

	/// <summary>
	/// 解放時の行動終了
	/// </summary>
	protected override void OnActionEndRelease(ActionSkillTable.Data skill)
	{
		// Releasing the action also stops grab polling.
		EndCatch();

		base.OnActionEndRelease(skill);
	}

	public override void PlayMotionRun()
	{
		PlayMotionWalk();
	}
}
