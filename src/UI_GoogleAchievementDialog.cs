using UnityEngine;
using System;

/// <summary>
/// 実績を見るためのサインイン確認
/// Asks whether to sign in to see the achievements: Sign In calls onSignIn, Cancel calls
/// onCancel.
/// </summary>
public class UI_GoogleAchievementDialog : MonoBehaviour
{
	private Action m_OnSignIn;
	private Action m_OnCancel;

	public void Open(Action onSignIn, Action onCancel)
	{
		m_OnSignIn = onSignIn;
		m_OnCancel = onCancel;
		gameObject.SetActive(true);
	}

	void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
		case "Button SignIn":
			if (m_OnSignIn != null) m_OnSignIn();
			break;
		case "Button Cancel":
			if (m_OnCancel != null) m_OnCancel();
			break;
		}
	}
}
