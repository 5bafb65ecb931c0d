/*
 * Shows a quest's before-talk or after-talk story event as a list row, reusing the quest row's
 * badge and tween logic, and reports taps with the talk name.
 */
using UnityEngine;

public class UI_QuestListTalkItem : UI_QuestListItem
{

	private System.Action<UI_QuestListTalkItem, string>		m_OnButton		= null;
	private string	m_TalkName;

	public string TalkName{ get{ return m_TalkName; } }
	public bool IsNew { get { return m_IsNew; } set { m_IsNew = value; } }

	void OnEnable()
	{
		NewAnimation();
	}

	/// <summary>
	/// The row counts as new when the matching read flag is 0; any type other than BeforeTalk or
	/// AfterTalk leaves the name and talk empty and the row not new.
	/// </summary>
	public void Open(QuestModel.Param quest, string questCode, ItemType type, System.Action<UI_QuestListTalkItem, string> onButton = null)
	{
		m_Quest			= quest;
		m_QuestCode		= questCode;
		m_OnButton		= onButton;

		m_ButtonBG.collider.enabled	= m_ButtonBG.isEnabled = m_OnButton != null;

		m_ItemType				= type;
		m_LabelQuestCode.text	= m_QuestCode;

		if( type == ItemType.BeforeTalk )
		{
			m_LabelName.text	= quest.beforeTalkEventNameTitle;
			m_TalkName			= quest.beforeTalkEventName;
			m_IsNew				= quest.beforeRead == 0;
		}
		else if( type == ItemType.AfterTalk )
		{
			m_LabelName.text	= quest.afterTalkEventNameTitle;
			m_TalkName			= quest.afterTalkEventName;
			m_IsNew				= quest.afterRead == 0;
		}
		else
		{
			m_LabelName.text	= string.Empty;
			m_TalkName			= string.Empty;
			m_IsNew				= false;
		}

		var	isClear			= false;
		m_SpriteNewBG.gameObject.SetActive(m_IsNew);
		m_SpriteClearBG.gameObject.SetActive(isClear);
		m_SpriteGateway.gameObject.SetActive( false );

		NewAnimation();
	}

	/// <summary>
	/// Left empty so view-mode switches leave talk rows unchanged.
	/// </summary>
	public override void ChangeViewMode(ViewMode mode)
	{
	}

	void OnButton( GameObject buttonObj )
	{
		if (m_OnButton != null)
		{
			m_OnButton(this, m_TalkName);
		}
	}
}
