using UnityEngine;

/// <summary>
/// ステージマネージャのステートのコンテキスト
/// </summary>
public partial class StageManagerStateContext : StateContext <StageManager>
{
	/// <summary>
	/// ステートID of the main stage flow (the values of StageManager.State).
	/// </summary>
	public static class ID
	{
		public const int FIRST_SETTING = (int)StageManager.State.FirstSetting;
		public const int SETUP = (int)StageManager.State.Setting;
		public const int PRE_MAIN = (int)StageManager.State.StageIn;
		public const int MAIN = (int)StageManager.State.Playing;
		public const int POST_MAIN = (int)StageManager.State.StageChange;
		// The quest's end, which the owner hands its guests; the result comes after the match and is each client's own.
		public const int END = (int)StageManager.State.StageClear;
	}

	/// <summary>
	/// ステートを設定する
	/// </summary>
	/// <param name="state">ステート</param>
	/// <param name="isRequiredSync">同期要求するか</param>
	/// 無視するステートを考慮する
	public override void SetState( IState state, bool isRequiredSync = true )
	{
		// 無視するステートなら設定を中断する
		if( isIgnoreState( state, isRequiredSync ) )
			return;

		// Reached only when the state is not ignored.
		base.SetState( state, isRequiredSync );
	}

	/// <summary>
	/// 同期対称ステートか？
	/// </summary>
	protected override bool isSyncState( IState state )
	{
		switch( state.GetID() )
		{
		// The main stage flow from setup through end is shared, so in co-op only the room owner
		// drives these transitions.
		case (int)ID.SETUP:
		case (int)ID.PRE_MAIN:
		case (int)ID.MAIN:
		case (int)ID.POST_MAIN:
		case (int)ID.END:
			return true;
		}

		return false;
	}


	/// <summary>
	/// 引数のステートを無視するのか？
	/// </summary>
	/// <param name="state">ステート</param>
	/// <returns>無視するか？</returns>
	private bool isIgnoreState( IState state, bool isRequiredSync  )
	{
		// CoopManagerがなかったら無視しない
		if( Singleton<CoopManager>.IsValid() == false )
			return false;

		// ステートがないなら無視しない
		if( state == null )
			return false;

		// 部屋オーナーなら無視しない
		if(
			( Singleton<CoopManager>.I.IsCoop == false ) ||
			( Singleton<CoopManager>.I.IsRoomOwner() ) )
			return false;

		// 部屋オーナーではなくて、対称ステートかつ同期必要なら無視する
		return isSyncState( state ) ?
			isRequiredSync : false;
	}
}
