/*
 * Button with a settable label; OnButton runs the action given to Init, and does nothing when none
 * was given.
 */
using System;
using UnityEngine;

public class UI_ButtonLanguage : MonoBehaviour
{
	[SerializeField]
	private UILabel m_text;
	private Action m_OnButton;

	public void Init(Action OnButton = null)
	{
		m_OnButton = OnButton;
	}

	public void SetText(string text)
	{
		m_text.text = text;
	}

	public void OnButton()
	{
		if (m_OnButton != null)
		{
			m_OnButton();
		}
	}
}
