/*
 * Shows the guild's quest bonuses as rows and previews how a QuestBonus skill would change one of
 * them. Update rewrites each row from m_GuildAddQuestBonus every frame, with percentages for four
 * rows and a plus-signed number for love, then lines up the current and preview labels. PreviewOn
 * resets the rows in the base class, then fills the matching row's preview or tints its value for
 * a learned skill.
 */
using UnityEngine;

public class UI_GuildSkillTreeMenuSkillWindow : UI_GuildSkillTreeMenuWindowBase
{
    /// <summary>
    /// Row indices into parameters, so the list must follow this order.
    /// </summary>
    private enum ParameterType
    {
        Bp = 0,
        Soul,
        Money,
        Exp,
        Love,
        Max
    }

    void Start()
    {
    }

    /// <summary>
    /// Only text is rewritten each frame, so a colour set by PreviewOn for a learned skill stays
    /// until the next reset.
    /// </summary>
    void Update()
    {
        // 常に最新のパラメータに更新
        string noSkillMessage = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HUD_NOSKILL);

        parameters[(int)ParameterType.Bp].currentValue.text     = m_GuildAddQuestBonus.bp.ToString()  + "%";
        parameters[(int)ParameterType.Soul].currentValue.text   = m_GuildAddQuestBonus.soul.ToString() + "%";
        parameters[(int)ParameterType.Money].currentValue.text  = m_GuildAddQuestBonus.money.ToString() + "%";
        parameters[(int)ParameterType.Exp].currentValue.text    = m_GuildAddQuestBonus.exp.ToString() + "%";
        // Love is shown as '+N' with no percent sign, e.g. love 3 shows '+3'.
        parameters[(int)ParameterType.Love].currentValue.text   = "+"  + m_GuildAddQuestBonus.love.ToString() ;

        UpdatePosition();
    }

    /// <summary>
    /// A row with preview text moves its current value left by the preview label's width; with no
    /// text the value returns to x=0.
    /// </summary>
    void UpdatePosition()
    {
        foreach (UI_GuildSkillTreeMenuParameter data in parameters)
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
    /// Returns after the reset when the skill is null, is not a QuestBonus, or maps to no row;
    /// effectType is cast straight to Refer.QuestBonusType.
    /// </summary>
    public override void PreviewOn(UI_GuildSkillTreeItem item)
    {
        base.PreviewOn(item);

        if(item.m_Skill == null)
        {
            return;
        }

        if (item.m_Skill.type != (int)GuildSkillTreeListModel.Skill.TypeIndex.QuestBonus)
        {
            return;
        }

        var questBonusType = (Refer.QuestBonusType)(item.m_Skill.effectType);

        //UI_GuildSkillTreeMenuParameterで管理されていないなら何もしない
        var param = GetParameter(questBonusType);
        if(param == null)
        {
            return;
        }

        //習得済みならプレビューを表示しない
        if (item.m_Skill.learnStatus == (int)GuildSkillTreeListModel.Skill.LearnStatusIndex.Learned)
        {
            // A learned skill gets the preview colour on its current value and no arrow text.
            param.currentValue.color = param.addValue.color;
            return;
        }


        // The preview value is the current bonus plus baseVal; e.g. money 20 and baseVal 10 give
        // '30%', and love 2 and baseVal 1 give '+3'.
        param.addValue.gameObject.SetActive(true);

        //プレビューが発動中
        string arrow = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SOULBOARD_RIGHT_ARROW);
        switch (questBonusType)
        {
            case Refer.QuestBonusType.Bp:
                param.addValue.text = " " + arrow + " " + (m_GuildAddQuestBonus.bp + item.m_Skill.baseVal).ToString() + "%";
                break;

            case Refer.QuestBonusType.Soul:
                param.addValue.text = " " + arrow + " " + (m_GuildAddQuestBonus.soul + item.m_Skill.baseVal).ToString() + "%";
                break;

            case Refer.QuestBonusType.Money:
                param.addValue.text = " " + arrow + " " + (m_GuildAddQuestBonus.money + item.m_Skill.baseVal).ToString() + "%";
                break;

            case Refer.QuestBonusType.Exp:
                param.addValue.text = " " + arrow + " " + (m_GuildAddQuestBonus.exp + item.m_Skill.baseVal).ToString() + "%";
                break;

            case Refer.QuestBonusType.Love:
                param.addValue.text = " " + arrow + " +" + (m_GuildAddQuestBonus.love + item.m_Skill.baseVal).ToString();
                break;
        }

        // Repositions at once instead of waiting for the next Update.
        UpdatePosition();
    }

    /// <summary>
    /// All five bonus types have a row; any other value returns null.
    /// </summary>
    UI_GuildSkillTreeMenuParameter GetParameter(Refer.QuestBonusType questBonusType)
    {
        switch (questBonusType)
        {
            case Refer.QuestBonusType.Bp:
                return parameters[(int)ParameterType.Bp];

            case Refer.QuestBonusType.Soul:
                return parameters[(int)ParameterType.Soul];

            case Refer.QuestBonusType.Money:
                return parameters[(int)ParameterType.Money];

            case Refer.QuestBonusType.Exp:
                return parameters[(int)ParameterType.Exp];

            case Refer.QuestBonusType.Love:
                return parameters[(int)ParameterType.Love];

            default:
                return null;
        }
    }

    public override void PreviewOff()
    {
        base.PreviewOff();
    }
}
