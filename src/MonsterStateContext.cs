/*
 * Narrows the character sync check so that only the trampled state can be synced, and only when
 * the base check also agrees.
 */
using UnityEngine;

/// <summary>
/// モンスターのステートのコンテキスト
/// </summary>
public class MonsterStateContext : CharacterStateContext <Monster>
{
	/// <summary>
	/// 同期対称ステートか？
	/// </summary>
	protected override bool isSyncState( IState state )
	{
		bool isBear = false;

		switch( state.GetID() )
		{
		case (int)Character.StateID.Trampled:
			isBear = true;
			break;
		}

		// The non-short-circuit & still calls base.isSyncState for every state.
		return isBear & base.isSyncState( state );
	}
}
