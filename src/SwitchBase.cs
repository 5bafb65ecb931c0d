using UnityEngine;

/// <summary>
/// スイッチの基底. A switch is valid (on) or not; the state is kept in its quest data
/// (InGameManager.Switch.isValid) so that doors and counters read it, and changes through the
/// valid and invalid states, which are shared in coop. OnLogicChange tells the kind of switch
/// that its state changed.
/// </summary>
public class SwitchBase : PlacementObject
{
	public enum ColorType
	{
		None,
	}

	public enum StateID
	{
		VALID = 3,
		INVALID = 4,
		Max,
	}

	/// <summary>
	/// 起動.
	/// </summary>
	public class SwitchStateValid : PlacementObjectStateIdle
	{
		public SwitchStateValid(SwitchBase p) : base(p)
		{
		}

		public override int GetID()
		{
			return (int)SwitchBase.StateID.VALID;
		}

		public override void OnEnter(IState prev_state)
		{
			base.OnEnter(prev_state);
			((SwitchBase)owner).ChangeValid(true);
		}
	}

	/// <summary>
	/// 停止.
	/// </summary>
	public class SwitchStateInvalid : PlacementObjectStateIdle
	{
		public SwitchStateInvalid(SwitchBase p) : base(p)
		{
		}

		public override int GetID()
		{
			return (int)SwitchBase.StateID.INVALID;
		}

		public override void OnEnter(IState prev_state)
		{
			base.OnEnter(prev_state);
			((SwitchBase)owner).ChangeValid(false);
		}
	}

	protected SoundManager.SE reactionSE = SoundManager.SE.set;

	private bool isValid;

	public bool IsValid
	{
		get
		{
			InGameManager.Switch data = baseData as InGameManager.Switch;
			return data != null ? data.isValid : isValid;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		StateContext = new SwitchStateContext();
	}

	protected virtual void Validate()
	{
		if (IsValid)
		{
			return;
		}
		StateContext.SetState(new SwitchStateValid(this));
	}

	protected virtual void Invalidate()
	{
		if (!IsValid)
		{
			return;
		}
		StateContext.SetState(new SwitchStateInvalid(this));
	}

	private void ChangeValid(bool valid)
	{
		if (IsValid == valid)
		{
			return;
		}
		isValid = valid;
		InGameManager.Switch data = baseData as InGameManager.Switch;
		if (data != null)
		{
			data.isValid = valid;
		}
		if (valid)
		{
			Singleton<SoundManager>.I.Play(reactionSE, false, 0f);
		}
		else
		{
			InvalidSE();
		}
		OnLogicChange();
	}

	protected virtual void InvalidSE()
	{
		Singleton<SoundManager>.I.Play(SoundManager.SE.off, false, 0f);
	}

	protected virtual void OnLogicChange()
	{
	}
}
