/*
 * Loads a character into a cannon warp and waits there until it is fired or cancelled. On entry,
 * the character is parented under the cannon's axisX transform and pinned at a fixed local
 * position. For the user-controlled character, input is disabled, the camera follows the cannon,
 * and gesture events are hooked so that a short tap with no stick input fires it. OnExit unhooks
 * gestures, reparents the character to FriendRoot and restores scale. Unless the next state is the
 * warp itself, it also restores control and places the character beside the cannon.
 */
using UnityEngine;

public class CharacterStateStandbyCannonWarp : CharacterState {
    /// <summary>
    /// This is compared with the squared stick vector, so a stick magnitude under 20 counts as no
    /// input.
    /// </summary>
    private const float RoundingOffSqrMagnitude = 400f;
    /// <summary>
    /// The threshold is in seconds of real time between touch down and touch up.
    /// </summary>
    private const float ShortTapTime = 0.2f;

    public CannonWarp CannonWarp { get; private set; }

    private Vector3 characterScale;
    private Vector3 innerPosition;
    private float tapStartTime;
    private Vector2 virtualStickDirection;

    /// <summary>
    /// Set only when gesture handlers were subscribed, so OnExit unsubscribes exactly those.
    /// </summary>
    private bool isPlayerCharacter;

    public CharacterStateStandbyCannonWarp(Character p, CannonWarp warp) : base(p) {
        this.CannonWarp = warp;
    }

    public override int GetID() {
        return (int)Character.StateIndex.ReadyCannonWarp;
    }

    public override void OnEnter(IState prev_state) {
        // With no cannon, the scale is still saved so a later ResetScale restores the current
        // size, and the character goes straight to idle.
        if (this.CannonWarp == null) {
            this.characterScale = owner.myTransform.localScale;
            owner.Idle();
            return;
        }
        owner.ActingAction = Character.ActingActionMode.Normal;

        UserController controller = owner.controller as UserController;
        if (null != controller) {
            controller.enabled = false;
            controller.NormalAttackIndex = 0;
            controller.IsInvokeNextRolling = false;
            controller.ResetCharge();

            Singleton<InGameManager>.I.IsValidOperation = false;
            Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp(false);

            // These handlers stay attached until OnExit removes them. Only the user-controlled
            // character subscribes.
            Gesture.onTouchDownE += this.OnTouchDown;
            Gesture.onTouchE += this.OnTouch;
            Gesture.onTouchUpE += this.OnTouchUp;
            this.isPlayerCharacter = true;

            Singleton<StageManager>.I.mainCamera.TargetCharacter = this.CannonWarp;
            Singleton<StageManager>.I.mainCamera.lookTarget = null;
        }

        this.characterScale = owner.myTransform.localScale;
        // Helpers are hidden inside the cannon by shrinking them to zero scale. ResetScale
        // restores them on exit.
        if (Singleton<CharacterManager>.I.IsHelper(this.owner)) {
            owner.myTransform.localScale = Vector3.zero;
        }

        // In coop, only original or puppet characters are registered with the cannon.
        // RemoveStandbyCharacter in OnExit undoes this.
        if (Singleton<CoopManager>.I.IsCoop && (owner.IsOriginal || owner.IsPuppet)) {
            this.CannonWarp.AddStandbyCharacter(this.owner);
        }
    }

    public override void Start() {
        owner.IsTargetable = false;
        owner.IsGravity = false;
        owner.MoveSpeed = 0f;
        Motion.CrossFadeStandbyCannonWarp(owner.animation, owner.EquipWeapon.type, CardModel.Param.JobStyleScene.InGame, ref owner.currentAnimationName);
        this.SetUpInnerPosition();
    }

    public override IState Update() {
        if (this.CannonWarp != null && this.CannonWarp.axisY != null) {
            owner.TargetRotate = this.CannonWarp.axisY.rotation;
        }
        // The local position is re-applied every frame so the character stays fixed inside the
        // rotating cannon.
        owner.myTransform.localPosition = this.innerPosition;

        // coopにおいて、装填状態でシングルキャラになったらキャンセル
        if (Singleton<CoopManager>.I.IsCoop && owner.IsStandalone) {
            owner.Idle();
        }

        return this;
    }

    public override void OnExit(IState next_state) {
        if (this.isPlayerCharacter) {
            Gesture.onTouchDownE -= this.OnTouchDown;
            Gesture.onTouchE -= this.OnTouch;
            Gesture.onTouchUpE -= this.OnTouchUp;

            if (Singleton<StageManager>.I.mainCamera != null) {
                Singleton<StageManager>.I.mainCamera.TargetCharacter = this.owner;
            }
        }

        // Without a transform or FriendRoot, the rest of the cleanup, including coop removal and
        // control restore, is skipped.
        if (null == this.owner.myTransform || null == Singleton<CharacterManager>.I.FriendRoot)
            return;

        this.owner.myTransform.parent = Singleton<CharacterManager>.I.FriendRoot.transform;
        this.ResetScale();

        if (Singleton<CoopManager>.I.IsCoop && this.CannonWarp != null) {
            this.CannonWarp.RemoveStandbyCharacter(this.owner);
        }

        // Entering CharacterStateCannonWarp keeps targeting, gravity and input disabled, since the
        // flight continues.
        if (!(next_state is CharacterStateCannonWarp)) {
            owner.ActingAction = Character.ActingActionMode.None;
            owner.IsTargetable = true;
            owner.IsGravity = true;

            UserController controller = owner.controller as UserController;
            if (null != controller) {
                controller.enabled = true;
                Singleton<InGameManager>.I.IsValidOperation = true;
            }

            if (Singleton<CharacterManager>.I.IsHelper(owner)) {
                owner.OnCompleteCannonWarp();
            }

            if (this.CannonWarp != null) {
                this.CorrectPosition();
            }
        }

        // If the character dies while loaded, the cannon is told to eject it.
        if (next_state is CharacterStateDead && this.CannonWarp != null) {
            this.CannonWarp.VomitCharacter(owner);
        }
    }

    /// <summary>
    /// This is called from Start and reads CannonWarp.axisX, so it needs a non-null CannonWarp.
    /// Helpers sit at axisX's origin; others are offset by the negative of axisX's local position.
    /// </summary>
    private void SetUpInnerPosition() {
        owner.myTransform.parent = this.CannonWarp.axisX;
        owner.myTransform.rotation = this.CannonWarp.axisX.rotation;
        if (Singleton<CharacterManager>.I.IsHelper(owner)) {
            this.innerPosition = Vector3.zero;
        } else {
            this.innerPosition = -this.CannonWarp.axisX.localPosition;
        }
        this.owner.myTransform.localPosition = this.innerPosition;
    }

    public void ResetScale() {
        owner.myTransform.localScale = this.characterScale;
    }

    public void OnTouchDown(Vector2 pos) {
        this.tapStartTime = Time.realtimeSinceStartup;
    }

    public void OnTouch(Vector2 pos) {
        this.virtualStickDirection = Singleton<InGameManager>.I.virtualStick.StickDirection;
    }

    /// <summary>
    /// The tap must pass isValidTap and have a non-null cannon to fire. Example: 0.15 s with stick
    /// (10,10) gives 200, under 400, and fires. A 0.3 s hold or stick (20,5), giving 425, does not.
    /// </summary>
    public void OnTouchUp(Vector2 pos) {
        if (!this.isValidTap()) {
            Singleton<InGameManager>.I.virtualStick.OnTouchUpArrowAction();
            return;
        }
        if (this.CannonWarp == null) {
            Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp(false);
            return;
        }

        if (Time.realtimeSinceStartup - this.tapStartTime <= ShortTapTime && this.virtualStickDirection.sqrMagnitude < RoundingOffSqrMagnitude) { // ショートタップかつバーチャルスティックに入力がない場合、発射
            Singleton<InGameManager>.I.virtualStick.powerController.EndController(true);
            this.CannonWarp.Fire();
        }

        Singleton<InGameManager>.I.virtualStick.OnTouchUpArrowAction();
    }

    /// <summary>
    /// This rejects taps while paused, outside the playing stage state, with multiple touches, or
    /// when the touch landed on a UI collider.
    /// </summary>
    private bool isValidTap() {
        if (Singleton<InGameManager>.I == null || Singleton<InGameManager>.I.IsDuringPause) { // Singleton<InGameManager>.Iがnullの場合もある。（例：マルチでゲーム開始直後にバックキー押下）
            return false;
        }
        if (Singleton<StageManager>.I.StateContext == null) {
            return false;
        }
        if ((Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying) == false) {
            return false;
        }
        // マルチタッチはバーチャルスティックの挙動になるので除外
        if (Input.touchCount > 1) {
            return false;
        }
        if (UICamera.lastHit.collider != null) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// This places the character at the cannon's horizontal position at a fixed height of 0.3,
    /// facing along axisY.
    /// </summary>
    private void CorrectPosition() {
        this.owner.myTransform.rotation = this.CannonWarp.axisY.rotation;
        this.owner.myTransform.position = new Vector3(this.CannonWarp.myTransform.position.x, 0.3f, this.CannonWarp.myTransform.position.z);
    }

    /// <summary>
    /// Returning false keeps thinking from running while the character is loaded.
    /// </summary>
    public override bool IsThinkingValid() {
        return false;
    }
}
