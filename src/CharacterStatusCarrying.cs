/*
 * Status held while the owner carries an object. It never times out, because UpdateTimer does
 * nothing, and lasts until something destroys it. Each frame it applies a slow factor from
 * hit.value to the owner's move speed. OnDestroy clears the throw target, releases the carried
 * object with the forced-idle and forced-damage flags, and restores normal speed.
 */
using UnityEngine;

/// <summary>
/// 抱き上げ状態制御
/// </summary>
public class CharacterStatusCarrying : CharacterStatus
{
    private const float SLOW_SCALE = 0.01f;                                 //遅延係数

    private int objectId;
    private bool isKeepCarry;
    private bool foceIdleMotion;
    private bool foceDamage;
    /// <summary>
    /// Cleared in OnDestroy before the object is released, so code that checks this during release
    /// sees carrying as off.
    /// </summary>
    private bool enableCarrying = true;                     // Destroyメソッド呼び出しを発行したか
    private float speedScale = 1;                           //デフォ速度=100%
    
    public int ObjectId
    {
        get { return objectId; }
        set { objectId = value; }
    }
    public bool IsKeepCarry
    {
        get { return isKeepCarry; }
    }

    public bool EnableCarrying { get { return enableCarrying; } }
    public bool FoceIdleMotion
    {
        get { return foceIdleMotion; }
        set { foceIdleMotion = value; }
    }

    public bool FoceDamage
    {
        get { return foceDamage; }
        set { foceDamage = value; }
    }

    protected override void Update()
    {
        base.Update();

        // Runs even while paused, because the base Update only returns from itself.
        owner.MoveSpeedCoefficient = speedScale;
    }

    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        statusId = 101;
        int effectId = 0;
        if (hit.num2 > 0)
        {
            effectId = hit.num2;
        }

        if (hit.num0 == 1)
        {
            //全てを落としたりできないようにする
            isKeepCarry = true;
        }

        if (hit.value >= 1)
        {
            // hit.value is a percent: 50 gives half speed. Values below 1 keep full speed.
            speedScale = hit.value * SLOW_SCALE;
        }

        base.Setup(owner, hit, effectId);
    }

    public override bool IsBad()
    {
        return false;
    }

    protected override void PlayEffect(int id)
    {
        // Unlike the base version, this has no active-hierarchy check, and the effect follows the
        // right hand's rotation.
        if (effect == null || effect.IsDestroyed)
        {
            //エフェクト表示は右手WepPos_R
            Transform attach = owner.SearchTransform("WepPos_R");

            effect = Singleton<EffectManager>.I.Create(bot, attach);
            if (effect != null)
            {
                effect.Parent = attach;
                effect.LocalPosition = Vector3.zero;
                effect.LocalScale = Vector3.one;
                effect.isDependRotation = true;
            }
        }
    }

    /// <summary>
    /// オブジェクトIDの代入
    /// </summary>
    /// <param name="objectId"></param>
    public void setCarryableObject(int objectId)
    {
        ObjectId = objectId;
        // The same id becomes the owner's target, which throw movement turns toward.
        owner.TargetId = ObjectId;//投げる移動で回転させるターゲットを設定
    } 

    /// <summary>
    /// タイマーの減算は行わないようにオーバーライド
    /// </summary>
    protected override void UpdateTimer()
    {
        //何もしない
    }

    protected override void OnDestroy()
    {
        owner.TargetId = 0;//クリア
        enableCarrying = false;//抱き上げ解除

        // Uses the flags that callers set through FoceIdleMotion and FoceDamage before destroying
        // the status.
        owner.LoseCarryableObject(objectId, FoceIdleMotion, FoceDamage);
        owner.MoveSpeedCoefficient = 1;
        base.OnDestroy();
    }

    /// <summary>
    /// ワープ演出完了時に呼ばれる処理 owner = player
    /// </summary>
    override public void OnCompleteWarpEffect()
    {
        PlayEffect(bot);
    }

    /// <summary>
    /// ワープ演出開始時に呼ばれる処理 owner = player
    /// </summary>
    override public void OnStartWarpEffect()
    {
        // The hand effect is removed when the warp starts and rebuilt from bot when it completes.
        DestoryEffect();
    }
}
