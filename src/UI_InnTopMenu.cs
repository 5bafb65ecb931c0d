using UnityEngine;
using System;

/// <summary>
/// 酒場のトップメニュー
/// The deck-edit and weapon-shop buttons, each under a pivot that the inn slides in and out;
/// presses go to m_OnButton.
/// </summary>
public class UI_InnTopMenu : MonoBehaviour
{
	public UIButton ButtonDeckEdit;
	public UIButton ButtonWeapon;
	public GameObject PivotButtonDeckEdit;
	public GameObject PivotButtonWeapon;

	public Action<GameObject> m_OnButton;

	/// <summary>
	/// 初期化: the buttons stand at their places and can be pressed.
	/// </summary>
	public void Setup()
	{
		PivotButtonDeckEdit.transform.localPosition = Vector3.zero;
		PivotButtonWeapon.transform.localPosition = Vector3.zero;
		ButtonDeckEdit.isEnabled = true;
		ButtonWeapon.isEnabled = true;
	}

	void OnButton(GameObject buttonObj)
	{
		if (m_OnButton != null)
		{
			m_OnButton(buttonObj);
		}
	}
}
