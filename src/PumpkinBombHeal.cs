/*
 * A translucent healing bomb that a shooter places. When it starts, it caps how many bombs with
 * the same burst id the shooter can have, and takes over the first one's Id when over the cap. Its
 * collider stays off until a countdown runs out and the "born" animation state has ended. After
 * that it only collides with friendly stage objects. On a hit it hurts every valid character it
 * touches or holds within half the burst range, and in co-op it broadcasts a crush event. It then
 * turns off its attack collider but stays in the scene.
 */
using UnityEngine;

public class PumpkinBombHeal : PumpkinBomb
{
	/// <summary>
	/// 消失までの無敵時間.
	/// </summary>
	float	disableTime;

#region Constructor
#endregion

	void Start()
	{
		int count = 0;
		int maxCount = Singleton<GlobalDataManager>.I.m_Player.info.pumpkinBombHealMax;
		PumpkinBombHeal cur = null;

		// Only PumpkinBombHeal objects whose weaponData.burretId equals this one's are counted,
		// and cur keeps the first such match in list order.
		foreach( var obj in shooter.bullets ) {
			if( obj == null ) {
				continue;
			}

			var pumpkinBoom = obj.GetComponent<PumpkinBombHeal>();
			if( pumpkinBoom == null ) {
				continue;
			}

			//	バーストNo違いは除く
			if( pumpkinBoom.weaponData.burretId != weaponData.burretId ) {
				continue;
			}

			if( cur == null ) {
				cur = pumpkinBoom;
			}
			++count;
		}

		// Over the cap, for example max 2 with three matches, the first bomb is removed and
		// destroyed and this one takes its Id. Otherwise bombId is the count, including this bomb.
		if( count > maxCount ) {
			// Reusing the removed bomb's Id keeps the co-op body ids of the kept bombs within the
			// same set of slots.
			bombId = cur.Id;
			//	古い
			shooter.bullets.Remove( cur.gameObject );
			GameObject.Destroy( cur.gameObject );
		} else {
			bombId = count;
		}

		animator = GetComponentInChildren<Animator>();

		//	パペットにする
		SetupPuppetColor( "_Color", new Color ( 1.0f, 1.0f, 1.0f, 0.5f ));
		//	あたり判定は無効
		collider.enabled = false;
		//	無敵時間終了までに飛ばしたのを壊された対策
		disableTime = Singleton<GlobalDataManager>.I.m_Player.info.pumpkinBombHealDisableTime;
	}

	protected override void UpdateEnableHit()
	{
		bool enable = true;

		// The countdown runs on the 3D delta time on each call, so hits stay blocked while any of
		// the pumpkinBombHealDisableTime read in Start remains.
		disableTime -= Singleton<TimeManager>.I.DeltaTime3D;
		if (0.0f < disableTime) {
			enable = false;
		}

		if (animator != null) {
			//	表示アニメの初めの方は除外する
			if(animator.GetCurrentAnimatorStateInfo( 0 ).IsName("born")) {
				enable = false;
			}
		}

		// The rigidbody is woken only when the collider switches from off to on, so a body that
		// fell asleep while disabled can report contacts again.
		if (enable && collider.enabled == false) {
			rigidbody.WakeUp();
		}

		collider.enabled = enable;
	}

	/// <summary>衝突判定</summary>
	protected override bool IsValidCollision(Collider collider)
	{
		StageObject so = collider.GetComponent<StageObject>();
		if (so == null) {
			return false;
		}

		//	アイテムとの衝突はしない
		if (so.gameObject.layer == LayerMask.NameToLayer("StageEvent") ) {
			return false;
		}
		//	協力プレイだったら、プレイヤーにぶつからないようにする
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop && so.IsPuppet) {
			return false;
		}

		if (animator != null) {
			//	表示アニメの初めの方は除外する
			if(animator.GetCurrentAnimatorStateInfo( 0 ).IsName("born")) {
				return false;
			}
		}

		//	味方関係にある場合のみ衝突する
		if (shooter.IsMatchedRerationShip(so, Relationship.Type.Friend)) {
			return true;
		}

		return false;
	}

	protected override void OnHit(Collider colliHitOther)
	{
		// Once burst, further hits are ignored so the heal and the co-op message are not repeated.
		if (isBursted) {
			return;
		}

		//自分を正常に戻す。
		transform.rotation = Quaternion.identity;

		OnHitImpl( colliHitOther );

		// The crush message goes out only for a real collider, so a call with null applies the
		// heal locally without a broadcast.
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop && (colliHitOther != null)) {
			//	協力プレイの場合、破壊通知
			Coop_Model_PumpkinBomCrush request = new Coop_Model_PumpkinBomCrush ();
			request.bodyId = bombId;
			request.dest_object_id = 1001;
			//	shooterIdを通知する。
			request.shooterId = Singleton<StageManager>.I.GetStageObjectId(shooter);
			//	バーストＩＤを通知する。
			request.bulletId = weaponData.burretId;
			Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_PumpkinBomCrush> ( request );//	ACKは無視する
		}

		//条件StatusKnockBackがオンの場合、attackCollisionのStatusKnockBackをオフにする。
		attackCollision.isStatusKnockBack = false;

		// This must run before attackCollision.hit is cleared below, because ApplyCollision reads
		// hit.target to decide whether to skip the shooter.
		ApplyCollision( colliHitOther );

		//enableがtrueのままで残っていた場合、BulletEvasionに触れない。なので、ここでfalseに。
		attackCollision.GetComponent<Collider>().enabled = false;
		attackCollision.hit = null;
		//	ここで削除しない。必ず時間終了まで出現させる
	}

	void ApplyCollision(Collider colliHitOther)
	{
		//AttackCollisionは切り替えないので、Targetは切り替えた時点の値を取得してそれを使う
		Refer.AttackTarget eTarget = (Refer.AttackTarget)attackCollision.hit.target;
		// Both targets exclude the firer, so isHit means the shooter's own character is skipped in
		// the loop.
		bool isHit = (eTarget == Refer.AttackTarget.AllWithoutMyself || eTarget == Refer.AttackTarget.FriendWithoutMyself);
		//衝突してるやつ
		Character mine = (colliHitOther != null) ? colliHitOther.GetComponent<Character>() : null;

		if (Singleton<CharacterManager>.IsValid()) {
			foreach (Character chara in Singleton<CharacterManager>.I.GetValidCharas()) {
				if (chara == null) {
					continue;
				}
				//ターゲットがAllWithoutMyselfかFlandWithoutMyselfかつそのキャラが自分だったら
				if (isHit && ((shooter.gameObject == chara.gameObject))) {
					continue;
				}
				//爆風に直で触れているか、当たり判定内ならば
				if ((chara == mine) || IsInside(chara, weaponData.burstRange/2)) {
					chara.BeHurt(chara.GetWeakPointTransform().gameObject, attackCollision);
				}
			}
		}
	}

	public new bool IsInside(StageObject chara, float radius)
	{
		// The check ignores height by zeroing y and compares squared distances. With radius 3 and
		// weak-point radius 0.5, the limit is 3.5² = 12.25, so an offset of (3, 0, 1) with 10 <
		// 12.25 counts as inside.
		Vector3 dir = chara.GetWeakPointTransform().position - transform.position;
		dir.y = 0;
		float length = radius + chara.GetWeakPointRadius();
		if (dir.sqrMagnitude < (length*length))
		{
			return true;
		}
		return false;
	}
}
