/*
 * A chase bullet whose burst box is burst Range by Height by Range when Height is positive;
 * otherwise it keeps the current box collider size.
 */
using System;
using UnityEngine;

public class ChaseFixedCollisionBulletController : ChaseBulletController
{
    protected override Vector3 GetBurstMultiSize(GlobalDataManager.ProjectileWeapon.Burst burst)
    {
        if (burst.Height > 0f)
        {
            return new Vector3(burst.Range, burst.Height, burst.Range);
        }

        var baseSize = boxCollider.size;
        return new Vector3(baseSize.x, boxCollider.size.y, boxCollider.size.z);
    }
}
