/*
 * Stage object that attaches an AttackCollision to the sphere collider on its child named Attack,
 * using that sphere's center and radius, and calls Death whenever OnHitAttack is invoked; it
 * starts with one hit point.
 */
using UnityEngine;
using Message;

public class ElectricJellyfish : PlacementObject
{
    public AttackCollision attackCollision;

    public SphereCollider attackSphere;

    protected override void Start()
    {
        base.Start();

        attackSphere = SearchTransform("Attack").GetComponent<SphereCollider>();
        attackCollision = attackSphere.gameObject.AddComponent<AttackCollision>();
        // Stops the body collider and the attack sphere from colliding with each other.
        Physics.IgnoreCollision(collider, attackSphere);

        attackCollision.SetCollisionData(
                float.PositiveInfinity,
                attackSphere.center,
                attackSphere.radius,
                GetAttackValueFromGenerateData(100),
                100);
        attackCollision.SetupAttacker(this);
        attackCollision.attack.IsSurehit = true;
        attackCollision.hit = AttackTable.Datas[20019000].hitDatas[0];

        int maxHp = 1;
        MaxHp = maxHp;
        Hp = maxHp;
    }

    public override void OnHitAttack(StageObject other)
    {
        Death();
    }
}
