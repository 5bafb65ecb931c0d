/*
 * Changes the account's secret question and answer. Open rebuilds the popup with seven question
 * texts and clears the answer field. The change button turns the selected text into a 1-based
 * question number and sends it with the answer after local checks. Input is blocked through
 * FrontalCollider until the reply comes. The reply handling matches the password dialog: success
 * closes after a message, known validation errors only inform, and other errors offer a retry or
 * the fatal scene.
 */
using UnityEngine;
using System;

/// <summary>
/// アカウント：秘密の質問変更
/// </summary>
public class UI_AccountChangeQuestion : MonoBehaviour
{
    // 要素:Input
    [SerializeField]
    UIPopupList popupListSecretQuestion;
    [SerializeField]
    UIInput inputSecretAnswer;

    // パラメータ
    Action callbackComplete;

    //==============================
    // External functions
    //==============================
    /// <summary>
    /// 表示
    /// </summary>
    public void Open(Action onComplete)
    {
        // 項目設定
        popupListSecretQuestion.items.Clear();
        // Cleared first so reopening the panel does not add the questions a second time.
        popupListSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SECRET_Q_1));
        popupListSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SECRET_Q_2));
        popupListSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SECRET_Q_3));
        popupListSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SECRET_Q_4));
        popupListSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SECRET_Q_5));
        popupListSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SECRET_Q_6));
        popupListSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SECRET_Q_7));

        // 要素の初期化
        inputSecretAnswer.value = string.Empty;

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
        switch ( buttonObj.name )
        {
        case "ButtonChenge":
            // The number is the item's position plus one. For example, the second question gives
            // 2, while a value not in the list gives -1 + 1 = 0, which the checks below reject.
            RequestChangeQuestion( popupListSecretQuestion.items.IndexOf( popupListSecretQuestion.value ) + 1, inputSecretAnswer.value );
            break;
        case "ButtonClose":
            Close();
            break;
        }
    }

    //==============================
    // Communication functions
    //==============================
    // サーバーへ秘密の質問・回答変更リクエスト送信
    private void RequestChangeQuestion( int type, string answer )
    {
        // 事前バリデーション
        if( type <= 0 )
        {
            // A number of zero or less means no listed question is selected.
            Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.REGISTER_ERR_QUESTION_TYPE_INVALID ), null, false );
            return;
        }
        if( string.IsNullOrEmpty( answer ) )
        {
            // An empty answer is rejected locally; a too long one is only caught by the server.
            Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.REGISTER_ERR_QUESTION_INVALID ), null, false );
            return;
        }

        RegisterChangeQuestionModel.RequestChangeQuestion requestData = new RegisterChangeQuestionModel.RequestChangeQuestion();
        requestData.secretQuestionType = type;
        requestData.secretQuestionAnswer = answer;

        // Blocks touches while waiting; the reply callback clears it before anything else.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        // サーバーへ秘密の質問変更
        Singleton<NetworkManager>.I.Request<RegisterChangeQuestionModel.RequestChangeQuestion, RegisterChangeQuestionModel>(
            RegisterChangeQuestionModel.RequestChangeQuestion.URL, requestData,
            ( ret ) =>
            {
                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

                switch( ret.Error )
                {
                case App.Network.Error.NONE: // 変更できました
                    // Closes, and so runs the completion callback, only after the success dialog
                    // is dismissed.
                    Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.REGISTER_COMPLETE_QUESTION ), ( sel ) =>
                        {
                            Close();
                        }, false );
                    break;

                // Input errors reported by the server only show their message, and the panel stays
                // open for correction.
                case App.Network.Error.ERR_WCAT_CHANGE_SECRET_QUESTION_NOT_INPUTED_SECRET_ANSWER:
                case App.Network.Error.ERR_WCAT_CHANGE_SECRET_QUESTION_NOT_SELECTED:
                case App.Network.Error.ERR_WCAT_CHANGE_SECRET_QUESTION_TOO_LONG:
                    //　バリデーションの失敗なので、再リクエストは不要
                    Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, ret.Error, null );
                    break;

                default:   // 上記パターン以外の失敗
                    // For other failures, Yes re-sends the same question number and answer; any
                    // other answer moves to the fatal scene.
                    Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, ( sel ) =>
                        {
                            if( sel == Dialog.Result.Yes )
                            {
                                // リトライ
                                RequestChangeQuestion( type, answer );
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
