/*
 * A placed heal zone that keeps at most one zone per shooter. A new zone takes the first zone's id
 * and destroys that older one. When started, it turns translucent, turns off its collider and
 * starts the "BurstProc" coroutine if the weapon has bursts. ApplyCollistion heals characters
 * within range and skips the owner when the target excludes the firer, while OnBursted sends a
 * co-op crush message. Physics collisions and OnHit are both inert here.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;


public class ZoneHealBulletController : PumpkinBomb
{
	int				id;

	//	ディコイ用ステージオブジェクト
	StageObject m_DecoyCore;

	//	当たり判定管理コンポーネント
	AttackCollision m_AttackCollision;

	//	設置数
	int placementMax = 1;

	//	設置したら減っていくHP最大値
	int HpMax;
	int Hp;

	//	発射したキャラクター
	Character owner;

#region Constructor
#endregion

	//	灯台、回復セットアップ
	public void SetUpHealInfo()
	{
	}

	//武器データのセットアップ
	public override void Setup(GlobalDataManager.ProjectileWeapon weaponData, Transform startTransform)
	{
		base.Setup(weaponData, startTransform);
		//自分のステージオブジェクトを確認しておく
		owner = null;
		// A shooter that is not a Character leaves owner null, and IsSameObject then returns
		// false, so nobody is skipped.
		if (null != shooter && shooter is Character) {
			owner = shooter as Character;
		}
	}

	// Update is called once per frame
	protected override void Update()
	{
		base.Update();
	}

	void Start()
	{
		int count = 0;
		ZoneHealBulletController firstZone = null;

		// Unlike the pumpkin heal, every ZoneHealBulletController counts here, whatever its burst
		// id.
		foreach( var bulletObject in shooter.bullets ) {
			if( bulletObject == null ) {
				continue;
			}
			var zone = bulletObject.GetComponent<ZoneHealBulletController>();
			if( zone==null ) {
				continue;
			}
			if( firstZone==null )
				firstZone = zone;
			++count;
		}

		// With placementMax 1, a second zone gives a count of 2, so the first zone in the list is
		// removed and destroyed.
		if( count > placementMax ) {
			//	最初のIDを引き継ぐ
			id = firstZone.id;
			//	古い
			shooter.bullets.Remove( firstZone.gameObject );
			GameObject.Destroy( firstZone.gameObject );
		} else {
			// The id is count minus one, so a single match gives id 0.
			id = count-1;
		}

		animator = GetComponentInChildren<Animator>();

		//	パペットにする
		SetupPuppetColor( "_Color", new Color ( 1.0f, 1.0f, 1.0f, 0.5f ));
		//	あたり判定は無効
		collider.enabled = false;

		BeginBurst();

	}

	protected virtual void StartProc(){}
	protected void BeginBurst()
	{
		// A zone that has already burst does not start the coroutine again.
		if (isBursted) {
			return;
		}
		if (weaponData.Bursts.Any()) {
			// 指定した時間で爆発処理が走ってほしいので、コルーチンでまとめる
			StartCoroutine("BurstProc");
		}
	}

	/// <summary>
	/// 範囲内の敵にダメージを与える処理.
	/// </summary>
	protected virtual void ApplyCollistion(AttackCollision ac, float range)
	{
		// isHit is true when the target excludes the firer, so the owner is left out of the loop
		// below.
		bool isHit = ((Refer.AttackTarget)ac.hit.target == Refer.AttackTarget.FriendWithoutMyself || (Refer.AttackTarget)ac.hit.target == Refer.AttackTarget.AllWithoutMyself);

		if (Singleton<CharacterManager>.IsValid())
		{
			//範囲内の敵に回復処理
			foreach (Character chara in Singleton<CharacterManager>.I.GetValidCharas())
			{
				//ターゲットがAllWithoutMyselfかFlandWithoutMyselfかつそのキャラが自分だったら
				if (isHit && IsSameObject(owner, chara))
				{
					continue;
				}

				// 範囲内にいる
				if (IsInside(chara, range))
				{
					// The weak point's GameObject is passed as the hurt part, and ac carries the
					// effect to apply.
					chara.BeHurt(chara.GetWeakPointTransform().gameObject, ac);
				}
			}
		}
	}

	/// <summary>
	/// 同一オブジェクト判定.
	/// </summary>
	public bool IsSameObject(StageObject so1, StageObject so2)
	{
		// Either side being null counts as not the same.
		if( so1 == null || so2 == null )
			return false;

		return so1.gameObject == so2.gameObject;
	}
	
	/// <summary>
	/// 範囲内真偽値.
	/// </summary>
	public new bool IsInside(StageObject chara, float radius)
	{
		if( chara==null )
			return false;

		// Only horizontal distance is used. A character is inside when its weak point lies within
		// radius plus its own weak-point radius, compared squared.
		Vector3 dist = chara.GetWeakPointTransform().position - transform.position;
		dist.y = 0;
		float length = radius + chara.GetWeakPointRadius();

		if (dist.sqrMagnitude < (length*length))
		{
			return true;
		}
		return false;
	}

	protected override bool IsValidCollision(Collider collider)
	{
		// Rejecting every collider keeps physical contact from triggering the zone, so only the
		// burst path applies its effect.
		return false;
	}

	protected virtual void OnBursted()
	{
		// The crush message is sent only in co-op and only when the shooter reports IsOriginal. It
		// carries id as the body id.
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop && shooter.IsOriginal)
		{
			//	協力プレイの場合、破壊通知
			Coop_Model_PumpkinBomCrush request = new Coop_Model_PumpkinBomCrush();
			request.bodyId = id;
			request.dest_object_id = 1001;
			//	shooterIdを通知する。
			request.shooterId = Singleton<StageManager>.I.GetStageObjectId(shooter);
			//	ACKは無視する
			Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_PumpkinBomCrush>(request);
		}
	}

	protected override void OnHit(Collider colliHitOther)
	{
	}

	/// <summary>爆発</summary>
	public virtual void Burst()
	{
		// OnHit is empty in this class, so Burst has no effect here unless a subclass overrides
		// OnHit.
		OnHit(null);
	}

}
