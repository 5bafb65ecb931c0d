/*
 * Gives a two-mode enemy a mode-specific final skill on its first death, during which Status,
 * Damage, Death and ModeChange are refused until OnActionEnd calls base.Death. attackMode and
 * isLastSkill are mirrored into the AI parameters AttackMode and IsLastAttack whenever they
 * change. Mode 0 doubles the sensor radius, skips the base position update and picks the second
 * variant of each motion.
 */
using UnityEngine;


/// <summary>
/// 身代わり：ラストアタックを覚えている人
/// </summary>
public class Monster_0021 : LowMonster
{
	/// <summary>
	/// Cached AI parameter handles; a null attackModeParameter is how Update detects that the AI
	/// still needs linking.
	/// </summary>
	private AISystem.IntParameter		attackModeParameter;
	private int							attackMode;
	private AISystem.BoolParameter		isLastSkillParameter;
	private bool						isLastSkill;

	public Monster_0021()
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
			// Looked up by name and cast; a missing or differently typed parameter leaves the
			// field null, and every write checks for that.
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
		// Sends the current mode through OnModeChange so the field and the parameter agree from
		// the start.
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

			// isLastSkill has just been cleared, so the IsLastAttack write below sends false to
			// the regenerated enemy's AI.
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
		// Mode 0 doubles the base radius, e.g. 8 becomes 16; other modes keep it.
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
		// ラストスキルの再生時はやられないとする
		if ( isLastSkill )
		{
			return;
		}
		// Raised before the drop so repeat Death calls cannot drop items again. Instances that
		// return below keep the flag and stay immune to Status and Damage.
		isLastSkill = true;

		// アイテムをドロップ
		DropItems( items.ToArray() );

		DeathEnemyRecode();

		// 元狩りではないので動かなくする
		if ( !IsOriginal
			&& !IsStandalone )
		{
			return;
		}

		Idle( false );

		// The AI learns of the final skill only on the path that actually casts it.
		if ( null != isLastSkillParameter )
		{
			isLastSkillParameter.Value = isLastSkill;
		}
		// ラストスキル
		if ( 0 == attackMode )
		{
			// Mode 0 casts 10021103; every other mode casts 10021102.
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
		
		// Runs after every action end, not only after the final one.
		SetHitMode( true );

		if ( isLastSkill )
		{
			// ラストスキルが使われたら死ぬ
			base.Death();
		}
	}

	//--------------------------------------------------------------------------
	public override void UpdatePosition()
	{
		// Mode 0 returns before the base position update runs.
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
		// Refused once the final skill has begun, so the mode stays fixed from then on.
		if ( isLastSkill )
		{
			return;
		}

		MonsterStateModeChange state = new MonsterStateModeChange( this );
		state.Setup( 1, "act_10021035", 0.0f );
		StateContext.SetState( state );
	}

	//--------------------------------------------------------------------------
	public override void OnModeChange( int id )
	{
		// This is the only place attackMode changes; the AI parameter follows at once when it is
		// linked.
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
		// test with their own 2 variants.
		currentAnimationName = GetMotionName( (0==attackMode) ? Refer.EnemyAnimationType.Wait2 : Refer.EnemyAnimationType.Wait );
		Motion.CrossFade(animation,currentAnimationName, -1.0f);
	}

	//--------------------------------------------------------------------------
	public override void PlayMotionDamage()
	{
		currentAnimationName = GetMotionName( (0==attackMode) ? Refer.EnemyAnimationType.Damage2 : Refer.EnemyAnimationType.Damage );
		// Fades with animation.CrossFade directly, unlike the sibling methods, which go through
		// Motion.CrossFade with -1.0f.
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
