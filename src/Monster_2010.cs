/*
 * Runs a boss that spawns copy and mirror monsters around itself, keeps the AI informed of how
 * many are alive, and holds players on a body node. Start finds the copy and mirror templates in
 * the boss's own stage and binds two integer AI parameters; Update retries that binding until it
 * works and then, every frame, prunes dead spawns and writes the live counts into those
 * parameters. Catching shares catcherTransform and catchCharas: CharaCatch sets the node first,
 * OnCatchTarget then attaches and records targets, and ReleaseChara pushes them away and clears
 * both. OnActionEnd and Death both restore hit mode and release any caught characters.
 */
using System.Collections.Generic;
using UnityEngine;
using AISystem;
using System.Linq;

//! 그랑 칸델라 로보(루팡)
public class Monster_2010 : BossMonster
{
	/// <summary>
	/// Null means no catch is in progress, so OnCatchTarget only idles the target instead of
	/// attaching it.
	/// </summary>
	private Transform		catcherTransform	= null;				//! 캐치한 몬스터를 붙이기위한 트렌스폼
	/// <summary>
	/// Filled only by OnCatchTarget, and only with original or standalone characters. CatchDamage
	/// and ReleaseChara walk this list, and ReleaseChara empties it.
	/// </summary>
	private List<Character>	catchCharas			= new List<Character>();
	/// <summary>
	/// UpdateSpawnCount prunes this list every frame, so its Count is the number of copies still
	/// alive.
	/// </summary>
	private List<Character>	spawnCopyMonsters	= new List<Character>();	//! 복제 소환된 몬스터의 리스트
	private List<Character>	spawnMirrorMonsters = new List<Character>();	//! 분신 소환된 몬스터의 리스트
	/// <summary>
	/// Found once in Start. While it is null, PopCopyEnemy returns without spawning.
	/// </summary>
	private InGameManager.Enemy	popCopyMonsterData	= null;					//! 복제 몬스터 정보
	private InGameManager.Enemy	popMirrorMonsterData	= null;				//! 분신 몬스터 정보
	private AIRuntimeController	airController			= null;				//! ai 러닝 컨트롤러
	/// <summary>
	/// Reset to 0 when bound, then overwritten every frame with the live copy count. While it is
	/// null, that list is never pruned.
	/// </summary>
	private IntParameter		copySpawnCountParameter	= null;				//! 컴피 코드에서 쓸 복제 소환 카운트
	private IntParameter		mirrorSpawnCountParameter	= null;				//! 컴피 코드에서 쓸 분신 소환 카운트

	///////////////////////////////////////////////////////////////////////////
	//! StageObject
	///////////////////////////////////////////////////////////////////////////
	protected override void Awake()
	{
		base.Awake();
	}


	protected override void Start()
	{
		base.Start();

		InGameManager.Stage popStage = null;

		// Takes the first stage whose enemy list contains this boss's own entry. If none matches,
		// both templates stay null and neither spawn function does anything.
		foreach( KeyValuePair<int, InGameManager.Stage> stagePair in InGameManager.I.stages )
		{
			if( stagePair.Value.enemies.Contains( this.stageEnemyData ) )
			{
				popStage = stagePair.Value;
				break;
			}
		}

		if( popStage != null )
		{
			int enemy_group = this.stageEnemyData.data.group;
			int enemy_round = this.stageEnemyData.data.val1;

			// 복제 몬스터는 그룹 같고 라운드수만 +1
			this.popCopyMonsterData = popStage.enemies.Find( (InGameManager.Enemy o) => 
					o.data.group == enemy_group && o.data.val1 == enemy_round + 1 && o.data.appear == 6
					);

			// 분신 몬스터는 그룹 같고 라운드수만 +2
			this.popMirrorMonsterData = popStage.enemies.Find( (InGameManager.Enemy o) => 
					o.data.group == enemy_group && o.data.val1 == enemy_round + 2 && o.data.appear == 6
					);
		}

		// The runtime controller may not exist yet at Start. Update repeats this lookup while
		// airController is null.
		EnemyAIController aiController = controller as EnemyAIController;

		if( null != aiController )
		{
			this.airController = aiController.aiRuntimeController;

			if( null != this.airController )
			{
				this.copySpawnCountParameter = ( IntParameter )this.airController.controller.GetParameter( "CopySpawnCount" );

				if( null != this.copySpawnCountParameter )
				{
					this.copySpawnCountParameter.Value = 0;
				}

				this.mirrorSpawnCountParameter = ( IntParameter )this.airController.controller.GetParameter( "MirrorSpawnCount" );

				if( null != this.mirrorSpawnCountParameter )
				{
					this.mirrorSpawnCountParameter.Value = 0;
				}
			}
		}
	}


	protected override void SetupShadow()
	{
		// Shadows are searched under the "Root" node only when none are set up yet, so repeated
		// calls do not add more.
		if( this.shadows.Count == 0 )
		{
			string[] shadow_candidate =
			{
				"Root",
			};

			this.SearchShadows( shadow_candidate, this.myTransform, ref this.shadows );
		}

		base.SetupShadow( 1.75f );
	}


	protected override void Update()
	{
		base.Update();

		// This block runs only in a frame where Start failed to bind and Update succeeds. On that
		// one frame it also resets hit mode, rendering, catches and idle state.
		if( null == this.airController )
		{
			EnemyAIController aiController = controller as EnemyAIController;

			if( null != aiController )
			{
				this.airController = aiController.aiRuntimeController;

				if( null != this.airController )
				{
					this.copySpawnCountParameter = ( IntParameter )this.airController.controller.GetParameter( "CopySpawnCount" );

					if( null != this.copySpawnCountParameter )
					{
						this.copySpawnCountParameter.Value = 0;
					}

					this.mirrorSpawnCountParameter = ( IntParameter )this.airController.controller.GetParameter( "MirrorSpawnCount" );

					if( null != this.mirrorSpawnCountParameter )
					{
						this.mirrorSpawnCountParameter.Value = 0;
					}

					// 기본적으로 무적 상태를 풀어 준다.
					this.SetHitMode( true );

					// 기본적으로 Render를 On시켜준다.
					this.SetShowRender( true );

					// 캐치를 해제 시켜준다.
					this.ReleaseChara();

					// 기본적으로 Idle 상태가 되도록 한다.
					this.Idle( false );
				}
			}
		}

		// Runs every frame even while unbound; with both parameters null it changes nothing.
		this.UpdateSpawnCount();
	}


	private void UpdateSpawnCount()
	{
		// Example: three copies were spawned and one has died and left the enemy list. RemoveAll
		// drops it, and CopySpawnCount becomes 2.
		List<Character> enemies = CharacterManager.I.GetEnemies();

		if( null != this.copySpawnCountParameter )
		{
			this.spawnCopyMonsters.RemoveAll( (Character o) => 
				{
					return false == enemies.Contains( o );
				}
			);

			this.copySpawnCountParameter.Value = this.spawnCopyMonsters.Count;
		}

		if( null != this.mirrorSpawnCountParameter )
		{
			this.spawnMirrorMonsters.RemoveAll( (Character o) => 
				{
					return false == enemies.Contains( o );
				}
			);

			this.mirrorSpawnCountParameter.Value = this.spawnMirrorMonsters.Count;
		}
	}


	public override void OnActionEnd( ActionSkillTable.Data skill )
	{
		// Every action ends with hit mode back on and any caught characters thrown off.
		base.OnActionEnd( skill );

		// 기본적으로 무적 상태를 풀어 준다.
		this.SetHitMode( true );

		// 캐치를 해제 시켜준다.
		this.ReleaseChara();
	}


	public override void Death( int skillId, StageObject attacker )
	{
		base.Death( skillId, attacker );

		// 기본적으로 Render를 On시켜준다.
		this.SetShowRender( true );

		// 기본적으로 무적 상태를 풀어 준다.
		this.SetHitMode( true );

		// 캐치를 해제 시켜준다.
		this.ReleaseChara();
	}


	///////////////////////////////////////////////////////////////////////////
	//! Action Function
	///////////////////////////////////////////////////////////////////////////
	public override void PlayMotionWalk()
	{
		// Walking and running both show the idle motion.
		base.PlayMotionIdle();
	}


	public override void PlayMotionRun()
	{
		base.PlayMotionIdle();
	}


	public void Turning( float time )
	{
		CharacterStateMoveTurning state = this.MoveTurning();
		state.timer = time;
	}


	public void Back( float time )
	{
		CharacterStateMoveBack state = this.MoveBack();
		state.timer = time;
	}


	//! 타겟 방향으로 이동합니다 (프리픽 파인딩 사용안함)
	public override CharacterStateMoveToTarget MoveToTarget()
	{
		return this.MoveToTarget( false, false );
	}


	//! 타겟 방향으로 이동합니다.
	public override CharacterStateMoveToTarget MoveToTarget( bool use_path_find, bool forcedRun )
	{
		// If the boss is already in MoveToTarget and path finding is requested, the running state
		// is reused. Otherwise a fresh state always replaces the current one, even one that is
		// already MoveToTarget.
		if( this.StateContext.CurrentState.GetID() == (int)Character.StateID.MoveToTarget )
		{
			if( use_path_find )
			{
				return ( CharacterStateMoveToTarget )this.StateContext.CurrentState;
			}
		}

		//* 메턴을 돌 필요가 없으니 센터로 짧은 path를 잡을 필요가 없죠.
		CharacterStateMoveToTarget moveToTargetState = new CharacterStateMoveToTarget( this );
		moveToTargetState.IsUsePathFinding = use_path_find;
		moveToTargetState.IsForcedRun = forcedRun;
		// Every new state made here has IsDizzy set.
		moveToTargetState.IsDizzy = true;

		this.StateContext.SetState( moveToTargetState, true );

		return moveToTargetState;
	}


	public void Warp()
	{
		MonsterStateWarp state = new MonsterStateWarp( this );

		state.startAnimationName = "anm_12011005_s";
		state.endAnimationName = "anm_12011005_e";
		state.moveTime = 2.0F;
		// moveSpeed is derived from moveTime: 2 × 4 = 8.
		state.moveSpeed = state.moveTime * 4.0F;
		// Rotates forward about the up axis by a random 0–360 degrees, giving a random horizontal
		// direction.
		state.moveDirection = Quaternion.AngleAxis( UnityEngine.Random.Range( 0.0F, 360.0F ), Vector3.up ) * Vector3.forward;

		this.StateContext.SetState( state, true );
	}


	//! 복제 몬스터 소환 함수
	// 복제 몬스터 같은 경우는 마스터의 보이는 위치에서 조금 뒤쪽에서 등장해야 한다. 
	// 복제 몬스터가 있을 공간이 없으면, 가까운 빈 공간을 찾아 낸다.
	private void PopCopyEnemy( int count )
	{
		if( this.popCopyMonsterData == null )
		{
			return;
		}

		// Only a solo game or the coop room owner spawns. Other clients return here and receive
		// positions through the broadcast further down.
		bool isCoop = CoopManager.IsValid() && CoopManager.I.IsCoop;
		bool isRoomOwner = isCoop && CoopManager.I.IsRoomOwner();

		if( isCoop && false == isRoomOwner )
		{
			return;
		}

		QuestGenerateModel.Stage.Enemy stageData = ( ( InGameManager.Enemy ) this.baseData ).data;

		if( stageData == null )
		{
			return;
		}

		EnemySpawnPoint spawnPoint = StageManager.I.GetEnemySpawnPoint( stageData.spawnId );

		// The spawn point is only checked to exist; the clones go to the template's own spawnId.
		if( null == spawnPoint )
		{
			return;
		}

		// The map only ever holds one key, the template's spawnId. Example: count 3 puts three
		// clones in one list, spawned in one call.
		Dictionary<int, List<InGameManager.Enemy>> popEnemies = new Dictionary<int, List<InGameManager.Enemy>>();

		if( false == popEnemies.ContainsKey( this.popCopyMonsterData.data.spawnId ) )
		{
			popEnemies.Add( this.popCopyMonsterData.data.spawnId, new List<InGameManager.Enemy>() );
		}

		for( int i = 0 ; i < count ; i++ )
		{
			InGameManager.Enemy enemy = new InGameManager.Enemy( this.popCopyMonsterData.param, this.popCopyMonsterData.data );
			// Marking the clone as already dropped keeps it from dropping items when it dies.
			enemy.isItemDroped = true;	// 얘들 쭉을 때 돈 나오면 버그잖아!

			popEnemies[enemy.data.spawnId].Add( enemy );
		}

		foreach( KeyValuePair<int, List<InGameManager.Enemy>> pair in popEnemies )
		{		
			int[] spawnedObjectIDs = StageManager.I.SpawnEnemies( pair, false );
			
			// If SpawnEnemies returns null, that group is skipped and nothing is tracked or
			// placed.
			if( null == spawnedObjectIDs )
			{				
				continue;
			}
			
			// Each spawned id is paired with its index. Copies ignore the index; mirrors use it
			// for their angle.
			foreach( WithIndex<int, int> pair2 in spawnedObjectIDs.Select( ( v, i ) => new WithIndex<int, int>( v, i ) ) )
			{
				Monster spawnedMonster = StageManager.I.GetStageObject( pair2.v ) as Monster;

				if( null == spawnedMonster )
				{
					continue;
				}

				this.spawnCopyMonsters.Add( spawnedMonster );

				// 보스 일정 각도 뒤쪽에서 소환해야 한다...
				// 이게 랜덤에 따라 90도 쯤으로 가면
				// 바로 붙어서 소환될 확률이 높아진다... 
				float angle = UnityEngine.Random.Range( 0.0F, 360.0F );

				// The offset is measured from the boss's facing direction. Example: radius 1 and
				// scale 2 place the copy 10 units away, at the random angle.
				Vector3 spawnPosition =
					this.myTransform.position +
					this.myTransform.rotation *
					Quaternion.Euler( 0.0F, angle, 0.0F ) *
					Vector3.forward *
					( this.characterController.radius * this.stageEnemyData.param.scale * 5.0F );

				// Masking the layer index with 31 keeps the shift between 0 and 31. A missing
				// layer name, for which NameToLayer returns -1, becomes bit 31.
				int layerFlag = 0;
				layerFlag |= ( 1 << ( LayerMask.NameToLayer("Stage") & 31 ) );
				layerFlag |= ( 1 << ( LayerMask.NameToLayer("StageAction") & 31 ) );
				layerFlag |= ( 1 << ( LayerMask.NameToLayer("StageObject") & 31 ) );
				layerFlag |= ( 1 << ( LayerMask.NameToLayer("BreakableStageObject") & 31 ) );
				layerFlag |= ( 1 << ( LayerMask.NameToLayer("StageCharaHit") & 31 ) );
				layerFlag |= ( 1 << ( LayerMask.NameToLayer("HitStageOnly") & 31 ) );
				
				// 보스를 중심으로 소환위치가 정해지기 때문에 주변 캐릭터가 없을 가능성이 높다...
				// 캐릭터를 고려하지 않도록 한다.
				// 이 구한 점과 보스의 점 사이 Ray 충돌을 확인하여 보스와 가까워 지도록 위치를 잡아준다.

				Vector3 directionVectorFromBossToSpawnPosition = this.myTransform.position - spawnPosition;
				// The ray is cast from the candidate point toward the boss, over exactly the
				// distance between them, so it only finds geometry lying between the two.
				Ray ray = new Ray( spawnPosition, directionVectorFromBossToSpawnPosition );
				RaycastHit rayHit = new RaycastHit();

				if( true == Physics.Raycast( ray, out rayHit, directionVectorFromBossToSpawnPosition.magnitude, layerFlag ) )
				{
					// Moves the spawn to the hit point, backed off 3 radii toward the candidate.
					// Example: distance 10, hit 4 units from the candidate, radius 1: the monster
					// ends 1 unit from the candidate and 9 from the boss.
					Vector3 warpPosition = rayHit.point + ( directionVectorFromBossToSpawnPosition * -1.0F ).normalized * ( this.characterController.radius * 3.0F );

					// 0보다 작으면 땅 아래로 워프하길래 넣었음.
					if( 0.0F > warpPosition.y )
					{
						warpPosition.y = 0.0F;
					}
					spawnPosition = warpPosition;
				}

				spawnedMonster.myTransform.position = spawnPosition;
				// Spawns face the same way as the boss.
				spawnedMonster.myTransform.rotation = this.myTransform.rotation;

				// Only the room owner gets here in coop. It broadcasts the final position and yaw
				// under the spawned object's id.
				if( isCoop )
				{
					Coop_Model_Position msg = new Coop_Model_Position();
					msg.position = spawnedMonster.myTransform.position;
					msg.direction = spawnedMonster.myTransform.rotation.eulerAngles.y;
					msg.dest_object_id = StageManager.I.GetStageObjectId( spawnedMonster );

					CoopManager.I.SendInGameEventPacketBroadcast( msg, true, null );
				}
			}
		}
	}


	//! 분신 몬스터 소환 함수
	private void PopMirrorEnemy( int count )
	{
		// Follows the same flow as PopCopyEnemy, but uses fixed angles by spawn index and a 3×
		// radius distance.
		if( this.popMirrorMonsterData == null )
		{
			return;
		}

		bool isCoop = CoopManager.IsValid() && CoopManager.I.IsCoop;
		bool isRoomOwner = isCoop && CoopManager.I.IsRoomOwner();

		if( isCoop && false == isRoomOwner )
		{
			return;
		}

		QuestGenerateModel.Stage.Enemy stageData = ( ( InGameManager.Enemy ) this.baseData ).data;

		if( stageData == null )
		{
			return;
		}

		EnemySpawnPoint spawnPoint = StageManager.I.GetEnemySpawnPoint( stageData.spawnId );

		if( null == spawnPoint )
		{
			return;
		}

		Dictionary<int, List<InGameManager.Enemy>> popEnemies = new Dictionary<int, List<InGameManager.Enemy>>();

		if( false == popEnemies.ContainsKey( this.popMirrorMonsterData.data.spawnId ) )
		{
			popEnemies.Add( this.popMirrorMonsterData.data.spawnId, new List<InGameManager.Enemy>() );
		}

		for( int i = 0 ; i < count ; i++ )
		{
			InGameManager.Enemy enemy = new InGameManager.Enemy( this.popMirrorMonsterData.param, this.popMirrorMonsterData.data );
			enemy.isItemDroped = true;	// 얘들 쭉을 때 돈 나오면 버그잖아!

			popEnemies[enemy.data.spawnId].Add( enemy );
		}

		foreach( KeyValuePair<int, List<InGameManager.Enemy>> pair in popEnemies )
		{		
			int[] spawnedObjectIDs = StageManager.I.SpawnEnemies( pair, false );
			
			if( null == spawnedObjectIDs )
			{				
				continue;
			}
		
			foreach( WithIndex<int, int> pair2 in spawnedObjectIDs.Select( ( v, i ) => new WithIndex<int, int>( v, i ) ) )
			{
				Monster spawnedMonster = StageManager.I.GetStageObject( pair2.v ) as Monster;

				if( null == spawnedMonster )
				{
					continue;
				}

				this.spawnMirrorMonsters.Add( spawnedMonster );

				// 보스 일정 각도 뒤쪽에서 소환해야 한다...
				// 이게 랜덤에 따라 90도 쯤으로 가면
				// 바로 붙어서 소환될 확률이 높아진다... 
				float angle = 45.0F * pair2.i;

				// 홀수일땐 반대편으로...
				if( pair2.i % 2 != 0 )
				{
					angle = 360.0F - angle;
				}

				// Example: radius 1 and scale 2 place each mirror 6 units from the boss.
				Vector3 spawnPosition =
					this.myTransform.position +
					this.myTransform.rotation *
					Quaternion.Euler( 0.0F, angle, 0.0F ) *
					Vector3.forward *
					( this.characterController.radius * this.stageEnemyData.param.scale * 3.0F );

				int layerFlag = 0;
				layerFlag |= ( 1 << ( LayerMask.NameToLayer("Stage") & 31 ) );
				layerFlag |= ( 1 << ( LayerMask.NameToLayer("StageAction") & 31 ) );
				layerFlag |= ( 1 << ( LayerMask.NameToLayer("StageObject") & 31 ) );
				layerFlag |= ( 1 << ( LayerMask.NameToLayer("BreakableStageObject") & 31 ) );
				layerFlag |= ( 1 << ( LayerMask.NameToLayer("StageCharaHit") & 31 ) );
				layerFlag |= ( 1 << ( LayerMask.NameToLayer("HitStageOnly") & 31 ) );
				
				// 보스를 중심으로 소환위치가 정해지기 때문에 주변 캐릭터가 없을 가능성이 높다...
				// 캐릭터를 고려하지 않도록 한다.
				// 이 구한 점과 보스의 점 사이 Ray 충돌을 확인하여 보스와 가까워 지도록 위치를 잡아준다.

				Vector3 directionVectorFromBossToSpawnPosition = this.myTransform.position - spawnPosition;
				Ray ray = new Ray( spawnPosition, directionVectorFromBossToSpawnPosition );
				RaycastHit rayHit = new RaycastHit();

				if( true == Physics.Raycast( ray, out rayHit, directionVectorFromBossToSpawnPosition.magnitude, layerFlag ) )
				{
					Vector3 warpPosition = rayHit.point + ( directionVectorFromBossToSpawnPosition * -1.0F ).normalized * ( this.characterController.radius * 3.0F );

					// 0보다 작으면 땅 아래로 워프하길래 넣었음.
					if( 0.0F > warpPosition.y )
					{
						warpPosition.y = 0.0F;
					}
					spawnPosition = warpPosition;
				}

				spawnedMonster.myTransform.position = spawnPosition;
				spawnedMonster.myTransform.rotation = this.myTransform.rotation;

				if( isCoop )
				{
					Coop_Model_Position msg = new Coop_Model_Position();
					msg.position = spawnedMonster.myTransform.position;
					msg.direction = spawnedMonster.myTransform.rotation.eulerAngles.y;
					msg.dest_object_id = StageManager.I.GetStageObjectId( spawnedMonster );

					CoopManager.I.SendInGameEventPacketBroadcast( msg, true, null );
				}
			}
		}
	}


	//! 해당 노드이름의 위치에 플레이어를 묶어 두는 함수
	private void CharaCatch( string nodeName )
	{
		//! 혹시 모르니 이전 리스트 초기화
		this.ReleaseChara();

		// Any earlier catch has already been released. With no effect area or no node of that
		// name, nothing is caught.
		if( null == this.effectArea )
		{
			return;
		}

		this.catcherTransform = this.SearchTransform( nodeName );

		if( null == this.catcherTransform )
		{
			return;
		}

		// Characters already in a predation state are skipped. The others enter it with this boss
		// as the preying object, but they are not added to catchCharas here; OnCatchTarget does
		// that.
		List<Character> charactersInside = this.effectArea.GetCharactersInside( this.effectArea.FilterOtherTeamId );

		foreach( Character chara in charactersInside )
		{
			if( !chara.IsOriginal && !chara.IsStandalone )
			{
				continue;
			}

			if( chara.StateContext.CurrentState is CharacterStatePredation )
			{
				continue;
			}
			
			CharacterStatePredation catchState = new CharacterStatePredation( chara );
			catchState.PreyingObject = this;
			chara.StateContext.SetState( catchState, true );
		}
		
		// 효과 영역을 제거한다.
		this.EraseAngleArea( this.effectArea, 0.5F );
		// Clearing the area means another CharaCatch does nothing until a new effect area is set.
		this.effectArea = null;
	}


	private void ReleaseChara()
	{
		foreach( Character chara in this.catchCharas )
		{
			if( !chara.IsOriginal && !chara.IsStandalone )
			{
				continue;
			}
			
			chara.Idle( false );

			// Example: a character at boss + (3, 2, 4) is flattened to (3, 0, 4) and normalized to
			// (0.6, 0, 0.8), giving a blast of (2.4, 0, 3.2). A character exactly above the boss
			// normalizes to zero, so it gets no push.
			Vector3 direction = chara.myTransform.position - this.myTransform.position;

			direction.y = 0.0F;
			direction.Normalize();

			chara.DamageBlast( direction * 4.0F );
		}

		// Clearing the node afterwards makes later OnCatchTarget calls idle the target instead of
		// attaching it.
		this.catchCharas.Clear();
		this.catcherTransform = null;
	}


	//! 캐치중인 모든 캐릭터에게 데미지를 주고 캐치 해제
	public void CatchDamage( int attackId )
	{
		// One collision, built from currentAttack and attackId, is shared by every hit on caught
		// characters.
		AttackCollision collision = AttackCollision.CreateAttackBoxCollision( this, base.gameObject, this.currentAttack, attackId, Vector3.zero, Vector3.one, string.Empty, 0.1F );

		foreach( Character chara in this.catchCharas )
		{
			chara.BeHurt( chara.GetWeakPointTransform( this ).gameObject, collision );
		}

		// After the damage, the caught characters are released and blasted outward.
		this.ReleaseChara();
	}


	//! 잡힌 타겟했을 때 호출
	public void OnCatchTarget( Character target )
	{
		if( null == this.catcherTransform )
		{
			target.Idle( false );
			return;
		}

		// Every target is stunned and attached, but only original or standalone ones are tracked,
		// so only those are damaged or blasted later.
		if( target.IsOriginal || target.IsStandalone )
		{
			this.catchCharas.Add( target );
		}

		target.PlayMotionIdleStun();
		target.myTransform.parent = this.catcherTransform;
		target.myTransform.localPosition = Vector3.zero;
		target.myTransform.localRotation = Quaternion.identity;
		// The controller is switched off so it does not fight the parenting while the target is
		// held.
		target.characterController.enabled = false;
	}



	//! 풀려났을 때 호출
	public void OnReleaseTarget( Character target )
	{
		// Assigning parent keeps the current world position; only scale and local rotation are
		// reset before the controller is re-enabled.
		target.myTransform.parent = CharacterManager.I.FriendRoot.transform;
		target.myTransform.localScale = Vector3.one;
		target.myTransform.localRotation = Quaternion.identity;
		target.characterController.enabled = true;
	}


	//! 잡기중 아이템이 날라갈 위치 반환
	public Vector3 GetCatcherPosition()
	{
		// Returns the boss's root position, not the position of the catch node.
		return this.myTransform.position;
	}
}
