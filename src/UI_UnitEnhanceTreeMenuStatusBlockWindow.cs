/*
 * Shows the unit card's resistance value for each status ailment and previews skills that raise
 * one of them. PreviewOn resets the rows through the base, then tints the target row green if the
 * skill is learned, or shows the raised value next to it.
 */
using UnityEngine;


public class UI_UnitEnhanceTreeMenuStatusBlockWindow : UI_UnitEnhanceTreeMenuWindowBase 
{
	/// <summary>
	/// The order must match the parameters list and effectType minus one, so Flame is 1 and Sleep
	/// is 7.
	/// </summary>
	enum ParameterType
	{
		Flame,
		Slow,
		Shock,
		Poison,
		Dark,
		Freeze,
		Sleep,
		Max,
	}

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		parameters[(int)ParameterType.Flame].currentValue.text = unit.Card.flameBlock.ToString();
		parameters[(int)ParameterType.Slow].currentValue.text = unit.Card.slowBlock.ToString();
		parameters[(int)ParameterType.Shock].currentValue.text = unit.Card.shockBlock.ToString();
		parameters[(int)ParameterType.Poison].currentValue.text = unit.Card.poisonBlock.ToString();
		parameters[(int)ParameterType.Dark].currentValue.text = unit.Card.darkBlock.ToString();
		parameters[(int)ParameterType.Freeze].currentValue.text = unit.Card.freezeBlock.ToString();
		parameters[(int)ParameterType.Sleep].currentValue.text = unit.Card.sleepBlock.ToString();
	}

	public override void PreviewOn(UI_UnitEnhanceTreeItem item)
	{
		base.PreviewOn(item);

		// effectType is 1-based. Values outside 1 to 7 throw ArgumentOutOfRangeException from the
		// list.
		var parameter = parameters[item.m_Skill.effectType - 1];

		if(item.m_Skill.learnStatus == 2)
		{
			// learn済み
			parameter.currentValue.color = new Color(0.5f, 1, 0.5f, 1);
		}
		else
		{
			// 開放プレビュー
			parameter.addValue.gameObject.SetActive(true);
			switch((ParameterType)(item.m_Skill.effectType - 1))
			{
			case ParameterType.Flame:
				// Shows the current value plus the skill's base value. Example: flameBlock 10 and
				// baseVal 5 show " > 15".
				parameter.addValue.text = " > " + ((int)unit.Card.flameBlock + item.m_Skill.baseVal).ToString();
				break;
			case ParameterType.Slow:
				parameter.addValue.text = " > " + ((int)unit.Card.slowBlock + item.m_Skill.baseVal).ToString();
				break;
			case ParameterType.Shock:
				parameter.addValue.text = " > " + ((int)unit.Card.shockBlock + item.m_Skill.baseVal).ToString();
				break;
			case ParameterType.Poison:
				parameter.addValue.text = " > " + ((int)unit.Card.poisonBlock + item.m_Skill.baseVal).ToString();
				break;
			case ParameterType.Dark:
				parameter.addValue.text = " > " + ((int)unit.Card.darkBlock + item.m_Skill.baseVal).ToString();
				break;
			case ParameterType.Freeze:
				parameter.addValue.text = " > " + ((int)unit.Card.freezeBlock + item.m_Skill.baseVal).ToString();
				break;
			case ParameterType.Sleep:
				parameter.addValue.text = " > " + ((int)unit.Card.sleepBlock + item.m_Skill.baseVal).ToString();
				break;
			}

			// Shifts the current value left by the add label's width, so both labels fit in the
			// row.
			parameter.currentValue.transform.localPosition = new Vector3(-parameter.addValue.width, 0.0f, 0.0f);
		}
	}

	public override void PreviewOff()
	{
		base.PreviewOff();
	}
}
