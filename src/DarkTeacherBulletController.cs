/*
 * Homes a bullet on the target the shooter holds at Start, turning on the horizontal plane at a
 * rate of 5 per second. It does so only while the bullet is still nearer the shooter than the
 * target is. A dead target is dropped and never replaced.
 */
using UnityEngine;

// ぽっちゃりダークティーチャー専用調整バレットコントローラー.
public class DarkTeacherBulletController : BulletController
{
    private const float rotateSpeed = 5f;                     // 回転速さレート.
    private StageObject target;                                 // ターゲット

    protected void Start()
    {
        if (null != shooter) {
            target = shooter.TargetObject;
        }
    }

    protected override void Update()
    {
        //疑似ホーミング
        base.Update();

        // 疑似ホーミング
        if (null != target && target.IsDead()) {
            target = null;
        }

        if (null == target) {
            return;
        }

        if (!checkHoming()) {
            return;
        }

        var deltaTime = Singleton<TimeManager>.I.DeltaTime3D;

        // Aims at the target's transform, not its weak point.
        var toPoint = target.myTransform.position;
        toPoint.y = myTransform.position.y;

        var toVector = toPoint - myTransform.position;
        toVector.y = 0f;

        var destinationRotation = Util.LookRotation(toVector);
        myTransform.rotation = Quaternion.Lerp(myTransform.rotation, destinationRotation, DarkTeacherBulletController.rotateSpeed * deltaTime);
    }

    private bool checkHoming() {
        if (target == null || shooter == null) {
            return false;
        }

        var targetVector = target.myTransform.position - shooter.myTransform.position;
        var bulletVector = myTransform.position - shooter.myTransform.position;
        
        // Both distances are measured from the shooter. With the target 10 away and the bullet 4
        // away it homes; once the bullet is 10 or more out it flies straight.
        if (targetVector.sqrMagnitude > bulletVector.sqrMagnitude) {
            return true;
        }

        return false;
    }
}
