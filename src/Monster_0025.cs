/*
 * Gives a two-mode enemy a final skill that only its original or standalone instance casts on its
 * first death. The enemy then dies through base.Death when an action ends. While the skill runs,
 * isLastSkill blocks Status, Damage, Death and ModeChange, and other instances ignore Death
 * entirely. attackMode and isLastSkill are mirrored into the AI parameters AttackMode and
 * IsLastAttack. Mode 0 doubles the sensor radius, skips the base position update and selects the
 * second variant of each motion.
 */
using UnityEngine;


/// <summary>
/// 分霊1:ラストアタックを覚えている人
/// </summary>
public class Monster_0025 : LowMonster
{
	private AISystem.IntParameter		attackModeParameter;
	private int							attackMode;
	private AISystem.BoolParameter		isLastSkillParameter;
	private bool						isLastSkill;

	public Monster_0025()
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
			// Looked up by name; if the AI lacks AttackMode or it is not an IntParameter, the
			// field stays null and every later write is skipped.
			attackModeParameter = EnemyController.aiRuntimeController.controller.GetParameter("AttackMode") as AISystem.IntParameter;
			if( null != attackModeParameter )
			{
				attackModeParameter.Value = attackMode;
			}

			isLastSkillParameter = EnemyController.aiRuntimeController.controller.GetParameter("IsLastAttack") as AISystem.BoolParameter;
			if ( null != isLastSkillParameter )
			{
				isLastSkillParameter.Value = isLastSkill;
			}
		}
		// Sends the field's current mode through OnModeChange so the AI and the field match before
		// the first Idle.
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
			
			// The flag was cleared just above, so the IsLastAttack write below reports false for
			// the regenerated enemy.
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
		// Mode 0 doubles the radius, e.g. 6 becomes 12.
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
			// Other instances leave Death without raising the flag, so they keep taking Status and
			// Damage.
			return;
		}

		// ラストスキルの再生時はやられないとする
		if ( isLastSkill )
		{
			return;
		}

		Idle(false);

		// ラストスキル
		if ( 0 == attackMode )
		{
			// Mode 0 uses 10021103 and any other mode uses 10021102.
			Skill(10021103);
		}
		else
		{
			Skill(10021102);
		}
		// Raised only after Skill returns, so anything run inside that call still sees isLastSkill
		// as false; afterwards the guards and OnActionEnd see it set.
		isLastSkill = true;
		
		if ( null != isLastSkillParameter )
		{
			isLastSkillParameter.Value = isLastSkill;
		}
	}
	
	//-------------------------------------------------------
	public override void OnActionEnd( ActionSkillTable.Data skill )
	{
		base.OnActionEnd( skill );
		
		// Runs on every action end, whether or not it is the final one.
		SetHitMode( true );

		// 元狩りではないので死なない
		if ( IsOriginal
			|| IsStandalone )
		{
			// base.Death is called instead of the override, whose own flag check would return at
			// once.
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
		// In mode 0 no base position update happens.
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
		if ( isLastSkill )
		{
			// No mode change is allowed once the final skill has begun.
			return;
		}

		MonsterStateModeChange state = new MonsterStateModeChange( this );
		state.Setup( 1, "act_10021035", 0.0f );
		StateContext.SetState( state );
	}

	//--------------------------------------------------------------------------
	public override void OnModeChange( int id )
	{
		// attackMode is written only here; the AI parameter follows whenever it is linked.
		attackMode = id;
		if ( null != attackModeParameter )
		{
			attackModeParameter.Value = attackMode;
		}
	}

	//--------------------------------------------------------------------------
	public override void PlayMotionIdle()
	{
		// 0 picks Wait2 and other modes pick Wait; the damage, stun and die motions use the same
		// test.
		currentAnimationName = GetMotionName( (0==attackMode) ? Refer.EnemyAnimationType.Wait2 : Refer.EnemyAnimationType.Wait );
		Motion.CrossFade(animation,currentAnimationName, -1.0f);
	}

	//--------------------------------------------------------------------------
	public override void PlayMotionDamage()
	{
		currentAnimationName = GetMotionName( (0==attackMode) ? Refer.EnemyAnimationType.Damage2 : Refer.EnemyAnimationType.Damage );
		// Damage fades through animation.CrossFade instead of Motion.CrossFade.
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
