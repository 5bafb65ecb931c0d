/*
 * Fills one notification row from a board message, choosing one of three sub-layouts and an icon
 * sprite by message type. CreateItem stores the message and sets it up; OnClickListItem passes the
 * stored message to the callback that UI_BoardNotify assigns. Join-request and system messages
 * leave all three sub-layouts hidden and the icon unchanged.
 */
using UnityEngine;
using Message;

public class UI_BoardNotifyListItem : MonoBehaviour 
{
	[SerializeField]
	private UISprite m_IconImage;

	[SerializeField]
	private GameObject m_MessageObject;
	[SerializeField]
	private UILabel m_MessageNameLabel;
	[SerializeField]
	private UILabel m_CommentLabel;

	[SerializeField]
	private GameObject m_GuildMatchingObject;
	[SerializeField]
	private UILabel m_GuildMatchingNameLabel;
	[SerializeField]
	private UILabel m_QuestTypeLabel;
	[SerializeField]
	private UI_DifficultInfo m_DifficultInfo;
	
	[SerializeField]
	private GameObject m_2PCoopObject;
	[SerializeField]
	private UILabel m_2PCoopNameLabel;
	[SerializeField]
	private UILabel m_2PCoopDescription1;
	[SerializeField]
	private UILabel m_2PCoopDescription2;

	public BoardMessageModel.Param m_BoardMessageModel;

	public System.Action<BoardMessageModel.Param> m_OnClickListItem;

	public void CreateItem(BoardMessageModel.Param boardMessageModel)
	{
		m_BoardMessageModel = boardMessageModel;

		SetupInfo();
	}

	private void SetupInfo()
	{
		if (m_BoardMessageModel == null)
		{
			return;
		}

		// All sub-layouts are hidden first, so at most one is active after the switch.
		m_MessageObject.SetActive(false);
		m_GuildMatchingObject.SetActive(false);
		m_2PCoopObject.SetActive(false);

		switch ((BoardMessageModel.MessageType)m_BoardMessageModel.type)
		{
		case BoardMessageModel.MessageType.Default:
			m_MessageObject.SetActive(true);

			m_IconImage.spriteName = "icn_notify_chat";
			
			m_MessageNameLabel.text = m_BoardMessageModel.userInfo.GetMaskedName();
			m_CommentLabel.text = m_BoardMessageModel.message;
			break;
		case BoardMessageModel.MessageType.RequestJoinGuild:
			break;
		case BoardMessageModel.MessageType.GuildMatching:
			m_GuildMatchingObject.SetActive(true);

			m_IconImage.spriteName = "icn_notify_coop";
			
			m_GuildMatchingNameLabel.text = m_BoardMessageModel.userInfo.GetMaskedName();
			string questType;
			// A gameType of 1 selects the two-player co-op quest text; any other value selects the
			// four-player text.
			if (m_BoardMessageModel.gameType == 1)
			{
				questType = MessageManager.I.GetMessage(Common_msg.CMN_2COOP_QUEST);
			}
			else
			{
				questType = MessageManager.I.GetMessage(Common_msg.CMN_4COOP_QUEST);
			}
			m_QuestTypeLabel.text = questType;
			int difficulty = m_BoardMessageModel.questData.difficulty;
			m_DifficultInfo.SetDifficulty(difficulty);
			break;
		case BoardMessageModel.MessageType.TwoPlayCoopMatching:
			m_2PCoopObject.SetActive(true);
			
			m_2PCoopNameLabel.text = m_BoardMessageModel.userInfo.GetMaskedName();
			m_2PCoopDescription1.text = m_BoardMessageModel.description1;
			m_2PCoopDescription2.text = m_BoardMessageModel.description2;
			// Epic wins over event, which wins over the default co-op icon, when several flags are
			// above zero.
			if (m_BoardMessageModel.questData.epicFlag > 0)
			{
				m_IconImage.spriteName = "icn_notify_epic";
			}
			else if (m_BoardMessageModel.questData.eventFlag > 0)
			{
				m_IconImage.spriteName = "icn_notify_event";
			}
			else
			{
				m_IconImage.spriteName = "icn_notify_coop";
			}

			// This type always resets the difficulty display to 0.
			m_DifficultInfo.SetDifficulty(0);
			break;
		case BoardMessageModel.MessageType.SystemMessage:
			break;
		}
	}

	public void OnClickListItem()
	{
		if (m_OnClickListItem != null)
		{
			m_OnClickListItem(m_BoardMessageModel);
		}
	}

	private void OnDestroy()
	{
	}
}
