using UnityEngine;

/// <summary>
/// ドアのステートのコンテキスト
/// </summary>
public partial class DoorStateContext : StateContext <Door>
{
	public enum ID
	{
		CLOSE = (int)Door.StateID.CLOSE,
		OPEN = (int)Door.StateID.OPEN,
		OPENED,
	}

	/// <summary>
	/// 同期対称ステートか？
	/// </summary>
	protected override bool isSyncState( IState state )
	{
		switch( state.GetID() )
		{
		// Opening and opened are shared; other door states stay local.
		case (int)ID.OPEN:
		case (int)ID.OPENED:
			return true;
		}

		return false;
	}
}
