using UnityEngine;
using System;

/// <summary>
/// ユーザー名を入力する画面
/// Shown on the area map to a player who has no name yet. The name is sent to the server; on
/// success the player info of the reply is kept and m_OnClose runs.
/// </summary>
public class UI_InputUserName : MonoBehaviour
{
	// 名前入力
	[SerializeField]
	private UIInput m_InputName;

	/// <summary>
	/// 名前の登録が終わったときのアクション
	/// </summary>
	public Action m_OnClose;

	void Start()
	{
		m_InputName.value = string.Empty;
	}

	/// <summary>
	/// ボタンイベント
	/// </summary>
	void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
		// 決定
		case "Button OK":
			RequestSetName(m_InputName.value);
			break;
		}
	}

	/// <summary>
	/// 名前の登録
	/// </summary>
	private void RequestSetName(string name)
	{
		if (string.IsNullOrEmpty(name.Trim()))
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCOUNT_LOGIN_FAIL_USERNAME), null, false);
			return;
		}

		UserSetNameSendParam param = new UserSetNameSendParam();
		param.name = name;

		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<UserSetNameSendParam, UserSetNameModel>(UserSetNameModel.URL, param, (UserSetNameModel ret) =>
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			if (ret.Error != App.Network.Error.None)
			{
				// 入力し直し
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
				return;
			}
			Singleton<GlobalDataManager>.I.m_Player.info = ret.result;
			if (m_OnClose != null)
			{
				m_OnClose();
			}
		});
	}
}
