/*
 * Shows one hosted game session as a row. Open stores the HostData and the click handler, then
 * fills the name, player-count and comment labels. A button press passes the row itself to the
 * handler, so the handler can read m_Session from it.
 */
using UnityEngine;
using System;

/// <summary>
/// UI session list item.
/// </summary>
public class UI_SessionListItem : MonoBehaviour {
	#region SerializeField
	[SerializeField]
	UIButtonMessage m_Button;
	
	[SerializeField]
	UILabel m_TextGameName;
	
	[SerializeField]
	UILabel m_TextMemberNum;
	
	[SerializeField]
	UILabel m_TextComment;
	#endregion

	public HostData m_Session;

	Action<UI_SessionListItem> m_OnClick;
	
	public void Open( GameObject target, int index, HostData session, Action<UI_SessionListItem> onClick ) {
		m_Session  = session;
		m_OnClick  = onClick;
		
		m_TextGameName.text = m_Session.gameName;
		// For example, 3 connected players out of a limit of 8 shows "3/8".
		m_TextMemberNum.text = string.Format("{0}/{1}", m_Session.connectedPlayers, m_Session.playerLimit);
		m_TextComment.text = m_Session.comment;
	}

	#region UIEvent
	public void OnButton( GameObject buttonObj ) {
		// Open must have run first, because it is what stores this handler.
		m_OnClick( this );
	}
	#endregion
}
