/*
 * Shows the guild's stat percentages as rows and previews how a ParameterUp skill would change one
 * of them. Update rewrites every row each frame from m_GuildAddParam, colours positive values
 * blue, and shifts each current value left when its row has preview text. PreviewOn resets the
 * rows through the base class. It then writes the new total into the matching row's preview label,
 * or for a learned skill tints the current value, which Update applies again each frame through
 * m_LearnedPreviewParam.
 */
using UnityEngine;

public class UI_GuildSkillTreeMenuParameterWindow : UI_GuildSkillTreeMenuWindowBase
{
    /// <summary>
    /// Row indices into parameters, so the list must be filled in this order.
    /// </summary>
    private enum ParameterType
    {
        Atk = 0,
        Hit,
        SP,
        HP,
        Def,
        Max
    }

    /// <summary>
    /// Row tinted for an already learned skill, kept so Update can restore its colour after the
    /// blue/white pass.
    /// </summary>
    private UI_GuildSkillTreeMenuParameter m_LearnedPreviewParam;

	void Start ()
    {
    }

    /// <summary>
    /// Colour rule: blue (128/255, 1, 1) for any value above 0, white otherwise; e.g. hp 0 shows
    /// '0%' in white and hp 5 shows '5%' in blue.
    /// </summary>
    void Update()
    {
        // 常に最新のパラメータに更新
        parameters[(int)ParameterType.HP].currentValue.text     = m_GuildAddParam.hp.ToString()  + "%";
        parameters[(int)ParameterType.SP].currentValue.text     = m_GuildAddParam.sp.ToString()  + "%";
        parameters[(int)ParameterType.Atk].currentValue.text    = m_GuildAddParam.atk.ToString() + "%";
        parameters[(int)ParameterType.Def].currentValue.text    = m_GuildAddParam.def.ToString() + "%";
        parameters[(int)ParameterType.Hit].currentValue.text    = m_GuildAddParam.hit.ToString() + "%";

        Color whiteColor  = new Color(1.0f, 1.0f, 1.0f);
        Color blueColor   = new Color(128.0f/255.0f, 1.0f, 1.0f);

        parameters[(int)ParameterType.HP].currentValue.color    = ( m_GuildAddParam.hp  >0 ) ? blueColor : whiteColor;
        parameters[(int)ParameterType.SP].currentValue.color    = ( m_GuildAddParam.sp  >0 ) ? blueColor : whiteColor;
        parameters[(int)ParameterType.Atk].currentValue.color   = ( m_GuildAddParam.atk >0 ) ? blueColor : whiteColor;
        parameters[(int)ParameterType.Def].currentValue.color   = ( m_GuildAddParam.def >0 ) ? blueColor : whiteColor;
        parameters[(int)ParameterType.Hit].currentValue.color   = ( m_GuildAddParam.hit >0 ) ? blueColor : whiteColor;

        if (m_LearnedPreviewParam != null)
        {
            m_LearnedPreviewParam.currentValue.color = m_LearnedPreviewParam.addValue.color;
        }

        UpdatePosition();
    }

    /// <summary>
    /// A row with preview text moves its current value left by the preview label's width, so an
    /// 80-wide preview puts the value at x=-80; an empty preview puts it back at 0.
    /// </summary>
    void UpdatePosition()
    {
        foreach(UI_GuildSkillTreeMenuParameter data in parameters)
        {
            if (string.IsNullOrEmpty(data.addValue.text) == true)
            {
                //プレビューが発動中でない
                data.currentValue.transform.localPosition = Vector3.zero;
            }
            else
            {
                //プレビューが発動中
                data.currentValue.transform.localPosition = new Vector3(-data.addValue.width, 0f, 0f);
            }
        }
    }

    /// <summary>
    /// m_LearnedPreviewParam is cleared first so a previous tint does not carry over. Nothing is
    /// shown when the skill's effect is Unknown, its type is not ParameterUp, or its effect has no
    /// row here.
    /// </summary>
    public override void PreviewOn(UI_GuildSkillTreeItem item)
    {
        base.PreviewOn(item);
        m_LearnedPreviewParam = null;

        //受け取るスキルが不正なら何もしない
        if (item.m_Skill.effectType == (int)Refer.ParameterType.Unknown)
        {
            return;
        }

        if (item.m_Skill.type != (int)GuildSkillTreeListModel.Skill.TypeIndex.ParameterUp)
        {
            return;
        }

        var paramType = (Refer.ParameterType)item.m_Skill.effectType;

        //UI_GuildSkillTreeMenuParameterで管理されていないなら何もしない
        var param = GetParameter(paramType);
        if (param == null)
        {
            return;
        }

        //習得済みならプレビューを表示しない
        if (item.m_Skill.learnStatus == (int)GuildSkillTreeListModel.Skill.LearnStatusIndex.Learned)
        {
            // The current value takes the preview label's colour instead, and the row is
            // remembered so Update keeps that colour.
            param.currentValue.color = param.addValue.color;
            m_LearnedPreviewParam = param;
            return;
        }


        // The preview shows the total after learning, the current value plus the skill's baseVal;
        // e.g. hp 10 and baseVal 5 give the arrow text followed by '15%'.
        param.addValue.gameObject.SetActive(true);
        string arrow = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SOULBOARD_RIGHT_ARROW);

        //プレビューが発動中
        switch (paramType)
        {
            case Refer.ParameterType.Hp:
                param.addValue.text = " " + arrow + " " + (m_GuildAddParam.hp + item.m_Skill.baseVal).ToString() + "%";
                break;

            case Refer.ParameterType.Sp:
                param.addValue.text = " " + arrow + " " + (m_GuildAddParam.sp + item.m_Skill.baseVal).ToString() + "%";
                break;

            case Refer.ParameterType.Atk:
                param.addValue.text = " " + arrow + " " + (m_GuildAddParam.atk + item.m_Skill.baseVal).ToString() + "%";
                break;

            case Refer.ParameterType.Def:
                param.addValue.text = " " + arrow + " " + (m_GuildAddParam.def + item.m_Skill.baseVal).ToString() + "%";
                break;

            case Refer.ParameterType.Hit:
                param.addValue.text = " " + arrow + " " + (m_GuildAddParam.hit + item.m_Skill.baseVal).ToString() + "%";
                break;

            case Refer.ParameterType.Agi:
                param.addValue.text = " " + arrow + " " + (m_GuildAddParam.agi + item.m_Skill.baseVal).ToString() + "%";
                break;
        }
    }

    /// <summary>
    /// Maps the shared Refer.ParameterType to this window's row; a type without a row returns null,
    /// which PreviewOn treats as nothing to show.
    /// </summary>
    UI_GuildSkillTreeMenuParameter GetParameter(Refer.ParameterType paramType)
    {
        switch (paramType)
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

            default:
                return null;
        }
    }

    /// <summary>
    /// Clearing m_LearnedPreviewParam stops Update from re-tinting that row.
    /// </summary>
    public override void PreviewOff()
    {
        base.PreviewOff();
        m_LearnedPreviewParam = null;
    }
}
