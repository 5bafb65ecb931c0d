/*
 * Runs a boss that raises a timed, breakable barrier, grabs players and spawns minions. Start
 * finds the stage entries with the same group and appear value 6 whose val1 is one and two higher
 * than this boss's: the first supplies barrier HP and defence, the second is the minion template.
 * Every frame, Update feeds the AI parameters SpawnCount, IsBarrier and IsWaitBarrier, runs the
 * barrier and cooldown timers, and catches players while a grab radius is set. While the barrier
 * is up, Damage sends hits into barrierLife instead of the boss, and CreateDamageData uses the
 * barrier monster's block values. The barrier ends on timeout through DEFAULT mode, which calls
 * DestroyBarrier, or when its HP runs out through BAD_STATUS, which calls BrakBarrier.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class Monster_2009 : BossMonster
{
	/// <summary>
	/// Seconds used by CreateBarrier for both the barrier lifetime and the cooldown that follows
	/// it.
	/// </summary>
	private const float LimitBarrierTime = 30.0f;		// バリア時間 
	
	
	
	private float catcherRadius = 0.0f;
	/// <summary>
	/// Its param.hp sets the barrier HP, and its monsterId selects the defence table used while the
	/// barrier is up.
	/// </summary>
	private InGameManager.Enemy barrierMonsterData;
	/// <summary>
	/// Template copied for each minion in PopEnemy and used in Update to count living minions.
	/// </summary>
	private InGameManager.Enemy popMonsterData;
	
	private AISystem.IntParameter spawnCountParameter;
	private AISystem.BoolParameter isBarrierParameter;
	private AISystem.BoolParameter isWaitBarrierTimeParameter;
	private bool isBarrier = false;			// バリア貼っている状態であるか 
	private int  barrierLife = 0;			// バリアの状態である場合の体力 
	private float barrierTime = 0.0f;		// バリアの時間 
	private float waitBarrierTime = 0.0f;	// バリアを貼るまでの間隔（使用しない時間
	
	
	//----- method -----
	protected override void Awake()
	{
		base.Awake();
	}
	
	
	protected override void Start()
	{
		base.Start();
		
		//---- Search stage
		InGameManager.Stage searchStage = null;
		// Takes the first stage whose enemy list holds this enemy; if none does, both data fields
		// stay null, so barrier HP is 0 and PopEnemy does nothing.
		foreach( var pair in Singleton<InGameManager>.I.stages ){
			if(pair.Value.enemies.Contains(stageEnemyData)) {
				searchStage = pair.Value;
				break;
			}
		}
		if(null != searchStage) {
			barrierMonsterData = searchStage.enemies.Find( o =>
				(o.data.group == stageEnemyData.data.group)
				 && (o.data.val1 == stageEnemyData.data.val1 + 1)
				 && (o.data.appear == 6)
			);
			
			popMonsterData = searchStage.enemies.Find( o =>
				(o.data.group == stageEnemyData.data.group)
				 && (o.data.val1 == stageEnemyData.data.val1 + 2)
				 && (o.data.appear == 6)
			);
		}
		
		
		EnemyAIController controller = this.controller as EnemyAIController;
		if(null != controller && null != controller.aiRuntimeController) {
			const string SpawnCountParaName = "SpawnCount";
			spawnCountParameter = controller.aiRuntimeController.controller.GetParameter(SpawnCountParaName) as AISystem.IntParameter;
			if(null != spawnCountParameter) {
				spawnCountParameter.Value = 0;
			}

			const string IsBarrierParaName = "IsBarrier";
			isBarrierParameter = controller.aiRuntimeController.controller.GetParameter(IsBarrierParaName) as AISystem.BoolParameter;
			if(null != isBarrierParameter) {
				isBarrierParameter.Value = isBarrier;
			}

			const string IsWaitBarrierParaName = "IsWaitBarrier";
			isWaitBarrierTimeParameter = controller.aiRuntimeController.controller.GetParameter(IsWaitBarrierParaName) as AISystem.BoolParameter;
			if(null != isWaitBarrierTimeParameter) {
				isWaitBarrierTimeParameter.Value = false;
			}
		}
	}
	
	
	protected override void OnDestroy()
	{
		StopEffect(Monster.Effect.QueenBeeBarrier);
		base.OnDestroy();
	}
	
	
	protected override void SetupShadow()
	{
		// Shadow bones are collected only when the list is empty; later calls reuse them.
		if(shadows.Count == 0) {
			string[] itns = {
				"Head",
				"UpperArm_Back_L",
				"ForeArm_Back_L",
				"Hand_Back_L",
				"UpperArm_Back_R",
				"ForeArm_Back_R",
				"Hand_Back_R",
				"UpperArm_Side_L",
				"ForeArm_Side_L",
				"Hand_Side_L",
				"UpperArm_Side_R",
				"ForeArm_Side_R",
				"Hand_Side_R",
				"Tail1","Tail2",
			};
			SearchShadows(itns, myTransform, ref shadows );
		}
		
		const float MinScale = 0.75f;
		
		base.SetupShadow( MinScale );
	}
	
	
	protected override void Update()
	{
		base.Update();
		
		
		//---- effect attached motion is could not finish
		if(null == spawnCountParameter) {
			EnemyAIController controller = this.controller as EnemyAIController;
			if(null != controller && null != controller.aiRuntimeController) {
				const string SpawnCountParaName = "SpawnCount";
				spawnCountParameter = controller.aiRuntimeController.controller.GetParameter(SpawnCountParaName) as AISystem.IntParameter;
				if(null != spawnCountParameter) {
					spawnCountParameter.Value = 0;
				}
				
				const string IsBarrierParaName = "IsBarrier";
				isBarrierParameter = controller.aiRuntimeController.controller.GetParameter(IsBarrierParaName) as AISystem.BoolParameter;
				if(null != isBarrierParameter) {
					isBarrierParameter.Value = isBarrier;
				}
	
				const string IsWaitBarrierParaName = "IsWaitBarrier";
				isWaitBarrierTimeParameter = controller.aiRuntimeController.controller.GetParameter(IsWaitBarrierParaName) as AISystem.BoolParameter;
				if(null != isWaitBarrierTimeParameter) {
					isWaitBarrierTimeParameter.Value = false;
				}
				
				
				this.SetHitMode(true);
				this.ReleaseAllCatchCharacter(false);
				this.DestroyBarrier();
				this.Idle();
			}
		}
		
		
		if(null != spawnCountParameter && null != popMonsterData) {
			// SpawnCount counts every current enemy whose group, val1 and appear match the minion
			// entry, including ones that were not spawned by PopEnemy.
			List<Character> children = Singleton<CharacterManager>.I.GetEnemies().FindAll( o =>
				(o.stageEnemyData.data.group == popMonsterData.data.group)
				 && (o.stageEnemyData.data.val1 == popMonsterData.data.val1)
				 && (o.stageEnemyData.data.appear == popMonsterData.data.appear)
			);
			spawnCountParameter.Value = children.Count;
		}
		
		
		if(0 < catcherRadius && null != CatchTransform) {
			Vector3 pos = (myTransform.position + CatchTransform.position) * 0.5f;

			List<Character> friends = Singleton<CharacterManager>.I.SearchValidFriends();
			foreach(Character character in friends) {
				if(!character.IsOriginal && !character.IsStandalone)
					continue;
				if(character.StateContext.CurrentState is CharacterStatePredation)
					continue;

				Vector3 characterPos = character.GetCenterPosition();
				if((characterPos - pos).sqrMagnitude < (catcherRadius * catcherRadius)) {
					CatchCharacter(character );
				}
			}
		}
		
		
		// Barrier timers run only where IsOriginal or IsStandalone is true.
		if(IsOriginal || IsStandalone) {
			// Counts down while the barrier is up and has HP left; reaching 0 requests DEFAULT
			// mode.
			if(isBarrier && 0 < barrierLife && 0.0f < barrierTime) {
				barrierTime -= Singleton<TimeManager>.I.DeltaTime3D;
				if(0.0f >= barrierTime) {
					ModeChange((int)StatusDelegate.mode.DEFAULT);
				}
			}
			else {
				// バリアを貼る機会というか間隔というか…
				if(0.0f < waitBarrierTime) {
					// Cooldown runs only while no barrier is up, and it is clamped at 0; e.g. 0.3
					// left with a 0.5 step becomes 0, so IsWaitBarrier turns false.
					waitBarrierTime -= Singleton<TimeManager>.I.DeltaTime3D;
					if(0.0f > waitBarrierTime) {
						waitBarrierTime = 0.0f;
					}
				}
				if(null != isWaitBarrierTimeParameter) {
					isWaitBarrierTimeParameter.Value = (0.0f < waitBarrierTime);
				}
			}
		}
	}
	
	private void SetStateCautionIdle() {
		PlayEffect( Monster.Effect.QueenBeeCaution, "Root", Vector3.zero );
		
		Singleton<SoundManager>.I.Play(SoundManager.SE.se_as_12009000_1, false, 0f );
		
		//---- Set State
		const float dokidokiMan = 0.1f;
		const float walkSpeed = 0.3f;
		// For example, a base run speed of 2 gives both run speeds as 6; walk speed is fixed at
		// 0.3.
		float dokidokiRunSpeed = base.GetRunSpeed() * 3.0f;
		this.StateContext.SetState(new MonsterStateCautionIdle( this, dokidokiMan, walkSpeed, dokidokiRunSpeed, dokidokiRunSpeed, false ), true);
	}
	
	
	/// <summary>
	/// After every action, the boss is shown again, hit mode is restored, and the grab ends with
	/// ReleaseAllCatchCharacter(true).
	/// </summary>
	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);
		
		SetShowRender(true);
		SetHitMode(true);
		ReleaseChara();
	}
	
	
	public override void Death(int skillId, StageObject attacker)
	{
		SetShowRender(true);
		SetHitMode(true);
		// Frees held characters before the base death handling runs.
		ReleaseChara();
		
		base.Death(skillId, attacker);
	}
	
	
	private void StartCatch(object[] args)
	{
		string targetTransformName = (string)args[0];
		float catchRadius = (float)args[1];
		
		ReleaseAllCatchCharacter(false);
		
		Transform startTransform = SearchTransform(targetTransformName);
		if(null == startTransform) {
			return;
		}
		
		// Scale falls back to 1 when there is no stage data.
		float myScale = 1.0f;
		if(null != stageEnemyData)
			myScale = stageEnemyData.param.scale;
		SetCatchTransform(startTransform);
		catcherRadius = myScale * catchRadius;
	}
	
	
	private void EndCatch()
	{
		catcherRadius = 0.0f;
	}
	
	
	private void ReleaseChara()
	{
		EndCatch();
		ReleaseAllCatchCharacter(true);
	}
	
	
	/// <summary>
	/// Unlike Monster_2008, only characters already held are hurt, with no radius check; the grab
	/// always ends afterwards.
	/// </summary>
	public void CatchDamage(int attackId)
	{
		AttackCollision ac = AttackCollision.CreateAttackBoxCollision(this, gameObject, currentAttack, attackId, Vector3.zero, Vector3.one, string.Empty, 0.1f);
		
		Character[] catchCharacters = GetCatchCharacters();
		if(null != catchCharacters) {
			//---- Get Hit Transform, Hit
			foreach(Character target in catchCharacters) {
				target.BeHurt(target.GetWeakPointTransform(this).gameObject, ac);
			}
		}
		
		ReleaseChara();
	}
	
	
	private void PopEnemy(int count)
	{
		//---- Check Coop(Can not pop enemy other player)
		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		// In co-op, only the room owner spawns; other players get the positions from the broadcast
		// below.
		bool isOwner = isCoop && Singleton<CoopManager>.I.IsRoomOwner();
		if(isCoop && !isOwner) {
			return;
		}
		
		//---- Check 
		if(null == popMonsterData)
			return;
		
		InGameManager.Enemy enemyData = baseData as InGameManager.Enemy;
		if(null == enemyData)
			return;

		QuestGenerateModel.Stage.Enemy data = enemyData.data;
		if(null == data)
			return;
		
		// Needs this boss's own spawn point to exist, although the minions are keyed under the
		// minion entry's spawnId.
		EnemySpawnPoint spawnPoint = Singleton<StageManager>.I.GetEnemySpawnPoint(data.spawnId);
		if(null == spawnPoint)
			return;
		
		//----
		Dictionary<int, List<InGameManager.Enemy>> enemyTable = new Dictionary<int, List<InGameManager.Enemy>>();
		
		// The table only ever has one key, so all copies are spawned in a single SpawnEnemies
		// call.
		if(!enemyTable.ContainsKey(popMonsterData.data.spawnId)) {
			enemyTable.Add(popMonsterData.data.spawnId, new List<InGameManager.Enemy>());
		}
		
		for(int i = 0; i < count; ++i) {
			// Each minion is a fresh Enemy built from the template's param and data, flagged with
			// isItemDroped set to true.
			InGameManager.Enemy copyEnemy = new InGameManager.Enemy(popMonsterData.param, popMonsterData.data);
			copyEnemy.isItemDroped = true;
			
			enemyTable[copyEnemy.data.spawnId].Add(copyEnemy);
		}
		
		
		foreach(var pair in enemyTable) {
			int[] stageObjectIds = Singleton<StageManager>.I.SpawnEnemies(pair);
			if(null == stageObjectIds) {
				continue;
			}
			
			foreach(var wp in stageObjectIds.Select((v, i) => new { v, i })) {
				Character character = Singleton<StageManager>.I.GetStageObject(wp.v) as Character;
				if(null == character)
					continue;

				//--- pos
				if(null == characterController)
					continue;

				// Spreads minions evenly around the boss's facing, e.g. 3 minions give 0, 120 and
				// 240 degrees, at controller radius times scale, e.g. 1.2 × 1.5 = 1.8.
				float yRotate = 360.0f / stageObjectIds.Count();
				Vector3 pos = myTransform.position + (myTransform.rotation * Quaternion.Euler(0f, yRotate * wp.i, 0f) * Vector3.forward) * (characterController.radius * stageEnemyData.param.scale );
				character.myTransform.position = pos;
				character.myTransform.rotation = myTransform.rotation;
                
                // coop
                if (isCoop)
                {
					// Sends the final position and yaw, addressed by stage object ID, so partners
					// match the owner's layout.
					Coop_Model_Position res = new Coop_Model_Position();
					res.position = character.myTransform.position;
					res.direction = character.myTransform.rotation.eulerAngles.y;
					res.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(character);
					Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Position>(res, true, null);
                }
			}
		}
	}
	
	
	public override int Damage(DamageData damage)
	{
		// The barrier intercepts only damage whose attacker is a Character; anything else goes to
		// base.Damage.
		if(isBarrier) {
			Character character = damage.Attacker as Character;
			if(null != character) {
				// Projectile hits are fully blocked with a guard sound.
				if(damage.IsProjectileWeapon) {
					Singleton<SoundManager>.I.Play(SoundManager.SE.guard, false, 0f );
					
					return 0;
				}
				else {
					if(Refer.WeaponAttribute.Beat == damage.AttackerWeaponAttribute) {
						// Beat weapons deal the barrier's remaining HP, e.g. 500 left becomes 500
						// damage, so one beat hit plus any element damage breaks it.
						damage.DamageValue = barrierLife;
					}
					
					// Element damage is subtracted too; returning 0 keeps the boss's own HP
					// untouched.
					barrierLife -= damage.DamageValue + damage.ElementDamageValue;
					
					PlayDamageEffect( this, damage, damage.DamageValue, damage.ElementDamageValue, damage.AttackerPosition );
					
					//---- Has Crashed
					if(0 >= barrierLife) {
						ModeChange((int)StatusDelegate.mode.BAD_STATUS);
					}
					else {
						PlayEffect(Monster.Effect.QueenBeeBarrierDamage, "Root", Vector3.zero );
					}
					
					return 0;
				}
			}
		}
		
		return base.Damage(damage);
	}
	
	
	protected override DamageData CreateDamageData(GameObject hitObj, AttackCollision ac, bool isBackAttack)
	{
		MonsterTable.Data monsterData = null;
		// With the barrier up, the block values come from the barrier monster's table, while
		// DefenseValue and the element-invalid flags are kept from the boss's own defence.
		if(isBarrier && null != barrierMonsterData) {
			monsterData = MonsterTable.Datas[(int)barrierMonsterData.param.monsterId];
		}
		
		//---- kind of old code 
		StageObject.Defence dfNew = defence;
		if(null != monsterData) {
			dfNew = new StageObject.Defence();
			dfNew.DefenseValue = defence.DefenseValue;

			dfNew.WeaponAttributeBlock.SlashBlock = monsterData.slashBlock;
			dfNew.WeaponAttributeBlock.BeatBlock = monsterData.beatBlock;
			dfNew.WeaponAttributeBlock.StabBlock = monsterData.stabBlock;
			dfNew.WeaponAttributeBlock.MagicBlock = monsterData.magicBlock;

			dfNew.AttributeBlock.FireBlock = monsterData.fireBlock;
			dfNew.AttributeBlock.WaterBlock = monsterData.waterBlock;
			dfNew.AttributeBlock.ThunderBlock = monsterData.thunderBlock;
			dfNew.AttributeBlock.DarkBlock = monsterData.darkBlock;
			dfNew.AttributeBlock.LightBlock = monsterData.lightBlock;

			dfNew.ElementInvalid.IsFireInvalid = defence.ElementInvalid.IsFireInvalid;
			dfNew.ElementInvalid.IsWaterInvalid = defence.ElementInvalid.IsWaterInvalid;
			dfNew.ElementInvalid.IsThunderInvalid = defence.ElementInvalid.IsThunderInvalid;

			dfNew.StatusAilmentsBlock.faint = monsterData.faint;
			dfNew.StatusAilmentsBlock.flame = monsterData.flame;
			dfNew.StatusAilmentsBlock.slow = monsterData.slow;
			dfNew.StatusAilmentsBlock.shock = monsterData.shock;
			dfNew.StatusAilmentsBlock.poison = monsterData.poison;
			dfNew.StatusAilmentsBlock.dark = monsterData.dark;
			dfNew.StatusAilmentsBlock.freeze = monsterData.freeze;
			dfNew.StatusAilmentsBlock.knockBack[0] = monsterData.knockBack1;
			dfNew.StatusAilmentsBlock.knockBack[1] = monsterData.knockBack2;
			dfNew.StatusAilmentsBlock.knockBack[2] = monsterData.knockBack3;
		}
		// Without a barrier, or without barrier data, the boss's own defence is passed unchanged.
		DamageData damage = ac.CreateDamageData (dfNew, isBackAttack);
		damage.HitObjName = hitObj.name;
		
		return damage;
	}
	
	
	public void ModeChange(int mode)
	{
		const string ChargeAction = "act_12009204";
		
		string startAction = string.Empty;
		// Only CHANGE gets a start action; unlike Monster_2008, the state is set even when the
		// mode is unchanged.
		if((int)StatusDelegate.mode.CHANGE == mode)
			startAction = ChargeAction;
		
		{
			MonsterStateModeChange newState = new MonsterStateModeChange(this);
			newState.Setup(mode, startAction, 0.0f);
			this.StateContext.SetState(newState, true);
		}
	}
	
	
	public override void OnModeChange(int id)
	{
		// Modes other than DEFAULT and BAD_STATUS change nothing here.
		if((int)StatusDelegate.mode.DEFAULT == id) {
			DestroyBarrier();
		}
		else if((int)StatusDelegate.mode.BAD_STATUS == id) {
			BrakBarrier();
		}
	}
	
	public void CreateBarrier()
	{
		// Barrier HP comes from the barrier entry's hp, or is 0 when there is no entry.
		barrierLife = (null == barrierMonsterData) ? 0 : barrierMonsterData.param.hp.value;
		barrierTime = LimitBarrierTime;
		// The cooldown is armed now but only counts down after the barrier is gone.
		waitBarrierTime = LimitBarrierTime;
		isBarrier = true;
		
		if(null != isBarrierParameter) {
			isBarrierParameter.Value = isBarrier;
		}
		
		PlayEffect(Monster.Effect.QueenBeeBarrier, "Root", Vector3.zero);
	}
	
	
	public void BrakBarrier()
	{
		// Clears the barrier like DestroyBarrier, but plays the act_12009205 action instead of
		// idling.
		barrierLife = 0;
		barrierTime = 0;
		
		StopEffect(Monster.Effect.QueenBeeBarrier);
		isBarrier = false;

		if(null != isBarrierParameter) {
			isBarrierParameter.Value = isBarrier;
		}
		
		CharacterStateAction newState = new CharacterStateAction(this);
		newState.SetupSkillPath("act_12009205", Character.ActingActionMode.Normal);
		this.StateContext.SetState(newState);
	}
	
	
	public void DestroyBarrier()
	{
		barrierLife = 0;
		barrierTime = 0;
		
		StopEffect(Monster.Effect.QueenBeeBarrier);
		isBarrier = false;
		
		if(null != isBarrierParameter) {
			isBarrierParameter.Value = isBarrier;
		}
		
		// Used for timeout and for the Update reset; returns the boss to idle.
		Idle(false);
	}
	
}
