/*
 * Replaces the base balloon's body text with the message's system text.
 */
using App.Network;
using UnityEngine;

public class UI_BoardSystemMessageBalloon : UI_BoardTextBalloon {
    protected override void SetupInfoImpl(BoardMessageModel.Param boardMessageModel) {
        m_MessageTextField.text = boardMessageModel.systemMessage;
    }
}
