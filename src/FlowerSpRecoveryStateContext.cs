public partial class FlowerSpRecoveryStateContext : StateContext <FlowerSpRecovery>
{
	/// <summary>
	/// The states 3 and 4 of the flower (budding, blooming).
	/// </summary>
	public enum ID
	{
		OPEN = (int)FlowerSpRecovery.StateID.BUDDING,
		OPENED = (int)FlowerSpRecovery.StateID.BLOOMING,
	}

	/// <summary>
	/// 同期対称ステートか？
	/// </summary>
	protected override bool isSyncState( IState state )
	{
		switch( state.GetID() )
		{
		// Opening and opened are shared; other states stay local.
		case (int)ID.OPEN:
		case (int)ID.OPENED:
			return true;
		}

		return false;
	}
}
