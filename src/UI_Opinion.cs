/*
 * Feedback form. The send button escapes the typed text for JSON and posts it to the server while
 * input is blocked. Success shows a dialog that closes the form and clears the text. An
 * empty-message error only shows a dialog and leaves the form open; any other error offers a retry
 * or leaves for the fatal scene.
 */
using System;
using App.Network;

/// <summary>
/// 運営への要望送信画面
/// </summary>
public class UI_Opinion : UnityEngine.MonoBehaviour
{
	#region SerializeField

	[UnityEngine.SerializeField]
	private UIInput m_MessageInput;		// 送信メッセージ入力欄

	#endregion

	#region パブリックメソッド

	/// <summary>
	/// Open
	/// </summary>
	public void Open()
	{
		gameObject.SetActive(true);
	}


	/// <summary>
	/// Close
	/// </summary>
	public void Close()
	{
		gameObject.SetActive(false);
	}

	#endregion
	#region ボタン

	/// <summary>
	/// ボタンを押した時の処理
	/// </summary>
	private void OnButton(UnityEngine.GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
			case "ButtonClose":
				Close();
				break;

			case "ButtonSend":
				{
					// 日本語入力中であれば日本語入力を確定する
					m_MessageInput.GetComponent<UIInputWcatValidation>().OnSubmit();
					// The text is escaped once here; a retry reuses this value, so it is not
					// escaped again.
					var message = JsonEscape.escape(m_MessageInput.value);
					RequestOpinionPost(message);
				}
				break;
		}
	}

	/// <summary>
	/// 要望を送信するリクエストを行います
	/// </summary>
	private void RequestOpinionPost(string message)
	{
		var request = new OpinionPostModel.Request();
		request.msg = message;
		// Blocks input until the response arrives; the block is released before any dialog opens.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<OpinionPostModel.Request, OpinionPostModel>(
			OpinionPostModel.Request.URL
			, request
			, (ret) =>
			{
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				switch (ret.Error)
				{
					// Success opens a dialog whose OK closes the form, and the input is cleared
					// right away rather than on OK.
					case Error.None:
						// 要望を送信しました
						Singleton<UIManager>.I.CommonUI.OpenDialog(
							Dialog.Type.OK,
							Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_OPINION_COMPLETE),
							(sel) =>
							{
								Close();
							},
							false);
						// 成功した時にテキストをクリア
						m_MessageInput.value = string.Empty;
						break;

					// エラーコードに応じて処理を変更
					case Error.ERR_OPINION_EMPTY_MSG:
						// メッセージが空欄です
						Singleton<UIManager>.I.CommonUI.OpenDialog(
							Dialog.Type.OK,
							ret.Error,
							null);
						break;

					default:
						// 通信失敗した時はメッセージ出してHomeへ行くまで通信する
						Singleton<UIManager>.I.CommonUI.OpenDialog(
							Dialog.Type.YesNo,
							ret.Error,
							(sel) =>
							{
								if (sel == Dialog.Result.Yes)
								{
									// Yes retries with the same message, so a failed send can
									// repeat until it succeeds or the player chooses No.
									RequestOpinionPost(message);
								}
								else
								{
									SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
								}
							});
						break;
				}
			}
			, string.Empty
			);
	}
	#endregion
}
