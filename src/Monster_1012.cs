/*
 * Drives the head part, which has no collision, follows the body and takes no damage or status
 * effects. Start finds its body at one below and its core at one above in the same group, binds
 * the ModeType AI parameter and applies the current mode. Every Update moves it onto the body's
 * Head_Pos transform. It also kills the head once the core is missing or dead. Its ModeChange is
 * reached from the body, the core and its own late AI setup, and, unlike theirs, does not pass the
 * change on.
 */
using UnityEngine;
using AISystem;
using System.Collections.Generic;

/**
 * 時空網の制御棒 / プロダクトユニット
 */
public class Monster_1012 : MiddleMonster
{
	InGameManager.Enemy coreMonsterData;
	InGameManager.Enemy bodyMonsterData;
	Monster_1013 coreMonster;
	Monster_1011 bodyMonster;
	IntParameter actionTypeParameter;
	/// <summary>
	/// Current mode: 0 turns hit mode on, and any other value turns it off.
	/// </summary>
	protected int modeType;

	public Monster_1012()
	{
	}

	protected override void Awake()
	{
		base.Awake();
		
		// 本体として動くので、当たり判定を無効
		characterController.enabled = false;
		// Start also clears IsTargetable, and no later code sets it back, so the head stays
		// untargetable.
		IsNonTarget = true;
	}

	protected override void Start()
	{
		base.Start();
		
		// いったん無敵にする
		SetHitMode(false);
		IsTargetable = false;
		HideHpBar();
		
		InGameManager.Stage treasureStage = null;
		foreach (KeyValuePair<int, InGameManager.Stage> pair in Singleton<InGameManager>.I.stages)
		{
			if (pair.Value.enemies.Contains(this.stageEnemyData))
			{
				treasureStage = pair.Value;
				break;
			}
		}
		
		if (treasureStage != null)
		{
			if (this.stageEnemyData.data.appear == 0)
			{
				// The body sits one below and the core one above this part's number in the group.
				// For example, head val1 11 pairs with body 10 and core 12; val2 is used instead
				// when appear is nonzero.
				this.bodyMonsterData = treasureStage.enemies.Find((InGameManager.Enemy o) => (o.data.group == this.stageEnemyData.data.group && o.data.val1 == this.stageEnemyData.data.val1 - 1));
				this.coreMonsterData = treasureStage.enemies.Find((InGameManager.Enemy o) =>( o.data.group == this.stageEnemyData.data.group && o.data.val1 == this.stageEnemyData.data.val1 + 1));
			}
			else
			{
				this.bodyMonsterData = treasureStage.enemies.Find((InGameManager.Enemy o) => (o.data.group == this.stageEnemyData.data.group && o.data.val2 == this.stageEnemyData.data.val2 - 1));
				this.coreMonsterData = treasureStage.enemies.Find((InGameManager.Enemy o) =>( o.data.group == this.stageEnemyData.data.group && o.data.val2 == this.stageEnemyData.data.val2 + 1));
			}
		}

		EnemyAIController enemyAIController = this.controller as EnemyAIController;
		if (null != enemyAIController && null != enemyAIController.aiRuntimeController)
		{
			this.actionTypeParameter = (IntParameter)enemyAIController.aiRuntimeController.controller.GetParameter("ModeType");
			if (null != this.actionTypeParameter)
			{
				this.actionTypeParameter.Value = this.modeType;
			}
		}
		
		this.UpdateMonster();
		
		// Applying mode 0 turns hit mode back on after Start switched it off, but the head stays
		// untargetable.
		this.OnModeChange(this.modeType);
	}

	protected override void Update()
	{
		base.Update();

		this.UpdateMonster();
		
		EnemyAIController enemyAIController = this.controller as EnemyAIController;
		if (null != enemyAIController && null != enemyAIController.aiRuntimeController)
		{
			// Late AI setup binds ModeType once, clears the action and reapplies the mode.
			if (null == this.actionTypeParameter)
			{
				this.actionTypeParameter = (IntParameter)enemyAIController.aiRuntimeController.controller.GetParameter("ModeType");
				if (null != this.actionTypeParameter)
				{
					this.actionTypeParameter.Value = this.modeType;
				}
				this.Idle(false);
				this.ModeChange(this.modeType);
			}
		}
	}

	/// <summary>
	/// Runs every frame. A missing or dead core kills the head through Death, which this class does
	/// not override, and only from the original or standalone instance. The frame the body is first
	/// found only caches it, and following starts on the next frame.
	/// </summary>
	protected void UpdateMonster()
	{
		if (null == this.coreMonster)
		{
			this.coreMonster = Singleton<CharacterManager>.I.GetEnemiesFromGroup(this.GroupID).Find((Character o) => (o.stageEnemyData == this.coreMonsterData)) as Monster_1013;
			if (null == this.coreMonster && !this.IsDead())
			{
				if (this.IsOriginal || this.IsStandalone)
				{
					this.Death();
				}
			}
		}
		else if (this.coreMonster.IsDead() && !this.IsDead())
		{
			if (this.IsOriginal || this.IsStandalone)
			{
				this.Death();
			}
		}
		
		if (null == this.bodyMonster)
		{
			this.bodyMonster = Singleton<CharacterManager>.I.GetEnemiesFromGroup(this.GroupID).Find((Character o) => (o.stageEnemyData == this.bodyMonsterData)) as Monster_1011;
		}
		else
		{
			// 胴体追従
			Transform headTransform = bodyMonster.SearchTransform("Head_Pos");
			if (null != headTransform)
			{
				// Only the position is copied, so the head keeps its own rotation.
				myTransform.position = headTransform.position;
			}
		}
	}
	
	protected override bool CanKnockBack()
	{
		return false;
	}

	protected override void SetupShadow()
	{
		if (this.shadows.Count == 0)
		{
			string[] targetNames = {"body"};
			SearchShadows(targetNames, this.myTransform, ref this.shadows);
		}
		base.SetupShadow(0.75f);
	}
	
	public override void Status(StatusData status)	
	{
	}

	/// <summary>
	/// Always reports 0 damage; with the empty Status this leaves the head unharmed whatever its
	/// hit mode.
	/// </summary>
	public override int Damage(DamageData damage)
	{
		return 0;
	}

	public override void PlayMotionIdle()
	{
		if (this.modeType == 0)
		{
			base.PlayMotionIdle();
		}
		else
		{
			// In mode 1, idle and stun idle play RunStealthily, as does the die motion in every
			// mode.
			currentAnimationName = GetMotionName((int)Refer.MotionKind.RunStealthily);
			Motion.CrossFade(animation, currentAnimationName, -1);
		}
	}

	public override void PlayMotionIdleStun()
	{
		if (this.modeType == 0)
		{
			base.PlayMotionIdleStun();
		}
		else
		{
			currentAnimationName = GetMotionName((int)Refer.MotionKind.RunStealthily);
			Motion.CrossFade(animation, currentAnimationName, -1);
		}
	}

	public override void PlayMotionDie()
	{
		currentAnimationName = GetMotionName((int)Refer.MotionKind.RunStealthily);
		Motion.CrossFade(animation, currentAnimationName, -1);
	}

	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);
	}

	/// <summary>
	/// Uses the same guards as the body: it runs only for the original or standalone instance and
	/// does nothing for the current mode. It clears the action and installs a
	/// MonsterStateModeChange with the mode's action.
	/// </summary>
	public void ModeChange(int mode)
	{
		if (!this.IsOriginal && !this.IsStandalone)
		{
			return;
		}
		
		if (this.modeType == mode)
		{
			return;
		}
		
		this.Idle(false);
		
		string actionName = string.Empty;
		if (mode == 0)	// 砲台モード
		{
			actionName = "act_11012005";
		}
		else			// 挙動モード
		{
			actionName = "act_11012004";
		}
		
		MonsterStateModeChange state = new MonsterStateModeChange(this);
		state.Setup(mode, actionName, 0.0f);
		this.StateContext.SetState(state, true);
	}

	public override void OnPreModeChange(int id)
	{
		// 挙動モードになるときに、向きを戻す
		myTransform.localRotation = Quaternion.identity;
	}
	
	/// <summary>
	/// Records the mode, mirrors it to the AI parameter and toggles hit mode, leaving targeting
	/// untouched.
	/// </summary>
	public override void OnModeChange(int id)
	{
		this.modeType = id;
		if (null != this.actionTypeParameter)
		{
			this.actionTypeParameter.Value = this.modeType;
		}
		
		if (id == 0)
		{
			this.SetHitMode(true);
		}
		else
		{
			this.SetHitMode(false);
		}
	}
	
	public override bool IsShowNameBossAppear()
	{
		return false;
	}
}
