/*
 * Takes a stopped character through a damage motion, waits until Resurrection is called, then
 * heals to full HP, plays the revival motion, and returns a new idle state once that motion ends.
 */
using UnityEngine;

/// <summary>
/// キャラクター行動ステート(尖撃中&復活中).
/// </summary>
public class CharacterStateBreakAndResurrection : CharacterState
{
	private enum Step
	{
		Break,
		Wait,
		Resurrection,
		Idle,
	}

	private Step step;

	public CharacterStateBreakAndResurrection(Character p) : base(p) { }

	public override void Start()
	{
		base.Start();
		owner.MoveState = Character.MoveStateType.Stop;
		owner.MoveSpeed = 0f;
	}

	public override IState Update()
	{
		switch (step) {
			case Step.Break:
				// Break plays its motion once and moves to Wait, which holds until Resurrection
				// changes the step.
				owner.PlayMotionDirect((int)Refer.MOTION_ID_DEFINE.DAMAGE);
				step = Step.Wait;
				break;
			case Step.Wait:
				break;
			case Step.Resurrection:
				HealData healData = new HealData(owner.MaxHp, true, Refer.AttackTarget.Myself);
				owner.Heal(healData);
				owner.PlayMotionDirect((int)Refer.MOTION_ID_DEFINE.REVIVAL);
				step = Step.Idle;
				break;
			case Step.Idle:
				// Idle is returned only after the revival motion stops playing.
				if (!owner.IsPlaying()) {
					owner.PlayMotionIdle();
					return new CharacterStateIdle(owner);
				}
				break;
		}

		return this;
	}

	/// <summary>
	/// 復活させる
	/// </summary>
	public void Resurrection()
	{
		step = Step.Resurrection;
	}
}
