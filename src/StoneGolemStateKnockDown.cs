/*
 * Knock-down state with ID 31 driven by messages to the owner. Entering sends SetupKnockDown, and
 * Start plays the down motion and sets a 10-second timer. Update counts the timer down, then plays
 * the recovery motion and returns to idle once the animation stops. OnExit sends RecoverStandUp.
 */
using UnityEngine;

/// <summary>
/// ストーンゴーレム
/// ノックダウン
/// </summary>
public class StoneGolemStateKnockDown : CharacterState
{
    public StoneGolemStateKnockDown(Character p)
        : base(p)
    {
    }

    override public int GetID()
    {
        return 31;
    }

    enum Step
    {
        Down=0,
        StundUp,
    }
    Step step;

    public override void OnEnter(IState prev_state)
    {
        owner.SendMessage("SetupKnockDown", SendMessageOptions.DontRequireReceiver);
    }

    public override void Start()
    {
        owner.SendMessage("PlayMotionKnockDown", SendMessageOptions.DontRequireReceiver);
        time = (10.0f);
    }

    //どのくらい床ペロした後にスタンダップ
    [HideInInspector]
    public float time = 0;

    public override IState Update()
    {
        switch (step)
        {
            case Step.Down:
                // Counts down only in the Down step. At zero or below, the recovery motion starts
                // and the state moves to StundUp.
                time -= Singleton<TimeManager>.I.DeltaTime3D;
                if (time <= 0)
                {
                    owner.SendMessage("PlayMotionKnockDownRecovery", SendMessageOptions.DontRequireReceiver);
                    step = Step.StundUp;
                }
                break;
            case Step.StundUp:
                // Waits for the recovery animation to end before going idle.
                if (!owner.animation.isPlaying)
                {
                    owner.Idle(false);
                }
                break;

            default:
                break;
        }

        return this;
    }

    /// <summary>追加でダメージを受けたときのリアクション</summary>
    public void OnDamageReaction()
    {
        // Ignored once standing up has begun.
        if (step != Step.Down) return;
        // Triggers at 20 percent health or less. Example: Hp 150 of MaxHp 1000 is 0.15, so the
        // reaction motion plays and the timer is skipped.
        if ((0.2f >= (float)owner.Hp / (float)owner.MaxHp))
        {
            //瀕死
            owner.SendMessage("PlayMotionKnockDownDamageReaction", SendMessageOptions.DontRequireReceiver);
            step = Step.StundUp;
        }
    }


    public override void OnExit(IState next_state)
    {
        owner.SendMessage("RecoverStandUp", SendMessageOptions.DontRequireReceiver);
    }
}
