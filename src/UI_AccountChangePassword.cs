/*
 * Changes the account password through a small dialog. Open clears the three inputs, stores the
 * account type and a completion callback, and shows the panel. The change button checks the
 * lengths and the confirmation locally, then sends a Wcat or a Google request. Input is blocked
 * through FrontalCollider until the reply comes. On success a dialog is shown and then Close runs,
 * which fires the callback; Close also fires it when the user just closes the panel. Known
 * validation errors only show a message, and other errors offer a retry with the same values or a
 * move to the fatal scene.
 */
using UnityEngine;
using System;

/// <summary>
/// アカウント：パスワード変更
/// </summary>
public class UI_AccountChangePassword : MonoBehaviour
{
    // 要素:Input
    [SerializeField]
    UIInput inputOldPassword;
    [SerializeField]
    UIInput inputNewPassword;
    [SerializeField]
    UIInput inputConfirmPassword;

    // パラメータ
    UI_AccountRegister.AccountType accountType;
    /// <summary>
    /// Run on every Close, whether after a successful change or a plain close by the user.
    /// </summary>
    Action callbackComplete;

    //==============================
    // External functions
    //==============================
    /// <summary>
    /// 表示
    /// </summary>
    public void Open(UI_AccountRegister.AccountType type, Action onComplete)
    {
        // 要素の初期化
        inputOldPassword.value = string.Empty;
        inputNewPassword.value = string.Empty;
        inputConfirmPassword.value = string.Empty;
        // Decides which request subtype is sent.
        accountType = type;

        // コールバック 保存
        callbackComplete = onComplete;

        // 表示
        this.gameObject.SetActive(true);
    }
    
    /// <summary>
    /// 閉じる
    /// </summary>
    public void Close()
    {
        // 非表示
        this.gameObject.SetActive(false);

        // コールバック実行
        if (callbackComplete != null) callbackComplete();
    }
    /// <summary>
    /// ボタンイベント
    /// </summary>
    void OnButton( GameObject buttonObj )
    {
        // Matched by GameObject name, so the button names in the scene must equal these strings.
        switch ( buttonObj.name )
        {
        // 変更する
        case "ButtonChenge":
            RequestChangePassword( inputOldPassword.value, inputNewPassword.value, inputConfirmPassword.value );
            break;
        // 閉じる
        case "ButtonClose":
            Close();
            break;
        }
    }

    //==============================
    // Communication functions
    //==============================
    // サーバーへパスワード変更リクエスト送信
    private void RequestChangePassword( string oldPassword, string newPassword, string confirmPassword )
    {
        // 事前バリデーション
        if( string.IsNullOrEmpty( oldPassword ) || oldPassword.Length < 6 ||
            string.IsNullOrEmpty( newPassword ) || newPassword.Length < 6 )
        {
            // Both the old and the new password need at least 6 characters. For example, "abc12"
            // with 5 characters is rejected here before any request is sent.
            Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.REGISTER_ERR_PASSWORD_SHORTAGE ), null, false );
            return;
        }
        // The confirmation has no length check of its own, but it must equal the new password
        // exactly.
        if( string.IsNullOrEmpty( confirmPassword ) || confirmPassword.Equals(newPassword) == false )
        {
            Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.REGISTER_ERR_PASSWORD_MISMATCH ), null, false );
            return;
        }

        RegisterChangePasswordModel.RequestChangePassword requestData = null;

        // Any account type other than Wcat is sent as a Google password change.
        if( accountType == UI_AccountRegister.AccountType.Wcat )
        {
            requestData = new RegisterChangePasswordModel.RequestWcatChangePassword();
        }
        else
        {
            requestData = new RegisterChangePasswordModel.RequestGoogleChangePassword();
        }
        requestData.currentPassword = oldPassword;
        requestData.newPassword = newPassword;
        requestData.newPasswordConfirm = confirmPassword;

        // Blocks touches while the request is outstanding; the reply callback clears it before
        // handling any result.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        // サーバーへパスワード変更
        Singleton<NetworkManager>.I.Request<RegisterChangePasswordModel.RequestChangePassword, RegisterChangePasswordModel>(
            requestData.GetUrl(), requestData,
            ( ret ) =>
            {
                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

                switch( ret.Error )
                {
                case App.Network.Error.NONE: // 変更できました
                    // The panel closes, and the completion callback runs, only after the user
                    // dismisses the success dialog.
                    Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.REGISTER_COMPLETE_PASSWORD ), ( sel ) =>
                        {
                            Close();
                        }, false );
                    break;

                // Server-side validation errors show their message, and the panel stays open so
                // the user can correct the input.
                case App.Network.Error.ERR_WCAT_CHANGE_PASSWORD_NON_CURRENT_PASSWORD:
                case App.Network.Error.ERR_WCAT_CHANGE_PASSWORD_NON_NEW_PASSWORD:
                case App.Network.Error.ERR_WCAT_CHANGE_PASSWORD_NON_NEW_PASSWORD_CONFIRM:
                case App.Network.Error.ERR_WCAT_CHANGE_PASSWORD_TOO_SHORT:
                case App.Network.Error.ERR_WCAT_CHANGE_PASSWORD_DIFFERENT_NEW_PASSWORD_CONFIRM:
                case App.Network.Error.ERR_WCAT_CHANGE_PASSWORD_EQUAL_CURRENT_PASSWORD:
                case App.Network.Error.ERR_WCAT_CHANGE_PASSWORD_DIFFERENT_PASSWORD:
                    //　バリデーションの失敗なので、再リクエストは不要
                    Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, ret.Error, null );
                    break;

                default:   // 上記パターン以外の失敗
                    // Other errors ask the user. Yes re-sends the same three values, and they pass
                    // the local checks again; any other answer moves to the fatal scene.
                    Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, ( sel ) =>
                        {
                            if( sel == Dialog.Result.Yes )
                            {
                                // リトライ
                                RequestChangePassword( oldPassword, newPassword, confirmPassword );
                            }
                            else
                            {
                                // アプリ終了
                                SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
                                return;
                            }
                    });
                    break;
                }
            },
            string.Empty
        );
    }
}
