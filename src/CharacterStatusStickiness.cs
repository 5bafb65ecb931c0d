/*
 * A sticky status that the owner shakes off by tapping. Setup tints the owner green, forces idle,
 * sets a counter of ten and subscribes OnShortTap to the owner's UserController. Each
 * single-finger tap lowers the counter and spawns a tap effect. Update ends the status once the
 * counter reaches zero. The subscription moves to the new controller after a character change and
 * is removed in OnDestroy, along with the tint.
 */
using System;
using UnityEngine;

public class CharacterStatusStickiness : CharacterStatus
{
	private UserController controller;

	private int remainTouchCount;

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit, 0x19);
		this.statusId = 18;
		owner.SetStatusColor(this, Color.green);
		// Ten single-finger taps end the status.
		this.remainTouchCount = 10;
		owner.Idle(false);
		this.controller = (owner.controller as UserController);
		if (this.controller != null) {
			UserController userController = this.controller;
			userController.OnShortTapDelegate = (System.Action<Vector2>)Delegate.Combine(userController.OnShortTapDelegate, new System.Action<Vector2>(this.OnShortTap));
			this.controller.ResetCharge();
			this.controller.NormalAttackIndex = 0;
		}
	}

	protected override void Update()
	{
		base.Update();
		// Using <= means a counter that went below zero still ends the status.
		if (this.remainTouchCount <= 0) {
			base.End();
		}
	}

	public override void OnCompleteCharaChangeApper()
	{
		base.OnCompleteCharaChangeApper();
		if (this.owner != null) {
			if (this.controller != null) {
				UserController oldController = this.controller;
				// Delegate.Remove matches by target and method, so a new delegate instance
				// unsubscribes the old one. The old controller is unhooked before the new one is
				// bound, so no tap is counted twice.
				oldController.OnShortTapDelegate = (System.Action<Vector2>)Delegate.Remove(oldController.OnShortTapDelegate, new System.Action<Vector2>(this.OnShortTap));
			}
			this.controller = (this.owner.controller as UserController);
			if (this.controller != null) {
				UserController userController = this.controller;
				userController.OnShortTapDelegate = (System.Action<Vector2>)Delegate.Combine(userController.OnShortTapDelegate, new System.Action<Vector2>(this.OnShortTap));
			}
		}
	}

	protected override void OnDestroy()
	{
		if (this.controller != null) {
			UserController userController = this.controller;
			userController.OnShortTapDelegate = (System.Action<Vector2>)Delegate.Remove(userController.OnShortTapDelegate, new System.Action<Vector2>(this.OnShortTap));
		}
		this.owner.RemoveStatusColor(this);
		base.OnDestroy();
	}

	private void OnShortTap(Vector2 pos)
	{
		// Multi-touch taps do not count: with two fingers down, the counter is unchanged.
		if (1 < Input.touchCount) {
			return;
		}
		this.remainTouchCount--;
		Transform statusTransform = this.owner.statusTransform;
		Singleton<EffectManager>.I.Create(EffectManager.Effect.StickinessTap, statusTransform);
	}
}
