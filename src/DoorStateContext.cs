using UnityEngine;

/// <summary>
/// ドアのステートのコンテキスト
/// </summary>
public partial class DoorStateContext : StateContext <Door>
{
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
