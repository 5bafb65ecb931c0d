/*
 * A rocket form of the curved bullet that carries a rocket effect and flies with its collider off.
 * It turns the collider on only at impact, bursts in a box that is 5 units high, and plays its
 * burst sound only once.
 */
using UnityEngine;

public class RocketBulletController : CurveBulletController
{
	private EffectController effect;

#region Constructor
#endregion

	protected override void Awake()
	{
		base.Awake();
		// The collider stays off for the whole flight, and OnTriggerEnter is empty, so only OnHit
		// turns it on.
		collider.enabled = false;
		effect = Singleton<EffectManager>.I.Create(EffectManager.Effect.Rocket,transform);
		effect.Parent = transform;
	}
	protected override Vector3 GetBurstSize()
	{
		return new Vector3(weaponData.burstRange,5f,weaponData.burstRange);
	}

	protected override void OnTriggerEnter(Collider collider)
	{
	}

	protected override void OnHit(Collider colliHitOther)
	{
		collider.enabled = true;
		//自分を正常に戻す。
		transform.rotation = Quaternion.identity;
		base.OnHit(colliHitOther);
	}

	protected void OnDestroy()
	{
		if( effect!=null ) {
			// The effect is parented to this transform, so it is released together with the
			// rocket.
			Singleton<EffectManager>.I.Destroy( effect );
			effect = null;
		}
	}

	/// <summary>
	/// 爆発時に呼ばれる
	/// </summary>
	protected override void OnBurst()
	{
		// すでに爆発音をならしている場合は処理を行わない
		if (IsInvokedOnBurst) {
			return;
		}
		Singleton<SoundManager>.I.PlaySE("rocket_burst_new");
	
		// The rocket leaves the shooter's bullet list before the base burst runs, so it no longer
		// counts toward that list.
		if( shooter.bullets.Contains( gameObject ) ) {
			shooter.bullets.Remove( gameObject );
		}
		base.OnBurst();
	}
}
