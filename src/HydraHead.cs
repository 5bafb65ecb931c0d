/*
 * Runs a temporary hazard that, on Start, attaches an AttackCollision sized to its child
 * BoxCollider and credits hits to Owner using HitData. It destroys itself through StageManager
 * once its legacy animation stops playing.
 */
using UnityEngine;

public class HydraHead : PlacementObject
{
    #region Constants
    #endregion

    #region Variables
    //----------------------------------------------------------------
    // Scene Variables
    //----------------------------------------------------------------
    BoxCollider boxCollider;
    AttackCollision attackCollision;
    #endregion

    #region Properties
    //----------------------------------------------------------------
    // Properties
    //----------------------------------------------------------------
    public Character Owner { get; set; }
    public AttackTable.HitData HitData { get; set; }
    #endregion

    #region Unity Events
    //----------------------------------------------------------------
    // Unity Events
    //----------------------------------------------------------------
    protected override void Start()
    {
        base.Start();

        boxCollider = myTransform.GetComponentInChildren<BoxCollider>();
        attackCollision = boxCollider.gameObject.AddComponent<AttackCollision>();
        attackCollision.SetCollisionData(float.PositiveInfinity, boxCollider.center, boxCollider.size, GetAttackValueFromGenerateData(100), 100);
        // Owner and HitData are read here, so whoever spawns the head must set them before its
        // Start runs.
        attackCollision.SetupAttacker(Owner);
        attackCollision.attack.IsSurehit = true;
        attackCollision.hit = HitData;

        Singleton<EffectManager>.I.Create(136, myTransform);
    }

    protected override void Update()
    {
        base.Update();

        // This is checked every frame, so a head whose animation is not playing is removed on its
        // first Update.
        if (!animation.isPlaying)
        {
            Singleton<StageManager>.I.DestroyObject(this);
        }
    }
    #endregion
}
