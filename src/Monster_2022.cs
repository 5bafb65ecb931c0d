/*
 * Runs a boss that has a hit-counting barrier, summons helper monsters, pulls and grabs players,
 * and punishes players with area "rule" attacks. Start reads the barrier size and the summon
 * template from stage data and binds AI parameters. Update then runs the barrier timers, pulls the
 * players, and sets the AI's IsValidPop, IsValidRule and RuleNoSkillCount flags each frame. Damage
 * and EvaluateDamageData wear the barrier down one hit at a time. The remaining public methods are
 * entry points for the AI or animation events, and several work in pairs: DrowRoulette before
 * ApplyRule, and CreateCatchPos before CatchChara and CatchDamage, with OnActionEnd clearing what
 * they leave behind.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Monster_2022 : BossMonster
{
	private const float barrierBreakIntervalTime = 2f;

	/// <summary>
	/// Used twice: as the cooldown after a summon in PopEnemy, and as the seconds that must pass
	/// after ApplyRule before Update sets IsValidRule true again.
	/// </summary>
	private const float WaitPopMonsterTime = 30f;

	private Monster_2022.GurdStatus gurdStatus;

	/// <summary>
	/// Hits the barrier has left. EvaluateDamageData lowers it by one on every evaluated hit, never
	/// below 0.
	/// </summary>
	private int barrierLife;

	/// <summary>
	/// Overwritten in Start by the stage data's val1. It also sets the colour thresholds in
	/// ResetGurd.
	/// </summary>
	private int barrierMaxLife = 5;

	/// <summary>
	/// Seconds since the barrier went down. Once it passes nonBarrierMaxTime, Update restores the
	/// barrier.
	/// </summary>
	private float nonBarrierTime;

	private float nonBarrierMaxTime = 3f;

	private bool isBarrier = true;

	/// <summary>
	/// Barrier-life thresholds for the yellow and red guard effects. ResetGurd sets them to 60% and
	/// 20% of barrierMaxLife, rounded down.
	/// </summary>
	private int yellowGurdTime;

	private int redGurdTime;

	private AISystem.BoolParameter isBarrierParameter;

	private bool isAttracted;

	/// <summary>
	/// One entry per player marked by CreateCatchPos. Update pulls players toward these points, and
	/// CatchChara grabs players near them.
	/// </summary>
	private List<Monster_2022.CatchPos> catchPosList = new List<Monster_2022.CatchPos>();

	private const int popNum = 2;

	private InGameManager.Enemy popMonsterData;

	private float popMonsterTimer;

	private int popMonsterDamageCount;

	/// <summary>
	/// Most summons allowed at once. UpdatePopMonster blocks a new pair when existing summons plus
	/// popNum would exceed it.
	/// </summary>
	private int popLimit = 2;

	private EffectController gurdEffect;

	private Transform gurdTrans;

	private AIRuntimeController aiRuntimeController;

	private AISystem.BoolParameter isValidPopParameter;

	private AISystem.BoolParameter isValidRuleParameter;

	private AISystem.IntParameter ruleNoSkillCountParameter;

	private float timeFromPreviosRule;

	private int ruleNoSkillCount;

	private List<Character> ruleApplyCharas = new List<Character>();

	private List<EffectController> rouletteEffectList = new List<EffectController>();

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
		this.gurdTrans = base.SearchTransform("Root");
		// val2 replaces the 3-second barrier downtime only when it is positive, so a zero or
		// negative value keeps the default.
		this.barrierMaxLife = base.stageEnemyData.data.val1;
		if (base.stageEnemyData.data.val2 > 0f)
		{
			this.nonBarrierMaxTime = base.stageEnemyData.data.val2;
		}
		this.ResetGurd(this.barrierMaxLife);
		InGameManager.Stage stage = null;
		// Finds the stage whose enemy list holds this boss's own data, so the summon template can
		// be searched among its siblings.
		using (System.Collections.Generic.Dictionary<int, InGameManager.Stage>.Enumerator enumerator = Singleton<InGameManager>.I.stages.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				System.Collections.Generic.KeyValuePair<int, InGameManager.Stage> stageEntry = enumerator.Current;
				if (stageEntry.Value.enemies.Contains(base.stageEnemyData))
				{
					stage = stageEntry.Value;
					break;
				}
			}
		}
		if (stage != null)
		{
			// The summon template is the same-group enemy with val1 999 and appear 6. If none
			// matches, popMonsterData stays null, and both UpdatePopMonster and PopEnemy do
			// nothing.
			this.popMonsterData = stage.enemies.Find((InGameManager.Enemy o) => o.data.group == base.stageEnemyData.data.group && o.data.val1 == 999 && o.data.appear == 6);
		}
		EnemyAIController enemyAIController = base.controller as EnemyAIController;
		if (null != enemyAIController)
		{
			this.aiRuntimeController = enemyAIController.aiRuntimeController;
			if (null != this.aiRuntimeController)
			{
				// Every parameter is checked for null, because the AI controller may not declare
				// it. The two flags start false so the AI cannot summon or apply a rule at once.
				this.isValidPopParameter = (this.aiRuntimeController.controller.GetParameter("IsValidPop") as AISystem.BoolParameter);
				if (null != this.isValidPopParameter)
				{
					this.isValidPopParameter.Value = false;
				}
				this.isValidRuleParameter = (this.aiRuntimeController.controller.GetParameter("IsValidRule") as AISystem.BoolParameter);
				if (null != this.isValidRuleParameter)
				{
					this.isValidRuleParameter.Value = false;
				}
				this.ruleNoSkillCountParameter = (this.aiRuntimeController.controller.GetParameter("RuleNoSkillCount") as AISystem.IntParameter);
				if (null != this.ruleNoSkillCountParameter)
				{
					this.ruleNoSkillCountParameter.Value = this.ruleNoSkillCount;
				}
			}
		}
	}

	/// <summary>
	/// Thresholds come from barrierMaxLife, not from maxLife. SetPopMonsterDamageCount can
	/// therefore start the barrier below full while keeping the usual thresholds. With
	/// barrierMaxLife 5, yellow is 3 and red is 1.
	/// </summary>
	private void ResetGurd(int maxLife)
	{
		this.barrierLife = maxLife;
		this.isBarrier = true;
		this.nonBarrierTime = 0f;
		this.gurdStatus = Monster_2022.GurdStatus.Green;
		// Example: 5 × 0.6 = 3.0 gives 3, and 5 × 0.2 = 1.0 gives 1. With 4, the values are 2 and
		// 0, so red needs a barrierLife of 0.
		this.yellowGurdTime = Mathf.FloorToInt((float)this.barrierMaxLife * 0.6f);
		this.redGurdTime = Mathf.FloorToInt((float)this.barrierMaxLife * 0.2f);
		base.StopEffect(this.gurdEffect);
		this.gurdEffect = this.PlayEffectGurd(Monster.Effect.GreenGuard);
	}

	private EffectController PlayEffectGurd(Monster.Effect effect)
	{
		return this.PlayEffectGurd((int)effect);
	}

	/// <summary>
	/// Creates the effect under gurdTrans and falls back to the boss's own transform if "Root" was
	/// not found. It returns null when EffectManager is not ready or creation fails, so callers
	/// store a null gurdEffect.
	/// </summary>
	private EffectController PlayEffectGurd(int id)
	{
		if (!Singleton<EffectManager>.IsValid())
		{
			return null;
		}
		if (this.gurdTrans == null)
		{
			this.gurdTrans = base.myTransform;
		}
		EffectController effectController = Singleton<EffectManager>.I.Create(id, this.gurdTrans);
		if (effectController == null)
		{
			return null;
		}
		// Resets the local transform so the effect sits exactly on the anchor, whatever pose
		// Create gave it.
		effectController.Parent = this.gurdTrans;
		effectController.LocalPosition = Vector3.zero;
		effectController.LocalRotation = Quaternion.identity;
		effectController.LocalScale = Vector3.one;
		return effectController;
	}

	protected override void Update()
	{
		base.Update();
		// Barrier downtime only counts while the barrier is down. Once it passes the limit, the
		// barrier comes back at full life with the green effect.
		if (!this.isBarrier)
		{
			this.nonBarrierTime += Singleton<TimeManager>.I.DeltaTime3D;
			if (this.nonBarrierMaxTime < this.nonBarrierTime)
			{
				this.ResetGurd(this.barrierMaxLife);
			}
		}
		// Handles the case where the AI runtime controller did not exist yet in Start. On the
		// first frame it appears, the parameters are bound as in Start, and the boss is put back
		// into a visible, hittable idle state with no one caught.
		if (null == this.aiRuntimeController)
		{
			EnemyAIController enemyAIController = base.controller as EnemyAIController;
			if (null != enemyAIController)
			{
				this.aiRuntimeController = enemyAIController.aiRuntimeController;
				if (null != this.aiRuntimeController)
				{
					this.isValidPopParameter = (this.aiRuntimeController.controller.GetParameter("IsValidPop") as AISystem.BoolParameter);
					if (null != this.isValidPopParameter)
					{
						this.isValidPopParameter.Value = false;
					}
					this.isValidRuleParameter = (this.aiRuntimeController.controller.GetParameter("IsValidRule") as AISystem.BoolParameter);
					if (null != this.isValidRuleParameter)
					{
						this.isValidRuleParameter.Value = false;
					}
					this.ruleNoSkillCountParameter = (this.aiRuntimeController.controller.GetParameter("RuleNoSkillCount") as AISystem.IntParameter);
					if (null != this.ruleNoSkillCountParameter)
					{
						this.ruleNoSkillCountParameter.Value = this.ruleNoSkillCount;
					}
					this.ReleaseAllCatchCharacter(false);
					base.SetShowRender(true);
					base.SetHitMode(true);
					this.Idle(false);
				}
			}
		}
		this.timeFromPreviosRule += Singleton<TimeManager>.I.DeltaTime3D;
		// IsValidRule turns true only after 30 seconds without a rule. ApplyRule resets this timer
		// and the flag.
		if (this.timeFromPreviosRule > WaitPopMonsterTime && null != this.isValidRuleParameter && !this.isValidRuleParameter.Value)
		{
			this.isValidRuleParameter.Value = true;
		}
		// Pulls each active, living player whose controller is enabled toward that player's own
		// catch point, matched by object name. The offset is flattened, so the pull is horizontal
		// only, at a speed of 2 through SimpleMove.
		if (this.isAttracted)
		{
			using (List<Character>.Enumerator enumerator = Singleton<CharacterManager>.I.GetFriends(null).GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Character friend = enumerator.Current;
					if (friend.gameObject.activeInHierarchy && !friend.IsDead() && friend.characterController.enabled)
					{
						Monster_2022.CatchPos catchPos = this.catchPosList.Find((Monster_2022.CatchPos cp) => cp.charaName == ((UnityEngine.Object)friend).name);
						if (catchPos != null)
						{
							Vector3 awayDirection = friend.myTransform.position - catchPos.pos;
							awayDirection.y = 0f;
							awayDirection.Normalize();
							friend.characterController.SimpleMove(-awayDirection * 2f);
						}
					}
				}
			}
		}
		this.UpdateGurdEffect();
		this.UpdatePopMonster();
	}

	/// <summary>
	/// Moves at most one colour step per frame because of the else-if chain. If one hit drops life
	/// from 5 to 1, the effect goes green to yellow on one frame and yellow to red on the next.
	/// </summary>
	private void UpdateGurdEffect()
	{
		if (!this.isBarrier)
		{
			return;
		}
		// The WaitForGurd to green step happens only when life is back above the yellow threshold.
		if (this.barrierLife > this.yellowGurdTime && this.gurdStatus == Monster_2022.GurdStatus.WaitForGurd)
		{
			this.gurdStatus = Monster_2022.GurdStatus.Green;
			base.StopEffect(this.gurdEffect);
			this.gurdEffect = this.PlayEffectGurd(1950);
		}
		else if (this.barrierLife <= this.yellowGurdTime && this.gurdStatus == Monster_2022.GurdStatus.Green)
		{
			this.gurdStatus = Monster_2022.GurdStatus.Yellow;
			base.StopEffect(this.gurdEffect);
			this.gurdEffect = this.PlayEffectGurd(1951);
		}
		else if (this.barrierLife <= this.redGurdTime && this.gurdStatus == Monster_2022.GurdStatus.Yellow)
		{
			this.gurdStatus = Monster_2022.GurdStatus.Red;
			base.StopEffect(this.gurdEffect);
			this.gurdEffect = this.PlayEffectGurd(1952);
		}
	}

	private void UpdatePopMonster()
	{
		if (this.popMonsterData == null)
		{
			return;
		}
		// Current summons are live enemies whose group, val1 and appear match the template, the
		// same way Start found it.
		List<Character> summons = Singleton<CharacterManager>.I.GetEnemies().FindAll((Character o) => o.stageEnemyData.data.group == this.popMonsterData.data.group && o.stageEnemyData.data.val1 == this.popMonsterData.data.val1 && o.stageEnemyData.data.appear == this.popMonsterData.data.appear);
		if (null != this.isValidPopParameter)
		{
			// While the cooldown counts down, IsValidPop is false. Once it reaches 0, the flag
			// is set true.
			if (0f < this.popMonsterTimer)
			{
				this.isValidPopParameter.Value = false;
				this.popMonsterTimer -= Singleton<TimeManager>.I.DeltaTime3D;
				if (0f >= this.popMonsterTimer)
				{
					this.popMonsterTimer = 0f;
				}
			}
			else
			{
				this.isValidPopParameter.Value = true;
			}
			// Applies after the cooldown check, so it can override a true. Example with popLimit
			// 2: 0 summons gives 0 + 2 > 2, false, so summoning is allowed, while 1 summon gives 3
			// > 2 and blocks it.
			if (summons.Count + popNum > this.popLimit)
			{
				this.isValidPopParameter.Value = false;
			}
		}
		if (null != this.ruleNoSkillCountParameter)
		{
			this.ruleNoSkillCountParameter.Value = this.ruleNoSkillCount;
		}
	}

	/// <summary>
	/// Only attacks from a Character meet the barrier, and any other attacker reaches base.Damage
	/// unchanged. While the barrier holds, each hit is turned into a zero-damage guard, but
	/// EvaluateDamageData still counts it against barrierLife.
	/// </summary>
	public override int Damage(DamageData damage)
	{
		CharacterStateAction characterStateAction = base.StateContext.CurrentState as CharacterStateAction;
		if (this.isBarrier)
		{
			Character character = damage.Attacker as Character;
			if (null != character)
			{
				// The breaking hit is decided only on the owning or standalone copy. On other
				// copies, the last hit is guarded like any other.
				if (this.barrierLife <= 1 && (base.IsOriginal || base.IsStandalone))
				{
					// If the boss is using its enemy skill 6 when the last hit lands, it switches
					// to the counter action instead of breaking, takes no damage, and keeps its
					// barrier life.
					if (characterStateAction != null && characterStateAction.SkillId == base.GetEnemySkillId(6))
					{
						CharacterStateAction characterStateAction2 = new CharacterStateAction(this);
						characterStateAction2.SetupSkillPath("act_12022008", Character.ActingActionMode.Normal, null);
						base.StateContext.SetState(characterStateAction2, true);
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
		}
		return base.Damage(damage);
	}

	protected override int EvaluateDamageData(DamageData damage)
	{
		// Lowers barrierLife by one, stopping at 0, for every evaluated hit, including the guarded
		// ones. With barrierMaxLife 5, the fifth hit from a character arrives with life 1 and is
		// marked as a shield break.
		this.barrierLife = ((this.barrierLife - 1 <= 0) ? 0 : (this.barrierLife - 1));
		if (damage.IsShieldBreak)
		{
			damage.shieldBreakEffectId = 1869;
			// Taking the barrier down starts the downtime that Update measures. The guard effect
			// is stopped and set to null so ResetGurd does not stop it twice.
			this.isBarrier = false;
			this.nonBarrierTime = 0f;
			base.StopEffect(this.gurdEffect);
			this.gurdEffect = null;
		}
		return base.EvaluateDamageData(damage);
	}

	/// <summary>
	/// Drops the barrier directly, without any hits, and plays the given effect at the boss. Update
	/// restores the barrier after nonBarrierMaxTime as usual.
	/// </summary>
	public void BreakGuard(int efId)
	{
		this.isBarrier = false;
		this.nonBarrierTime = 0f;
		base.PlayEffect(efId, base.name, Vector3.zero);
		base.StopEffect(this.gurdEffect);
	}

	/// <summary>
	/// Catch markers and roulette effects belong to a single action, so they are cleared before the
	/// base end-of-action handling.
	/// </summary>
	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		this.popMonsterDamageCount = 0;
		this.DeleteCatchPos();
		this.DeleteRouletteEffect();
		base.OnActionEnd(skill);
	}

	private void DeleteRouletteEffect()
	{
		using (List<EffectController>.Enumerator enumerator = this.rouletteEffectList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				EffectController rouletteEffect = enumerator.Current;
				base.StopEffect(rouletteEffect);
			}
		}
		this.rouletteEffectList.Clear();
	}

	/// <summary>
	/// Starts a fresh barrier with count hits. The colour thresholds still come from
	/// barrierMaxLife, so a count at or below them starts with the green effect, which
	/// UpdateGurdEffect moves on over the next frames.
	/// </summary>
	public void SetPopMonsterDamageCount(int count)
	{
		this.popMonsterDamageCount = count;
		this.barrierLife = count;
		this.ResetGurd(this.barrierLife);
	}

	public void SetLimitPop(int limit)
	{
		this.popLimit = limit;
	}

	/// <summary>
	/// Does nothing unless there is a current attack with a positive id. Every character chosen by
	/// the last DrowRoulette gets a box collision built from that attack's table data, with a rate
	/// of 1.
	/// </summary>
	public void ApplyRule(object[] args)
	{
		if (!Singleton<InGameManager>.IsValid())
		{
			return;
		}
		if (this.currentAttack == null)
		{
			return;
		}
		if (this.currentAttack.attackId <= 0)
		{
			return;
		}
		Monster_2022.RuleType ruleType = (Monster_2022.RuleType)((int)args[0]);
		// Falls back to the players currently in the sensor area only if the list is null. An
		// empty list left by DrowRoulette stays empty, and no one is hit.
		if (null == this.ruleApplyCharas)
		{
			this.ruleApplyCharas = this.GetPlayersInsideSensorArea();
		}
		AttackTable.Data data = AttackTable.Datas[this.currentAttack.attackId];
		float elementRate = 1f;
		using (List<Character>.Enumerator enumerator = this.ruleApplyCharas.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Character ruleApplyChara = enumerator.Current;
				AttackCollision attackCollision = AttackCollision.CreateAttackBoxCollision(this, ruleApplyChara.gameObject, data, 0, Vector3.zero, Vector3.zero, string.Empty, elementRate);
				ruleApplyChara.BeHurt(ruleApplyChara.gameObject, attackCollision);
			}
		}
		// Restarts the 30-second rule cooldown that Update checks, and removes the roulette
		// markers.
		this.timeFromPreviosRule = 0f;
		if (null != this.isValidRuleParameter)
		{
			this.isValidRuleParameter.Value = false;
		}
		this.DeleteRouletteEffect();
	}

	/// <summary>
	/// Picks the targets for the next ApplyRule and marks each one with an effect on its status
	/// transform. The effects are tracked so DeleteRouletteEffect can stop them. Ids of zero or
	/// less are ignored, and the previous targets are kept.
	/// </summary>
	public void DrowRoulette(int effId)
	{
		if (0 >= effId)
		{
			return;
		}
		this.ruleApplyCharas = this.GetPlayersInsideSensorArea();
		using (List<Character>.Enumerator enumerator = this.ruleApplyCharas.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Character ruleApplyChara = enumerator.Current;
				Transform statusTransform = ruleApplyChara.statusTransform;
				EffectController effectController = Singleton<EffectManager>.I.Create(effId, statusTransform);
				if (effectController != null)
				{
					effectController.Parent = statusTransform;
					effectController.LocalPosition = Vector3.zero;
					effectController.LocalScale = Vector3.one;
					// isDependRotation is turned off, so the marker does not follow the player's
					// rotation.
					effectController.isDependRotation = false;
					this.rouletteEffectList.Add(effectController);
				}
			}
		}
	}

	public void NoSkillCountIncl()
	{
		this.ruleNoSkillCount++;
	}

	/// <summary>
	/// Returns the non-enemy characters in the sensor area, or an empty list when there is no
	/// sensor, so callers never get null.
	/// </summary>
	private List<Character> GetPlayersInsideSensorArea()
	{
		if (null == this.SensorArea)
		{
			return new List<Character>();
		}
		List<Character> charactersInsideSensorArea = base.GetCharactersInsideSensorArea();
		List<Character> players = new List<Character>();
		using (List<Character>.Enumerator enumerator = charactersInsideSensorArea.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Character character = enumerator.Current;
				if (!character.IsEnemy())
				{
					players.Add(character);
				}
			}
		}
		return players;
	}

	/// <summary>
	/// Type 0 uses the first start animation, and any other value uses the second. The warp runs
	/// for 2 seconds at speed 4 in a random direction around the vertical axis.
	/// </summary>
	public void Warp(int type)
	{
		MonsterStateWarp monsterStateWarp = new MonsterStateWarp(this)
		{
			startAnimationName = ((type != 0) ? "anm_12022006" : "anm_12022005"),
			endAnimationName = "anm_12022007",
			moveTime = 2f,
			moveSpeed = 4f,
			stepMove = true,
			moveDirection = Quaternion.AngleAxis(UnityEngine.Random.Range(0f, 360f), Vector3.up) * Vector3.forward
		};
		// Zeroes y again so the movement stays on the ground plane.
		monsterStateWarp.moveDirection.y = 0f;
		this.StateContext.SetState(monsterStateWarp, true);
	}

	public override void OnWarpStartAnimationBegin()
	{
		base.PlayEffect(Monster.Effect.DarkTeacherWarpStart, base.name, Vector3.zero);
		base.OnWarpStartAnimationBegin();
	}

	/// <summary>
	/// args hold the names of two child nodes, used as drop points for the first and second summon.
	/// In co-op, only the room owner spawns, and other clients get the result through the position
	/// packets sent below.
	/// </summary>
	private void PopEnemy(object[] args)
	{
		string firstNodeName = (string)args[0];
		string secondNodeName = (string)args[1];
		Transform[] anchors = new Transform[]
		{
			base.SearchTransform(firstNodeName),
			base.SearchTransform(secondNodeName)
		};
		if (null == anchors[0] || null == anchors[1])
		{
			return;
		}
		if (this.popMonsterData == null)
		{
			return;
		}
		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		bool isRoomOwner = isCoop && Singleton<CoopManager>.I.IsRoomOwner();
		if (isCoop && !isRoomOwner)
		{
			return;
		}
		// The boss's own spawn point must exist before anything spawns, although the summons
		// themselves use the template's spawn id.
		QuestGenerateModel.Stage.Enemy data = ((InGameManager.Enemy)this.baseData).data;
		if (data == null)
		{
			return;
		}
		EnemySpawnPoint enemySpawnPoint = Singleton<StageManager>.I.GetEnemySpawnPoint(data.spawnId);
		if (null == enemySpawnPoint)
		{
			return;
		}
		Dictionary<int, List<InGameManager.Enemy>> enemiesBySpawnId = new Dictionary<int, List<InGameManager.Enemy>>();
		if (!enemiesBySpawnId.ContainsKey(this.popMonsterData.data.spawnId))
		{
			enemiesBySpawnId.Add(this.popMonsterData.data.spawnId, new List<InGameManager.Enemy>());
		}
		// Builds popNum copies of the template, each with isItemDroped set true, and groups them
		// under that spawn id for SpawnEnemies.
		for (int i = 0; i < popNum; i++)
		{
			InGameManager.Enemy enemy = new InGameManager.Enemy(this.popMonsterData.param, this.popMonsterData.data);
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
				// Pairs each spawned id with its index, so summon i goes to anchor i. Ids beyond
				// the two anchors are spawned but keep their spawned position.
				using (IEnumerator<WithIndex<int, int>> spawnedEnumerator = spawnedIds.Select((int v, int index) => new WithIndex<int, int>(v, index)).GetEnumerator())
				{
					while (spawnedEnumerator.MoveNext())
					{
						WithIndex<int, int> spawned = spawnedEnumerator.Current;
						Monster monster = Singleton<StageManager>.I.GetStageObject(spawned.v) as Monster;
						if (!(null == monster))
						{
							if (null != base.TargetObject)
							{
								monster.AddHate(base.TargetObject, 0f, 1f);
							}
							if (anchors.Length > spawned.i)
							{
								Vector3 position = anchors[spawned.i].position;
								int stageMask = 0;
								// Masking the layer index with 31 keeps the shift inside an int's
								// 32 bits.
								stageMask |= 1 << (LayerMask.NameToLayer("Stage") & 31);
								stageMask |= 1 << (LayerMask.NameToLayer("StageAction") & 31);
								stageMask |= 1 << (LayerMask.NameToLayer("StageObject") & 31);
								stageMask |= 1 << (LayerMask.NameToLayer("BreakableStageObject") & 31);
								stageMask |= 1 << (LayerMask.NameToLayer("StageCharaHit") & 31);
								stageMask |= 1 << (LayerMask.NameToLayer("HitStageOnly") & 31);
								Vector3 toAnchor = position - base.myTransform.position;
								Ray ray = new Ray(base.myTransform.position, toAnchor);
								RaycastHit raycastHit = default(RaycastHit);
								// The ray runs from the boss toward the monster's named
								// position. If stage geometry lies in between, the monster is
								// placed 4 radii back from the hit point on the boss side, with y
								// clamped to at least 0.
								if (Physics.Raycast(ray, out raycastHit, toAnchor.magnitude, stageMask))
								{
									// Example: with a controller radius of 0.5, the summon lands 2
									// units back from the wall hit, toward the boss.
									Vector3 pulledBackPosition = raycastHit.point + (toAnchor * -1f).normalized * (monster.characterController.radius * 4f);
									if (0f > pulledBackPosition.y)
									{
										pulledBackPosition.y = 0f;
									}
									position = pulledBackPosition;
								}
								int groundMask = 0;
								groundMask |= 1 << (LayerMask.NameToLayer("Stage") & 31);
								groundMask |= 1 << (LayerMask.NameToLayer("StageCharaHit") & 31);
								// The point must have ground below it and a stage wall in all four
								// horizontal directions. If any ray misses, the summon is placed
								// on the boss instead, so it cannot end up outside the enclosed
								// stage.
								if (!Physics.Raycast(new Ray(position, Vector3.down), float.PositiveInfinity, groundMask))
								{
									position = base.myTransform.position;
								}
								else if (!Physics.Raycast(new Ray(position, Vector3.forward), float.PositiveInfinity, groundMask) || !Physics.Raycast(new Ray(position, Vector3.back), float.PositiveInfinity, groundMask) || !Physics.Raycast(new Ray(position, Vector3.right), float.PositiveInfinity, groundMask) || !Physics.Raycast(new Ray(position, Vector3.left), float.PositiveInfinity, groundMask))
								{
									position = base.myTransform.position;
								}
								monster.myTransform.position = position;
								monster.myTransform.rotation = base.myTransform.rotation;
								// Clients do not run this placement, so the owner broadcasts the
								// final position and facing of each summon.
								if (isCoop)
								{
									Coop_Model_Position coop_Model_Position = new Coop_Model_Position();
									coop_Model_Position.position = monster.myTransform.position;
									coop_Model_Position.direction = monster.myTransform.rotation.eulerAngles.y;
									coop_Model_Position.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(monster);
									Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Position>(coop_Model_Position, true, null);
								}
							}
						}
					}
				}
			}
		}
		// Starts the cooldown that UpdatePopMonster counts down before IsValidPop can be true
		// again.
		this.popMonsterTimer = WaitPopMonsterTime;
	}

	/// <summary>
	/// Records each valid player's current position as a catch point, with an effect there.
	/// isAttracted is set only if at least one point exists, which turns on the pull in Update.
	/// </summary>
	public void CreateCatchPos(int effectId)
	{
		List<Character> friends = Singleton<CharacterManager>.I.SearchValidFriends();
		using (List<Character>.Enumerator enumerator = friends.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Character friend = enumerator.Current;
				this.catchPosList.Add(new Monster_2022.CatchPos
				{
					pos = friend.myTransform.position,
					efc = Singleton<EffectManager>.I.Create(effectId, friend.myTransform.position, Quaternion.identity),
					charaName = ((UnityEngine.Object)friend).name
				});
			}
		}
		if (this.catchPosList.Count > 0)
		{
			this.isAttracted = true;
		}
	}

	/// <summary>
	/// Destroys the marker effects and turns off the pull. OnActionEnd and ReleaseCatch both call
	/// it.
	/// </summary>
	public void DeleteCatchPos()
	{
		using (List<Monster_2022.CatchPos>.Enumerator enumerator = this.catchPosList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Monster_2022.CatchPos catchPos = enumerator.Current;
				if (catchPos != null)
				{
					if (null != catchPos.efc)
					{
						Singleton<EffectManager>.I.Destroy(catchPos.efc, true);
					}
				}
			}
		}
		this.catchPosList.Clear();
		this.isAttracted = false;
	}

	/// <summary>
	/// args hold the catch radius and the node the caught players attach to. Earlier catches are
	/// released first, and nothing happens without catch points or the node.
	/// </summary>
	public void CatchChara(object[] args)
	{
		this.ReleaseAllCatchCharacter(false);
		if (0 >= this.catchPosList.Count)
		{
			return;
		}
		float radius = (float)args[0];
		string nodeName = (string)args[1];
		Transform nodeTransform = base.SearchTransform(nodeName);
		if (null == nodeTransform)
		{
			return;
		}
		base.SetCatchTransform(nodeTransform);
		List<Character> friends = Singleton<CharacterManager>.I.SearchValidFriends();
		using (List<Character>.Enumerator enumerator = friends.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Character friend = enumerator.Current;
				// Only players owned on this client are tested, and players already in a predation
				// state are skipped.
				if (friend.IsOriginal || friend.IsStandalone)
				{
					if (!(friend.StateContext.CurrentState is CharacterStatePredation))
					{
						using (List<Monster_2022.CatchPos>.Enumerator catchPosEnumerator = this.catchPosList.GetEnumerator())
						{
							while (catchPosEnumerator.MoveNext())
							{
								Monster_2022.CatchPos catchPos = catchPosEnumerator.Current;
								// A player can be caught within the radius of any catch point, not
								// only their own, using squared distances. The first successful
								// catch ends the search for that player.
								if ((friend.GetCenterPosition() - catchPos.pos).sqrMagnitude < radius * radius && base.CatchCharacter(friend))
								{
									break;
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Builds one collision from the current attack and attackId, with 0.1 as its last argument,
	/// and hurts every caught character through their weak-point transform.
	/// </summary>
	public void CatchDamage(int attackId)
	{
		Character[] catchCharacters = base.GetCatchCharacters();
		if (catchCharacters != null)
		{
			AttackCollision attackCollision = AttackCollision.CreateAttackBoxCollision(this, base.gameObject, this.currentAttack, attackId, Vector3.zero, Vector3.one, string.Empty, 0.1f);
			for (int i = 0; i < catchCharacters.Length; i++)
			{
				Character character = catchCharacters[i];
				character.BeHurt(character.GetWeakPointTransform(this).gameObject, attackCollision);
			}
		}
	}

	public void ReleaseCatch()
	{
		this.DeleteCatchPos();
		this.ReleaseAllCatchCharacter(true);
	}

	protected override void OnActionEndRelease(ActionSkillTable.Data skill)
	{
		// At the end of enemy skill 8, when the boss is not in an acting action, the base release
		// is skipped, so caught players stay held until ReleaseCatch.
		if (skill != null && !this.IsActingAction() && base.GetEnemySkillId(8) == skill.skillId)
		{
			return;
		}
		base.OnActionEndRelease(skill);
	}

	protected override bool IsValidCatchCharacter(Character target)
	{
		return true;
	}

	/// <summary>
	/// args are the hit-data index, bullet speed and bullet id. The drop point is 2 units in front
	/// of the boss, or on the target if there is one, raised by 5 units, and the bullet fires
	/// straight down.
	/// </summary>
	public void DropBullet(object[] args)
	{
		int index = (int)args[0];
		float speed = (float)args[1];
		int bulletId = (int)args[2];
		Vector3 position = base.myTransform.position + base.myTransform.rotation * (Vector3.forward * 2f);
		if (null != base.TargetObject)
		{
			position = base.TargetObject.myTransform.position;
		}
		position += Vector3.up * 5f;
		// -1 marks a drop made outside a skill action. Otherwise the action's skill id is copied
		// onto the bullet's collision.
		int skillId = -1;
		if (base.StateContext != null && base.StateContext.CurrentState != null)
		{
			CharacterStateAction characterStateAction = base.StateContext.CurrentState as CharacterStateAction;
			if (characterStateAction != null)
			{
				skillId = characterStateAction.SkillId;
			}
		}
		int attackValue = this.GetAttackValue(this.currentAttack.hitDatas[index]);
		BulletController bulletController = this.Shoot(this.currentAttack.hitDatas[index], bulletId, speed, position, Util.LookRotation(Vector3.down), attackValue, this.Hit, base.myTransform, false);
		if (bulletController.attackCollision != null)
		{
			bulletController.attackCollision.skillId = skillId;
		}
	}

	/// <summary>
	/// One catch point: where the player stood, the marker effect, and the player's object name
	/// used by Update to match the player.
	/// </summary>
	private class CatchPos
	{
		public EffectController efc;

		public Vector3 pos = Vector3.zero;

		public string charaName = string.Empty;
	}

	/// <summary>
	/// Colour stage of the guard effect. UpdateGurdEffect advances it as barrierLife falls, and
	/// ResetGurd returns it to Green.
	/// </summary>
	private enum GurdStatus
	{
		Green,
		Yellow,
		Red,
		WaitForGurd
	}

	/// <summary>
	/// ApplyRule casts its first argument to this type.
	/// </summary>
	private enum RuleType
	{
		NoRolling,
		NoSkill,
		NoCharaChange
	}
}
