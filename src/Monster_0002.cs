/*
 * Picks motions for this creature, with a drop mode switched by SetDropFlag. While the drop flag
 * is set, idle, walk and run all play one fixed clip instead of the motion table entry, and damage
 * motions are skipped. Every motion change is applied only when the clip exists on the animation
 * component.
 */
using UnityEngine;

public class Monster_0002 : LowMonster
{
	/// <summary>
	/// Changed only through SetDropFlag; while true, the movement motions use the fixed drop clip
	/// and the damage motion is suppressed.
	/// </summary>
	private bool isDropping = false;

	public override void PlayMotionIdle()
	{
		string name = string.Empty;
		if( isDropping == true )
		{
			name = "anm_10002103_l";
		}
		else
		{
			name = GetMotionName( LowMonster.MotionType.Idle );
		}
		// If the clip is missing, nothing is played and currentAnimationName keeps its previous
		// value.
		if( animation.GetClip( name ) != null )
		{
			currentAnimationName = name;
			Motion.CrossFade( animation, currentAnimationName, -1.0f );
		}
	}

	public override void PlayMotionWalk()
	{
		string name = string.Empty;
		if( isDropping == true )
		{
			name = "anm_10002103_l";
		}
		else
		{
			name = GetMotionName( LowMonster.MotionType.Walk );
		}
		if( animation.GetClip( name ) != null )
		{
			currentAnimationName = name;
			Motion.CrossFade( animation, currentAnimationName, -1.0f );
		}
	}

	public override void PlayMotionRun()
	{
		string name = string.Empty;
		if( isDropping == true )
		{
			name = "anm_10002103_l";
		}
		else
		{
			// Running uses the Walk entry, so outside the drop, run and walk show the same clip.
			name = GetMotionName( LowMonster.MotionType.Walk );
		}
		if( animation.GetClip( name ) != null )
		{
			currentAnimationName = name;
			Motion.CrossFade( animation, currentAnimationName, -1.0f );
		}
	}

	public override void PlayMotionDamage()
	{
		// During the drop no damage motion is played, so the drop clip is not replaced.
		if( isDropping == false )
		{
			base.PlayMotionDamage();
		}
	}

	public override void PlayWalkStealthily( bool isRight )
	{
		base.PlayWalkStealthily( isRight );
		string name = isRight ? "anm_10002012_right" : "anm_10002012_left";
		if( animation.GetClip( name ) != null )
		{
			currentAnimationName = name;
			Motion.CrossFade( animation, currentAnimationName, -1.0f );
		}
	}

	void SetDropFlag( bool flag )
	{
		isDropping = flag;

		// Dropping makes the creature untargetable and moves it to the CharacterIgnore layer;
		// clearing the flag restores targeting and the Monster layer.
		if( flag == true )
		{
			this.IsTargetable = false;
			gameObject.layer = LayerMask.NameToLayer("CharacterIgnore");
		}
		else
		{
			this.IsTargetable = true;
			gameObject.layer = LayerMask.NameToLayer("Monster");
		}
	}

	// 振り向き追加
	private void SetStateCautionIdle()
	{
		this.StateContext.SetState( new MonsterStateCautionIdle( this, 1.5f, 2.0f, 1.0f, true ) );
	}

	public override void Death()
	{
		base.Death();
		// The death sound plays after the base death handling.
		Singleton<SoundManager>.I.Play( SoundManager.SE.HoshiTanukiDeath, false );
	}
};
