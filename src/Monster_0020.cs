/*
 * Gives an enemy a final skill cast on its first death, during which Status, Damage and Death are
 * ignored. Death raises isLastSkill, drops items and records the kill. The original or standalone
 * instance then goes idle and casts the skill, and OnActionEnd turns the raised flag into a real
 * base.Death. Targeting can switch between nearest enemy, nearest friend at twice the sensor
 * radius, and maximum hate.
 */
using UnityEngine;

using System.Collections.Generic;

/// <summary>
/// ラストアタックを覚えている人
/// </summary>
public class Monster_0020 : LowMonster
{
	private AIRuntimeController aiRuntimeController;

	/// <summary>
	/// Base radius is captured once in Start; sensorRadius holds the radius in use, which is either
	/// this value or twice it.
	/// </summary>
	private float sensorRadiusOrg;
	private float sensorRadius;
	private bool isLastSkill;

	public Monster_0020()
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
		
		// ターゲットモードを近くの敵に
		controller.targetMode = ControllerBase.TargetMode.NearEnemy;

		EnemyAIController EnemyController = controller as EnemyAIController;
		if ( null != EnemyController
			&& null != EnemyController.aiRuntimeController )
		{
			aiRuntimeController = EnemyController.aiRuntimeController;
		}

		// Uses base.GetSensorRadius because the override would return the sensorRadius field,
		// which is still zero at this point.
		sensorRadiusOrg = sensorRadius = base.GetSensorRadius();
	}

	//-------------------------------------------------------
	// Update.
	//-------------------------------------------------------
	protected override void Update()
	{
		base.Update();

		// A null stored reference while the controller already has one marks a regenerated enemy.
		// Storing the reference makes this block run only once, and SetHitMode(true) and
		// Idle(false) are then rerun.
		EnemyAIController EnemyController = controller as EnemyAIController;
		if ( null != EnemyController
			&& null != EnemyController.aiRuntimeController
			&& null == aiRuntimeController )
		{
			// 再生成時
			aiRuntimeController = EnemyController.aiRuntimeController;

			SetHitMode(true);

			Idle(false);
		}
	}

	//-------------------------------------------------------
	// 視界を返す.
	//-------------------------------------------------------
	public override float GetSensorRadius()
	{
		return sensorRadius;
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
	
	//--------------------------------------------------------------------------
	// ターゲットを消す.
	//--------------------------------------------------------------------------
	public void ClearTarget()
	{
		SetTargetObject( null );
	}
	
	//--------------------------------------------------------------------------
	// 友好的なエリアから選択.
	//--------------------------------------------------------------------------
	public void ChangeFriendTarget()
	{
		// Doubles the range, e.g. 10 becomes 20. The field is set before SetupSensorArea, so any
		// GetSensorRadius call during setup already sees it, and Thinking makes the controller
		// choose again under NearFriend.
		sensorRadius = sensorRadiusOrg * 2.0f;
		SetupSensorArea();
		controller.targetMode = ControllerBase.TargetMode.NearFriend;
		controller.Thinking();
	}
	
	//--------------------------------------------------------------------------
	// 敵を選択.
	//--------------------------------------------------------------------------
	public void ChangeEnemyTarget()
	{
		sensorRadius = sensorRadiusOrg;
		SetupSensorArea();
		controller.targetMode = ControllerBase.TargetMode.NearEnemy;
		controller.Thinking();
	}
	
	//--------------------------------------------------------------------------
	// デフォルトの選択.
	//--------------------------------------------------------------------------
	public void ChangeDefaultTarget()
	{
		// Restores the base radius but, unlike the other two switches, does not call Thinking.
		sensorRadius = sensorRadiusOrg;
		SetupSensorArea();
		controller.targetMode = ControllerBase.TargetMode.MaxHate;
	}

	//-------------------------------------------------------
	public override void Death()
	{
		// ラストスキルの再生時はやられないとする
		if ( isLastSkill )
		{
			return;
		}
		// Raised first, so repeat Death calls and any later Status or Damage calls are ignored,
		// even on instances that return early below.
		isLastSkill = true;

		// アイテムをドロップ
		DropItems( items.ToArray() );

		DeathEnemyRecode();

		// 元狩りではないので動かなくする
		if ( !IsOriginal
			&& !IsStandalone )
		{
			// Other instances stop here with the flag still raised, so they skip Idle and the
			// final skill.
			return;
		}

		Idle(false);

		// ラストスキル
		Skill(10020103);
	}
	
	//-------------------------------------------------------
	public override void OnActionEnd( ActionSkillTable.Data skill )
	{
		base.OnActionEnd( skill );
		
		// Calls base.Death directly because this class's Death would return at once on the raised
		// flag.
		if ( isLastSkill )
		{
			// ラストスキルが使われたら死ぬ
			base.Death();
		}
	}

	//--------------------------------------------------------------------------
	// ターゲットの対象を得る.
	//--------------------------------------------------------------------------
	public override List<Character> GetCharactersInsideSensorArea()
	{
		if ( SensorArea == null )
		{
			return new List<Character>();
		}
		// Excludes the owner and every Monster_0020, so no enemy of this type is ever returned.
		return SensorArea.GetCharactersInside( delegate(StageObject owner, StageObject chara) {
				// 自分自身&分身は含まない
				return (owner.gameObject != chara.gameObject)
					&& !(chara is Monster_0020);
			} );
	}
};
