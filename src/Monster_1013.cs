/*
 * Drives the core part, which is carried hidden inside the body and, in mode 1, is released as a
 * separate hittable enemy for a limited time. Start finds the head at one below and the body at
 * two below in the same group, then binds the ModeType and IsReturnBody AI parameters.
 * UpdateMonster parents the core to the body's Root at zero scale. In mode 1, Update counts down
 * moveTime and raises IsReturnBody when the time runs out or when the core comes near the body
 * while targeting it. Entering mode 0 reattaches and hides the core and sends mode 0 to the body
 * and head; the core's death is what lets the other two parts' per-frame checks end them.
 */
using UnityEngine;
using AISystem;
using System.Collections.Generic;

/**
 * 時空網の共振体 / プロジェクトコア
 */
public class Monster_1013 : MiddleMonster
{
	/// <summary>
	/// Seconds the core stays out in mode 1, counted down with DeltaTime3D.
	/// </summary>
	const float MaxMoveTime = 30.0f;
	/// <summary>
	/// Distance to the body, multiplied by the enemy's scale, within which the core asks to return.
	/// </summary>
	const float recoverRadius = 2.0f;

	InGameManager.Enemy bodyMonsterData;
	InGameManager.Enemy headMonsterData;
	Monster_1011 bodyMonster;
	Monster_1012 headMonster;
	BoolParameter isReturnBodyParameter;
	IntParameter actionTypeParameter;
	int modeType;
	/// <summary>
	/// Time left out in mode 1; ModeChange reads it to choose the return action.
	/// </summary>
	float moveTime;

	public Monster_1013 ()
	{
	}

	protected override void Awake ()
	{
		base.Awake();
	}
	
	protected override void Start ()
	{
		base.Start();

		// The core starts without collision, and collision is only enabled when the core leaves
		// the body.
		characterController.enabled = false;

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
				// The head is one below and the body two below this part's number. For example,
				// core val1 12 pairs with head 11 and body 10; val2 is used when appear is
				// nonzero.
				this.headMonsterData = treasureStage.enemies.Find((InGameManager.Enemy o) => (o.data.group == this.stageEnemyData.data.group && o.data.val1 == this.stageEnemyData.data.val1 - 1));
				this.bodyMonsterData = treasureStage.enemies.Find((InGameManager.Enemy o) =>( o.data.group == this.stageEnemyData.data.group && o.data.val1 == this.stageEnemyData.data.val1 - 2));
			}
			else
			{
				this.headMonsterData = treasureStage.enemies.Find((InGameManager.Enemy o) => (o.data.group == this.stageEnemyData.data.group && o.data.val2 == this.stageEnemyData.data.val2 - 1));
				this.bodyMonsterData = treasureStage.enemies.Find((InGameManager.Enemy o) =>( o.data.group == this.stageEnemyData.data.group && o.data.val2 == this.stageEnemyData.data.val2 - 2));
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
			
			// IsReturnBody starts false and is only raised by Update in mode 1.
			this.isReturnBodyParameter = (BoolParameter)enemyAIController.aiRuntimeController.controller.GetParameter("IsReturnBody");
			if (null != isReturnBodyParameter)
			{
				this.isReturnBodyParameter.Value = false;
			}
		}

		this.UpdateMonster();

		// Applying mode 0 on start leaves the core hidden, unhittable and untargetable inside the
		// body.
		this.OnModeChange(this.modeType);
	}
	
	protected override void Update()
	{
		base.Update();

		UpdateMonster();

		if (this.modeType != 0)
		{
			if (0.0f < this.moveTime)
			{
				this.moveTime -= Singleton<TimeManager>.I.DeltaTime3D;
			}

			// 一定時間で戻る
			if (moveTime <= 0.0f && !(this.StateContext.CurrentState is CharacterStateAction))
			{
				// The timer is clamped to 0 so a later ModeChange to 0 picks the timed-out return
				// action. The flag is only raised outside CharacterStateAction, and during an
				// action the proximity check runs instead.
				moveTime = 0.0f;
				if (null != this.isReturnBodyParameter)
				{
					this.isReturnBodyParameter.Value = true;
				}
			}
			else if (TargetObject == this.bodyMonster)
			{
				// ターゲットが本体の時は、近づいたら戻る
				float recoverRange = recoverRadius;
				if (stageEnemyData != null)
				{
					// The radius grows with the enemy's scale and is compared squared. At scale
					// 1.5 it is 3, so a center-to-target distance up to 3 (squared 9) raises the
					// flag.
					recoverRange *= stageEnemyData.param.scale;
				}
				
				var betweenPos = this.GetCenterPosition() - this.GetTargetPosition();
				if (betweenPos.sqrMagnitude <= recoverRange * recoverRange)
				{
					if (null != this.isReturnBodyParameter)
					{
						this.isReturnBodyParameter.Value = true;
					}
				}
			}
		}
		
		EnemyAIController enemyAIController = this.controller as EnemyAIController;
		if (null != enemyAIController && null != enemyAIController.aiRuntimeController)
		{
			// Late AI setup binds both parameters once, resets IsReturnBody, clears the action and
			// reapplies the mode.
			if (null == this.actionTypeParameter)
			{
				this.actionTypeParameter = (IntParameter)enemyAIController.aiRuntimeController.controller.GetParameter("ModeType");
				if (null != this.actionTypeParameter)
				{
					this.actionTypeParameter.Value = this.modeType;
				}
				
				this.isReturnBodyParameter = (BoolParameter)enemyAIController.aiRuntimeController.controller.GetParameter("IsReturnBody");
				if (null != isReturnBodyParameter)
				{
					this.isReturnBodyParameter.Value = false;
				}
				
				this.Idle(false);
				this.ModeChange(this.modeType);
			}
		}
	}
	
	/// <summary>
	/// Runs every frame. When the body is first found the core is parented to its Root with zero
	/// scale, which makes it invisible there; the head is only cached.
	/// </summary>
	protected void UpdateMonster()
	{
		if (null == this.bodyMonster)
		{
			this.bodyMonster = Singleton<CharacterManager>.I.GetEnemiesFromGroup(this.GroupID).Find((Character o) => (o.stageEnemyData == this.bodyMonsterData)) as Monster_1011;
			if (null != this.bodyMonster)
			{
				// 親に追従できるようにする
				Transform headParentTransform = this.bodyMonster.SearchTransform("Root");
				if (null != headParentTransform)
				{
					myTransform.parent = headParentTransform;
					myTransform.localPosition = Vector3.zero;
					myTransform.localRotation = Quaternion.identity;
					myTransform.localScale = Vector3.zero;
				}
			}
		}

		if (null == this.headMonster)
		{
			this.headMonster = Singleton<CharacterManager>.I.GetEnemiesFromGroup(this.GroupID).Find((Character o) => (o.stageEnemyData == this.headMonsterData)) as Monster_1012;
		}
	}
	
	/// <summary>
	/// Status effects only land in mode 1 outside a mode change, the reverse of the body.
	/// </summary>
	public override void Status(StatusData status)
	{
		if (this.StateContext.CurrentState is MonsterStateModeChange)
		{
			return;
		}

		if (this.modeType != 1)
		{
			return;
		}

		base.Status(status);
	}

	/// <summary>
	/// No damage is taken in mode 0 or during a mode change; in mode 1 the base damage handling
	/// applies.
	/// </summary>
	public override int Damage(DamageData damage)
	{
		if (this.StateContext.CurrentState is MonsterStateModeChange)
		{
			return 0;
		}
		
		if (this.modeType == 0)
		{
			return 0;
		}
		
		return base.Damage(damage);
	}

	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);
	}
	
	/// <summary>
	/// Unlike the body and head, there is no same-mode check, so a repeated mode installs its
	/// action again. Returning to mode 0 uses act_11013005 while moveTime is still running and
	/// act_11013007 once it has run out.
	/// </summary>
	public void ModeChange(int mode)
	{
		if (!this.IsOriginal && !this.IsStandalone)
		{
			return;
		}
		
		this.Idle(false);

		string actionName = string.Empty;
		if (mode == 0)	// 本体に戻るモード
		{
			if (0.0f < this.moveTime)
			{
				actionName = "act_11013005";
			}
			else
			{
				actionName = "act_11013007";
			}
		}
		else			// 展開モード
		{
			actionName = "act_11013006";
		}
		
		MonsterStateModeChange state = new MonsterStateModeChange(this);
		// The body's current yaw is passed to the mode change, or the core's own when the body is
		// absent.
		state.Setup(mode, actionName, (null != this.bodyMonster ? this.bodyMonster.myTransform : this.myTransform).rotation.eulerAngles.y);
		this.StateContext.SetState(state, true);
	}

	/// <summary>
	/// Rendering is switched on for every id. For a non-zero id, localPosition is zeroed before
	/// reparenting to EnemyRoot; assigning parent keeps the world position, so the core starts at
	/// the body's Root. Its scale is restored to baseScale and its collision enabled.
	/// </summary>
	public override void OnPreModeChange(int id)
	{
		SetShowRender(true);
		
		if (id != 0)
		{
			myTransform.localPosition = Vector3.zero;
			myTransform.parent = Singleton<CharacterManager>.I.EnemyRoot.transform;
			myTransform.localScale = Vector3.one * baseScale;
			
			characterController.enabled = true;
		}
	}

	public override void OnModeChange(int id)
	{
		this.modeType = id;
		if (null != this.actionTypeParameter)
		{
			this.actionTypeParameter.Value = this.modeType;
		}
		
		if (id == 0)
		{
			// 本体の親に追従する
			if (null != this.bodyMonster)
			{
				Transform parentTransform = this.bodyMonster.SearchTransform("Root");
				if (null != parentTransform)
				{
					myTransform.parent = parentTransform;
					myTransform.localPosition = Vector3.zero;
					myTransform.localRotation = Quaternion.identity;
					myTransform.localScale = Vector3.zero;
				}
			}
		
			// While carried the core is hidden, unhittable and untargetable. The body and head are
			// then told to go to mode 0, and the body's return refills its HP.
			characterController.enabled = false;
			SetShowRender(false);
			SetHitMode(false);
			HideHpBar();
			IsTargetable = false;
			
			if (null != this.bodyMonster)
			{
				this.bodyMonster.ModeChange(id);
			}

			if (null != this.headMonster)
			{
				this.headMonster.ModeChange(id);
			}
		}
		else
		{
			// Each release restarts the timer at its full 30 seconds.
			this.moveTime = Monster_1013.MaxMoveTime;
			
			// 行動チェック
			if (this.IsOriginal || this.IsStandalone)
			{
				// 行動中止
				SetStatusList(Stun(new AttackTable.HitData()));
			}
			
			SetHitMode(true);
			IsTargetable = true;
			
			// Clears any return request left from the previous release.
			if (null != this.isReturnBodyParameter)
			{
				this.isReturnBodyParameter.Value = false;
			}
		}
	}

	/// <summary>
	/// Gives the body as the target for the OnwerHandling-free lookups: FindBody sets the
	/// controller's target mode to OwnerHandling before it rethinks.
	/// </summary>
	public override StageObject GetHandlingTargetObject()
	{
		return this.bodyMonster;
	}

	/// <summary>
	/// FindBody and FindEnemy drop the current target, switch the controller's target mode and make
	/// it think at once, aiming at the body or at the nearest enemy.
	/// </summary>
	public void FindBody()
	{
		this.LostTarget();
		this.controller.targetMode = ControllerBase.TargetMode.OwnerHandling;
		this.controller.Thinking();
	}
	
	public void FindEnemy()
	{
		this.LostTarget();
		this.controller.targetMode = ControllerBase.TargetMode.NearEnemy;
		this.controller.Thinking();
	}

	public override bool IsShowNameBossAppear()
	{
		return false;
	}
}
