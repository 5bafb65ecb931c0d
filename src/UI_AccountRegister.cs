/*
 * Links the current player to an account through three panels, menu, game account form and Google
 * form, of which ChangeState keeps exactly one active and resets the form it opens. OnButton
 * dispatches on the clicked object's name, builds the send parameters from the form and passes
 * them to a request method. Each request method checks the input on the client first, then blocks
 * touches while the request runs. OnCreateAccount handles both replies the same way, and its retry
 * path runs the whole request method again with the same parameters.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// アカウント登録画面
/// Opened from the options. Links the current player to a game account (email, password and
/// secret question) or to a Google account, and opens the password and secret question changes.
/// </summary>
public class UI_AccountRegister : MonoBehaviour
{
	/// <summary>
	/// アカウントの種類
	/// </summary>
	public enum AccountType
	{
		/// <summary>
		/// Passed to the password change screen to choose which kind of account's password it
		/// changes.
		/// </summary>
		Wcat,
		Google,
	}

	/// <summary>
	/// Each value selects which panel ChangeState activates.
	/// </summary>
	public enum State
	{
		Menu,
		Wcat,
		Google,
	}

	// インスペクタ
	[SerializeField] GameObject m_PlaceMenu;
	[SerializeField] GameObject m_PlaceWcat;
	[SerializeField] GameObject m_PlaceGoogle;

	// App認証アカウント
	[SerializeField] UIInput m_InputWcatEmail;
	[SerializeField] UIInput m_InputWcatPassword;
	[SerializeField] UIInput m_InputWcatConfirmPassword;
	[SerializeField] UIPopupList m_PopupListWcatSecretQuestion;
	[SerializeField] UIInput m_InputWcatSecretAnswer;

	// Google認証アカウント
	[SerializeField] UIPopupList m_PopupListGoogleEmail;
	[SerializeField] UIInput m_InputGooglePassword;

	// 変更画面
	[SerializeField] UI_AccountChangePassword m_ChangePassword;
	[SerializeField] UI_AccountChangeQuestion m_ChangeQuestion;

	/// <summary>
	/// 初期化処理
	/// </summary>
	void Start()
	{
		// Both change screens start hidden; the menu buttons open them over this screen.
		m_ChangePassword.gameObject.SetActive(false);
		m_ChangeQuestion.gameObject.SetActive(false);
		ChangeState(State.Menu);
	}

	/// <summary>
	/// 画面を閉じる
	/// </summary>
	public void Close()
	{
		// Destroys the whole screen; the opener gets no callback.
		UnityEngine.Object.Destroy(this.gameObject);
	}

	/// <summary>
	/// 状態の変更
	/// </summary>
	void ChangeState(State state)
	{
		m_PlaceMenu.SetActive(state == State.Menu);
		m_PlaceWcat.SetActive(state == State.Wcat);
		m_PlaceGoogle.SetActive(state == State.Google);

		switch (state)
		{
		case State.Wcat:
			// The form starts empty on each entry, so nothing typed before survives leaving it.
			m_InputWcatEmail.value = string.Empty;
			m_InputWcatPassword.value = string.Empty;
			m_InputWcatConfirmPassword.value = string.Empty;
			m_InputWcatSecretAnswer.value = string.Empty;
			// 秘密の質問
			m_PopupListWcatSecretQuestion.items.Clear();
			m_PopupListWcatSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SECRET_Q_1));
			m_PopupListWcatSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SECRET_Q_2));
			m_PopupListWcatSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SECRET_Q_3));
			m_PopupListWcatSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SECRET_Q_4));
			m_PopupListWcatSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SECRET_Q_5));
			m_PopupListWcatSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SECRET_Q_6));
			m_PopupListWcatSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SECRET_Q_7));
			break;
		case State.Google:
			// 端末のGoogleアカウント. Accounts without a name are left out; "---" when none is left.
			var googles = (from a in NetworkNative.getGoogleAccounts().googleAccounts where !string.IsNullOrEmpty(a.name) select a.name).ToList();
			// Rebuilt from the device on each entry, so the list follows accounts added or removed
			// meanwhile.
			m_PopupListGoogleEmail.items = googles;
			// Example: device accounts named "" and "a@x" give the list ["a@x"] and the value
			// "a@x"; with no named account the value is "---".
			m_PopupListGoogleEmail.value = googles.FirstOrDefault() ?? "---";
			m_InputGooglePassword.value = string.Empty;
			break;
		}
	}

	/// <summary>
	/// ボタンを操作
	/// </summary>
	void OnButton(GameObject buttonObj)
	{
		// Names that match no case fall through and do nothing.
		switch (buttonObj.name)
		{
		// メニューのボタン
		case "Button Menu Back":
			Close();
			break;
		case "Button Menu Wcat":
			ChangeState(State.Wcat);
			break;
		case "Button Menu Google":
			ChangeState(State.Google);
			break;
		case "Button Menu Wcat Password":
			// One change screen serves both account types, chosen by its first argument.
			m_ChangePassword.Open(AccountType.Wcat, null);
			break;
		case "Button Menu Google Password":
			m_ChangePassword.Open(AccountType.Google, null);
			break;
		case "Button Menu Question":
			m_ChangeQuestion.Open(null);
			break;

		// App認証アカウントのボタン
		case "Button Wcat Back":
			ChangeState(State.Menu);
			break;
		case "Button Wcat OK":
			{
				RegistCreateWcatAccountSendParam sendParam = new RegistCreateWcatAccountSendParam();
				sendParam.email = m_InputWcatEmail.value;
				sendParam.password = m_InputWcatPassword.value;
				sendParam.confirmPassword = m_InputWcatConfirmPassword.value;
				// 1から始まる質問番号. A value not in the list gives 0, which the check rejects.
				sendParam.secretQuestionType = m_PopupListWcatSecretQuestion.items.IndexOf(m_PopupListWcatSecretQuestion.value) + 1;
				sendParam.secretQuestionAnswer = m_InputWcatSecretAnswer.value;
				RequestCreateWcat(sendParam);
			}
			break;

		// Googleのボタン
		case "Button Google Back":
			ChangeState(State.Menu);
			break;
		case "Button Google OK":
			{
				RegistCreateGoogleAccountSendParam sendParam = new RegistCreateGoogleAccountSendParam();
				// The device accounts are read again and matched by name to get the key; with no
				// match, as for "---", name and key are sent empty and RequestCreateGoogle stops
				// at its first check.
				var account = NetworkNative.getGoogleAccounts().googleAccounts.Find(i => i.name == m_PopupListGoogleEmail.value);
				sendParam.account = account == null ? string.Empty : account.name;
				sendParam.accountKey = account == null ? string.Empty : account.key;
				sendParam.password = m_InputGooglePassword.value;
				RequestCreateGoogle(sendParam);
			}
			break;
		}
	}

	//==============================
	// Communication functions
	//==============================
	/// <summary>
	/// App認証アカウントの作成
	/// </summary>
	void RequestCreateWcat(RegistCreateWcatAccountSendParam sendParam)
	{
		// 事前バリデーション
		if (string.IsNullOrEmpty(sendParam.email) || sendParam.email.Contains(" "))
		{
			// Only emptiness and spaces are checked here, so "a b@x" stops while any other form is
			// left to the server; the checks run in this order and the first failure shows its
			// message and returns.
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.REGISTER_ERR_MAIL_INVALID), null, false);
			return;
		}
		if (string.IsNullOrEmpty(sendParam.password) || sendParam.password.Length < 6)
		{
			// Example: a five-character password such as "abc12" stops here; six characters pass.
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.REGISTER_ERR_PASSWORD_SHORTAGE), null, false);
			return;
		}
		if (sendParam.confirmPassword.Equals(sendParam.password) == false)
		{
			// An ordinal, case-sensitive comparison: "Abc123" and "abc123" count as a mismatch.
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.REGISTER_ERR_PASSWORD_MISMATCH), null, false);
			return;
		}
		if (sendParam.secretQuestionType < 1)
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.REGISTER_ERR_QUESTION_TYPE_INVALID), null, false);
			return;
		}
		if (string.IsNullOrEmpty(sendParam.secretQuestionAnswer))
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.REGISTER_ERR_QUESTION_INVALID), null, false);
			return;
		}

		// インターフェイスを操作不可に
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		// The reply carries the player info that OnCreateAccount keeps on success.
		Singleton<NetworkManager>.I.Request<RegistCreateWcatAccountSendParam, RegistCreateWcatAccountModel>(RegistCreateWcatAccountModel.URL, sendParam, (RegistCreateWcatAccountModel ret) =>
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			// The retry reruns this method with the same parameters, so the checks run again and
			// touches are blocked again.
			OnCreateAccount(ret.Error, ret.result, () => RequestCreateWcat(sendParam));
		});
	}

	/// <summary>
	/// Google認証アカウントの作成
	/// </summary>
	void RequestCreateGoogle(RegistCreateGoogleAccountSendParam sendParam)
	{
		// "---" is the placeholder of an empty account list.
		if (string.IsNullOrEmpty(sendParam.account) || sendParam.account == "---")
		{
			// Also reached when the player confirms with the "---" shown for a device without
			// named accounts.
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCOUNT_LOGIN_FAIL_USERNAME), null, false);
			return;
		}
		if (string.IsNullOrEmpty(sendParam.password))
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCOUNT_LOGIN_FAIL_PASSWORD), null, false);
			return;
		}

		// インターフェイスを操作不可に
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		Singleton<NetworkManager>.I.Request<RegistCreateGoogleAccountSendParam, RegistCreateGoogleAccountModel>(RegistCreateGoogleAccountModel.URL, sendParam, (RegistCreateGoogleAccountModel ret) =>
		{
			// Cleared before the result is handled, so the dialogs OnCreateAccount opens can be
			// answered.
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			OnCreateAccount(ret.Error, ret.result, () => RequestCreateGoogle(sendParam));
		});
	}

	/// <summary>
	/// アカウント作成の結果
	/// On success the player info of the reply is kept and the screen returns to the menu. Input
	/// errors leave the form open; any other error offers a retry, and No leaves for the fatal scene.
	/// </summary>
	void OnCreateAccount(App.Network.Error error, UserInfoModel.Param userInfo, Action retry)
	{
		// Three outcomes: success, an input error the player must correct, or any other error,
		// which may be retried.
		switch (error)
		{
		case App.Network.Error.ERR_OK:
			// The reply's player info replaces the kept one before the completion dialog opens.
			Singleton<GlobalDataManager>.I.m_Player.info = userInfo;
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.REGISTER_COMPLETE_ACCOUNT), (sel) =>
			{
				// The menu returns only once the player closes the dialog.
				ChangeState(State.Menu);
			}, false);
			break;

		// バリデーションの失敗なので、再リクエストは不要
		case App.Network.Error.ERR_REGISTER_GOOGLE_VALIDATION_FALSE:
		case App.Network.Error.ERR_REGISTER_GOOGLE_STATUS_BANNED:
		case App.Network.Error.ERR_REGISTER_GOOGLE_INVALID_PASSWORD:
		case App.Network.Error.ERR_WCAT_ACCOUNT_NOT_INPUT_EMAIL:
		case App.Network.Error.ERR_WCAT_ACCOUNT_NOT_INPUT_PASSWORD:
		case App.Network.Error.ERR_WCAT_CHANGE_PASSWORD_TOO_SHORT:
		case App.Network.Error.ERR_WCAT_CHANGE_PASSWORD_DIFFERENT_NEW_PASSWORD_CONFIRM:
		case App.Network.Error.ERR_WCAT_CHANGE_SECRET_QUESTION_NOT_SELECTED:
		case App.Network.Error.ERR_WCAT_CHANGE_SECRET_QUESTION_NOT_INPUTED_SECRET_ANSWER:
		case App.Network.Error.ERR_WCAT_CHANGE_SECRET_QUESTION_TOO_LONG:
			// The form keeps what was typed, so the player can correct it and press OK again.
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, error, null);
			break;

		default:
			// Yes resends through retry with the same input; any other answer leaves for the fatal
			// scene.
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, error, (sel) =>
			{
				if (sel == Dialog.Result.Yes)
				{
					// リトライ
					retry();
				}
				else
				{
					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				}
			});
			break;
		}
	}
}
