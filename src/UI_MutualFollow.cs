/*
 * Shows a mutual-follow campaign dialog. It fetches follow counts, an invite link, detail text, an
 * image path and a share message from the server, then loads the title image before revealing the
 * menu. The share buttons fill the invite link into the server message and hand the result to a
 * messenger, Twitter or clipboard poster, and report any failure in an OK dialog. The common
 * frontal collider blocks input from Open until the image has loaded. Close hides the menu and
 * runs the callback given to Open.
 */
using System;
using App;
using App.Network;

public class UI_MutualFollow : UIController
{

	[UnityEngine.SerializeField]
	private UnityEngine.GameObject m_MenuBase;
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject m_DetailButton;
	[UnityEngine.SerializeField]
	private UILabel m_FollowNumLabel;
	[UnityEngine.SerializeField]
	private UILabel m_FirstMeetingNumLabel;
	[UnityEngine.SerializeField]
	private UITexture m_TitleTexture;
	[UnityEngine.SerializeField]
	private UISprite m_BgSprite;
	[UnityEngine.SerializeField]
	private UILabel m_DetailLabel;
	[UnityEngine.SerializeField]
	private UIButton m_lineButton;
	[UnityEngine.SerializeField]
	private UIButton m_twitterButton;
	[UnityEngine.SerializeField]
	private UIButton m_urlCopyButton;

	private SNS.SNSPostClipboard m_SnsClip = new SNS.SNSPostClipboard();
	private SNS.SNSPostLine m_SnsLine = new SNS.SNSPostLine();
	private SNS.SNSPostTwitter m_SnsTwitter = new SNS.SNSPostTwitter();

	// コールバック
	private System.Action m_OnClose;

	// サーバーから受け取ったデータ
	private string m_linkUrl;
	/// <summary>
	/// Optional news page. When it is empty, the detail button is hidden and OnButtonInfo does
	/// nothing.
	/// </summary>
	private string m_newsUrl;
	private string m_texturePath;
	private string m_detailInfo;
	/// <summary>
	/// Format string whose {0} receives m_linkUrl in GetMessage.
	/// </summary>
	private string m_snsMessage;
	private bool m_isValidTwitterButton;

	/// <summary>
	/// 初期化.
	/// </summary>
	private void Awake()
	{
	}

	/// <summary>
	/// 相互フォロー紹介ダイアログを開く
	/// </summary>
	/// <param name="onClose">Close時に呼ばれるコールバック</param>
	public void Open(System.Action onClose)
	{
		m_OnClose = onClose;
		// Input stays blocked and the menu stays hidden until both the request and the texture
		// load finish, so a half-filled dialog is never touchable.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		m_MenuBase.SetActive(false);
		RequestFollowLink(
			() =>
			{
				Singleton<ResourceManager>.I.LoadAsyncRequest(m_texturePath, this, 
					(asset) =>
					{
						m_TitleTexture.mainTexture = asset.asset as UnityEngine.Texture2D;
						m_DetailLabel.text = m_detailInfo;
						var height = m_BgSprite.height;
						// The background keeps its prefab height plus whatever offset the label
						// needs for the rich text, so longer detail text makes a taller panel.
						height += m_DetailLabel.CalculateOffsetToFit(m_detailInfo);//リッチテキスト分の高さを足す
						m_BgSprite.height = height;
						m_DetailButton.SetActive(!string.IsNullOrEmpty(m_newsUrl));
						m_MenuBase.SetActive(true);
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					}
					, true, false, true
				);
			}
		);
	}

	/// <summary>
	/// 相互フォロー紹介ダイアログを閉じる
	/// </summary>
	public void Close()
	{
		m_MenuBase.SetActive(false);
		if (m_OnClose != null)
		{
			m_OnClose();
		}
	}

	/// <summary>
	/// 相互フォロー情報をサーバーに問い合わせる
	/// </summary>
	private void RequestFollowLink(System.Action onComplete)
	{
		Singleton<NetworkManager>.I.Request<FollowLinkModel>(
			FollowLinkModel.URL
			, (ret) =>
			{
				// On failure, Yes retries with the same onComplete, so Open carries on once a
				// request succeeds; No leaves for the fatal scene.
				if (ret.Error != Error.None)
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(
						Dialog.Type.YesNo, ret.Error,
						(sel) =>
						{
							if (sel == Dialog.Result.Yes)
							{
								RequestFollowLink(onComplete);
							}
							else
							{
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							}
						}
						);
					return;
				}
				m_FollowNumLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.MUTUALFOLLOW_FOLLOW_COUNT), ret.result.followCnt, ret.result.followMaxCnt);
				// Shows the remaining first-meeting slots: with max 10 and current 3 the label
				// gets 7.
				m_FirstMeetingNumLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.MUTUALFOLLOW_FIRSTMEETING_COUNT), (ret.result.campaignInfo.max - ret.result.campaignInfo.current));
				m_linkUrl = ret.result.link;
				m_newsUrl = ret.result.linkUrl;
				m_detailInfo = ret.result.GetDetailText();
				m_texturePath = ret.result.GetImagePath();
				m_snsMessage = ret.result.GetMessage();
				// Only a value of 1 shows the Twitter button.
				m_isValidTwitterButton = ret.result.openTwitter == 1 ? true : false;
				// These fields must be set before onComplete runs, because the texture load in
				// Open reads m_texturePath and m_detailInfo.
				SetupSnsButton();

				if (onComplete != null)
				{
					onComplete();
				}
			}
			, string.Empty
			);
	}

	/// <summary>
	/// SNS利用可否に応じて表示を変更する
	/// </summary>
	private void SetupSnsButton()
	{
		// With Twitter shown, the three buttons sit at x -190, 0 and 190; without it, the other
		// two spread to -128 and 128. Only x is changed; y and z keep their prefab values.
		if (m_isValidTwitterButton)
		{
			m_twitterButton.gameObject.SetActive(true);
			m_lineButton.gameObject.SetActive(true);
			m_urlCopyButton.gameObject.SetActive(true);

			var pos = m_twitterButton.transform.localPosition;
			pos.x = 0;
			m_twitterButton.transform.localPosition = pos;
			pos = m_lineButton.transform.localPosition;
			pos.x = -190;
			m_lineButton.transform.localPosition = pos;
			pos = m_urlCopyButton.transform.localPosition;
			pos.x = 190;
			m_urlCopyButton.transform.localPosition = pos;
		}
		else
		{
			m_twitterButton.gameObject.SetActive(false);
			m_lineButton.gameObject.SetActive(true);
			m_urlCopyButton.gameObject.SetActive(true);

			var pos = m_lineButton.transform.localPosition;
			pos.x = -128;
			m_lineButton.transform.localPosition = pos;
			pos = m_urlCopyButton.transform.localPosition;
			pos.x = 128;
			m_urlCopyButton.transform.localPosition = pos;
		}
	}

	/// <summary>
	/// SNSに表示するメッセージを作る
	/// </summary>
	private string GetMessage()
	{
		// m_snsMessage is used as the format string, so its {0} placeholder receives the invite
		// link.
		return string.Format(m_snsMessage, m_linkUrl);
	}

	/// <summary>
	/// LINEボタンを押した時
	/// </summary>
	private void OnButtonLine(UnityEngine.GameObject buttonObj)
	{
		// The messenger and Twitter posts pass no success callback. The same not-open-app dialog
		// appears whether the app is unavailable or the post fails.
		if (m_SnsLine.IsEnabled() == true)
		{
			m_SnsLine.Post(
				GetMessage(),
				null,
				(retMsg) =>
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(
						Dialog.Type.OK,
						Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_NOT_OPEN_APP),
						null, false);
				}
			);
		}
		else
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(
				Dialog.Type.OK,
				Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_NOT_OPEN_APP),
				null, false);
		}
	}

	/// <summary>
	/// Twitterボタンを押した時
	/// </summary>
	private void OnButtonTwitter(UnityEngine.GameObject buttonObj)
	{
		if (m_SnsTwitter.IsEnabled() == true)
		{
			m_SnsTwitter.Post(
				GetMessage(),
				null,
				(retMsg) =>
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(
						Dialog.Type.OK,
						Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_NOT_OPEN_APP),
						null, false);
				}
			);
		}
		else
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(
				Dialog.Type.OK,
				Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_NOT_OPEN_APP),
				null, false);
		}
	}

	/// <summary>
	/// クリップボードボタンを押した時
	/// </summary>
	private void OnButtonCopy(UnityEngine.GameObject buttonObj)
	{
		if (m_SnsClip.IsEnabled() == true)
		{
			// Unlike the messenger and Twitter posts, the copy confirms success with its own
			// dialog.
			m_SnsClip.Post(
				GetMessage(),
				() =>
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(
						Dialog.Type.OK,
						Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_COMPLETE_COPY),
						null, false);
				},
				(retMsg) =>
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(
						Dialog.Type.OK,
						Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_NOT_COPY),
						null, false);
				}
			);
		}
		else
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(
				Dialog.Type.OK,
				Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_NOT_COPY),
				null, false);
		}
	}

	/// <summary>
	/// 戻るボタンが押された時
	/// </summary>
	private void OnButtonBack(UnityEngine.GameObject buttonObj)
	{
		Close();
	}

	/// <summary>
	/// 詳しくはこちらボタンが押された時
	/// </summary>
	private void OnButtonInfo(UnityEngine.GameObject buttonObj)
	{
		// Only a non-empty news URL is opened.
		if (!string.IsNullOrEmpty(m_newsUrl))
		{
			Singleton<NotificationManager>.I.Open(m_newsUrl, null);
		}
	}
}
