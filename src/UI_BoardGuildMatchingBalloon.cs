/*
 * Fills the balloon used for guild-matching and two-player co-op recruit messages from a board
 * message. SetupInfoImpl is an override, so it runs through the base balloon's setup. It sets
 * three description labels and a difficulty display, then picks an arrow and enables joining only
 * when someone else sent the message.
 */
using UnityEngine;
using Message;
using App.Network;

public class UI_BoardGuildMatchingBalloon : UI_BoardTextBalloon
{
	[SerializeField]
	private UILabel
		m_QuestTopLabel;
	[SerializeField]
	private UILabel
		m_QuestTypeLabel;
	[SerializeField]
	private UILabel
		m_QuestTitleLabel;
	[SerializeField]
	private UI_DifficultInfo
		m_DifficultInfo;
	[SerializeField]
	private GameObject
		m_ArrowOther;
	[SerializeField]
	private GameObject
		m_ArrowMe;
	[SerializeField]
	private UIButton
		m_ButtonJoin;

	protected override void SetupInfoImpl(BoardMessageModel.Param boardMessageModel)
	{
		m_QuestTopLabel.text = boardMessageModel.description1;
		m_QuestTypeLabel.text = boardMessageModel.description2;
		m_QuestTitleLabel.text = boardMessageModel.description3;

		switch ((BoardMessageModel.MessageType)boardMessageModel.type)
		{
		case BoardMessageModel.MessageType.GuildMatching:
			int difficulty = boardMessageModel.questData.difficulty;
			m_DifficultInfo.SetDifficulty(difficulty);
			Vector3 defaultPos = m_DifficultInfo.transform.localPosition;
			Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(m_DifficultInfo.transform);
			float width = bounds.max.x - bounds.min.x;
			float moveX = width / 2;
			// The widget moves left by half its measured width less 15 units. For example, a width
			// of 100 gives moveX 50 and a shift of 35 to the left. The shift is subtracted from
			// the current position, not from defaultPos.
			m_DifficultInfo.transform.localPosition -= new Vector3(moveX - 15, 0, 0);
			break;

		case BoardMessageModel.MessageType.TwoPlayCoopMatching:
			// Co-op recruit messages get difficulty 0 and keep the widget where it is.
			m_DifficultInfo.SetDifficulty(0);
			break;
		}

		// フォーカス切替
		bool isMe = boardMessageModel.IsMe;
		// Exactly one arrow is active: the "me" arrow for the sender's own message, the "other"
		// arrow otherwise.
		m_ArrowOther.SetActive(isMe == false);
		m_ArrowMe.SetActive(isMe);

		// 参加ボタンの使用可否
		m_ButtonJoin.isEnabled = (isMe == false);
	}
}
