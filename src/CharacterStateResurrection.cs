/*
 * Plays a death-then-revive sequence. On entry it disables input and targeting and plays the die
 * voice and motion. Update waits for the motion to end, spawns a revive effect, then waits for
 * that effect to be destroyed before switching to idle. OnExit does the actual revival: re-enables
 * controls and collision, heals to a fraction of max HP and, for players, restores shield and
 * grants brief invulnerability.
 */
using UnityEngine;

// キャラクター状態：復活
public class CharacterStateResurrection : CharacterState
{
    /// <summary>
    /// The steps run strictly in order, advanced only by Update.
    /// </summary>
    private enum Step {
        DieMotionWait,
        ResurrectionEffectWait,
        Exit,
    }

    private Step step;
    private EffectController effectController;

    /// <summary>
    /// This is a fraction of MaxHp applied on exit, e.g. 0.5 with MaxHp 1000 heals 500. The int
    /// cast drops any fractional HP.
    /// </summary>
    private float hpRate;
    public float HpRate { get {return hpRate; } }

    public CharacterStateResurrection(Character p, float hpRate)
        : base(p)
    {
        this.hpRate = hpRate;
    }

    public override int GetID()
    {
        return (int)Character.StateIndex.Resurrection;
    }

    public override bool IsThinkingValid()
    {
        return false;
    }

    public override void OnEnter(IState prev_state)
    {
        UserController controller = owner.controller as UserController;
        if (controller != null)
        {
            controller.enabled = false;
            Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp(false);
            controller.ResetCharge();
            controller.NormalAttackIndex = 0;
            controller.IsInvokeNextRolling = false;

            Singleton<InGameManager>.I.IsValidOperation = false;
        }

        owner.MoveState = Character.MoveStateType.Stop;
        owner.MoveSpeed = 0f;
        owner.IsTargetable = false;
        owner.currentAttack = null;
        owner.SetHitMode(false);
        owner.ActingAction = Character.ActingActionMode.None;

        owner.PlayVoice(SoundManager.VoiceType.Die);
        owner.PlayMotionDie();
        // Abnormal statuses are cleared at death time, so none carry over into the revived
        // character.
        owner.RecoverAllAbnormalStatus();

        step = Step.DieMotionWait;
    }

    public override void OnExit(IState next_state)
    {
        UserController controller = owner.controller as UserController;
        if (controller != null)
        {
            controller.enabled = true;
            Singleton<InGameManager>.I.IsValidOperation = true;
        }

        owner.IsTargetable = true;
        // This undoes the AlwaysAnimate set in Start.
        owner.animation.cullingType = AnimationCullingType.BasedOnRenderers;
        if (null != owner.collider)
        {
            owner.collider.enabled = true;
        }

        owner.PlayVoice(SoundManager.VoiceType.Appear);

        // Healing happens here, not in Update, so it applies on any exit from this state.
        HealData healData = new HealData((int)((float)owner.MaxHp * HpRate), true, Refer.AttackTarget.Myself);
        owner.Heal(healData);
        owner.SetHitMode(true);

        Player player = owner as Player;
        if (player != null)
        {
            player.ClearPuppet();
            player.ShieldValue = player.ShieldValueMax;
            player.SetHpInfo();//HPの表示を更新

            player.ResetColor();

            player.collider.enabled = true;

            // The player is given SetNoDamage(2f) just after revival.
            player.SetNoDamage(2f);
        }
    }

    public override void Start()
    {
        // AlwaysAnimate keeps the die motion advancing when off-screen, so IsPlaying can still
        // turn false and the sequence can move on.
        owner.animation.cullingType = AnimationCullingType.AlwaysAnimate;
        if (null != owner.collider)
        {
            owner.collider.enabled = false;
        }
    }

    public override IState Update()
    {
        switch (step) {
        case Step.DieMotionWait:
            if (!owner.IsPlaying()) {
                //復活SE
                Singleton<SoundManager>.I.PlaySE("recover_ef");

                //復活エフェクト
                effectController = Singleton<EffectManager>.I.Create(EffectManager.Effect.Resurrection_Invoke, owner.myTransform);
                // An effect with infinite lifetime would never be destroyed, and
                // ResurrectionEffectWait would wait forever. It is capped at 2 seconds.
                if (effectController != null && effectController.Time == float.PositiveInfinity) {
                    effectController.SetLifeTime(2f);
                }
                step = Step.ResurrectionEffectWait;
            }
            break;

        case Step.ResurrectionEffectWait:
                // A failed effect creation, with a null controller, skips the wait immediately.
                if ((effectController == null) || (effectController.IsDestroyed) ) {
                    step = Step.Exit;
                }
                break;

        case Step.Exit:
            // A fresh idle state is returned rather than calling owner.Idle as the other steps'
            // transitions do.
            return new CharacterStateIdle(owner);
        }
        return this;
    }
}
