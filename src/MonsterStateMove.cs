/*
 * Makes a monster wander. Start picks a heading and a travel time, checks the destination against
 * the path graph and the spawn radius, and then walks along that heading. Update counts time and
 * swaps in a plain idle state once the travel time is used up. Heading and time are drawn at
 * random on first read unless set beforehand. A rejected heading is cleared so that the next try
 * draws a new one. A monster already outside its spawn radius is moved back inside instead of
 * walking.
 */
using UnityEngine;

/// <summary>
/// 移動状態
/// </summary>
public class MonsterStateMove : StateBase<Monster>
{
	/// <summary>
	/// 経過時間.
	/// </summary>
	float elapsedTime;

	/// <summary>
	/// 移動する時間.
	/// </summary>
	float? movingTime;

	/// <summary>
	/// どの方向向いている時から移動するか.
	/// </summary>
	float? startCheckY;



	/// <summary>
	/// コンストラクタ.
	/// 移動時間はPlayMotionWalkの移動距離から決めるものとする.
	/// </summary>
	/// <param name="m">対象Monster.</param>
	public MonsterStateMove(Monster m) : base(m)
	{
	}



	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="m">M.</param>
	/// <param name="minMovingTime">移動時間_最小.</param>
	/// <param name="maxMovingTime">移動時間_最大.</param>
	public MonsterStateMove(Monster m, float minMovingTime, float maxMovingTime) : base(m)
	{
		// The float Random.Range includes both ends.
		movingTime		= Random.Range(minMovingTime, maxMovingTime);
	}



	public override int GetID()
	{
		return (int)eStateID.Move;
	}



	public float MovingTime
	{
		get
		{
			// Drawn once on first read, so Start and Update share the value; a draw of 2.0 at walk
			// speed 1.5 plans a 3-unit walk.
			if(movingTime == null)
			{
				movingTime		= Random.Range(1.0f, 3.0f);
			}
			return movingTime.Value;
		}

		set
		{
			movingTime		= value;
		}
	}



	public float StartCheckY
	{
		get
		{
			if(startCheckY == null)
			{
				// The integer Random.Range excludes its upper end, which gives whole degrees from
				// 0 to 359.
				startCheckY		= Random.Range(0, 360);
			}
			return startCheckY.Value;
		}

		set
		{
			startCheckY		= value;
		}
	}



	public override void Start()
	{
		elapsedTime				= 0.0f;
		if(owner.stageEnemyData != null)
		{
			owner.MoveSpeed			= owner.GetWalkSpeed();
		}

		EnemySpawnPoint	basePoint	= null;
		if(owner.stageEnemyData != null)
		{
			basePoint	= Singleton<StageManager>.I.GetEnemySpawnPoint(owner.stageEnemyData.spawnPointId);
		}

		// 移動範囲を超えていたら中心に戻る
		if(basePoint != null)
		{
			Vector3	fPointToMe	= owner.myTransform.position - basePoint.transform.position;
			fPointToMe.y = 0.0f;
			// Squared lengths avoid a square root, and only horizontal distance counts because y
			// was zeroed.
			if(fPointToMe.sqrMagnitude > (basePoint.Radius * basePoint.Radius))
			{
				// Places the monster on a circle of Radius minus its own radius: a radius of 10
				// and a monster radius of 1 put it 9 units out along its current bearing. Start
				// then returns before the heading, the walk motion and MoveState are set.
				owner.MovePos(basePoint.transform.position + fPointToMe.normalized * (basePoint.Radius - owner.GetRadius()), true, true);
				return;
			}
		}

		int			max_try	= 5;
		int			count;
		for(count = 0; count < max_try; ++count)
		{
			// 移動予定方向
			owner.TargetRotate	= Quaternion.Euler(0.0f, StartCheckY, 0.0f);

			// ランダムな方向に移動する
			Vector3	moveVec			= (owner.TargetRotate * Vector3.forward) * owner.GetWalkSpeed() * MovingTime;

			// 移動後の場所
			Vector3	check_pos		= owner.myTransform.position + moveVec;

			// 移動後の場所はグリッド上かどうか
			GraphNode nowNode = Singleton<PathFindingManager>.I.path.GetNearest( check_pos ).node;
			// Only the nearest graph node's Penalty is compared with this limit. A node above it
			// rejects this heading.
			if(nowNode.Penalty <= 32768)
			{
				if(basePoint != null)
				{
					// 移動範囲を超えていたら移動量を調整
					Vector3	fPointToCheckPos	= check_pos - basePoint.transform.position;
					fPointToCheckPos.y	= 0.0f;
					if(fPointToCheckPos.sqrMagnitude > (basePoint.Radius * basePoint.Radius))
					{
						// Clamps the destination to the same inner circle and sets MovingTime to
						// distance over walk speed, so 6 units at speed 2 gives 3 seconds.
						check_pos		= basePoint.transform.position + fPointToCheckPos.normalized * (basePoint.Radius - owner.GetRadius());
						MovingTime		= ( check_pos - owner.myTransform.position ).magnitude / owner.GetWalkSpeed();
					}
				}

				// OKならループを抜けて移動開始
				break;
			}

			// 次の試行では別の方向を選び直す
			startCheckY	= null;
		}

		// 足踏みするしかないなら止める
		if(count == max_try)
		{
			owner.MoveSpeed	= 0.0f;	// ポップして直後などは速度が残っている場合があるので速度を切っておく

			owner.Idle();
			return;
		}

		// 方向設定
		owner.MoveDirection	= (owner.TargetRotate * Vector3.forward) ;
		owner.MoveState		= Character.MoveStateType.Walk;
		owner.PlayMotionWalk();
	}



	public override IState Update()
	{
		// Each frame the direction follows the current facing, so the turn toward TargetRotate
		// shapes the path that is actually walked.
		owner.MoveDirection	= (owner.myTransform.rotation * Vector3.forward);

		// 時間経過で待機
		if(elapsedTime < MovingTime)
		{
			elapsedTime	+= Singleton<TimeManager>.I.DeltaTime3D;
		}
		else
		{
			// This exit returns a new idle state rather than calling owner.Idle.
			return new CharacterStateIdle(owner) ;
		}

		return this;
	}
}
