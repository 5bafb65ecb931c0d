/*
 * Turns touch input in the town into player movement and greetings. A single-finger touch and
 * release drive the virtual stick, while a short tap on open world space, with the player idle,
 * makes the player wave at its target town character. The tap also starts a coroutine that turns
 * that character toward the player and greets back. Each handler ignores multi-touch.
 */
using System.Collections;
using UnityEngine;

public class TownUserController : UserControllerBase
{
	public TownUserController()
	{
	}

	protected override void Awake()
	{
		base.Awake();
		targetMode = ControllerBase.TargetMode.FrontFriend;
	}

	protected override void OnTouch(Vector2 pos)
	{
		if (Input.touchCount > 1)
		{
			return;
		}
		ControlOnTouch();
	}

	protected override void OnTouchUp(Vector2 pos)
	{
		if (Input.touchCount > 1)
		{
			return;
		}
		ControlOnTouchUp();
	}

	protected override void OnShortTap(Vector2 pos)
	{
		if (Input.touchCount > 1)
		{
			return;
		}
		// A tap that hit a UI collider is left to the UI.
		if (UICamera.lastHit.collider != null)
		{
			return;
		}
		if (!(owner.StateContext.CurrentState is CharacterStateIdle))
		{
			return;
		}
		TownCharacter townCharacter = owner.TargetObject as TownCharacter;
		if (townCharacter != null)
		{
			if (townCharacter.StateContext.CurrentState is CharacterStateAction)
			{
				return;
			}
			Player player = owner as Player;
			Vector3 toTownCharacter = townCharacter.myTransform.position - owner.myTransform.position;
			// Flattening keeps the rotations to yaw only; the negated vector makes the character
			// face back.
			toTownCharacter.y = 0f;
			owner.TargetRotate = Util.LookRotation(toTownCharacter);
			CharacterStateAction characterStateAction = player.PlayEmotion(Refer.EmotionType.Handwaving, true);
			characterStateAction.isLookTarget = true;
			StartCoroutine(Greet(townCharacter, -toTownCharacter, 1f));
		}
	}

	private IEnumerator Greet(TownCharacter tc, Vector3 dir, float delay)
	{
		tc.Idle();
		// With delay 1, the character turns after 0.5 s and greets after 1 s.
		yield return new WaitForSeconds(delay * 0.5f);
		tc.TargetRotate = Util.LookRotation(dir);
		yield return new WaitForSeconds(delay * 0.5f);
		tc.Greet();
	}

	private void ControlOnTouch()
	{
		if (IsInvalidOnTouch())
		{
			virtualStick.SetVirtualStickDisp(false);
			return;
		}
		// A deflection under 20 acts as a dead zone that stops the player.
		if (virtualStick.StickDirection.magnitude < 20f)
		{
			player.MoveSpeed = 0f;
			return;
		}
		if (player.ActingAction == Character.ActingActionMode.Normal)
		{
			return;
		}
		virtualStick.UpdatePowerStick();
		Move();
		if (!virtualStick.IsDispVirtualStick)
		{
			virtualStick.SetVirtualStickDisp(true);
		}
	}

	private void ControlOnTouchUp()
	{
		virtualStick.OnTouchUpArrowAction();
		int iD = player.StateContext.CurrentState.GetID();
		// Only states with ID 0 or 2 are reset to idle on release.
		if (iD == 2 || iD == 0)
		{
			player.Idle();
		}
	}
}
