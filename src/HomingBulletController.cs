/*
 * Aims a curved bullet at the shooter's target centre, or else five units ahead of the shooter,
 * and eases toward it with easeInSine.
 */
using UnityEngine;

public class HomingBulletController : CurveBulletController
{
    public override void Setup(GlobalDataManager.ProjectileWeapon weaponData, Transform startTransform)
    {
        base.Setup(weaponData, startTransform);
        Vector3 end = transform.position;
        if (shooter != null)
        {
            if (shooter.targetObject != null)
            {
                end = shooter.targetObject.GetCenterPosition();
            }
            else
            {
                Vector3 frontDir = shooter.transform.forward;
                // Flattening forward keeps the fallback end level with the shooter even if it
                // faces up or down.
                frontDir.y = 0;
                end = shooter.transform.position + frontDir.normalized * 5;
            }
        }
        transform.rotation = startTransform.rotation;
        SetupEndPosition(end, iTween.EaseType.easeInSine);
    }

    protected override void Update()
    {
        // Records the last position but skips base Update.
        oldPosition = transform.position;
    }
}
