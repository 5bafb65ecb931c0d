/*
 * A bullet that travels until it is defaultDistance from its start horizontally, then is clamped
 * there and halted; it collides only with the Stage layer.
 */
using UnityEngine;

public class HoveringBulletController : BulletController
{
    public float defaultDistance = 4;
    public Vector3 startPosition = Vector3.zero;

    protected void Start()
    {
        startPosition = transform.position;
        attackCollision.isBurstCenterAttacker = false;
        SetupPuppetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0.25f));
    }

    protected override void Update()
    {
        if (speed > 0)
        {
            base.Update();
            Vector3 deltaV3 = transform.position - startPosition;
            deltaV3.y = 0;
            if (deltaV3.magnitude > defaultDistance)
            {
                // With start (0,0,0), defaultDistance 4 and offset (3,0,4), length 5 is clamped to
                // (2.4,0,3.2).
                transform.position = startPosition + deltaV3.normalized * defaultDistance;
                OnHit(null);
            }
        }
    }

    protected override bool IsValidCollision(Collider collider)
    {
        int layer = collider.gameObject.layer;
        if (layer == LayerMask.NameToLayer("Stage"))
            return true;
        return false;
    }

    protected override void OnHit(Collider colliHitOther)
    {
        // Setting speed to 0 means Update no longer moves or checks it.
        speed = 0;
        rigidbody.velocity = Vector3.zero;
    }
}
