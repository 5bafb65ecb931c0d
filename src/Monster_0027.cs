/*
 * Makes an enemy that jumps sideways, turns toward its target and can spin. SwitchRotate picks an
 * accelerating, steady or slowing spin, and UpdateRotation reads rotateCase each frame;
 * OnActionEnd sets it back to 0 so the base rotation resumes after every action. The enemy cannot
 * be pushed or knocked back, uses its idle motion to walk and run, and cannot be attracted while
 * either of its jump skills is active. Faint from a status hit counts only from axe wielders.
 */
using UnityEngine;

/// <summary>
/// キラービー：アリばち
/// </summary>
public class Monster_0027 : LowMonster
{
	// AIコントロール
	private EnemyAIController aiController;

	/// <summary>
	/// The last vector to the target measured by MoveJamp; LookToTarget uses its own local instead.
	/// </summary>
	private Vector3 toTargetDir = Vector3.zero;
	private float checkCross = 0;
	int rotateCase = 0;
	/// <summary>
	/// Spin speed in degrees per frame. It grows in case 1, holds in case 2 and shrinks in case 3,
	/// and it is zeroed only by InitAngulerVel or on entering case 4.
	/// </summary>
	float angulerVel = 0;
	int rotateSlowDown = 150;	//speed down factor
									//For widen rotation loadout(3), typical value is random 60 ~ 150
									//If this becomes smaller, monster looks to target fast and stop!!
									//So set the random

	//--------------------------------------------------------------------------
	public override bool IsAttractEnabled
	{
		get {
			// 引き寄せられ中はスルー
			int actSkillId = GetCurrentSkillId();
			// A negative id means no skill is running, so attraction is allowed.
			if ( actSkillId < 0 )
			{
				// スキル中ではないので引き寄せられる
				return true;
			}
			// During a skill, attraction is refused only for enemy skill slots 0 and 4, the two
			// jumps that MoveJamp starts.
			return (actSkillId != GetEnemySkillId( 0 ))
				&& (actSkillId != GetEnemySkillId( 4 ));
		}
	}

	public Monster_0027()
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

		aiController = controller as EnemyAIController;
	}

	//-------------------------------------------------------
	// Update.
	//-------------------------------------------------------
	protected override void Update()
	{
		base.Update();
		
		// Retried each frame until controller is an EnemyAIController; the first success also
		// sends the enemy idle.
		if ( null == aiController )
		{
			aiController = controller as EnemyAIController;
			if ( null != aiController )
			{
				Idle(false);
			}
		}
	}

	//--------------------------------------------------------------------------
	/// 上下に動くジャンプ.
	//--------------------------------------------------------------------------
	protected void MoveJamp(bool isPop)
	{
		if ( null == TargetObject )
		{
			return;
		}

		// isPop selects enemy skill slot 4, otherwise slot 0; an invalid id abandons the jump
		// before any state is built.
		int skillId = GetEnemySkillId( isPop ? 4 : 0 );
		if ( !IsValidSkill( skillId ) )
		{
			return;
		}

		CharacterStateAction state = new CharacterStateAction(this);
		state.Setup( skillId );

		toTargetDir = TargetObject.myTransform.position - myTransform.position;
		
		// Within 3 units, the side is a coin flip between +45 and -45 degrees about Y.
		if(3f >= toTargetDir.magnitude)
		{
			//If target is too close, decide randomly
			if ( Random.Range (0f, 1f) >= 0.5f )
			{
				state.moveRotation = Quaternion.Euler( 0.0f, 45.0f, 0.0f );
			}
			else
			{
				state.moveRotation = Quaternion.Euler( 0.0f, -45.0f, 0.0f );
			}
		}
		else
		{
			//If not, make sure monster does jump to veer from target
			checkCross = Vector3.Cross(myTransform.forward, toTargetDir).y;

			// The Y of the cross product of forward and toTarget picks the side. Facing (0,0,1)
			// with the target at (5,0,0) gives 5, so the jump turns +45. A negative Y gives -45,
			// and exactly 0, with the target straight ahead or behind, also gives +45.
			if(checkCross >= 0)
			{
				state.moveRotation = Quaternion.Euler( 0.0f, 45.0f, 0.0f );
			}	
			else
			{
				state.moveRotation = Quaternion.Euler( 0.0f, -45.0f, 0.0f );
			}
		}

		StateContext.SetState( state );
	}
	
	//--------------------------------------------------------------------------
	/// ターゲットへ向く.
	//--------------------------------------------------------------------------
	public void LookToTarget()
	{
		if ( null == TargetObject )
		{
			return;
		}

		Vector3 toTargetDir = TargetObject.myTransform.position - myTransform.position;
		CharacterStateRotate state = new CharacterStateRotate( this );
		state.TargetRotate = Util.LookRotation( toTargetDir );
		// The rotate state stops once the enemy faces the target, within a margin of 10.
		state.IsStopWhenLookToTarget = true;
		state.Margin = 10.0f;
		StateContext.SetState( state );
	}

	//--------------------------------------------------------------------------
	public void SwitchRotate(int rotateId)
	{
		rotateCase = rotateId;

		if ( 3 == rotateCase ) {
			// The int Random.Range excludes 150, so this value runs from 60 to 149 and is drawn
			// once per switch into case 3.
			rotateSlowDown = Random.Range (60, 150); //calculate once
		}
	}
	
	//--------------------------------------------------------------------------
	public void InitAngulerVel()
	{
		// angulerVel survives action ends, so this is how the next spin is started from zero.
		angulerVel = 0;
	}

	//--------------------------------------------------------------------------
	protected override void UpdateRotation()
	{
		float deltaTime = TimeManager.I.DeltaTime3D;
		
		switch ( rotateCase ) {
			
		// Each frame adds 60 × deltaTime, e.g. +1 at 60 fps, and the enemy turns by the whole
		// accumulated value, so after one second it turns 60 degrees per frame.
		case 1:
			//angulerVel cumulative speed
			angulerVel += deltaTime*60;

			//Do rotation
			Vector3 vec_1 = new Vector3(0,angulerVel,0); 
			myTransform.Rotate(vec_1); 
			break;

		case 2:
			//angulerVel maintains previous speed, already value is set in case 1

			//Do rotation
			Vector3 vec_2 = new Vector3(0,angulerVel,0); 
			myTransform.Rotate(vec_2); 
			break;

		case 3:
			//angulerVel slow down speed
			angulerVel -= deltaTime*rotateSlowDown;

			//Do rotation
			Vector3 vec_3 = new Vector3(0,angulerVel,0); 
			myTransform.Rotate(vec_3); 

			//There is point speed under zero, have to change the case
			if(angulerVel < 0)
			{
				// Dropping below zero ends the spin. For example, starting from 60 with
				// rotateSlowDown 120 at 60 fps, the speed falls by 2 per frame and goes negative
				// on frame 31.
				rotateCase = 4;
				angulerVel = 0;
			}
			break;

		// Case 4 applies no rotation at all, so the enemy keeps the facing where the spin ended
		// until rotateCase changes.
		case 4:
			break;

		case 0:
		default:
			base.UpdateRotation();
			break;
		}
	}

	//--------------------------------------------------------------------------
	public void MoveToTargetOnAction(float time)
	{
		SetMoveToTargetTimeAction (time);
	}
	
	//-------------------------------------------------------
	public override void OnActionEnd( ActionSkillTable.Data skill )
	{
		// Every action end hands rotation back to base.UpdateRotation; angulerVel keeps its value.
		rotateCase = 0;
		base.OnActionEnd( skill );
	}

	//--------------------------------------------------------------------------
	public override void Status( StatusData status )
	{
		// 行動系の遅延が無い場合のみのフラッシュをさせなくする
		if ( (null == GetStatus( Refer.Status.Freeze ))
			&& (null == GetStatus( Refer.Status.DevilFreeze ))
			&& (null == GetStatus( Refer.Status.Shock ))
			&& (null == GetStatus( Refer.Status.Sleep ))
			&& (null == GetStatus( Refer.Status.Stun )) )
		{
			// Reached only when none of the five listed statuses is active; an attacker that is
			// not a Character leaves FaintGain untouched.
			Character status_owner = status.Attacker as Character;
			if ( null != status_owner )
			{
				if ( status_owner.EquipWeapon != null) {
					// An axe sets FaintGain to this enemy's faint block value; any other weapon,
					// or no weapon, sets it to 0.
					if (status_owner.EquipWeapon.type == Refer.WeaponType.Axe) {
						status.FaintGain = defence.StatusAilmentsBlock.faint;
					}
					else {
						status.FaintGain = 0;
					}
				}
				else {
					status.FaintGain = 0;
				}
			}
		}
		base.Status( status );
	}

	//--------------------------------------------------------------------------
	/// 動かせるか.
	//--------------------------------------------------------------------------
	public override bool IsEnablePush()
	{
		// Never pushed, and IsKnockBackMove below refuses knockback movement as well.
		return false;
	}
	
	//--------------------------------------------------------------------------
	protected override bool IsKnockBackMove()
	{
		return false;
	}
	
	//--------------------------------------------------------------------------
	public override void PlayMotionWalk()
	{
		// Walking, like running below, plays the idle motion.
		PlayMotionIdle();
	}
	
	//--------------------------------------------------------------------------
	public override void PlayMotionRun()
	{
		// 歩きアニメーションで走る
		PlayMotionIdle();
	}
};
