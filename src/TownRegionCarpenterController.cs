using UnityEngine;

/// <summary>
/// 領域拡張の大工の行動
/// Runs to TargetPosition and works there, for the region upgrade acting.
/// </summary>
public class TownRegionCarpenterController : ControllerBase
{
	public enum StepID
	{
		Move,
		Working,
	}

	public StepID Step { get; private set; }

	/// <summary>
	/// 作業する場所
	/// </summary>
	public Vector3 TargetPosition { get; set; }

	public override bool Thinking()
	{
		return true;
	}

	protected override void Start()
	{
		base.Start();
		Step = StepID.Move;
		owner.IsMoveEnd = false;
		owner.StateContext.SetState(new CharacterStateMoveToPos(owner, TargetPosition, false, true));
	}

	void Update()
	{
		if (StepID.Move == Step && owner.IsMoveEnd)
		{
			Step = StepID.Working;
			owner.StateContext.SetState(new CarpenterStateWorking(owner));
		}
	}
}
