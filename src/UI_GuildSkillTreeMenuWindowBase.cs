/*
 * Base for the menu's windows: it holds the guild data that UI_GuildSkillTreeMenu.UpdateGuildData
 * pushes in and the list of stat rows. It also defines preview start and stop, and both reset
 * every row before a subclass adds its own preview.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_GuildSkillTreeMenuWindowBase : MonoBehaviour
{
    public GuildInfoModel.Param m_GuildBaseInfo = null;
    public UI_GuildSkillTreeMenu parentMenu = null;

    public List<UI_GuildSkillTreeMenuParameter> parameters = new List<UI_GuildSkillTreeMenuParameter>();

    /// <summary>
    /// Both start as new instances, so subclass Update methods have objects to read before
    /// UpdateGuildData assigns the player's values.
    /// </summary>
    public UserStatusModel.GuildAddParam        m_GuildAddParam = new UserStatusModel.GuildAddParam();
    public UserStatusModel.GuildAddQuestBonus  m_GuildAddQuestBonus = new UserStatusModel.GuildAddQuestBonus();

	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}

    /// <summary>
    /// すべてのプレビュー状態を解除
    /// </summary>
    protected void PreviewReset()
    {
        // Each row goes back to a white, shown current value at x=0 and an empty, hidden preview
        // label; subclasses read that empty text as no preview when positioning labels.
        foreach(UI_GuildSkillTreeMenuParameter data in parameters)
        {
            data.currentValue.color = Color.white;
            data.currentValue.transform.localPosition = Vector3.zero;
            data.currentValue.gameObject.SetActive(true);

            data.addValue.text = string.Empty;
            data.addValue.gameObject.SetActive(false);
        }
    }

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
    /// プレビュー開始
    /// </summary>
    public virtual void PreviewOn(UI_GuildSkillTreeItem item)
    {
        // Subclasses call this first, so each preview starts from clean rows.
        PreviewReset();
    }

    /// <summary>
    /// プレビュー停止
    /// </summary>
    public virtual void PreviewOff()
    {
        PreviewReset();
    }



    // ドラッグされている間呼ばれる
	void OnDrag( UIButtonDragMessage msg ) 
	{
	}
}
