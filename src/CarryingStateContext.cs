/*
 * Treats only the carried state as a sync target; isSyncState returns false for every other state
 * ID.
 */
using UnityEngine;

/// <summary>
/// 持ち運ぶ物体状態
/// </summary>
public partial class CarryingStateContext : StateContext <Door>
{
	public enum ID
	{
		CARRIED = (int)CarryableObjectBase.StateID.Carryed,
	}

    /// <summary>
	/// 同期対称ステートか？
	/// </summary>
	protected override bool isSyncState( IState state )
	{
		switch( state.GetID() )
		{
		case (int)ID.CARRIED:
			return true;
		}

		return false;
	}
}
