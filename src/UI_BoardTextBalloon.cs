/*
 * Fills a chat-style balloon from a board message. Each widget is written only if it is assigned.
 * The virtual SetupInfoImpl runs last, so a subclass can override any base value.
 */
using App.Network;
using UnityEngine;

public class UI_BoardTextBalloon : MonoBehaviour {
    [SerializeField]
    protected UILabel m_LabelName;

    [SerializeField]
    protected UILabel m_LabelDate;

    [SerializeField]
    protected UISprite m_BadgeImage;

    [SerializeField]
    protected UI_FlexibleTextField m_MessageTextField;
    
    public void SetupInfo(BoardMessageModel.Param boardMessageModel) {
        if (m_LabelName != null) {
            // Shows the masked form of the author's name rather than the raw name.
            m_LabelName.text = boardMessageModel.userInfo.GetMaskedName();
        }
        if (m_LabelDate != null) {
            m_LabelDate.text = boardMessageModel.timestamp;
        }
        if (m_MessageTextField != null) {
            m_MessageTextField.text = boardMessageModel.message;
        }
        if (m_BadgeImage != null) {
            // The unread badge shows for any alreadyRead value other than 1, including 0.
            m_BadgeImage.gameObject.SetActive(boardMessageModel.alreadyRead != 1);
        }
        
        // Runs after the base fields are written, so a subclass's values replace them.
        SetupInfoImpl(boardMessageModel);
    }

    public void Clear() {
        // Unlike SetupInfo, Clear expects all four widgets to be assigned.
        m_LabelName.text = string.Empty;
        m_LabelDate.text = string.Empty;
        m_MessageTextField.text = string.Empty;
        m_BadgeImage.gameObject.SetActive(false);
    }

    protected virtual void SetupInfoImpl(BoardMessageModel.Param boardMessageModel) {    
    }
}
