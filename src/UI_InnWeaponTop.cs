using UnityEngine;
using System;

/// <summary>
/// 酒場の武器トップメニュー
/// The weapon enhance and evolution buttons; presses go to m_OnButton.
/// </summary>
public class UI_InnWeaponTop : MonoBehaviour
{
	public UIButton ButtonEnhance;
	public UIButton ButtonEvolution;

	public Action<GameObject> m_OnButton;

	/// <summary>
	/// 初期化: both buttons can be pressed.
	/// </summary>
	public void Setup()
	{
		ButtonEnhance.isEnabled = true;
		ButtonEvolution.isEnabled = true;
	}

	void OnButton(GameObject buttonObj)
	{
		if (m_OnButton != null)
		{
			m_OnButton(buttonObj);
		}
	}
}
