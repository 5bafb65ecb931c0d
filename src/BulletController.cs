/*
 * Drives a fired projectile: it pushes the rigidbody forward at speed, fires timed sub bullets,
 * filters trigger hits by its own layer, and counts hits. On enough hits it either destroys itself
 * or bursts into a larger attack area. Setup must run before any hit, since the hit and burst
 * paths read weaponData. When the weapon has a burst range or burst entries, the end of the
 * bullet's life goes to OnBurst, which forces a burst through OnHit(null). A burst either enlarges
 * the bullet's own box collider once (BurstOne) or runs the BurstMulti coroutine, which creates
 * one attack box per listed burst entry.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 射撃攻撃の攻撃判定コントローラ
/// </summary>
public class BulletController : MonoBehaviour
{
	/// <summary>
	/// 拡散弾の発射時の情報
	/// </summary>
	protected class SubBulletInfo
	{
		/// <summary>
		/// Seconds left until the next timed shot. Update counts it down only for entries with a
		/// negative BurstNo.
		/// </summary>
		public float waitTime;
		/// <summary>
		/// Shots fired so far. Update drops the entry once this reaches bullet.Count.
		/// </summary>
		public int count;
		public GlobalDataManager.ProjectileWeapon.Bullet bullet;
	}

	public int bulletId = -1;

	/// <summary>
	/// OrderIds of the burst entries that BurstMulti may turn into attack boxes. An entry whose
	/// OrderId is not listed still waits but creates nothing.
	/// </summary>
	public List<int> burstIndexs;

	/// <summary>
	/// When positive, CalcTime calls OnBurst once timer exceeds it, and -1 turns that check off.
	/// BurstMulti also uses it as the destroy delay.
	/// </summary>
	public float burstLimitTime = -1;

	/// <summary>
	/// Playback speed given to each multi-burst effect.
	/// </summary>
	public float burstSpeed = 1;

	protected float speed;

	protected StageObject shooter;

	public Transform myTransform;

	/// <summary>
	/// Added to a burst entry's OrderId to pick the index into the attack's hitDatas.
	/// </summary>
	protected int offsetOrderId;

	protected List<SubBulletInfo> subBulletInfos = new List<SubBulletInfo>();

	protected Vector3 prevPosition;

	[HideInInspector]
	public AttackCollision attackCollision;

	[HideInInspector]
	public GlobalDataManager.ProjectileWeapon weaponData;

	public int SkillId;

	public int AttackId;

	/// <summary>
	/// Copied from a Player shooter (0 for anyone else) and passed to each multi-burst attack.
	/// </summary>
	public float ActionUpRateToTheEnd;

	public float skillDamageUpRate;

	/// <summary>
	/// Local position of a burst effect when it is parented to burstTransformParent.
	/// </summary>
	public Vector3 burstTransformPosition = Vector3.zero;

	/// <summary>
	/// Offset of a multi-burst attack box from its effect, rotated by the effect's rotation before
	/// use.
	/// </summary>
	public Vector3 acTransformPosition = Vector3.zero;

	/// <summary>
	/// Accumulated DeltaTime3D, compared against burstLimitTime.
	/// </summary>
	public float timer;

	/// <summary>
	/// When true, BurstOne leaves speed unchanged instead of zeroing it.
	/// </summary>
	protected bool isBurstedMove;

	/// <summary>
	/// Guards Burst, so a bullet bursts at most once.
	/// </summary>
	protected bool isBursted;

	/// <summary>
	/// Box collider that BurstOne and BurstMulti assign and resize. The burst size helpers read its
	/// current height.
	/// </summary>
	protected BoxCollider boxCollider;

	/// <summary>
	/// Child stage-only collider. When it exists, the main trigger ignores stage layers and stage
	/// hits arrive through OnHitStage instead.
	/// </summary>
	protected BoxCollider stageHitBoxCollider;

	protected int hitCount;

	/// <summary>
	/// Makes OnBurst run only once, because CalcTime keeps calling it every frame after the limit.
	/// </summary>
	protected bool IsInvokedOnBurst;

	/// <summary>
	/// How far the attack value at shot time exceeds the shooter's base value. It is added to every
	/// multi-burst attack.
	/// </summary>
	private int attackBoostValue;

	public Transform burstTransformParent;

	/// <summary>
	/// Invoked after each burst that passes the isBursted guard. Its collider argument may be null
	/// when the burst came from lifetime end.
	/// </summary>
	protected BurstDelegate burstDelegate;

	public float Speed
	{
		get
		{
			return speed;
		}
		set
		{
			speed = value;
		}
	}

	public StageObject Shooter
	{
		get
		{
			return shooter;
		}
		set
		{
			shooter = value;
		}
	}

	/// <summary>
	/// 装置のオーダー連番
	/// </summary>
	public int OffsetOrderId
	{
		get
		{
			return offsetOrderId;
		}
		set
		{
			offsetOrderId = value;
		}
	}

	/// <summary>
	/// Set each frame in LateUpdate by comparing the position with the previous frame's.
	/// </summary>
	public bool IsMoving { get; protected set; }

	public bool IsBursted
	{
		get
		{
			return isBursted;
		}
	}

	public int AttackBoostValue
	{
		get
		{
			return attackBoostValue;
		}
		set
		{
			attackBoostValue = value;
		}
	}

	/// <summary>
	/// Width and depth come from burstRange, and height comes from burstHeight only when it is
	/// positive. For example, range 3, height 0 and a collider height of 1.2 give (3, 1.2, 3).
	/// </summary>
	protected virtual UnityEngine.Vector3 GetBurstSize()
	{
		float y = ((!(weaponData.burstHeight > 0)) ? boxCollider.size.y : weaponData.burstHeight);
		return new UnityEngine.Vector3(weaponData.burstRange, y, weaponData.burstRange);
	}

	/// <summary>
	/// 除外するステージオブジェクトタイプ
	/// </summary>
	protected System.Type[] InvalidPlayerActionCollisionStageObjects = new System.Type[] {
		typeof(BearTrap),
		typeof(Pitfall),
		typeof(RuleFloorObject),
		typeof(BeltConveyor),
		typeof(QuickSand),
		typeof(Fountain),
		typeof(PlacementObjectNoHitShadowClone)
	};

	/// <summary>
	/// 除外するステージオブジェクトタイプ
	/// </summary>
	protected System.Type[] InvalidMonsterActionCollisionStageObjects = new System.Type[]{
		typeof(RuleFloorObject),
		typeof(QuickSand),
		typeof(Fountain)
	};

	/// <summary>
	/// Caches the transform and looks for a child named "StageColider". If the child has a
	/// BoxCollider, a listener is attached that routes its trigger hits to OnHitStage.
	/// </summary>
	protected virtual void Awake()
	{
		myTransform = base.transform;
		prevPosition = myTransform.position;
		IsMoving = false;
		stageHitBoxCollider = null;
		Transform tHitColider = myTransform.Find("StageColider");
		if (null != tHitColider)
		{
			stageHitBoxCollider = tHitColider.GetComponent<BoxCollider>();
			if (null != stageHitBoxCollider)
			{
				var hitListner = stageHitBoxCollider.gameObject.AddComponent<BulletStageHitListener>();
				hitListner.SetHitDelegete(OnHitStage);
			}
		}
	}

	protected virtual void Start()
	{
	}

	protected virtual void OnDisable()
	{
	}

	protected virtual void OnDestroy()
	{
		// Keeps the shooter's bullets list, which RemoveBulletCounter counts, free of destroyed
		// bullets.
		if (null != shooter && shooter.bullets.Contains(gameObject))
		{
			shooter.bullets.Remove(gameObject);
		}
	}

	public virtual void Setup(GlobalDataManager.ProjectileWeapon weaponData, Transform startTransform)
	{
		this.weaponData = weaponData;
		if (null != attackCollision)
		{
			attackCollision.isDistanceAttenator = weaponData.isDistanceAttenator;
		}
		// For bursting weapons, the end of life must trigger OnBurst. With an attack collision its
		// lifetime callback does that and no longer destroys the object. Without one,
		// burstLimitTime makes CalcTime do it.
		if (weaponData.burstRange > 0 || weaponData.Bursts.Any())
		{
			if (attackCollision != null)
			{
				attackCollision.isLifeTimeEndDestroy = false;
				attackCollision.onLifeTimeEnd = OnBurst;
			}
			else
			{
				burstLimitTime = (float)weaponData.lifeTime;
			}
		}
		foreach (GlobalDataManager.ProjectileWeapon.Bullet b in weaponData.Bullets)
		{
			// The entry matching the weapon's own bullet id is the main bullet, not a sub bullet.
			if (weaponData.burretId == b.BulletId)
			{
				continue;
			}

			var info = new SubBulletInfo();
			info.count = 0;
			info.bullet = b;
			// Burst-bound entries keep their configured delay. Timed entries start at 0, so their
			// first shot happens on the first Update.
			if (b.BurstNo >= 0)
			{
				info.waitTime = b.WaitTime;
			}
			else
			{
				info.waitTime = 0;
			}
			subBulletInfos.Add(info);
		}
	}

	/// <summary>
	/// 協力プレイ中のパペットの弾の色を設定する
	/// </summary>
	/// <param name="colorPropertyName">カラープロパティ名</param>
	/// <param name="blendColor">設定する色</param>
	public void SetupPuppetColor(string colorPropertyName, Color blendColor)
	{
		// Only puppet shooters in a running coop session are tinted. Unity's Renderer.materials
		// returns per-renderer instances, so shared materials are left unchanged.
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop && shooter.IsPuppet)
		{
			foreach (Renderer r in GetComponentsInChildren<Renderer>())
			{
				foreach (Material m in r.materials)
				{
					m.SetColor(colorPropertyName, blendColor);
				}
			}
		}
	}

	protected virtual void Update()
	{
		CalcTime();
		// The velocity is reapplied every frame along the current facing. A burst sets speed to 0,
		// which ends this.
		if (!rigidbody.isKinematic && speed > 0)
		{
			rigidbody.velocity = myTransform.forward * speed;
		}
		foreach (SubBulletInfo info in subBulletInfos)
		{
			if (info.bullet.BurstNo >= 0)
			{
				continue;
			}
			if (info.bullet.Count <= info.count)
			{
				continue;
			}

			info.waitTime -= Singleton<TimeManager>.I.DeltaTime3D;
			if (0 >= info.waitTime)
			{
				ShootSubBullet(info);
			}
		}
		// Finished entries are removed after the loop, because removing them inside the foreach
		// would invalidate the enumeration.
		subBulletInfos.RemoveAll(o => (o.bullet.Count <= o.count));
	}

	protected virtual void FixedUpdate()
	{

	}

	protected void CalcTime()
	{
		timer += Singleton<TimeManager>.I.DeltaTime3D;
		// For example, with burstLimitTime 2 OnBurst first runs on the frame where timer passes 2.
		// Later calls return at once through IsInvokedOnBurst.
		if (burstLimitTime > 0 && burstLimitTime < timer)
		{
			OnBurst();
		}
	}

	private void LateUpdate()
	{
		if (null != myTransform)
		{
			IsMoving = prevPosition != myTransform.position;
			prevPosition = myTransform.position;
		}

	}

	/// <summary>
	/// 子弾発射
	/// </summary>
	protected virtual void ShootSubBullet(BulletController.SubBulletInfo bulletInfo)
	{
		// A timed entry fires one shot and re-arms with Interval, so Count 3 and Interval 0.5 give
		// shots at about 0, 0.5 and 1.0 seconds before removal. A burst entry fires everything at
		// once and sets count to Count so that it is removed. A null entry returns without firing.
		if (bulletInfo == null)
		{
			return;
		}
		if (!Singleton<InGameManager>.IsValid())
		{
			return;
		}
		if (bulletInfo.bullet.BurstNo < 0)
		{
			// 即時発射
			Singleton<InGameManager>.I.ShootSubBulletInstant(Shooter, this, bulletInfo.bullet);
			bulletInfo.count++;
			bulletInfo.waitTime = bulletInfo.bullet.Interval;
		}
		else
		{
			// バースト時は全弾まとめて発射
			Singleton<InGameManager>.I.ShootSubBulletAll(Shooter, this, bulletInfo.bullet);
			bulletInfo.count = bulletInfo.bullet.Count;
		}
	}

	public void SetupShootAttackCollision(StageObject attacker, float acLifeTime, AttackTable.HitData hitData, int attackValue, int hit)
	{
		if (null == attackCollision)
		{
			return;
		}
		// Does nothing when the bullet has no attack collision. Otherwise the attack is marked as
		// flying and takes its attacker, hit data, lifetime and values.
		attackCollision.attack.IsFlying = true;
		attackCollision.SetupAttacker(attacker);
		attackCollision.hit = hitData;
		attackCollision.SetCollisionData(acLifeTime, attackValue, hit);
	}

	public virtual void SetupBulletController(StageObject shooter, float speed, int nowAttackValue, AttackTable.HitData hitData)
	{ 
		// Resets the per-shot bonuses before reading them from a Player shooter. For example,
		// nowAttackValue 120 against a base of 100 gives a boost of 20, while 90 against 100 is
		// floored to 0.
		this.shooter = shooter;
		this.speed = speed;
		this.skillDamageUpRate = 0f;
		this.attackBoostValue = 0;

		var player = shooter as Player;
		if (null != player)
		{
			this.ActionUpRateToTheEnd = player.ActionUpRateToTheEnd;
			if (hitData != null)
			{
				this.skillDamageUpRate = player.GetSkillAtkUpTimesRate(hitData);
			}

			if (player.AttackValue > 0 && nowAttackValue > 0)
			{
				this.attackBoostValue = nowAttackValue - player.AttackValue;
				this.attackBoostValue = Math.Max(0, this.attackBoostValue);
			}
		}
		else
		{
			this.ActionUpRateToTheEnd = 0f;
		}
	}

	/// <summary>
	/// 無効のステージ衝突判定
	/// </summary>
	protected virtual bool IsInvalidStageCollision(Collider collider)
	{
		// Returns true only for Stage or StageObject layers, and only when the child stage
		// collider exists, so those hits are not processed twice.
		if(null == stageHitBoxCollider)
		{
			return false;
		}
		if (collider.gameObject.layer == LayerMask.NameToLayer("Stage") ||
			collider.gameObject.layer == LayerMask.NameToLayer("StageObject"))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// ステージ衝突
	/// </summary>
	protected virtual bool IsStageCollision(Collider collider)
	{
		if (collider.gameObject.layer == LayerMask.NameToLayer("Stage"))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// 対戦相手から除外されるギミック判定
	/// </summary>
	/// <param name="collider">対象コライダー</param>
	/// <returns>除外されるギミックはtrue</returns>
	protected virtual bool IsInvalidPlayerActionCollisionStageObjects(Collider collider)
	{
		// True only for a StageObject-layer collider that carries one of the listed component
		// types. A player bullet then passes through such gimmicks.
		if (collider.gameObject.layer != LayerMask.NameToLayer("StageObject"))
		{
			return false;
		}

		GameObject go = collider.gameObject;
		foreach (var type in InvalidPlayerActionCollisionStageObjects)
		{
			Component comp = go.GetComponent(type);
			if (null != comp)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 対戦相手から除外されるギミック判定
	/// </summary>
	/// <param name="collider">対象コライダー</param>
	/// <returns>除外されるギミックはtrue</returns>
	protected virtual bool IsInvalidMonsterActionCollisionStageObjects(Collider collider)
	{
		// Same check as the player version, against the shorter monster list.
		if (collider.gameObject.layer != LayerMask.NameToLayer("StageObject"))
		{
			return false;
		}

		GameObject go = collider.gameObject;
		foreach (var type in InvalidMonsterActionCollisionStageObjects)
		{
			Component comp = go.GetComponent(type);
			if (null != comp)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 有効な衝突判定
	/// </summary>
	protected virtual bool IsValidCollision(Collider collider)
	{
		// ステージ衝突はOK

		if (IsStageCollision(collider))
		{
			return true;
		}
		// Stage hits already returned true above. Everything else depends on which action layer
		// the bullet itself is on.
		int hitLayer = collider.gameObject.layer;

		// 誰の弾か衝突判定で自分の攻撃レイヤーと相手の攻撃レイヤーだけ衝突OKに変更
		// Monsterの弾
		if (this.gameObject.layer == LayerMask.NameToLayer("MonsterAction"))
		{
			if (hitLayer == LayerMask.NameToLayer("Player")
				|| hitLayer == LayerMask.NameToLayer("StageObject")
				|| hitLayer == LayerMask.NameToLayer("Friend"))
			{
				if (!this.IsInvalidMonsterActionCollisionStageObjects(collider))
				{
					return true;
				}
			}
		}
		// Playerの弾
		else if (this.gameObject.layer == LayerMask.NameToLayer("PlayerAction"))
		{
			if (hitLayer == LayerMask.NameToLayer("Monster")
				|| hitLayer == LayerMask.NameToLayer("StageObject")
				|| hitLayer == LayerMask.NameToLayer("BreakableStageObject"))
			{
				if (!this.IsInvalidPlayerActionCollisionStageObjects(collider))
				{
					return true;
				}
			}
		}
		// ステージの攻撃
		else if (this.gameObject.layer == LayerMask.NameToLayer("StageAction"))
		{
			if (hitLayer == LayerMask.NameToLayer("Player")
				|| hitLayer == LayerMask.NameToLayer("StageObject")
				|| hitLayer == LayerMask.NameToLayer("BreakableStageObject")
				|| hitLayer == LayerMask.NameToLayer("Friend"))
			{
				// 自分以外ならOKです
				if (shooter.gameObject != collider.gameObject)
				{
					return true;
				}
			}
		}

		// A bullet on any other layer hits only the Stage layer.
		return false;
	}

	/// <summary>
	/// Stage-layer hits are discarded here when the child stage collider handles them.
	/// </summary>
	protected virtual void OnTriggerEnter(Collider collider)
	{
		if (this.IsInvalidStageCollision(collider))
		{
			return;
		}

		if (IsValidCollision(collider))
		{
			OnHit(collider);
		}
	}

	/// <summary>
	/// Reached only from the child listener, so the invalid-stage filter is skipped and the same
	/// validity rules apply.
	/// </summary>
	protected virtual void OnHitStage(Collider collider)
	{
		if (IsValidCollision(collider))
		{
			OnHit(collider);
		}
	}

	/// <summary>
	/// 衝突時
	/// </summary>
	protected virtual void OnHit(Collider colliHitOther)
	{
		OnHitImpl(colliHitOther);
	}

	/// <summary>
	/// Increments hitCount before deciding. A non-bursting bullet with weapon hitCount 2 survives
	/// its first hit and is destroyed at once on the second. A bursting bullet bursts on its first
	/// hit regardless of the count.
	/// </summary>
	public void OnHitImpl(Collider colliHitOther)
	{
		hitCount++;

		if (!IsBurst())
		{
			if (IsHitEnd())
			{
				RemoveBullet(0);
			}
		}
		else
		{
			Burst(colliHitOther);
		}
	}

	protected virtual void OnTriggerExit(Collider collider)
	{
		this.OnTriggerExitImpl(collider);
	}

	protected virtual void OnTriggerExitImpl(Collider collider)
	{
	}

	public void Burst(Collider colliHitOther)
	{
		if (isBursted)
		{
			return;
		}

		if (weaponData.Bursts.Any())
		{
			// The coroutine is started by name. Unity runs it up to its first yield before
			// returning, so isBursted is already set by then.
			StartCoroutine("BurstMulti");
		}
		else
		{
			BurstOne(colliHitOther);
		}

		if (burstDelegate != null)
		{
			burstDelegate(colliHitOther);
		}
	}

	/// <summary>
	/// 0番のみのバースト
	/// </summary>
	private void BurstOne(Collider colliHitOther)
	{
		// Turns the bullet itself into the burst area. It stops moving and its collider grows to
		// GetBurstSize.
		isBursted = true;
		if (!isBurstedMove)
		{
			speed = 0;
		}
		rigidbody.velocity = Vector3.zero;

		if(weaponData.burstEffectId != -1 && !Singleton<GlobalDataManager>.I.m_Config.isLowMemoryMode)
		{
			Singleton<EffectManager>.I.Create(weaponData.burstEffectId, base.transform.position, Quaternion.identity);
		}

		AttackCollision ac = GetComponent<AttackCollision>();
		boxCollider = ac.GetComponent<BoxCollider>();

		// The rigidbody is put to sleep while the collider's size, center and rotation change, and
		// is woken again afterwards.
		boxCollider.rigidbody.Sleep();
		boxCollider.size = this.GetBurstSize();
		if (weaponData.isBurstOnGround)
		{
			// Puts the box bottom at -localPosition.y in local space. For example, size.y 4 and
			// localPosition.y 1.5 give a center of 0.5, spanning -1.5 to 2.5.
			boxCollider.center = new Vector3(0, boxCollider.size.y / 2 - myTransform.localPosition.y, 0);
		}
		if (weaponData.isHorizontalOnBurst)
		{
			boxCollider.transform.rotation = Quaternion.identity;
		}
		boxCollider.rigidbody.WakeUp();

		if (skillDamageUpRate > 0f)
		{
			ac.attack.SkillDamageUpRate = skillDamageUpRate;
		}

		// 0番のみ
		BulletController.SubBulletInfo info = subBulletInfos.Find(o => { return (o.bullet.BurstNo == 0); });
		// Fires only the sub bullet bound to burst 0, if there is one.
		if (null != info)
		{
			ShootSubBullet(info);
		}

		this.OnBursted();

		// The enlarged collider stays alive for 0.5 seconds before the object is destroyed.
		RemoveBullet(0.5f);
	}

	/// <summary>
	/// マルチバースト
	/// </summary>
	IEnumerator BurstMulti()
	{
		// For each burst entry at index i, waits the WaitTime of the sub bullet whose BurstNo is
		// i, or 0 when there is none. It then creates that entry's attack box if allowed and waits
		// the entry's own wait. Only after every entry does it fire all burst-bound sub bullets,
		// disable the main collider and schedule destruction.
		AttackTable.Data atkData = AttackTable.Datas[AttackId];
		boxCollider = attackCollision.GetComponent<BoxCollider>();
		// Set at once, so a hit during the waits starts no second burst.
		isBursted = true;

		// The index i is the entry's position in weaponData.Bursts and is matched against sub
		// bullet BurstNo values. The query is deferred and is enumerated twice below.
		var bursts = weaponData.Bursts.Select(
			(v, i) => { return new WithIndex<GlobalDataManager.ProjectileWeapon.Burst, int>(v, i); });

		foreach (WithIndex<GlobalDataManager.ProjectileWeapon.Burst, int> v in bursts)
		{
			BulletController.SubBulletInfo info = subBulletInfos.Find(o => { return (o.bullet.BurstNo == v.i); });
			float waitTime = (info != null)
				? info.bullet.WaitTime
				: 0;

			yield return new WaitForSeconds(waitTime);
			if (this == null)
			{
				// この弾自体が破壊されていたらコルーチンはこれで抜ける
				break;
			}

			float t = 0;
			List<int> prs = burstIndexs;
			// The loop stops after the first successful CreateBurst. Duplicate OrderIds in
			// burstIndexs therefore still create at most one attack per entry.
			foreach (int pr in prs)
			{
				if(v.v.OrderId != pr)
				{
					continue;
				}
				if (this.CreateBurst(atkData, v.v, this.boxCollider))
				{
					break;
				}
			}
			// The wait after an entry defaults to 0 unless the entry's wait is positive.
			if(v.v.wait > 0f)
			t = v.v.wait;
			yield return new WaitForSeconds(t);

			// The center is recomputed after each entry so that it follows the bullet's current
			// local height.
			if (weaponData.isBurstOnGround)
			{
				boxCollider.center = new Vector3(0, boxCollider.size.y / 2 - myTransform.localPosition.y, 0);
			}
		}

		speed = 0;
		isBursted = true;

		boxCollider.rigidbody.isKinematic = true;
		// A zero-size, deactivated collider keeps the main bullet from registering further hits
		// while its sub bullets and bursts finish.
		boxCollider.size = UnityEngine.Vector3.zero;
		boxCollider.gameObject.SetActive(false);

		// 全ショット分
		foreach (WithIndex<GlobalDataManager.ProjectileWeapon.Burst, int> v in bursts)
		{
			BulletController.SubBulletInfo info = subBulletInfos.Find(o => { return (o.bullet.BurstNo == v.i); });
			// Indices without a matching sub bullet yield null, and ShootSubBullet then returns
			// without firing.
			ShootSubBullet(info);
		}

		// Burst-bound entries have now fired. Only timed entries remain for Update.
		subBulletInfos.RemoveAll(o => (o.bullet.BurstNo >= 0));
		foreach (var info in subBulletInfos)
		{
			if (info.waitTime < 0f)
			{
				info.waitTime = 0f;
			}
		}

		this.RemoveBullet(burstLimitTime);
	}

	private bool CreateBurst(AttackTable.Data atkData, GlobalDataManager.ProjectileWeapon.Burst burst, BoxCollider boxCollider)
	{
		// For example, OffsetOrderId 2 and OrderId 1 give index 3, which needs at least four
		// hitDatas. The method returns false only past the end. A negative index or negative Range
		// skips the attack box but still plays the effect and sound and returns true.
		int hitOrderId = this.OffsetOrderId + burst.OrderId;
		if (hitOrderId >= atkData.hitDatas.Count)
		{
			return false;
		}
	
		AttackCollision ac = null;
		if (0 <= hitOrderId)
		{
			if (0 <= burst.Range)
			{
				AttackTable.HitData hitData = atkData.hitDatas[hitOrderId];
				// 攻撃判定を作る
				ac = AttackCollision.CreateAttackBoxCollision(shooter, this.gameObject, atkData, hitOrderId, Vector3.zero, Vector3.one, string.Empty, burst.LifeTime);

				// The attack value is the shooter's current attack value plus the boost recorded
				// at shot time.
				int attackValue = shooter.AttackValue + this.attackBoostValue;

				var burstSize = this.GetBurstMultiSize(burst);
				var burstCenter = boxCollider.center;
				if (weaponData.isBurstOnGround)
				{
					burstCenter = new Vector3(boxCollider.center.x, burstSize.y / 2 - myTransform.localPosition.y, boxCollider.center.z);
				}
				// The hit value comes from the shooter when the new hit specification is on, and
				// from the table's hitData otherwise.
				if (Singleton<GlobalDataManager>.I.m_Player.info.isNewHitSpecification)
				{
					ac.SetCollisionData(burst.LifeTime, burstCenter, burstSize, attackValue, shooter.Hit);
				}
				else
				{
					ac.SetCollisionData(burst.LifeTime, burstCenter, burstSize, attackValue, hitData.value);
				}

				ac.skillId = this.SkillId;

				if (ac.attack != null)
				{
					ac.attack.IsFlying = true;
					ac.attack.ActionUpRateToTheEnd = ActionUpRateToTheEnd;

					if (skillDamageUpRate > 0f)
					{
						ac.attack.SkillDamageUpRate = skillDamageUpRate;
					}
				}

				// The attack box takes the bullet's action layer, so IsValidCollision-style layer
				// rules match. Other layers are left as created.
				if (this.gameObject.layer == LayerMask.NameToLayer("MonsterAction"))
				{
					ac.gameObject.layer = LayerMask.NameToLayer("MonsterAction");
				}
				else if (this.gameObject.layer == LayerMask.NameToLayer("PlayerAction"))
				{
					ac.gameObject.layer = LayerMask.NameToLayer("PlayerAction");
				}
			}
		}

		// エフェクト
		if (burst.EffectId != -1 && !Singleton<GlobalDataManager>.I.m_Config.isLowMemoryMode)
		{
			var effect = Singleton<EffectManager>.I.Create(burst.EffectId, base.transform.position, Quaternion.identity);
			// With a parent set, the effect is attached to it at burstTransformPosition. The
			// attack box is moved under the same parent to the effect's position plus the rotated
			// acTransformPosition.
			if (this.burstTransformParent != null)
			{
				effect.Parent = this.burstTransformParent;
				effect.LocalPosition = this.burstTransformPosition;
				effect.LocalRotation = Quaternion.identity;
				effect.LocalScale = UnityEngine.Vector3.one;
				if (ac != null)
				{
					Vector3 tempos = effect.myTransform.rotation * this.acTransformPosition;
					ac.transform.parent = this.burstTransformParent;
					ac.transform.position = effect.myTransform.position + tempos;
					ac.transform.rotation = burstTransformParent.rotation;
				}
			}
			effect.SetPlaySpeed(this.burstSpeed);
		}

		if (!string.IsNullOrEmpty(burst.SE))
		{
			Singleton<SoundManager>.I.PlaySE(burst.SE, false, 0f, false);
		}

		this.OnBursted();

		return true;
	}

	protected virtual UnityEngine.Vector3 GetBurstMultiSize(GlobalDataManager.ProjectileWeapon.Burst burst)
	{
		// For example, Range 2 with Height 0 gives (2, current collider height, 2).
		float y = (burst.Height > 0) ? burst.Height : boxCollider.size.y;
		return new UnityEngine.Vector3(burst.Range, y, burst.Range);
	}

	/// <summary>
	/// バースト時
	/// </summary>
	protected virtual void OnBursted()
	{
		// Called by BurstOne and by every CreateBurst, so a multi-burst levels the bullet once per
		// created entry.
		if (weaponData.isHorizontalOnBurst)
		{
			this.transform.rotation = Quaternion.identity;
		}
	}

	/// <summary>
	/// バーストする弾かどうか
	/// </summary>
	public bool IsBurst()
	{
		// Uses the same condition Setup uses to route the end of life to OnBurst.
		if (weaponData.burstRange > 0 || weaponData.Bursts.Any())
		{
			return true;
		}
		return false;
	}

	public bool IsHitEnd()
	{
		// For example, weapon hitCount 1 ends on the first hit. A value of 0 or less also ends on
		// the first hit, because hitCount has already been incremented.
		return (weaponData.hitCount <= hitCount);
	}

	public void RemoveBullet(float t = 0)
	{
		// Unity's Destroy with a delay removes the object after t seconds, and 0 removes it at the
		// end of the current frame.
		Destroy(base.gameObject, t);
	}

	/// <summary>
	/// 寿命終了時の呼び出し
	/// </summary>
	protected virtual void OnBurst()
	{
		if (this.IsInvokedOnBurst)
		{
			return;
		}

		this.IsInvokedOnBurst = true;

		// A bursting bullet that has not burst yet is made to burst through OnHit(null), which
		// also increments hitCount and passes a null collider to the burst delegate. A
		// non-bursting bullet is simply destroyed.
		if (IsBurst())
		{
			if (!isBursted)
			{
				// バーストしていない場合は、終了時に爆発させる
				OnHit(null);
			}
		}
		else
		{
			Destroy(base.gameObject);
		}
	}

	/// <summary>
	/// 時間による有効判定
	/// </summary>
	public virtual bool IsValidJustTime()
	{
		return true;
	}

	protected void RemoveBulletCounter<T>(int max) where T : BulletController
	{
		// Counts the shooter's bullets that carry component T and remembers the first one found in
		// list order. If the count exceeds max, that first one is destroyed. For example, max 3
		// with 4 such bullets destroys the earliest listed.
		int count = 0;
		// 削除対象
		BulletController removeTarget = null;
		foreach (GameObject bulletGo in shooter.bullets)
		{
			if (bulletGo == null)
				continue;

			T controller = bulletGo.GetComponent<T>();
			if (controller == null)
				continue;

			if (removeTarget == null)
			{
				removeTarget = controller;
			}

			count++;
		}

		if (count > max)
		{
			removeTarget.RemoveBullet();
		}
	}

	protected delegate void BurstDelegate(Collider collider);
}
