using UnityEngine;
using System;

/// <summary>
/// 武器進化の結果
/// Shows the evolved weapon's name and its level, attack, defence and hit; OK calls back.
/// </summary>
public class UI_WeaponEvolutionResult : MonoBehaviour
{
	[SerializeField]
	private UILabel m_LabelName;
	[SerializeField]
	private UILabel m_LabelLevel;
	[SerializeField]
	private UILabel m_LabelAtk;
	[SerializeField]
	private UILabel m_LabelDef;
	[SerializeField]
	private UILabel m_LabelHit;

	[HideInInspector]
	public WeaponModel.Param m_WeaponAfter;

	public Action m_OnButton;

	void Start()
	{
		m_LabelName.text = m_WeaponAfter.name;
		m_LabelLevel.text = m_WeaponAfter.level.ToString();
		m_LabelAtk.text = m_WeaponAfter.atk.ToString();
		m_LabelDef.text = m_WeaponAfter.def.ToString();
		m_LabelHit.text = m_WeaponAfter.hit.ToString();
	}

	void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
		case "Button OK":
			if (m_OnButton != null) m_OnButton();
			break;
		}
	}
}
