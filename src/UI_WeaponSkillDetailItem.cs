/*
 * Renders one row of the skill list from a UI_WeaponSkillDetail.Skill. Setup picks a display type
 * from the skill's Type, Desc and the no-detail flag, then SetupUI switches which of the action,
 * action-detail and auto-skill roots are active and fills the matching labels. The display type
 * also drives ItemHeight, which the parent reads to stack rows, so Setup must run before the
 * height is used.
 */
using UnityEngine;

public class UI_WeaponSkillDetailItem : MonoBehaviour
{
    [SerializeField]private GameObject actionSkillRoot;
    [SerializeField]private GameObject actionSkillDetailRoot;
    [SerializeField]private UILabel actionSkillName;
    [SerializeField]private UILabel actionSKillDesc;
    [SerializeField]private UILabel actionSkillCost;
    [SerializeField]private UISprite actionSkillDescIcon;//詳細ボタン

    [SerializeField]private GameObject autoSkillRoot;
    [SerializeField]private UILabel autoSkillName;

    [SerializeField]private UISprite spriteLineBottom = null;
    [SerializeField]private UISprite spriteLineMiddle = null;
    /// <summary>
    /// The SP cost label uses this colour when ReductRatio is above 0, colorSkillBoostMinus when
    /// below 0, and colorSkillSPNormal at exactly 0.
    /// </summary>
    private Color colorSkillSPNormal = new Color(0.47058824f, 0.32156864f, 0.22745098f);
    private Color colorSkillSPReduction = new Color(0.0f, 0.18039216f, 1.0f);
    [SerializeField] public Color colorSkillBoostMinus=new Color(1.0f,0.18039216f,0.0f);
    // スキル詳細の色
    public Color[] dispAutoSkillColors = new Color[]{
        new Color(0.4745098f, 0.32156864f, 0.21960784f, 1.0f), 
        new Color(0.8627451f, 0.039215688f, 0.039215688f, 1.0f),
        new Color(0.039215688f, 0.039215688f, 0.8627451f, 1.0f),
    };
    private UI_WeaponSkillDetail.Skill m_Skill;

    DisplayType m_DisplayType = DisplayType.None;
    private enum DisplayType
    {
        None = 0,
        ActionSkill,
        ActionSkillDetail,
        AutoSKill,
    }

    /// <summary>
    /// Only the detail layout is tall (100); every other type, including None, is 48. Example: a
    /// Type 1 skill with a description gives 100, but the same skill with forceNoDetail true gives
    /// 48.
    /// </summary>
    public int ItemHeight
    {
        get {
            int result = 0;
            switch(m_DisplayType)
            {
            case DisplayType.ActionSkillDetail:
                result = 100;
                break;
            case DisplayType.None:
            case DisplayType.ActionSkill:
            case DisplayType.AutoSKill:
                result = 48;
                break;
            }
            return result;
        }
    }

	#region LOGIC
	/// <summary>
	///  スキル情報から表示タイプを決めてUIを設定する
	/// </summary>
	/// <param name="skill">スキル情報(Type.武器スキル=1, Type.オートスキル=2)</param>
	/// <param name="forceNoDetail">詳細を表示しない</param>
    public void Setup(UI_WeaponSkillDetail.Skill skill,bool forceNoDetail = false)
    {
        m_Skill = skill;
        // Reset first so a null skill, or a Type other than 1 or 2, ends as None.
        m_DisplayType = DisplayType.None;
        if (m_Skill != null)
        {
            switch (m_Skill.Type)
            {
            case 1:
                // A missing or empty description always gives the short action layout, whatever
                // forceNoDetail says.
                if (string.IsNullOrEmpty(m_Skill.Desc) || forceNoDetail)
                {
                    m_DisplayType = DisplayType.ActionSkill;
                }else
                {
                    m_DisplayType = DisplayType.ActionSkillDetail;
                }
                    break;
            case 2:
                    m_DisplayType = DisplayType.AutoSKill;
                break;
            default:
                m_DisplayType = DisplayType.None;
                break;
            }
        }
        SetupUI();
    }

    /// <summary>
    /// Hides both the middle and bottom line sprites when they are assigned.
    /// </summary>
    public void SetBottomLine(bool isVisible)
    {
        if ((spriteLineMiddle != null))
        {
            spriteLineMiddle.gameObject.SetActive(false);
        }
        if ((spriteLineBottom != null))
        {
            spriteLineBottom.gameObject.SetActive(false);
        }
    }
    #endregion

    #region UIRESPONSE
    private void SetupUI()
    {
        // Each branch sets all three roots so nothing from an earlier Setup stays visible; None
        // also uses the auto-skill root, which is how Setup(null) shows a no-skill label.
        switch(m_DisplayType){
          case DisplayType.ActionSkill:

            if(actionSkillDetailRoot != null)
            {
                actionSkillDetailRoot.SetActive(false);
            }
            if (actionSkillRoot != null)
            {
                actionSkillRoot.SetActive(true);
            }
            if (autoSkillRoot != null)
            {
                autoSkillRoot.SetActive(false);
            }
            SetupActionSkillUI();
            break;
          case DisplayType.ActionSkillDetail:

            if (actionSkillDetailRoot != null)
            {
                actionSkillDetailRoot.SetActive(true);
            }
            if (actionSkillRoot != null)
            {
                actionSkillRoot.SetActive(true);
            }
            if (autoSkillRoot != null)
            {
                autoSkillRoot.SetActive(false);
            }
            SetupActionSkillUI();
            break;
          case DisplayType.AutoSKill:

            if (actionSkillDetailRoot != null)
            {
                actionSkillDetailRoot.SetActive(false);
            }
            if (actionSkillRoot != null)
            {
                actionSkillRoot.SetActive(false);
            }
            if (autoSkillRoot != null)
            {
                autoSkillRoot.SetActive(true);
            }
            SetupAutoSkillUI();
            break;
          default:
            if (actionSkillDetailRoot != null)
            {
                actionSkillDetailRoot.SetActive(false);
            }
            if (actionSkillRoot != null)
            {
                actionSkillRoot.SetActive(false);
            }
            if (autoSkillRoot != null)
            {
                autoSkillRoot.SetActive(true);
            }
            SetupAutoSkillUI();
            break;
        }
        SetBottomLine(false);
    }
    /// <summary>
    /// The name is written for both action types; description, detail icon and SP cost are written
    /// only for the detail type, since the short type hides the detail root.
    /// </summary>
    void SetupActionSkillUI()
    {
        if( m_DisplayType ==DisplayType.ActionSkill || m_DisplayType == DisplayType.ActionSkillDetail )
        {
            if(actionSkillName != null)
            {
                actionSkillName.text = m_Skill.Name;
            }
        }
        if( m_DisplayType == DisplayType.ActionSkillDetail )
        {
            if (actionSKillDesc != null)
            {
                actionSKillDesc.text = m_Skill.Desc;
            }
            if(actionSkillDescIcon != null)
            {
                actionSkillDescIcon.gameObject.SetActive(true);
            }
            if(actionSkillCost != null)
            {
                actionSkillCost.text = m_Skill.Sp.ToString();
                actionSkillCost.color = m_Skill.ReductRatio > 0 ? colorSkillSPReduction : (m_Skill.ReductRatio < 0 ? colorSkillBoostMinus : colorSkillSPNormal );
            }
        }
    }
    /// <summary>
    /// For a null skill or an empty name the label shows the common no-skill message from
    /// MessageManager, in colour entry 0.
    /// </summary>
    void SetupAutoSkillUI()
    {
        if (m_DisplayType == DisplayType.AutoSKill || m_DisplayType == DisplayType.None)
        {
            var nonStr = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HUD_NOSKILL);
            if (autoSkillName != null)
            {
                autoSkillName.text = m_Skill!=null && !string.IsNullOrEmpty(m_Skill.Name) ? m_Skill.Name : nonStr;
                if(m_Skill!=null && (dispAutoSkillColors.Length > m_Skill.ColorType))
                {
                    autoSkillName.color = dispAutoSkillColors[m_Skill.ColorType];
                }else
                {
                    autoSkillName.color = dispAutoSkillColors[0];
                }
            }
        }
    }
	#endregion
}
