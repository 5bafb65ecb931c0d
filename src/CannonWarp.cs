/*
 * Runs a stage cannon that catches a player on trigger contact, holds that player and a living
 * helper in a standby state, and on Fire launches them along an arc to one of up to three target
 * stage events. Start gathers the targets from the events whose IDs follow this object's EventID
 * and aims the barrel at the first one. Update then cycles the barrel through Wait, where it
 * pauses for swingInterval, and Swing, where it slerps the yaw and pitch pivots over
 * swingDuration. Fire is accepted only in Wait and hands the current shootPointIndex to the warp
 * state it creates. After a fixed Shoot delay the barrel moves on to the next target.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CannonWarp : PlacementObject
{
	/// <summary>
	/// Child object on the "Telepo" layer that carries a trigger copy of the cannon's capsule, so
	/// contacts with that collider are passed on to the cannon's OnTriggerEnter.
	/// </summary>
	public class TelepoListener : MonoBehaviour
	{
		private CannonWarp cannonWarp;

		private void Awake()
		{
			base.gameObject.layer = LayerMask.NameToLayer("Telepo");
		}

		/// <summary>
		/// Parents this object under the cannon at local zero and copies the capsule's height,
		/// radius and center, so both triggers cover the same volume. The cannon must have a
		/// CapsuleCollider.
		/// </summary>
		public void Setup(CannonWarp cannonWarp)
		{
			this.cannonWarp = cannonWarp;
			Transform listenerTransform = base.GetComponent<Transform>();
			listenerTransform.parent = cannonWarp.myTransform;
			listenerTransform.localPosition = Vector3.zero;
			CapsuleCollider capsuleCollider = base.gameObject.AddComponent<CapsuleCollider>();
			CapsuleCollider cannonCollider = cannonWarp.GetComponent<CapsuleCollider>();
			capsuleCollider.height = cannonCollider.height;
			capsuleCollider.radius = cannonCollider.radius;
			capsuleCollider.center = cannonCollider.center;
			capsuleCollider.isTrigger = true;
		}

		public void OnTriggerEnter(Collider c)
		{
			cannonWarp.OnTriggerEnter(c);
		}
	}

	public enum CannonStatus
	{
		Idle,
		Swing,
		Wait,
		Shoot
	}

	private struct CannonRotation
	{
		public Quaternion fromRotation;

		public Quaternion toRotation;
	}

	private enum RotateDirection
	{
		Forward,
		Reverse
	}

	private const int MaxShootPoint = 3;

	private const float shootStiffTime = 2f;

	private const float swingDuration = 1f;

	private const float swingInterval = 1.2f;

	/// <summary>
	/// Characters currently standing by in this cannon. Entry 0 is the one whose scale is reset
	/// when the local character leaves.
	/// </summary>
	private List<Character> standbyCharacterList = new List<Character>();

	/// <summary>
	/// While set, OnTriggerEnter ignores everyone else. It is cleared by Fire or VomitCharacter.
	/// </summary>
	public Character target;

	public Character helper;

	/// <summary>
	/// Filled from the events EventID+1 to EventID+3, stopping at the first missing one. For
	/// example, EventID 10 with events 11 and 12 present but 13 missing gives two points.
	/// </summary>
	private List<StageEvent> shootPoints = new List<StageEvent>();

	public Vector3 shootPoint;

	private float shootTimer;

	public CannonStatus actionStatus;

	public Transform axisX;

	public Transform axisY;

	public Transform gearA;

	public Transform gearB;

	private Transform effectRoot;

	public Animator animator;

	/// <summary>
	/// Index in shootPoints that the barrel faces or is swinging toward. It is also passed to the
	/// warp states at Fire.
	/// </summary>
	private int shootPointIndex;

	private CannonRotation rotationX;

	private CannonRotation rotationY;

	private RotateDirection rotateDirection;

	/// <summary>
	/// Shared timer: it measures swing progress in Swing and the pause before the next swing in
	/// Wait.
	/// </summary>
	private float swingTimer;

	protected override void Awake()
	{
		base.Awake();
		// axisY is the yaw pivot. axisX, its child, is the pitch pivot, and the gears and effect
		// root sit under it.
		axisY = myTransform.FindChild("rot");
		axisX = myTransform.FindChild("rot/humanCannonRot");
		gearA = myTransform.FindChild("rot/humanCannonRot/humanCannon/gearA");
		gearB = myTransform.FindChild("rot/humanCannonRot/humanCannon/gearB");
		effectRoot = myTransform.FindChild("rot/humanCannonRot/EffectRoot");
		animator = GetComponent<Animator>();
		SetupTelepoListener();
	}

	protected override void Start()
	{
		base.Start();
		StageEvent stageEvent = null;
		// A negative EventID leaves the cannon Idle with no targets, and Update then skips it.
		if (EventID < 0)
		{
			return;
		}
		for (int i = 1; i <= 3; i++)
		{
			stageEvent = Singleton<StageManager>.I.GetStageEvent(EventID + i);
			if (stageEvent == null)
			{
				break;
			}
			shootPoints.Add(stageEvent);
		}
		// With no events found, actionStatus keeps its default Idle.
		if (shootPoints.Count == 0)
		{
			return;
		}
		// Snaps straight to the first target without swinging, then waits so the cannon can be
		// fired at once.
		SetUpFirstRotation();
		shootTimer = 0f;
		actionStatus = CannonStatus.Wait;
	}

	protected override void Update()
	{
		base.Update();
		if (EventID >= 0 && shootPoints.Count != 0)
		{
			UpdateCannon();
		}
	}

	private void UpdateCannon()
	{
		switch (actionStatus)
		{
		case CannonStatus.Swing:
			// Once more than swingDuration has passed, the swing ends and the pause before the
			// next swing starts from zero.
			if (swingTimer > swingDuration)
			{
				actionStatus = CannonStatus.Wait;
				swingTimer = 0f;
				break;
			}
			// t = swingTimer / swingDuration. Yaw is slerped in world space and pitch in local
			// space from the rotations captured by SetUpNextRotation.
			axisY.rotation = Quaternion.Slerp(rotationY.fromRotation, rotationY.toRotation, swingTimer / swingDuration);
			axisX.localRotation = Quaternion.Slerp(rotationX.fromRotation, rotationX.toRotation, swingTimer / swingDuration);
			// The gears turn 8 times the barrel pitch, so a pitch of 30 degrees gives a gear angle
			// of 240 degrees.
			gearA.localRotation = Quaternion.Euler(axisX.localRotation.eulerAngles.x * 8f, 0f, 0f);
			gearB.localRotation = Quaternion.Euler(axisX.localRotation.eulerAngles.x * 8f, 0f, 0f);
			swingTimer += Singleton<TimeManager>.I.DeltaTime3D;
			break;
		case CannonStatus.Wait:
			// A single target never swings, so the cannon stays in Wait, ready to fire.
			if (shootPoints.Count == 1)
			{
				break;
			}
			// After 1.2 s of waiting the barrel retargets and swings, whether or not anyone is
			// inside.
			if (swingTimer > swingInterval)
			{
				SetUpNextDestination();
				StartSwing();
			}
			else
			{
				swingTimer += Singleton<TimeManager>.I.DeltaTime3D;
			}
			break;
		case CannonStatus.Shoot:
			// Reset here so the swing that follows Shoot starts its progress from zero.
			swingTimer = 0f;
			shootTimer += Singleton<TimeManager>.I.DeltaTime3D;
			// Two seconds after firing, the cannon resumes sweeping.
			if (shootTimer > 2f)
			{
				SetUpNextDestination();
				StartSwing();
			}
			break;
		}
	}

	private void SetUpFirstRotation()
	{
		shootPoint = shootPoints[0].myTransform.position;
		axisY.rotation = LookRotation(shootPoint - myTransform.position);
		axisX.localRotation = CalcXRotation(myTransform.position, shootPoint);
	}

	private void SetUpNextDestination()
	{
		if (shootPoints.Count == 1)
		{
			return;
		}
		// Ping-pongs through the targets. With three points the index runs 0,1,2,1,0,1,2; with two
		// it runs 0,1,0,1.
		if (rotateDirection == RotateDirection.Forward)
		{
			if (shootPointIndex + 1 < shootPoints.Count)
			{
				shootPointIndex++;
			}
			else
			{
				shootPointIndex--;
				rotateDirection = RotateDirection.Reverse;
			}
		}
		else if (shootPointIndex > 0)
		{
			shootPointIndex--;
		}
		else
		{
			shootPointIndex++;
			rotateDirection = RotateDirection.Forward;
		}
		shootPoint = shootPoints[shootPointIndex].myTransform.position;
		SetUpNextRotation();
	}

	private void SetUpNextRotation()
	{
		// Starts from the pivots' current rotations, so each swing begins where the barrel
		// actually is.
		rotationX.fromRotation = axisX.localRotation;
		rotationY.fromRotation = axisY.rotation;
		rotationX.toRotation = CalcXRotation(myTransform.position, shootPoint);
		rotationY.toRotation = LookRotation(shootPoint - myTransform.position);
	}

    /// <summary>
    /// Reached both through this object's own collider and through TelepoListener. It accepts one
    /// occupant at a time, only while the stage state ID is 3, and only a Player on the listed
    /// layers whose controller is enabled and which is not an enemy, mirror or puppet.
    /// </summary>
    protected override void OnTriggerEnter(Collider collider)
    {
        if (target != null)
        {
            return;
        }
        if (Singleton<StageManager>.I.StateContext.CurrentState.GetID() != 3)
        {
            return;
        }
        if (collider.gameObject.layer == LayerMask.NameToLayer("Player") || 
            collider.gameObject.layer == LayerMask.NameToLayer("CharacterIgnore") ||
            collider.gameObject.layer == LayerMask.NameToLayer("Telepo"))
        {
            StageObject stageObject = collider.gameObject.GetComponent<StageObject>();
            if (stageObject == null)
            {
                return;
            }
            Player player = stageObject as Player;
            if (null == player)
            {
                return;
            }
            if (!player.controller.enabled)
            {
                return;
            }
            if (player.IsEnemy())
            {
                return;
            }
            if (stageObject.IsMirror || stageObject.IsPuppet)
            {
                return;
            }
            OnPlayerEnterCannon(player);
        }
    }

    private void StartSwing()
    {
        // With one target the cannon goes back to Wait instead of Swing. Either way the shared
        // timer restarts.
        if (shootPoints.Count == 1)
        {
            actionStatus = CannonStatus.Wait;
        }
        else
        {
            actionStatus = CannonStatus.Swing;
        }
        swingTimer = 0f;
    }

    /// <summary>
    /// Ignored mid-swing or during the Shoot delay. target must be set when this runs in Wait.
    /// Clearing target and helper at the end lets the next player enter while the cannon is still
    /// in its Shoot delay.
    /// </summary>
    public void Fire()
    {
        if (actionStatus != CannonStatus.Wait)
        {
            return;
        }
        actionStatus = CannonStatus.Shoot;
        animator.Play("Base Layer.Action");
        Singleton<SoundManager>.I.Play(SoundManager.SE.fire_cannon_warp, loop: false, fadeInTime: 0f);
        shootTimer = 0f;
        CharacterStateCannonWarp state = new CharacterStateCannonWarp(target, this, shootPointIndex);
        target.StateContext.SetState(state, true);
        if (helper != null && helper.IsAlive())
        {
            CharacterStateCannonWarp helperState = new CharacterStateCannonWarp(helper, this, shootPointIndex);
            helper.StateContext.SetState(helperState, true);
        }
        PlayEffect();
        target = null;
        helper = null;
    }

    private void OnPlayerEnterCannon(Character player)
    {
        target = player;
        CharacterStateStandbyCannonWarp state = new CharacterStateStandbyCannonWarp(target, this);
        target.StateContext.SetState(state, true);
        // The helper is looked up at entry time and kept for Fire or VomitCharacter.
        helper = Singleton<CharacterManager>.I.helper;
        if (helper != null && helper.IsAlive())
        {
            CharacterStateStandbyCannonWarp helperState = new CharacterStateStandbyCannonWarp(helper, this);
            helper.StateContext.SetState(helperState, true);
            helper.OnStartCannonWarp();
        }
    }

    /// <summary>
    /// Drops chara at the cannon's x and z at ground height y = 0. Releasing the target also idles
    /// and releases a living helper; releasing only the helper keeps the target.
    /// </summary>
    public void VomitCharacter(Character chara)
    {
        Vector3 position = myTransform.position;
        position.y = 0f;
        chara.myTransform.position = position;
        if (chara == target)
        {
            if (helper != null && helper.IsAlive())
            {
                helper.Idle(false);
                helper = null;
            }
            target = null;
        }
        else if (chara == helper)
        {
            helper = null;
        }
    }

    /// <summary>
    /// Drops the vertical part so only yaw remains. For example, (3,5,4) becomes (3,0,4).
    /// </summary>
    private Quaternion LookRotation(Vector3 forward)
    {
        Vector3 flatForward = new Vector3(forward.x, 0f, forward.z);
        return Util.LookRotation(flatForward);
    }

    /// <summary>
    /// Pitch depends on distance d. Below 7 it is 60 degrees; from 7 up to 12 it is -6d + 102,
    /// falling from 60 to 30; at 12 or more it is 30. For example, d = 10 gives 42 degrees.
    /// </summary>
    private Quaternion CalcXRotation(Vector3 start, Vector3 end)
    {
        float sqrMagnitude = (start - end).sqrMagnitude;
        if (sqrMagnitude < 49f)
        {
            return Quaternion.Euler(new Vector3(60f, 0f, 0f));
        }
        if (sqrMagnitude < 144f)
        {
            float pitch = -6f * Mathf.Sqrt(sqrMagnitude) + 102f;
            return Quaternion.Euler(new Vector3(pitch, 0f, 0f));
        }
        return Quaternion.Euler(new Vector3(30f, 0f, 0f));
    }

    private void PlayEffect()
    {
        int id = 2753;
        EffectController effectController = Singleton<EffectManager>.I.Create(id, base.transform);
        if (effectController != null)
        {
            // Parenting to effectRoot with an identity local transform makes the effect follow the
            // barrel.
            effectController.Parent = effectRoot;
            effectController.LocalPosition = Vector3.zero;
            effectController.LocalRotation = Quaternion.identity;
            effectController.LocalScale = Vector3.one;
        }
    }

    public void ShootCharacter(Character chara, int targetIndex)
    {
        // The flight runs as a coroutine on the cannon.
        StartCoroutine(ShootCharacter_Impl(chara, targetIndex));
    }

    private IEnumerator ShootCharacter_Impl(Character chara, int targetIndex)
    {
        // Horizontal speed is 12 units per second, so T = distance / 12. The arc's height is
        // distance / 2 · sin(πt), floored at 0.3. For example, distance 24 gives T = 2 s and a
        // peak of 12. The endpoints' own heights are ignored.
        Vector3 startPosition = myTransform.position;
        Vector3 endPosition = shootPoints[targetIndex].myTransform.position;
        float distance = Vector3.Distance(startPosition, endPosition);
        float maxHeight = distance / 2f;
        float warpTimer = 0f;
        float T = distance / 12f;
        chara.TargetRotate = LookRotation(endPosition - startPosition);
        while (warpTimer < T)
        {
            warpTimer += Singleton<TimeManager>.I.DeltaTime3D;
            Vector3 nextPosition = Vector3.Lerp(startPosition, endPosition, warpTimer / T);
            if (Singleton<CharacterManager>.I.IsHelper(chara))
            {
                // The helper trails half a unit behind its own facing.
                nextPosition += -0.5f * chara.myTransform.forward;
            }
            // On the last frame warpTimer can pass T. Lerp clamps at the end point and the
            // negative sine is lifted to 0.3.
            nextPosition.y = Mathf.Max(maxHeight * Mathf.Sin(warpTimer / T * (float)Math.PI), 0.3f);
            chara.myTransform.position = nextPosition;
            // PrepareGround is called on every frame of the final 0.2 s.
            if (warpTimer > T - 0.2f)
            {
                PrepareGround(chara);
            }
            yield return null;
        }
        OnGround(chara);
    }

    private void PrepareGround(Character chara)
    {
        // Skipped if the character has already left the warp state, for example after being
        // interrupted.
        if (IsWarping(chara) && chara.StateContext.CurrentState is CharacterStateCannonWarp characterStateCannonWarp)
        {
            characterStateCannonWarp.PrepareGround();
        }
    }

    private void OnGround(Character chara)
    {
        if (IsWarping(chara) && chara.StateContext.CurrentState is CharacterStateCannonWarp characterStateCannonWarp)
        {
            characterStateCannonWarp.OnGround();
        }
    }

    private bool IsWarping(Character chara)
    {
        // A character with no StateContext counts as not warping.
        if (chara.StateContext == null)
        {
            return false;
        }
        IState currentState = chara.StateContext.CurrentState;
        return currentState is CharacterStateCannonWarp;
    }

    /// <summary>
    /// Each add hides every puppet already in the list by setting its scale to zero. The new
    /// character is hidden only if it is a puppet and the local character is standing by.
    /// </summary>
    public void AddStandbyCharacter(Character chara)
    {
        foreach (Character standbyCharacter in standbyCharacterList)
        {
            if (standbyCharacter.IsPuppet)
            {
                standbyCharacter.myTransform.localScale = Vector3.zero;
            }
        }
        standbyCharacterList.Add(chara);
        if (chara.IsPuppet && IsMyCharaStandingBy())
        {
            chara.myTransform.localScale = Vector3.zero;
        }
    }

    public void RemoveStandbyCharacter(Character chara)
    {
        standbyCharacterList.Remove(chara);
        // Once the local character is gone and others remain, the first remaining character's
        // standby state is asked to ResetScale.
        if (!IsMyCharaStandingBy() && standbyCharacterList.Count > 0)
        {
            Character character = standbyCharacterList[0];
            if (character.StateContext == null)
            {
                return;
            }
            if (!(character.StateContext.CurrentState is CharacterStateStandbyCannonWarp characterStateStandbyCannonWarp))
            {
                return;
            }
            characterStateStandbyCannonWarp.ResetScale();
        }
    }

    private bool IsMyCharaStandingBy()
    {
        return standbyCharacterList.Contains(Singleton<CharacterManager>.I.myChara);
    }

    private void SetupTelepoListener()
    {
        // Created in Awake, so there is one listener per cannon.
        GameObject listenerObject = new GameObject("telepo listener");
        TelepoListener telepoListener = listenerObject.AddComponent<TelepoListener>();
        telepoListener.Setup(this);
    }
}
