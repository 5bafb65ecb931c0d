/*
 * Steers a bullet toward the nearest enemy weak point on the horizontal plane and, when no enemy
 * is in range, turns it back toward its shooter. Each Update first removes the bullet if the
 * shooter is gone. It then clears a target that died or moved to the CharacterIgnore layer and
 * asks ChoiceTarget for a new one. While a target is held, the collider is pulsed every
 * damageInterval seconds so it can hit again, and OnHit and OnTriggerExitImpl restart that
 * interval on contact with the target.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// 連鎖追尾バレットコントローラー.
public class ChainChaseBulletController : BulletController
{
    const float CHANGE_ROTATE_SPEED_INTERVAL = 1f;          // 加算される間隔時間.
    const float CHANGE_ROTATE_SPEED_VALUE = 1.5f;           // 加算される値.

    private StageObject target = null;                          // ターゲット.
    /// <summary>
    /// Seconds a live target has been chased. Once it reaches one second the chase turn gets the
    /// extra 1.5 rate, and a hit on the Monster layer in OnHit sets it back to zero.
    /// </summary>
    private float changeRotateSpeedIntervalTime = 0;            // 加算される間隔時間.
    /// <summary>
    /// Time.time of the last collider pulse or target contact. Update compares the time since then
    /// against damageInterval.
    /// </summary>
    private float damageIntervalStartTime = 0f;                 // ダメージ間隔

    /// <summary>
    /// Horizontal search radius, widened for each candidate by its weak point radius.
    /// </summary>
    private float choiceRadius = 10f;                           // ターゲットの選択範囲.
    private float rotateSpeedRate = 0.5f;                       // 回転速さレート.
    private float shooterChaseAngleLimit = 3f;                  // 発射者を追跡する角度(Limit)
    private float shooterChaseAngleSpeed = 3f;                  // 発射者を追跡する角度(速度)
    private float damageInterval = 1f;                          // ダメージの間隔

    protected void Start()
    {
        RemoveBulletCounter<ChainChaseBulletController>(attackCollision.hit.num0); // 引数は武器発射カウントの残弾数

        target = null;
        changeRotateSpeedIntervalTime = 0f;
        isBurstedMove = true;

        // Hit parameters are in hundredths: num1 300 gives a return turn factor of 3, and num2 50
        // gives a 0.5 second damage interval. A num2 of -1 keeps the default of 1 second.
        shooterChaseAngleSpeed = attackCollision.hit.num1 * 0.01f;
        if (attackCollision.hit.num2 != -1) {
            damageInterval = attackCollision.hit.num2 * 0.01f;
        }

        damageIntervalStartTime = Time.time;
    }

    protected override void Update()
    {
        // 基本更新.
        base.Update();

        // 発射者の死亡チェック.
        if (shooter == null || shooter.IsDead() || !shooter.isActiveAndEnabled) {
            RemoveBullet(0f);
            return;
        }

        // 既にターゲットがいたら死亡チェック.
        if (null != target)
        {
            // A target that is dead, at zero Hp or moved to the CharacterIgnore layer is dropped,
            // so a replacement is searched for in this same frame.
            if (target.IsDead() || target.Hp == 0 || target.gameObject.layer == LayerMask.NameToLayer("CharacterIgnore")) {
                target = null;
            }
        }

        // ターゲットが存在しない場合は新しくターゲットを選択.
        if (null == target) {
            target = ChoiceTarget();
        }

        var deltaTime = Singleton<TimeManager>.I.DeltaTime3D;

        // 新しいターゲットがいなかった場合.
        if (null == target) {
            // 発射者を追尾させる.
            var shooterPoint = shooter.myTransform.position;
            shooterPoint.y = this.myTransform.position.y;

            // The shooter point and the vector are both flattened, so the bullet only turns about
            // the vertical axis and keeps its height.
            var shooterVector = shooterPoint - this.myTransform.position;
            shooterVector.y = 0f;

            var shooterRotation = Util.LookRotation(shooterVector);
            var shooterAngleValue = Mathf.Abs(Vector3.Angle(myTransform.forward, shooterVector));

            // Within 3 degrees the rotation is left as it is. The Lerp factor is deltaTime times
            // shooterChaseAngleSpeed, and Quaternion.Lerp clamps it at 1.
            if (shooterChaseAngleLimit < shooterAngleValue) {
                myTransform.rotation = Quaternion.Lerp(myTransform.rotation, shooterRotation, deltaTime * shooterChaseAngleSpeed );
            }

            //need not to damage when rebounding.
            return;
        }

        // ターゲットの弱点を向くように回転.
        var toPoint = target.GetWeakPointTransform(null).position;
        toPoint.y = this.myTransform.position.y;

        var toVector = toPoint - this.myTransform.position;
        toVector.y = 0f;

        var destinationRotation = Util.LookRotation(toVector);
        float rotateSpeed = 0f;

        // 既にターゲットが存在して連鎖している時だけは補正強.
        if (target != null && false == target.IsDead()) {
            // The timer only accumulates while the target stays alive; the else branch resets it
            // to zero.
            changeRotateSpeedIntervalTime += deltaTime;
            if (changeRotateSpeedIntervalTime >= CHANGE_ROTATE_SPEED_INTERVAL) {
                rotateSpeed = CHANGE_ROTATE_SPEED_VALUE;
            }
        } else {
            changeRotateSpeedIntervalTime = 0f;
        }
        // With Speed 10 the factor is 10 × 0.5 = 5 before the one-second mark and 10 × (0.5 + 1.5)
        // = 20 after it, so at deltaTime 0.02 the Lerp step grows from 0.1 to 0.4.
        var chaseRotateSpeed = Speed * (rotateSpeedRate + rotateSpeed);
        // 向かせる
            myTransform.rotation = Quaternion.Lerp(myTransform.rotation, destinationRotation, chaseRotateSpeed * deltaTime );

        // With an interval of 0.5, a held target gets a pulse twice a second, unless contacts
        // through OnHit keep moving the start time forward.
        if (Time.time - damageIntervalStartTime >= damageInterval) {
            var collider = gameObject.GetComponent<UnityEngine.BoxCollider>();
            // Half the box width is passed as the range.
            this.ApplyCollistion(attackCollision, collider.size.x / 2f);
            damageIntervalStartTime = Time.time;
        }
    }

    protected override void OnHit(Collider colliHitOther)
    {
        // Any hit on the Monster layer restarts the one-second wait before the stronger chase
        // turn.
        if (colliHitOther.gameObject.layer == LayerMask.NameToLayer("Monster")) {
            changeRotateSpeedIntervalTime = 0f;
        }

        // Touching the target restarts the damage interval, so the next pulse comes a full
        // interval after the real hit.
        if (target != null && target.collider.gameObject == colliHitOther.gameObject) {
            damageIntervalStartTime = Time.time;
        }
    }

    protected override void OnTriggerExitImpl(Collider colliHitOther)
    {
        // Leaving the target also restarts the interval.
        if (target != null && target.collider.gameObject == colliHitOther.gameObject) {
            damageIntervalStartTime = Time.time;
        }
    }

    // expanded collision.
    protected virtual void ApplyCollistion(AttackCollision ac, float range)
    {
        // The range argument is not used here. The collider is switched off, and the coroutine
        // turns it back on at the end of the frame.
        collider.enabled = false;
        StartCoroutine(this.enableCollider());
    }

    private IEnumerator enableCollider()
    {
        yield return new WaitForEndOfFrame();
        collider.enabled = true;
    }

    // ------------------------------
    // PRIVATE METHODS
    // ------------------------------
    // 近くにいるターゲットを選択.
    private StageObject ChoiceTarget()
    {
        if (!Singleton<CharacterManager>.IsValid()) {
            return null;
        }

        if (null == shooter) {
            return null;
        }

        // A candidate must be non-null, not the shooter, on another team, active in the hierarchy,
        // alive with Hp above zero, not on the CharacterIgnore layer, and within range on the XZ
        // plane.
        var choicedTargetList = new List<StageObject>();

        foreach (var character in Singleton<CharacterManager>.I.GetValidCharas()) {
            if (null == character) {
                continue;
            }

            // 自身はもちろんChoiceしない.
            if (shooter.gameObject == character.gameObject) {
                continue;
            }

            // 同チームならChoiceしない.
            if (shooter.TeamID == character.TeamID) {
                continue;
            }

            // 非アクティブならChoiceしない.
            if (false == character.gameObject.activeInHierarchy) {
                continue;
            }

            // 死んでるキャラクターはChoiceしない.
            if (character.IsDead() || character.Hp == 0) {
                continue;
            }

            if (character.gameObject.layer == LayerMask.NameToLayer("CharacterIgnore")) {
                continue;
            }

            // ターゲットとの距離が範囲外だったらChoiceしない.
            var vecToTarget = character.GetWeakPointTransform(null).position - transform.position;
            vecToTarget.y = 0;

            var choiceRange = choiceRadius + character.GetWeakPointRadius();
            // Squared distances are compared, so a candidate exactly at the limit is excluded. For
            // example, radius 10 plus a weak point radius of 2 gives a limit of 144.
            if (choiceRange * choiceRange <= vecToTarget.sqrMagnitude) {
                continue;
            }

            var dot = Vector3.Dot(shooter.myTransform.forward, vecToTarget.normalized);
            // Mathf.Cos(Mathf.PI) is -1, so this only rejects a target exactly opposite the
            // shooter's facing. A zero-length vector normalizes to zero, gives a dot of 0 and is
            // accepted.
            if (dot > Mathf.Cos(Mathf.PI)) {
                choicedTargetList.Add(character);
            }
        }

        // ターゲットとして存在していない場合.
        if (choicedTargetList.Count == 0) {
            return null;
        }

        // ターゲットとして1人だけ存在していた場合.
        if (choicedTargetList.Count == 1) {
            return choicedTargetList[0];
        }

        // ターゲットとして複数人存在していた場合はソートして近い順にする.
        choicedTargetList.Sort(delegate(StageObject a, StageObject b) {
            // The sort uses flattened transform positions, not weak points, so the first entry is
            // the nearest transform. Equal distances compare as 0, and since List.Sort is unstable
            // their order is not fixed.
            Vector3 aVec = a.myTransform.position - this.myTransform.position;
            aVec.y = 0;

            Vector3 bVec = b.myTransform.position - this.myTransform.position;
            bVec.y = 0;

            var a2 = aVec.magnitude;
            var b2 = bVec.magnitude;

            if (a2 < b2) return -1;
            else if (a2 > b2) return 1;
            return 0;
        });

        // そして何も考えず先頭を返して終わり！！直感的でいい感じ.
        return choicedTargetList[0];
    }
}
