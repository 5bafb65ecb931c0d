using UnityEngine;

/// <summary>
/// キャラクター状態：待機
/// </summary>
public class CharacterStateIdle : CharacterState
{
	/// <summary>
	/// The skill and its time that the character left for this idle; -1 when it came from none.
	/// </summary>
	public int PrevSkillId = -1;
	public float PrevActionTime = 0f;

	public CharacterStateIdle(Character p) : base(p)
	{
	}

	/// <summary>
	/// isSkillWaitingMode: the character waits holding its skill stance.
	/// </summary>
	public void Setup(bool isSkillWaitingMode)
	{
		this.isSkillWaitingMode = isSkillWaitingMode;
	}

	private bool isSkillWaitingMode = false;

	public override int GetID()
	{
		return (int)Character.StateID.Idle;
	}

	public override void Start()
	{
		owner.ActingAction = Character.ActingActionMode.None;
		owner.MoveState = Character.MoveStateType.Stop;
		owner.MoveSpeed = 0f;
		if (isSkillWaitingMode)
		{
			owner.PlayMotionSkillWaiting();
		}
		else
		{
			owner.PlayMotionIdle();
		}
	}
}
