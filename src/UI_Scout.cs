/*
 * A dialog that sends a scout message to another player. Setup fills the labels and the default
 * message, Open stores the target player and guild from a board message and scales the background
 * in, and the OK button sends the request. A shared front collider blocks input while the request
 * is pending, and on success m_OnClose receives true once.
 */
using UnityEngine;
using System;

public class UI_Scout : MonoBehaviour
{
  [SerializeField]
  private UILabel m_Label = null;
  [SerializeField]
  private UILabel m_Description = null;
  [SerializeField]
  private UIInput m_InputMessage = null;
  [SerializeField]
  private UISprite m_SpriteBg = null;

  private int m_PlayerId;
  private int m_GuildId;

  public Action<bool> m_OnClose;


  // Use this for initialization
  public void
  Setup()
  {
    m_Label.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CHAT_SCOUT_LABEL);
    m_Description.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CHAT_SCOUT_TEXT);
    m_InputMessage.value = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CHAT_SCOUT_MESSAGE);
  }

  public void
  Open(BoardMessageModel.Param board, Action onComplete = null)
  {
    m_PlayerId = board.userInfo.id;
    m_GuildId = board.userStatus.guildId;

    // ScaleFrom grows the background from zero to its current local scale over 0.3 s, then calls
    // onComplete.
    iTween.ScaleFrom(m_SpriteBg.gameObject, iTween.Hash(
      "scale", Vector3.zero,
      "isLocal", true,
      "time", 0.3f,
      "delay", 0f,
      "oncomplete", (Action)(() =>
      {
        if (onComplete != null) onComplete();
      })
    ));
  }



  private void
  SendScoutMessage()
  {
    // 送信項目を整える
    BoardScoutSendParam param = new BoardScoutSendParam();
    {
      string message = m_InputMessage.value;
      // Newlines become spaces before special characters are removed and the text is JSON-escaped,
      // so the message is sent as one line.
      message = message.Replace("\n", " ");
      message = JsonEscape.removeSpecialChars(message);
      message = JsonEscape.escape(message);
      param.message = message;
      param.targetUser = m_PlayerId;
      param.guildId = m_GuildId;
    }

    // Input stays blocked until success or the fatal-scene path; a retry keeps it blocked.
    Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
    // スカウトを送信
    Singleton<NetworkManager>.I.Request<BoardScoutSendParam, BoardScoutMessageModel>(
      BoardScoutMessageModel.URL, param,
      (ret) =>
      {
        if (ret.Error != App.Network.Error.None)
        {
          // エラーハンドリング
          Singleton<UIManager>.I.CommonUI.OpenDialog(
            Dialog.Type.YesNo,
            ret.Error,
            (Dialog.Result sel) =>
            {
              if (sel == Dialog.Result.Yes)
              {
                // Yes resends using the current input value and stored ids.
                SendScoutMessage();
              }
              else
              {
                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
              }
            }
          );
          return;
        }

        // 成功時
        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
        if (m_OnClose != null)
        {
          m_OnClose(true);
          // Cleared after the call so the close handler runs at most once.
          m_OnClose = null;
        }
      },
      string.Empty
    );
  }



  // Event.
  private void
  OnButton(GameObject buttonObj)
  {
    switch (buttonObj.name)
    {

      // Both buttons destroy the dialog; OK first starts the send.
      case "Button OK":
        SendScoutMessage();
        Destroy(gameObject);
        break;

      case "Button Back":
      default:
        Destroy(gameObject);
        break;
    }
  }

}
