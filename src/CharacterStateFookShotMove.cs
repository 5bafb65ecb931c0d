/*
 * Pulls the character across the ground toward the hook target at a fixed speed each frame; on
 * arrival, or when the target is gone, it removes the shooter's bullet if one was given and sends
 * the character idle.
 */
using UnityEngine;

/// <summary>
/// キャラクター状態：フックショットで移動. The character is pulled to the hook target and goes
/// idle there; the shooter's hook bullet is removed on arrival.
/// </summary>
public class CharacterStateFookShotMove : CharacterState
{
	private const float PullSpeed = 20f;

	private StageObject target;
	private FookShotBulletController bullet;

	public CharacterStateFookShotMove(Character p, StageObject target, FookShotBulletController bullet = null) : base(p)
	{
		this.target = target;
		this.bullet = bullet;
	}

	public override bool IsThinkingValid()
	{
		return false;
	}

	public override void Start()
	{
		owner.ActingAction = Character.ActingActionMode.Normal;
		owner.MoveState = Character.MoveStateType.Stop;
		owner.MoveSpeed = 0f;
		owner.PlayMotionRun();
	}

	public override IState Update()
	{
		if (target == null)
		{
			Arrive();
			return this;
		}
		Vector3 toTarget = target.myTransform.position - owner.myTransform.position;
		// Height is dropped so the pull stays level.
		toTarget.y = 0f;
		float step = PullSpeed * Singleton<TimeManager>.I.DeltaTime3D;
		// With step 20 × 0.05 = 1 and radii 0.5 + 0.5, the pull stops within 2 units, so the last
		// step never moves into the target.
		if (toTarget.magnitude <= step + target.GetRadius() + owner.GetRadius())
		{
			Arrive();
			return this;
		}
		owner.myTransform.position += toTarget.normalized * step;
		return this;
	}

	private void Arrive()
	{
		if (bullet != null)
		{
			bullet.RemoveBullet();
		}
		owner.Idle();
	}
}
