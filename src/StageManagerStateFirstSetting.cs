using UnityEngine;

/// <summary>
/// ステージマネージャの初回セットアップ
/// </summary>
public class StageManagerStateFirstSetting : StageManagerStateBase
{
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public StageManagerStateFirstSetting( StageManager sm ) : base( sm ){}
	

	/// <summary>
	/// ID
	/// </summary>
	/// <returns>ステートのID</returns>
	public override int GetID()
	{
		return StageManagerStateContext.ID.FIRST_SETTING;
	}


	/// <summary>
	/// 開始
	/// </summary>
	public override void Start()
	{
		// コントローラーを無効にする
		if( Singleton<InGameManager>.IsValid() )
			Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp( false );

		// With no CoopManager, play is treated as solo.
		bool isCoop = Singleton<CoopManager>.IsValid() ?
			Singleton<CoopManager>.I.IsCoop : false;

		if( isCoop )
			Singleton<UIManager>.I.CommonUI.OpenCoopStatusDialog();
		
		// The next state is set only from the load callback; until then Update keeps this state.
		owner.LoadAsyncStageDataRequest( () =>
			{
				// 設定が終わったらそのままセットアップへ
				OnCompleteSetting();
			} );
	}


	/// <summary>
	/// 更新
	/// </summary>
	public override IState Update()
	{
		// Stays in this state while loading; the transition comes from OnCompleteSetting.
		return this;
	}


	/// <summary>
	/// セットアップが終了した
	/// </summary>
	public void OnCompleteSetting()
	{
		// Not synced: in co-op every client enters Setting itself once its data is loaded.
		owner.StateContext.SetState( new StageManagerStateSetting( owner ), false );
	}
}
