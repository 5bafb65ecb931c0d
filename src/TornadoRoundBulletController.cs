/*
 * A bullet that sweeps in a turning arc relative to the shooter's facing, rotated by 90°.
 */
using UnityEngine;

public class TornadoRoundBulletController : BulletController
{
	float	timer;
	Quaternion bulletRotate;

#region Constructor
#endregion

	protected void Start()
	{
		bulletRotate = Shooter.myTransform.rotation * Quaternion.Euler( 0.0f, 90.0f, 0.0f );
	}

	protected override void Update()
	{
		timer += Singleton<TimeManager>.I.DeltaTime3D;

		if( 0.0f< speed ) {
		    // The heading turns 70° per second.
		    Vector3 direction = Quaternion.AngleAxis( timer * 70.0f, Vector3.up ) * Vector3.forward;
			// Speed follows a slow sine of the elapsed share of lifeTime, at most 36°, with a
			// floor of 0.1. For example, at half of lifeTime the factor is sin 18° ≈ 0.31, times
			// 1.4·speed.
			float deltaSpeed = Mathf.Max( 0.1f, Mathf.Sin(Mathf.Deg2Rad * (timer / attackCollision.lifeTime) * 360.0f / 10.0f )) * speed*1.4f ;
			rigidbody.velocity = bulletRotate * direction * deltaSpeed;
		}
	}

	protected override void OnHit(Collider colliHitOther)
	{
	}
}
