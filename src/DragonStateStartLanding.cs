/*
 * Lowers the owner vertically from startPosition to endPosition over flyingTime seconds, playing
 * the landing motion. The owner keeps its current x and z. The caller sets the four public fields
 * beforehand, and flyingTimer is not reset in Start. When time is up, the animation stops and the
 * owner goes idle.
 */
using UnityEngine;

public class DragonStateStartLanding : CharacterState
{
    /// <summary>
    /// 降りる処理の開始位置
    /// </summary>
    public float startPosition = 0.0f;
    /// <summary>
    /// 降りる処理の終端位置
    /// </summary>
    public float endPosition = 0.0f;
    /// <summary>
    /// 降りる処理のタイマー
    /// </summary>
    public float flyingTimer = 0.0f;
    /// <summary>
    /// 降りる処理の時間
    /// </summary>
    public float flyingTime = 0.0f;

    public DragonStateStartLanding(Character p) : base(p) { }

    public override int GetID()
    {
        return (int)Character.StateIndex.DragonStartLanding;
    }

    public override void Start()
    {
        base.Start();
        owner.PlayMotionStartLanding();
    }

    public override IState Update()
    {
        // If flyingTime is zero or less, nothing moves and the owner never goes idle from here.
        if (flyingTimer < flyingTime)
        {
            flyingTimer += Singleton<TimeManager>.I.DeltaTime3D;
            Vector3 start = owner.myTransform.position;
            start.y = startPosition;
            Vector3 end = owner.myTransform.position;
            end.y = endPosition;

            // Example: start 8, end 0, time 1 s, timer 0.25 gives height 6. Lerp clamps t to 1, so
            // the final frame lands exactly on endPosition.
            owner.myTransform.position = Vector3.Lerp(start, end, flyingTimer / flyingTime);

            if (flyingTimer >= flyingTime)
            {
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
