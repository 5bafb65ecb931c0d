using UnityEngine;

/// <summary>
/// 見敵状態
/// </summary>
public class MonsterStateCautionIdle : CharacterState
{
	float			elapsedTime;
	float			idleTime;
	bool			isRight;
	float			speed;
	bool			isRotationSlerp;



	/// <summary>
	/// コンストラクタ.
	/// 見張りor移動 がランダムで選ばれる.
	/// </summary>
	/// <param name='p'>
	/// 対象Character.
	/// </param>
	/// <param name='minIdleTime'>
	/// 行動最小時間.
	/// </param>
	/// <param name='maxIdleTime'>
	/// 行動最大時間.
	/// </param>
	/// <param name='speed'>
	/// 移動速度.(見張時0).
	/// </param>
	/// <param name='isRotationSlerp'>
	/// ターゲット方向へのなめらかな旋回を行うか.
	/// </param>
	public MonsterStateCautionIdle(Character p, float minIdleTime, float maxIdleTime, float speed, bool isRotationSlerp = false) : base(p)
	{
		// Random.Range on floats can return either bound, so the idle time lies in [minIdleTime,
		// maxIdleTime].
		idleTime		= Random.Range(minIdleTime, maxIdleTime);
		this.speed		= speed;
		this.isRotationSlerp	= isRotationSlerp;

		// The int Random.Range excludes 100, so n < 50 is an even 50/50 split. Otherwise isRight
		// keeps its default false and the monster strafes left.
		int		n	= Random.Range(0, 100);
		if(n < 50)
		{
			isRight	= true;
		}
	}

	/// <summary>
	/// コンストラクタ.
	/// 見張りor移動 がランダムで選ばれる.
	/// </summary>
	/// <param name='p'>
	/// 対象Character.
	/// </param>
	/// <param name='minIdleTime'>
	/// 行動最小時間.
	/// </param>
	/// <param name='maxIdleTime'>
	/// 行動最大時間.
	/// </param>
	/// <param name='minOffsetSpeed'>
	/// 最小足し算速度.
	/// </param>
	/// <param name='maxOffsetSpeed'>
	/// 最大足し算速度.
	/// </param>
	/// <param name='isRotationSlerp'>
	/// ターゲット方向へのなめらかな旋回を行うか.
	/// </param>
	public MonsterStateCautionIdle(Character p, float minIdleTime, float maxIdleTime, float minOffsetSpeed, float maxOffsetSpeed, bool isRotationSlerp = false) : base(p)
	{
		idleTime		= Random.Range(minIdleTime, maxIdleTime);
		float	offsetSpeed	= Random.Range(minOffsetSpeed, maxOffsetSpeed);
		float	runSpeed	= owner.GetRunSpeed();
		// Run speed plus a random offset, falling back to plain run speed when the sum is not
		// positive. With run 4: offset -1 gives 3, offset -5 gives -1, so 4 is used.
		speed		= (runSpeed + offsetSpeed) <= 0 ? runSpeed : (runSpeed + offsetSpeed);
		this.isRotationSlerp	= isRotationSlerp;

		int		n	= Random.Range(0, 100);
		if(n < 50)
		{
			isRight	= true;
		}
	}

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name='p'>
	/// 対象Character.
	/// </param>
	/// <param name="idleTime">
	/// 行動時間.
	/// </param>
	/// <param name="speed">
	/// 移動速度.(見張時0).
	/// </param>
	/// <param name='isRotationSlerp'>
	/// ターゲット方向へのなめらかな旋回を行うか.
	/// </param>
	public MonsterStateCautionIdle(Character p, float idleTime, float speed, bool isRight, bool isRotationSlerp) : base(p)
	{
		// Takes every value as given with no randomness, so a state can be rebuilt from another
		// one's properties.
		this.idleTime		= idleTime;
		this.speed		= speed;
		this.isRight		= isRight;
		this.isRotationSlerp	= isRotationSlerp;
	}

	public float			IdleTime{get{return idleTime;}}
	public bool				IsRight{get{return isRight;}}
	public float			Speed{get{return speed;}}
	public bool				IsRotationSlerp{get{return isRotationSlerp;}}



	public override int GetID()
	{
		return (int)eStateID.CautionIdle;
	}



	public override void OnEnter(IState prev_state)
	{
		owner.currentAttack		= null;
		owner.ActingAction		= Character.ActingActionMode.None;
	
		owner.MoveState			= Character.MoveStateType.Stop;
		owner.MoveSpeed			= 0.0f;

		elapsedTime				= 0.0f;
		// Update sets the speed every frame, so the zero here only covers the entry frame.
		owner.PlayWalkStealthily(isRight);
	}



	public override void Start()
	{
	}



	public override IState Update()
	{
		elapsedTime			+= Singleton<TimeManager>.I.DeltaTime3D;
		if(owner.TargetObject != null)
		{
			Vector3			vec;
			vec				= owner.TargetObject.GetWeakPointTransform(null).position - owner.myTransform.position;
			// Flattened so the monster only turns about Y and never pitches toward a weak point
			// above or below it.
			vec.y				= 0.0f;
			if(isRotationSlerp)
			{
				// Covers 10% of the remaining angle per Update, so how fast it turns depends on
				// the frame rate.
				owner.TargetRotate	= Quaternion.Slerp(owner.myTransform.rotation, Util.LookRotation(vec), 0.1f);
			}
			else{
				owner.TargetRotate	= Quaternion.LookRotation(vec);
			}
		}

		// Moving sideways relative to its own facing while it keeps turning toward the target
		// makes it circle the target.
		if(isRight)
		{
			owner.MoveDirection	= owner.myTransform.right;
		}
		else{
			owner.MoveDirection	= -owner.myTransform.right;
		}
		owner.MoveSpeed			= speed;

		// 時間経過で行動に戻る
		if(elapsedTime > idleTime)
		{
			// The state change comes from Idle(); Update still returns this.
			owner.Idle();
		}

		return this;
	}



	public override void OnExit(IState next_state)
	{
	}
}
