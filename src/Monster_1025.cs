/*
 * Runs a dragon-type middle monster that periodically summons minions and breathes fire. In Start
 * it finds four child summon points and picks a minion entry from the current stage: the one whose
 * group matches, whose appear value is 6 and whose clusterId is one above its own. Each Update
 * recounts the live minions of that entry and runs a countdown, and the AI's PopCount and
 * IsValidPop parameters are set from the result. PopEnemy spawns four copies, then moves each one
 * to a checked position and restarts the countdown. CreateFireBreath, FireDamage and Step read
 * their inputs from object[] args. fireBreathArea is shared by the area creation, the repeating
 * damage coroutine and OnActionEnd, which erases it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AISystem;

/// <summary>
/// 地獄ドラゴン
/// </summary>
public class Monster_1025 : MiddleMonster
{
	#region Constants
	/// <summary>
	/// 雑魚敵を出現させる待ち時間
	/// </summary>
	const float WaitPopMonsterTime = 20;
	#endregion

	#region Variables
	// AIコントローラ
	AIRuntimeController aiRuntimeController;

	// AI用パラメータ
	AISystem.BoolParameter isValidPopParameter; // 雑魚敵出現判定
	/// <summary>
	/// Written every frame by UpdatePopMonster with the number of live minions that match
	/// popMonsterData.
	/// </summary>
	AISystem.IntParameter popCountParameter; // 雑魚敵の数

	// 雑魚敵の出現タイマー
	float popMonsterTimer = 10;

	// 雑魚敵の出現地点
	Transform[] popPosTransform = new Transform[4];

	// 出現させる雑魚敵のデータ.
	InGameManager.Enemy popMonsterData;

	// 炎の吐く角度エリア
	AngleArea fireBreathArea;
	#endregion
	#region Functions

	protected override void Awake()
	{
		base.Awake();
	}
	
	// Use this for initialization
	protected override void Start()
	{
		base.Start();
		
		// 雑魚敵の出現位置
		popPosTransform[0] = StageObject.FindTransformInChildren(myTransform, "Summon_pos1");
		// Slots 0 to 3 are matched to spawn order in PopEnemy, so the i-th spawned minion takes
		// the i-th summon point.
		popPosTransform[1] = StageObject.FindTransformInChildren(myTransform, "Summon_pos2");
		popPosTransform[2] = StageObject.FindTransformInChildren(myTransform, "Summon_pos3");
		popPosTransform[3] = StageObject.FindTransformInChildren(myTransform, "Summon_pos4");

		// 出現させる雑魚敵のデータを入手.
		if( Singleton<InGameManager>.I.stages.ContainsKey(Singleton<InGameManager>.I.currentStageId) )
		{
			// Runs only when the current stage ID is a key in stages. Otherwise popMonsterData
			// stays null, UpdatePopMonster returns at once, and this dragon never summons.
			InGameManager.Stage pStage = Singleton<InGameManager>.I.stages[ Singleton<InGameManager>.I.currentStageId ];
			if( pStage != null )
			{
				// Find returns the first match or null. For example, with own group 3 and
				// clusterId 7, it selects the group-3 entry with appear 6 and clusterId 8. That
				// entry is the template copied four times in PopEnemy.
				popMonsterData = pStage.enemies.Find(o => o.data.group == stageEnemyData.data.group	// 敵のグループIDが一致する.
													&& o.data.appear == 6	// 出現を発動にする.
													&& o.data.clusterId == stageEnemyData.data.clusterId+1);	// 自分のクラスターIDと一致する+1する
			}
		}

		// AIコントローラの初期化
		EnemyAIController enemyController = controller as EnemyAIController;
		if (null != enemyController) 
		{
			aiRuntimeController = enemyController.aiRuntimeController;
			if (null != aiRuntimeController)
			{
				// 雑魚敵の数
				popCountParameter = (AISystem.IntParameter)aiRuntimeController.controller.GetParameter("PopCount");
				// Both parameters start in the not-ready state (0 minions, pop not allowed) until
				// UpdatePopMonster recomputes them.
				if(null!= popCountParameter)popCountParameter.Value = 0;

				// 雑魚敵の出現判定
				isValidPopParameter = (AISystem.BoolParameter)aiRuntimeController.controller.GetParameter("IsValidPop");
				if(null != isValidPopParameter)isValidPopParameter.Value = false;

				// 攻撃しない経過時間のカウンターを初期化
				aiRuntimeController.timeCounters.Add("AttackLessTime", 0.0f);
			}
		}
	}
	
	protected override void SetupShadow()
	{
		// Bones are looked up only while the list is empty, so repeated calls don't add duplicate
		// shadows.
		if( shadows.Count == 0 )
		{
			string[] bone_name_list  = { "Spin", "tail_center" };
			SearchShadows( bone_name_list, myTransform, ref shadows );
		}
		base.SetupShadow( 0.9f );
	}

	protected override void Update()
	{
		base.Update();
		
		// すでに出現している
		if (null == aiRuntimeController) 
		{
			// Covers the case where the AI runtime controller was not yet available in Start. On
			// the first frame it is found, the pop parameters are reset and the monster releases
			// caught characters, becomes visible and hittable, and goes idle. After that
			// aiRuntimeController is non-null, so this block does not run again.
			EnemyAIController enemyController = controller as EnemyAIController;
			if (null != enemyController) 
			{
				aiRuntimeController = enemyController.aiRuntimeController;
				if (null != aiRuntimeController)
				{
					// 雑魚敵の数
					popCountParameter = (AISystem.IntParameter)aiRuntimeController.controller.GetParameter("PopCount");
					if( null != popCountParameter ) popCountParameter.Value = 0;
					
					// 雑魚敵の出現判定
					isValidPopParameter = (AISystem.BoolParameter)aiRuntimeController.controller.GetParameter("IsValidPop");
					if( null != isValidPopParameter ) isValidPopParameter.Value = false;

					// リセット
					ReleaseAllCatchCharacter(false);
					SetShowRender(true);			// 描画オン
					SetHitMode(true);				// 判定オン
					Idle();							// 待機へ移行させる
				}
			}
		}
		
		// 雑魚敵の出現処理
		UpdatePopMonster();
	}
	
	/// <summary>
	/// 移動（歩き）の再生.
	/// </summary>
	public override void PlayMotionWalk()
	{
		// Walking is played through the run motion.
		PlayMotionRun();
	}

	/// <summary>
	/// アクションスキル終了時に使用するように派生先からコールしろ.
	/// </summary>
	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);
		
		// Clearing the field also ends the FireDamageImp loop, because its next check finds null.
		if( null != fireBreathArea )
		{
			EraseAngleArea( fireBreathArea, 0.0f );
			fireBreathArea = null;
		}
	}

	/// <summary>
	/// 雑魚敵の出現更新.
	/// </summary>
	protected void UpdatePopMonster()
	{
		// なにも条件が無ければ戻る.
		if( null == popMonsterData || null == isValidPopParameter )
			return;
		
		// 出現している雑魚敵を数える.
		List<Character> monsters = new List<Character>();
		// A minion counts as live when its group, appear and clusterId all equal those of
		// popMonsterData.
		monsters = Singleton<CharacterManager>.I.GetEnemies().FindAll(o => o.stageEnemyData.data.group == popMonsterData.data.group
										&& o.stageEnemyData.data.appear == popMonsterData.data.appear
										&& o.stageEnemyData.data.clusterId == popMonsterData.data.clusterId );
		popCountParameter.Value = monsters.Count; // 数を保存して、セレクターで使用する.
		// For example, 2 minions alive gives PopCount 2 and IsValidPop false. With 0 alive,
		// IsValidPop is true unless the timer below is still running.
		isValidPopParameter.Value = (0== monsters.Count); // すでに出現していたら、判定NGにする.

		// タイマー判定.
		if( 0.0f < popMonsterTimer )
		{
			// While the timer is positive, the flag is forced false whatever the count. From the
			// initial 10, the first summon is allowed after about 10 seconds of DeltaTime3D; after
			// each PopEnemy the wait is 20.
			isValidPopParameter.Value = false;
			popMonsterTimer -= Singleton<TimeManager>.I.DeltaTime3D;
			if( 0.0f >= popMonsterTimer )
			{
				// Clamped so an overshoot such as -0.016 does not carry over. The timer then stays
				// at zero until PopEnemy sets it again.
				popMonsterTimer = 0;
			}
		}
	}

	/// <summary>
	/// 雑魚敵の出現命令を行う.
	/// </summary>
	void PopEnemy()
	{
		// 出現数
		int popCount = 4;

		// Retryの時の対応.
		bool isCoop = Singleton<CoopManager>.IsValid () && Singleton<CoopManager>.I.IsCoop;
		// In co-op only the room owner spawns, and other clients return here. Outside co-op isCoop
		// is false and spawning runs locally.
		bool isOwner = isCoop && Singleton<CoopManager>.I.IsRoomOwner();
		if( isCoop && !isOwner ) 
			return;
		
		// モンスターの設定を取得.
		InGameManager.Enemy enemy = baseData as InGameManager.Enemy;
		// Any failed lookup (baseData, its data, or its spawn point) returns before anything
		// spawns, and the timer is left unchanged.
		if( null == enemy ) {
			return;
		}
		
		// 敵データ.
		QuestGenerateModel.Stage.Enemy data = enemy.data;
		if( null == data )
			return;
		
		// データのスポーン地点を取得.
		EnemySpawnPoint spawnPoint = Singleton<StageManager>.I.GetEnemySpawnPoint (data.spawnId);
		if (null == spawnPoint) {
			return;
		}
		
		// 出現予定のモンスターたちを作成.
		Dictionary<int,List<InGameManager.Enemy>> enemies = new Dictionary<int, List<InGameManager.Enemy>> ();
		// The dictionary is new, so the key is always absent here. All four copies go into one
		// list keyed by the minion's spawnId, which is the shape SpawnEnemies takes.
		if( false == enemies.ContainsKey(popMonsterData.data.spawnId) )
		{ // キーが存在しなかったら作成する.
			enemies.Add (popMonsterData.data.spawnId, new List<InGameManager.Enemy> ());
		}

		// モンスターを生成
		for (int i = 0; i < popCount; ++i) 
		{
			// Each copy is built from the template's param and data, and isItemDroped is set on
			// every copy.
			InGameManager.Enemy copyEnemy = new InGameManager.Enemy( popMonsterData.param, popMonsterData.data);
			copyEnemy.isItemDroped = true;
			enemies[copyEnemy.data.spawnId].Add(copyEnemy);
		}
		
		// モンスターを出現させる.
		foreach( var monsterData in enemies )
		{
			// モンスターの出現.
			int[] objectIds = Singleton<StageManager>.I.SpawnEnemies (monsterData, false);
			// A null result skips this group, so nothing is placed or broadcast for it.
			if (null == objectIds)
				continue;
			
			// indexedId pairs each object ID with its index i, which selects the summon point. Indices
			// past the end of popPosTransform are skipped below.
			foreach (var indexedId in objectIds.Select((v,i) => new WithIndex<int, int>(v,i)))
			{
				Character entity = Singleton<StageManager>.I.GetStageObject (indexedId.v) as Character;
				if (null == entity)
					continue;
				
				// 出現させる位置を調整する.
				// Characterの出現時に、すでに存在するCharacterの上に被っている可能性.
				// 被っている状態で攻撃判定が発生すると、スカる可能性がある.
				if(null == characterController)
					continue;
				if( popPosTransform.Length <= indexedId.i )
					continue;
				
				// 自身の位置に被るような箇所から出現させない対応を行う.
				Vector3 popPosition = popPosTransform[indexedId.i].position;
				if( null != entity.characterController )
				{
					// Mask of stage collision layers, used to detect a wall between the dragon and
					// the spawned minion.
					int stageMask = 0;
					stageMask |= 1 << (int)LayerMask.NameToLayer("Stage");
					stageMask |= 1 << (int)LayerMask.NameToLayer("StageAction");
					stageMask |= 1 << (int)LayerMask.NameToLayer("StageObject");
					stageMask |= 1 << (int)LayerMask.NameToLayer("BreakableStageObject");
					stageMask |= 1 << (int)LayerMask.NameToLayer("StageCharaHit");		// 未確認だが必要かもしれない項目.
					stageMask |= 1 << (int)LayerMask.NameToLayer("HitStageOnly");		// 未確認だが必要かもしれない項目.
					
					// The ray goes from the dragon toward the minion's summon point and is
					// limited to the distance between them.
					Vector3 vec = popPosition - myTransform.position;
					Ray ray = new Ray(myTransform.position, vec);
					RaycastHit raycastHit = new RaycastHit();
					if( Physics.Raycast(ray, out raycastHit, vec.magnitude, stageMask) )
					{ // 何かにあたる: 生成する対象からの方向に向かって生成位置を調整する.
						// The new spot is moved from the hit point back toward the dragon by 2.5
						// times the minion's controller radius. For example, a radius of 0.8 puts
						// it 2 units from the wall.
						Vector3 correctionPos = raycastHit.point + (vec * (-1.0f)).normalized*(entity.characterController.radius*2.5f);	// 2.5mくらい調整する.
						// Only a negative height is raised to 0; any height above zero is kept.
						if(0.0f > correctionPos.y) {
							correctionPos.y = 0.0f;	// 地下に潜り込まないように調整する.
						}
						popPosition = correctionPos;
					}
				}
				
				// 出現位置が、ステージ内か判定する.
				int groundMask = 0;
				groundMask |= 1 << (int)LayerMask.NameToLayer("Stage");
				groundMask |= 1 << (int)LayerMask.NameToLayer("StageCharaHit");		// 未確認だが必要かもしれない項目.
				Ray ray_ground = new Ray( popPosition, Vector3.down );					// 下方向は確認済み.
				// The position must have Stage or StageCharaHit geometry straight below and in
				// each of the four horizontal world directions. If any of the five rays misses,
				// the minion is placed at the dragon's own position.
				if( Physics.Raycast( ray_ground, float.PositiveInfinity, groundMask ) )
				{ // 床に当たっている.
					Ray ray_arounds;
					ray_arounds = new Ray( popPosition, Vector3.forward );		// 前
					if( Physics.Raycast( ray_arounds, float.PositiveInfinity, groundMask ) )
					{
						ray_arounds = new Ray( popPosition, Vector3.back );		// 後
						if( Physics.Raycast( ray_arounds, float.PositiveInfinity, groundMask ) )
						{
							ray_arounds = new Ray( popPosition, Vector3.right );	// 右
							if( Physics.Raycast( ray_arounds, float.PositiveInfinity, groundMask ) )
							{
								ray_arounds = new Ray( popPosition, Vector3.left );	// 左
								if( Physics.Raycast( ray_arounds, float.PositiveInfinity, groundMask ) )
								{
									// 正常な位置に出現できた.
								}
								else
								{ // 左に何もない.
									popPosition = myTransform.position;
								}
							}
							else
							{ // 右に何もない.
								popPosition = myTransform.position;
							}
						}
						else
						{ // 後ろに何もない.
							popPosition = myTransform.position;
						}
					}
					else
					{ // 前に何もない.
						popPosition = myTransform.position;
					}
				}
				else
				{ // 床がない.
					popPosition = myTransform.position;
				}
				// Because every failed check falls back to the dragon's position, a minion that
				// would land off the stage appears at the boss instead.
				entity.myTransform.position = popPosition;
				
				// 基本的に今召喚している対象が向いている方向に出現させる.
				entity.myTransform.rotation = myTransform.rotation;
				
				// ボスが攻撃対象にしているキャラクターをヘイトにする.
				if (null != TargetObject)
				{
					entity.AddHate (TargetObject, 0.0f, 1.0f);
				}
				
				// Each minion's final position and yaw are broadcast, so other clients place their
				// copies the same way as the owner.
				if ( isCoop ) 
				{
					// データ送信.
					Coop_Model_Position setEventData = new Coop_Model_Position ();
					setEventData.position = entity.myTransform.position;
					setEventData.direction = entity.myTransform.rotation.eulerAngles.y;
					setEventData.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(entity);
					Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Position> (setEventData);
				}
			}
		}
		
		// The cooldown restarts only after a full spawn pass, and UpdatePopMonster keeps
		// IsValidPop false for the next 20 seconds.
		popMonsterTimer = WaitPopMonsterTime;
	}
	
	/// <summary>
	/// 炎の吐く角度エリアを生成する.
	/// </summary>
	void CreateFireBreath(object[] args)
	{
		// args[0] chooses create or erase. On create, args[1] to args[3] are passed to
		// CreateAngleArea; on erase, args[3] is the erase time.
		bool isCreate = (bool)args[0];

		// 炎を吐き開始.
		if( isCreate )
		{
			// 炎を生成する.
			fireBreathArea = CreateAngleArea( (float)args[1], (float)args[2], (float)args[3], Color.red );
		}
		// 炎を吐き終わり.
		else
		{
			// 炎を削除する.
			if( null != fireBreathArea )
			{
				EraseAngleArea( fireBreathArea, (float)args[3] );
				fireBreathArea = null;
			}
		}
	}
	
	/// <summary>
	/// 炎のダメージ.
	/// </summary>
	void FireDamage(object[] args)
	{
		// attackID must be a valid index into currentAttack.hitDatas. spaceTime is the full time
		// between damage ticks.
		int attackID = (int)args[0];	// 使用しているAttackのID.
		float spaceTime = (float)args[1];	// 炎が出てる間隔.
		
		// 炎のダメージを与える.
		StartCoroutine( FireDamageImp( attackID, spaceTime ) );
	}

	/// <summary>
	/// 炎のダメージを与える.
	/// </summary>
	IEnumerator FireDamageImp(int attackID, float spaceTime)
	{
		// 炎のダメージ.
		yield return new WaitForSeconds( spaceTime*0.5f );
		// 炎の共通データが有効な場合のみ稼働.
		if( null != fireBreathArea )
		{
			// Each tick waits half the interval, hurts every character inside the cone that passes
			// the area's FilterOwner, waits the other half, then starts a new coroutine. For
			// example, spaceTime 1.0 gives hits at 0.5 s, 1.5 s, 2.5 s and so on, until
			// fireBreathArea is null.
			List<Character> charas = fireBreathArea.GetCharactersInside( fireBreathArea.FilterOwner );
			// A new AttackCollision is added to the area's object on every tick. It carries this
			// monster as attacker, along with its AttackValue and Hit.
			AttackCollision ac = fireBreathArea.gameObject.AddComponent< AttackCollision >();
			ac.SetupAttacker(this);
			ac.attack.IsFlying = true;	// 足下にHITEffect出してほしくない.
			ac.SetCollisionData( 1.0f, AttackValue, Hit );
			// Attack、ステータス、HitData生成
			if( null != currentAttack )
			{
				ac.hit = currentAttack.hitDatas[attackID];
			}

			foreach( Character chara in charas )
			{
				chara.BeHurt( chara.gameObject, ac );
			}
		
			// 炎のダメージ.
			yield return new WaitForSeconds( spaceTime*0.5f );
		
			StartCoroutine( FireDamageImp( attackID, spaceTime ) );
		}
	}

	void Step(object[] args)
	{
		float angle = (float)args[0];
		float speed = (float)args[1];

		// Step applies only while the current state is a CharacterStateAction; otherwise it does
		// nothing.
		CharacterStateAction state = StateContext.CurrentState as CharacterStateAction;
		if( null == state )
			return;
		
		// Sets the action state's move direction as a yaw of args[0] degrees about the vertical
		// axis, and its speed as args[1].
		state.moveRotation  = Quaternion.Euler( 0, angle, 0 );
		state.moveSpeed = speed;
	}
	#endregion
}
