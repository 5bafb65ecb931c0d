/*
 * Replaces the inherited collider setup: children of tPlane named "toge" become attack volumes
 * sized from their BoxCollider, children named "pusher" forward collisions to the parent, and any
 * other child is left untouched.
 */
using UnityEngine;

public class RotateDamagingPlane : RotatePushingPlane
{
    protected override void SetupColliders()
    {
        for (int i = 0; i < tPlane.childCount; i++)
        {
            var child = tPlane.GetChild(i);
            if (child != null)
            {
                switch (child.gameObject.name)
                {
                    case "toge":
                        SetAttackCollsion(child);
                        break;
                    case "pusher":
                        child.gameObject.AddComponent<SendCollisionToParent>();
                        break;
                }
            }
        }
    }

    protected void SetAttackCollsion(Transform toge)
    {
        // The child must have a BoxCollider; its center and size define the attack volume, and a
        // missing one makes b null so the next line throws.
        BoxCollider b = toge.GetComponent<BoxCollider>();
        AttackCollision attackCol = b.gameObject.AddComponent<AttackCollision>();
        attackCol.SetCollisionData(float.PositiveInfinity, b.center, b.size, GetAttackValueFromGenerateData(100), 100);
        attackCol.SetupAttacker(this);
        attackCol.attack.IsSurehit = true;

        attackCol.hit = AttackTable.Datas[30003300].hitDatas[0];
    }
}
