/*
 * Shows a unit's stat rows (attack, hit, SP, HP, defence, combo) and previews how they would
 * change. Update rewrites each row's value every frame, tints stats that have skill bonuses, and
 * then realigns the labels. The item preview adds each unlearned skill's base value to per-stat
 * totals, and PreviewOff clears those totals. The limit-break preview either tints the rows or
 * shows the exceeded values. Two fields carry state from the preview calls into Update: one holds
 * the preview tint and the other holds the highlighted learned row.
 */
using UnityEngine;


public class UI_UnitEnhanceTreeMenuParameterWindow : UI_UnitEnhanceTreeMenuWindowBase 
{
	/// <summary>
	/// The enum order is the index into the inherited parameters list, so the rows must be set up
	/// in this same order.
	/// </summary>
	enum ParameterType
	{
		Atk,
		Hit,
		SP,
		HP,
		Def,
        Combo,
		Max,
	}

	/// <summary>
	/// Holds the running bonus for each stat across item previews. The totals only grow until
	/// PreviewOff sets them back to zero.
	/// </summary>
	int[] exceedParameters = new int[(int)ParameterType.Max];

	/// <summary>
	/// The row highlighted by a learned-skill preview. Update copies its highlight color back each
	/// frame, after its own color pass would have set it again.
	/// </summary>
	UI_UnitEnhanceTreeMenuParameter m_LearnedPreviewParam;

	/// <summary>
	/// True while the limit-break preview tints the stat rows, so Update leaves their colors alone.
	/// </summary>
	bool colorPreviewActive = false;

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		parameters[(int)ParameterType.HP].currentValue.text = unit.SkilledHP.ToString();
		parameters[(int)ParameterType.SP].currentValue.text = unit.SkilledSP.ToString();
		parameters[(int)ParameterType.Atk].currentValue.text = unit.SkilledAtk.ToString();
		parameters[(int)ParameterType.Def].currentValue.text = unit.SkilledDef.ToString();
		parameters[(int)ParameterType.Hit].currentValue.text = unit.SkilledHit.ToString();
        parameters[(int)ParameterType.Combo].currentValue.text = unit.Card.comboLevel.ToString();

		var normalColor = new Color(1.0f, 1.0f, 1.0f);
		var addColor = new Color(128.0f/255.0f, 1.0f, 1.0f);

		// Skips the bonus tint while the limit-break preview is active, so Update does not replace
		// its green every frame.
		if(!colorPreviewActive)
		{
			parameters[(int)ParameterType.HP].currentValue.color = (unit.SkillAddHP <= 0 ? normalColor : addColor);
			parameters[(int)ParameterType.SP].currentValue.color = (unit.SkillAddSP <= 0 ? normalColor : addColor);
			parameters[(int)ParameterType.Atk].currentValue.color = (unit.SkillAddAtk <= 0 ? normalColor : addColor);
			parameters[(int)ParameterType.Def].currentValue.color = (unit.SkillAddDef <= 0 ? normalColor : addColor);
			parameters[(int)ParameterType.Hit].currentValue.color = (unit.SkillAddHit <= 0 ? normalColor : addColor);
		}

		if(m_LearnedPreviewParam != null)
		{
			m_LearnedPreviewParam.currentValue.color = m_LearnedPreviewParam.addValue.color;
		}

		// Runs every frame, so any position a preview sets is recalculated here straight away.
		UpdatePosition();
	}

	void UpdatePosition()
	{
		foreach(var parameter in parameters)
		{
			// ラベル幅から算出
			if(string.IsNullOrEmpty(parameter.addValue.text))
			{
				parameter.currentValue.transform.localPosition = Vector3.zero;
			}
			else
			{
				// Moves the current value left by the width of the add label, so the two labels
				// sit side by side. Empty add text puts the label back at the origin.
				parameter.currentValue.transform.localPosition = new Vector3(-parameter.addValue.width, 0.0f, 0.0f);
			}
		}
	}

	public override void PreviewOn(UI_UnitEnhanceTreeItem item)
	{
		// This override does not call the base reset, so add labels and totals from earlier
		// previews stay until PreviewOff. A learnStatus of 2 takes the learned branch, which only
		// recolors rows.
		if(item.m_Skill.learnStatus == 2)
		{
			// learn済み
			if(item.m_Skill.type == 3)
			{
				// ここではcomboしかこない
                var combo = parameters[(int)ParameterType.Combo];
                combo.currentValue.color = combo.addValue.color;
			}
			else
			{
				if(item.m_Skill.effectType != 0)
				{
					// Only stats that GetParameter maps get highlighted. Any other effect type
					// returns null and is ignored.
					var paramType = (Refer.ParameterType)item.m_Skill.effectType;
					var target = GetParameter(paramType);
					if(target != null)
					{
						target.currentValue.color = target.addValue.color;
						m_LearnedPreviewParam = target;
					}
				}
			}
		}
		else
		{
			// 開放プレビュー
			if(item.m_Skill.type == 3)
			{
				// ここではcomboしかこない
				exceedParameters[(int)ParameterType.Combo] += item.m_Skill.baseVal;
			}
			else
			{
				// Effect types without a case here add nothing to the totals.
				switch((Refer.ParameterType)item.m_Skill.effectType)
				{
				case Refer.ParameterType.Hp:
					exceedParameters[(int)ParameterType.HP] += item.m_Skill.baseVal;
					break;
				case Refer.ParameterType.Sp:
					exceedParameters[(int)ParameterType.SP] += item.m_Skill.baseVal;
					break;
				case Refer.ParameterType.Atk:
					exceedParameters[(int)ParameterType.Atk] += item.m_Skill.baseVal;
					break;
				case Refer.ParameterType.Def:
					exceedParameters[(int)ParameterType.Def] += item.m_Skill.baseVal;
					break;
				case Refer.ParameterType.Hit:
					exceedParameters[(int)ParameterType.Hit] += item.m_Skill.baseVal;
					break;
				}
			}

            string arrowCode = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SOULBOARD_RIGHT_ARROW);

			for(int cnt = 0; cnt < (int)ParameterType.Max; ++cnt)
			{
				// Only stats with a positive total show an add label. Example: an Atk skill with
				// base 10 previewed, then one with base 5, gives a total of 15, which is passed to
				// ExceedAtk.
				if(exceedParameters[cnt] > 0)
				{
					var parameter = parameters[cnt];
					parameter.addValue.gameObject.SetActive(true);

					switch((ParameterType)cnt)
					{
					case ParameterType.Combo:
						// Combo shows the plain sum. Example: combo level 3 with a total of 2
						// shows the arrow text followed by 5.
						parameter.addValue.text = " " + arrowCode + " " + ((int)unit.Card.comboLevel + exceedParameters[cnt]).ToString();
						parameter.currentValue.transform.localPosition = new Vector3(-parameter.addValue.width, 0.0f, 0.0f);
						break;
					case ParameterType.HP:
						parameter.addValue.text = " " + arrowCode + " " + unit.ExceedHP(exceedParameters[cnt]).ToString();
						break;
					case ParameterType.SP:
						parameter.addValue.text = " " + arrowCode + " " + unit.ExceedSP(exceedParameters[cnt]).ToString();
						break;
					case ParameterType.Atk:
						parameter.addValue.text = " " + arrowCode + " " + unit.ExceedAtk(exceedParameters[cnt]).ToString();
						break;
					case ParameterType.Def:
						parameter.addValue.text = " " + arrowCode + " " + unit.ExceedDef(exceedParameters[cnt]).ToString();
						break;
					case ParameterType.Hit:
						parameter.addValue.text = " " + arrowCode + " " + unit.ExceedHit(exceedParameters[cnt]).ToString();
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Turns a shared parameter type into this window's row. Types with no case return null.
	/// </summary>
	UI_UnitEnhanceTreeMenuParameter GetParameter(Refer.ParameterType paramType)
	{
		switch(paramType)
		{
		case Refer.ParameterType.Hp:
			return parameters[(int)ParameterType.HP];
		case Refer.ParameterType.Sp:
			return parameters[(int)ParameterType.SP];
		case Refer.ParameterType.Atk:
			return parameters[(int)ParameterType.Atk];
		case Refer.ParameterType.Def:
			return parameters[(int)ParameterType.Def];
		case Refer.ParameterType.Hit:
			return parameters[(int)ParameterType.Hit];
		}
		return null;
	}

    public override void PreviewOn(int exceedNum,SkillTreeListModel.ExceedAddParam exceed)
    {
        base.PreviewOn(exceedNum, exceed);

        // From an exceedNum of 4 upward, the rows are tinted green instead of showing values. The
        // flag keeps Update from resetting the tint.
        if (exceedNum >= 4)
        {
            // Index 5 is Combo in the enum order.
            const int comboParamter = 5;
            colorPreviewActive = true;
            foreach (var parameter in parameters)
            {
                if (parameter == parameters[comboParamter]) // コンボ部分の表示は変わらない
                {
                    continue;
                }
                parameter.currentValue.color = new Color(0.5f, 1, 0.5f, 1);
            }
        }
        else
        {
            string ArrowCode = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SOULBOARD_RIGHT_ARROW);

            parameters[(int)ParameterType.HP].addValue.text = " " + ArrowCode + " " + unit.ExceedHP(exceed.hp).ToString();
            parameters[(int)ParameterType.SP].addValue.text = " " + ArrowCode + " " + unit.ExceedSP(exceed.sp).ToString();
            parameters[(int)ParameterType.Atk].addValue.text = " " + ArrowCode + " " + unit.ExceedAtk(exceed.atk).ToString();
            parameters[(int)ParameterType.Def].addValue.text = " " + ArrowCode + " " + unit.ExceedDef(exceed.def).ToString();
            parameters[(int)ParameterType.Hit].addValue.text = " " + ArrowCode + " " + unit.ExceedHit(exceed.hit).ToString();
            // Emptying the combo text keeps its add label hidden, because of the check in the loop
            // below.
            parameters[(int)ParameterType.Combo].addValue.text = string.Empty;

            foreach (var parameter in parameters)
            {
                if (string.IsNullOrEmpty(parameter.addValue.text))
                {
                    continue;
                }

                parameter.addValue.gameObject.SetActive(true);
            }
        }

        // パラーメータの位置調整
        UpdatePosition();
    }

	public override void PreviewOff()
	{
		base.PreviewOff();
		// Clearing these fields lets Update's normal bonus tint take over again.
		colorPreviewActive = false;
		m_LearnedPreviewParam = null;

		// Sets every total back to zero, so the next item preview starts counting fresh.
		for(int cnt = 0; cnt < exceedParameters.Length; ++cnt)
		{
			exceedParameters[cnt] = 0;
		}
	}
}
