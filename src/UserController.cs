using UnityEngine;

/// <summary>
/// 戦闘中のユーザー操作. A drag moves the player with the virtual stick, a short tap attacks (the
/// combo goes on with NormalAttackIndex), and skills are started from the skill buttons.
/// Statuses and skills can take the taps over through the delegates.
/// </summary>
public class UserController : UserControllerBase
{
	public System.Action<Vector2> OnShortTapDelegate;
	public System.Action<Vector2> OnDFShortTapDelegate;
	public System.Action OnRollingDelegate;

	public int NormalAttackIndex = 0;
	public bool IsInvokeNextRolling = false;
	public bool IsInvokeNextNormalAttack = false;
	public bool FixedPosition = false;
	public bool CanControll = true;

	private float chargeTime = 0f;
	private bool isTouchUpRequested = false;

	/// <summary>
	/// 溜めを捨てる.
	/// </summary>
	public void ResetCharge()
	{
		chargeTime = 0f;
	}

	protected override void OnTouch(Vector2 pos)
	{
		if (IsInvalidOnTouch() || CanControll == false)
		{
			return;
		}
		chargeTime += Singleton<TimeManager>.I.DeltaTime3D;
		if (FixedPosition || owner.ActingAction == Character.ActingActionMode.Normal)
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

	protected override void OnTouchUp(Vector2 pos)
	{
		isTouchUpRequested = false;
		if (virtualStick != null)
		{
			virtualStick.OnTouchUpArrowAction();
		}
		ResetCharge();
		if (owner.StateContext != null && owner.StateContext.CurrentState is CharacterStateAction == false && owner.IsDead() == false)
		{
			owner.Idle();
		}
	}

	/// <summary>
	/// A status or skill that took the tap over gets it instead of the normal attack.
	/// </summary>
	protected override void OnShortTap(Vector2 pos)
	{
		if (IsInvalidOnTouch() || CanControll == false)
		{
			return;
		}
		if (OnDFShortTapDelegate != null)
		{
			OnDFShortTapDelegate(pos);
			return;
		}
		if (OnShortTapDelegate != null)
		{
			OnShortTapDelegate(pos);
			return;
		}
		InvokeNormalAttack();
	}

	/// <summary>
	/// 通常攻撃. During an action the attack waits for it (IsInvokeNextNormalAttack); otherwise the
	/// next attack of the combo starts.
	/// </summary>
	public void InvokeNormalAttack()
	{
		if (owner.IsActingAction() && owner.ActingAction != Character.ActingActionMode.IsCancelable)
		{
			IsInvokeNextNormalAttack = true;
			return;
		}
		IsInvokeNextNormalAttack = false;
		int skillId = owner.GetNormalAttackSkillId(NormalAttackIndex);
		if (ActionSkillTable.Datas.ContainsKey(skillId) == false)
		{
			NormalAttackIndex = 0;
			skillId = owner.GetNormalAttackSkillId(NormalAttackIndex);
		}
		if (owner.Skill(skillId) != null)
		{
			++NormalAttackIndex;
		}
	}

	public void InvokeSkill(int skillId, CharacterStateAction.SKILL_TYPE skillType)
	{
		Player p = player;
		if (p != null)
		{
			if (p.IsEnablePlaySkill(skillId) && p.PlaySkill(skillId, skillType))
			{
				++Singleton<InGameManager>.I.result.TotalUseActionSkillNum;
				if (ActionSkillTable.Datas[skillId].category == Refer.ActionSkillCategory.Heal)
				{
					++Singleton<InGameManager>.I.result.TotalUseHealActionSkillNum;
				}
			}
		}
		else
		{
			owner.Skill(skillId);
		}
	}

	/// <summary>
	/// 冒険スキル: played like an action skill, free of its skill button.
	/// </summary>
	public void TryToAdventureSkill(int skillId)
	{
		InvokeSkill(skillId, CharacterStateAction.SKILL_TYPE.ADVENTURE_SKILL);
	}

	/// <summary>
	/// The touch is treated as released on the next frame.
	/// </summary>
	public void RequestControlOnTouchUp()
	{
		isTouchUpRequested = true;
	}

	/// <summary>
	/// 操作ボタンの更新: the stick is hidden while skills are banned.
	/// </summary>
	public void UpdatePunicon()
	{
		if (virtualStick != null && owner.IsSkillBanned())
		{
			virtualStick.HideMoveCircleForced();
		}
	}

	/// <summary>
	/// 死亡: in single play with no living member to take over (Player.OnCompleteDead), the stage asks to continue.
	/// </summary>
	public override void Dead()
	{
		if (Singleton<StageManager>.IsValid() && !Singleton<CoopManager>.I.IsCoop && !Singleton<CharacterManager>.I.SearchAliveFriends().Exists(friend => friend is Player))
		{
			Singleton<StageManager>.I.StateContext.SetState(new StageManagerStateContinue(Singleton<StageManager>.I));
		}
	}

	void Update()
	{
		if (isTouchUpRequested)
		{
			OnTouchUp(Vector2.zero);
		}
	}
}
