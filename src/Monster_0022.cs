/*
 * Gives a two-mode enemy a final skill, but only its original or standalone instance reacts to
 * Death. On other instances, Death does nothing and the flag never rises. On the first death, the
 * enemy goes idle, raises isLastSkill, tells the AI through IsLastAttack and casts a mode-specific
 * skill; until an action ends and OnActionEnd calls base.Death, Status, Damage, Death and
 * ModeChange are refused. Mode 0 doubles the sensor radius, skips position updates and uses the
 * second variant of each motion. No items are dropped and no kill is recorded here.
 */
using UnityEngine;


/// <summary>
/// 悪魔：ラストアタックを覚えている人
/// </summary>
public class Monster_0022 : LowMonster
{
	/// <summary>
	/// Filled by Start or, after regeneration, by Update; a null attackModeParameter is what
	/// triggers that relink.
	/// </summary>
	private AISystem.IntParameter		attackModeParameter;
	private int							attackMode;
	private AISystem.BoolParameter		isLastSkillParameter;
	private bool						isLastSkill;

	public Monster_0022()
	{
	}

	//-------------------------------------------------------
	// Awake.
	//-------------------------------------------------------
	protected override void Awake()
	{
		base.Awake();
	}

	//-------------------------------------------------------
	// Start.
	//-------------------------------------------------------
	protected override void Start()
	{
		base.Start();
		
		EnemyAIController EnemyController = controller as EnemyAIController;
		if ( null != EnemyController
			&& null != EnemyController.aiRuntimeController )
		{
			attackModeParameter = EnemyController.aiRuntimeController.controller.GetParameter("AttackMode") as AISystem.IntParameter;
			if ( null != attackModeParameter )
			{
				attackModeParameter.Value = attackMode;
			}

			isLastSkillParameter = EnemyController.aiRuntimeController.controller.GetParameter("IsLastAttack") as AISystem.BoolParameter;
			if ( null != isLastSkillParameter )
			{
				isLastSkillParameter.Value = isLastSkill;
			}
		}
		// Routes the initial mode through OnModeChange so one code path keeps the field and the
		// parameter in step.
		OnModeChange( attackMode );

		Idle(false);
	}
	
	//-------------------------------------------------------
	// Update.
	//-------------------------------------------------------
	protected override void Update()
	{
		base.Update();
		
		EnemyAIController EnemyController = controller as EnemyAIController;
		if ( null != EnemyController
			&& null != EnemyController.aiRuntimeController
			&& null == attackModeParameter )
		{
			// 再生成時
			isLastSkill = false;

			// The flag was cleared just above, so the AI of a regenerated enemy starts with
			// IsLastAttack false.
			attackModeParameter = EnemyController.aiRuntimeController.controller.GetParameter("AttackMode") as AISystem.IntParameter;
			if ( null != attackModeParameter )
			{
				attackModeParameter.Value = attackMode;
			}

			isLastSkillParameter = EnemyController.aiRuntimeController.controller.GetParameter("IsLastAttack") as AISystem.BoolParameter;
			if ( null != isLastSkillParameter )
			{
				isLastSkillParameter.Value = isLastSkill;
			}

			SetHitMode(true);

			Idle(false);
		}
	}

	//-------------------------------------------------------
	// 視界を返す.
	//-------------------------------------------------------
	public override float GetSensorRadius()
	{
		float radius = base.GetSensorRadius();
		// For example, a base radius of 12 becomes 24 in mode 0.
		if ( 0 == attackMode )
		{
			radius *= 2.0f;
		}
		return radius;
	}

	//--------------------------------------------------------------------------
	public override void Status( StatusData status )
	{
		// ラストスキルの再生時はやられないとする
		if ( isLastSkill )
		{
			return;
		}
		base.Status( status );
	}
	
	//--------------------------------------------------------------------------
	public override int Damage( DamageData damage )
	{
		// ラストスキルの再生時はやられないとする
		if ( isLastSkill )
		{
			return 0;
		}
		return base.Damage( damage );
	}
	
	//-------------------------------------------------------
	public override void Death()
	{
		// 元狩りではないので動かなくする
		if ( !IsOriginal
			&& !IsStandalone )
		{
			// This check comes before the flag test, so on other instances Death leaves
			// isLastSkill false and Status and Damage keep applying.
			return;
		}

		// ラストスキルの再生時はやられないとする
		if ( isLastSkill )
		{
			return;
		}

		Idle(false);

		// Raised after Idle; from here the guards in Status, Damage, Death and ModeChange all take
		// effect.
		isLastSkill = true;
		
		if ( null != isLastSkillParameter )
		{
			isLastSkillParameter.Value = isLastSkill;
		}
		// ラストスキル
		if ( 0 == attackMode )
		{
			// Mode 0 uses 10021103; all other modes use 10021102.
			Skill(10021103);
		}
		else
		{
			Skill(10021102);
		}
	}
	
	//-------------------------------------------------------
	public override void OnActionEnd( ActionSkillTable.Data skill )
	{
		base.OnActionEnd( skill );
		
		// Called on every action end, for every instance.
		SetHitMode( true );

		// 元狩りではないので死なない
		if ( IsOriginal
			|| IsStandalone )
		{
			// Only an original or standalone instance with the flag raised finishes dying; the
			// override is bypassed because its flag check would return early.
			if ( isLastSkill )
			{
				// ラストスキルが使われたら死ぬ
				base.Death();
			}
		}
	}

	//--------------------------------------------------------------------------
	public override void UpdatePosition()
	{
		// In mode 0 the base position update never runs.
		if ( 0 == attackMode )
		{
			return;
		}
		
		// スキル発動
		base.UpdatePosition();
	}

	//--------------------------------------------------------------------------
	public void ModeChange()
	{
		// Mode changes are refused once the final skill has started.
		if ( isLastSkill )
		{
			return;
		}

		MonsterStateModeChange state = new MonsterStateModeChange( this );
		// Installs a mode-change state for mode 1 on StateContext, replacing the current state.
		state.Setup( 1, "act_10021035", 0.0f );
		StateContext.SetState( state );
	}

	//--------------------------------------------------------------------------
	public override void OnModeChange( int id )
	{
		attackMode = id;
		if ( null != attackModeParameter )
		{
			attackModeParameter.Value = attackMode;
		}
	}

	//--------------------------------------------------------------------------
	public override void PlayMotionIdle()
	{
		// 0 selects Wait2 and any other mode Wait; Damage, WaitStun and Die follow the same rule
		// with their 2 variants.
		currentAnimationName = GetMotionName( (0==attackMode) ? Refer.EnemyAnimationType.Wait2 : Refer.EnemyAnimationType.Wait );
		Motion.CrossFade(animation,currentAnimationName, -1.0f);
	}

	//--------------------------------------------------------------------------
	public override void PlayMotionDamage()
	{
		currentAnimationName = GetMotionName( (0==attackMode) ? Refer.EnemyAnimationType.Damage2 : Refer.EnemyAnimationType.Damage );
		// Uses animation.CrossFade directly rather than Motion.CrossFade with -1.0f like its
		// siblings.
		animation.CrossFade(currentAnimationName);
	}

	//--------------------------------------------------------------------------
	public override void PlayMotionIdleStun()
	{
		currentAnimationName = GetMotionName( (0==attackMode) ? Refer.EnemyAnimationType.WaitStun2 : Refer.EnemyAnimationType.WaitStun );
		Motion.CrossFade(animation,currentAnimationName, -1.0f);
	}


	//--------------------------------------------------------------------------
	public override void PlayMotionDie()
	{
		currentAnimationName = GetMotionName( (0==attackMode) ? Refer.EnemyAnimationType.Die2 : Refer.EnemyAnimationType.Die );
		Motion.CrossFade(animation,currentAnimationName, -1.0f);
	}
};
