/*
 * Knocks the character back along Velocity: Start splits it into speed and a unit direction,
 * Update stops the movement after 0.4 s and idles after 1.6 s, and OnExit clears the acting mode
 * and turns hits back on.
 */
using UnityEngine;

/// <summary>
/// キャラクター行動ステート(被弾空中版).
/// </summary>
public class CharacterStateDamageBlast : CharacterState
{
	/// <summary>速度ベクトル</summary>
	public Vector3 Velocity { get; set; }

	// コンストラクタ
	public CharacterStateDamageBlast(Character p) : base(p)
	{
	}

	public override int GetID()
	{
		return (int)Refer.State.DamageBlast;
	}

	override public bool IsThinkingValid()
	{
		return false;
	}

	override public void OnEnter(IState prev_state)
	{
		owner.ActingAction = Character.ActingActionMode.Normal;

		Singleton<SoundManager>.I.Play(SoundManager.SE.down, false);
	}

	protected float timer;

	public override void Start()
	{
		owner.PlayMotionDamage();
		owner.ActingAction = Character.ActingActionMode.Normal;
		owner.animation.cullingType = AnimationCullingType.AlwaysAnimate;

		owner.MoveSpeed = Velocity.magnitude;
		// A near-zero speed marks the direction invalid instead of dividing by it; velocity (3, 0,
		// 4) gives speed 5 and direction (0.6, 0, 0.8).
		if (Mathf.Abs(owner.MoveSpeed) <= GlobalDataManager.Epsilon) {
			owner.MoveDirection = Vector3.zero;
			owner.IsInvalidDirection = true;
		}
		else {
			owner.MoveDirection = Velocity / owner.MoveSpeed;
		}
	}

	// 更新
	public override IState Update()
	{
		// The checks run before this frame's time is added, so each limit takes effect one frame
		// after it is passed; the idle motion is requested every frame after 0.4 s.
		if (timer > 0.4f) {
			owner.MoveSpeed = 0f;
			owner.PlayMotionIdle();
		}
		if (timer > 1.6f) {
			owner.Idle(false);
		}
		timer += Singleton<TimeManager>.I.DeltaTime3D;
		return this;
	}

	/// <summary>
	/// オーバーライドメソッド : ステートを抜けるときに呼ばれる.
	/// </summary>
	/// <param name="next_state">遷移先のステート</param>
	override public void OnExit(IState next_state)
	{
		owner.animation.cullingType = AnimationCullingType.BasedOnRenderers;

		owner.ActingAction = Character.ActingActionMode.None;

		owner.SetHitMode( true );
	}
}
