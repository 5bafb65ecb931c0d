/*
 * Runs a mole hazard that, on Start, attaches a sure-hit AttackCollision to its mole child. The
 * collision is sized from that child's SphereCollider and credited to the object itself.
 */
using UnityEngine;

public class Mogura : PlacementObject
{
    #region Constants
    #endregion

    #region Variables
    //----------------------------------------------------------------
    // Scene Variables
    //----------------------------------------------------------------
    public SphereCollider sphereCollider;
    public AttackCollision attackCollision;
    #endregion

    #region Unity Events
    //----------------------------------------------------------------
    // Unity Events
    //----------------------------------------------------------------
    protected override void Start()
    {
        base.Start();

        Transform moguraTrans = myTransform.FindChild("obj_00040011_mogura");
        sphereCollider = moguraTrans.GetComponent<SphereCollider>();
        attackCollision = moguraTrans.gameObject.AddComponent<AttackCollision>();
        // Unlike the box-shaped hazards, this passes the sphere's radius, and it gives
        // GetAttackValueFromGenerateData 50 instead of 100.
        attackCollision.SetCollisionData(float.PositiveInfinity, sphereCollider.center, sphereCollider.radius, GetAttackValueFromGenerateData(50), 100);
        attackCollision.SetupAttacker(this);
        attackCollision.attack.IsSurehit = true;
        // Hit data is the first hit data of a fixed AttackTable entry.
        attackCollision.hit = AttackTable.Datas[20013000].hitDatas[0];
    }

    protected override void Update()
    {
        base.Update();
    }
    #endregion
}
