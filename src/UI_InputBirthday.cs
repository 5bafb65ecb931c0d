using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 誕生日入力画面
/// The player picks a year and month; they are sent to the server, and m_OnClose gets true once
/// they are registered, false when the player closes the screen.
/// </summary>
public class UI_InputBirthday : MonoBehaviour
{
	[SerializeField]
	private UIPopupList m_PopupListYear;
	[SerializeField]
	private UIPopupList m_PopupListMonth;

	/// <summary>
	/// 閉じたときのアクション. true when the birthday was registered.
	/// </summary>
	public Action<bool> m_OnClose;

	/// <summary>
	/// 初期化
	/// </summary>
	public void Setup()
	{
		// 今年から100年前まで
		int thisYear = DateTime.Now.Year;
		m_PopupListYear.items = new List<string>();
		for (int year = thisYear; year > thisYear - 100; year--)
		{
			m_PopupListYear.items.Add(year.ToString());
		}
		m_PopupListYear.value = thisYear.ToString();
		m_PopupListMonth.items = new List<string>();
		for (int month = 1; month <= 12; month++)
		{
			m_PopupListMonth.items.Add(month.ToString());
		}
		m_PopupListMonth.value = "1";
	}

	/// <summary>
	/// ボタンイベント
	/// </summary>
	void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
		case "Button OK":
			RequestBirthday(int.Parse(m_PopupListYear.value), int.Parse(m_PopupListMonth.value));
			break;
		case "Button Close":
			Close(false);
			break;
		}
	}

	private void Close(bool isRegister)
	{
		if (m_OnClose != null)
		{
			var onClose = m_OnClose;
			m_OnClose = null;
			onClose(isRegister);
		}
	}

	/// <summary>
	/// 誕生日登録
	/// </summary>
	private void RequestBirthday(int year, int month)
	{
		UserBirthdaySendParam param = new UserBirthdaySendParam();
		param.year = year;
		param.month = month;
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<UserBirthdaySendParam, UserBirthdayModel>(UserBirthdayModel.URL, param, (UserBirthdayModel ret) =>
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			if (ret.Error != App.Network.Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
				return;
			}
			Singleton<GlobalDataManager>.I.m_Player.info = ret.result;
			Close(true);
		});
	}
}
