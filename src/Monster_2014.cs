/*
 * A boss that stays in place, belongs to a master Monster_2011 and spawns minion enemies around
 * itself. Start looks up the stage's minion entry and the minion cap. Each Update recounts the
 * live minions, then finds the master or dies along with it. Pop requests run through skills, and
 * PopEnemy places the minions on a ring around the boss, or around the master when the boss's spot
 * is unusable. Death sends a blast to the master, and the movement and damage motions all fall
 * back to idle.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class Monster_2014 : BossMonster
{
	/// <summary>
	/// Cap on live minions, read from this boss's val2 in Start; it stays zero if the current stage
	/// is not found.
	/// </summary>
	private int maxPopMonster;

	/// <summary>
	/// Stage entry for the minions: same group, val1 one higher than this boss, and appear equal to
	/// 6. When no such entry exists it is null, which stops PopEnemy and keeps the Update count at
	/// zero.
	/// </summary>
	private InGameManager.Enemy popMonsterData;
	private int popMonsterCount;
	/// <summary>
	/// Linked in Update; once set, it is not searched for again.
	/// </summary>
	private Monster_2011 masterMonster;

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();

		// If the current stage is missing, this whole lookup is skipped and popMonsterData and the
		// cap keep their defaults.
		if (Singleton<InGameManager>.I.stages.ContainsKey(Singleton<InGameManager>.I.currentStageId))
		{
			var data = Singleton<InGameManager>.I.stages[Singleton<InGameManager>.I.currentStageId];
			if (data != null)
			{
				// Example: a boss with val1 4 needs a minion entry with val1 5.
				this.popMonsterData = data.enemies.Find(o =>
				{
					return o.data.group == this.stageEnemyData.data.group
						&& o.data.val1 == this.stageEnemyData.data.val1 + 1
						&& o.data.appear == 6;
				});
				this.maxPopMonster = stageEnemyData.data.val2;
			}
		}
	}

	protected override void SetupShadow()
	{
		// Shadow renderers are collected under Root only when none are set yet.
		if (shadows.Count == 0)
		{
			string[] paths = { "Root" };
			this.SearchShadows(paths, this.myTransform, ref shadows);
		}
		base.SetupShadow(0.75f);
	}


	protected override void Update()
	{
		base.Update();

		// Counts live enemies whose group, val1 and appear match the minion entry; the pop methods
		// compare this count with maxPopMonster.
		var popMonsters = Singleton<CharacterManager>.I.GetEnemies().FindAll(o =>
		{
			return o.stageEnemyData != null && popMonsterData != null ?
				(o.stageEnemyData.data.group == popMonsterData.data.group
				&& o.stageEnemyData.data.val1 == popMonsterData.data.val1
				&& o.stageEnemyData.data.appear == popMonsterData.data.appear)
				: false;
		});
		this.popMonsterCount = popMonsters.Count;

		if (this.IsOriginal || this.IsStandalone)
		{
			if (null == this.masterMonster)
			{
				foreach (var o in Singleton<CharacterManager>.I.GetEnemiesFromGroup(this.GroupID))
				{
					if (!(o is Monster_2011))
						continue;

					// Only a Monster_2011 whose val1 is one or three below this boss's counts as
					// the master, so val1 4 accepts 3 or 1.
					if (o.stageEnemyData.data.val1 != stageEnemyData.data.val1 - 1 &&
						o.stageEnemyData.data.val1 != stageEnemyData.data.val1 - 3)
						continue;

					this.masterMonster = o as Monster_2011;
					break;
				}
				// If the group holds no master, this boss dies at once.
				if (null == this.masterMonster && !this.IsDead())
				{
					Death();
				}
			}
			else
			{
				if (this.masterMonster.IsDead() && !this.IsDead())
				{
					Death();
				}
			}
		}
	}

	/// <summary>
	/// Left empty, so the boss never moves on its own.
	/// </summary>
	public override void UpdatePosition()
	{
	}

	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);
		// Turns hit detection back on after every action ends.
		this.SetHitMode(true);
	}

	public override void Death(int skillId, StageObject attacker)
	{
		base.Death(skillId, attacker);

		// When this boss dies, the linked master takes a blast.
		if (null != this.masterMonster)
		{
			this.masterMonster.DamageBlast(Vector3.zero);
		}

		this.SetShowRender(true);
		this.SetHitMode(true);
	}

	public void PopMonsterFromMirror()
	{
		// Does nothing once the live minion count reaches the cap; otherwise it starts the boss's
		// first enemy skill.
		if (this.maxPopMonster <= this.popMonsterCount)
			return;

		this.Skill(this.GetEnemySkillId(0));
	}

	public void MirrorSkill(int skillIndex)
	{
		this.Skill(this.GetEnemySkillId(skillIndex));
	}

	private void PopEnemy(int count)
	{
		if (null == this.masterMonster)
			return;

		if (this.popMonsterData == null)
			return;

		if (this.maxPopMonster <= this.popMonsterCount)
			return;

		// In co-op only the room owner spawns minions, and it then broadcasts their positions.
		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		bool isRoomOwner = isCoop && Singleton<CoopManager>.I.IsRoomOwner();
		if (isCoop && !isRoomOwner)
			return;

		QuestGenerateModel.Stage.Enemy stageEnemy = ((InGameManager.Enemy)baseData).data;
		if (null == stageEnemy)
			return;
		EnemySpawnPoint spawnPoint = Singleton<StageManager>.I.GetEnemySpawnPoint(stageEnemy.spawnId);
		if (null == spawnPoint)
			return;

		// Every minion shares the minion entry's spawnId, so this map holds a single key.
		var enemiesBySpawnId = new Dictionary<int, List<InGameManager.Enemy>>();
		if (!enemiesBySpawnId.ContainsKey(this.popMonsterData.data.spawnId))
		{
			enemiesBySpawnId.Add(this.popMonsterData.data.spawnId, new List<InGameManager.Enemy>());
		}

		for (int i = 0; i < count; i++)
		{
			var enemy = new InGameManager.Enemy(this.popMonsterData.param, this.popMonsterData.data);
			enemy.isItemDroped = true;

			enemiesBySpawnId[enemy.data.spawnId].Add(enemy);
		}

		foreach (var spawnGroup in enemiesBySpawnId)
		{
			var ids = Singleton<StageManager>.I.SpawnEnemies(spawnGroup, false);
			if (null == ids)
				continue;

			foreach (var spawned in ids.Select((v, i) => new { v, i }))
			{
				var monster = Singleton<StageManager>.I.GetStageObject(spawned.v) as Monster;
				if (null == monster)
					continue;

				// Spreads the minions evenly on a ring. With 4 ids the angle is 90, so they sit at
				// 0, 90, 180 and 270 degrees from the boss's forward, at the collider radius times
				// the boss's scale.
				float angle = 360f / ids.Count();
				var position = this.myTransform.position + (this.myTransform.rotation
					* Quaternion.AngleAxis(angle * spawned.i, Vector3.up)
					* Vector3.forward * (this.characterController.radius * this.stageEnemyData.param.scale));

				int mask = 0;
				// The & 31 keeps each shift within the 32 bits of the mask.
				mask |= 1 << (LayerMask.NameToLayer("Stage") & 31);
				mask |= 1 << (LayerMask.NameToLayer("StageCharaHit") & 31);
				var ray = new Ray(this.myTransform.position, Vector3.down);
				// If no stage ground lies below the boss, the ring is centred on the master
				// instead, using this boss's collider radius with the master's scale.
				if (!Physics.Raycast(ray, float.PositiveInfinity, mask))
				{
					position = this.masterMonster.myTransform.position + (this.masterMonster.myTransform.rotation
						* Quaternion.AngleAxis(angle * spawned.i, Vector3.up)
						* Vector3.forward * (this.characterController.radius * this.masterMonster.stageEnemyData.param.scale));
				}
				else
				{
					int layerMask = 0;
					layerMask |= 1 << (LayerMask.NameToLayer("Stage") & 31);
					layerMask |= 1 << (LayerMask.NameToLayer("StageAction") & 31);
					layerMask |= 1 << (LayerMask.NameToLayer("StageObject") & 31);
					layerMask |= 1 << (LayerMask.NameToLayer("BreakableStageObject") & 31);
					layerMask |= 1 << (LayerMask.NameToLayer("StageCharaHit") & 31);
					layerMask |= 1 << (LayerMask.NameToLayer("HitStageOnly") & 31);

					var masterToBoss = this.myTransform.position - this.masterMonster.myTransform.position;
					var masterRay = new Ray(this.masterMonster.myTransform.position, masterToBoss);
					RaycastHit hitInfo;
					// If stage geometry blocks the line from the master to the boss, the ring also
					// moves to the master.
					if (Physics.Raycast(masterRay, out hitInfo, masterToBoss.magnitude, layerMask))
					{
						position = this.masterMonster.myTransform.position + (this.masterMonster.myTransform.rotation
						* Quaternion.AngleAxis(angle * spawned.i, Vector3.up)
						* Vector3.forward * (this.characterController.radius * this.masterMonster.stageEnemyData.param.scale));
					}
				}

				monster.myTransform.position = position;
				monster.myTransform.rotation = this.myTransform.rotation;

				// The broadcast lets the other clients place the minion at the same spot.
				if (isCoop)
				{
					var packet = new Coop_Model_Position();
					packet.position = monster.myTransform.position;
					packet.direction = monster.myTransform.rotation.eulerAngles.y;
					packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(monster);
					Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(packet, true, null);
				}
			}
		}

	}
	/// <summary>
	/// All walk, run, damage and stun motions map to idle.
	/// </summary>
	public override void PlayMotionWalk()
	{
		this.PlayMotionIdle();
	}

	public override void PlayMotionRun()
	{
		this.PlayMotionIdle();
	}

	public override void PlayMotionDamage()
	{
		this.PlayMotionIdle();
	}

	public override void PlayMotionIdleStun()
	{
		this.PlayMotionIdle();
	}

	public override bool IsDisplayMinimap()
	{
		// Kept off the minimap while IsNoDamage is set.
		if (this.IsNoDamage)
			return false;

		return base.IsDisplayMinimap();
	}
}
