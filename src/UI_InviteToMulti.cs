/*
 * Shows a multiplayer invite panel whose link, notice text, share message and Twitter visibility
 * all come from the current lobby in CoopManager.I.RoomInfo. Open caches those values, lays out
 * the share buttons and stretches the background to fit the notice before it shows the menu. The
 * LINE and Twitter handlers fill the link into the share message and post it. Before posting they
 * clear CoopManager.I.IsEnableButtonTap, so further share taps are refused until Close sets it
 * back to true and runs the caller's callback. The copy handler posts the same text to the
 * clipboard and reports success or failure in an OK dialog.
 */
using System;
using UnityEngine;

// マルチプレイページへの招待UI
public class UI_InviteToMulti : UIController {
    [SerializeField]
    private GameObject m_MenuBase;
    [SerializeField]
    private UISprite m_BgSprite;
    [SerializeField]
    private UILabel m_DetailLabel;
    [SerializeField]
    private UIButton m_lineButton;
    [SerializeField]
    private UIButton m_twitterButton;
    [SerializeField]
    private UIButton m_urlCopyButton;

    /// <summary>
    /// Caller's callback from Open. Close invokes it after hiding the menu, and skips it when it is
    /// null.
    /// </summary>
    private Action m_OnClose;
    private string m_linkUrl;
    private string m_detailInfo;
    /// <summary>
    /// Used as the string.Format pattern in GetMessage, so the link appears only where this text
    /// has a {0} placeholder.
    /// </summary>
    private string m_snsMessage;
    /// <summary>
    /// True only when the lobby's openTwitter is exactly 1. Any other value hides the Twitter
    /// button.
    /// </summary>
    private bool m_isValidTwitterButton;

    private SNS.SNSPostClipboard m_SnsClip = new SNS.SNSPostClipboard();
    private SNS.SNSPostLine m_SnsLine = new SNS.SNSPostLine();
    private SNS.SNSPostTwitter m_SnsTwitter = new SNS.SNSPostTwitter();

    private void Awake()
    {
    }

    // 開く
    public void Open(Action onClose)
    {
        this.m_OnClose = onClose;

        // The menu stays hidden while texts, button layout and background size are changed, and is
        // shown only at the end of Open.
        this.m_MenuBase.SetActive(false);

        // ルーム情報から招待リンクを受け取る
        this.m_linkUrl = CoopManager.I.RoomInfo.userLobby.inviteLink;
        // Lobby texts mark line breaks with <BR>, which is converted here into newlines for the
        // label and for the shared message.
        this.m_detailInfo = CoopManager.I.RoomInfo.userLobby.notice.Replace("<BR>", "\n");
        this.m_snsMessage = CoopManager.I.RoomInfo.userLobby.message.Replace("<BR>", "\n");
        this.m_isValidTwitterButton = CoopManager.I.RoomInfo.userLobby.openTwitter == 1 ? true : false;
        this.SetupSnsButton();
        this.m_DetailLabel.text = this.m_detailInfo;

        // 詳細文章の長さに応じて、サイズを伸ばす
        int sizeY = this.m_BgSprite.height;
        // Adds the extra height the label needs for the notice to the sprite's current height, so
        // a longer notice gives a taller background.
        sizeY += this.m_DetailLabel.CalculateOffsetToFit(this.m_detailInfo);
        this.m_BgSprite.height = sizeY;

        this.m_MenuBase.SetActive(true);
    }

    // 閉じる
    public void Close()
    {
        this.m_MenuBase.SetActive(false);
        // Re-allows the share taps that the LINE and Twitter handlers disabled before posting.
        CoopManager.I.IsEnableButtonTap = true;

        if (this.m_OnClose != null) {
            this.m_OnClose();
        }
    }

    // SNSボタンの初期化
    private void SetupSnsButton()
    {
        if (this.m_isValidTwitterButton) {
            // 全部表示
            this.m_twitterButton.gameObject.SetActive(true);
            this.m_lineButton.gameObject.SetActive(true);
            this.m_urlCopyButton.gameObject.SetActive(true);
            // Twitterの配置は中央
            var pos0 = this.m_twitterButton.transform.localPosition;
            // Only x is rewritten, and y and z keep their prefab values. With three buttons
            // visible they sit at -190, 0 and 190.
            pos0.x = 0.0f;
            this.m_twitterButton.transform.localPosition = pos0;
            // Lineの配置は左
            var pos1 = this.m_lineButton.transform.localPosition;
            pos1.x = -190.0f;
            this.m_lineButton.transform.localPosition = pos1;
            // URLコピーの配置は右
            var pos2 = this.m_urlCopyButton.transform.localPosition;
            pos2.x = 190.0f;
            this.m_urlCopyButton.transform.localPosition = pos2;
        } else {
            // Twitterは非表示、のこり表示
            this.m_twitterButton.gameObject.SetActive(false);
            this.m_lineButton.gameObject.SetActive(true);
            this.m_urlCopyButton.gameObject.SetActive(true);
            // Lineの配置は左
            var pos1 = this.m_lineButton.transform.localPosition;
            // With Twitter hidden, the remaining two buttons are spaced symmetrically at -128 and
            // 128.
            pos1.x = -128.0f;
            this.m_lineButton.transform.localPosition = pos1;
            // URLコピーの配置は右
            var pos2 = this.m_urlCopyButton.transform.localPosition;
            pos2.x = 128.0f;
            this.m_urlCopyButton.transform.localPosition = pos2;
        }
    }

    // 文章取得
    private string GetMessage()
    {
        // The link replaces {0} in the lobby message. A brace in the message that is not a valid
        // placeholder makes string.Format throw FormatException.
        string message = string.Format(m_snsMessage, m_linkUrl);
        return message;
    }

    // Lineボタン
    private void OnButtonLine(GameObject buttonObj)
    {
        // Refuses the tap when no CoopManager exists or when a share has already cleared the tap
        // flag.
        if (!this.CheckSNSButtonEnable()) {
            return;
        }

        if (this.m_SnsLine.IsEnabled())
        {
            // Blocks any further LINE or Twitter share until Close resets the flag.
            CoopManager.I.IsEnableButtonTap = false;
            // No success callback is passed, so only a failure reported by the poster shows the
            // cannot-open-app dialog.
            this.m_SnsLine.Post(this.GetMessage(), null, 
                (string retMsg) => {
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_NOT_OPEN_APP), null);
                    
                });
        }
        else
        {
            // When the LINE poster reports itself unavailable, the same dialog is shown and the
            // tap flag is left as it was.
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_NOT_OPEN_APP), null);
        }
    }

    // Twitterボタン
    private void OnButtonTwitter(GameObject buttonObj)
    {
        if (!this.CheckSNSButtonEnable()) {
            return;
        }

        if (this.m_SnsTwitter.IsEnabled())
        {
            CoopManager.I.IsEnableButtonTap = false;
            this.m_SnsTwitter.Post(this.GetMessage(), null, 
                (string retMsg) => {
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_NOT_OPEN_APP), null);
                    
                });
        }
        else
        {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_NOT_OPEN_APP), null);
        }
    }

    // 招待URLコピーボタンボタン   
    private void OnButtonCopy(GameObject buttonObj)
    {
        // Unlike the SNS buttons, copy is not gated by CheckSNSButtonEnable and never changes the
        // tap flag.
        if (this.m_SnsClip.IsEnabled())
        {
            this.m_SnsClip.Post(this.GetMessage(), 
                () => {
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_COMPLETE_COPY), null);
                },
                (string retMsg) => {
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_NOT_COPY), null);
                }
            );
        }
        else
        {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_NOT_COPY), null);
        }
    }

    private void OnButtonBack(GameObject buttonObj)
    {
        this.Close();
    }

    // SNS投稿ボタンが有効か判定する
    private bool CheckSNSButtonEnable()
    {
        // Returns false before CoopManager.I is read whenever IsValid reports no manager.
        if (!CoopManager.IsValid()) {
            return false;
        }

        return CoopManager.I.IsEnableButtonTap;
    }
}
