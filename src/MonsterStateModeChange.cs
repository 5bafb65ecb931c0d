/*
 * Runs a monster's mode change as an action state. Setup stores the mode id and either an action
 * name or a skill id, and can snap the facing to a yaw angle. OnEnter notifies the monster before
 * the change and OnExit notifies it after. With neither an action nor a skill, the state hands
 * straight to Idle; otherwise Idle runs when the action completes.
 */
using UnityEngine;

/// <summary>
/// モード変更
/// </summary>
public class MonsterStateModeChange : CharacterStateAction
{
	int					modeId;
	string				actionName;
	float				rotationAngle;



	public MonsterStateModeChange(Monster m) : base(m)
	{}



	public int ModeId()
	{
		return modeId;
	}

	public string ActionName()
	{
		return actionName;
	}



	public float RotationAngle()
	{
		return rotationAngle;
	}



	public void Setup(int id, string action, float rotation = 0.0f)
	{
		modeId			= id;
		actionName		= action;
		rotationAngle	= rotation;

		// A rotation of 0 keeps the current facing. Any other value replaces it with an absolute
		// yaw about world up, so 90 turns forward to +X.
		if(rotation != 0)
		{
			owner.myTransform.rotation	= Quaternion.AngleAxis(rotation, Vector3.up);
		}

		if(string.IsNullOrEmpty(actionName) == false)
		{
			SetupSkillPath(actionName, Character.ActingActionMode.Normal);
		}
		else
		{
			CalcInitialRotationAndPosition();
			ClearParameter();
		}
	}

	public void Setup(int id, int skillId, float rotation = 0.0f)
	{
		modeId			= id;
		actionName		= string.Empty;
		rotationAngle	= rotation;

		if(rotation != 0)
		{
			owner.myTransform.rotation	= Quaternion.AngleAxis(rotation, Vector3.up);
		}

		if(skillId != 0)
		{
			Setup(skillId);
		}
		else
		{
			CalcInitialRotationAndPosition();
			ClearParameter();
		}
	}



	public override int GetID()
	{
		return (int)eStateID.ModeChange;
	}



	public override void OnEnter(IState prev_state)
	{
		base.OnEnter(prev_state);

		Monster			m	= owner as Monster;
		if(null != m) m.OnPreModeChange(modeId);

		// Setup has to run before entry, so that actionName and skillId already describe which
		// path was chosen.
		if(string.IsNullOrEmpty(actionName) && skillId == 0)
		{
			owner.Idle();
		}
		else
		{
			onCompleteAction	= ()=>{owner.Idle();};
		}
	}



	public override void OnExit(IState next_state)
	{
		base.OnExit(next_state);

		Monster			m	= owner as Monster;
		if(null != m) m.OnModeChange(modeId);
	}
}
