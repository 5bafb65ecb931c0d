/*
 * Runs a boss that shields itself with a hit-counting barrier, summons pairs of helper monsters,
 * pulls players toward marked spots to catch them, and marks players in its sensor area before
 * hitting them with a rule attack. Start reads the barrier size and downtime from the stage enemy
 * data, finds the helper entry to summon, and binds three AI parameters. Update then regrows the
 * barrier, gates rules and pops through those parameters, and applies the pull. Damage and
 * EvaluateDamageData share barrierLife, and only a hit made with one point left can break the
 * barrier. CreateCatchPos has to run before CatchChara, and DrowRoulette picks the players that
 * ApplyRule later hits.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
public class Monster_2024 : BossMonster
{
	/// <summary>
	/// One marked spot per friendly character, matched back to that character by name when the pull
	/// is applied and when catching.
	/// </summary>
	private class CatchPos
	{
		public EffectController efc;

		public Vector3 pos = Vector3.zero;

		public string charaName = string.Empty;
	}

	private enum GurdStatus
	{
		Green,
		Yellow,
		Red,
		WaitForGurd
	}

	private enum RuleType
	{
		NoRolling,
		NoSkill,
		NoCharaChange
	}

	private const float barrierBreakIntervalTime = 2f;

	private const float WaitPopMonsterTime = 30f;

	private const int popNum = 2;

	/// <summary>
	/// Number of hits the barrier takes, read from val1 of the stage enemy data in Start.
	/// </summary>
	private int barrierMaxLife = 5;

	/// <summary>
	/// Seconds the barrier stays down before it regrows; val2 replaces the default only when it is
	/// positive.
	/// </summary>
	private float nonBarrierMaxTime = 3f;

	private Monster_2024.GurdStatus gurdStatus;

	private AISystem.BoolParameter isBarrierParameter;

	private bool isBarrier = true;

	/// <summary>
	/// Counts down by one for each evaluated hit and is clamped at 0.
	/// </summary>
	private int barrierLife;

	private float nonBarrierTime;

	/// <summary>
	/// Life thresholds at or below which the guard effect turns yellow or red, not times.
	/// </summary>
	private int yellowGurdTime;

	private int redGurdTime;

	/// <summary>
	/// Filled by CreateCatchPos and emptied by DeleteCatchPos; while it holds entries, isAttracted
	/// makes Update pull friends toward their spot.
	/// </summary>
	private List<Monster_2024.CatchPos> catchPosList = new List<Monster_2024.CatchPos>();

	private bool isAttracted;

	/// <summary>
	/// Template for the summoned helpers; while it is null, pop gating and PopEnemy do nothing.
	/// </summary>
	private InGameManager.Enemy popMonsterData;

	/// <summary>
	/// Most helpers allowed alive at once, counting the pair about to spawn.
	/// </summary>
	private int popLimit = 2;

	/// <summary>
	/// Pop cooldown in seconds; PopEnemy sets it to WaitPopMonsterTime and UpdatePopMonster counts
	/// it down to 0.
	/// </summary>
	private float popMonsterTimer;

	private int popMonsterDamageCount;

	private EffectController gurdEffect;

	private AIRuntimeController aiRuntimeController;

	private AISystem.BoolParameter isValidPopParameter;

	private AISystem.BoolParameter isValidRuleParameter;

	private AISystem.IntParameter ruleNoSkillCountParameter;

	/// <summary>
	/// Seconds since the last ApplyRule; IsValidRule turns on again after WaitPopMonsterTime, and
	/// forced rules are removed after releaseRuleTime.
	/// </summary>
	private float timeFromPreviosRule;

	private float releaseRuleTime = 15f;

	private int ruleNoSkillCount;

	/// <summary>
	/// Targets chosen by DrowRoulette and hit later by ApplyRule.
	/// </summary>
	private List<Character> ruleApplyCharas = new List<Character>();

	/// <summary>
	/// Set by ApplyRule so that Update removes the forced rules from all players once, after
	/// releaseRuleTime.
	/// </summary>
	private bool isPlayerRuleApply;

	private List<EffectController> rouletteEffectList = new List<EffectController>();

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
		// Example: val1 of 5 gives a barrier that takes five hits, with thresholds yellow 3 and
		// red 1 set in ResetGurd.
		barrierMaxLife = stageEnemyData.data.val1;
		if (0f < stageEnemyData.data.val2)
		{
			nonBarrierMaxTime = stageEnemyData.data.val2;
		}
		ResetGurd(barrierMaxLife);
		InGameManager.Stage stage = null;
		// Takes the first stage whose enemy list contains this boss, so the helper is looked up
		// only among enemies of that stage.
		using (Dictionary<int, InGameManager.Stage>.Enumerator enumerator = Singleton<InGameManager>.I.stages.GetEnumerator())
		{
			KeyValuePair<int, InGameManager.Stage> current;
			while (enumerator.MoveNext())
			{
				current = enumerator.Current;
				if (current.Value.enemies.Contains(stageEnemyData))
				{
					stage = current.Value;
					break;
				}
			}
		}
		if (stage != null)
		{
			// The helper is the enemy in the same group whose val1 is 999 and whose appear is 6;
			// UpdatePopMonster counts live summons with the same three values.
			popMonsterData = stage.enemies.Find((InGameManager.Enemy o) => o.data.group == stageEnemyData.data.group && o.data.val1 == 999 && o.data.appear == 6);
		}
		// The AI parameters may not be ready yet; in that case Update binds them later.
		EnemyAIController enemyAIController = controller as EnemyAIController;
		if (null != enemyAIController)
		{
			aiRuntimeController = enemyAIController.aiRuntimeController;
			if (null != aiRuntimeController)
			{
				isValidPopParameter = aiRuntimeController.controller.GetParameter("IsValidPop") as AISystem.BoolParameter;
				if (null != isValidPopParameter)
				{
					isValidPopParameter.Value = false;
				}
				isValidRuleParameter = aiRuntimeController.controller.GetParameter("IsValidRule") as AISystem.BoolParameter;
				if (null != isValidRuleParameter)
				{
					isValidRuleParameter.Value = false;
				}
				ruleNoSkillCountParameter = aiRuntimeController.controller.GetParameter("RuleNoSkillCount") as AISystem.IntParameter;
				if (null != ruleNoSkillCountParameter)
				{
					ruleNoSkillCountParameter.Value = ruleNoSkillCount;
				}
			}
		}
	}

	/// <summary>
	/// Thresholds come from barrierMaxLife, not from maxLife. With barrierMaxLife 5: yellow =
	/// floor(3.0) = 3 and red = floor(1.0) = 1. The green effect restarts whatever life is passed.
	/// </summary>
	private void ResetGurd(int maxLife)
	{
		barrierLife = maxLife;
		isBarrier = true;
		nonBarrierTime = 0f;
		gurdStatus = Monster_2024.GurdStatus.Green;
		yellowGurdTime = Mathf.FloorToInt((float)barrierMaxLife * 0.6f);
		redGurdTime = Mathf.FloorToInt((float)barrierMaxLife * 0.2f);
		StopEffect(gurdEffect);
		gurdEffect = PlayEffect(1950, "Root", Vector3.zero);
	}

	protected override void Update()
	{
		base.Update();
		if (!isBarrier)
		{
			// The downtime counts only while the barrier is down, and at nonBarrierMaxTime the
			// barrier comes back at full life.
			nonBarrierTime += Singleton<TimeManager>.I.DeltaTime3D;
			if (nonBarrierMaxTime < nonBarrierTime)
			{
				ResetGurd(barrierMaxLife);
			}
		}
		// This late binding runs once, when the AI runtime first appears. It also resets catch,
		// render, hit mode and idle so the boss starts in a plain state.
		if (null == aiRuntimeController)
		{
			EnemyAIController enemyAIController = controller as EnemyAIController;
			if (null != enemyAIController)
			{
				aiRuntimeController = enemyAIController.aiRuntimeController;
				if (null != aiRuntimeController)
				{
					isValidPopParameter = aiRuntimeController.controller.GetParameter("IsValidPop") as AISystem.BoolParameter;
					if (null != isValidPopParameter)
					{
						isValidPopParameter.Value = false;
					}
					isValidRuleParameter = aiRuntimeController.controller.GetParameter("IsValidRule") as AISystem.BoolParameter;
					if (null != isValidRuleParameter)
					{
						isValidRuleParameter.Value = false;
					}
					ruleNoSkillCountParameter = aiRuntimeController.controller.GetParameter("RuleNoSkillCount") as AISystem.IntParameter;
					if (null != ruleNoSkillCountParameter)
					{
						ruleNoSkillCountParameter.Value = ruleNoSkillCount;
					}
					ReleaseAllCatchCharacter(false);
					SetShowRender(true);
					SetHitMode(true);
					Idle(false);
				}
			}
		}
		timeFromPreviosRule += Singleton<TimeManager>.I.DeltaTime3D;
		// IsValidRule is only ever turned on here, after 30 seconds without a rule; ApplyRule
		// turns it off and restarts the count.
		if (timeFromPreviosRule > WaitPopMonsterTime && null != isValidRuleParameter && !isValidRuleParameter.Value)
		{
			isValidRuleParameter.Value = true;
		}
		if (timeFromPreviosRule > releaseRuleTime && isPlayerRuleApply)
		{
			Singleton<InGameManager>.I.RemoveRuleForceAllPlayer();
			isPlayerRuleApply = false;
		}
		if (isAttracted)
		{
			foreach (Character friend in Singleton<CharacterManager>.I.GetFriends(null))
			{
				if (friend.gameObject.activeInHierarchy && !friend.IsDead() && friend.characterController.enabled)
				{
					Monster_2024.CatchPos catchPos = catchPosList.Find((Monster_2024.CatchPos cp) => cp.charaName == friend.name);
					if (catchPos != null)
					{
						// The vector points away from the spot, so moving along its negative at 2
						// units per second pulls the friend horizontally toward it. A friend
						// standing exactly on the spot gets a zero vector after Normalize and is
						// not moved.
						Vector3 awayDirection = friend.myTransform.position - catchPos.pos;
						awayDirection.y = 0f;
						awayDirection.Normalize();
						friend.characterController.SimpleMove(-awayDirection * 2f);
					}
				}
			}
		}
		UpdateGurdEffect();
		UpdatePopMonster();
	}

	/// <summary>
	/// Only one step happens per frame because of the else-if chain: at life 1 from Green, the
	/// effect goes to Yellow this frame and to Red the next.
	/// </summary>
	private void UpdateGurdEffect()
	{
		if (isBarrier)
		{
			if ((float)barrierLife > (float)yellowGurdTime && gurdStatus == Monster_2024.GurdStatus.WaitForGurd)
			{
				gurdStatus = Monster_2024.GurdStatus.Green;
				StopEffect(gurdEffect);
				gurdEffect = PlayEffect(1950, "Root", Vector3.zero);
			}
			else if (barrierLife <= yellowGurdTime && gurdStatus == Monster_2024.GurdStatus.Green)
			{
				gurdStatus = Monster_2024.GurdStatus.Yellow;
				StopEffect(gurdEffect);
				gurdEffect = PlayEffect(1951, "Root", Vector3.zero);
			}
			else if (barrierLife <= redGurdTime && gurdStatus == Monster_2024.GurdStatus.Yellow)
			{
				gurdStatus = Monster_2024.GurdStatus.Red;
				StopEffect(gurdEffect);
				gurdEffect = PlayEffect(1952, "Root", Vector3.zero);
			}
		}
	}

	private void UpdatePopMonster()
	{
		if (popMonsterData == null)
		{
			return;
		}
		// Counts live helpers by matching group, val1 and appear against the template.
		List<Character> summons = Singleton<CharacterManager>.I.GetEnemies().FindAll((Character o) => o.stageEnemyData.data.group == popMonsterData.data.group && o.stageEnemyData.data.val1 == popMonsterData.data.val1 && o.stageEnemyData.data.appear == popMonsterData.data.appear);
		if (null != isValidPopParameter)
		{
			// While the cooldown counts down, pop is disabled. Pop is enabled on the first frame
			// after the timer reaches 0.
			if (0f < popMonsterTimer)
			{
				isValidPopParameter.Value = false;
				popMonsterTimer -= Singleton<TimeManager>.I.DeltaTime3D;
				if (0f >= popMonsterTimer)
				{
					popMonsterTimer = 0f;
				}
			}
			else
			{
				isValidPopParameter.Value = true;
			}
			// Example with popLimit 2 and popNum 2: 0 alive gives 0+2 <= 2, so a pop is allowed; 1
			// alive gives 3 > 2, so it is blocked. SetLimitPop raises the cap.
			if (summons.Count + popNum > popLimit)
			{
				isValidPopParameter.Value = false;
			}
		}
		// The no-skill count reaches the AI here each frame, but only while popMonsterData exists,
		// because of the early return above.
		if (null != ruleNoSkillCountParameter)
		{
			ruleNoSkillCountParameter.Value = ruleNoSkillCount;
		}
	}

	public override int Damage(DamageData damage)
	{
		CharacterStateAction characterStateAction = StateContext.CurrentState as CharacterStateAction;
		// Only hits from a live Character are filtered; other attackers reach the base damage
		// unchanged.
		if (isBarrier && damage.Attacker is Character && !(null == (damage.Attacker as Character)))
		{
			// Only the original or standalone copy can break the barrier, and only when one hit is
			// left; every other hit is zeroed and shown as a guard.
			if (barrierLife <= 1 && (IsOriginal || IsStandalone))
			{
				// When the break would land during enemy skill 6, the boss switches to a fixed
				// action and takes no damage, so the barrier holds.
				if (characterStateAction != null && characterStateAction.SkillId == GetEnemySkillId(6))
				{
					CharacterStateAction characterStateAction2 = new CharacterStateAction(this);
					characterStateAction2.SetupSkillPath("act_12022008", Character.ActingActionMode.Normal, null);
					StateContext.SetState(characterStateAction2, true);
					return 0;
				}
				damage.IsShieldBreak = true;
			}
			else
			{
				damage.DamageValue = 0;
				damage.ElementDamageValue = 0;
				damage.IsGuard = true;
			}
		}
		return base.Damage(damage);
	}

	protected override int EvaluateDamageData(DamageData damage)
	{
		// Every evaluated hit costs one barrier point, guarded or not, so guarded hits also drive
		// the yellow and red effects.
		barrierLife = ((barrierLife - 1 <= 0) ? 0 : (barrierLife - 1));
		if (damage.IsShieldBreak)
		{
			damage.shieldBreakEffectId = 1869;
			isBarrier = false;
			nonBarrierTime = 0f;
			StopEffect(gurdEffect);
			gurdEffect = null;
		}
		return base.EvaluateDamageData(damage);
	}

	/// <summary>
	/// Drops the barrier at once, whatever life is left, and starts the regrow countdown in Update.
	/// </summary>
	public void BreakGuard(int efId)
	{
		isBarrier = false;
		nonBarrierTime = 0f;
		PlayEffect(efId, base.name, Vector3.zero);
		StopEffect(gurdEffect);
	}

	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		// Ending any action clears the pull spots and roulette marks, so neither outlives the
		// action that made them.
		popMonsterDamageCount = 0;
		DeleteCatchPos();
		DeleteRouletteEffect();
		base.OnActionEnd(skill);
	}

	private void DeleteRouletteEffect()
	{
		using (List<EffectController>.Enumerator enumerator = rouletteEffectList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				EffectController current = enumerator.Current;
				StopEffect(current);
			}
		}
		rouletteEffectList.Clear();
	}

	/// <summary>
	/// The count is also used as the current barrier life, while the thresholds still come from
	/// barrierMaxLife.
	/// </summary>
	public void SetPopMonsterDamageCount(int count)
	{
		popMonsterDamageCount = count;
		barrierLife = count;
		ResetGurd(barrierLife);
	}

	public void SetLimitPop(int limit)
	{
		popLimit = limit;
	}

	/// <summary>
	/// Applies only with a current attack whose id is positive. It hits the players DrowRoulette
	/// chose with a box collision built from that attack's table data, then restarts the rule
	/// timers and removes the marks.
	/// </summary>
	public void ApplyRule(object[] args)
	{
		if (!Singleton<InGameManager>.IsValid())
		{
			return;
		}
		if (currentAttack == null)
		{
			return;
		}
		if (currentAttack.attackId <= 0)
		{
			return;
		}
		// Falls back to players in the sensor area when no targets were recorded.
		if (ruleApplyCharas == null)
		{
			ruleApplyCharas = GetPlayersInsideSensorArea();
		}
		AttackTable.Data attackData = AttackTable.Datas[currentAttack.attackId];
		float colliderScale = 1f;
		foreach (Character ruleApplyChara in ruleApplyCharas)
		{
			AttackCollision attackCollision = AttackCollision.CreateAttackBoxCollision(this, ruleApplyChara.gameObject, attackData, 0, Vector3.zero, Vector3.zero, string.Empty, colliderScale);
			ruleApplyChara.BeHurt(ruleApplyChara.gameObject, attackCollision);
		}
		timeFromPreviosRule = 0f;
		isPlayerRuleApply = true;
		if (null != isValidRuleParameter)
		{
			isValidRuleParameter.Value = false;
		}
		DeleteRouletteEffect();
	}

	/// <summary>
	/// A non-positive id returns before the targets are refreshed, so the previous target list
	/// stays.
	/// </summary>
	public void DrowRoulette(int effId)
	{
		if (0 >= effId)
		{
			return;
		}
		ruleApplyCharas = GetPlayersInsideSensorArea();
		foreach (Character ruleApplyChara in ruleApplyCharas)
		{
			Transform effectParent = ruleApplyChara.statusTransform;
			EffectController rouletteEffect = Singleton<EffectManager>.I.Create(effId, effectParent);
			if (rouletteEffect != null)
			{
				rouletteEffect.Parent = effectParent;
				rouletteEffect.LocalPosition = Vector3.zero;
				rouletteEffect.LocalScale = Vector3.one;
				rouletteEffect.isDependRotation = false;
				rouletteEffectList.Add(rouletteEffect);
			}
		}
	}

	public void NoSkillCountIncl()
	{
		ruleNoSkillCount++;
	}

	/// <summary>
	/// Returns an empty list when there is no sensor area. Otherwise it keeps every character
	/// inside that is not an enemy.
	/// </summary>
	private List<Character> GetPlayersInsideSensorArea()
	{
		if (null == SensorArea)
		{
			return new List<Character>();
		}
		List<Character> charactersInsideSensorArea = GetCharactersInsideSensorArea();
		List<Character> players = new List<Character>();
		foreach (Character character in charactersInsideSensorArea)
		{
			if (!character.IsEnemy())
			{
				players.Add(character);
			}
		}
		return players;
	}

	public void Warp(int type)
	{
		MonsterStateWarp monsterStateWarp = new MonsterStateWarp(this);
		// Type 0 plays the first start animation and any other value plays the second. The move
		// direction is a random horizontal heading.
		monsterStateWarp.startAnimationName = ((type != 0) ? "anm_12022006" : "anm_12022005");
		monsterStateWarp.endAnimationName = "anm_12022007";
		monsterStateWarp.moveTime = 2f;
		monsterStateWarp.moveSpeed = monsterStateWarp.moveTime * 2f;
		monsterStateWarp.stepMove = true;
		monsterStateWarp.moveDirection = Quaternion.AngleAxis(UnityEngine.Random.Range(0f, 360f), Vector3.up) * Vector3.forward;
		monsterStateWarp.moveDirection.y = 0f;
		StateContext.SetState(monsterStateWarp, true);
		PlayEffect(1866, base.name, Vector3.zero);
	}

	/// <summary>
	/// args[0] and args[1] name the two anchor nodes where the helpers are placed. It runs only
	/// outside coop or on the room owner, and only when both anchors and a spawn point for this
	/// boss exist.
	/// </summary>
	private void PopEnemy(object[] args)
	{
		string firstNodeName = (string)args[0];
		string secondNodeName = (string)args[1];
		Transform[] anchors = new Transform[2];
		anchors[0] = SearchTransform(firstNodeName);
		anchors[1] = SearchTransform(secondNodeName);
		if (null == anchors[0] || null == anchors[1])
		{
			return;
		}
		if (popMonsterData == null)
		{
			return;
		}
		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		bool isRoomOwner = isCoop && Singleton<CoopManager>.I.IsRoomOwner();
		if ((isCoop && !isRoomOwner) || baseData == null || ((InGameManager.Enemy)baseData).data == null)
		{
			return;
		}
		EnemySpawnPoint enemySpawnPoint = Singleton<StageManager>.I.GetEnemySpawnPoint(((InGameManager.Enemy)baseData).data.spawnId);
		if (null == enemySpawnPoint)
		{
			return;
		}
		// Holds a single group: popNum copies of the helper under the helper's spawn id, each
		// flagged as already dropped.
		Dictionary<int, List<InGameManager.Enemy>> enemiesBySpawnId = new Dictionary<int, List<InGameManager.Enemy>>();
		if (!enemiesBySpawnId.ContainsKey(popMonsterData.data.spawnId))
		{
			enemiesBySpawnId.Add(popMonsterData.data.spawnId, new List<InGameManager.Enemy>());
		}
		for (int i = 0; i < popNum; i++)
		{
			InGameManager.Enemy enemy = new InGameManager.Enemy(popMonsterData.param, popMonsterData.data);
			enemy.isItemDroped = true;
			enemiesBySpawnId[enemy.data.spawnId].Add(enemy);
		}
		using (Dictionary<int, List<InGameManager.Enemy>>.Enumerator enumerator = enemiesBySpawnId.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				KeyValuePair<int, List<InGameManager.Enemy>> spawnGroup = enumerator.Current;
				int[] spawnedIds = Singleton<StageManager>.I.SpawnEnemies(spawnGroup, false);
				if (spawnedIds == null)
				{
					continue;
				}
				// The spawn index picks the anchor, so the first helper goes to the first node and
				// the second to the second; any further index is left where it spawned.
				foreach (WithIndex<int, int> spawned in spawnedIds.Select((int v, int i) => new WithIndex<int, int>(v, i)))
				{
					Monster monster = Singleton<StageManager>.I.GetStageObject(spawned.v) as Monster;
					if (null == monster)
					{
						continue;
					}
					if (null != TargetObject)
					{
						monster.AddHate(TargetObject, 0f, 1f);
					}
					if (anchors.Length <= spawned.i)
					{
						continue;
					}
					Vector3 position = anchors[spawned.i].position;
					int stageMask = 0;
					// The & 0x1F keeps each shift between 0 and 31.
					stageMask |= 1 << (LayerMask.NameToLayer("Stage") & 0x1F);
					stageMask |= 1 << (LayerMask.NameToLayer("StageAction") & 0x1F);
					stageMask |= 1 << (LayerMask.NameToLayer("StageObject") & 0x1F);
					stageMask |= 1 << (LayerMask.NameToLayer("BreakableStageObject") & 0x1F);
					stageMask |= 1 << (LayerMask.NameToLayer("StageCharaHit") & 0x1F);
					stageMask |= 1 << (LayerMask.NameToLayer("HitStageOnly") & 0x1F);
					Vector3 toAnchor = position - myTransform.position;
					Ray ray = new Ray(myTransform.position, toAnchor);
					RaycastHit hitInfo = default(RaycastHit);
					Vector3 pulledBackPosition;
					// If stage geometry lies between the boss and the anchor, the spawn point is
					// pulled back toward the boss by four controller radii from the hit, with y no
					// lower than 0.
					if (Physics.Raycast(ray, out hitInfo, toAnchor.magnitude, stageMask))
					{
						// Example: with a controller radius of 0.5, the helper stands 2 units
						// short of the hit, back toward the boss.
						pulledBackPosition = hitInfo.point + (toAnchor * -1f).normalized * (monster.characterController.radius * 4f);
						if (0f > pulledBackPosition.y)
						{
							pulledBackPosition.y = 0f;
						}
						position = pulledBackPosition;
					}
					int groundMask = 0;
					groundMask |= 1 << (LayerMask.NameToLayer("Stage") & 0x1F);
					groundMask |= 1 << (LayerMask.NameToLayer("StageCharaHit") & 0x1F);
					// The spot must have stage ground below it and stage geometry in all four
					// horizontal directions; otherwise the helper is placed on the boss.
					if (!Physics.Raycast(new Ray(position, Vector3.down), float.PositiveInfinity, groundMask))
					{
						position = myTransform.position;
					}
					else if (!Physics.Raycast(new Ray(position, Vector3.forward), float.PositiveInfinity, groundMask) || !Physics.Raycast(new Ray(position, Vector3.back), float.PositiveInfinity, groundMask) || !Physics.Raycast(new Ray(position, Vector3.right), float.PositiveInfinity, groundMask) || !Physics.Raycast(new Ray(position, Vector3.left), float.PositiveInfinity, groundMask))
					{
						position = myTransform.position;
					}
					monster.myTransform.position = position;
					monster.myTransform.rotation = myTransform.rotation;
					if (isCoop)
					{
						Coop_Model_Position coop_Model_Position = new Coop_Model_Position();
						coop_Model_Position.position = monster.myTransform.position;
						coop_Model_Position.direction = monster.myTransform.rotation.eulerAngles.y;
						coop_Model_Position.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(monster);
						Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(coop_Model_Position, true, null);
					}
				}
			}
		}
		// The cooldown starts even when nothing spawned.
		popMonsterTimer = WaitPopMonsterTime;
	}

	/// <summary>
	/// Records where each valid friend stands now and shows an effect there. Entries are added
	/// without clearing, so repeated calls stack spots until DeleteCatchPos.
	/// </summary>
	public void CreateCatchPos(int effectId)
	{
		List<Character> friends = Singleton<CharacterManager>.I.SearchValidFriends();
		foreach (Character friend in friends)
		{
			Monster_2024.CatchPos catchPos = new Monster_2024.CatchPos();
			catchPos.pos = friend.myTransform.position;
			catchPos.efc = Singleton<EffectManager>.I.Create(effectId, catchPos.pos, Quaternion.identity);
			catchPos.charaName = friend.name;
			catchPosList.Add(catchPos);
		}
		if (0 < catchPosList.Count)
		{
			isAttracted = true;
		}
	}

	public void DeleteCatchPos()
	{
		using (List<Monster_2024.CatchPos>.Enumerator enumerator = catchPosList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Monster_2024.CatchPos catchPos = enumerator.Current;
				if (catchPos == null)
				{
					continue;
				}
				if (null != catchPos.efc)
				{
					Singleton<EffectManager>.I.Destroy(catchPos.efc, true);
				}
			}
		}
		catchPosList.Clear();
		isAttracted = false;
	}

	public void CatchChara(object[] args)
	{
		// Releases anyone already held first, so one call leaves only the characters caught now.
		ReleaseAllCatchCharacter(false);
		if (0 >= catchPosList.Count)
		{
			return;
		}
		// args[0] is the catch radius, compared squared against the distance to any catch spot,
		// not only the friend's own.
		float catchRange = (float)args[0];
		string nodeName = (string)args[1];
		Transform nodeTransform = SearchTransform(nodeName);
		if (null == nodeTransform)
		{
			return;
		}
		SetCatchTransform(nodeTransform);
		List<Character> friends = Singleton<CharacterManager>.I.SearchValidFriends();
		foreach (Character friend in friends)
		{
			// Only locally controlled copies are caught, and a friend already in predation is
			// skipped.
			if (!friend.IsOriginal && !friend.IsStandalone)
			{
				continue;
			}
			CharacterStatePredation characterStatePredation = friend.StateContext.CurrentState as CharacterStatePredation;
			if (characterStatePredation != null)
			{
				continue;
			}
			foreach (Monster_2024.CatchPos catchPos in catchPosList)
			{
				if ((friend.GetCenterPosition() - catchPos.pos).sqrMagnitude < catchRange * catchRange && CatchCharacter(friend))
				{
					break;
				}
			}
		}
	}

	public void CatchDamage(int attackId)
	{
		Character[] catchCharacters = GetCatchCharacters();
		if (catchCharacters != null)
		{
			// One small collision at the boss, built from the current attack and attackId, hurts
			// each held character at its weak point.
			AttackCollision attackCollision = AttackCollision.CreateAttackBoxCollision(this, base.gameObject, currentAttack, attackId, Vector3.zero, Vector3.one, string.Empty, 0.1f);
			foreach (Character character in catchCharacters)
			{
				character.BeHurt(character.GetWeakPointTransform(this).gameObject, attackCollision);
			}
		}
	}

	public void ReleaseCatch()
	{
		DeleteCatchPos();
		ReleaseAllCatchCharacter(true);
	}

	protected override void OnActionEndRelease(ActionSkillTable.Data skill)
	{
		// The base release is skipped only when skill 8 ends while no acting action runs.
		if (skill == null || IsActingAction() || GetEnemySkillId(8) != skill.skillId)
		{
			base.OnActionEndRelease(skill);
		}
	}

	/// <summary>
	/// Accepts any target the base catch logic offers.
	/// </summary>
	protected override bool IsValidCatchCharacter(Character target)
	{
		return true;
	}

	/// <summary>
	/// args are the hit index, bullet speed and effect id. The bullet starts 5 units above the
	/// target, or 2 units ahead of the boss when there is no target, and flies straight down.
	/// </summary>
	public void DropBullet(object[] args)
	{
		int attackIndex = (int)args[0];
		float speed = (float)args[1];
		int effectId = (int)args[2];
		Vector3 position = myTransform.position + myTransform.rotation * (Vector3.forward * 2f);
		if (TargetObject != null)
		{
			position = TargetObject.myTransform.position;
		}
		position += Vector3.up * 5f;
		int skillId = -1;
		if (StateContext != null && StateContext.CurrentState != null)
		{
			CharacterStateAction characterStateAction = StateContext.CurrentState as CharacterStateAction;
			if (characterStateAction != null)
			{
				skillId = characterStateAction.SkillId;
			}
		}
		int attackValue = GetAttackValue(currentAttack.hitDatas[attackIndex]);
		BulletController bulletController = Shoot(currentAttack.hitDatas[attackIndex], effectId, speed, position, Util.LookRotation(Vector3.down), attackValue, Hit, myTransform, false);
		// Tags the hit with the running action's skill id, or -1 when no action state is active.
		if (bulletController.attackCollision != null)
		{
			bulletController.attackCollision.skillId = skillId;
		}
	}

	public Monster_2024()
	{
	}
}
