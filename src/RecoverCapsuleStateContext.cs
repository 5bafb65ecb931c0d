/// <summary>
/// 回復カプセルのステートのコンテキスト
/// </summary>
public partial class RecoverCapsuleStateContext : StateContext <RecoverCapsule>
{
	/// <summary>
	/// Only IDLE, taken from RecoverCapsule.StateID.Idle, is reported as a sync state; every other
	/// ID returns false.
	/// </summary>
	public enum ID
	{
		IDLE = (int)RecoverCapsule.StateID.Idle,
	}

	/// <summary>
	/// 同期対称ステートか？
	/// </summary>
	protected override bool isSyncState( IState state )
	{
		switch( state.GetID() )
		{
		case (int)ID.IDLE:
			return true;
		}

		return false;
	}
}
