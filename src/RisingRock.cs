/*
 * Rock that rises through an animation with a sure-hit attack box on its child BoxCollider. The
 * attack is attributed to Owner and uses HitData. When the animation stops, it waits Wait seconds,
 * spawns a break effect and asks StageManager to destroy it. Owner and HitData are read in Start,
 * so they must be assigned before Start runs.
 */
using UnityEngine;

public class RisingRock : PlacementObject {
    public enum State
    {
        Rising,     // 出現中
        Break,      // 出現済み
    }
    
    private State state;

    private BoxCollider boxCollider;
    private AttackCollision attackCollision;

    /// <summary>
    /// Counts time in the Break state only. It is reset to 0 when Rising ends.
    /// </summary>
    private float timer = 0f;
    
    /***********************************************************************
    * プロパティ
    ***********************************************************************/
    public Character Owner { get; set; }
    public float Wait { get; set; }
    public AttackTable.HitData HitData {get;set;}
    
    protected override void Start() {
        base.Start();

        // アタック用のColliderを作成
        boxCollider = myTransform.GetComponentInChildren<BoxCollider>();
        attackCollision = boxCollider.gameObject.AddComponent<AttackCollision>();
        // The attack box copies the child collider's center and size, so the hit area matches the
        // collider.
        attackCollision.SetCollisionData(
            float.PositiveInfinity, boxCollider.center, boxCollider.size,
            GetAttackValueFromGenerateData(100), 100
        );
        attackCollision.SetupAttacker(this.Owner);
        // 怯みの設定
        attackCollision.attack.IsSurehit = true;
        attackCollision.hit = HitData;

        // アニメーション再生
        animation.Play("obj_00030013");
        
        // 出現エフェクトを生成
        Singleton<EffectManager>.I.Create(EffectManager.Effect.SpawnAgaveVine, this.myTransform);
        
        state = State.Rising;
    }

    protected override void Update() {
        base.Update();

        switch (state)
        {
        // Rising ends on the first frame the legacy animation is no longer playing.
        case State.Rising:
            // アニメーション終了判定
            if (animation.isPlaying == false)
            {
                timer = 0f;
                state = State.Break;
            }
            break;
        case State.Break:
            // アニメーイベントはあるが、移行が上手く行えないのでこちらを使用
            if(Wait < timer)
            {
                Singleton<EffectManager>.I.Create(EffectManager.Effect.BreakRock, this.myTransform);
                Singleton<StageManager>.I.DestroyObject( this );
            }
            else
                this.timer += Singleton<TimeManager>.I.DeltaTime3D;
            break;
        }
    }
}
