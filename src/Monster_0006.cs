/*
 * Runs a creature that flees, steps backward and can collapse and revive through
 * CharacterStateBreakAndResurrection. EvaluateDamageData records the attacker's position so Escape
 * has a direction even without a target. While collapsed, knock-back is refused, every hit lands,
 * the weak point is raised by 0.5 and the Damage2 motion is not forced. The weak-point transform
 * is always the root transform.
 */
using UnityEngine;

//! ボーンソルジャー
public class Monster_0006 : LowMonster
{
	CharacterStateAction stepState = null;
	Vector3 LastDamagePosition;

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
	}

	protected virtual CharacterStateMoveToTargetPaths Escape()
	{
		// An escape already under way is returned as it is, without a new path.
		if( this.StateContext.CurrentState is CharacterStateMoveToTargetPaths )
		{
			return this.StateContext.CurrentState as CharacterStateMoveToTargetPaths;
		}
		CharacterStateMoveToTargetPaths state = new CharacterStateMoveToTargetPaths( this );
		Vector3 dest = Vector3.zero;
		if( null == TargetObject )
		{
			float dsize = Vector3.Distance( LastDamagePosition, myTransform.position );
			if( 8.0f < dsize )
			{
				dsize = 8.0f;
			}
			// The destination mirrors the threat through the creature, capped at 8 units. A threat
			// 3 units east gives a point 3 units west, and a threat 12 units away gives 8 units.
			// Before any hit, LastDamagePosition is Vector3.zero.
			dest = myTransform.position - ( LastDamagePosition - myTransform.position ).normalized * dsize;
		}
		else
		{
			float dsize = Vector3.Distance( TargetObject.myTransform.position, myTransform.position );
			if( 8.0f < dsize )
			{
				dsize = 8.0f;
			}
			dest = myTransform.position - ( TargetObject.myTransform.position - myTransform.position ).normalized * dsize;
		}
		// 途中に壁があった場合はとりあえずそこまでにしてみるか
		Vector3 diff = dest - myTransform.position;
		Ray r = new Ray( myTransform.position, diff );
		RaycastHit hit;
		// The path is cut short at the first collider the ray meets.
		if( Physics.Raycast( r, out hit, diff.magnitude ) )
		{
			dest = hit.point;
		}
		state.paths.Add( dest );
		state.onComplete = delegate()
		{
			// The creature idles when the path is finished.
			Idle();
		};
		this.StateContext.SetState( state );
		return state;
	}

	protected virtual CharacterStateBreakAndResurrection Break()
	{
		if( this.StateContext.CurrentState is CharacterStateBreakAndResurrection )
		{
			return this.StateContext.CurrentState as CharacterStateBreakAndResurrection;
		}
		// The sound plays only when the creature enters the collapse, not when it is already
		// collapsed.
		Singleton<SoundManager>.I.Play( SoundManager.SE.bone, false );
		CharacterStateBreakAndResurrection state = new CharacterStateBreakAndResurrection( this );
		this.StateContext.SetState( state );
		return state;
	}

	protected void Resurrection()
	{
		// Does nothing unless the creature is collapsed.
		if( this.StateContext.CurrentState is CharacterStateBreakAndResurrection )
		{
			( this.StateContext.CurrentState as CharacterStateBreakAndResurrection ).Resurrection();
		}
	}

	//! ステップ処理
	private void Step()
	{
		stepState = PlayActionPath("act_10006010", Character.ActingActionMode.Normal, false);
	}

	//! ステップスタート
	private void StartStep()
	{
		if( stepState == null )
		{
			return;
		}
		// Steps backward at speed 6.
		stepState.moveRotation = Quaternion.Euler( 0, 180, 0 );
        stepState.moveSpeed = 6.0f;
	}

	//! ステップ終了
	private void EndStep()
	{
		if( stepState == null )
		{
			return;
		}
		stepState.moveSpeed = 0.0f;
	}

	protected override int EvaluateDamageData( DamageData damage )
	{
		LastDamagePosition = damage.AttackerPosition;
		return base.EvaluateDamageData( damage );
	}

	public override void PlayMotionDamage()
	{
		// The base damage motion plays first, then is replaced by Damage2 unless the creature is
		// collapsed.
		base.PlayMotionDamage();
		if( this.StateContext.CurrentState is CharacterStateBreakAndResurrection )
		{
			return;
		}
		currentAnimationName = GetMotionName( LowMonster.MotionType.Damage2 );
		animation.CrossFade( currentAnimationName );
	}

	protected override bool CanKnockBack()
	{
		if( this.StateContext.CurrentState is CharacterStateBreakAndResurrection )
		{
			return false;
		}
		return base.CanKnockBack();
	}

	public override void PlayMotionRun()
	{
		// Running plays the Walk clip, at a fixed speed of 4 times MoveSpeedCoefficient.
		currentAnimationName = GetMotionName( MotionType.Walk );
		Motion.CrossFade( animation, currentAnimationName, -1.0f );
	}

	public override float GetRunSpeed()
	{
		return 4.0f * MoveSpeedCoefficient;
	}

	public override Vector3 GetWeakPointPosition( StageObject attacker )
	{
		if( this.StateContext.CurrentState is CharacterStateBreakAndResurrection )
		{
			return base.GetWeakPointPosition( attacker ) + Vector3.up * 0.5f;
		}
		return base.GetWeakPointPosition( attacker );
	}
	protected override bool IsDamageHit( AttackCollision ac )
	{
		if( this.StateContext.CurrentState is CharacterStateBreakAndResurrection )
		{
			return true;
		}
		return base.IsDamageHit( ac );
	}
	public override Transform GetWeakPointTransform( StageObject attacker )
	{
		return myTransform;
	}
};
