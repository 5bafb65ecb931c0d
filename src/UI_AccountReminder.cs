/*
 * Resets a forgotten password. Open fills the secret question popup and clears the text fields. OK
 * reads the form and checks the email, question and new password on the client, then sends them
 * with touches blocked. On success a completion dialog opens and closing it calls the callback
 * from Open; a server error shows its dialog and leaves the form as typed. Back calls the callback
 * directly.
 */
using UnityEngine;
using System;

/// <summary>
/// アカウント：パスワードを忘れた場合
/// The player gives the account's email, secret question and answer and a new password; the
/// server checks the answer and sets the password. The back button calls back.
/// </summary>
public class UI_AccountReminder : MonoBehaviour
{
	[SerializeField]
	UIInput m_InputEmail;
	[SerializeField]
	UIPopupList m_PopupListSecretQuestion;
	[SerializeField]
	UIInput m_InputSecretAnswer;
	[SerializeField]
	UIInput m_InputNewPassword;

	Action m_OnClose;

	/// <summary>
	/// 表示
	/// </summary>
	public void Open(Action onClose)
	{
		m_OnClose = onClose;
		// Cleared first so that opening the screen again does not list the seven questions twice.
		m_PopupListSecretQuestion.items.Clear();
		m_PopupListSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SECRET_Q_1));
		m_PopupListSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SECRET_Q_2));
		m_PopupListSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SECRET_Q_3));
		m_PopupListSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SECRET_Q_4));
		m_PopupListSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SECRET_Q_5));
		m_PopupListSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SECRET_Q_6));
		m_PopupListSecretQuestion.items.Add(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SECRET_Q_7));
		m_InputEmail.value = string.Empty;
		m_InputSecretAnswer.value = string.Empty;
		m_InputNewPassword.value = string.Empty;
	}

	/// <summary>
	/// ボタンイベント
	/// </summary>
	void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
		case "Button Remind Back":
			if (m_OnClose != null) m_OnClose();
			break;
		case "Button Remind OK":
			{
				RegistReminderWcatSendParam sendParam = new RegistReminderWcatSendParam();
				sendParam.email = m_InputEmail.value;
				// Questions are numbered from 1 in popup order, and a value not in the list gives
				// 0, which the check rejects; example: the second question is sent as 2.
				sendParam.secretQuestionType = m_PopupListSecretQuestion.items.IndexOf(m_PopupListSecretQuestion.value) + 1;
				sendParam.secretQuestionAnswer = m_InputSecretAnswer.value;
				sendParam.newPassword = m_InputNewPassword.value;
				RequestReminder(sendParam);
			}
			break;
		}
	}

	/// <summary>
	/// パスワード再設定リクエスト
	/// </summary>
	void RequestReminder(RegistReminderWcatSendParam sendParam)
	{
		if (string.IsNullOrEmpty(sendParam.email) || sendParam.email.Contains(" "))
		{
			// The checks run in this order and the first failure shows its message and returns;
			// only emptiness and spaces are checked in the email, and the answer is sent as typed.
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.REGISTER_ERR_MAIL_INVALID), null, false);
			return;
		}
		if (sendParam.secretQuestionType < 1)
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.REGISTER_ERR_QUESTION_TYPE_INVALID), null, false);
			return;
		}
		if (string.IsNullOrEmpty(sendParam.newPassword) || sendParam.newPassword.Length < 6)
		{
			// Same six-character minimum as registration: "abc12" stops here.
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.REGISTER_ERR_PASSWORD_SHORTAGE), null, false);
			return;
		}

		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<RegistReminderWcatSendParam, RegisterChangePasswordModel>(RegistReminderWcatSendParam.URL, sendParam, (RegisterChangePasswordModel ret) =>
		{
			// Cleared before the error check, so touches come back whatever the reply.
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			if (ret.Error != App.Network.Error.None)
			{
				// No retry is offered; the form stays filled, so pressing OK again resends it.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
				return;
			}
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.REGISTER_COMPLETE_PASSWORD), (sel) =>
			{
				// The callback runs only after the completion dialog is closed, and not at all on
				// error.
				if (m_OnClose != null) m_OnClose();
			}, false);
		});
	}
}
