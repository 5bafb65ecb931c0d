/*
 * Runs a boss monster on top of BossMonster that adds tackle timing, anger damage tracking,
 * knock-down handling and stage-corner jumps. It shares its state with the AI graph through bool
 * and int parameters fetched by name from the AI runtime controller. Update resolves those
 * parameters and, while the state with ID 1 is current, advances a tackle timer; during it the
 * original instance broadcasts its position to coop peers every third frame. Damage reactions feed
 * either an anger damage total or a hit counter, which SetupKnockDown, ClearKnockDown and
 * BaseAngry reset. The Omega methods pick a corner or edge midpoint as a jump target, then face
 * it, warp to it or aim curve bullets near the target.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Monster_2000 : BossMonster
{
	/// <summary>
	/// Numbering starts at 31, so Jump is 31, IdleWaterDive 32, Angry 33, KnockDown 34 and Max 35.
	/// </summary>
	public enum StateID
	{
		Jump = 31,
		IdleWaterDive,
		Angry,
		KnockDown,

		Max,
	}

	public static int TunamiJumpSkillId = 12000203;

	/// <summary>
	/// The stage is centred on the origin, so the half extents are 3.75 on x and 6.75 on z.
	/// </summary>
	static float STAGE_WIDTH = 7.5f;
	static float STAGE_LENGTH = 13.5f;
	static float STAGE_WIDTH_HALF = STAGE_WIDTH / 2.0f;
	static float STAGE_LENGTH_HALF = STAGE_LENGTH / 2.0f;

	/// <summary>
	/// The four stage corners, at (±3.75, 0, ±6.75).
	/// </summary>
	static Vector3[] OmegaStageCornerList =
	{
		new Vector3(STAGE_WIDTH_HALF, 0f, -STAGE_LENGTH_HALF),
		new Vector3(-STAGE_WIDTH_HALF, 0f, -STAGE_LENGTH_HALF),
		new Vector3(STAGE_WIDTH_HALF, 0f, STAGE_LENGTH_HALF),
		new Vector3(-STAGE_WIDTH_HALF, 0f, STAGE_LENGTH_HALF)
	};

	/// <summary>
	/// The midpoint of each stage edge: the two long sides at x = ±3.75 and the two ends at z =
	/// ±6.75.
	/// </summary>
	static Vector3[] OmegaStageMidpointList =
	{
		new Vector3(STAGE_WIDTH_HALF, 0f, 0f),
		new Vector3(-STAGE_WIDTH_HALF, 0f, 0f),
		new Vector3(0f, 0f, STAGE_LENGTH_HALF),
		new Vector3(0f, 0f, -STAGE_LENGTH_HALF)
	};

	static int TARGET_PLAYER = 0;
	static int TARGET_CORNER = 1;
	static int TARGET_MIDPOINT = 2;
	/// <summary>
	/// Holds the last chosen jump target. Vector3.zero means no target has been chosen yet, and
	/// CornerTargetable relies on that meaning.
	/// </summary>
	Vector3 stageTargetPos = new Vector3();

	/// <summary>
	/// Tackle length in seconds, counted with TimeManager's DeltaTime3D.
	/// </summary>
	const float TackleTime = 2.5f;
	[HideInInspector]
	public Material baseMaterial;
	private AngleArea bubbleBreathArea = null;
	private AISystem.IntParameter damageCountParameter = null;
	private AISystem.BoolParameter isNormalTackledParameter = null;
	private AISystem.BoolParameter isAngryTackledParameter = null;
	private float tackleTimer = 0.0f;
	private int syncTacklePosCount = 0;
	private int angryDamage = 0;
	private AISystem.BoolParameter isOverDamageParameter = null;
	private AISystem.BoolParameter isKnockDownParameter = null;

	private int currentTarget = (0);

	protected override void Awake()
	{
		base.Awake();
		this.baseMaterial = this.myTransform.FindChild("body").renderer.material;
		this.RunSpeed = 3.0f * this.MoveSpeedCoefficient;
		this.angryDamage = 0;
	}

	protected override void Start()
	{
		base.Start();

		// Start can only bind the parameters if the AI controller already exists. A parameter
		// whose type does not match the cast stays null.
		var enemyAIController = this.controller as EnemyAIController;
		if (null != enemyAIController &&
			null != enemyAIController.aiRuntimeController)
		{
			this.isNormalTackledParameter = enemyAIController.aiRuntimeController.controller.GetParameter("IsNormalTackle") as AISystem.BoolParameter;
			this.isAngryTackledParameter = enemyAIController.aiRuntimeController.controller.GetParameter("IsAngryTackle") as AISystem.BoolParameter;
			this.isOverDamageParameter = enemyAIController.aiRuntimeController.controller.GetParameter("IsOverDamage") as AISystem.BoolParameter;
			this.isKnockDownParameter = enemyAIController.aiRuntimeController.controller.GetParameter("IsKnockDown") as AISystem.BoolParameter;
			this.damageCountParameter = enemyAIController.aiRuntimeController.controller.GetParameter("DamageCount") as AISystem.IntParameter;
		}
	}

	protected override void Update()
	{
		base.Update();
		var enemyAIController = this.controller as EnemyAIController;
		if ((null != enemyAIController) &&
			(null != enemyAIController.aiRuntimeController))
		{
			// A null normal-tackle parameter marks the parameters as unresolved. Once it is found,
			// all five are reset to defaults and the monster idles with hit mode on. If Start
			// already resolved it, this reset never runs; if the name is absent, the lookup
			// repeats every frame.
			if (null == this.isNormalTackledParameter)
			{
				this.isNormalTackledParameter = enemyAIController.aiRuntimeController.controller.GetParameter("IsNormalTackle") as AISystem.BoolParameter;
				if (null != this.isNormalTackledParameter)
				{
					this.isNormalTackledParameter.Value = false;
				}
				this.isAngryTackledParameter = enemyAIController.aiRuntimeController.controller.GetParameter("IsAngryTackle") as AISystem.BoolParameter;
				if (null != this.isAngryTackledParameter)
				{
					this.isAngryTackledParameter.Value = false;
				}
				this.isOverDamageParameter = enemyAIController.aiRuntimeController.controller.GetParameter("IsOverDamage") as AISystem.BoolParameter;
				if (null != this.isOverDamageParameter)
				{
					this.isOverDamageParameter.Value = false;
				}
				this.isKnockDownParameter = enemyAIController.aiRuntimeController.controller.GetParameter("IsKnockDown") as AISystem.BoolParameter;
				if (null != this.isKnockDownParameter)
				{
					this.isKnockDownParameter.Value = false;
				}
				this.damageCountParameter = enemyAIController.aiRuntimeController.controller.GetParameter("DamageCount") as AISystem.IntParameter;
				if (null != this.damageCountParameter)
				{
					this.damageCountParameter.Value = 0;
				}
				this.SetHitMode(true);
				this.Idle(false);
			}
		}

		// Outside the state with ID 1, tackle progress and both tackle flags are cleared, so every
		// tackle starts with the timer at zero.
		if ((null != this.StateContext) &&
			(null != this.StateContext.CurrentState) &&
			(1 != this.StateContext.CurrentState.GetID()))
		{
			this.tackleTimer = 0f;
			this.syncTacklePosCount = 0;
			if ((null != this.isNormalTackledParameter) &&
				(true == this.isNormalTackledParameter.Value))
			{
				this.isNormalTackledParameter.Value = false;
			}
			if ((null != this.isAngryTackledParameter) &&
				(true == this.isAngryTackledParameter.Value))
			{
				this.isAngryTackledParameter.Value = false;
			}
		}
		else
		{
			var isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
			if ((null != this.isNormalTackledParameter) &&
				(true == this.isNormalTackledParameter.Value))
			{
				if (tackleTimer < TackleTime)
				{
					// Only the original instance in a coop session broadcasts, and only when the
					// frame count is 0, 3, 6 and so on, which keeps the packet rate to a third of
					// the frame rate.
					if ( isCoop && this.IsOriginal && ( syncTacklePosCount % 3 == 0 ) )
					{
						var coop_model = new Coop_Model_Position();
						coop_model.position = myTransform.position;
						coop_model.direction = this.myTransform.rotation.eulerAngles.y;
						coop_model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
						Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Position>(coop_model);
					}

					syncTacklePosCount++;
					tackleTimer += Singleton<TimeManager>.I.DeltaTime3D;
					// With TackleTime at 2.5 this is 1.5 s. From 1.5 s the tackle ends early if
					// the target is within 2 units; at 2.5 s it ends regardless, and either way
					// skill 12000205 follows.
					var benderTime = Mathf.Min(TackleTime, 1.5f);
					if (benderTime <= tackleTimer)
					{
						if (TackleTime <= tackleTimer)
						{
							this.tackleTimer = 0f;
							this.syncTacklePosCount = 0;
							this.isNormalTackledParameter.Value = false;
							this.Skill(12000205);
						}
						else if (null != this.TargetObject)
						{
							var dir = this.TargetObject.myTransform.position - this.myTransform.position;
							// Comparing squared length against 4 avoids a square root and means a
							// distance under 2 units.
							if (4f > dir.sqrMagnitude)
							{
								this.tackleTimer = 0f;
								this.syncTacklePosCount = 0;
								this.isNormalTackledParameter.Value = false;
								this.Skill(12000205);
							}
						}
					}
				}
			}
			else if ((null != this.isAngryTackledParameter) &&
				(true == this.isAngryTackledParameter.Value) &&
				(tackleTimer < TackleTime))
			{
				// The angry tackle uses the same frame-based sync and timer, but it has no
				// proximity exit and no follow-up skill.
				if ( isCoop && this.IsOriginal && ( syncTacklePosCount % 3 == 0 ) )
				{
					var coop_model = new Coop_Model_Position();
					coop_model.position = myTransform.position;
					coop_model.direction = this.myTransform.rotation.eulerAngles.y;
					coop_model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
					Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Position>(coop_model);
				}

				syncTacklePosCount++;
				tackleTimer += Singleton<TimeManager>.I.DeltaTime3D;
				// At 2.5 s hit mode is restored. The monster only returns to idle while alive.
				if (TackleTime <= tackleTimer)
				{
					this.tackleTimer = 0f;
					this.syncTacklePosCount = 0;
					this.isAngryTackledParameter.Value = false;
					this.SetHitMode(true);
					if (true == this.IsAlive())
					{
						this.Idle(false);
					}
				}
			}
		}
	}

	protected override bool CanKnockBack()
	{
		// An angry monster is never knocked back; otherwise base rules decide.
		if (true == this.IsAngly())
		{
			return false;
		}
		return base.CanKnockBack();
	}

	protected override int CalculateDamage(DamageData damage)
	{
		int resultDamagel = base.CalculateDamage(damage);
		// While the knock-down flag is set, damage is doubled: 150 becomes 300.
		if ((null != this.isKnockDownParameter) && (true == this.isKnockDownParameter.Value))
		{
			resultDamagel *= 2;
		}
		return resultDamagel;
	}

	protected override void OnDamageReaction(DamageData damage)
	{
		base.OnDamageReaction(damage);
		if (this.IsDead() == true)
		{
			return;
		}
		// While angry, normal plus element damage adds up until it exceeds 5% of MaxHp, for
		// example over 5000 with MaxHp 100000. Setting the over-damage flag then stops further
		// adding until ClearKnockDown resets it.
		if (this.IsAngly() == true)
		{
			if ((null != this.isOverDamageParameter) &&
				(false == this.isOverDamageParameter.Value))
			{
				this.angryDamage += (damage.DamageValue + damage.ElementDamageValue);
				if (this.MaxHp * 0.05 < this.angryDamage)
				{
					this.isOverDamageParameter.Value = true;
				}
			}
		}
		else
		{
			// Outside anger, each surviving hit adds one to the AI's damage count, whatever its
			// size.
			if (null != this.damageCountParameter)
			{
				this.damageCountParameter.Value += 1;
			}
		}
	}

	public override void PlayMotionWalk()
	{
		// Walk and run share one motion, chosen only by anger state.
		if (this.IsAngly())
		{
			this.currentAnimationName = this.GetMotionName(1);
		}
		else
		{
			this.currentAnimationName = this.GetMotionName(8);
		}
		Motion.CrossFade(this.animation, this.currentAnimationName);
	}

	public override void PlayMotionRun()
	{
		if (this.IsAngly())
		{
			this.currentAnimationName = this.GetMotionName(1);
		}
		else
		{
			this.currentAnimationName = this.GetMotionName(8);
		}
		Motion.CrossFade(this.animation, this.currentAnimationName);
	}

	public override float GetWalkSpeed()
	{
		// Walking and running return the same speed: run speed when angry, walk speed otherwise.
		// The base getters are called, so there is no recursion into these overrides.
		if (true == this.IsAngly())
		{
			return base.GetRunSpeed();
		}
		return base.GetWalkSpeed();
	}

	public override float GetRunSpeed()
	{
		if (true == this.IsAngly())
		{
			return base.GetRunSpeed();
		}
		return base.GetWalkSpeed();
	}

	public override CharacterStateMoveTurning MoveTurning()
	{
		var newState = new CharacterStateMoveTurning(this);
		// The turn lasts a random 1 to 2 seconds at speed 1.
		newState.timer = Random.Range(1f, 2f);
		newState.speed = 1f;
		this.StateContext.SetState(newState, true);
		return newState;
	}

	public void SetupKnockDown()
	{
		// Prepares the knock-down by dropping both tackles, the hit counter, the anger total and
		// any breath area at once. It then sets the flag that doubles incoming damage and ends
		// anger through OnCoolDownAngry.
		this.tackleTimer = 0f;
		this.syncTacklePosCount = 0;
		if (null != this.isAngryTackledParameter)
		{
			this.isAngryTackledParameter.Value = false;
		}
		if (null != this.isNormalTackledParameter)
		{
			this.isNormalTackledParameter.Value = false;
		}
		if (null != this.damageCountParameter)
		{
			this.damageCountParameter.Value = 0;
		}
		this.angryDamage = 0;
		if (null != this.bubbleBreathArea)
		{
			this.EraseAngleArea(this.bubbleBreathArea, 0f);
			this.bubbleBreathArea = null;
		}
		if (null != this.isKnockDownParameter)
		{
			this.isKnockDownParameter.Value = true;
		}
		this.OnCoolDownAngry();
	}
	
	public void ClearKnockDown()
	{
		// Ends the knock-down by clearing the anger total and the over-damage and knock-down
		// flags. The hit counter is left as it is.
		this.angryDamage = 0;
		if (null != this.isOverDamageParameter)
		{
			this.isOverDamageParameter.Value = false;
		}
		if (null != this.isKnockDownParameter)
		{
			this.isKnockDownParameter.Value = false;
		}
	}

	private void KnockDown()
	{
		var newState = new KingCrabStateKnockDown(this);
		this.StateContext.SetState(newState, true);
	}

	public void CreateBubbleBreath(object[] args)
	{
		// Expected args are [0] bool enable, [1]–[3] floats for CreateAngleArea, [4] int attack
		// index and [5] float interval. Disabling reads only [0] and [3], using [3] as the erase
		// delay. Unboxing needs the exact boxed types, so a boxed double in a float slot throws.
		var enabled = (bool)args[0];
		if (true == enabled)
		{
			this.bubbleBreathArea = this.CreateAngleArea((float)args[1], (float)args[2], (float)args[3], Color.red);
			StartCoroutine(this.BubbleBreathDamage((int)args[4], (float)args[5]));
		}
		else if (null != this.bubbleBreathArea)
		{
			this.EraseAngleArea(this.bubbleBreathArea, (float)args[3]);
			this.bubbleBreathArea = null;
		}
	}

	public void BubbleBreathDamage(object[] args)
	{
		// Expects [0] as an int attack index and [1] as a float interval. It starts another damage
		// loop next to any already running.
		var attackIdx = (int)args[0];
		var spaceTime = (float)args[1];
		this.StartCoroutine(this.BubbleBreathDamage(attackIdx, spaceTime));
	}

	IEnumerator BubbleBreathDamage(int attackID, float spaceTime)
	{
		// Each cycle waits half the interval, hits everyone inside the area, waits the other half
		// and restarts itself. With an interval of 1.0, hits land at 0.5, 1.5, 2.5 seconds and so
		// on. The loop stops at the first check after bubbleBreathArea becomes null.
		yield return new WaitForSeconds(spaceTime * 0.5f);
		if (null != this.bubbleBreathArea)
		{
			var chars = this.bubbleBreathArea.GetCharactersInside(this.bubbleBreathArea.FilterOwner);
			// Each tick adds a new AttackCollision to the area's object. The hit data for the
			// given index is used only when an attack is current.
			var ac = this.bubbleBreathArea.gameObject.AddComponent<AttackCollision>();
			ac.SetupAttacker(this);
			ac.attack.IsFlying = true;
			ac.SetCollisionData(1f, AttackValue, this.Hit);
			if (null != this.currentAttack)
			{
				ac.hit = this.currentAttack.hitDatas[attackID];
			}
			foreach (var chara in chars)
			{
				chara.BeHurt(chara.gameObject, ac);
			}
			yield return new WaitForSeconds(spaceTime * 0.5f);
			StartCoroutine(this.BubbleBreathDamage(attackID, spaceTime));
		}
	}

	protected override void Angry(float time)
	{
		// Anger enters KingCrabStateAngry with the given duration in place of the base behaviour.
		// BaseAngry is the path that runs the base anger and resets the counters.
		KingCrabStateAngry angry = new KingCrabStateAngry(this);
		angry.Setup(time);
		this.StateContext.SetState(angry);
	}

	protected void BaseAngry(float time)
	{
		base.Angry(time);
		if (null != this.isNormalTackledParameter)
		{
			this.isNormalTackledParameter.Value = false;
		}
		if (null != this.damageCountParameter)
		{
			this.damageCountParameter.Value = 0;
		}
		this.angryDamage = 0;
	}

	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);

		// Ending any action restores hit mode and erases the breath area immediately, which also
		// ends the breath damage loop.
		this.SetHitMode(true);

		if (this.bubbleBreathArea != null)
		{
			this.EraseAngleArea(this.bubbleBreathArea, 0f);
			this.bubbleBreathArea = null;
		}
	}

	//Omega 전용
	public void OmegaSetJumpCornerTarget(bool oppositeSide)
	{
		// Because the stage is centred on the origin, negating a point gives the point opposite
		// it. Corner (3.75, 0, -6.75) becomes (-3.75, 0, 6.75), and midpoint (3.75, 0, 0) becomes
		// (-3.75, 0, 0).
		this.stageTargetPos = OmegaTargetClosestStageCorner();

		// oppositeSide일 경우 반대쪽 모서리에 도달할 수 있도록 수정
		if(oppositeSide)
		{
			stageTargetPos *= -1;
		}
	}

	//Omega 전용
	public void OmegaSetRandomJumpCornerTarget (bool forceCorner)
	{
		var currentCorner = OmegaTargetClosestStageCorner();
		var cornerTargetList = new List<Vector3>();

		foreach(var corner in OmegaStageCornerList)
		{
			cornerTargetList.Add(corner);	
		}

		//forceCorner가 없을 경우에만 중간지점을 계산후 임의 지점에 도달할 수 있도록...
		if(!forceCorner)
		{
			foreach(var cornerMidpoint in OmegaStageMidpointList)
			{
				cornerTargetList.Add(cornerMidpoint);
			}
		}

		// Picks evenly from 4 corners, or from 8 points when midpoints are allowed. The integer
		// Range excludes its upper bound, so the index stays in range, and the current point can
		// be picked again.
		stageTargetPos = cornerTargetList[UnityEngine.Random.Range(0, cornerTargetList.Count)];
	}

	//Omega 전용
	public void OmegaWarpOnJump()
	{
		// Only x and z are replaced, so the current height is kept. One position packet is
		// broadcast so coop peers snap to the same spot.
		myTransform.position = new Vector3(stageTargetPos.x, myTransform.position.y, stageTargetPos.z);

		
		var isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		if ( isCoop && this.IsOriginal )
		{
			var coop_model = new Coop_Model_Position();
			coop_model.position = myTransform.position;
			coop_model.direction = this.myTransform.rotation.eulerAngles.y;
			coop_model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
			Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Position>(coop_model);
		}
	}

	//Omega 전용
	Vector3 OmegaTargetClosestStageCorner()
	{
		// Returns the corner or midpoint closest to the target. Corners are checked first and the
		// comparison is strict, so on a tie the earlier point wins. For a target at (3, 0, 5),
		// corner (3.75, 0, 6.75) is about 1.90 away and beats midpoint (0, 0, 6.75) at about 3.47.
		Vector3 targetPos = GetTargetPosition();
		Vector3 closestCorner = default(Vector3);
		float closestDistance = float.MaxValue;

		//일반 모서리 체크
		foreach(var corner in OmegaStageCornerList)
		{
			float distance = Vector3.Distance(corner, targetPos);
			
			//일단 최단거리의 모서리라면 체크
			if(distance < closestDistance)
			{	
				closestCorner = corner;
				closestDistance = distance;
			}
		}

		//중간 지점 체크
		foreach(var middlePoint in OmegaStageMidpointList)
		{
			float distance = Vector3.Distance(middlePoint, targetPos);
			
			//일단 최단거리의 모서리라면 체크
			if(distance < closestDistance)
			{	
				closestCorner = middlePoint;
				closestDistance = distance;
			}
		}

		return closestCorner;
	}

	//Omega 전용
	public void FaceTargetCorner(bool forceCorner)
	{
		// With no target, the facing is left unchanged.
		if(null == TargetObject)
		{
			return;
		}

		Vector3 targetPos = GetTargetPosition();

		Vector3 closestCornerPos = default(Vector3);
		float closestAngleToTarget = float.MaxValue;

		foreach(var corner in OmegaStageCornerList)
		{
			//모서리 타겟이 가능한지 체크
			if(!CornerTargetable(corner))
			{
				continue;
			}

				//팩맨 시작 포스에서 모서리까지 벡터를 구하고
				Vector3 pacmanToCorner = corner - myTransform.position;

				//팩맨 시작 포스에서 목표물까지 벡터를 구한다.
				Vector3 pacmanToTarget = targetPos - myTransform.position;

				//벡터사이의 각도 구하기

				// The unsigned angle in degrees between the two vectors, independent of distance.
				// A point straight behind scores 180.
				float angle = Vector3.Angle(pacmanToCorner, pacmanToTarget);

				// The chosen point is the one whose direction from the boss is closest to the
				// direction of the target, skipping points CornerTargetable rejects. If every
				// point is rejected, the comparison point stays at zero and the boss faces the
				// stage centre.
				if(angle < closestAngleToTarget)
				{
					closestCornerPos = corner;
					closestAngleToTarget = angle;
				}
		}

		//강제로 모서리만 타겟으로 할 경우 중간지점은 무시..
		if(!forceCorner)
		{
			foreach(var cornerMidpoint in OmegaStageMidpointList)
			{
				//모서리 타겟이 가능한지 체크
				if(!CornerTargetable(cornerMidpoint))
				{
					continue;
				}

					//팩맨 시작 포스에서 모서리까지 벡터를 구하고
					Vector3 pacmanToCornerMidpoint = cornerMidpoint - myTransform.position;

					//팩맨 시작 포스에서 목표물까지 벡터를 구한다.
					Vector3 pacmanToTargetMidpoint = targetPos - myTransform.position;

					//벡터사이의 각도 구하기
					float angle = Vector3.Angle(pacmanToCornerMidpoint, pacmanToTargetMidpoint);

					if(angle < closestAngleToTarget)
					{
						closestCornerPos = cornerMidpoint;
						closestAngleToTarget = angle;
					}
			}
		}

		Vector3 direction = closestCornerPos - myTransform.position;

		// Flattening y keeps the rotation to yaw only.
		direction.y = 0.0f;

		TargetRotate = Util.LookRotation(direction);
	}

	//Omega 전용
	//자신이 다음으로 점프를 뛸 때 타겟으로 고려해도 되는지 체크
	//일종의 밸런스 체크하는 부분..
	bool CornerTargetable(Vector3 corner)
	{
		//시작 지점을 알 수 없는 경우 
		if(Equals(Vector3.zero, stageTargetPos))
		{
			// With no earlier target, every point qualifies.
			return true;
		}
		//이전에 타겟으로 한 지점
		else if(stageTargetPos.x == corner.x && stageTargetPos.z == corner.z)
		{
			// The point targeted last is never chosen again.
			return false;
		}
		//이전 위치가 X축으로 왼쪽 혹은 오른쪽 끝..
		//현재 검사하는 모서리가 X축으로 좌우 모서리 지점..
		else if(stageTargetPos.x == corner.x && corner.x != 0.0f)
		{
			// A point qualifies if it lies on the same long side, meaning it shares a nonzero x
			// with the last target.
			return true;
		}
		//이전 위치가 Z축으로 앞쪽 혹은 뒤쪽 끝..
		//현재 검사하는 모서리가 Z축으로 앞뒤 모서리 지점..
		else if(stageTargetPos.z == corner.z && corner.z != 0.0f)
		{
			// A point also qualifies if it lies on the same end, meaning it shares a nonzero z
			// with the last target.
			return true;
		}

		// For a last target of (3.75, 0, -6.75), the points (3.75, 0, 6.75), (3.75, 0, 0), (-3.75,
		// 0, -6.75) and (0, 0, -6.75) qualify. The opposite corner (-3.75, 0, 6.75) and the far
		// points do not.
		return false;
	}

	//Omega 전용
	public BulletController OmegaShootBulletAtTarget(object[] args)
	{
		// Expected args are [0] int attack index, [1] int hit index, [2] float speed, [3] float
		// scale, [4] string pool key and [5] Vector3 offset. It returns null when no attack is
		// current.
		int attackIndex = (int)args[0];
        int hitIndex = (int) args[1];
        float bulletSpeed = (float) args[2];
        float bulletScale = (float) args[3];
        string bulletPoolKey = (string) args[4];
        Vector3 offset = (Vector3) args[5];

		if (this.currentAttack == null)
        {
            return null;
        }

        int action_id = -1;
        CharacterStateAction.SKILL_TYPE skill_type = CharacterStateAction.SKILL_TYPE.NONE;
        if (this.StateContext != null && this.StateContext.CurrentState != null)
        {
            var action = this.StateContext.CurrentState as CharacterStateAction;
            if (action != null)
            {
                action_id = action.SkillId;
                skill_type = action.SkillType;
            }
        }

        int attackValue = this.GetAttackValue(this.currentAttack.hitDatas[attackIndex]);

        //실제 미사일을 생성하고.. 
        BulletController bullet = this.Shoot(attackIndex, hitIndex, bulletSpeed, bulletScale, bulletPoolKey, offset, true);
        // The end point is rewritten on the bullet that Shoot has already created. This only
        // happens when the bullet is a CurveBulletController.
        CurveBulletController curveBullet = bullet as CurveBulletController;

		//TargetPos가 기존 그리는 방식과 다르게 가야하기 때문에 임의로 수정.
		//TargetPos가 이미 생성된 미사일에 하드코딩해버리기 때문에 생성된 시점에 조작..
        if (null != curveBullet)
        {
			//팩맨이 추적해야하는 타겟으로 기본 지정
			Vector3 targetPos = GetTargetPosition();
			// Each axis gets ±0.7 of jitter.
			targetPos += new Vector3(UnityEngine.Random.Range(-0.7f, 0.7f), 0.0f, UnityEngine.Random.Range(-0.7f, 0.7f));

			//pacman to target distance
			Vector3 pacmanToTargetDirection = myTransform.position - GetTargetPosition();
			float pacmanToTargetDistance = pacmanToTargetDirection.magnitude;
			pacmanToTargetDirection.Normalize();

			// The end point moves along the target-to-boss line by a random amount from -0.5 up to
			// the distance, capped at 5.5. At distance 3 the shift is -0.5 to 3, so the shot lands
			// from just beyond the target to about where the boss stands.
			targetPos += pacmanToTargetDirection * UnityEngine.Random.Range(-0.5f, UnityEngine.Mathf.Min(pacmanToTargetDistance, 5.5f));

            curveBullet.SetupEndPosition(targetPos, iTween.EaseType.easeInSine);
        }

        return bullet;
	}

	public void Stun()
	{
		// Applies a BendBackward knock-back with a zero vector.
		KnockBack(StatusAilments.KnockBackType.BendBackward, Vector3.zero);
	}
}
