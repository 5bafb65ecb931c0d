/*
 * Moves the character along the waypoints in paths, one leg at a time, turning toward the current
 * point and running toward it. A leg ends when the character is within one frame's step of the
 * point, or when that leg's time budget runs out. Callers must fill paths before Start, which
 * reads paths[0]. After the last point, onComplete fires, IsMoveEnd is set and the character goes
 * idle.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CharacterStateMoveToTargetPaths : CharacterState {

	public Action onComplete = null;

	private int pathId = 0;
	public List<Vector3> paths = new List<Vector3>();
	private float time = 0.0f;

	public CharacterStateMoveToTargetPaths(Character p) : base(p)
	{
	}

	public override int GetID()
	{
		return (int)Character.StateIndex.MoveToTargetPaths;
	}

	public override void Start()
	{
		owner.IsMoveEnd = false;
		owner.PlayMotionRun();
		owner.ActingAction = Character.ActingActionMode.IsCancelable;
        owner.MoveState = Character.MoveStateType.Run;
		// The time budget for the first leg is the straight-line distance divided by run speed,
		// e.g. 6 units at speed 3 gives 2 seconds. It moves the character on even if it never
		// lands exactly on the point.
		time = (owner.myTransform.position - paths[pathId]).magnitude / System.Convert.ToSingle(owner.GetRunSpeed());
	}

	public override IState Update()
	{
        Vector3 path = paths[pathId];
        Vector3 distanceV = path - owner.myTransform.position;
        float distance = distanceV.sqrMagnitude;

        float speed = 0f;
        speed = owner.GetRunSpeed();

        owner.MoveState = Character.MoveStateType.Run;
        owner.PlayMotionRun();
        Vector3 rotateForward = paths[pathId] - owner.myTransform.position;
        rotateForward.y = 0;
        owner.TargetRotate = Util.LookRotation(rotateForward);
        owner.MoveDirection = owner.myTransform.forward;
        owner.MoveSpeed = speed;

        float moveDistance = speed * Singleton<TimeManager>.I.DeltaTime3D;
        // Within one frame's step, e.g. speed 5 and delta 0.02 gives 0.1 units or 0.01 squared,
        // counts as arrival. This stops the character overshooting and oscillating around the
        // point.
        if (distance < moveDistance * moveDistance || time <= 0) { //移動距離が経過時間でもある
            pathId++;
            if (pathId >= paths.Count) {
                if (onComplete != null) {
                    onComplete();
                }
                owner.IsMoveEnd = true;
                owner.Idle();
                return this;
            }
            // The next leg's budget uses the distance between the two waypoints, not from the
            // character's actual position.
            time = (paths[pathId -1] - paths[pathId]).magnitude / System.Convert.ToSingle(owner.GetRunSpeed());
        } else {
            time -= Singleton<TimeManager>.I.DeltaTime3D;
        }

		return this;
	}

	public override void OnExit(IState next_state)
	{

	}
}
