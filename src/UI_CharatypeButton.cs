using UnityEngine;
using System;

/// <summary>
/// キャラタイプ(種族)ボタン
/// Shows a tribe's short name; a press reports the button to the callback.
/// </summary>
public class UI_CharatypeButton : MonoBehaviour
{
	[SerializeField]
	private UILabel m_Label;

	private Action<UI_CharatypeButton> m_OnClick;

	/// <summary>
	/// 表示している名前
	/// </summary>
	public string text { get { return m_Label.text; } }

	public void Setup(string text, Action<UI_CharatypeButton> onClick)
	{
		m_Label.text = text;
		m_OnClick = onClick;
	}

	void OnButton(GameObject buttonObj)
	{
		if (m_OnClick != null)
		{
			m_OnClick(this);
		}
	}
}
