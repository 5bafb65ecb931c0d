/*
 * Performs a three-phase jump to a set point. It charges for 0.25 s, then moves so the full
 * distance is covered in about 0.3 s, then pauses 0.25 s and goes idle. Setup must be called
 * before Start to give the target and whether to face it. The shared time field is reset at each
 * phase change.
 */
using UnityEngine;

public class JaggerStateJump : CharacterState
{
    private enum Step {
        Charge,
        Jump,
        Stop,
    }

    private Step step;
    [HideInInspector]
    public float time = 0;

    private Vector3 startPosition;
    private Vector3 endPosition;
    private bool isRotate = false;
    public Vector3 TargetPosition { get { return endPosition; } }
    public bool IsRotate { get { return isRotate; } }

    public string animationName = "anm_11000005";

    public enum TargetDirection {
        Front,
        Back,
        Left,
        Right,
    };

    public JaggerStateJump(Character p)
        : base(p)
    {
    }

    public override int GetID()
    {
        return (int)Character.StateIndex.JaggerJump;
    }

    /// <summary>
    /// The target is used as is; it is not snapped to the ground.
    /// </summary>
    public void Setup(Vector3 targetPosition, bool isRotate) {
        this.endPosition = targetPosition;
        this.isRotate = isRotate;
    }

    public override void Start()
    {
        base.Start();

        startPosition = owner.myTransform.position;
        if (isRotate) {
        }
        owner.ActingAction = Character.ActingActionMode.Normal;

        owner.animation.Stop();
        owner.PlayAnime(animationName);
        step = Step.Charge;
        time = 0;
    }

    public override IState Update()
    {
        switch (step) {
        case Step.Charge:
            // The owner is faced toward the target here, at the end of the charge, not when the
            // state starts.
            if (time >= 0.25f) {
                if (isRotate) {
                    owner.TargetRotate = Util.LookRotation(endPosition - owner.myTransform.position);
                }
                Vector3 v = endPosition - startPosition;
                owner.MoveDirection = v.normalized;
                // Speed is chosen so the leg takes 0.3 s, e.g. 6 units gives 20 units per second.
                owner.MoveSpeed = v.magnitude / 0.3f;
                step = Step.Jump;
                time = 0;
            }
            break;
        case Step.Jump:
            // A dot product of zero or less means the target is now level with or behind the move
            // direction, so the character has reached or passed it. The 0.30 s limit ends the jump
            // anyway.
            if( Vector3.Dot( owner.MoveDirection, ( endPosition - owner.myTransform.position ).normalized ) <= 0f || time >= 0.30f ) { //適当な距離まで近づいたら終了
                owner.MoveSpeed = 0;
                time = 0;
                step = Step.Stop;
            }
            break;
        case Step.Stop:
            if (time >= 0.25f) {
                owner.Idle();
            }
            break;
        }
        // Time advances here on every step.
        time += Singleton<TimeManager>.I.DeltaTime3D;
        return this;
    }

    public override void OnExit(IState next_state)
    {
        owner.ActingAction = Character.ActingActionMode.None;
    }
}
