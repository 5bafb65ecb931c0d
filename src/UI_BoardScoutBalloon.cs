/*
 * Fills the guild scout balloon: it always enables the join button and puts the message text into
 * the flexible button text field. The no and guild-detail buttons are not touched here.
 */
using UnityEngine;
using Message;

public class UI_BoardScoutBalloon : UI_BoardTextBalloon
{
	[SerializeField]
	private UIButton
		m_ButtonJoin;
	[SerializeField]
	private UIButton
		m_ButtonNo;
	[SerializeField]
	private UIButton
		m_ButtonGuildDetails;

	[SerializeField]
	private UI_FlexibleButtonTextField m_ButtonTextField;

	protected override void SetupInfoImpl(BoardMessageModel.Param boardMessageModel)
	{
		// ギルドスカウトは必ず表示
		m_ButtonJoin.isEnabled = true;

		m_ButtonTextField.text = boardMessageModel.message;
	}
}
