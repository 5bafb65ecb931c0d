/*
 * Moves a bullet along a randomized curved iTween path to a given end point. It turns the bullet
 * each frame to face its movement and reports a hit when the path completes.
 */
using UnityEngine;

public class CurveBulletController : BulletController {

    protected Vector3 oldPosition = Vector3.zero;
    private Vector3 endPosition = Vector3.zero;

    protected override void Awake()
    {
        base.Awake();
    }

    public override void Setup(GlobalDataManager.ProjectileWeapon weaponData, Transform startTransform)
    {
        base.Setup(weaponData, startTransform);
    }

    public void SetupEndPosition(Vector3 pos, iTween.EaseType easeType)
    {
        oldPosition = transform.position;
        endPosition = pos;

        var vec = endPosition - transform.position;
        var mid = transform.position + transform.forward * 2.0f;
        // The path runs from the start to a point 2 units forward, then to the halfway point
        // between there and the end, pushed sideways by transform.up rotated a random -90 to 90
        // degrees about the travel direction and scaled to a quarter of the remaining distance.
        // With the end 10 units straight ahead, mid2 sits 6 units out and is offset by 2.
        var mid2 = mid + (endPosition - mid) * 0.5f;


        var paths = new Vector3[]{ 
                transform.position,
                mid,
                mid2 + Quaternion.AngleAxis(UnityEngine.Random.Range(-90f, 90f), vec.normalized) * transform.up * (mid - endPosition).magnitude * 0.25f,
                endPosition
            };

        // The tween lasts weaponData.lifeTime seconds and calls OnComplete on this object when it
        // ends.
        iTween.MoveTo(gameObject, iTween.Hash(
            "path", paths,
            "islocal", false,
            "movetopath", false,
            "time", weaponData.lifeTime,
            "easetype", easeType,
            "oncomplete", "OnComplete")
            );
    }

    void OnComplete()
    {
        transform.position = endPosition;
        transform.rotation = Quaternion.identity;

        // The hit is reported with a null collider.
        OnHit(null);
    }

    protected override void Update()
    {
        // Frames without movement are skipped, so LookRotation never gets a zero vector;
        // base.Update is not called.
        if (transform.position != oldPosition) {
            transform.rotation = Quaternion.LookRotation(transform.position - oldPosition);
        }
        oldPosition = transform.position;
    }
}
