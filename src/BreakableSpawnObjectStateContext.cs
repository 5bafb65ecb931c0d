/*
 * Treats only the crush state, named DIE here, as a sync target; isSyncState returns false for
 * every other state ID.
 */
using UnityEngine;

/// <summary>
/// 壊れ物木箱状態
/// </summary>
public partial class BreakableSpawnObjectStateContext : StateContext <BreakableSpawnObjectBase>
{
	public enum ID
	{
		DIE = (int)PlacementObject.StateID.CRUSH,
	}

	/// <summary>
	/// 同期対称ステートか？
	/// </summary>
	protected override bool isSyncState( IState state )
	{
		switch( state.GetID() )
		{
		case (int)ID.DIE:
			return true;
		}

		return false;
	}
}
