/*
 * Turns a bullet toward an enemy weak point on the horizontal plane. It starts from the shooter's
 * current target and falls back to the nearest enemy in range. Start filters out unsuitable
 * placement targets, Update chooses again whenever the target dies, and a valid stage hit stops
 * the bullet in place before the usual hit handling.
 */
using UnityEngine;
using System.Collections.Generic;

//別チーム、生存しているキャラのみをChoiceチェックして、追従するように回転する.
public class ChaseBulletController : BulletController
{
    private StageObject target;
    /// <summary>
    /// Lerp rate per second, set on each Update to 1 or 30.
    /// </summary>
    private float rotateSpeed = 1;
    private float choiceRadius = 10f;

    protected void Start()
    {
        if (null != shooter) {
            target = shooter.TargetObject;
            if (null != target) {
                var placement = target as PlacementObject;
                if (null != placement) {
                    // Placements that cannot be targeted, that are defence targets or that lie
                    // below y 0 are skipped, which leaves Update to pick an enemy instead.
                    if (false == placement.IsTargetable || true == placement.IsDefenceTarget || 0.0f > placement.myTransform.position.y) {
                        target = null;
                    }
                }
            }
        }
        isBurstedMove = true;
    }

    protected override void Update()
    {
        base.Update();

        if (null != target && target.IsDead()) {
            target = null;
        }

        if (null == target) {
            target = ChoiceTarget();
        }

        if (null == target) {
            return;
        }

        var deltaTime = Singleton<TimeManager>.I.DeltaTime3D;
        var destination = target.GetWeakPointTransform(null).position;
        destination.y = myTransform.position.y;
        var vec = destination - myTransform.position;
        vec.y = 0;
        var rotation = Util.LookRotation(vec);
        var angleValue = Mathf.Abs(Vector3.Angle(myTransform.forward, vec));
        // Within 25 degrees the turn is slow, for fine tracking. Beyond that, the rate of 30 with
        // deltaTime 0.02 gives a Lerp step of 0.6, which swings most of the way in one frame.
        if (25f > angleValue)
            rotateSpeed = 1;
        else
            rotateSpeed = 30;

        myTransform.rotation = Quaternion.Lerp(myTransform.rotation, rotation, rotateSpeed * deltaTime);
    }

    protected override void OnHitStage(Collider collider)
    {
        if (IsValidCollision(collider))
        {
            // Clearing burst movement, speed and velocity freezes the bullet where it hit before
            // OnHit runs.
            isBurstedMove = false;
            speed = 0;
            rigidbody.velocity = Vector3.zero;

            this.OnHit(collider);
        }
    }


    private StageObject ChoiceTarget()
    {
        if (!Singleton<CharacterManager>.IsValid())
        {
            return null;
        }

        if (null == shooter)
        {
            return null;
        }

        var choicedTargetList = new List<StageObject>();

        foreach (var character in Singleton<CharacterManager>.I.GetValidCharas())
        {
            if (null == character)
            {
                continue;
            }

            // 自身はもちろんChoiceしない.
            if (shooter.gameObject == character.gameObject)
            {
                continue;
            }

            // 同チームならChoiceしない.
            if (shooter.TeamID == character.TeamID)
            {
                continue;
            }

            // 非アクティブならChoiceしない.
            if (!character.gameObject.activeInHierarchy)
            {
                continue;
            }

            // 死んでるキャラクターはChoiceしない.
            if (character.IsDead())
            {
                // This only checks IsDead, not Hp or the CharacterIgnore layer as the chain
                // variant does.
                continue;
            }

            // ターゲットとの距離が範囲外だったらChoiceしない.
            var vecToTarget = character.GetWeakPointTransform(null).position - transform.position;
            vecToTarget.y = 0;

            var choiceRange = choiceRadius + character.GetWeakPointRadius();
            // A candidate at exactly choiceRadius plus its weak point radius is excluded, because
            // the comparison is on squared distances.
            if (choiceRange*choiceRange <= vecToTarget.sqrMagnitude)
            {
                continue;
            }

            var dot = Vector3.Dot(shooter.myTransform.forward, vecToTarget.normalized);
            // The bound is -1, so only a target exactly opposite the shooter's facing is rejected.
            if (dot > Mathf.Cos(Mathf.PI))
            {
                choicedTargetList.Add(character);
            }

        }

        // ターゲットとして存在していない場合.
        if (choicedTargetList.Count == 0)
        {
            return null;
        }

        // ターゲットとして1人だけ存在していた場合.
        if (choicedTargetList.Count == 1)
        {
            return choicedTargetList[0];
        }

        // ターゲットとして複数人存在していた場合はソートして近い順にする.
        choicedTargetList.Sort(delegate (StageObject a, StageObject b)
        {
            // Sorting by flattened transform distance puts the nearest first; ties compare as 0
            // and keep no fixed order.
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
