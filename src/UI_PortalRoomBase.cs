/*
 * A base for room screens that reacts to CoopManager's periodic room refresh. A successful refresh
 * calls RefreshRoomInfo, which subclasses override. A dissolved room shows a warning, leaves the
 * room, then calls LeaveRoomMenu. A not-applied or lobby-not-found result shows a disconnect
 * warning and calls LeaveRoomMenu without leaving the room. Codes with no case are ignored.
 */
using UnityEngine;

public class UI_PortalRoomBase : MonoBehaviour
{
	/// <summary>
	/// Set when a warning opens and cleared just before LeaveRoomMenu. Later refresh errors
	/// arriving while it is set are dropped, so only one dialog shows at a time.
	/// </summary>
	protected bool bShowRefreshRoomCallbackDialog;	// リフレッシュコールバックでダイアログ表示
	/// <summary>
	/// ルーム情報のリフレッシュ開始
	/// </summary>
	protected void StartRefreshRoomInfo()
	{
		Singleton<CoopManager>.I.StartRefreshRoomInfo( (error) => {
			switch( error )
			{
			case App.Network.Error.None:
				// 更新
				RefreshRoomInfo();
				break;
			
			case App.Network.Error.ERR_COOP_CANCEL_ALREADY:
				if( !this.bShowRefreshRoomCallbackDialog )
				{
					this.bShowRefreshRoomCallbackDialog = true;
					
					// ダイアログ表示
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_WARNING_DISSOLUTION), (sel) => {
						// For dissolution the flag is cleared only after LeaveRoom completes, so
						// it stays set during the leave.
						Singleton<CoopManager>.I.LeaveRoom(() =>
						                              {
							// フラグを戻してから
							this.bShowRefreshRoomCallbackDialog = false;
							
							// 元に戻す
							this.LeaveRoomMenu();
						});
					}, false);					
				}
				break;
				
			// Unlike dissolution, this path does not call LeaveRoom before returning to the menu.
			case App.Network.Error.ERR_COOP_CHECK_NOT_APPLIED:
				if( !this.bShowRefreshRoomCallbackDialog )
				{
					this.bShowRefreshRoomCallbackDialog = true;
					
					// ダイアログ表示
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_WARNING_DISCONNECT), (sel) => {
						// フラグを戻してから
						this.bShowRefreshRoomCallbackDialog = false;
						
						// 元に戻す
						this.LeaveRoomMenu();
					}, false);					
				}
				break;
				
				// ロビーが見つからない（フレンド逆参戦中）
			case App.Network.Error.ERR_COOP_SEARCH_NOT_FOUND_LOBBY:
				if( !this.bShowRefreshRoomCallbackDialog )
				{
					this.bShowRefreshRoomCallbackDialog = true;
					
					// ダイアログ表示
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_WARNING_DISCONNECT), ( sel ) => {
						// フラグを戻してから
						this.bShowRefreshRoomCallbackDialog = false;
						
						// 元に戻す
						this.LeaveRoomMenu();
					}, false);					
				}
				break;
			}
		});		
	}

	protected void StopRefreshRoomInfo()
	{
		Singleton<CoopManager>.I.StopRefreshRoomInfo();
	}

	/// <summary>
	/// An empty hook for subclasses; it is called on every successful refresh.
	/// </summary>
	protected virtual void RefreshRoomInfo()
	{
	}

	/// <summary>
	/// An empty hook for subclasses; it is called once a warning dialog is dismissed.
	/// </summary>
	protected virtual void LeaveRoomMenu()
	{
	}
}
