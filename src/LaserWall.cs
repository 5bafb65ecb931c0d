/*
 * Runs a laser wall whose damage box, the child named Hit, is active only while the animator's
 * base layer is in the state named obj_00050011on.
 */
using UnityEngine;

public class LaserWall : PlacementObject
{
    #region Constants
    #endregion

    #region Variables
    //----------------------------------------------------------------
    // Scene Variables
    //----------------------------------------------------------------

    GameObject hit;
    AttackCollision attackCollision;
    BoxCollider attackCollider;
    Animator animator;
    #endregion

    #region Unity Events
    //----------------------------------------------------------------
    // Unity Events
    //----------------------------------------------------------------
    protected override void Start()
    {
        base.Start();

        hit = transform.FindChild("Hit").gameObject;
        attackCollider = hit.GetComponent<BoxCollider>();
        // The AttackCollision is sized from the Hit child's BoxCollider and credited to the wall.
        // It is made a sure hit and given the first hit data of a fixed AttackTable entry.
        attackCollision = hit.AddComponent<AttackCollision>();
        attackCollision.SetCollisionData(float.PositiveInfinity, attackCollider.center, attackCollider.size, GetAttackValueFromGenerateData(100), 100);
        attackCollision.SetupAttacker(this);
        attackCollision.attack.IsSurehit = true;
        attackCollision.hit = AttackTable.Datas[20005000].hitDatas[0];
        // The box stays hidden until Update sees the on state.
        hit.SetActive(false);
        animator = GetComponent<Animator>();
    }

    protected override void Update()
    {
        base.Update();
        hit.SetActive(animator.GetCurrentAnimatorStateInfo(0).IsName("obj_00050011on"));
    }
    #endregion
}
