/*
 * Plays a monster's stun in three phases. The start motion runs to its end. The down motion then
 * holds until downTime seconds of 3D delta time have passed. The end motion then plays, and the
 * monster returns through owner.Idle.
 */
using UnityEngine;

/// <summary>
/// 気絶状態
/// </summary>
public class MonsterStateDown : CharacterStateDown
{
	enum DowMode
	{
		DownStart,
		Down,
		DownEnd,
	}



	DowMode			downMode			= DowMode.DownStart;
	float			elapsedTime			= 0.0f;
	float			downTime			= 0.0f;



	public MonsterStateDown(Character p, float dt) : base(p)
	{
		downTime		= dt;
	}



	public float DownTime{get{return downTime;}}



	public override void Start()
	{
		owner.PlayMotionDownStart();
		owner.MoveSpeed		= 0.0f;
		downMode		= DowMode.DownStart;
	}



	public override IState Update()
	{
		switch(downMode)
		{
			case DowMode.DownStart:
				if(Motion.IsPlaying(owner.animation, owner.currentAnimationName) == false) {
					downMode	= DowMode.Down;
					owner.PlayMotionDown();
				}
				break;

			case DowMode.Down:
				elapsedTime += Singleton<TimeManager>.I.DeltaTime3D;
				// The test is strictly greater-than, so with dt 2.0 the end motion begins on the
				// first frame where the running sum goes past 2.0. Time is only counted during
				// this phase.
				if(elapsedTime > downTime)
				{
					downMode	= DowMode.DownEnd;
					owner.PlayMotionDownEnd();
				}
				break;

			case DowMode.DownEnd:
				if(Motion.IsPlaying(owner.animation, owner.currentAnimationName) == false)
				{
					owner.Idle();
				}
				break;
		}

		return this;
	}



	public override void OnExit(IState next_state)
	{
	}
}
