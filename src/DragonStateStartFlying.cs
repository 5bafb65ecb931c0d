/*
 * Raises the owner vertically from startPosition to endPosition over flyingTime seconds, playing
 * the start-flying motion. The owner keeps its current x and z. The caller sets all four public
 * fields before the state runs, and flyingTimer is not reset in Start. At the end, the motion is
 * stopped and the owner goes idle.
 */
using UnityEngine;

/// <summary>
/// ドラゴンフライ用の飛行開始用のステート
/// </summary>
public class DragonStateStartFlying : CharacterState
{
    /// <summary>
    /// 上まで上がる処理の開始位置
    /// </summary>
    public float startPosition = 0.0f;
    /// <summary>
    /// 上まで上がる処理の終端位置
    /// </summary>
    public float endPosition = 0.0f;
    /// <summary>
    /// 上まで上がる処理のタイマー
    /// </summary>
    public float flyingTimer = 0.0f;
    /// <summary>
    /// 上まで上がる処理の時間
    /// </summary>
    public float flyingTime = 0.0f;

    public DragonStateStartFlying(Character p) : base(p) { }

    public override int GetID()
    {
        return (int)Character.StateIndex.DragonStartFlying;
    }

    public override void Start()
    {
        base.Start();
        owner.PlayMotionStartFlying();
    }

    public override IState Update()
    {
        // With flyingTime at zero or below, this block never runs, so the owner is neither moved
        // nor sent to idle.
        if (flyingTimer < flyingTime)
        {
            flyingTimer += Singleton<TimeManager>.I.DeltaTime3D;
            Vector3 start = owner.myTransform.position;
            start.y = startPosition;
            Vector3 end = owner.myTransform.position;
            end.y = endPosition;

            // t is the fraction of time elapsed, e.g. start 0, end 10, time 2 s, timer 0.5 gives
            // height 2.5. Vector3.Lerp clamps t at 1, so the last frame cannot overshoot.
            owner.myTransform.position = Vector3.Lerp(start, end, flyingTimer / flyingTime);

            if (flyingTimer >= flyingTime)
            {
                // The height is snapped exactly to the end value before idling.
                owner.myTransform.position = new Vector3(owner.myTransform.position.x, end.y, owner.myTransform.position.z);
                owner.animation.Stop();
                owner.Idle();
            }
        }
        return this;
    }

    public override void OnExit(IState next_state)
    {
    }
}
