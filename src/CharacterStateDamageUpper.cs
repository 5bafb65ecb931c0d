using UnityEngine;

/// <summary>
/// キャラクター状態：打ち上げられた. The character is thrown up with Velocity and falls back under
/// gravity; timer counts the time in the state.
/// </summary>
public class CharacterStateDamageUpper : CharacterState
{
	protected Vector3 Velocity;
	protected float timer = 0f;

	public CharacterStateDamageUpper(Character p) : base(p)
	{
	}

	public override int GetID()
	{
		return (int)Character.StateID.DamageUpper;
	}

	public override bool IsThinkingValid()
	{
		return false;
	}

	public override void Start()
	{
		owner.ActingAction = Character.ActingActionMode.Normal;
		owner.PlayMotionDamage();
		Velocity = Vector3.up * 5.0f;
	}

	public override IState Update()
	{
		timer += Singleton<TimeManager>.I.DeltaTime3D;
		Velocity += Physics.gravity * Singleton<TimeManager>.I.DeltaTime3D;
		owner.myTransform.position += Velocity * Singleton<TimeManager>.I.DeltaTime3D;
		if (Velocity.y < 0f && owner.myTransform.position.y <= 0f)
		{
			Vector3 pos = owner.myTransform.position;
			pos.y = 0f;
			owner.myTransform.position = pos;
			owner.Idle();
		}
		return this;
	}
}
