/*
 * Weak-point hits are not applied when they arrive: DamageProcess only queues them, and Update
 * drains the queue every sixth frame, applying one chosen hit through the base damage path and
 * dropping the rest. CreateDamageData swaps the boss's defence for per-part resistances read from
 * MonsterTable, and OnDamageReaction counts stomach hits, which Update copies into the AI's
 * "StomachDamageCount" parameter every frame. SetupKnockDown and RecoverStandUp toggle the stomach
 * collider and the isKnockDown flag, and that flag sends reactions to the knock-down state
 * instead. Methods taking object[] args need positional values whose types match their casts.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Monster_2016 : BossMonster
{
	/// <summary>
	/// Snapshot of one DamageProcess call. It is held until Update picks which queued hit to apply.
	/// </summary>
	protected class DamageInfo
	{
		public GameObject hitObj;
		public StageObject attacker;
		public AttackTable.HitData hit;
		public StatusData status;
		public DamageData damage;

		public DamageInfo(GameObject hitObj, StageObject attacker, AttackTable.HitData hit, StatusData status, DamageData damage)
		{
			this.hitObj = hitObj;
			this.attacker = attacker;
			this.hit = hit;
			this.status = status;
			this.damage = damage;
		}
	}

	/// <summary>
	/// Values start at 31. GetWeakPointTransform compares the current state's ID with KnockDown, so
	/// the knock-down state must report this value for the head to become the target.
	/// </summary>
	public enum StateID
	{
		KnockDown = 31,
		GetAngry,

		Max
	}
	/// <summary>
	/// Stomach hits taken while standing. It is reset to zero on knock-down and on stand-up, and
	/// mirrored into the AI parameter every Update.
	/// </summary>
	private int stmachDamageCount = 0;
	private Transform			weakTransformBody = null;
	private Transform			weakTransformHead = null;
	private SphereCollider		weakCollisionBody = null;
	private SphereCollider		weakCollisionHead = null;
	/// <summary>
	/// True between SetupKnockDown and RecoverStandUp. While set, damage reactions go to the
	/// knock-down state and stomach hits are not counted.
	/// </summary>
	private bool				isKnockDown = false;
	/// <summary>
	/// Fan area made by CreateAreaFan that Howling hurts characters inside. Every path that removes
	/// it also nulls this field, so a removed area is never reused.
	/// </summary>
	private AngleArea			howlingArea = null;

	/// <summary>
	/// Summon entries from the same stage group whose val1 is this boss's val1 plus 1, 2 and 3. Any
	/// of them may be null when the stage has no matching entry.
	/// </summary>
	private InGameManager.Enemy popMonsterData1 = null;
	private InGameManager.Enemy popMonsterData2 = null;
	private InGameManager.Enemy popMonsterData3 = null;

	// AI Parameter
	private AISystem.IntParameter stomachDamageCountParam = null;
	private AISystem.BoolParameter isValidSpawnParam = null;

	// ダメージ処理の遅延処理
	protected int damageProcessCount = 0;
	/// <summary>
	/// Hits queued by DamageProcess between drains. The list is cleared after each drain, whether
	/// or not all entries were applied.
	/// </summary>
	protected System.Collections.Generic.List<DamageInfo> damageInfos = new System.Collections.Generic.List<DamageInfo>();

	protected override void Awake()
	{
		base.Awake();

		RotateSpeed = 0.5f;

		// SearchTransform's result is used without a null check, so the model needs both
		// weak-point transforms. The stomach sphere is offset 0.2 back along its local z.
		weakTransformBody = SearchTransform("WeakPoint_Stomach");
		weakCollisionBody = weakTransformBody.gameObject.AddComponent<SphereCollider>();
		weakCollisionBody.radius = 0.25f;
		weakCollisionBody.center = new Vector3(0, 0, -0.2f);

		// The listener is pointed at this character so hits on the weak-point object reach it. The
		// object's name then drives the per-part logic in CreateDamageData and OnDamageReaction.
		HitListener hl1 = weakTransformBody.gameObject.AddComponent<HitListener>();
		hl1.SetSendCharacter(this);

		weakTransformHead = SearchTransform("WeakPoint_Head");
		weakCollisionHead = weakTransformHead.gameObject.AddComponent<SphereCollider>();
		weakCollisionHead.radius = 0.25f;

		HitListener hl2 = weakTransformHead.gameObject.AddComponent<HitListener>();
		hl2.SetSendCharacter(this);

		//プレイヤーが見る体力バー
		isLookDamage = false;
	}

	protected override void Start()
	{
		base.Start();

		// ステージデータから取得する
		if (Singleton<InGameManager>.I.stages.ContainsKey(Singleton<InGameManager>.I.currentStageId))
		{
			InGameManager.Stage stage = Singleton<InGameManager>.I.stages[Singleton<InGameManager>.I.currentStageId];
			if (null != stage)
			{
				// Example: if this boss has val1 10, the same-group entries with val1 11, 12 and
				// 13 and appear 6 fill slots 1 to 3. Find returns null for any value that has no
				// match.
				popMonsterData1 = stage.enemies.Find(o => (o.data.group == stageEnemyData.data.group) && (o.data.val1 == stageEnemyData.data.val1 + 1) && (o.data.appear == 6));
				popMonsterData2 = stage.enemies.Find(o => (o.data.group == stageEnemyData.data.group) && (o.data.val1 == stageEnemyData.data.val1 + 2) && (o.data.appear == 6));
				popMonsterData3 = stage.enemies.Find(o => (o.data.group == stageEnemyData.data.group) && (o.data.val1 == stageEnemyData.data.val1 + 3) && (o.data.appear == 6));
			}
		}

		// The AI parameters are seeded here. If the controller is not ready yet, Update keeps
		// retrying.
		EnemyAIController aiController = controller as EnemyAIController;
		if ((null != aiController) && (null != aiController.aiRuntimeController))
		{
			stomachDamageCountParam = (AISystem.IntParameter)aiController.aiRuntimeController.controller.GetParameter("StomachDamageCount");
			if (null != stomachDamageCountParam)
			{
				stomachDamageCountParam.Value = stmachDamageCount;
			}
			isValidSpawnParam = (AISystem.BoolParameter)aiController.aiRuntimeController.controller.GetParameter("IsValidSpawn");
			if (null != isValidSpawnParam)
			{
				// Spawning starts disabled until UpdateMonster finds no summon alive.
				isValidSpawnParam.Value = false;
			}
		}
	}

	protected override void Update()
	{
		base.Update();

		// The counter reaches 6 on the sixth Update after a reset. All hits queued over those
		// frames are then reduced to one.
		damageProcessCount++;
		if (5 < damageProcessCount)
		{
			damageProcessCount = 0;
			if (0 < damageInfos.Count)
			{
				DamageInfo hitInfo = null;
				// The first queued hit on either weak point wins, in queue order, and head and
				// stomach share the same priority. The oldest hit is applied only when neither was
				// hit. Example: a queue of arm, stomach, head applies the stomach hit.
				foreach (var info in damageInfos)
				{
					if ("WeakPoint_Head" == info.hitObj.name)
					{
						hitInfo = info;
						break;
					}
					if ("WeakPoint_Stomach" == info.hitObj.name)
					{
						hitInfo = info;
						break;
					}
				}
				if (null == hitInfo)
				{
					hitInfo = damageInfos[0];
				}
				// This calls base.DamageProcess directly, because this class's override only
				// enqueues. Calling the override would queue the hit again instead of applying it.
				base.DamageProcess(hitInfo.hitObj, hitInfo.attacker, hitInfo.hit, hitInfo.status, hitInfo.damage);
				damageInfos.Clear();
			}
		}
		// AIパラメータを再取得する
		if (null == stomachDamageCountParam)
		{
			EnemyAIController aiController = controller as EnemyAIController;
			if ((null != aiController) && (null != aiController.aiRuntimeController))
			{
				stomachDamageCountParam = (AISystem.IntParameter)aiController.aiRuntimeController.controller.GetParameter("StomachDamageCount");
				if (null != stomachDamageCountParam)
				{
					stomachDamageCountParam.Value = stmachDamageCount;
				}
				isValidSpawnParam = (AISystem.BoolParameter)aiController.aiRuntimeController.controller.GetParameter("IsValidSpawn");
				if (null != isValidSpawnParam)
				{
					isValidSpawnParam.Value = false;
				}

				// 念のためフラグをもとに戻しておく
				ReleaseAllCatchCharacter(false);
				StopForceMoveWithPlayer();
				StopEffect(Monster.Effect.StomachDamage);
				if (null != howlingArea)
				{
					EraseAngleArea(howlingArea, 0.0f);
					howlingArea = null;
				}

				SetHitMode(true);
				SetShowRender(true);
				Idle(false);
			}
		}
		else
		{
			// Once found, the parameter receives the current stomach count every frame.
			stomachDamageCountParam.Value = stmachDamageCount;
		}
		// スポーンパラメータ
		UpdateMonster();
	}

	/// <summary>
	/// Sets "IsValidSpawn" true only when no live enemy in this group shares the val1 of any summon
	/// entry. One surviving summon is enough to block spawning. Null entries are skipped, and
	/// nothing changes while the parameter is still null.
	/// </summary>
	protected void UpdateMonster()
	{
		if (null == isValidSpawnParam)
		{
			return;
		}

		// 30012を取得
		System.Collections.Generic.List<Character> enemies = Singleton<CharacterManager>.I.GetEnemiesFromGroup(GroupID);

		// The match uses val1 alone, so any live enemy in the group with that val1 counts as a
		// summon.
		var enemy30012OfIndex1 = (null != popMonsterData1) ? enemies.Find(o => (o.stageEnemyData.data.val1 == popMonsterData1.data.val1)) : null;
		if (null != enemy30012OfIndex1)
		{
			isValidSpawnParam.Value = false;
			return;
		}
		var enemy30012OfIndex2 = (null != popMonsterData2) ? enemies.Find(o => (o.stageEnemyData.data.val1 == popMonsterData2.data.val1)) : null;
		if (null != enemy30012OfIndex2)
		{
			isValidSpawnParam.Value = false;
			return;
		}
		var enemy30012OfIndex3 = (null != popMonsterData3) ? enemies.Find(o => (o.stageEnemyData.data.val1 == popMonsterData3.data.val1)) : null;
		if (null != enemy30012OfIndex3)
		{
			isValidSpawnParam.Value = false;
			return;
		}

		isValidSpawnParam.Value = true;
	}
	/// <summary>
	/// The head is the target during knock-down and the stomach at all other times.
	/// GetTargetCursorTransform uses the same choice.
	/// </summary>
	public override Transform GetWeakPointTransform(StageObject attacker)
	{
		if (StateContext.CurrentState.GetID() == (int)StateID.KnockDown)
		{
			return weakTransformHead;
		}
		else
		{
			return weakTransformBody;
		}
	}

	/// <summary>
	/// The stun idle reuses the normal idle motion.
	/// </summary>
	public override void PlayMotionIdleStun()
	{
		PlayMotionIdle();
	}

	/// <summary>
	/// Stop clears the playing clips, so the two queued clips play one after the other from a clean
	/// start.
	/// </summary>
	public void PlayMotionKnockDown()
	{
		var anim = GetAnimation();
		if (null != anim)
		{
			anim.Stop();
			anim.CrossFadeQueued("anm_12016203");
			anim.CrossFadeQueued("anm_12016204");
		}
	}

	public void PlayMotionKnockDownRecovery()
	{
		var anim = GetAnimation();
		if (null != anim)
		{
			anim.CrossFade("anm_12016205");
		}
	}

	public void PlayMotionKnockDownDamageReaction()
	{
		var anim = GetAnimation();
		if (null != anim)
		{
			anim.CrossFade("anm_12016206");
		}

	}

	/// <summary>
	/// The base stun result is kept, but whatever motion the base started is stopped and replaced
	/// with a dedicated clip.
	/// </summary>
	public override CharacterStatusStun Stun(AttackTable.HitData hit)
	{
		CharacterStatusStun ret = base.Stun(hit);

		// スタン専用モーションに置き換え
		var anim = GetAnimation();
		if (null != anim)
		{
			anim.Stop();
			anim.CrossFade("anm_12016003");
		}

		return ret;
	}

	/// <summary>
	/// The boss never knocks back, whatever the hit.
	/// </summary>
	protected override bool CanKnockBack()
	{
		// ノックバックしない
		return false;
	}

	protected override void OnDamageReaction(DamageData damage)
	{
		base.OnDamageReaction(damage);

		// The base reaction handles death first. Returning here leaves the knock-down state and
		// the stomach count untouched on a dead boss.
		if (IsDead())
		{
			// 基底クラスで死亡処理に遷移しているので抜けた方がいいです
			return;
		}
		if (isKnockDown)
		{
			// If the current state is not the knock-down state, the reaction is dropped.
			var state = StateContext.CurrentState as StoneGolemStateKnockDown;
			if (null != state)
			{
				state.OnDamageReaction();
			}
		}
		else
		{
			// Only stomach hits taken while standing count. HitObjName is set in CreateDamageData,
			// so the part is still known after the queue delay.
			if ("WeakPoint_Stomach" == damage.HitObjName)
			{
				stmachDamageCount++;
			}
		}
	}

	protected override void DamageProcess(GameObject hitObj, StageObject attacker, AttackTable.HitData hit, StatusData status, DamageData damage)
	{
		// Hits are only queued here; Update applies one per drain.
		damageInfos.Add(new DamageInfo(hitObj, attacker, hit, status, damage));
	}

	protected override DamageData CreateDamageData(GameObject hitObj, AttackCollision ac, bool isBackAttack)
	{
		int id = 0;
		// Only the two weak points get a per-part table id. Example: monster id 100 gives 9100 for
		// the stomach and 9101 for the head.
		if (hitObj.name == "WeakPoint_Stomach")
		{
			id = monsterData.monsterId + 9000;
		}
		else if (hitObj.name == "WeakPoint_Head")
		{
			id = monsterData.monsterId + 9001;
		}

		// The boss's shared defence is the default. It is used when no per-part row exists.
		StageObject.Defence defence = this.defence;

		// プレイヤーの攻撃データを、胃または頭の耐性に切り替える。
		MonsterTable.Data data;
		if (MonsterTable.Datas.ContainsKey(id))
		{
			data = MonsterTable.Datas[id];
			if (null != data)
			{
				// A fresh Defence is built so the shared one is not changed. The defence value and
				// element-invalid flags come from the boss; weapon, attribute and ailment blocks
				// come from the part's row.
				defence = new StageObject.Defence();
				defence.DefenseValue		= this.defence.DefenseValue;
				
				defence.WeaponAttributeBlock.SlashBlock		= data.slashBlock;
				defence.WeaponAttributeBlock.BeatBlock		= data.beatBlock;
				defence.WeaponAttributeBlock.StabBlock		= data.stabBlock;
				defence.WeaponAttributeBlock.MagicBlock		= data.magicBlock;
				
				defence.AttributeBlock.FireBlock			= data.fireBlock;
				defence.AttributeBlock.WaterBlock			= data.waterBlock;
				defence.AttributeBlock.ThunderBlock			= data.thunderBlock;
				defence.AttributeBlock.DarkBlock			= data.darkBlock;
				defence.AttributeBlock.LightBlock			= data.lightBlock;
				
				defence.ElementInvalid.IsFireInvalid		= this.defence.ElementInvalid.IsFireInvalid;
				defence.ElementInvalid.IsWaterInvalid		= this.defence.ElementInvalid.IsWaterInvalid;
				defence.ElementInvalid.IsThunderInvalid		= this.defence.ElementInvalid.IsThunderInvalid;

				defence.StatusAilmentsBlock.faint			= data.faint;
				defence.StatusAilmentsBlock.flame			= data.flame;
				defence.StatusAilmentsBlock.slow			= data.slow;
				defence.StatusAilmentsBlock.shock			= data.shock;
				defence.StatusAilmentsBlock.poison			= data.poison;
				defence.StatusAilmentsBlock.dark			= data.dark;
				defence.StatusAilmentsBlock.freeze			= data.freeze;

				defence.StatusAilmentsBlock.knockBack[0]	= data.knockBack1;
				defence.StatusAilmentsBlock.knockBack[1]	= data.knockBack2;
				defence.StatusAilmentsBlock.knockBack[2]	= data.knockBack3;
			}
		}

		var damage = ac.CreateDamageData(defence, isBackAttack);
		// Recording the part name here lets OnDamageReaction tell stomach hits apart later.
		damage.HitObjName = hitObj.name;

		return damage;
	}

	protected override DamageFont PlayDamageEffect(StageObject hitObj, DamageData damage, int damageValue, int elementDamageValue, Vector3 attackerPosition)
	{
		// The hit effect is placed at the body center, not at the point of impact.
		return damage.PlayHitEffect(damageValue, elementDamageValue, GetCenterPosition(), attackerPosition, hitObj, true);
	}

	private void KnockDown()
	{
		StateContext.SetState(new StoneGolemStateKnockDown(this), true);
	}
	/**
	 * ノックダウン状態の設定
	 */
	public void SetupKnockDown()
	{
		// Turning off the stomach collider and resetting the count stops stomach hits from landing
		// during knock-down or carrying into the next standing phase.
		weakCollisionBody.enabled = false;
		stmachDamageCount = 0;
		// 念のためフラグをもとに戻しておく
		StopForceMoveWithPlayer();
		StopEffect(Monster.Effect.StomachDamage);
		StopEffect(Monster.Effect.PreKnockDown);
		if (null != howlingArea)
		{
			// The fan is destroyed outright here, while other paths erase it through
			// EraseAngleArea.
			GameObject.Destroy(howlingArea.gameObject);
			howlingArea = null;
		}
		isKnockDown = true;
	}
	/**
	 * ノックダウン状態の設定の解除
	 */
	public void RecoverStandUp()
	{
		// The stomach collider comes back on and the stomach count starts fresh.
		weakCollisionBody.enabled = true;
		stmachDamageCount = 0;
		isKnockDown = false;
	}
	public override float GetMoveToActionRotationSpeed()
	{
		// This is a faster turn than the 0.5 RotateSpeed set in Awake.
		return 1.0f;
	}
	private void Shake()
	{
		var fieldCamera = Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>();
		// A short, light vertical shake.
		fieldCamera.Shake(new Vector3(0, 0.1f, 0), 0.5f, true);
	}

	private void Falling()
	{
		if(TargetObject == null)
		{
			return;
		}

		var fieldCamera = Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>();
		fieldCamera.Shake(new Vector3(0, 0.1f, 0), 3, true);

		// Five rocks drop from height 8. The one at the random index lands on the target's weak
		// point, and the others land 2 to 4 units away in random directions.
		var fallHeight = 8f;
		// The integer Range excludes its upper bound, so hitIndex is 0 to 4.
		var hitIndex = Random.Range(0, 5);
		for(int i = 0; i < 5; i++)
		{
			var fall = (GameObject)Instantiate(Resources.Load("Weapon/Prefabs/Bullet/wep_blt_00000003"));
			fall.transform.parent = Singleton<StageManager>.I.fieldRoot.transform;

			var collision = fall.AddComponent<AttackCollision>();
			var box = (BoxCollider)fall.GetComponent(typeof(BoxCollider));

			// The first collision argument grows by 0.25 per rock, from 2.5 up to 3.5, matching
			// the 0.25 s stagger of the tween delays.
			collision.SetCollisionData(2.5f + (i * 0.25f), box.center, box.size, 100, Hit);
			collision.SetupAttacker(this);

			var dest = TargetObject.GetWeakPointTransform(null).position;
			dest.y = fallHeight;
			if(i == hitIndex)
			{
				fall.transform.position = dest;
			}
			else
			{
				fall.transform.localPosition = dest + (Quaternion.Euler(0, Random.Range(0f, 360f), 0) * (Vector3.forward * Random.Range(2f, 4f)));
			}
			fall.transform.localRotation = Quaternion.Euler(0, Random.Range(0f, 360f), 0);
			fall.transform.localScale = Vector3.one * 4f;

			// Each rock falls to y 0 over 2 s after a delay of i times 0.25 s. Example: the last
			// rock starts at 1 s and lands at 3 s.
			iTween.MoveTo(fall, iTween.Hash("y", 0f, "time", 2f, "delay", i * 0.25f, "easetype", iTween.EaseType.easeInQuart, "oncomplete", string.Empty));
		}
	}

	private void Attracted(bool isValid)
	{
		if (isValid)
		{
			StartForceMoveWithPlayer(-5.0f, 0.0f);
		}
		else
		{
			StopForceMoveWithPlayer();
		}
	}

	private void Howling(int attackID)
	{
		// Only characters inside the fan at the moment of the roar are hurt. The collision takes
		// its hit from the current attack's attackID entry when an attack is active. The pull
		// stops even when there is no fan.
		if (null != howlingArea)
		{
			List<Character> characters = howlingArea.GetCharactersInside(howlingArea.FilterOwner);

			// Each call adds another AttackCollision to the fan's object.
			AttackCollision ac = howlingArea.gameObject.AddComponent<AttackCollision>();
			ac.SetupAttacker(this);
			ac.attack.IsFlying = true;
			ac.SetCollisionData(1.0f, AttackValue, Hit);
			if (null != currentAttack)
			{
				ac.hit = currentAttack.hitDatas[attackID];
			}
			foreach (Character character in characters)
			{
				character.BeHurt(character.GetWeakPointTransform(this).gameObject, ac);
			}

			var fieldCamera = Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>();
			fieldCamera.Shake(new Vector3(0, 0.1f, 0), 1.5f, true);
		}
		StopForceMoveWithPlayer();
	}
	/**
	 * @brief プレイヤーがカーソル表示するポイント
	 */
	public override Transform GetTargetCursorTransform()
	{
		return GetWeakPointTransform(null);
	}

	/**
	 * @brief プレイヤーキャラクターの引き寄せるために扇型の領域を生成する。
	 */
	private void CreateAreaFan(object[] args)
	{
		// args[0] is a bool that turns the fan on or off, and args[1] and args[2] are floats
		// passed to CreateAngleArea. Any existing fan is destroyed first, so at most one exists.
		bool isValid = (bool)args[0];
		if (isValid)
		{
			if (null != howlingArea)
			{
				GameObject.Destroy(howlingArea.gameObject);
				howlingArea = null;
			}
			howlingArea = CreateAngleArea((float)args[1], (float)args[2], 0.0f, Color.red);
		}
		else
		{
			if (null != howlingArea)
			{
				GameObject.Destroy(howlingArea.gameObject);
				howlingArea = null;
			}
		}
	}

	/**
	 * @brief	プレイヤーをキャッチして保持する。
	 * @param[args]	args[0]	つかみ位置の名前
	 * @param[args]	args[1]	つかみ半径
	 */
	private void CatchChara(object[] args)
	{
		// args must be a string transform name and a float radius.
		string charaName = (string)args[0];
		float catchRadius = (float)args[1];

		// The stomach collider stays off while holding a player; Stump turns it back on.
		weakCollisionBody.enabled = false;

		// 念のためフラグをもとに戻しておく
		ReleaseAllCatchCharacter(false);

		Transform catchTransform = SearchTransform(charaName);
		if (null == catchTransform)
		{
			return;
		}

		// Catch処理
		SetCatchTransform(catchTransform);
		// The catch center is the midpoint between the boss and the grab transform, and friends
		// within catchRadius of it are caught. Example: radius 2 catches a friend 1.5 away, since
		// 2.25 is under 4.
		Vector3 catchPos = (myTransform.position + catchTransform.position) * 0.5f;
		{
			List<Character> friends = Singleton<CharacterManager>.I.SearchValidFriends();
			foreach (var friend in friends)
			{
				if ((friend.IsOriginal == false) && (friend.IsStandalone == false))
					continue;

				if ((friend.GetCenterPosition() - catchPos).sqrMagnitude < (catchRadius * catchRadius))
				{
					CatchCharacter(friend);
				}
			}
		}
	}

	/**
	 * @brief	プレイヤーをキャッチしている場合にキャッチを解除する。
	 */
	private void ReleaseChara()
	{
		ReleaseAllCatchCharacter(true);
	}

	/**
	 * @brief	プレイヤーをキャッチしており、地面に叩き付ける。
	 */
	private void Stump(object[] args)
	{
		// args must be an int attack id, a string transform name and a float radius. Targets are
		// every caught friend, whatever the distance, plus other friends within the radius of the
		// midpoint.
		int attackId = (int)args[0];
		string centerPos = (string)args[1];
		float attackRadius = (float)args[2];

		Transform eyeTransform = SearchTransform(centerPos);
		Vector3 attackerPos = (myTransform.position + eyeTransform.position) * 0.5f;

		List<Character> targets = new List<Character>();

		if (null != eyeTransform)
		{
			Character[] catchedTargets = GetCatchCharacters();
			List<Character> friends = Singleton<CharacterManager>.I.SearchValidFriends();
			foreach (Character friend in friends)
			{
				if ((friend.IsOriginal == false) && (friend.IsStandalone == false))
					continue;

				if (catchedTargets.Contains(friend))
				{
					targets.Add(friend);
					continue;
				}

				if ((friend.GetCenterPosition() - attackerPos).sqrMagnitude < (attackRadius * attackRadius))
					targets.Add(friend);
			}
		}
		{
			// One small collision built from the current attack's attackId entry hurts every
			// target. All catches are then released and the stomach collider restored.
			AttackCollision ac = AttackCollision.CreateAttackBoxCollision(this, gameObject, currentAttack, attackId, Vector3.zero, Vector3.one, string.Empty, 0.1f);
			foreach (Character friend in targets)
			{
				friend.BeHurt(friend.GetWeakPointTransform(this).gameObject, ac);
			}

			ReleaseChara();
			weakCollisionBody.enabled = true;
		}
	}

	public void CreatePile(object[] args)
	{
		// The target's position is captured now. The rock rises there after startWait, even if the
		// target has moved.
		if (null == TargetObject)
		{
			return;
		}

		float startWait = (float)args[0];
		float endWait = (float)args[1];

		StartCoroutine(ProcessPilie(TargetObject.myTransform.position, startWait, endWait));
	}

	private System.Collections.IEnumerator ProcessPilie(Vector3 pos, float startWait, float endWait)
	{
		yield return new WaitForSeconds(startWait);

		Singleton<SoundManager>.I.Play(SoundManager.SE.se_as_12001101_2, false, 0);

		// The placed object is cast to RisingRock, so this placement id must produce one.
		RisingRock rockObject = (RisingRock)Singleton<StageManager>.I.PopPlacementObject(30013, pos, Quaternion.identity, Vector3.one);
		rockObject.Owner = this;
		rockObject.Wait = endWait;
		rockObject.HitData = AttackTable.Datas[12016005].hitDatas[0];
	}

	/// <summary>
	/// The override replaces the base anger with a state. BaseAngry exposes the base behaviour that
	/// this override no longer calls.
	/// </summary>
	protected override void Angry(float time)
	{
		var state = new StoneGolemStateGetAngry(this);
		state.Setup(time, "act_12016011");
		StateContext.SetState(state, true);
	}

	public void BaseAngry(float time)
	{
		base.Angry(time);
	}

	private void PopEnemy()
	{
		// Nothing spawns without at least one summon entry. In co-op only the room owner spawns,
		// and it broadcasts each summon's position and facing.
		if ((null == popMonsterData1) && (null == popMonsterData2) && (null == popMonsterData3))
		{
			return;
		}
		
		// コープの時はホストだけが実行する
		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		bool isMyRoomManager = isCoop && Singleton<CoopManager>.I.IsRoomOwner();
		if(isCoop && !isMyRoomManager)
		{
			return;
		}
		var data = ((InGameManager.Enemy)baseData).data;
		if (null == data)
		{
			return;
		}
		EnemySpawnPoint spawnPoint = Singleton<StageManager>.I.GetEnemySpawnPoint(data.spawnId);
		if (null == spawnPoint)
		{
			return;
		}

		// Summons are grouped by spawnId, and each entry contributes val2 copies flagged
		// isItemDroped. Example: two entries sharing spawnId 5 with val2 2 and 1 yield one list of
		// three.
		Dictionary<int, List<InGameManager.Enemy>> enemyDataArray = new Dictionary<int, List<InGameManager.Enemy>>();
		if ((null != popMonsterData1) && (0 < popMonsterData1.data.val2))
		{
			if (!enemyDataArray.ContainsKey(popMonsterData1.data.spawnId))
			{
				enemyDataArray.Add(popMonsterData1.data.spawnId, new List<InGameManager.Enemy>());
			}
			for (int i = 0; i < popMonsterData1.data.val2; i++)
			{
				InGameManager.Enemy enemyData = new InGameManager.Enemy(popMonsterData1.param, popMonsterData1.data);
				enemyData.isItemDroped = true;
				enemyDataArray[enemyData.data.spawnId].Add(enemyData);
			}
		}
		if ((null != popMonsterData2) && (0 < popMonsterData2.data.val2))
		{
			if (!enemyDataArray.ContainsKey(popMonsterData2.data.spawnId))
			{
				enemyDataArray.Add(popMonsterData2.data.spawnId, new List<InGameManager.Enemy>());
			}
			for (int i = 0; i < popMonsterData2.data.val2; i++)
			{
				InGameManager.Enemy enemyData = new InGameManager.Enemy(popMonsterData2.param, popMonsterData2.data);
				enemyData.isItemDroped = true;
				enemyDataArray[enemyData.data.spawnId].Add(enemyData);
			}
		}
		if ((null != popMonsterData3) && (0 < popMonsterData3.data.val2))
		{
			if (!enemyDataArray.ContainsKey(popMonsterData3.data.spawnId))
			{
				enemyDataArray.Add(popMonsterData3.data.spawnId, new List<InGameManager.Enemy>());
			}
			for (int i = 0; i < popMonsterData3.data.val2; i++)
			{
				InGameManager.Enemy enemyData = new InGameManager.Enemy(popMonsterData3.param, popMonsterData3.data);
				enemyData.isItemDroped = true;
				enemyDataArray[enemyData.data.spawnId].Add(enemyData);
			}
		}

		foreach (var enemyPair in enemyDataArray)
		{
			// Each group spawns together. Its returned ids are laid out in a ring around the boss,
			// and groups that fail to spawn are skipped.
			int[] monsterIds = Singleton<StageManager>.I.SpawnEnemies(enemyPair, false);		// 召喚されたモンスターのIDが配列で返却される
			if (null == monsterIds)
			{
				continue;		// モンスターが召喚できなかった
			}

			foreach (var indexedId in monsterIds.Select((v, i) => new WithIndex<int, int>(v, i)))
			{
				Monster monster = Singleton<StageManager>.I.GetStageObject(indexedId.v) as Monster;
				if (null == monster)
				{
					continue;
				}

				// Example: four summons sit at 0, 90, 180 and 270 degrees from the boss's facing.
				// Their distance is twice the controller radius times the stage scale.
				float deg = 360f / monsterIds.Count();
				Vector3 pos = myTransform.position + myTransform.rotation * Quaternion.Euler(0, deg * indexedId.i, 0) * Vector3.forward * (characterController.radius * 2 * stageEnemyData.param.scale);
				monster.myTransform.position = pos;
				monster.myTransform.rotation = myTransform.rotation;

				// 位置、回転
				if(isCoop)
				{
					Coop_Model_Position enemyPosition = new Coop_Model_Position();
					enemyPosition.position			= monster.myTransform.position;
					enemyPosition.direction			= monster.myTransform.rotation.eulerAngles.y;
					enemyPosition.dest_object_id	= Singleton<StageManager>.I.GetStageObjectId(monster);
					Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Position>(enemyPosition);
				}
			}
		}
	}

	protected override void OnCatchCharacter(Character target)
	{
		base.OnCatchCharacter(target);
		// A zero scale keeps the caught character invisible while it is held.
		target.myTransform.localScale = Vector3.zero;
	}

	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);

		// The stomach effect and the fan are cleared at every action end, so neither outlives the
		// action that made it.
		StopEffect(Monster.Effect.StomachDamage);
		if (null != howlingArea)
		{
			EraseAngleArea(howlingArea, 0.0f);
			howlingArea = null;
		}
	}
}
