/// <summary>
/// フラワーベルのステートコンテキスト
/// </summary>
public partial class FlowerBellStateContext : StateContext <FlowerBell>
{
	/// <summary>
	/// The states 3 and 4 of the bell (idle, ringing).
	/// </summary>
	public enum ID
	{
		OPEN = (int)FlowerBell.StateID.IDLE,
		OPENED = (int)FlowerBell.StateID.RINGING,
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
