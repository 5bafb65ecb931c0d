/*
 * Empties OnHit, so a hit runs none of BulletController's hit handling.
 */
using UnityEngine;

public class PenetrateBulletController : BulletController
{
    protected override void OnHit(Collider colliHitOther)
    {
    }
}
