/*
 * Runs a sign-in screen with four panels: a menu, the game's own account form, a Google form
 * chosen per platform, and a reminder panel. Button presses arrive in OnButton by GameObject name
 * and either switch panels through ChangeState or build a send parameter and pass it to one of the
 * two request methods. Each request method checks its input locally, blocks input with
 * FrontalCollider, sends the request, and handles the reply in a callback. On success the token
 * and the player's data go into the GlobalDataManager singleton and are persisted, and Close(true)
 * reports back through the callback that Open stored.
 */
using System;
using System.Linq;
using UnityEngine;


/// <summary>
/// アカウントログイン画面
/// </summary>
public class UI_AccountLogin : MonoBehaviour
{
	// インスペクタ
	[SerializeField] GameObject m_PlaceMenu;

	/// <summary>
	/// Form for the game's own email and password account; ChangeState shows it only in State.Wcat.
	/// </summary>
	[SerializeField] GameObject m_PlaceWcat;
	/// <summary>
	/// Google form with a popup of device accounts; it is used only when Native.GetPurchaseType()
	/// is not 1.
	/// </summary>
	[SerializeField] GameObject m_PlaceGoogle_Android;
	/// <summary>
	/// Google form with free-text email; it is used only when Native.GetPurchaseType() is 1.
	/// </summary>
	[SerializeField] GameObject m_PlaceGoogle_iOS;
	/// <summary>
	/// Holds the UI_AccountReminder component that ChangeState opens for State.Remind.
	/// </summary>
	[SerializeField] GameObject m_PlaceReminder;


	/// <summary>
	/// Read by the "Button Wcat OK" handler into RegistAuthWcatSendParam.email.
	/// </summary>
	[SerializeField] UIInput m_InputWcatEmail;
	[SerializeField] UIInput m_InputWcatPassword;


	
	/// <summary>
	/// Items are refilled from NetworkNative.getGoogleAccounts on every ChangeState call on the
	/// non-1 purchase type, so the list reflects the device at the last panel switch.
	/// </summary>
	[SerializeField] UIPopupList m_PopupListGoogle_AndroidEmail;
	[SerializeField] UIInput m_InputGoogle_AndroidPassword;

	/// <summary>
	/// Free text sent as the Google account name; no account key goes with it.
	/// </summary>
	[SerializeField] UIInput m_InputGoogle_iOSEmail;
	[SerializeField] UIInput m_InputGoogle_iOSPassword;

	/// <summary>
	/// Set by Open and cleared by Close after one call, so the caller is notified at most once.
	/// </summary>
	Action<bool> m_OnClose = null;	// 画面を閉じたときのアクション


	/// <summary>
	/// Each value selects which panel ChangeState activates; Google maps to the Android or iOS
	/// panel depending on the purchase type.
	/// </summary>
	public enum State
	{
		Menu,

		Wcat,
		Google,

		Remind,
	}



	/////////////////////////////////////////////////////////////



	/// <summary>
	/// 初期化処理
	/// </summary>
	void Awake ()
	{
			// Runs before any Open call, so the menu panel is already the only visible one when
			// the caller gets the object.
			ChangeState(State.Menu);
	}


	/// <summary>
	/// 初期化処理
	/// </summary>
	void Start ()
	{

	}




	/// <summary>
	/// 画面を開く
	/// </summary>
	public void Open(Action<bool> onClose )
	{
		// Only stores the callback; the panel state was already set in Awake.
		m_OnClose = onClose;
	}

	/// <summary>
	/// 画面を閉じる
	/// </summary>
	public void Close( bool isSuccess = false )
	{
		// The callback may be null if Open was never called, in which case the object is only
		// destroyed.
		if (m_OnClose != null)
		{
			// Close() with no argument, as from the menu back button, reports false, while the
			// success dialogs pass true.
			m_OnClose(isSuccess);
			m_OnClose = null;
		}

		// Destroys the whole screen, so no callback or panel of this object can run after Close.
		UnityEngine.Object.Destroy(this.gameObject);
	}



	
	// ----------------------------------------------------------



	/// <summary>
	/// 状態の変更
	/// </summary>
	void ChangeState( State state )
	{
		// Every panel is set on each call, so exactly the panel for the new state stays active;
		// for Remind this hides the menu too and shows only the reminder.
		m_PlaceMenu.SetActive(state == State.Menu);

		m_PlaceWcat.SetActive(state == State.Wcat);
		// Purchase type 1 uses the typed-email iOS form; any other value uses the account-picker
		// Android form, and the unused one is always hidden.
		if (Native.GetPurchaseType() == 1)
		{
			m_PlaceGoogle_Android.SetActive(false);
			m_PlaceGoogle_iOS.SetActive(state == State.Google);
		}
		else
		{
			NetworkNative.GoogleAccountInfo accountInfo = NetworkNative.getGoogleAccounts();
			// Entries with a null or empty name are dropped, so two device accounts with names "a"
			// and "" yield a one-item list ["a"].
			var googles = from a in accountInfo.googleAccounts where !string.IsNullOrEmpty(a.name) select a.name;	// アカウント名が無い場合は除外する
           
			var googleStringList = googles.ToList();
			m_PopupListGoogle_AndroidEmail.items = googleStringList;
			// With no named accounts the popup shows "---", which RequestRegistAuthGoogle treats
			// the same as an empty account and rejects before sending.
			m_PopupListGoogle_AndroidEmail.value = googleStringList.FirstOrDefault() ?? "---"; 
			m_PlaceGoogle_Android.SetActive(state == State.Google);
			m_PlaceGoogle_iOS.SetActive(false);
			
		}

		// Switched off first and then on again only for Remind, so leaving the reminder from any
		// state hides it.
		m_PlaceReminder.SetActive(false);

		if (state == State.Remind)
		{
			m_PlaceReminder.SetActive(state == State.Remind);
			var ar = m_PlaceReminder.GetComponent<UI_AccountReminder>();
			if (null != ar)
			{
				// The reminder's close action returns to the menu, which in turn hides the
				// reminder panel.
				ar.Open(() =>
					{
						ChangeState(State.Menu);
					});
			}		
		}
	}




	/// <summary>
	/// App認証アカウントの登録
	/// </summary>
	void RequestRegistAuthWcat(RegistAuthWcatSendParam sendParam)
	{
		// Checks run in a fixed order (empty email, email containing a space, empty password), and
		// each failure shows one OK dialog and returns without touching FrontalCollider or the
		// network.
		if (string.IsNullOrEmpty(sendParam.email))
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(
				Dialog.Type.OK,
				Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCOUNT_LOGIN_FAIL_USERNAME),
				null);
			return;
		}
		else
		{
			// Only the ASCII space is tested; other whitespace passes through to the server.
			if (sendParam.email.Contains(" "))
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(
				Dialog.Type.OK,
				Singleton<MessageManager>.I.GetMessage(Message.Common_msg.REGISTER_ERR_MAIL_INVALID),
				null);
				return;
			}			
		}

		if (string.IsNullOrEmpty(sendParam.password))
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(
				Dialog.Type.OK,
				Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCOUNT_LOGIN_FAIL_PASSWORD),
				null);
			return;
		}

		// インターフェイスを操作不可に
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		// 問い合わせ
		Singleton<NetworkManager>.I.Request<RegistAuthWcatSendParam, RegistAuthWcatModel>(RegistAuthWcatModel.URL, sendParam, (RegistAuthWcatModel ret) =>
		{
			// FrontalCollider stays true until a dialog callback resets it, so the screen stays
			// locked while any result dialog is open.
			switch (ret.Error)
			{
				case App.Network.Error.ERR_OK:
					{
						// データの保存
						Singleton<GlobalDataManager>.I.m_Account.token = Singleton<NetworkManager>.I.m_TokenTemp;
						Singleton<GlobalDataManager>.I.m_Account.userHash = ret.result.uh;								
						SaveData.SetData(SaveData.Key.Account, Singleton<GlobalDataManager>.I.m_Account);
						SaveData.Save();
						// The persisted token is also pushed into the cookie store for later
						// requests.
						Cookie.setCookieToken(Singleton<GlobalDataManager>.I.m_Account.token);

						Singleton<GlobalDataManager>.I.m_Player.info = ret.result.userInfo;
						Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;
						Singleton<GlobalDataManager>.I.m_Player.addParameter = ret.result.addParameter;
						Singleton<GlobalDataManager>.I.m_Player.guildAddParam = ret.result.guildAddParam;
						Singleton<GlobalDataManager>.I.m_Player.guildAddQuestBonus = ret.result.guildAddQuestBonus;
						Singleton<GlobalDataManager>.I.m_Player.stockCards = ret.result.cards;
						Singleton<GlobalDataManager>.I.m_Player.stockWeapons = ret.result.weapons;
						Singleton<GlobalDataManager>.I.m_Player.stockAccessories = ret.result.accessories;
						Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
						Singleton<GlobalDataManager>.I.m_Player.decks = ret.result.decks;
						Singleton<GlobalDataManager>.I.m_IsResetUser = ret.result.IsResetUser;
						Singleton<GlobalDataManager>.I.isExploreOpen = ret.result.isExploreOpen;
						Singleton<GlobalDataManager>.I.exploreTutorial = ret.result.exploreTutorial;
						Singleton<GlobalDataManager>.I.isEnableFollowMatch = ret.result.IsEnableFollowMatch;

						// Emptied first so keys from an earlier sign-in never survive; a null
						// lKeys leaves the map empty.
						Singleton<GlobalDataManager>.I.m_AppArgKeys.Clear();
						if (ret.result.lKeys != null)
						{
							foreach (string s in ret.result.lKeys)
							{
								// Each entry is split on ':'; "a:b" adds key a with value b,
								// "a:b:c" adds a→b and drops c, and "ab" with no colon is skipped.
								var set = s.Split(':');
								if ( 2 > set.Length){continue;}
								Singleton<GlobalDataManager>.I.m_AppArgKeys.Add(set[0],set[1]);
							}
						}
						// Called only after every global field and key has been replaced from the
						// reply.
						SavePlayerCommonSave();

						Singleton<UIManager>.I.CommonUI.OpenDialog(
									Dialog.Type.OK,
									Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCOUNT_LOGIN_SUCCESS),
									(Dialog.Result sel) =>
									{
										// インターフェイスを操作可に
										Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
										// The screen is closed only after the player acknowledges
										// the success dialog.
										Close(true);
									});
						break;
					}
				// Input and credential errors reported by the server show the server's error
				// message and leave the form open for another try.
				case App.Network.Error.ERR_WCAT_ACCOUNT_NOT_INPUT_EMAIL:		// メールアドレス未入力
				case App.Network.Error.ERR_WCAT_ACCOUNT_NOT_INPUT_PASSWORD:		// パスワード未入力
				case App.Network.Error.ERR_WCAT_ACCOUNT_LOGIN_DIFFERENT_EMAIL_OR_PASSWORD:	// それぞれの間違い
					{
						Singleton<UIManager>.I.CommonUI.OpenDialog(
									Dialog.Type.OK,
									ret.Error,
									(Dialog.Result sel) =>
									{
										// インターフェイスを操作可に
										Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
									}
								);
						break;
					}

				// Any other error offers a retry; Yes sends the same parameters again, keeping the
				// screen locked throughout.
				default:
					{
						Singleton<UIManager>.I.CommonUI.OpenDialog(
							Dialog.Type.YesNo,
							ret.Error,
							(Dialog.Result sel) =>
							{
								if (sel == Dialog.Result.Yes)
								{
									RequestRegistAuthWcat(sendParam);
								}
								else
								{
									// On No with a region error, the saved account region is set
									// to 0 and persisted before leaving.
									if ( ret.Error == App.Network.Error.ERR_REGISTER_REGION_INVALID ){
										Singleton<GlobalDataManager>.I.m_Account.region = 0;
										SaveData.SetData(SaveData.Key.Account, Singleton<GlobalDataManager>.I.m_Account);
										SaveData.Save();
									}
									// インターフェイスを操作可に
									Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

									// Leaves for the fatal scene without calling Close, so the
									// Open callback is not invoked on this path.
									SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
								}
							});
						break;
					}
			}
		});
	}

    /// <summary>
    /// Google認証アカウントの登録
    /// </summary>
    void RequestRegistAuthGoogle(RegistAuthGoolgeSendParam sendParam)
    {
        // "---" is the placeholder ChangeState puts in the popup when no named account exists, so
        // it counts as no account.
        if (string.IsNullOrEmpty(sendParam.account) || sendParam.account == "---")
        {
            Singleton<UIManager>.I.CommonUI.OpenDialog(
                Dialog.Type.OK,
                Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCOUNT_LOGIN_FAIL_USERNAME),
                null);
            return;
        }

        if (string.IsNullOrEmpty(sendParam.password))
        {
            Singleton<UIManager>.I.CommonUI.OpenDialog(
                Dialog.Type.OK,
                Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCOUNT_LOGIN_FAIL_PASSWORD),
                null);
            return;
        }

        // インターフェイスを操作不可に
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        // 問い合わせ
        Singleton<NetworkManager>.I.Request<RegistAuthGoolgeSendParam, RegistAuthWcatModel>(RegistAuthGoolgeModel.URL, sendParam, (RegistAuthWcatModel ret) =>
        {
            // The reply is parsed as RegistAuthWcatModel although the request goes to
            // RegistAuthGoolgeModel.URL, so the success branch reads the same fields as the Wcat
            // path.
            switch (ret.Error)
            {
                // Google-specific rejections join the credential errors, each showing an OK dialog
                // and leaving the form open.
                case App.Network.Error.ERR_REGISTER_GOOGLE_VALIDATION_FALSE:
                case App.Network.Error.ERR_REGISTER_GOOGLE_STATUS_BANNED:
                case App.Network.Error.ERR_REGISTER_GOOGLE_INVALID_PASSWORD:
                case App.Network.Error.ERR_WCAT_ACCOUNT_NOT_INPUT_EMAIL: //メールアドレス未入力
                case App.Network.Error.ERR_WCAT_ACCOUNT_NOT_INPUT_PASSWORD:      //パスワード未入力
                case App.Network.Error.ERR_WCAT_ACCOUNT_LOGIN_DIFFERENT_EMAIL_OR_PASSWORD: //それぞれの間違い
                    {
                        Singleton<UIManager>.I.CommonUI.OpenDialog(
                                    Dialog.Type.OK,
                                    ret.Error,
                                    (Dialog.Result sel) =>
                                    {
                                        // インターフェイスを操作可に
                                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                    }
                                );
                        break;
                    }

                case App.Network.Error.ERR_OK:
                    {
                        // データの保存
                        Singleton<GlobalDataManager>.I.m_Account.token = Singleton<NetworkManager>.I.m_TokenTemp;
                        Singleton<GlobalDataManager>.I.m_Account.userHash = ret.result.uh;
                        SaveData.SetData(SaveData.Key.Account, Singleton<GlobalDataManager>.I.m_Account);
                        SaveData.Save();
                        Cookie.setCookieToken(Singleton<GlobalDataManager>.I.m_Account.token);

                        Singleton<GlobalDataManager>.I.m_Player.info = ret.result.userInfo;
                        Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;
                        Singleton<GlobalDataManager>.I.m_Player.addParameter = ret.result.addParameter;
                        Singleton<GlobalDataManager>.I.m_Player.guildAddParam = ret.result.guildAddParam;
                        Singleton<GlobalDataManager>.I.m_Player.guildAddQuestBonus = ret.result.guildAddQuestBonus;
                        Singleton<GlobalDataManager>.I.m_Player.stockCards = ret.result.cards;
                        Singleton<GlobalDataManager>.I.m_Player.stockWeapons = ret.result.weapons;
                        Singleton<GlobalDataManager>.I.m_Player.stockAccessories = ret.result.accessories;
                        Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
                        Singleton<GlobalDataManager>.I.m_Player.decks = ret.result.decks;
                        Singleton<GlobalDataManager>.I.m_IsResetUser = ret.result.IsResetUser;
                        Singleton<GlobalDataManager>.I.isExploreOpen = ret.result.isExploreOpen;
                        Singleton<GlobalDataManager>.I.exploreTutorial = ret.result.exploreTutorial;
                        Singleton<GlobalDataManager>.I.isEnableFollowMatch = ret.result.IsEnableFollowMatch;

                        // Same parsing as the Wcat path: cleared first, then "key:value" pairs
                        // with extra parts dropped and colon-less entries skipped.
                        Singleton<GlobalDataManager>.I.m_AppArgKeys.Clear();
                        if (ret.result.lKeys != null)
                        {
                            foreach (string s in ret.result.lKeys)
                            {
                                var set = s.Split(':');
                                if (2 > set.Length) { continue; }
                                Singleton<GlobalDataManager>.I.m_AppArgKeys.Add(set[0], set[1]);
                            }
                        }

                        SavePlayerCommonSave();

                        Singleton<UIManager>.I.CommonUI.OpenDialog(
                                    Dialog.Type.OK,
                                    Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCOUNT_LOGIN_SUCCESS),
                                    (Dialog.Result sel) =>
                                    {
                                        // インターフェイスを操作可に
                                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                        Close(true);
                                    });
                        break;
                    }

                default:
                    {
                        // Same retry or fatal-scene handling as the Wcat path, with the Google
                        // request re-sent on Yes.
                        Singleton<UIManager>.I.CommonUI.OpenDialog(
                            Dialog.Type.YesNo,
                            ret.Error,
                            (Dialog.Result sel) =>
                            {
                                if (sel == Dialog.Result.Yes)
                                {
                                    RequestRegistAuthGoogle(sendParam);
                                }
                                else
                                {
                                    if (ret.Error == App.Network.Error.ERR_REGISTER_REGION_INVALID)
                                    {
                                        Singleton<GlobalDataManager>.I.m_Account.region = 0;
                                        SaveData.SetData(SaveData.Key.Account, Singleton<GlobalDataManager>.I.m_Account);
                                        SaveData.Save();
                                    }
                                    // インターフェイスを操作可に
                                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

                                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                                }
                            });
                        break;
                    }
            }
        });
    }





	private void SavePlayerCommonSave()
	{
	}





	// スクリプト動作


	/// <summary>
	/// ボタンを操作
	/// </summary>
	void OnButton(GameObject buttonObj)
	{
		// Routing depends on the exact GameObject names in the scene; a renamed button falls
		// through the switch and does nothing.
		switch (buttonObj.name)
		{
			// メニューのボタン
			case ("Button Menu Back")://戻る
				{
					// Closing from the menu reports failure (false) to the caller.
					Close();
					break;
				}
			case ("Button Menu Wcat"):
				{
					ChangeState(State.Wcat);
					break;
				}
			case ("Button Menu Google"):
				{
					ChangeState(State.Google);
					break;
				}

			// ワクキャットのボタン
			case ("Button Wcat Back"):
				{
					ChangeState(State.Menu);
					break;
				}
			case ("Button Menu Remind"):
				{
					ChangeState(State.Remind);
					break;
				}

			case ("Button Wcat OK"):
				{
					// The region comes from the saved account, which the region-error path may
					// have reset to 0.
					RegistAuthWcatSendParam sendParam = new RegistAuthWcatSendParam();
				 			sendParam.email = m_InputWcatEmail.value;
				 			sendParam.password = m_InputWcatPassword.value;
				 			sendParam.uniqueId = NetworkNative.getUniqueDeviceId();
					sendParam.region = Singleton<GlobalDataManager>.I.m_Account.region;
				 			RequestRegistAuthWcat(sendParam);
				 			break;
				}
            // Googleのボタン
            case ("Button Google Android Back"):
                {
                    ChangeState(State.Menu);
                    break;
                }

            case ("Button Google Android OK"):
                {
                    RegistAuthGoolgeSendParam sendParam = new RegistAuthGoolgeSendParam();
                    // The device account list is fetched again and matched by the popup's text, so
                    // the "---" placeholder or an account removed since the last panel switch
                    // gives null.
                    var account = NetworkNative.getGoogleAccounts().googleAccounts.Find(i => i.name == m_PopupListGoogle_AndroidEmail.value);

                    // A missing match sends an empty account, which the request method rejects
                    // with the username dialog.
                    sendParam.account = account == null ? string.Empty : account.name;
                    sendParam.accountKey = account == null ? string.Empty : account.key;
                    sendParam.password = m_InputGoogle_AndroidPassword.value;
                    sendParam.uniqueId = NetworkNative.getUniqueDeviceId();
					sendParam.region = Singleton<GlobalDataManager>.I.m_Account.region;
                    RequestRegistAuthGoogle(sendParam);
                    break;
                }
            case ("Button Google iOS Back"):
                {
                    ChangeState(State.Menu);
                    break;
                }

            case ("Button Google iOS OK"):
                {
                    RegistAuthGoolgeSendParam sendParam = new RegistAuthGoolgeSendParam();
                    // Unlike the Android path, the typed text is sent as-is and accountKey is left
                    // unset.
                    sendParam.account = m_InputGoogle_iOSEmail.value;
                    sendParam.password = m_InputGoogle_iOSPassword.value;
                    sendParam.uniqueId = NetworkNative.getUniqueDeviceId();
					sendParam.region = Singleton<GlobalDataManager>.I.m_Account.region;
                    RequestRegistAuthGoogle(sendParam);
                    break;
                }
		}
	}

}
