/// <summary>
/// マイホーム中：目的地に移動してるとき
/// </summary>
public class TownStateWalking : StateBase<TownManager>
{
	public TownStateWalking(TownManager b) : base(b)
	{
	}

	public override int GetID()
	{
		return (int)TownManager.StateID.Walking;
	}
	
	/// <summary>
	/// Nothing is set up on entry.
	/// </summary>
	public override void Start()
	{
	}

	public override IState Update()
	{
		// Returning itself means Update never moves to another state.
		return this;
	}
}
