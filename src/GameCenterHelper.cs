/*
 * Wraps Google Play Games sign-in and the server calls that link a player to it. IsGameCenterLogin
 * is the shared test: the service must be connected and the current player id non-empty.
 * RequestLocalSigninToGameCenter builds a send param holding that player id and the device unique
 * id, either at once or after the native sign-in event. RequestAuthGameCenter takes such a param,
 * blanks the stored account token, user hash and temporary network token for the request, then
 * either restores them on error or stores the new login and saves the account.
 * RequestCreateGameCenterAccount asks only once tutorial name input is done and the player is
 * signed in.
 */
using UnityEngine;
using System;

/// @brief ゲームセンター(Google Play Games)連携のヘルパー.
public class GameCenterHelper
{
	/// ゲームセンターログイン済みか.
	public static bool IsGameCenterLogin()
	{
		// Both tests are needed: a connected service that reports an empty player id still counts
		// as not signed in.
		if( NetworkNative.isGooglePlayServicesConnected() == true &&
			string.IsNullOrEmpty(NetworkNative.getGooglePlayCurrentPlayerId()) == false ){
			return true;
		}
		return false;
	}

	/// ゲームセンターログイン処理.
	public static void	RequestLocalSigninToGameCenter( Action<bool, RegistAuthGameCenterModelSendParam> onComplete )
	{
		//	sendParam作成.
		RegistAuthGameCenterModelSendParam sendParam = new RegistAuthGameCenterModelSendParam();
		
		// When already signed in, the panel is skipped and onComplete runs synchronously in the
		// else branch.
		if( GameCenterHelper.IsGameCenterLogin() == false ){
			// The handler removes itself from GooglePlaySignInEvent on the first event after the call.
			// callFlag makes this closure act only on that first event.
			bool	callFlag	= true;	//	コールするか.
			Action<bool>	handler	= null;

			//	ログイン操作のイベントバインド.
			handler = ( bool connect )=>{
				//	コールされているならやらない.
				if( callFlag == true ){
					//	捨てる.
					callFlag	= false;
					Singleton<NativeReceiver>.I.GooglePlaySignInEvent -= handler;

					// On a failed sign-in, onComplete gets the param with playerId and uniqueId
					// left unset.
					if( connect == true ){
						sendParam.playerId	= NetworkNative.getGooglePlayCurrentPlayerId();
						sendParam.uniqueId	= NetworkNative.getUniqueDeviceId();
						onComplete( true, sendParam );
					}
					else{
						onComplete( false, sendParam );
					}
				}
			};
			// Subscribed before goGooglePlayGamesSignIn so the handler is in place before sign-in
			// can report.
			Singleton<NativeReceiver>.I.GooglePlaySignInEvent += handler;
			
			//	ゲームセンターのログインパネルが表示されます.
			Native.goGooglePlayGamesSignIn();
		}
		else{
			// Same fields as the handler's success path, so both routes hand back an equally
			// filled param.
			sendParam.playerId	= NetworkNative.getGooglePlayCurrentPlayerId();
			sendParam.uniqueId	= NetworkNative.getUniqueDeviceId();
			onComplete( true, sendParam );
		}
	}

	/// ゲームセンターの認証処理.
	public static void	RequestAuthGameCenter( RegistAuthGameCenterModelSendParam sendParam, Action<bool> onComplete )
	{
		//-----------------------------------
		//	global保存.
		//-----------------------------------
		string	oldToken		= Singleton<GlobalDataManager>.I.m_Account.token;
		// Kept so the error path can put back the exact prior login state.
		string	oldUserHash		= Singleton<GlobalDataManager>.I.m_Account.userHash;
		string	oldTokenTemp	= Singleton<NetworkManager>.I.m_TokenTemp;

		//	string.Emptyにしないと通信でえらー.
		Singleton<GlobalDataManager>.I.m_Account.token		= string.Empty;
		Singleton<GlobalDataManager>.I.m_Account.userHash	= string.Empty;
		Singleton<NetworkManager>.I.m_TokenTemp				= string.Empty;
		
		//	リージョン.
		sendParam.region	= Singleton<GlobalDataManager>.I.m_Account.region;
		
		//--------------------------------------
		//	リクエスト.
		//--------------------------------------
		Singleton<NetworkManager>.I.Request<RegistAuthGameCenterModelSendParam, RegistAuthGameCenterModel>( 
									RegistAuthGameCenterModel.URL,
									sendParam,
									( RegistAuthGameCenterModel ret ) =>{
			
			// Only the error code decides the outcome; on success the account token becomes
			// whatever m_TokenTemp holds when the response arrives, since it was blanked just
			// before the request.
			App.Network.Error	error	= ret.Error;
			
			//	エラー.
			if( error != App.Network.Error.ERR_NONE ){
				//-----------------------------------
				//	元に戻す.
				//-----------------------------------
				Singleton<GlobalDataManager>.I.m_Account.token		= oldToken;
				Singleton<GlobalDataManager>.I.m_Account.userHash	= oldUserHash;
				Singleton<NetworkManager>.I.m_TokenTemp				= oldTokenTemp;
			
				// The restore runs first, then only the region is reset to 0 and persisted, so a
				// retry sends region 0.
				if( ret.Error == App.Network.Error.ERR_REGISTER_REGION_INVALID ){
					Singleton<GlobalDataManager>.I.m_Account.region	= 0;
					SaveData.SetData( SaveData.Key.Account, Singleton<GlobalDataManager>.I.m_Account );
					SaveData.Save();
				}
				onComplete( false );
				return;
			}
			else{
				//-----------------------------------
				//	ログイン状態にする.
				//-----------------------------------
				Singleton<GlobalDataManager>.I.m_Account.token		= Singleton<NetworkManager>.I.m_TokenTemp;
				// Token and user hash are saved together, keeping the stored account consistent.
				Singleton<GlobalDataManager>.I.m_Account.userHash	= ret.result.uh;
				SaveData.SetData( SaveData.Key.Account, Singleton<GlobalDataManager>.I.m_Account );
				SaveData.Save();
				onComplete( true );
				return;
			}
			
		} );
	}

	// google play games アカウント作成リクエスト.
	public static void	RequestCreateGameCenterAccount( Action<bool> onComplete )
	{
		// まだチュートリアルでのユーザーID入力中だったら弾く.
		if( !GlobalDataManager.I.m_Tutorial.IsNameInputEnd() ) {
			// Rejected before any request, so no network call is made.
			onComplete( false );
			return;
		}

		RegistCreateGameCenterAccountSendParam sendParam = new RegistCreateGameCenterAccountSendParam();
		// setParam is true only when IsGameCenterLogin holds; without sign-in onComplete(false)
		// runs synchronously.
		bool setParam = false;

		if( GameCenterHelper.IsGameCenterLogin() ) {
			sendParam.playerId = NetworkNative.getGooglePlayCurrentPlayerId();
			setParam = true;
		}

		if( setParam ) {
			Singleton<NetworkManager>.I.Request<RegistCreateGameCenterAccountSendParam, RegistCreateGameCenterAccountModel>(
									RegistCreateGameCenterAccountModel.URL,
									sendParam,
									(RegistCreateGameCenterAccountModel ret) => {
				// The response body is ignored; success depends only on ERR_NONE.
				App.Network.Error error = ret.Error;

				//	エラー.
				if( error != App.Network.Error.ERR_NONE ){
					onComplete( false );
					return;
				}
				else{
					onComplete( true );
					return;
				}
			} );
		}
		else {
			onComplete( false );
		}
	}

}
