/*
 * Ignores trigger contacts and instead calls OnHit when it sinks below y = 0, after snapping to
 * that level; its burst is burstRange wide.
 */
using UnityEngine;

public class MeteorStrike : MagicBulletController
{
    protected override void OnTriggerEnter(Collider collider)
    {
    }

    protected override void Update()
    {
        base.Update();

        Vector3 pos = myTransform.position;
        if (pos.y < 0)
        {
            myTransform.position = new Vector3(myTransform.position.x, 0, myTransform.position.z);
            OnHit(null);
        }
    }

    protected override Vector3 GetBurstSize()
    {
        // The third axis is fixed at 5.
        return new Vector3(weaponData.burstRange, weaponData.burstRange, 5);
    }
}
