/*
 * Shows an enhanced weapon's values before and after, and reports the player's choice through a
 * bool callback. The caller must set m_WeaponBefore, m_WeaponAfter and m_OnButton before Start
 * runs. Start copies the values into the labels once, so later changes to the fields do not reach
 * the labels.
 */
using UnityEngine;
using System;

/// <summary>
/// 武器強化の結果
/// Shows the weapon's name and its level, attack, defence and hit before and after the
/// enhancement. Continue reports true (enhance more), Close false.
/// </summary>
public class UI_WeaponEnhanceResult : MonoBehaviour
{
	[SerializeField]
	private UILabel m_LabelName;
	[SerializeField]
	private UILabel m_LabelLevelBefore;
	[SerializeField]
	private UILabel m_LabelLevelAfter;
	[SerializeField]
	private UILabel m_LabelAtkBefore;
	[SerializeField]
	private UILabel m_LabelAtkAfter;
	[SerializeField]
	private UILabel m_LabelDefBefore;
	[SerializeField]
	private UILabel m_LabelDefAfter;
	[SerializeField]
	private UILabel m_LabelHitBefore;
	[SerializeField]
	private UILabel m_LabelHitAfter;

	[HideInInspector]
	public WeaponModel.Param m_WeaponBefore;
	[HideInInspector]
	public WeaponModel.Param m_WeaponAfter;

	public Action<bool> m_OnButton;

	void Start()
	{
		// The name comes only from the after value.
		m_LabelName.text = m_WeaponAfter.name;
		m_LabelLevelBefore.text = m_WeaponBefore.level.ToString();
		m_LabelLevelAfter.text = m_WeaponAfter.level.ToString();
		m_LabelAtkBefore.text = m_WeaponBefore.atk.ToString();
		m_LabelAtkAfter.text = m_WeaponAfter.atk.ToString();
		m_LabelDefBefore.text = m_WeaponBefore.def.ToString();
		m_LabelDefAfter.text = m_WeaponAfter.def.ToString();
		m_LabelHitBefore.text = m_WeaponBefore.hit.ToString();
		m_LabelHitAfter.text = m_WeaponAfter.hit.ToString();
	}

	void OnButton(GameObject buttonObj)
	{
		// With no callback assigned, a press does nothing. Nothing here hides or destroys the
		// screen, so that is left to the callback.
		switch (buttonObj.name)
		{
		case "Button Continue":
			if (m_OnButton != null) m_OnButton(true);
			break;
		case "Button Close":
			if (m_OnButton != null) m_OnButton(false);
			break;
		}
	}
}
