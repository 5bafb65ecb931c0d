/*
 * Summons a monster for the owner and keeps it for the status's duration. Setup fills a Param from
 * the hit row. Player owners also get level and stats scaled by percentages from the attack's next
 * hit row. Summons spawns the monster through StageManager, offline or on the room owner only,
 * places it and broadcasts its position in coop. While the stage is Playing, OnAlwaysEffect
 * re-summons whenever IsSummons is set and no monster exists. UpdateTimer copies the monster's hp
 * back into Param. ReturningMonster either runs the summons' return action or kills the monster
 * and removes this status.
 */
using System;
using UnityEngine;

public class CharacterStatusSummonsMonster : CharacterStatus
{
	public struct Param
	{
		public int ownerStageObjectId;

		public int monsterId;

		public float scale;

		public float lifeTime;

		public int level;

		public int maxHp;

		public int hp;

		public int atk;

		public int def;

		public int hit;

		public int agi;
	}

	protected Monster usingMonster;

	/// <summary>
	/// Spawn data handed to SpawnSummonsMonster. Its hp is refreshed each timer tick, so later
	/// spawn calls receive the last seen hp.
	/// </summary>
	private CharacterStatusSummonsMonster.Param param;

	protected SummonsMonster UsingMonsterSummons
	{
		get
		{
			return this.usingMonster as SummonsMonster;
		}
	}

	protected bool IsUsingMonsterSummons
	{
		get
		{
			return this.UsingMonsterSummons != null;
		}
	}

	public bool IsSummons
	{
		get;
		set;
	}

	public bool IsSummonsSkill
	{
		get;
		set;
	}

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit, (int)hit.value);
		this.statusId = 105;
		this.param.ownerStageObjectId = Singleton<StageManager>.I.GetStageObjectId(owner);
		this.param.monsterId = hit.num0;
		// Called after base.Setup so that this.hit is set. The lifetime comes from num1, passed
		// through the owner's buff time.
		this.param.lifeTime = this.GetEffectTime();
		// num2 is a percentage, so 150 gives a scale of 1.5.
		this.param.scale = (float)hit.num2 * 0.01f;
		if (owner is Player) {
			Player player = owner as Player;
			this.param.level = player.unit.Level;
			// Stat percentages come from the next hit row of the same attack. Example: HP 1000 and
			// value 50 give maxHp 500; results are truncated. Owners that are not players leave
			// level and stats unchanged.
			AttackTable.HitData hitData = AttackTable.Datas[hit.attackId].hitDatas[hit.orderId + 1];
			this.param.maxHp = (int)((float)player.unit.HP * (float)hitData.value * 0.01f);
			this.param.hp = this.param.maxHp;
			this.param.atk = (int)((float)player.unit.Atk * (float)hitData.num0 * 0.01f);
			this.param.def = (int)((float)player.unit.Def * (float)hitData.num1 * 0.01f);
			this.param.hit = (int)((float)player.unit.Hit * (float)hitData.num2 * 0.01f);
			this.param.agi = (int)(player.unit.Agi * 1f);
		}
		// Nothing is spawned yet. Summons or OnAlwaysEffect creates the monster later.
		this.IsSummons = false;
		this.IsSummonsSkill = false;
	}

	public void Summons(Vector3 popPosition, Quaternion popRotation, bool isSummonsSkill = false, bool setupTransform = false)
	{
		// The flags are set before the coop check, so clients that are not the room owner mark the
		// summon active even though they spawn nothing here.
		this.IsSummons = true;
		this.IsSummonsSkill = isSummonsSkill;
		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		bool isRoomOwner = isCoop && Singleton<CoopManager>.I.IsRoomOwner();
		if (isCoop && !isRoomOwner) {
			return;
		}
		int objectId = Singleton<StageManager>.I.SpawnSummonsMonster(this.param);
		Monster monster = Singleton<StageManager>.I.GetStageObject(objectId) as Monster;
		// If the spawn yields no Monster, IsSummons stays true, so OnAlwaysEffect tries again
		// while the stage is playing.
		if (monster == null) {
			return;
		}
		this.SetupUsingMonster(monster);
		// setupTransform chooses collision-checked placement through SetupTransform; otherwise the
		// monster is placed at the given pose as is.
		if (setupTransform) {
			this.SetupTransform(monster, popPosition, popRotation);
		} else {
			monster.myTransform.position = popPosition;
			monster.myTransform.rotation = popRotation;
		}
		// The room owner broadcasts the final position and yaw so other clients place the monster
		// the same way.
		if (isCoop) {
			Coop_Model_Position positionPacket = new Coop_Model_Position();
			positionPacket.position = this.usingMonster.myTransform.position;
			positionPacket.direction = this.usingMonster.myTransform.rotation.eulerAngles.y;
			positionPacket.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this.usingMonster);
			Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Position>(positionPacket, true, null);
		}
	}

	public void Summons(bool isSummonsSkill = false, bool setupTransform = false)
	{
		Vector3 pos = Vector3.zero;
		bool isPlayerStart = false;
		if (Singleton<StageManager>.IsValid()) {
			Transform startTransform = Singleton<StageManager>.I.GetStartTransform(out isPlayerStart);
			if (startTransform != null) {
				// Spawns 0.01 above the stage start point, or at the origin when there is none,
				// facing the owner's direction.
				pos = startTransform.position + Vector3.up * 0.01f;
			}
		}
		this.Summons(pos, this.owner.myTransform.rotation, isSummonsSkill, setupTransform);
	}

	public void SetupUsingMonster(Monster monster)
	{
		// Re-assigning the same monster is a no-op. This stops the destroy below from removing the
		// current monster.
		if (this.usingMonster == monster) {
			return;
		}
		if (this.usingMonster != null && this.usingMonster != monster) {
			UnityEngine.Object.Destroy(this.usingMonster.gameObject);
		}
		this.usingMonster = monster;
		// Appear presentation runs only for skill summons. A SummonsMonster plays its own appear
		// action; any other monster gets the generic spawn effect and sound.
		if (this.IsSummonsSkill) {
			if (this.IsUsingMonsterSummons) {
				this.UsingMonsterSummons.AppearAction();
			} else {
				Singleton<EffectManager>.I.Create(EffectManager.Effect.SpawnEnemy, this.usingMonster.myTransform);
				Singleton<SoundManager>.I.Play(SoundManager.SE.enemy_appear, false, 0f);
			}
		}
	}

	public void SetupTransform(Character chara, Vector3 popPosition, Quaternion popRotation)
	{
		int obstacleLayerMask = 0;
		obstacleLayerMask |= 1 << (LayerMask.NameToLayer("Stage") & 0x1F);
		obstacleLayerMask |= 1 << (LayerMask.NameToLayer("StageAction") & 0x1F);
		obstacleLayerMask |= 1 << (LayerMask.NameToLayer("StageObject") & 0x1F);
		obstacleLayerMask |= 1 << (LayerMask.NameToLayer("BreakableStageObject") & 0x1F);
		obstacleLayerMask |= 1 << (LayerMask.NameToLayer("StageCharaHit") & 0x1F);
		obstacleLayerMask |= 1 << (LayerMask.NameToLayer("HitStageOnly") & 0x1F);
		obstacleLayerMask |= 1 << (LayerMask.NameToLayer("Monster") & 0x1F);
		// Clearance is 2.1 times the radius, so a radius of 0.5 gives 1.05.
		float clearance = chara.characterController.radius * 2.1f;
		Vector3 popDirection = popPosition - this.owner.myTransform.position;
		// Extends the probe past the target by the clearance. Example: with the owner at the
		// origin, the target at (3,0,0) and radius 0.5, the probe is (4.05,0,0).
		popDirection += popDirection.normalized * clearance;
		Ray ray = new Ray(this.owner.myTransform.position, popDirection);
		RaycastHit raycastHit = default(RaycastHit);
		if (Physics.Raycast(ray, out raycastHit, popDirection.magnitude, obstacleLayerMask)) {
			// On a hit, the point steps back toward the owner by the clearance and is clamped to y
			// >= 0. If the path to that point is still blocked, the owner's own position is used.
			Vector3 steppedBackPosition = raycastHit.point + (popDirection * -1f).normalized * clearance;
			if (0f > steppedBackPosition.y) {
				steppedBackPosition.y = 0f;
			}
			popPosition = steppedBackPosition;
			Vector3 adjustedDirection = popPosition - this.owner.myTransform.position;
			Ray adjustedRay = new Ray(this.owner.myTransform.position, adjustedDirection);
			if (Physics.Raycast(adjustedRay, out raycastHit, adjustedDirection.magnitude, obstacleLayerMask)) {
				popPosition = this.owner.myTransform.position;
			}
		}
		int groundLayerMask = 0;
		groundLayerMask |= 1 << (LayerMask.NameToLayer("Stage") & 0x1F);
		groundLayerMask |= 1 << (LayerMask.NameToLayer("StageCharaHit") & 0x1F);
		Ray downRay = new Ray(popPosition, Vector3.down);
		// The point must have ground below it, and ground-layer hits along all four horizontal
		// world axes. Otherwise it falls back to the owner's position.
		if (!Physics.Raycast(downRay, float.PositiveInfinity, groundLayerMask)) {
			popPosition = this.owner.myTransform.position;
		} else {
			Ray forwardRay = new Ray(popPosition, Vector3.forward);
			Ray backRay = new Ray(popPosition, Vector3.back);
			Ray rightRay = new Ray(popPosition, Vector3.right);
			Ray leftRay = new Ray(popPosition, Vector3.left);
			if (!Physics.Raycast(forwardRay, float.PositiveInfinity, groundLayerMask) || !Physics.Raycast(backRay, float.PositiveInfinity, groundLayerMask) || !Physics.Raycast(rightRay, float.PositiveInfinity, groundLayerMask) || !Physics.Raycast(leftRay, float.PositiveInfinity, groundLayerMask)) {
				popPosition = this.owner.myTransform.position;
			}
		}
		chara.myTransform.position = popPosition;
		chara.myTransform.rotation = popRotation;
	}

	protected override float GetDefaultTime()
	{
		return (float)this.hit.num1;
	}

	protected override float GetEffectTime()
	{
		return this.owner.GetBuffTime(this.GetDefaultTime());
	}

	/// <summary>
	/// For monsters that are not a SummonsMonster, death or hp &lt;= 0 triggers the return here.
	/// </summary>
	protected override void UpdateTimer()
	{
		base.UpdateTimer();
		if (this.usingMonster != null) {
			this.param.hp = this.usingMonster.Hp;
			if (!this.IsUsingMonsterSummons) {
				if (this.usingMonster.IsDead() || this.usingMonster.Hp <= 0) {
					this.ReturningMonster();
				}
			}
		}
	}

	protected override void OnAlwaysEffect()
	{
		// Respawns a lost monster while the summon is meant to be active.
		if (Singleton<StageManager>.IsValid() && Singleton<StageManager>.I.GetStageStateId() == StageManager.StateID.Playing && this.IsSummons && this.usingMonster == null) {
			this.Summons(false, false);
		}
	}

	public void ReturningMonster()
	{
		// Cleared first so that OnAlwaysEffect does not respawn during or after the return.
		this.IsSummons = false;
		if (this.IsUsingMonsterSummons) {
			// Guarded so the return action starts only once.
			if (!this.UsingMonsterSummons.IsReturning) {
				this.UsingMonsterSummons.ReturningAction();
			}
		} else {
			if (this.usingMonster != null) {
				this.usingMonster.Death();
				this.usingMonster = null;
			}
			// Only this path removes the status component itself.
			UnityEngine.Object.Destroy(this);
		}
	}

	public override bool IsBad()
	{
		return false;
	}
}
