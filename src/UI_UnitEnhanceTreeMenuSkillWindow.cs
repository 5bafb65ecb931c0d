/*
 * Lists the unit's leader, action and passive skill names, and previews skills that would be
 * learned or unlocked. Update writes every row's name each frame and uses the no-skill message for
 * empty names. PreviewOn picks a row by skill type, then either tints it green when the skill is
 * learned, or shows the new skill name beside or in place of the current one.
 */
using UnityEngine;


public class UI_UnitEnhanceTreeMenuSkillWindow : UI_UnitEnhanceTreeMenuWindowBase 
{
	enum ParameterType
	{
		LeaderSkill,
		ActionSkill1,
		ActionSkill2,
		PassiveSkill1,
		PassiveSkill2,
		PassiveSkill3,
		Max,
	}

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{

        string msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HUD_NOSKILL);
        // The leader skill name comes from cardDetail. The other names come from unit.Card.
        parameters[(int)ParameterType.LeaderSkill].currentValue.text = !string.IsNullOrEmpty(cardDetail.lsName) ? cardDetail.lsName : msg;
        parameters[(int)ParameterType.ActionSkill1].currentValue.text = !string.IsNullOrEmpty(unit.Card.asName1) ? unit.Card.asName1 : msg;
        parameters[(int)ParameterType.ActionSkill2].currentValue.text = !string.IsNullOrEmpty(unit.Card.asName2) ? unit.Card.asName2 : msg;
        parameters[(int)ParameterType.PassiveSkill1].currentValue.text = !string.IsNullOrEmpty(unit.Card.ps1Name) ? unit.Card.ps1Name : msg;
        parameters[(int)ParameterType.PassiveSkill2].currentValue.text = !string.IsNullOrEmpty(unit.Card.ps2Name) ? unit.Card.ps2Name : msg;
        parameters[(int)ParameterType.PassiveSkill3].currentValue.text = !string.IsNullOrEmpty(unit.Card.ps3Name) ? unit.Card.ps3Name : msg;
	}

	public override void PreviewOn(UI_UnitEnhanceTreeItem item)
	{
		// Returns before any row is touched. This override never calls the base reset.
		if(item.m_Skill == null)
		{
			return;
		}

		if(item.m_Skill.type == 4)
		{
			var types = new ParameterType[]
			{
				ParameterType.PassiveSkill1,
				ParameterType.PassiveSkill2,
				ParameterType.PassiveSkill3,
			};

			// An effectType of 1 to 3 selects a passive row. For example, 2 selects PassiveSkill2.
			// Other values throw IndexOutOfRangeException.
			var type = types[item.m_Skill.effectType - 1];
			var parameter = parameters[(int)type];

			if(item.m_Skill.learnStatus == 2)
			{
				parameter.currentValue.color = new Color(0.5f, 1, 0.5f, 1);
			}
			else
			{
				parameter.addValue.gameObject.SetActive(true);
				parameter.addValue.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SOULBOARD_RIGHT_ARROW) + item.m_Skill.effectTypeName;
                // Sizing the label to its text first makes the width read on the next line match
                // the new text.
                parameter.addValue.MakePixelPerfect();
                parameter.currentValue.transform.localPosition = new Vector3(-(float)(parameter.addValue.width), 0.0f, 0.0f);

            }
		}
        else if (item.m_Skill.type == 5)
        {
            // Type 5 only ever previews the second action skill.
            var type = ParameterType.ActionSkill2;

            var parameter = parameters[(int)type];
            if (item.m_Skill.learnStatus == 2)
            {
                parameter.currentValue.color = new Color(0.5f, 1, 0.5f, 1);
            }
            else
            {
                parameter.addValue.gameObject.SetActive(true);
                parameter.addValue.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SOULBOARD_RIGHT_ARROW) + item.m_Skill.effectTypeName;
                parameter.addValue.MakePixelPerfect();
                parameter.currentValue.transform.localPosition = new Vector3(-(float)(parameter.addValue.width), 0.0f, 0.0f);
            }
        }
        else if (item.m_Skill.type == 6)
        {
            var type = ParameterType.LeaderSkill;

            var parameter = parameters[(int)type];

            if (item.m_Skill.learnStatus == 2)
            {
                parameter.currentValue.color = new Color(0.5f, 1, 0.5f, 1);
            }
            else
            {
                // For the leader skill, the current name is hidden and the new name is shown
                // alone, with no arrow or offset.
                parameter.currentValue.gameObject.SetActive(false);
                parameter.addValue.gameObject.SetActive(true);
                parameter.addValue.text = item.m_Skill.effectTypeName;
            }
        }
    }

	public override void PreviewOff()
	{
		base.PreviewOff();
	}
}
