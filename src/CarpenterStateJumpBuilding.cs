/*
 * Stops the carpenter, plays a fixed motion and tweens it up onto the top of its controller's
 * target house. When the tween ends, it starts work if the controller's step is still
 * MoveToTargetTop, and otherwise drops back to the ground.
 */
using System;
using UnityEngine;

public class CarpenterStateJumpBuilding : CharacterState
{
	public CarpenterStateJumpBuilding(Character p) : base(p)
	{
	}

	public override int GetID()
	{
		return 32;
	}

	public override void Start()
	{
		base.Start();
		TownCarpenterController controller = (TownCarpenterController)this.owner.controller;
		this.owner.MoveState = Character.MoveStateType.Stop;
		this.owner.MoveSpeed = 0f;
		this.owner.PlayMotionDirect(5);
		Vector3 position = controller.targetHouse.ModelObject.transform.position;
		// The box collider's height sets the landing height, so a collider 3 tall puts the
		// carpenter at y = 3.
		position.y = controller.targetHouse.ModelObject.GetComponent<BoxCollider>().size.y;
		iTween.MoveTo(this.owner.gameObject, iTween.Hash(new object[]
		{
			"position",
			position,
			"delay",
			0.5f,
			"time",
			1.8f,
			"easetype",
			iTween.EaseType.easeOutExpo,
			"oncomplete",
			new Action(delegate
			{
				if (controller.Step == TownCarpenterController.StepID.MoveToTargetTop)
				{
					controller.StartWorking();
				}
				else
				{
					Vector3 position2 = this.owner.myTransform.position;
					position2.y = 0f;
					this.owner.myTransform.position = position2;
				}
			})
		}));
	}
}
