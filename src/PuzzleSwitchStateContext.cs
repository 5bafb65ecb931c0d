/*
 * Defines switch state IDs 3 to 5 and reports all three as sync targets; any other state ID is not
 * synced.
 */
using UnityEngine;

/// <summary>
/// パズル用スイッチ状態
/// </summary>
public partial class PuzzleSwitchStateContext : StateContext <PuzzleSwitchBase>
{
	public enum ID
	{
		/// <summary>
		/// ON and ONED follow implicitly as 4 and 5.
		/// </summary>
		IDLE = 3,
		ON,
		ONED,
	}

	/// <summary>
	/// 同期対称ステートか？
	/// </summary>
	protected override bool isSyncState( IState state )
	{
		switch( state.GetID() )
		{
		case (int)ID.IDLE:
		case (int)ID.ON:
		case (int)ID.ONED:
			return true;
		}

		return false;
	}
}
