using UnityEngine;
using System;

/// <summary>
/// おすすめ画面: アカウント登録のすすめ
/// Suggests linking the player to an account; Register opens the account screen, Later only closes.
/// </summary>
public class UI_AdvancedRecommend : MonoBehaviour
{
	private Action m_OnClose;

	public void Open(Action onClose)
	{
		m_OnClose = onClose;
		gameObject.SetActive(true);
	}

	private void Close()
	{
		gameObject.SetActive(false);
		if (m_OnClose != null)
		{
			var onClose = m_OnClose;
			m_OnClose = null;
			onClose();
		}
	}

	void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
		case "Button Register":
			{
				GameObject originObj = Instantiate(Resources.Load("UI/Prefabs/UI_AccountRegister")) as GameObject;
				originObj.transform.parent = this.transform.parent;
				originObj.transform.localScale = Vector3.one;
				originObj.transform.localPosition = Vector3.zero;
				Close();
			}
			break;
		case "Button Later":
			Close();
			break;
		}
	}
}
