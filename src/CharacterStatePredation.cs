/*
 * Holds a character while a catcher object has caught it. It disables the player's controls and UI
 * while caught, and afterwards places the character somewhere reachable. The prey is told of the
 * catch in OnEnter and of the release in OnExit. On release, the character either returns to the
 * position saved at construction or is pushed clear of the catcher, depending on the next state
 * and on raycasts against the stage layers.
 */
using UnityEngine;

public class CharacterStatePredation : CharacterState
{
    private ICatchable preyingObject = null;
    public ICatchable PreyingObject { get { return preyingObject; } set { preyingObject = value; } }

    /// <summary>
    /// This is captured when the state object is built, not on entry. Every fallback restores this
    /// position.
    /// </summary>
    private Vector3 orgPosition = Vector3.zero;

    public CharacterStatePredation(Character p)
        : base(p)
    {
        if (null != p)
        {
            orgPosition = p.myTransform.position;
        }
    }

    public override int GetID()
    {
        return (int)Character.StateIndex.Predation;
    }

    /// <summary>
    /// OnCatchTarget is the counterpart of OnReleaseTarget in OnExit.
    /// </summary>
    public override void OnEnter(IState prev_state)
    {
        owner.ActingAction = Character.ActingActionMode.Normal;
        if (PreyingObject != null) {
            PreyingObject.OnCatchTarget(owner);
        }
    }

    public override void Start()
    {
        owner.ActingAction = Character.ActingActionMode.Normal;
        owner.MoveSpeed = 0.0f;

        // Only user-driven characters have their input, virtual stick, move circle and skill
        // buttons turned off; OnExit turns the controller and operation flag back on.
        UserController controller = owner.controller as UserController;
        if (null != controller)
        {
            controller.NormalAttackIndex = 0;
            controller.IsInvokeNextRolling = false;
            controller.enabled = false;
            Singleton<InGameManager>.I.IsValidOperation = false;
            Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp(false);
            Singleton<InGameManager>.I.virtualStick.OnTouchUpArrowAction();
            Singleton<InGameManager>.I.virtualStick.HideMoveCircleForced();
            Singleton<InGameManager>.I.virtualStick.powerController.SetSkillVisible(false);
        }
    }

    public override void OnExit(IState next_state)
    {
        Vector3 basePos = Vector3.zero;
        if (PreyingObject != null) {
            // The catcher position is read before release, because it is the base that
            // CorrectPosition pushes the character away from.
            basePos = PreyingObject.GetCatcherPosition();
            PreyingObject.OnReleaseTarget(owner);
        }

        owner.ActingAction = Character.ActingActionMode.None;

        UserController controller = owner.controller as UserController;
        if (null != controller)
        {
            controller.enabled = true;
            Singleton<InGameManager>.I.IsValidOperation = true;
        }

        // Going straight to idle snaps back to the pre-catch spot; any other next state tries to
        // keep the character near where it was released.
        if (next_state is CharacterStateIdle) {
            owner.myTransform.position = orgPosition;
        } else {
            CorrectPosition(basePos);
        }
    }

    protected void CorrectPosition(Vector3 basePos)
    {
        // A zero base means there was no prey, so the catcher-relative search is skipped and only
        // the ground checks below run.
        if (Vector3.zero != basePos)
        {
	        //他キャラの足元を回避する指定
	        int mask = 0;
	        mask |= 1 << (LayerMask.NameToLayer("Stage") & 31);
            mask |= 1 << (LayerMask.NameToLayer("StageAction") & 31);
	        mask |= 1 << (LayerMask.NameToLayer("StageObject") & 31);
	        mask |= 1 << (LayerMask.NameToLayer("BreakableStageObject") & 31);
	        mask |= 1 << (LayerMask.NameToLayer("StageCharaHit") & 31);
	        mask |= 1 << (LayerMask.NameToLayer("HitStageOnly") & 31);

            //倒れた体を基準に、周囲の安全位置を探す
	        Vector3 shotV = owner.myTransform.position - basePos;
	        Ray ray = new Ray(basePos, shotV);
	        RaycastHit hit = new RaycastHit();
	        // The ray goes from the catcher toward the character, with the length of that gap. A
	        // hit means stage geometry lies between them.
	        if (Physics.Raycast(ray, out hit, shotV.magnitude, mask))
            {
		        ///現在位置に近い場所
		        Vector3 nearPos = hit.point + (shotV * -1.0f).normalized * (owner.characterController.radius * 4.0f);
                // Negative heights are clamped to 0 so the character is not left below the floor
                // plane.
                if (0.0f > nearPos.y) nearPos.y = 0.0f;
                owner.myTransform.position = nearPos;
                return;
	        }
	    }

        //他キャラの足元を回避する指定
        int groundMask = 0;
        groundMask |= 1 << (LayerMask.NameToLayer("Stage") & 31);
        groundMask |= 1 << (LayerMask.NameToLayer("StageCharaHit") & 31);
        // If no ground lies straight below, on the Stage or StageCharaHit layers, the character is
        // returned to orgPosition.
        if (!Physics.Raycast(new Ray(owner.myTransform.position, Vector3.down), Mathf.Infinity, groundMask)) //足元がステージオブジェクトから外れている
        {
	        owner.myTransform.position = orgPosition;
	    }
	    else if (
		    !Physics.Raycast(new Ray(owner.myTransform.position, Vector3.forward), Mathf.Infinity, groundMask) ||
		    !Physics.Raycast(new Ray(owner.myTransform.position, Vector3.back), Mathf.Infinity, groundMask) ||
		    !Physics.Raycast(new Ray(owner.myTransform.position, Vector3.right), Mathf.Infinity, groundMask) ||
		    !Physics.Raycast(new Ray(owner.myTransform.position, Vector3.left), Mathf.Infinity, groundMask))
        {
            owner.myTransform.position = orgPosition;
	    }
	}

    /// <summary>
    /// Returning false keeps the character's thinking from running while it is caught.
    /// </summary>
    public override bool IsThinkingValid() {
        return false;
    }
}
