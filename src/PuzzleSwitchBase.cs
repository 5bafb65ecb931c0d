using UnityEngine;

/// <summary>
/// 記号を切り替えるスイッチ. Each attack of the user side turns the shown symbol on to the next
/// (Alpha, Beta, Gamma, then Alpha again); doors read the symbols of a range of switches. The
/// symbol is kept in the quest data (InGameManager.PuzzleSwitch.symbolType).
/// </summary>
public class PuzzleSwitchBase : PlacementObject
{
	public enum SymbolType
	{
		Alpha,
		Beta,
		Gamma,
		COUNT,
	}

	/// <summary>
	/// 待機: the switch can be turned.
	/// </summary>
	public class PuzzleSwitchStateIdle : PlacementObjectStateIdle
	{
		public PuzzleSwitchStateIdle(PuzzleSwitchBase p) : base(p)
		{
		}

		public override int GetID()
		{
			return (int)PuzzleSwitchStateContext.ID.IDLE;
		}
	}

	/// <summary>
	/// 切り替え中: shows Symbol, then rests in the turned state.
	/// </summary>
	public class PuzzleSwitchStateOn : PlacementObjectStateIdle
	{
		public SymbolType Symbol;

		private float timer;

		public PuzzleSwitchStateOn(PuzzleSwitchBase p, SymbolType symbol) : base(p)
		{
			Symbol = symbol;
		}

		public override int GetID()
		{
			return (int)PuzzleSwitchStateContext.ID.ON;
		}

		public override void OnEnter(IState prev_state)
		{
			base.OnEnter(prev_state);
			((PuzzleSwitchBase)owner).ChangeSymbol(Symbol);
		}

		public override IState Update()
		{
			timer += Singleton<TimeManager>.I.DeltaTime3D;
			if (timer < TurnTime)
			{
				return this;
			}
			return new PuzzleSwitchStateOned((PuzzleSwitchBase)owner);
		}
	}

	/// <summary>
	/// 切り替え済み: can be turned again.
	/// </summary>
	public class PuzzleSwitchStateOned : PlacementObjectStateIdle
	{
		public PuzzleSwitchStateOned(PuzzleSwitchBase p) : base(p)
		{
		}

		public override int GetID()
		{
			return (int)PuzzleSwitchStateContext.ID.ONED;
		}
	}

	private const float TurnTime = 0.5f;

	private SymbolType symbol = SymbolType.Alpha;

	private Animator animator;

	public SymbolType Symbol
	{
		get
		{
			InGameManager.PuzzleSwitch data = baseData as InGameManager.PuzzleSwitch;
			return data != null ? data.symbolType : symbol;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		StateContext = new PuzzleSwitchStateContext();
		animator = GetComponent<Animator>();
	}

	protected override void Start()
	{
		StateContext.SetState(new PuzzleSwitchStateIdle(this), false);
		base.Start();
	}

	protected override void HitReaction(AttackCollision ac)
	{
		if (ac == null || ac.Attacker == this || !IsValidAttackRelationship(ac))
		{
			return;
		}
		if (StateContext.CurrentState is PuzzleSwitchStateOn)
		{
			return;
		}
		SymbolType next = (SymbolType)(((int)Symbol + 1) % (int)SymbolType.COUNT);
		StateContext.SetState(new PuzzleSwitchStateOn(this, next));
	}

	private void ChangeSymbol(SymbolType next)
	{
		symbol = next;
		InGameManager.PuzzleSwitch data = baseData as InGameManager.PuzzleSwitch;
		if (data != null)
		{
			data.symbolType = next;
		}
		if (animator != null)
		{
			animator.SetTrigger("onTurn");
		}
		Singleton<SoundManager>.I.Play(SoundManager.SE.set, false, 0f);
	}
}
