/*
 * Reports all four move object states, idle, wait, moving and reset, as sync targets; any other
 * state ID is not synced.
 */
using UnityEngine;

/// <summary>
/// 動く物体ステート
/// </summary>
public partial class MoveObjectStateContext : StateContext <MoveObject>
{
	public enum ID
	{
		/// <summary>
		/// These aliases take their values from MoveObject.StateID, so their numbers follow that
		/// enum.
		/// </summary>
		ON = (int)MoveObject.StateID.Idle,
		ONED = (int)MoveObject.StateID.Wait,
		OFF = (int)MoveObject.StateID.Moving,
		OFFED = (int)MoveObject.StateID.Reset,
	}

    /// <summary>
	/// 同期対称ステートか？
	/// </summary>
	protected override bool isSyncState( IState state )
	{
		switch( state.GetID() )
		{
		case (int)ID.ON:
		case (int)ID.ONED:
		case (int)ID.OFF:
		case (int)ID.OFFED:
			return true;
		}

		return false;
	}
}
