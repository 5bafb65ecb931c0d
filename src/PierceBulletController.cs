/*
 * Bursts at once on Start and flies forward until it first touches a valid stage collider, where
 * it stops; OnHit does nothing.
 */
using UnityEngine;

public class PierceBulletController : BulletController
{
    private bool IsMove { get; set; }

    protected override void Awake()
    {
        base.Awake();
        isBurstedMove = true;
        IsMove = true;
    }

    protected override void Start()
    {
        base.Start();
        Burst(null);
        this.RemoveBulletCounter<PierceBulletController>(weaponData.hitCount);
    }

    protected override void OnHitStage(Collider collider)
    {
        if (IsMove && IsValidCollision(collider))
        {
            rigidbody.velocity = Vector3.zero;
            IsMove = false;
        }
    }

    protected override void OnHit(Collider colliHitOther)
    {
    }

    protected override void Update()
    {
        // Velocity is reapplied each frame only while moving, non-kinematic and with positive
        // speed; once IsMove clears, it is never set again.
        if (IsMove == true && rigidbody.isKinematic == false && speed > 0)
        {
            rigidbody.velocity = myTransform.forward * speed;
        }
    }
}
