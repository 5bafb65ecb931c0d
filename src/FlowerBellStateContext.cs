/// <summary>
/// フラワーベルのステートコンテキスト
/// </summary>
public partial class FlowerBellStateContext : StateContext <FlowerBell>
{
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
