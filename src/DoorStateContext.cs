using UnityEngine;

/// <summary>
/// ドアのステートのコンテキスト
/// </summary>
public partial class DoorStateContext : StateContext <Door>
{
	/// <summary>
	/// The states 3 and 4 of the door (closed, open).
	/// </summary>
	public enum ID
	{
		OPEN = (int)Door.StateID.CLOSE,
		OPENED = (int)Door.StateID.OPEN,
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
