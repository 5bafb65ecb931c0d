/*
 * Drives the body part of a three-part enemy whose head and core partners are found through stage
 * data and the character manager. Start finds the partners' stage entries, binds the AI graph's
 * ModeType parameter and applies the current mode, and every Update retries the partner lookups. A
 * death call does not kill this part. It switches the part to mode 1 and passes that mode on to
 * the head and core. The part only really dies once its core is missing or dead.
 */
using UnityEngine;
using AISystem;
using System.Collections.Generic;

/**
 * 時空網の趣 / ヴィタール
 */
public class Monster_1011 : MiddleMonster
{
	/// <summary>
	/// Stage entries for the core and head, resolved once in Start and used to pick the live
	/// partners out of the character manager.
	/// </summary>
	InGameManager.Enemy coreMonsterData;
	InGameManager.Enemy headMonsterData;
	Monster_1013 coreMonster;
	Monster_1012 headMonster;
	IntParameter actionTypeParameter;
	/// <summary>
	/// Current mode: 0 is the default and the only mode in which Status and Death are handled,
	/// while any other value leaves the part untargetable and without hits.
	/// </summary>
	int modeType;
	public Monster_1011()
	{
	}

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
		
		// Scans the stages for the one whose enemy list holds this enemy, so partners are searched
		// in that stage only.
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
			// Partners sit at fixed offsets in the same group: the head at +1 and the core at +2,
			// counted in val1 when appear is 0 and in val2 otherwise. For example, a body with
			// val1 10 pairs with head 11 and core 12.
			if (this.stageEnemyData.data.appear == 0)
			{
				this.headMonsterData = treasureStage.enemies.Find((InGameManager.Enemy o) => (o.data.group == this.stageEnemyData.data.group && o.data.val1 == this.stageEnemyData.data.val1 + 1));
				this.coreMonsterData = treasureStage.enemies.Find((InGameManager.Enemy o) =>( o.data.group == this.stageEnemyData.data.group && o.data.val1 == this.stageEnemyData.data.val1 + 2));
			}
			else
			{
				this.headMonsterData = treasureStage.enemies.Find((InGameManager.Enemy o) => (o.data.group == this.stageEnemyData.data.group && o.data.val2 == this.stageEnemyData.data.val2 + 1));
				this.coreMonsterData = treasureStage.enemies.Find((InGameManager.Enemy o) =>( o.data.group == this.stageEnemyData.data.group && o.data.val2 == this.stageEnemyData.data.val2 + 2));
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
		
		// Applying mode 0 on start makes the body hittable and targetable and refills its HP.
		this.OnModeChange(this.modeType);
	}

	protected override void Update()
	{
		base.Update();

		this.UpdateMonster();
		
		EnemyAIController enemyAIController = this.controller as EnemyAIController;
		if (null != enemyAIController && null != enemyAIController.aiRuntimeController)
		{
			// Covers an AI controller that comes up after Start: the parameter is bound once, the
			// current action is cleared and the mode is reapplied.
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
	
	protected override void OnDestroy()
	{
		// A body removed while still alive is set back to full HP before the base teardown runs.
		if (!this.IsDead())
		{
			Hp = this.MaxHp;
		}
		
		base.OnDestroy();
	}

	/// <summary>
	/// Runs every frame. Only the original or standalone instance acts on the core's absence or
	/// death. It calls base.Death, so the mode-switching override is skipped and the part really
	/// dies.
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
					base.Death();
				}
			}
		}
		else if (this.coreMonster.IsDead() && !this.IsDead())
		{
			if (this.IsOriginal || this.IsStandalone)
			{
				base.Death();
			}
		}
		
		if (null == this.headMonster)
		{
			this.headMonster = Singleton<CharacterManager>.I.GetEnemiesFromGroup(this.GroupID).Find((Character o) => (o.stageEnemyData == this.headMonsterData)) as Monster_1012;
		}
	}
	
	protected override void SetupShadow()
	{
		// Shadows are collected from the "body" transforms only on the first call.
		if (this.shadows.Count == 0)
		{
			string[] targetNames = {"body"};
			SearchShadows(targetNames, this.myTransform, ref this.shadows);
		}
		base.SetupShadow(0.75f);
	}
	
	/// <summary>
	/// Status effects are ignored during a mode change and while in mode 1.
	/// </summary>
	public override void Status(StatusData status)	
	{
		if (this.StateContext.CurrentState is MonsterStateModeChange)
		{
			return;
		}

		if (this.modeType != 0)
		{
			return;
		}
		
		base.Status(status);
	}
	
	/// <summary>
	/// This override does not kill the part. It switches it to mode 1 instead, and calls during a
	/// mode change or while already in mode 1 are dropped.
	/// </summary>
	public override void Death()
	{
		if (this.StateContext.CurrentState is MonsterStateModeChange)
		{
			return;
		}

		if (this.modeType != 0)
		{
			return;
		}
		
		this.ModeChange(1);
	}

	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);
	}

	/// <summary>
	/// In mode 1, idle and stun idle play RunStealthily; the die motion below plays it in every
	/// mode.
	/// </summary>
	public override void PlayMotionIdle()
	{
		if (this.modeType == 0)
		{
			base.PlayMotionIdle();
		}
		else
		{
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
	
	public override Transform GetWeakPointTransform(StageObject attacker)
	{
		// In mode 1 the chest transform is the weak point when the model has one; otherwise the
		// base choice is used.
		if (this.modeType != 0)
		{
			Transform chestTransform = SearchTransform("chest");
			if (null != chestTransform)
			{
				return chestTransform;
			}
		}
		
		return base.GetWeakPointTransform(attacker);
	}

	/// <summary>
	/// Only the original or standalone instance starts a change, and asking for the current mode
	/// does nothing. The current action is cleared, the action for the target mode is chosen and a
	/// MonsterStateModeChange is installed. Going to mode 1 also sends mode 1 to the head and core
	/// so all three switch together.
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
			actionName = "act_11011005";
		}
		else			// 挙動モード
		{
			actionName = "act_11011004";

			if (null != this.headMonster)
			{
				this.headMonster.ModeChange(mode);
			}

			if (null != this.coreMonster)
			{
				this.coreMonster.ModeChange(mode);
			}
		}
		
		MonsterStateModeChange state = new MonsterStateModeChange(this);
		state.Setup(mode, actionName, 0.0f);
		this.StateContext.SetState(state, true);
	}
	
	/// <summary>
	/// Records the mode, mirrors it to the AI parameter and sets hit mode and targeting. Each
	/// return to mode 0 refills HP, so the body comes back at full health every cycle.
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
			this.IsTargetable = true;
			
			this.Hp = this.MaxHp;
		}
		else
		{
			this.HideHpBar();
			this.SetHitMode(false);
			this.IsTargetable = false;
		}
	}
}
